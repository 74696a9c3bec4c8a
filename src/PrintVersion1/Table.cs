// PrintVersion1: a table of items built ahead of printing. Rows are appended (Append, AppendRow,
// AppendTable) or cells put at (column, row), growing the grid. Each column has a size policy
// (SET: its set width, else its content's; MinimumSize: its content's width; PercentPage: a set
// percent of the table, else an equal share; WidthCoefficient: a share of what is left, in
// proportion to its set width or else its content's width). Rows are FIXED (one line, or their
// set height) or DYNAMIC (grow to their wrapped content). At print time the table is laid out
// as a RepTable.Table, which does the measuring and drawing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace PrintVersion1
{
    public class Table : Item
    {
        //---------------------------------------------------------------------------------
        public class Row
        {
            public enum SizePolicy
            {
                FIXED,
                DYNAMIC
            }

            internal readonly List<Item> items = new List<Item>();
            internal SizePolicy policy;
            internal float height_ = -1;

            internal Row(SizePolicy p)
            {
                policy = p;
            }

            internal Item Get(int col)
            {
                return col < items.Count ? items[col] : null;
            }

            /// <summary>Setting the height fixes the row at it (0 hides the row).</summary>
            public float Height
            {
                get { return Math.Max(0, height_); }
                set { height_ = value; }
            }
        }

        //---------------------------------------------------------------------------------
        public class Column
        {
            public enum SizePolicy
            {
                SET,
                MinimumSize,
                PercentPage,
                WidthCoefficient
            }

            internal SizePolicy policy;
            internal bool widthSet_ = false;
            private float width_ = 0;

            internal Column(SizePolicy p)
            {
                policy = p;
            }

            /// <summary>The width (SET), percent (PercentPage) or coefficient (WidthCoefficient).</summary>
            public float Width
            {
                get { return width_; }
                set
                {
                    width_ = value;
                    widthSet_ = true;
                }
            }
        }

        //---------------------------------------------------------------------------------
        private readonly List<Row> rows_ = new List<Row>();
        private readonly List<Column> columns_ = new List<Column>();

        public Table()
        {
            Rows = rows_.AsReadOnly();
            Columns = columns_.AsReadOnly();
            DefaultColumnSizePolicy = Column.SizePolicy.WidthCoefficient;
            DefaultRowSizePolicy = Row.SizePolicy.DYNAMIC;
        }

        public ReadOnlyCollection<Row> Rows { get; private set; }
        public ReadOnlyCollection<Column> Columns { get; private set; }

        /// <summary>Policy of the columns created from now on.</summary>
        public Column.SizePolicy DefaultColumnSizePolicy { get; set; }

        /// <summary>Policy of the rows created from now on.</summary>
        public Row.SizePolicy DefaultRowSizePolicy { get; set; }

        //---------------------------------------------------------------------------------
        // Filling

        /// <summary>
        /// Appends a row. Each value takes the next column: a bool is a check box, anything else
        /// text. A Style after a value styles it; an int after a value is its column span.
        /// </summary>
        public void Append(params object[] items)
        {
            int row = rows_.Count;
            int col = 0;
            Item last = null;
            foreach (object o in items)
            {
                Style st = o as Style;
                if (st != null)
                {
                    if (last != null) last.Style = st;
                    continue;
                }
                if (o is int && last != null)
                {
                    last.ColSpan = Math.Max(1, (int)o);
                    col += last.ColSpan - 1;
                    continue;
                }
                last = Make(o);
                Put(col, row, last);
                col++;
            }
        }

        /// <summary>Appends a row of one text cell across all columns.</summary>
        public void AppendRow(string text)
        {
            AppendRow(text, null);
        }

        public void AppendRow(string text, Style style)
        {
            Item it = Make(text);
            it.Style = style;
            it.ColSpan = Math.Max(1, columns_.Count);
            Put(0, rows_.Count, it);
        }

        /// <summary>
        /// Appends a row holding a new table across all columns; the given columns of the new
        /// table are sized to their content.
        /// </summary>
        public Table AppendTable(params int[] autosizeColumns)
        {
            Table t = new Table();
            t.ColSpan = Math.Max(1, columns_.Count);
            Put(0, rows_.Count, t);
            if (autosizeColumns.Length > 0) t.ColumnsAutosize(autosizeColumns);
            return t;
        }

        /// <summary>Puts a new table into cell (col, row) and returns it.</summary>
        public Table AddTable(int col, int row)
        {
            Table t = new Table();
            Put(col, row, t);
            return t;
        }

        public void Add(int col, int row, object value)
        {
            Put(col, row, Make(value));
        }

        public void Add(int col, int row, object value, Style style)
        {
            Item it = Make(value);
            it.Style = style;
            Put(col, row, it);
        }

        public void Add(int col, int row, object value, int colSpan, Style style)
        {
            Item it = Make(value);
            it.Style = style;
            it.ColSpan = Math.Max(1, colSpan);
            Put(col, row, it);
        }

        /// <summary>
        /// cell is { value, style }; the style may be a Style or a style string.
        /// </summary>
        public void Add(int col, int row, object[] cell)
        {
            Item it = Make(cell.Length > 0 ? cell[0] : null);
            object st = cell.Length > 1 ? cell[1] : null;
            it.Style = st as Style ?? (st is string ? new Style((string)st) : null);
            Put(col, row, it);
        }

        /// <summary>The item at (col, row); an empty text item is put there if there is none.</summary>
        public Item GetItem(int col, int row)
        {
            Ensure(col, row);
            Item it = rows_[row].Get(col);
            if (it == null)
            {
                it = new Text("");
                Put(col, row, it);
            }
            return it;
        }

        public RectangleStyle GetCellStyle(int col, int row)
        {
            return GetItem(col, row).CellStyle;
        }

        /// <summary>Makes sure the columns up to col exist.</summary>
        public void AddColumns(int col)
        {
            Ensure(col, -1);
        }

        //---------------------------------------------------------------------------------
        // Borders and sizes

        /// <summary>Borders every cell of the table with a thin line.</summary>
        public void SetBorder(RectangleStyle.Border border)
        {
            for (int r = 0; r < rows_.Count; r++) SetBorder(r, border, 0.01f);
        }

        public void SetBorder(int row, RectangleStyle.Border border, float width)
        {
            for (int c = 0; c < columns_.Count; c++) GetItem(c, row).CellStyle.outerBorderWidth_ = width;
        }

        /// <summary>Gives the listed columns (all when none are listed) the size policy.</summary>
        public void SetColumnWidth(Column.SizePolicy policy, params int[] columns)
        {
            if (columns.Length == 0)
            {
                foreach (Column c in columns_) c.policy = policy;
                return;
            }
            foreach (int c in columns)
            {
                Ensure(c, -1);
                columns_[c].policy = policy;
            }
        }

        /// <summary>Sizes the listed columns (all when none are listed) to their content.</summary>
        public void ColumnsAutosize(params int[] columns)
        {
            SetColumnWidth(Column.SizePolicy.MinimumSize, columns);
        }

        //---------------------------------------------------------------------------------
        // Layout into a RepTable.Table

        private void Ensure(int col, int row)
        {
            while (columns_.Count <= col) columns_.Add(new Column(DefaultColumnSizePolicy));
            while (rows_.Count <= row) rows_.Add(new Row(DefaultRowSizePolicy));
        }

        private void Put(int col, int row, Item item)
        {
            Ensure(col, row);
            List<Item> items = rows_[row].items;
            while (items.Count <= col) items.Add(null);
            items[col] = item;
        }

        private static Item Make(object value)
        {
            if (value is bool) return new CheckItem((bool)value);
            return new Text(value == null ? "" : value.ToString());
        }

        /// <summary>
        /// Builds the cells of rt (already sized to this table's grid) from the items, nested
        /// tables included.
        /// </summary>
        internal void Fill(RepTable.Table rt, Graphics g)
        {
            for (int r = 0; r < rows_.Count; r++)
            {
                for (int c = 0; c < columns_.Count; c++)
                {
                    Item it = rows_[r].Get(c);
                    if (it == null) continue;
                    Table nt = it as Table;
                    CheckItem ck = it as CheckItem;
                    Text tx = it as Text;
                    if (nt != null)
                    {
                        RepTable.Table rn = rt.AddTable(c, r, Math.Max(1, nt.columns_.Count), Math.Max(1, nt.rows_.Count));
                        if (nt.Width > 0) rn.Width = nt.Width;
                        rn.outerBorderWidth = nt.CellStyle.outerBorderWidth_;
                        nt.Fill(rn, g);
                    }
                    else if (ck != null)
                        rt.Add(c, r, ck.Checked, ck.StyleText);
                    else
                        rt.Add(c, r, tx.Value, FittedStyle(tx, rt.margin, g));

                    RepTable.Table.Cell cell = rt.GetCell(c, r);
                    cell.ColSpan = it.ColSpan;
                    cell.RowSpan = it.RowSpan;
                    if (nt == null) cell.outerBorderWidth = it.CellStyle.outerBorderWidth_;
                }
            }
        }

        /// <summary>
        /// Sets the column widths and fixed row heights of rt, then of the nested tables (whose
        /// width depends on their parent's columns).
        /// </summary>
        internal void Size(RepTable.Table rt, Graphics g)
        {
            float total = rt.Width;
            float used = 0;
            List<int> shared = new List<int>();
            float[] coef = new float[columns_.Count];
            bool[] fitted = new bool[columns_.Count];
            for (int c = 0; c < columns_.Count; c++)
            {
                Column col = columns_[c];
                RepTable.Table.Column rc = rt.Columns[c];
                float itemWidth = 0;
                foreach (Row row in rows_)
                {
                    Item it = row.Get(c);
                    if (it != null && it.ColSpan <= 1) itemWidth = Math.Max(itemWidth, it.Width);
                }
                if (itemWidth > 0)
                    rc.Width = itemWidth;
                else if ((col.policy == Column.SizePolicy.SET || col.policy == Column.SizePolicy.PercentPage) && col.widthSet_)
                    rc.Width = col.policy == Column.SizePolicy.SET ? col.Width : total * col.Width / 100f;
                else if (col.policy == Column.SizePolicy.SET || col.policy == Column.SizePolicy.MinimumSize)
                {
                    Fit(rt, c, g);
                    fitted[c] = true;
                }
                else if (col.policy == Column.SizePolicy.WidthCoefficient)
                {
                    if (col.widthSet_) coef[c] = col.Width;
                    else
                    {
                        Fit(rt, c, g);
                        coef[c] = rc.width_;
                    }
                    shared.Add(c);
                    continue;
                }
                else
                    continue;  // PercentPage without a percent: an equal share of what is left
                used += rc.width_;
            }
            // A cell spanning only content-sized columns widens the last of them if it needs to.
            for (int r = 0; r < rows_.Count; r++)
            {
                for (int c = 0; c < columns_.Count; c++)
                {
                    Item it = rows_[r].Get(c);
                    if (it == null || it.ColSpan <= 1) continue;
                    int last = Math.Min(c + it.ColSpan, columns_.Count) - 1;
                    float have = 0;
                    bool all = true;
                    for (int i = c; i <= last; i++)
                    {
                        all &= fitted[i];
                        have += rt.Columns[i].width_;
                    }
                    RepTable.BaseElement e = rt.GetCell(c, r).Element;
                    float need = e.HintSize(g, new SizeF(100000f, 100000f)).Width + 2 * rt.margin;
                    if (!all || need <= have) continue;
                    rt.Columns[last].Width = rt.Columns[last].width_ + need - have;
                    used += need - have;
                }
            }
            if (shared.Count > 0)
            {
                float sum = 0;
                foreach (int c in shared) sum += coef[c];
                float left = Math.Max(0, total - used);
                foreach (int c in shared)
                    rt.Columns[c].Width = sum > 0 ? left * coef[c] / sum : left / shared.Count;
            }

            for (int r = 0; r < rows_.Count; r++)
            {
                Row row = rows_[r];
                if (row.height_ >= 0)
                {
                    rt.Rows[r].Height = row.height_;
                    continue;
                }
                float h = 0;
                foreach (Item it in row.items)
                    if (it != null && it.RowSpan <= 1) h = Math.Max(h, it.Height);
                if (row.policy == Row.SizePolicy.FIXED)
                {
                    for (int c = 0; c < row.items.Count; c++)
                    {
                        Text tx = row.items[c] as Text;
                        if (tx == null || tx.RowSpan > 1) continue;
                        string first = tx.Value.Split('\n')[0];
                        h = Math.Max(h, RepTable.Text.OneLineSize(g, first, tx.StyleText).Height + 2 * rt.margin);
                    }
                }
                if (h > 0) rt.Rows[r].Height = h;
            }

            for (int r = 0; r < rows_.Count; r++)
            {
                for (int c = 0; c < columns_.Count; c++)
                {
                    Table nt = rows_[r].Get(c) as Table;
                    if (nt != null) nt.Size((RepTable.Table)rt.GetCell(c, r).Element, g);
                }
            }
        }

        private void Fit(RepTable.Table rt, int c, Graphics g)
        {
            RepTable.Table.Column rc = rt.Columns[c];
            for (int r = 0; r < rows_.Count; r++) rc.AdjustWidthByCell(r, g);
            rc.Width = rc.width_;
        }

        /// <summary>
        /// The style of a text item; with AdjustFont, its font size made smaller (down to 4 points)
        /// until the text fits the item's Width and Height.
        /// </summary>
        private static string FittedStyle(Text tx, float margin, Graphics g)
        {
            string style = tx.StyleText;
            if (!tx.AdjustFont || tx.Width <= 0 || tx.Height <= 0) return style;
            float size = new RepTable.LineString("", style).FontSize;
            SizeF box = new SizeF(tx.Width - 2 * margin, tx.Height - 2 * margin);
            while (size > 4f)
            {
                string s = style + ";fontSize:" + size.ToString(System.Globalization.CultureInfo.InvariantCulture);
                if (new RepTable.Text(tx.Value, s).HintSize(g, new SizeF(box.Width, 100000f)).Height <= box.Height) return s;
                size -= 0.5f;
            }
            return style + ";fontSize:4";
        }
    }
}
