/// <summary>
/// Picks the play counts worth an analytics event: each method returns the count itself when it is
/// a milestone, otherwise -1.
/// </summary>
public static class EventCountFilter
{
    private static readonly int[] LifeTimeMilestones = { 1, 2, 3, 5, 10, 20, 30, 50, 100, 200, 500, 1000 };
    private static readonly int[] DailyMilestones = { 1, 2, 3, 5, 10, 20 };

    public static int LifeTimeEventCount(int count)
    {
        return System.Array.IndexOf(LifeTimeMilestones, count) >= 0 ? count : -1;
    }

    public static int DailyEventCount(int count)
    {
        return System.Array.IndexOf(DailyMilestones, count) >= 0 ? count : -1;
    }
}
