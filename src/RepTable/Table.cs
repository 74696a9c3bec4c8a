// RepTable: a grid of cells addressed (column, row). A cell holds a Text, a check box, an image or
// a nested Table. Writing past the last row or column grows the grid. Columns whose width was set
// or fitted to a cell keep that width; the other columns share what is left of the table width.
// Rows grow to fit their wrapped content unless their Height was set. Print draws the table with
// its cell borders onto a Graphics (in inches in the reports).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace RepTable
{
    public class Table : BaseElement
    {
        //---------------------------------------------------------------------------------
        public class Cell
        {
            public float outerBorderWidth = 0;
            public float topBorderWidth = 0;
            public float bottomBorderWidth = 0;
            public float leftBorderWidth = 0;
            public float rightBorderWidth = 0;
            public int ColSpan = 1;
            public int RowSpan = 1;

            public BaseElement Element { get; internal set; }
        }

        //---------------------------------------------------------------------------------
        public class Row
        {
            private readonly Table table_;
            internal readonly List<Cell> cells = new List<Cell>();
            internal float height_ = 0;
            internal bool fixed_ = false;

            internal Row(Table table)
            {
                table_ = table;
            }

            internal Cell Get(int col)
            {
                return col < cells.Count ? cells[col] : null;
            }

            /// <summary>
            /// The set height, or for a row that grows with its content, the height it needs.
            /// </summary>
            public float Height
            {
                get
                {
                    if (fixed_) return height_;
                    int r = table_.rows_.IndexOf(this);
                    if (r < 0) return height_;
                    float[] cw = table_.ColumnWidths(table_.Width);
                    return Math.Max(height_, table_.ContentHeight(r, cw, Measure.Graphics));
                }
                set
                {
                    height_ = value;
                    fixed_ = true;
                }
            }

            /// <summary>
            /// Makes the row at least as high as the cell in the given column needs.
            /// </summary>
            public void AdjustHeightByCell(int col, Graphics g)
            {
                int r = table_.rows_.IndexOf(this);
                Cell cell = table_.GetCell(col, r);
                if (cell == null || table_.EffectiveRowSpan(cell, r) > 1) return;
                float[] cw = table_.ColumnWidths(table_.Width);
                height_ = Math.Max(height_, table_.CellHeight(cell, SpanWidth(cw, col, cell.ColSpan), g));
            }
        }

        //---------------------------------------------------------------------------------
        public class Column
        {
            private readonly Table table_;
            internal float width_ = 0;
            internal bool fixed_ = false;

            internal Column(Table table)
            {
                table_ = table;
            }

            /// <summary>
            /// The width the column gets in the table; setting it fixes the column at that width.
            /// </summary>
            public float Width
            {
                get
                {
                    int c = table_.columns_.IndexOf(this);
                    return table_.ColumnWidths(table_.Width)[c];
                }
                set
                {
                    width_ = value;
                    fixed_ = true;
                }
            }

            /// <summary>
            /// Makes the column at least as wide as the cell in the given row needs on one line.
            /// Cells spanning several columns are not used.
            /// </summary>
            public void AdjustWidthByCell(int row, Graphics g)
            {
                Cell cell = table_.GetCell(table_.columns_.IndexOf(this), row);
                if (cell == null || cell.ColSpan > 1) return;
                float w = table_.CellNaturalWidth(cell, g);
                width_ = fixed_ ? Math.Max(width_, w) : w;
                fixed_ = true;
            }
        }

        //---------------------------------------------------------------------------------
        private readonly List<Row> rows_ = new List<Row>();
        private readonly List<Column> columns_ = new List<Column>();
        private float width_ = 0;
        private Table parent_ = null;
        private Cell parentCell_ = null;

        /// <summary>Padding inside every cell of this table; nested tables start with their parent's.</summary>
        public float margin = 0.02f;
        public float outerBorderWidth = 0;
        public float innerBorderWidth = 0;
        public float bottomBorderWidth = 0;

        public Table()
        {
            Rows = rows_.AsReadOnly();
            Columns = columns_.AsReadOnly();
        }

        public ReadOnlyCollection<Row> Rows { get; private set; }
        public ReadOnlyCollection<Column> Columns { get; private set; }

        /// <summary>Top left corner used by Print(Graphics, ref RectangleF).</summary>
        public PointF Location { get; set; }

        /// <summary>
        /// The set width; otherwise the width of the cell holding this table, or for a table on its
        /// own the width its content needs.
        /// </summary>
        public float Width
        {
            get
            {
                if (width_ > 0) return width_;
                if (parent_ != null)
                {
                    int c, r;
                    if (parent_.Find(parentCell_, out c, out r))
                    {
                        float[] cw = parent_.ColumnWidths(parent_.Width);
                        return Math.Max(0, SpanWidth(cw, c, parentCell_.ColSpan) - 2 * parent_.margin);
                    }
                }
                return NaturalWidth(Measure.Graphics);
            }
            set { width_ = value; }
        }

        //---------------------------------------------------------------------------------
        // Filling

        /// <summary>Appends a row with the text in the given column.</summary>
        public void Add(int col, string text, string style)
        {
            Add(col, rows_.Count, text, style);
        }

        public void Add(int col, int row, string text, string style)
        {
            Put(col, row, new Text(text, style));
        }

        /// <summary>A check box, checked when check is true.</summary>
        public void Add(int col, int row, bool check, string style)
        {
            Put(col, row, new CheckBox(check, style));
        }

        /// <summary>An image drawn width x height.</summary>
        public void Add(int col, int row, Image image, float width, float height)
        {
            Put(col, row, new Picture(image, width, height));
        }

        /// <summary>Appends a row holding the element in column 0.</summary>
        public override void Add(BaseElement element)
        {
            Put(0, rows_.Count, element);
        }

        /// <summary>Appends a row holding, in the given column, a new table of cols x rows.</summary>
        public Table AddTable(int col, int cols, int rows)
        {
            return AddTable(col, rows_.Count, cols, rows);
        }

        /// <summary>Puts a new table of cols x rows into cell (col, row) and returns it.</summary>
        public Table AddTable(int col, int row, int cols, int rows)
        {
            Table t = new Table();
            t.margin = margin;
            if (cols > 0 && rows > 0) t.Ensure(cols - 1, rows - 1);
            Put(col, row, t);
            return t;
        }

        public Table AddObjectRow(int col, int row, object[] cells, Graphics g)
        {
            return AddObjectRow(col, row, cells, g, false);
        }

        /// <summary>
        /// Puts into cell (col, row) a one-row table with a column for each (value, style) pair of
        /// cells and returns it. A bool value is a check box, an Image an image at its own size,
        /// anything else text; a style of "" or "-" is the default style. With fit, every column
        /// whose value is not blank text is fitted to it, and the blank ones share the rest.
        /// </summary>
        public Table AddObjectRow(int col, int row, object[] cells, Graphics g, bool fit)
        {
            Table t = new Table();
            t.margin = margin;
            for (int i = 0; i * 2 < cells.Length; i++)
            {
                string style = i * 2 + 1 < cells.Length ? cells[i * 2 + 1] as string : null;
                t.Put(i, 0, MakeElement(cells[i * 2], style ?? ""));
            }
            Put(col, row, t);
            if (fit)
            {
                for (int i = 0; i < t.columns_.Count; i++)
                {
                    Text txt = t.rows_[0].Get(i).Element as Text;
                    if (txt == null || txt.Value.Trim().Length > 0) t.columns_[i].AdjustWidthByCell(0, g);
                }
            }
            return t;
        }

        /// <summary>Appends an empty row of the given height.</summary>
        public void AddRowSpace(float height)
        {
            Row r = new Row(this);
            r.Height = height;
            rows_.Add(r);
        }

        public void RemoveRow(int row)
        {
            rows_.RemoveAt(row);
        }

        /// <summary>The cell at (col, row), or null when nothing was put there.</summary>
        public Cell GetCell(int col, int row)
        {
            if (row < 0 || row >= rows_.Count || col < 0) return null;
            return rows_[row].Get(col);
        }

        //---------------------------------------------------------------------------------
        // Sizing

        /// <summary>Fits every column to its cell in the given row.</summary>
        public void AdjustAllColumns(int row, Graphics g)
        {
            foreach (Column c in columns_) c.AdjustWidthByCell(row, g);
        }

        /// <summary>Fixes the columns that share the free width at the width they have now.</summary>
        public void AdjustColumns()
        {
            float[] cw = ColumnWidths(Width);
            for (int i = 0; i < columns_.Count; i++)
            {
                if (columns_[i].fixed_) continue;
                columns_[i].width_ = cw[i];
                columns_[i].fixed_ = true;
            }
        }

        /// <summary>Makes every row at least as high as its cells need.</summary>
        public void AdjustRows(Graphics g)
        {
            foreach (Row r in rows_)
                for (int c = 0; c < columns_.Count; c++) r.AdjustHeightByCell(c, g);
        }

        //---------------------------------------------------------------------------------
        // Printing

        /// <summary>Draws the table at Location and returns the rectangle it took.</summary>
        public void Print(Graphics g, ref RectangleF bounds)
        {
            Print(g, new RectangleF(Location, new SizeF(Width, 0)), ref bounds);
        }

        public override void Print(Graphics g, RectangleF rect, ref RectangleF bounds)
        {
            float width = width_ > 0 ? width_ : rect.Width;
            float[] cw, rh;
            Layout(g, width, out cw, out rh);
            float[] xs = Offsets(rect.X, cw);
            float[] ys = Offsets(rect.Y, rh);
            int nc = cw.Length, nr = rh.Length;
            bool[,] covered = new bool[nc, nr];

            for (int r = 0; r < nr; r++)
            {
                for (int c = 0; c < nc; c++)
                {
                    if (covered[c, r]) continue;
                    Cell cell = rows_[r].Get(c);
                    int cs = cell == null ? 1 : Math.Max(1, Math.Min(cell.ColSpan, nc - c));
                    int rs = cell == null ? 1 : EffectiveRowSpan(cell, r);
                    for (int i = c; i < c + cs; i++)
                        for (int j = r; j < r + rs; j++) covered[i, j] = true;
                    RectangleF cr = RectangleF.FromLTRB(xs[c], ys[r], xs[c + cs], ys[r + rs]);
                    if (cr.Height <= 0) continue;

                    if (cell != null && cell.Element != null && cr.Width > 0)
                    {
                        Color back = cell.Element.BackColor;
                        if (!back.IsEmpty)
                            using (Brush b = new SolidBrush(back)) g.FillRectangle(b, cr);
                        RectangleF content = RectangleF.FromLTRB(cr.Left + margin, cr.Top + margin,
                            Math.Max(cr.Left + margin, cr.Right - margin), Math.Max(cr.Top + margin, cr.Bottom - margin));
                        RectangleF used = new RectangleF();
                        cell.Element.Print(g, content, ref used);
                    }

                    if (innerBorderWidth > 0)
                    {
                        if (c + cs < nc) Line(g, innerBorderWidth, cr.Right, cr.Top, cr.Right, cr.Bottom);
                        if (r + rs < nr) Line(g, innerBorderWidth, cr.Left, cr.Bottom, cr.Right, cr.Bottom);
                    }
                    if (cell != null)
                    {
                        Line(g, Math.Max(cell.outerBorderWidth, cell.topBorderWidth), cr.Left, cr.Top, cr.Right, cr.Top);
                        Line(g, Math.Max(cell.outerBorderWidth, cell.bottomBorderWidth), cr.Left, cr.Bottom, cr.Right, cr.Bottom);
                        Line(g, Math.Max(cell.outerBorderWidth, cell.leftBorderWidth), cr.Left, cr.Top, cr.Left, cr.Bottom);
                        Line(g, Math.Max(cell.outerBorderWidth, cell.rightBorderWidth), cr.Right, cr.Top, cr.Right, cr.Bottom);
                    }
                }
            }

            RectangleF all = RectangleF.FromLTRB(rect.X, rect.Y, xs[nc], ys[nr]);
            if (outerBorderWidth > 0 && all.Width > 0 && all.Height > 0)
                using (Pen p = new Pen(Color.Black, outerBorderWidth)) g.DrawRectangle(p, all.X, all.Y, all.Width, all.Height);
            Line(g, bottomBorderWidth, all.Left, all.Bottom, all.Right, all.Bottom);
            bounds = new RectangleF(rect.X, rect.Y, Math.Max(width, all.Width), all.Height);
        }

        public override SizeF HintSize(Graphics g, SizeF size)
        {
            float width = width_ > 0 ? width_ : (size.Width >= Measure.Big / 2 ? NaturalWidth(g) : size.Width);
            float[] cw, rh;
            Layout(g, width, out cw, out rh);
            float h = 0;
            foreach (float x in rh) h += x;
            return new SizeF(width, h);
        }

        //---------------------------------------------------------------------------------
        // Layout helpers

        private void Ensure(int col, int row)
        {
            while (columns_.Count <= col) columns_.Add(new Column(this));
            while (rows_.Count <= row) rows_.Add(new Row(this));
        }

        private void Put(int col, int row, BaseElement element)
        {
            Ensure(col, row);
            List<Cell> cells = rows_[row].cells;
            while (cells.Count <= col) cells.Add(null);
            if (cells[col] == null) cells[col] = new Cell();
            cells[col].Element = element;
            Table t = element as Table;
            if (t != null)
            {
                t.parent_ = this;
                t.parentCell_ = cells[col];
            }
        }

        private static BaseElement MakeElement(object value, string style)
        {
            if (value is bool) return new CheckBox((bool)value, style);
            Image img = value as Image;
            if (img != null) return new Picture(img, img.Width / img.HorizontalResolution, img.Height / img.VerticalResolution);
            BaseElement e = value as BaseElement;
            if (e != null) return e;
            return new Text(value == null ? "" : value.ToString(), style);
        }

        private bool Find(Cell cell, out int col, out int row)
        {
            for (row = 0; row < rows_.Count; row++)
            {
                col = rows_[row].cells.IndexOf(cell);
                if (col >= 0) return true;
            }
            col = row = -1;
            return false;
        }

        private int EffectiveRowSpan(Cell cell, int row)
        {
            return Math.Max(1, Math.Min(cell.RowSpan, rows_.Count - row));
        }

        /// <summary>
        /// Fixed columns keep their width (scaled down together if they do not fit); the others
        /// share the rest equally.
        /// </summary>
        internal float[] ColumnWidths(float total)
        {
            float[] w = new float[columns_.Count];
            float fixedSum = 0;
            int autos = 0;
            foreach (Column c in columns_)
            {
                if (c.fixed_) fixedSum += c.width_;
                else autos++;
            }
            float scale = fixedSum > total && fixedSum > 0 ? total / fixedSum : 1f;
            float share = autos > 0 ? Math.Max(0, total - fixedSum * scale) / autos : 0;
            for (int i = 0; i < w.Length; i++)
                w[i] = columns_[i].fixed_ ? columns_[i].width_ * scale : share;
            return w;
        }

        private static float SpanWidth(float[] cw, int col, int span)
        {
            float w = 0;
            for (int i = col; i < cw.Length && i < col + Math.Max(1, span); i++) w += cw[i];
            return w;
        }

        private float CellNaturalWidth(Cell cell, Graphics g)
        {
            if (cell.Element == null) return 0;
            return cell.Element.HintSize(g, new SizeF(Measure.Big, Measure.Big)).Width + 2 * margin;
        }

        private float CellHeight(Cell cell, float width, Graphics g)
        {
            if (cell.Element == null) return 0;
            return cell.Element.HintSize(g, new SizeF(Math.Max(0, width - 2 * margin), Measure.Big)).Height + 2 * margin;
        }

        /// <summary>The width the table needs with no cell wrapped.</summary>
        private float NaturalWidth(Graphics g)
        {
            if (width_ > 0) return width_;
            float sum = 0;
            for (int c = 0; c < columns_.Count; c++)
            {
                if (columns_[c].fixed_)
                {
                    sum += columns_[c].width_;
                    continue;
                }
                float w = 0;
                foreach (Row r in rows_)
                {
                    Cell cell = r.Get(c);
                    if (cell != null && cell.ColSpan <= 1) w = Math.Max(w, CellNaturalWidth(cell, g));
                }
                sum += w;
            }
            return sum;
        }

        /// <summary>Height of row r from its own cells (not those spanning several rows).</summary>
        private float ContentHeight(int r, float[] cw, Graphics g)
        {
            float h = 0;
            List<Cell> cells = rows_[r].cells;
            for (int c = 0; c < cells.Count && c < cw.Length; c++)
            {
                Cell cell = cells[c];
                if (cell == null || EffectiveRowSpan(cell, r) > 1) continue;
                h = Math.Max(h, CellHeight(cell, SpanWidth(cw, c, cell.ColSpan), g));
            }
            return h;
        }

        private void Layout(Graphics g, float width, out float[] cw, out float[] rh)
        {
            cw = ColumnWidths(width);
            rh = new float[rows_.Count];
            for (int r = 0; r < rows_.Count; r++)
            {
                Row row = rows_[r];
                rh[r] = row.fixed_ ? row.height_ : Math.Max(row.height_, ContentHeight(r, cw, g));
            }
            // A cell spanning rows that needs more than they have makes the last one higher.
            for (int r = 0; r < rows_.Count; r++)
            {
                List<Cell> cells = rows_[r].cells;
                for (int c = 0; c < cells.Count && c < cw.Length; c++)
                {
                    Cell cell = cells[c];
                    if (cell == null) continue;
                    int rs = EffectiveRowSpan(cell, r);
                    if (rs <= 1) continue;
                    int last = r + rs - 1;
                    float have = 0;
                    for (int i = r; i <= last; i++) have += rh[i];
                    float need = CellHeight(cell, SpanWidth(cw, c, cell.ColSpan), g);
                    if (need > have && !rows_[last].fixed_) rh[last] += need - have;
                }
            }
        }

        private static float[] Offsets(float start, float[] sizes)
        {
            float[] o = new float[sizes.Length + 1];
            o[0] = start;
            for (int i = 0; i < sizes.Length; i++) o[i + 1] = o[i] + sizes[i];
            return o;
        }

        private static void Line(Graphics g, float width, float x1, float y1, float x2, float y2)
        {
            if (width <= 0) return;
            using (Pen p = new Pen(Color.Black, width)) g.DrawLine(p, x1, y1, x2, y2);
        }
    }
}
