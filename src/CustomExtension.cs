using System;
using UnityEngine;

public static class CustomExtension
{
    /// <summary>
    /// The exception's message followed by its stack trace.
    /// </summary>
    public static string LogMessage(this Exception e)
    {
        return e.Message + "\n" + e.StackTrace;
    }

    public static bool HasComponent<T>(this GameObject go) where T : Component
    {
        return go.GetComponent<T>() != null;
    }
}
