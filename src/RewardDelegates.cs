/// <summary>
/// Result of a reward item (video or chest) played for the given place.
/// </summary>
public delegate void OnRewardItemPlayed(AdResult result, string name);

/// <summary>
/// Called when the free chest flow is over, shown or not.
/// </summary>
public delegate void FreeChestDidFinished();
