// RepTable: a piece of text with its style string parsed. A style is a list of "key:value" pairs
// separated by ';' (e.g. "fontFamily:Arial;fontSize:10;fontStyle:bold,italic;align:center").
// Later keys win, so "style + ';fontStyle:bold'" makes a style bold. Keys read by the library:
// fontFamily (or fontName), fontSize (points), fontStyle (bold, italic, underline, strikeout),
// align (left/near, center, right/far) and cellBackColor (a color name).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace RepTable
{
    /// <summary>
    /// Parses the style once, in the constructor, into a key/value map; Font, FontSize, Alignment
    /// and BackColor read that map on demand.
    /// </summary>
    public class LineString
    {
        private const string DefaultFamily = "Arial";
        private const float DefaultSize = 10f;

        /// <summary>
        /// Shared by every instance and guarded by the lock in Font; entries are never removed, so
        /// each family/size/style combination builds one Font that is kept and reused.
        /// </summary>
        private static readonly Dictionary<string, Font> fonts_ = new Dictionary<string, Font>();
        private readonly Dictionary<string, string> values_ = new Dictionary<string, string>();
        private readonly string text_;
        private Font font_;

        public LineString(string text, string style)
        {
            text_ = text ?? "";
            // Only the first colon splits a pair, so "x:a:b" gives x = "a:b". A pair with no colon
            // or an empty key is skipped, and a repeated key overwrites, so "a:1;a:2" leaves a =
            // "2".
            foreach (string pair in (style ?? "").Split(';'))
            {
                int i = pair.IndexOf(':');
                if (i <= 0) continue;
                values_[pair.Substring(0, i).Trim()] = pair.Substring(i + 1).Trim();
            }
        }

        public string Text
        {
            get { return text_; }
        }

        public bool Has(string key)
        {
            return values_.ContainsKey(key);
        }

        public string getString(string key)
        {
            string v;
            // A missing key gives "" rather than null, so callers can lower-case or split the
            // result without a null check.
            return values_.TryGetValue(key, out v) ? v : "";
        }

        /// <summary>
        /// The font of the style; fonts are shared between all strings with the same font keys.
        /// </summary>
        public Font Font
        {
            get
            {
                // values_ never changes after construction, so the font is worked out once per
                // instance.
                if (font_ != null) return font_;
                string family = Has("fontFamily") ? getString("fontFamily") : Has("fontName") ? getString("fontName") : DefaultFamily;
                float size = FontSize;
                FontStyle fs = FontStyle.Regular;
                // An empty or unknown word adds nothing; "Bold, Italic" lower-cases and trims to
                // both flags.
                foreach (string s in getString("fontStyle").ToLowerInvariant().Split(','))
                {
                    switch (s.Trim())
                    {
                        case "bold": fs |= FontStyle.Bold; break;
                        case "italic": fs |= FontStyle.Italic; break;
                        case "underline": fs |= FontStyle.Underline; break;
                        case "strikeout": fs |= FontStyle.Strikeout; break;
                    }
                }
                // Bold Arial 10 gives "Arial|10|1"; the size is formatted invariantly so the key
                // does not change with culture.
                string key = family + "|" + size.ToString(CultureInfo.InvariantCulture) + "|" + (int)fs;
                lock (fonts_)
                {
                    if (!fonts_.TryGetValue(key, out font_))
                    {
                        // Point units keep the size in points whatever the page unit of the
                        // Graphics that later uses it.
                        font_ = new Font(family, size, fs, GraphicsUnit.Point);
                        fonts_[key] = font_;
                    }
                }
                return font_;
            }
        }

        public Brush DrawBrush
        {
            get { return Brushes.Black; }
        }

        internal float FontSize
        {
            get
            {
                float size;
                // Parsed invariantly, so "10.5" works in any culture; zero, negative or unparsable
                // sizes fall back to 10.
                if (float.TryParse(getString("fontSize"), NumberStyles.Float, CultureInfo.InvariantCulture, out size) && size > 0)
                    return size;
                return DefaultSize;
            }
        }

        internal StringAlignment Alignment
        {
            get
            {
                switch (getString("align").ToLowerInvariant())
                {
                    case "center": return StringAlignment.Center;
                    case "right":
                    case "far": return StringAlignment.Far;
                    default: return StringAlignment.Near;
                }
            }
        }

        internal Color BackColor
        {
            get
            {
                if (!Has("cellBackColor")) return Color.Empty;
                // A name FromName does not recognise is not a known color, so it becomes
                // Color.Empty, which Table.Print treats as no fill.
                Color c = Color.FromName(getString("cellBackColor"));
                return c.IsKnownColor ? c : Color.Empty;
            }
        }
    }
}
