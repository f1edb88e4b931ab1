public static class AppConfig
{
    public static bool Debug = false;

    /// <summary>
    /// The AppsFlyer dev key; empty here (placeholder, the SDK stand-in does not check it).
    /// </summary>
    public static string AppsFlyer = "";
}
