/*
 * Small conversions the settings and reports use.
 */
using System;
using System.Drawing;
using System.Globalization;

public static class CommonUtils
{
    /// <summary>
    /// A colour from its name ("Red") or from "r,g,b"; black when the text is neither.
    /// </summary>
    public static Color ColorFromString(string s)
    {
        s = s.Trim();
        string[] parts = s.Split(',');
        if (parts.Length == 3)
        {
            int r, g, b;
            if (int.TryParse(parts[0].Trim(), out r) && int.TryParse(parts[1].Trim(), out g) && int.TryParse(parts[2].Trim(), out b))
                return Color.FromArgb(r, g, b);
        }
        Color c = Color.FromName(s);
        return c.IsKnownColor ? c : Color.Black;
    }

    public static string NumberZeroLeft(int n, int width)
    {
        return n.ToString(CultureInfo.InvariantCulture).PadLeft(width, '0');
    }

    public static double ToDouble(object v)
    {
        return v == null || v is DBNull ? 0 : Convert.ToDouble(v, CultureInfo.InvariantCulture);
    }
}
