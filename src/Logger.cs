using System;

/// <summary>
/// Writes one line per call to standard error, only when the GAME_LOG environment variable is set;
/// otherwise it does nothing.
/// </summary>
public static class Logger
{
    public static void I(string message, string tag = null)
    {
        Write("I", message, tag);
    }

    public static void E(string message, string tag = null)
    {
        Write("E", message, tag);
    }

    public static void E(string message, Exception e, string tag = null)
    {
        Write("E", message + " " + e.LogMessage(), tag);
    }

    private static void Write(string level, string message, string tag)
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_LOG")))
        {
            return;
        }
        string line = "[" + level + "]" + (string.IsNullOrEmpty(tag) ? "" : "[" + tag + "]") + " " + message;
        Console.Error.WriteLine(line.Replace("\r", " ").Replace("\n", " "));
    }
}
