/// <summary>
/// One ad network entry of the ad config: the placement id string the adapter parses and how many
/// times the adapter may show per session.
/// </summary>
public class PlacementConfig
{
    public PlacementConfig(string placementId, int count)
    {
        PlacementId = placementId;
        Count = count;
    }

    public string PlacementId { get; private set; }

    public int Count { get; private set; }
}
