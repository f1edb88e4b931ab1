using System.Globalization;
using UnityEngine;

public static class ColorUtils
{
    /// <summary>
    /// Parses "RRGGBB" or "RRGGBBAA", with or without a leading '#'. Anything else gives white.
    /// </summary>
    public static Color GetColorFromString(string hex)
    {
        string s = hex == null ? "" : hex.Trim().TrimStart('#');
        uint value;
        if ((s.Length != 6 && s.Length != 8) || !uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
        {
            Logger.E("bad color: " + hex, "ColorUtils");
            return Color.white;
        }
        if (s.Length == 6)
        {
            value = (value << 8) | 0xFF;
        }
        return new Color((value >> 24 & 0xFF) / 255f, (value >> 16 & 0xFF) / 255f, (value >> 8 & 0xFF) / 255f, (value & 0xFF) / 255f);
    }
}
