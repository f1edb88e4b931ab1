using System;

/// <summary>
/// Time stamps are Unix time (UTC) in seconds unless the name says milliseconds. DateTimes handed
/// out are local time, because every caller subtracts them from DateTime.Now.
/// </summary>
public static class TimeUtils
{
    private const long SecondsPerDay = 24 * 60 * 60;

    public static long GetCurrentUTCMilliSeconds()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public static long GetCurrentUTSeconds()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>
    /// A local or unspecified DateTime is taken as local time; a UTC one as is.
    /// </summary>
    public static long ConvertDateTimeToUTC(DateTime time)
    {
        return new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeSeconds();
    }

    /// <summary>
    /// Returns the moment as a local DateTime, comparable with DateTime.Now.
    /// </summary>
    public static DateTime ConvertUTCSecondToDateTime(long utcSeconds)
    {
        return DateTimeOffset.FromUnixTimeSeconds(utcSeconds).LocalDateTime;
    }

    /// <summary>
    /// True when both stamps fall on the same UTC date.
    /// </summary>
    public static bool isSameDay(long utcSeconds1, long utcSeconds2)
    {
        return Day0(utcSeconds1) == Day0(utcSeconds2);
    }

    /// <summary>
    /// The stamp of 00:00 UTC of the day holding utcSeconds.
    /// </summary>
    public static long Day0(long utcSeconds)
    {
        return utcSeconds - Mod(utcSeconds, SecondsPerDay);
    }

    /// <summary>
    /// Whole UTC dates from the first stamp to the second (negative when the second is earlier).
    /// </summary>
    public static int DiffDay(long utcSeconds1, long utcSeconds2)
    {
        return (int)((Day0(utcSeconds2) - Day0(utcSeconds1)) / SecondsPerDay);
    }

    private static long Mod(long value, long divisor)
    {
        long r = value % divisor;
        return r < 0 ? r + divisor : r;
    }
}
