// Stand-in for the AppsFlyer Unity SDK: calls are recorded in memory, nothing is sent.
using System.Collections.Generic;

public static class AFInAppEvents
{
    public const string CURRENCY = "af_currency";
    public const string REVENUE = "af_revenue";
    public const string QUANTITY = "af_quantity";
}

public static class AppsFlyer
{
    /// <summary>Every tracked event in order: the event name and a copy of its values.</summary>
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> TrackedEvents =
        new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static string DevKey { get; private set; }

    /// <summary>The GameObject named to receive conversion data; no conversion data is ever sent.</summary>
    public static string ConversionDataCallbackObject { get; private set; }

    public static void init(string devKey)
    {
        DevKey = devKey;
    }

    public static void loadConversionData(string callbackObject)
    {
        ConversionDataCallbackObject = callbackObject;
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Dictionary<string, string> values = eventValues == null
            ? new Dictionary<string, string>()
            : new Dictionary<string, string>(eventValues);
        lock (TrackedEvents)
        {
            TrackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, values));
        }
    }
}
