/// <summary>
/// A row of CSVTable/UnlockSkinCondition.
/// </summary>
public class TUnlockSkinConditionModel
{
    public int ID;
    public string Name;
    /// <summary>
    /// Progress needed (column "unlock").
    /// </summary>
    public int UnlockNumber;
    /// <summary>
    /// The achievement, a SkinUnlockType value (column "unlock_type").
    /// </summary>
    public int Type;
    public string Description;
    /// <summary>
    /// -1 achievement only, 0 achievement or coins, 1 coins only (column "coin_need_state").
    /// </summary>
    public int CoinUnlockType;
    public int CoinCount;
    public bool InSpecialGroup;
    public bool InRandomGroup;
}
