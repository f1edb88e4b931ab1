/// <summary>
/// The way the player is playing (UserDataManager.CurrentPattern). No member is 0: 0 means unset.
/// </summary>
public enum BSKGameModel
{
    Classic = 1,
    PvP,
    Challenge,
    Adventure,
    Event,
    Guide
}
