using System;
using UnityEngine;

/// <summary>
/// Writes one line per call to the engine's log: Debug.Log for information, Debug.LogError for
/// errors.
/// </summary>
public static class Logger
{
    public static void I(string message, string tag = null)
    {
        Debug.Log(Line("I", message, tag));
    }

    public static void E(string message, string tag = null)
    {
        Debug.LogError(Line("E", message, tag));
    }

    public static void E(string message, Exception e, string tag = null)
    {
        Debug.LogError(Line("E", message + " " + e.LogMessage(), tag));
    }

    private static string Line(string level, string message, string tag)
    {
        string line = "[" + level + "]" + (string.IsNullOrEmpty(tag) ? "" : "[" + tag + "]") + " " + message;
        return line.Replace("\r", " ").Replace("\n", " ");
    }
}
