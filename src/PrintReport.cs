/*
 * Base class for printed reports built on one PrintDocument that the print dialog and preview
 * dialog share. The constructor hooks the document events and sets half-inch margins and simplex
 * printing. For each run, BeginPrint resets the page counter and the collected print records. Each
 * PrintPage event converts the margins to inches in `page` and hands drawing to the virtual
 * PrintPage(e), either directly or through a bitmap when pages are exported as JPEG or turned 180
 * degrees. EndPrint writes the collected PrintRecords to the database, but only for real prints,
 * not previews; subclasses draw pages with the measuring, check box, header and footer helpers.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using RepTable;
using Sql;
using System.Data;

/// <summary>
/// The function of this class is to provide common methods for printing reports and to do common initialization.
/// </summary>
public class PrintReport
{
    /// <summary>
    /// Styles are semicolon-separated key:value strings read by LineString; the Title and Address
    /// pair is used by AddStandartHeader and PrintStandartHeader.
    /// </summary>
    protected const string SHStyle_Title = "fontFamily:Arial;fontSize:18;fontStyle:bold";
    protected const string SHStyle_Address = "fontFamily:Arial;fontSize:14;fontStyle:bold";
    protected const string SHPlain_Title = "fontFamily:Arial;fontSize:14;fontStyle:bold";
    protected const string SHPlain_Address = "fontFamily:Arial;fontSize:11;fontStyle:bold";

    /// <summary>
    /// Hook for subclasses to load report data through the given connection; the base version does
    /// nothing and reports success.
    /// </summary>
    virtual public bool PreloadData(IDbConnection conn)
    {
        return true;
    }

    /// <summary>
    /// Opens a connection with DBUtils.OpenConnection and passes it to the virtual overload.
    /// </summary>
    public bool PreloadData()
    {
        return PreloadData(DBUtils.OpenConnection);
    }

    /// <summary>
    /// When true and the run is not a preview, each page is drawn only on a bitmap, and the bitmaps
    /// are saved as JPEG files after the last page; nothing is drawn on the printer graphics.
    /// </summary>
    public bool PrintToImage = Global.ReportsAsImage;
    /// <summary>
    /// If either this or ImageSavePath is null on the first page of an image run, a save dialog
    /// fills both.
    /// </summary>
    public string ImagePrefixe = null;
    public string ImageSavePath = null;

    //================= PROPERTIES =====================
    private ReportFilter filter_ = new ReportFilter();

    public ReportFilter Filter
    {
        get { return filter_; }
        set { filter_ = value; }
    }

    protected string name_ = "";
    public string Name
    {
        get { return name_; }
    }
    //============== PROPERTIES END ==================
    //================ ATTRUBUTES ====================

    /// <summary>
    /// Pagenumber starts with one and the first page which gets printed to describes with setting pagenum to 1;
    /// </summary>
    protected int currentPage_ = 0;
    protected float currentY = 0;
    protected float currentX = 0;
    /// <summary>
    /// The same document is assigned to dialog_ and preview_, so page settings and event handlers
    /// apply to both printing and preview.
    /// </summary>
    protected PrintDocument doc_ = new PrintDocument();
    protected PrintPreviewDialog preview_ = new PrintPreviewDialog();
    protected PrintDialog dialog_ = new PrintDialog();
    /// <summary>
    /// Cleared in BeginPrint, filled through AddPrintRecord while pages print, and written to the
    /// database in EndPrint.
    /// </summary>
    private BaseObject<PrintRecord>.List_t printRecords_ = new BaseObject<PrintRecord>.List_t();

    /// <summary>
    /// page numbers from this list will be rotated 180 degree
    /// </summary>
    public List<int> RotatedPages = new List<int>();

    /// <summary>
    /// Orientation of the printpage. Either landscape or portrait mode.
    /// </summary>
    public bool Landscape
    {
        get{
            return doc_.DefaultPageSettings.Landscape;
        }
        set{
            doc_.DefaultPageSettings.Landscape = value;
        }
    }
    /// <summary>
    /// One bitmap per page in image mode; cleared on page 1 and disposed after being saved once the
    /// last page is done.
    /// </summary>
    List<Bitmap> images_ = new List<Bitmap>();
    //================== ATTRUBUTES END ==================

    protected RectangleF page = new RectangleF();
    /// <summary>
    /// Vertical spacing in inches used by PrintStandartHeader: a quarter of it between address
    /// lines, the full amount below the header.
    /// </summary>
    private float dy = 0.2f;
        
    public PrintReport()
        : this("")
    {
    }
    public bool ExternalExport = false;
    /// <summary>
    /// Wires the dialog, preview and document together and hooks the begin, page and end events
    /// before any printing can start.
    /// </summary>
    public PrintReport(string name)
    {
        name_ = name;
        dialog_.Document = doc_;
        preview_.Document = doc_;
        doc_.PrintPage += new PrintPageEventHandler(doc__PrintPage);
        doc_.BeginPrint += new PrintEventHandler(doc__BeginPrint);
        doc_.EndPrint += new PrintEventHandler(doc__EndPrint);
        doc_.QueryPageSettings += PrintVersion1.Document.UprightLandscape;
        dialog_.PrinterSettings.PrintToFile = false;
        // Margins are in hundredths of an inch, so 50 is half an inch; doc__PrintPage divides by
        // 100 to work in inches.
        doc_.DefaultPageSettings.Margins.Left = 50;
        doc_.DefaultPageSettings.Margins.Top = 50;
        doc_.DefaultPageSettings.Margins.Right = 50;
        doc_.DefaultPageSettings.Margins.Bottom = 50;
        doc_.DefaultPageSettings.PrinterSettings.Duplex = Duplex.Simplex;
    }

    protected void AddPrintRecord(string type, uint printId, string printCode)
    {
        printRecords_.Add(new PrintRecord(type, printId, printCode));
    }

    protected void AddPrintRecord(string type, uint printId)
    {
        // A record made with an empty code is written in EndPrint only if printId is greater than
        // zero.
        AddPrintRecord(type, printId, "");
    }

    //==================================================
    public BaseObject<PrintRecord>.List_t PrintRecords
    {
        get { return printRecords_; }
    }
    //==================================================

    virtual public void BeforeEndPrint()
    {
    }

    /// <summary>
    /// Writes any generated PrintRecord to the database.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void doc__EndPrint(object sender, PrintEventArgs e)
    {
        // Previews skip the database step, so only a real print creates records.
        if (!doc_.PrintController.IsPreview)
        {
            // Called before the records are read, so a subclass can still add records here.
            BeforeEndPrint();
            BaseObject<PrintRecord>.List_t lst = PrintRecords;
            if (lst.Count > 0)
            {
                IDbConnection db = DBUtils.OpenConnection;
                string info = "";
                foreach (PrintRecord rec in lst)
                {
                    // Records with an empty type, or with a zero id and an empty code, are skipped
                    // without a message.
                    if (rec.Type.Length > 0 && (rec.PrintId > 0 || rec.PrintCode.Length > 0))
                    {
                        // Each record gets its own transaction, so a failed record is rolled back
                        // and its message shown while the loop goes on with the rest.
                        IDbTransaction t = DBUtils.BeginTransaction(db);
                        bool res = rec.Create(db, t, ref info);
                        if (res)
                            t.Commit();
                        else
                        {
                            t.Rollback();
                            MessageBox.Show(info);

                        }
                    
                    }
                }
            }
        }
    }

    private void doc__BeginPrint(object sender, PrintEventArgs e)
    {
        // Both are reset at the start of every run, so a print after a preview counts pages from 1
        // again and does not repeat records.
        currentPage_ = 0;
        printRecords_.Clear();
    }

    private void doc__PrintPage(object sender, PrintPageEventArgs e)
    {
        currentPage_++;
        Graphics gr = e.Graphics;
        gr.PageUnit = GraphicsUnit.Inch;
        // MarginBounds is in hundredths of an inch and the unit is now inches; for an 850 by 1100
        // page with 50 margins this gives page = (0.5, 0.5, 7.5, 10).
        page = new RectangleF(e.MarginBounds.Left / 100f, e.MarginBounds.Top / 100f, e.MarginBounds.Width / 100f, e.MarginBounds.Height / 100f);

        if (PrintToImage && !doc_.PrintController.IsPreview)
        {
            if (currentPage_ == 1)
            {
                images_.Clear();
            }

            // The dialog is asked only on page 1; if it is cancelled both values stay null, no
            // drawing happens below, HasMorePages stays false, and the run ends after that page
            // with nothing saved.
            if (currentPage_ == 1 && (ImageSavePath == null || ImagePrefixe == null))
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = "JPEG Images | *.jpg";

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    FileInfo fi = new FileInfo(dlg.FileName);
                    ImageSavePath = fi.Directory.FullName;
                    // A ".jpg" extension, in any case, is taken off the end. The prefix is later
                    // joined with "_page_N" and ".jpg" again.
                    ImagePrefixe = fi.Extension.Equals(".jpg", StringComparison.OrdinalIgnoreCase) ? Path.GetFileNameWithoutExtension(fi.Name) : fi.Name;
                }
            }
            if (ImageSavePath != null && ImagePrefixe != null)
            {
                // Sized from PageBounds, which is in hundredths of an inch, and set to 100 dpi, so
                // one pixel is one hundredth and drawing in inches lands where it would on paper.
                Bitmap drawing = new Bitmap(e.PageBounds.Width, e.PageBounds.Height, e.Graphics);
                drawing.SetResolution(100, 100);
                Graphics g = Graphics.FromImage(drawing);
                g.PageUnit = GraphicsUnit.Inch;
                g.Clear(Color.White);
                // This overload passes the bitmap graphics; the base version draws the page on g.
                PrintPage(e, g);
                g.Dispose();
                images_.Add(drawing);
            }
        }
        else
        {
            // Pages in RotatedPages are turned only on real prints; the preview shows them
            // upright.
            if (RotatedPages.Contains(currentPage_) && !doc_.PrintController.IsPreview)
            {
                // The page is drawn on a white bitmap and then turned 180 degrees about its
                // centre, so it still fills the same page area.
                Bitmap drawing = new Bitmap(e.PageBounds.Width, e.PageBounds.Height, e.Graphics);
                drawing.SetResolution(100, 100);
                Graphics g = Graphics.FromImage(drawing);
                g.PageUnit = GraphicsUnit.Inch;
                g.Clear(Color.White);
                PrintPage(e, g);
                drawing.RotateFlip(RotateFlipType.Rotate180FlipNone);
                // The destination is given in inches because e.Graphics uses inch units: 850
                // pixels at 100 dpi gives 8.5 inches.
                RectangleF rdest = new RectangleF(0, 0, drawing.Width / drawing.HorizontalResolution ,drawing.Height / drawing.VerticalResolution);
                RectangleF rsource = new RectangleF(0, 0, drawing.Width, drawing.Height);
                e.Graphics.DrawImage(drawing, rdest, rsource, GraphicsUnit.Pixel);
                e.Graphics.Flush();
                g.Dispose();
                drawing.Dispose();
            }
            else
                PrintPage(e);
        }

        // HasMorePages was set by the subclass's PrintPage, so this block runs once, after the
        // last page.
        if (!e.HasMorePages && PrintToImage && !doc_.PrintController.IsPreview)
        {
            if (images_.Count > 0)
            {
                for (int i = 0; i < images_.Count; i++)
                {
                    // One page is saved as prefix.jpg; several pages get numbered names, for
                    // example prefix "rep" and 3 pages gives rep_page_1.jpg to rep_page_3.jpg.
                    images_[i].Save(ImageSavePath + "\\" + ImagePrefixe + (images_.Count == 1 ? "" : "_page_" + (i + 1)) + ".jpg", ImageFormat.Jpeg);
                    images_[i].Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Measures the text unbounded, on one line, in the current graphics unit, which is inches
    /// inside doc__PrintPage.
    /// </summary>
    public SizeF GetSize(PrintPageEventArgs e, string text, string style)
    {
        LineString ls = new LineString(text, style);
        StringFormat nf = new StringFormat();
        return Text.MeasureString(e.Graphics, ls.Text, ls.Font, new PointF(), nf);
    }

    /// <summary>
    /// Draws and measures, passing false for onlysize.
    /// </summary>
    public virtual void PrintString(PrintPageEventArgs e, string text, string style, RectangleF rect, ref SizeF size)
    {
        PrintString(e, text, style, rect, ref size, false);
    }


    /// <summary>
    /// Centres the mark and text block in rect: with rect.Left 1, rect.Width 4 and a block 2 wide,
    /// drawing starts at x = 2. PrintCheckBox then measures the block again with a "V" mark.
    /// </summary>
    public void PrintCentralCheckBox(PrintPageEventArgs e, bool check, string text, string style, RectangleF rect, ref RectangleF realRect, bool onlySize, Pen pen)
    {
        string stbold = style + ";fontStyle:bold";
        SizeF markSize = GetSize(e, "X", stbold);

        SizeF textSize = GetSize(e, text, style);

        realRect.Size = new SizeF(markSize.Width + textSize.Width, textSize.Height);

        float d = rect.Left + (rect.Width - realRect.Width)/2;
        PrintCheckBox(e, d, check, text, style, rect, ref realRect, onlySize, pen);

    }

    /// <summary>
    /// Sets only realRect.Size, never its location. When onlySize is false it draws a bold "V" with
    /// a square box if checked, or "_" in the plain style if not, then the text.
    /// </summary>
    public void PrintCheckBox(PrintPageEventArgs e, float x, bool check, string text, string style, RectangleF rect, ref RectangleF realRect, bool onlySize, Pen pen)
    {
        string stbold = style + ";fontStyle:bold";
        SizeF markSize = GetSize(e, "V", stbold);

        SizeF textSize = GetSize(e, text, style);

        realRect.Size = new SizeF(markSize.Width + textSize.Width, textSize.Height);
        if (!onlySize)
        {
            string mark = check ? "V" : "_";
            SizeF dummy = new SizeF();
            PrintString(e, mark, check ? stbold : style, new RectangleF(x, rect.Y, markSize.Width, markSize.Height), ref dummy);
            if (check)
            {
                // The box is square, with the mark's height as its side, so the text below is also
                // shifted right by that height rather than by the mark's width.
                e.Graphics.DrawRectangle(pen, x, rect.Y, markSize.Height, markSize.Height);
            }
            PrintString(e, text, style, new RectangleF(x + markSize.Height, rect.Y, rect.Width, rect.Height), ref dummy);
        }

    }

    public void PrintNearCheckBox(PrintPageEventArgs e, bool check, string text, string style, RectangleF rect, ref RectangleF realRect, bool onlySize, Pen pen)
    {
        PrintCheckBox(e, rect.Left, check, text, style, rect, ref realRect, onlySize, pen);
    }

    /// <summary>
    /// Prints or measures a line of text in the rectangle
    /// </summary>
    /// <param name="e"></param>
    /// <param name="text"></param>
    /// <param name="style"></param>
    /// <param name="rect"></param>
    /// <param name="size">the rectangle margins if onlysize is true, the real size otherwise</param>
    /// <param name="onlysize"></param>
    public virtual void PrintString(PrintPageEventArgs e, string text, string style, RectangleF rect, ref SizeF size, bool onlysize)
    {
        LineString ls = new LineString(text, style);
        StringFormat nf = new StringFormat();
        // Only the values far, near and center change the alignment; any other value keeps the
        // default StringFormat alignment.
        if (ls.Has("align"))
        {
            switch (ls.getString("align"))
            {
                case "far": nf.Alignment = StringAlignment.Far; break;
                case "near": nf.Alignment = StringAlignment.Near; break;
                case "center": nf.Alignment = StringAlignment.Center; break;
            }
        }
        // The size is measured inside rect.Size, so wrapped text reports its wrapped height, and
        // it is measured even when drawing.
        size = Text.MeasureString(e.Graphics, ls.Text, ls.Font, rect.Size, nf);
        if (!onlysize)
        {
            Text.DrawString(e.Graphics, ls.Text, ls.Font, ls.DrawBrush, rect, nf);
        }
    }



    /// <summary>
    /// Prints a page if we use the eventhandler approach.
    /// </summary>
    /// <param name="e"></param>
    public virtual void PrintPage(PrintPageEventArgs e)
    {
    }

    /// <summary>
    /// Used by the image and rotation paths: the page is drawn on g with the original bounds, and
    /// whether more pages follow is copied back to e.
    /// </summary>
    public virtual void PrintPage(PrintPageEventArgs e, Graphics g)
    {
        // The page is drawn on g, and whether more pages follow is passed back to e.
        PrintPageEventArgs ge = new PrintPageEventArgs(g, e.MarginBounds, e.PageBounds, e.PageSettings);
        PrintPage(ge);
        e.HasMorePages = ge.HasMorePages;
    }

    /// <summary>
    /// Adds a row with one column holding three lines: the company name in the title style, then
    /// the address line and the phone and fax line.
    /// </summary>
    public void AddStandartHeader(PrintPageEventArgs e, BaseElement main)
    {
        RowElement r = new RowElement(); ;
        ColumnElement col = new ColumnElement();
        main.Add(r);
        r.Add(col);
        col.Add(Company.Name, SHStyle_Title);
        col.Add(String.Format("{0} {1}, {2} {3}", Company.Address, Company.City, Company.State, Company.Zip), SHStyle_Address);
        col.Add(String.Format("Phone: {0}, Fax: {1}",Company.Phone,Company.Fax), SHStyle_Address);        
    }

    public void PrintPlainHeader(PrintPageEventArgs e, ref float y, string [] styles = null)
    {
        PrintPlainHeader(e, e.Graphics, ref y, styles);
    }

    /// <summary>
    /// Depends on `page` set by doc__PrintPage; the table starts 0.1 inch below y, spans the page
    /// width, and y is moved to the bottom of what was printed.
    /// </summary>
    public void PrintPlainHeader(PrintPageEventArgs e, Graphics gr, ref float y, string[] styles = null)
    {
        RepTable.Table t = new Table();
        t.Location = new PointF(page.Left, y+0.1f);
        t.Width = page.Width;
        t.margin = 0;
        RectangleF rt = new RectangleF();
        PlainHeader(t, styles);
        t.Print(gr, ref rt);
        y = rt.Bottom;
    }

    /// <summary>
    /// A non-null styles array needs at least two entries: index 0 for the name line, index 1 for
    /// the other two lines.
    /// </summary>
    public void PlainHeader(RepTable.Table main, string[] styles = null)
    {
        PlainHeader(main,
        styles == null ? "fontName:Arial;fontSize:14;fontStyle:bold,italic" : styles[0],
        styles == null ? "fontName:Arial;fontSize:12;fontStyle:bold,italic" : styles[1]);
    }

    /// <summary>
    /// Adds three centred lines to column 0: the SELRABEXName value in upper case, then the address
    /// and place, then the phone and fax.
    /// </summary>
    public void PlainHeader(RepTable.Table main, string st1, string st2)
    {
        string address = Company.Address;
        string place = String.Format("{0}, {1} {2}", Company.City, Company.State, Company.Zip);
        string phone = String.Format("Phone: {0}", Company.SELRABEXPhone);
        string fax = String.Format("Fax: {0}", Company.SELRABEXFax);
        main.Add(0, Company.SELRABEXName.ToUpper(), st1 + ";align:center");
        main.Add(0, address + " " + place, st2 + ";align:center");
        main.Add(0, phone + " " + fax, st2 + ";align:center");
    }

    public void PrintStandartHeader(PrintPageEventArgs e, ref float y)
    {
        SizeF s = new SizeF();
        string address = Company.Address;
        string place = String.Format("{0}, {1} {2}", Company.City, Company.State, Company.Zip);
        string phone = String.Format("Phone: {0}", Company.Phone);
        string fax = String.Format("Fax: {0}", Company.Fax);
        string [] list= new string [] { address, place, phone, fax };
        float maxWidth = 0;
        for (int i = 0; i < 4; ++i)
        {
            SizeF s2 = GetSize(e, list[i], SHStyle_Address);
            if (s2.Width > maxWidth) maxWidth = s2.Width;
        }
        float t = y;
        for (int i = 0; i < 4; ++i)
        {
            PrintString(e, list[i], SHStyle_Address, new RectangleF(page.Width + page.Left - maxWidth, t, maxWidth, page.Height), ref s);
            t += s.Height + dy/4;    
        }
        PrintString(e, Company.Name, SHStyle_Title, new RectangleF(page.Left, y, (float)(page.Width - maxWidth*1.2), page.Height), ref s);
        y = (t > s.Height + y + dy) ? t : s.Height + y + dy;
    }

    /// <summary>
    /// Displays the report in a preview dialog form.
    /// </summary>
    public void Preview()
    {
        // Opens the shared preview maximized and waits until it is closed; the preview run sends
        // no records to the database.
        preview_.WindowState = FormWindowState.Maximized;
        preview_.ShowDialog();
    }

    /// <summary>
    /// Draws four rules 0.1 inch above the bottom margin, each a fifth of the page width long and
    /// starting every quarter width, then places the centred title and a blank line right above
    /// them. For a 7.5 inch page, the rules are 1.5 long and 1.875 apart.
    /// </summary>
    public void PrintReviewFooter(PrintPageEventArgs e, string style, Pen pen, ref RectangleF rf)
    {
        ColumnElement cl = new ColumnElement();
        cl.Add("INFORMATION  UPDATES / REVIEWS:", style+";align:center"); 
        cl.Add(" ");
        float len = page.Width / 5;
        float width = page.Width / 4;        
        float y = page.Top + page.Height - 0.1f;
        for (int i = 0; i < 4; i++)
        {
            e.Graphics.DrawLine(pen, page.Left + i * width, y, page.Left + i * width + len, y);
        }
        y -= cl.HintSize(e.Graphics, page.Size).Height;
        cl.Print(e.Graphics, new RectangleF(page.Left, y, page.Width, page.Bottom - y), ref rf);
    }




    /// <summary>
    /// Hook for subclasses; the base version does nothing.
    /// </summary>
    public virtual void Export()
    {
    }
        
}
