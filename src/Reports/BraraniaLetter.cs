/*
 * Prints one letter page per client active on the filter day, with the client's name and Medicaid
 * number on underlined fields between fixed lines of text. PreloadData must run first: it fills
 * clients_, and PrintPage then walks that list with currentClient as a cursor kept between page
 * calls. The print framework calls PrintPage again only when the previous call set HasMorePages.
 * So each call prints the client at the cursor and moves the cursor on only if another client
 * remains.
 */
using RepTable;
using Sql;
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;

namespace Reports
{
    public class BraraniaLetter : PrintReport
    {
        /// <summary>
        /// Filled by PreloadData and read by PrintPage in order; its count sets the number of
        /// pages.
        /// </summary>
        BaseObject<Client>.List_t clients_ = new BaseObject<Client>.List_t();
        DateTime dt_;
        String styleTitle = "fontSize:14;fontStyle:bold;align:center";
        String style = "fontSize:12";
        String styleBold = "fontSize:12;fontStyle:bold";
        String styleData = "fontSize:12;fontStyle:bold";
        String styleCheck = "fontSize:12;fontStyle:bold;align:right";
        Pen   pen = new Pen(Brushes.Black, 0.01f);
        /// <summary>
        /// Index of the client the next page prints; it survives between PrintPage calls.
        /// </summary>
        int   currentClient = 0;

        public BraraniaLetter()
            : base("Brarania Letter")
        {
        }

        public override bool PreloadData(IDbConnection conn)
        {
            clients_.Clear();
            dt_ = Filter.Day.Date;
            // Clients are loaded straight into clients_, and the load result is ignored, so this
            // always reports success.
            Client.LoadActiveClients(dt_, conn , clients_);
            return true;
        }

        public override void PrintPage(PrintPageEventArgs e)
        {
            float top = page.Top;
            Table m = new Table();
            m.Location = new PointF(page.Left, top+0.1f);
            m.Width = page.Width;
            m.margin = 0;
            RectangleF rc = new RectangleF();
            PlainHeader(m);
            // currentPage_ is 1 at the start of a print run, so resetting here lets the same
            // instance print again from the first client.
            if (currentPage_ == 1)
            {
                currentClient = 0;
            }
            int clientsPerPage = 1;
            // With an empty list the page holds only the header, and no further page is requested.
            if (currentClient < clients_.Count)
            {
                Client client = clients_[currentClient];
                m.Add(0, " ", styleData);
                m.Add(0, " ", styleData);
                m.Add(0, " ", styleData);
                m.Add(0, " ", styleData);
                m.Add(0, "From: Jordan Miller, Director", style);
                m.Add(0, " ", styleData);
                m.Add(0, " ", styleData);
                m.Add(0, " ", styleData);
                m.Add(0, " ", styleData);
                // The array alternates text and style, giving seven cells: label, name, spacer,
                // spacer, label, Medicaid number, spacer. Cells 1 and 5 are the value fields
                // underlined below.
                Table t = m.AddObjectRow(0, m.Rows.Count, new object[] {
                    "Client’s name: ", style, client.FullName, styleBold, " ", "-", " ", "-",
                    "Medicaid # ", style, client.Medicaid, styleBold, " ", "-" }, e.Graphics);
                t.AdjustAllColumns (0, e.Graphics);
                t.GetCell(1, 0).bottomBorderWidth = 0.01f;
                t.GetCell(5, 0).bottomBorderWidth = 0.01f;
                m.Add(0, " ", styleData);
                m.Add(0, " ", styleData);
                m.Add(0, " ", styleData);
                m.Add(0, " ", styleData);
                m.Add(0, "MIF’s dates were sent to UniHealth SOURCE on 08/12/2009. ", style);
                m.Add(0, " ", styleData);
                m.Add(0, " ", styleData);
                m.Add(0, " ", styleData);
                m.Add(0, " ", styleData);
                m.Add(0, "Jordan Miller", style);
                m.Add(0, " ", styleData);
                m.Add(0, "08/12/2009", style);
                m.Print(e.Graphics, ref rc);
            }
            // Moves on only when clients remain after this one. With 3 clients the checks give
            // 3>1, 2>1, then 1>1 false, so exactly three pages print.
            if (clients_.Count - currentClient > clientsPerPage)
            {
                currentClient+= clientsPerPage;
                e.HasMorePages = true;
            }
        }

        /// <summary>
        /// Replaces %Company% with the company name, measures begin as one bold line, and gives the
        /// rest of the table width to last. Trim is given that width. txt.Value fills the cell
        /// beside the lead on the first row. The string Trim returns, with leading spaces dropped,
        /// goes into a second full-width row whose height is fitted to it.
        /// </summary>
        void PrintBoldBeginText(String begin, String last, Table main, Graphics g)
        {
            last = last.Replace("%Company%", Company.Name);
            SizeF size = Text.OneLineSize (g, begin, styleBold);
            float beginWidth = size.Width;
            float lastWidth = main.Width - beginWidth;
            Text txt = new Text (last, style);
            String rest = txt.Trim (lastWidth, g).TrimStart (new char[] {' '});
            Table t = main.AddObjectRow (0, main.Rows.Count, new object[] {
                begin, styleBold, txt.Value, style }, g);
            t.Columns[0].Width = beginWidth;
            t.Columns[1].Width = lastWidth;
            t.Rows[0].Height = size.Height;
            t = main.AddObjectRow (0, main.Rows.Count, new object[] {
                rest, style }, g);
            t.Columns[0].Width = main.Width;
            t.Rows[0].AdjustHeightByCell(0, g);
        }
    }
}
