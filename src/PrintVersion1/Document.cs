// PrintVersion1: a document of pages built by Create (overridden by each report), shown by
// Preview in a WinForms print preview whose PrintDocument draws the pages in turn. A Page holds
// one root Table; PrintPage lays it out for a Graphics into a PreparedPrint.Page that draws it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace PrintVersion1
{
    public class Document
    {
        private readonly List<Page> pages_ = new List<Page>();

        public bool Landscape { get; set; }

        /// <summary>When set, Preview first lets the user choose the page setup.</summary>
        public bool AskPage { get; set; }

        public List<Page> Pages
        {
            get { return pages_; }
        }

        public Page AddPage()
        {
            Page p = new Page(Landscape);
            pages_.Add(p);
            return p;
        }

        /// <summary>Builds the pages; called by Preview.</summary>
        public virtual void Create()
        {
        }

        /// <summary>
        /// QueryPageSettings handler for Mono, whose print preview draws each page on a bitmap of
        /// the paper's portrait size and so cuts a landscape page: the page is made an upright one
        /// of the turned paper size (same bounds for the drawing).
        /// </summary>
        public static void UprightLandscape(object sender, QueryPageSettingsEventArgs e)
        {
            if (Type.GetType("Mono.Runtime") == null || !e.PageSettings.Landscape) return;
            PaperSize p = e.PageSettings.PaperSize;
            e.PageSettings.Landscape = false;
            e.PageSettings.PaperSize = new PaperSize(p.PaperName, p.Height, p.Width);
        }

        /// <summary>Rebuilds the pages with Create and shows them in a print preview dialog.</summary>
        public void Preview()
        {
            pages_.Clear();
            Create();
            using (PrintDocument doc = new PrintDocument())
            {
                doc.DefaultPageSettings.Landscape = Landscape;
                doc.DefaultPageSettings.Margins = new Margins(50, 50, 50, 50);
                doc.QueryPageSettings += UprightLandscape;
                if (AskPage)
                {
                    using (PageSetupDialog dlg = new PageSetupDialog())
                    {
                        dlg.Document = doc;
                        if (dlg.ShowDialog() != DialogResult.OK) return;
                    }
                }
                int index = 0;
                doc.BeginPrint += delegate { index = 0; };
                doc.PrintPage += delegate(object sender, PrintPageEventArgs e)
                {
                    if (index < pages_.Count)
                    {
                        e.Graphics.PageUnit = GraphicsUnit.Inch;
                        Rectangle m = e.MarginBounds;
                        RectangleF area = new RectangleF(m.Left / 100f, m.Top / 100f, m.Width / 100f, m.Height / 100f);
                        Page p = pages_[index];
                        p.Prepare(e.Graphics, p.HasBounds ? p.Bounds : area).Print(e.Graphics);
                    }
                    index++;
                    e.HasMorePages = index < pages_.Count;
                };
                using (PrintPreviewDialog dlg = new PrintPreviewDialog())
                {
                    dlg.Document = doc;
                    dlg.WindowState = FormWindowState.Maximized;
                    dlg.ShowDialog();
                }
            }
        }
    }

    public class Page
    {
        private readonly Table table_ = new Table();
        private RectangleF? bounds_;

        /// <summary>
        /// The area (in inches) used when no Bounds were set: a letter page less half-inch margins.
        /// </summary>
        public RectangleF DefaultBounds;

        internal Page(bool landscape)
        {
            DefaultBounds = landscape ? new RectangleF(0.5f, 0.5f, 10f, 7.5f) : new RectangleF(0.5f, 0.5f, 7.5f, 10f);
        }

        public Table Table
        {
            get { return table_; }
        }

        /// <summary>The area (in inches) the page's table is laid out in.</summary>
        public RectangleF Bounds
        {
            get { return bounds_ ?? DefaultBounds; }
            set { bounds_ = value; }
        }

        internal bool HasBounds
        {
            get { return bounds_.HasValue; }
        }

        /// <summary>Lays the page out for g (in inches) within Bounds.</summary>
        public PreparedPrint.Page PrintPage(Graphics g)
        {
            return Prepare(g, Bounds);
        }

        internal PreparedPrint.Page Prepare(Graphics g, RectangleF area)
        {
            g.PageUnit = GraphicsUnit.Inch;
            // The page's table is laid out as the single cell of a borderless, padless holder,
            // which gives it the page width.
            RepTable.Table holder = new RepTable.Table();
            holder.Location = area.Location;
            holder.Width = area.Width;
            holder.margin = 0;
            if (table_.Columns.Count > 0 && table_.Rows.Count > 0)
            {
                RepTable.Table grid = holder.AddTable(0, 0, table_.Columns.Count, table_.Rows.Count);
                grid.margin = 0.02f;
                if (table_.Width > 0) grid.Width = table_.Width;
                grid.outerBorderWidth = table_.CellStyle.outerBorderWidth_;
                table_.Fill(grid, g);
                table_.Size(grid, g);
            }
            return new PreparedPrint.Page(holder);
        }
    }

    public static class PreparedPrint
    {
        /// <summary>A page laid out and ready to draw.</summary>
        public class Page
        {
            private readonly RepTable.Table table_;

            internal Page(RepTable.Table table)
            {
                table_ = table;
            }

            public void Print(Graphics g)
            {
                g.PageUnit = GraphicsUnit.Inch;
                RectangleF bounds = new RectangleF();
                table_.Print(g, ref bounds);
            }
        }
    }
}
