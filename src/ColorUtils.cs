using System.Globalization;
using UnityEngine;

public static class ColorUtils
{
    /// <summary>
    /// Parses "RRGGBB" or "RRGGBBAA", with or without a leading '#'.
    /// </summary>
    public static Color GetColorFromString(string hex)
    {
        string s = hex.TrimStart('#');
        uint value = uint.Parse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        if (s.Length == 6)
        {
            value = (value << 8) | 0xFF;
        }
        return new Color((value >> 24 & 0xFF) / 255f, (value >> 16 & 0xFF) / 255f, (value >> 8 & 0xFF) / 255f, (value & 0xFF) / 255f);
    }
}
