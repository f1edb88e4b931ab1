/*
 * Outcome of an unlock check with progress values. The unlock and locked fields are shared
 * ready-made instances.
 */
using RenveVel;
using BSKUtil;

public class UnlockResult
{
    public static UnlockResult unlock = new UnlockResult { Unlocked = true};
    public static UnlockResult locked = new UnlockResult { Unlocked = false};
    public bool Unlocked { get; set; }
    public int CurrentValue { get; set; }
    public int TargetValue { get; set; }
}
