using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public sealed class AppsFlyerLogger
{
    /// <summary>
    /// Currency is always "USD". Revenue and quantity are sent as strings.
    /// </summary>
    public static void TrackingInAppEvents(string eventName, double product, int number) {
        Dictionary<string, string> trackingDict= new Dictionary<string, string>();
        trackingDict.Add(AFInAppEvents.CURRENCY,"USD");
        trackingDict.Add(AFInAppEvents.REVENUE, product.ToString(CultureInfo.InvariantCulture));
        trackingDict.Add(AFInAppEvents.QUANTITY,number.ToString());
        AppsFlyer.trackRichEvent(eventName, trackingDict);
    }

    /// <summary>
    /// Sends a single key/value pair as the event's parameters.
    /// </summary>
    public static void trackEvent(string eventName,string action ,string values) {
        Dictionary<string, string> trackingDict= new Dictionary<string, string>();
        trackingDict.Add(action, values);
        AppsFlyer.trackRichEvent(eventName, trackingDict);
    }
}
