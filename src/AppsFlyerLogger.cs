/*
 * Sends AppsFlyer rich events. One method builds a purchase-style payload with a fixed USD
 * currency, a revenue and a quantity. The other wraps a single key and value.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public sealed class AppsFlyerLogger
{
    public static void TrackingInAppEvents(string eventName, double revenue, int quantity) {
        Dictionary<string, string> trackingDict= new Dictionary<string, string>();
        trackingDict.Add(AFInAppEvents.CURRENCY,"USD");
        // Invariant culture keeps a dot as the decimal separator on every device locale, so 1.99
        // never becomes 1,99.
        trackingDict.Add(AFInAppEvents.REVENUE, revenue.ToString(CultureInfo.InvariantCulture));
        trackingDict.Add(AFInAppEvents.QUANTITY,quantity.ToString());
        AppsFlyer.trackRichEvent(eventName, trackingDict);
    }

    public static void trackEvent(string eventName,string key ,string value) {
        Dictionary<string, string> trackingDict= new Dictionary<string, string>();
        trackingDict.Add(key, value);
        AppsFlyer.trackRichEvent(eventName, trackingDict);
    }
}
