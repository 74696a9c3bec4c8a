// PrintVersion1: the contents of a table cell. Item is what every cell holds (text, check box or a
// nested Table), with its border, spans, style and optional fixed size.
namespace PrintVersion1
{
    public abstract class Item
    {
        private readonly RectangleStyle cellStyle_ = new RectangleStyle();

        public RectangleStyle CellStyle
        {
            get { return cellStyle_; }
        }

        public int ColSpan { get; set; }
        public int RowSpan { get; set; }

        /// <summary>Fixed width of the item (for a table: its width); 0 lets the layout decide.</summary>
        public float Width { get; set; }

        /// <summary>Fixed height of the item; 0 lets the layout decide.</summary>
        public float Height { get; set; }

        internal Style Style { get; set; }

        protected Item()
        {
            ColSpan = 1;
            RowSpan = 1;
        }

        internal string StyleText
        {
            get { return Style == null ? "" : Style.ToString(); }
        }
    }

    public class Text : Item
    {
        internal Text(string value)
        {
            Value = value ?? "";
        }

        internal string Value { get; private set; }

        /// <summary>
        /// When set, the font is made smaller until the text fits the item's Width and Height.
        /// </summary>
        public bool AdjustFont { get; set; }
    }

    internal class CheckItem : Item
    {
        internal CheckItem(bool check)
        {
            Checked = check;
        }

        internal bool Checked { get; private set; }
    }
}
