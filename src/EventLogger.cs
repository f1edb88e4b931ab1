/// <summary>
/// The game's analytics: each event is written as one line through Logger.
/// </summary>
public class EventLogger : Singleton<EventLogger>
{
    private const string TAG = "EventLogger";

    public void LogEvent(string category, string action, string label)
    {
        // Each call writes one info line: "event" and then the three fields, joined by single
        // spaces.
        Logger.I("event " + category + " " + action + " " + label, TAG);
    }

    public void LogEventValue(string category, string action, string label, int value)
    {
        // The value is appended after the label, for example "event play start pvp 5".
        Logger.I("event " + category + " " + action + " " + label + " " + value, TAG);
    }

    public void SignIn(string userId)
    {
        Logger.I("sign_in " + userId, TAG);
    }

    public void IAP(string productName, double price)
    {
        // The price goes through double's default string conversion, so its decimal separator
        // follows the current culture.
        Logger.I("iap " + productName + " " + price, TAG);
    }

    /// <summary>
    /// This method is static, unlike the others, so it is called on the class and not on the
    /// singleton instance.
    /// </summary>
    public static void ReportAdStatus(string location)
    {
        Logger.I("ad_status " + location, TAG);
    }
}
