// RepTable: the leaf elements of a table cell: Text (wrapped, aligned text), CheckBox (a square,
// crossed when checked) and Picture (an image of a given size), and the shared measuring helpers.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RepTable
{
    public class Text : BaseElement
    {
        private string value_;
        private readonly LineString style_;

        public Text(string value, string style)
        {
            Value = value;
            style_ = new LineString("", style);
        }

        public string Value
        {
            get { return value_; }
            set { value_ = value ?? ""; }
        }

        /// <summary>
        /// Size of the text laid out without wrapping (line breaks in the text still count).
        /// </summary>
        public static SizeF OneLineSize(Graphics g, string text, string style)
        {
            LineString ls = new LineString(text, style);
            return Measure.OneLine(g, ls.Text, ls.Font);
        }

        /// <summary>
        /// Graphics.MeasureString in the page units of g, also where libgdiplus measures in pixels
        /// (PrintReport's own text goes through these two).
        /// </summary>
        public static SizeF MeasureString(Graphics g, string text, Font font, SizeF layout, StringFormat format)
        {
            return Measure.MeasureText(g, text, font, layout.Width, format);
        }

        public static SizeF MeasureString(Graphics g, string text, Font font, PointF origin, StringFormat format)
        {
            return Measure.MeasureText(g, text, font, 0, format);
        }

        /// <summary>
        /// Graphics.DrawString in the page units of g.
        /// </summary>
        public static void DrawString(Graphics g, string text, Font font, Brush brush, RectangleF rect, StringFormat format)
        {
            Measure.DrawText(g, text, font, brush, rect, format);
        }

        /// <summary>
        /// Keeps in Value the part of the text that fits on one line of the given width (cut at a
        /// space, or inside a word too long for the line) and returns the rest.
        /// </summary>
        public string Trim(float width, Graphics g)
        {
            string v = value_;
            int nl = v.IndexOf('\n');
            string line = nl >= 0 ? v.Substring(0, nl) : v;
            if (Fits(g, line, width))
            {
                if (nl < 0) return "";
                value_ = line;
                return v.Substring(nl + 1);
            }
            int cut = 0;
            for (int i = 1; i < line.Length; i++)
            {
                if (line[i] == ' ' && line[i - 1] != ' ')
                {
                    if (!Fits(g, line.Substring(0, i), width)) break;
                    cut = i;
                }
            }
            if (cut == 0)
            {
                // No word boundary fits: cut inside the first word, keeping at least one character.
                cut = 1;
                while (cut < line.Length && Fits(g, line.Substring(0, cut + 1), width)) cut++;
            }
            value_ = v.Substring(0, cut);
            return v.Substring(cut);
        }

        private bool Fits(Graphics g, string s, float width)
        {
            return Measure.OneLine(g, s, style_.Font).Width + Measure.Slack <= width;
        }

        public override SizeF HintSize(Graphics g, SizeF size)
        {
            return Measure.Wrapped(g, value_, style_.Font, style_.Alignment, size.Width);
        }

        public override void Print(Graphics g, RectangleF rect, ref RectangleF bounds)
        {
            Measure.DrawText(g, value_, style_.Font, style_.DrawBrush, rect, Measure.Format(style_.Alignment));
            SizeF s = HintSize(g, rect.Size);
            bounds = new RectangleF(Measure.AlignX(rect, s.Width, style_.Alignment), rect.Y, s.Width, s.Height);
        }

        internal override Color BackColor
        {
            get { return style_.BackColor; }
        }
    }

    /// <summary>
    /// A check box as high as the font's capital letters, with an X when checked.
    /// </summary>
    internal class CheckBox : BaseElement
    {
        private readonly bool checked_;
        private readonly LineString style_;

        internal CheckBox(bool check, string style)
        {
            checked_ = check;
            style_ = new LineString("", style);
        }

        private float Side(Graphics g)
        {
            return style_.Font.GetHeight(g) * 0.7f;
        }

        public override SizeF HintSize(Graphics g, SizeF size)
        {
            return new SizeF(Side(g) + Measure.Slack, style_.Font.GetHeight(g));
        }

        public override void Print(Graphics g, RectangleF rect, ref RectangleF bounds)
        {
            float side = Side(g);
            float line = style_.Font.GetHeight(g);
            float x = Measure.AlignX(rect, side, style_.Alignment);
            float y = rect.Y + (line - side) / 2;
            using (Pen pen = new Pen(Color.Black, side / 12))
            {
                g.DrawRectangle(pen, x, y, side, side);
                if (checked_)
                {
                    float d = side / 5;
                    g.DrawLine(pen, x + d, y + d, x + side - d, y + side - d);
                    g.DrawLine(pen, x + d, y + side - d, x + side - d, y + d);
                }
            }
            bounds = new RectangleF(x, y, side, side);
        }

        internal override Color BackColor
        {
            get { return style_.BackColor; }
        }
    }

    /// <summary>
    /// An image drawn at a fixed size.
    /// </summary>
    internal class Picture : BaseElement
    {
        private readonly Image image_;
        private readonly SizeF size_;

        internal Picture(Image image, float width, float height)
        {
            image_ = image;
            size_ = new SizeF(width, height);
        }

        public override SizeF HintSize(Graphics g, SizeF size)
        {
            return size_;
        }

        public override void Print(Graphics g, RectangleF rect, ref RectangleF bounds)
        {
            bounds = new RectangleF(rect.Location, size_);
            if (image_ != null) g.DrawImage(image_, bounds);
        }
    }

    internal static class Measure
    {
        /// <summary>A length larger than any page, used as "no limit".</summary>
        internal const float Big = 100000f;
        /// <summary>Added to measured text widths so that fitted text never wraps on rounding.</summary>
        internal const float Slack = 0.01f;

        private static Graphics graphics_;
        private static readonly StringFormat[] formats_ = new StringFormat[3];

        /// <summary>
        /// A Graphics in inches for measuring when the caller gave none.
        /// </summary>
        internal static Graphics Graphics
        {
            get
            {
                if (graphics_ == null)
                {
                    graphics_ = Graphics.FromImage(new Bitmap(1, 1));
                    graphics_.PageUnit = GraphicsUnit.Inch;
                }
                return graphics_;
            }
        }

        internal static StringFormat Format(StringAlignment align)
        {
            int i = (int)align;
            if (formats_[i] == null)
            {
                StringFormat f = new StringFormat(StringFormat.GenericDefault);
                f.Alignment = align;
                f.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
                formats_[i] = f;
            }
            return formats_[i];
        }

        internal static SizeF OneLine(Graphics g, string text, Font font)
        {
            float line = font.GetHeight(g);
            if (string.IsNullOrEmpty(text)) return new SizeF(0, line);
            SizeF s = MeasureText(g, text, font, 0, Format(StringAlignment.Near));
            return new SizeF(s.Width, Math.Max(s.Height, line));
        }

        internal static SizeF Wrapped(Graphics g, string text, Font font, StringAlignment align, float width)
        {
            float line = font.GetHeight(g);
            if (string.IsNullOrEmpty(text)) return new SizeF(0, line);
            SizeF s = MeasureText(g, text, font, Math.Max(width, Slack), Format(align));
            return new SizeF(Math.Min(s.Width + Slack, Math.Max(width, Slack)), Math.Max(s.Height, line));
        }

        // Text is measured and drawn in device pixels: libgdiplus (Mono) ignores the page unit
        // in MeasureString and DrawString, while lines, rectangles and images follow it.

        /// <summary>Text size in page units; width 0 measures without wrapping.</summary>
        internal static SizeF MeasureText(Graphics g, string text, Font font, float width, StringFormat format)
        {
            SizeF k = PixelsPerUnit(g);
            GraphicsState state = g.Save();
            try
            {
                ToPixels(g);
                SizeF s = width > 0
                    ? g.MeasureString(text, font, new SizeF(Math.Min(width * k.Width, Big), Big), format)
                    : g.MeasureString(text, font, new PointF(), format);
                return new SizeF(s.Width / k.Width, s.Height / k.Height);
            }
            finally
            {
                g.Restore(state);
            }
        }

        internal static void DrawText(Graphics g, string text, Font font, Brush brush, RectangleF rect, StringFormat format)
        {
            PointF[] corners = { rect.Location, new PointF(rect.Right, rect.Bottom) };
            using (Matrix m = g.Transform) m.TransformPoints(corners);
            SizeF k = PixelsPerUnit(g);
            GraphicsState state = g.Save();
            try
            {
                ToPixels(g);
                g.DrawString(text, font, brush, RectangleF.FromLTRB(corners[0].X * k.Width, corners[0].Y * k.Height,
                    corners[1].X * k.Width, corners[1].Y * k.Height), format);
            }
            finally
            {
                g.Restore(state);
            }
        }

        private static void ToPixels(Graphics g)
        {
            g.ResetTransform();
            g.PageUnit = GraphicsUnit.Pixel;
            g.PageScale = 1;
        }

        private static SizeF PixelsPerUnit(Graphics g)
        {
            float perInch;
            switch (g.PageUnit)
            {
                case GraphicsUnit.Inch: perInch = 1f; break;
                case GraphicsUnit.Point: perInch = 72f; break;
                case GraphicsUnit.Document: perInch = 300f; break;
                case GraphicsUnit.Millimeter: perInch = 25.4f; break;
                case GraphicsUnit.Display: perInch = 100f; break;
                default: return new SizeF(g.PageScale, g.PageScale);
            }
            return new SizeF(g.DpiX / perInch * g.PageScale, g.DpiY / perInch * g.PageScale);
        }

        internal static float AlignX(RectangleF rect, float width, StringAlignment align)
        {
            switch (align)
            {
                case StringAlignment.Center: return rect.X + (rect.Width - width) / 2;
                case StringAlignment.Far: return rect.Right - width;
                default: return rect.X;
            }
        }
    }
}
