using RenveVel;

public static class UnlockUtils
{
    private const string TARGET_PVP = "pvp";

    /// <summary>
    /// The active entry of the remote mode_unlock list (UserDataManager.UserConfig.ModeUnlocks, set
    /// at sign-up) whose target is "pvp"; null when there is none, so PvP is open.
    /// </summary>
    public static RemoteConfig.UnlockCondition PvPModeUnlockCondiction()
    {
        RemoteConfig config = UserDataManager.Instance.UserConfig;
        if (config == null || config.ModeUnlocks == null)
        {
            return null;
        }
        foreach (RemoteConfig.UnlockCondition condition in config.ModeUnlocks)
        {
            if (condition.active && condition.target == TARGET_PVP)
            {
                return condition;
            }
        }
        return null;
    }

    /// <summary>
    /// Unlocked when the counter named by condition.condition has reached condition.limit.
    /// </summary>
    public static UnlockResult SatisfyCondition(RemoteConfig.UnlockCondition condition)
    {
        int current = CurrentValue(condition.condition);
        return new UnlockResult
        {
            Unlocked = current >= condition.limit,
            CurrentValue = current,
            TargetValue = condition.limit
        };
    }

    // The condition names a CommonDataManager counter by its saved key: "play_count" = TotalPlayCount;
    // any other name counts 0.
    private static int CurrentValue(string condition)
    {
        CommonDataManager data = CommonDataManager.Instance;
        switch (condition)
        {
            case "play_count":
                return data.TotalPlayCount;
            default:
                Logger.E("unknown unlock condition: " + condition, "UnlockUtils");
                return 0;
        }
    }
}
