// PrintVersion1: cell styles. A Style wraps a RepTable style string ("fontFamily:Arial;fontSize:10;
// fontStyle:bold;align:center;cellBackColor:pink"); its properties return changed copies, and
// ToString gives the string back, so "style + ';align:center'" is a style string too.
// RectangleStyle holds the border of a cell or table.
using System.Globalization;

namespace PrintVersion1
{
    public class Style
    {
        private readonly string spec_;

        public Style()
            : this("")
        {
        }

        public Style(string spec)
        {
            spec_ = spec ?? "";
        }

        public Style Bold
        {
            get
            {
                string current = new RepTable.LineString("", spec_).getString("fontStyle");
                return With("fontStyle:" + (current.Length > 0 ? current + ",bold" : "bold"));
            }
        }

        public Style Center
        {
            get { return With("align:center"); }
        }

        public Style Right
        {
            get { return With("align:right"); }
        }

        /// <summary>The style with the font size set to the given points.</summary>
        public Style Size(int points)
        {
            return With("fontSize:" + points.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>The style with the font size made larger by the given points.</summary>
        public Style Resize(int points)
        {
            float size = new RepTable.LineString("", spec_).FontSize + points;
            return With("fontSize:" + size.ToString(CultureInfo.InvariantCulture));
        }

        public override string ToString()
        {
            return spec_;
        }

        private Style With(string pair)
        {
            return new Style(spec_.Length == 0 ? pair : spec_ + ";" + pair);
        }
    }

    public class RectangleStyle
    {
        public enum Border
        {
            ALL
        }

        /// <summary>Width of the line drawn around the cell (or table); 0 draws none.</summary>
        public float outerBorderWidth_ = 0;
    }
}
