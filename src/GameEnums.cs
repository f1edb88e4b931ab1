/// <summary>
/// Event modes, matching the event config's eventType (EventManager.EVENT_TYPE_*).
/// </summary>
public enum ModeType
{
    CrazyHoops = 0,
    Clearkiller = 1,
    StarEater = 2,
    Combo = 3
}

/// <summary>
/// Adventure level types (the Type column of CSVTable/AdventureSetting) whose description shows
/// both the target and the time limit. Types 0 to 2 are the target-only rules of
/// AdventureGameRecord.Type.
/// </summary>
public enum AdventureMode
{
    GraditorMode = 3,
    TimeMode = 4,
    DoubleMode = 5
}

/// <summary>
/// Side of a backboard. Player has the value of Left: the player's side of the court.
/// </summary>
public enum RingBoardSide
{
    Left,
    Right,
    Player = Left
}

/// <summary>
/// Look of the ball: plain, bonus smoke, or the skin's ultimate particle.
/// </summary>
public enum BallEffectState
{
    Normal,
    Bonus,
    Utilmate
}

/// <summary>
/// Outcome of a PvP match, seen from the player.
/// </summary>
public enum GameResult
{
    Win,
    Lost,
    Draw
}

/// <summary>
/// Whether the coins-for-video offer can be used now.
/// </summary>
public enum UrgeVideoStatus
{
    READY,
    CAPPED,
    INCD,
    NOAD
}

/// <summary>
/// Whether a video tip can be offered now.
/// </summary>
public enum VideoTipStatus
{
    EMPTY,
    READY,
    NOT_READY
}

/// <summary>
/// How the player may be revived after a missed last shot.
/// </summary>
public enum RebornStatus
{
    FAIL,
    COIN,
    NOT_ENOUGH_COIN,
    VIDEO,
    NO_AD_AND_NOT_ENOUGH_COIN
}

/// <summary>
/// Achievement that unlocks a skin: the unlock_type column of CSVTable/UnlockSkinCondition.
/// </summary>
public enum SkinUnlockType
{
    ContinuousDays = 1,
    BestScore = 2,
    PlaySessions = 3,
    MaxCombo = 4,
    Goals = 5,
    DifferentSkinsUsed = 6,
    DifferentSkinsTried = 7,
    TrySkinTimes = 8
}
