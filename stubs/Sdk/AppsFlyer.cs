// Stand-in for the AppsFlyer Unity SDK: calls are accepted and nothing is recorded or sent.
using System.Collections.Generic;

public static class AFInAppEvents
{
    public const string CURRENCY = "af_currency";
    public const string REVENUE = "af_revenue";
    public const string QUANTITY = "af_quantity";
}

public static class AppsFlyer
{
    public static void init(string devKey)
    {
    }

    // No conversion data is ever sent.
    public static void loadConversionData(string callbackObject)
    {
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
    }
}
