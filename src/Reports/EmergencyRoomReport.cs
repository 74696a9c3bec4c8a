/*
 * Lists every emergency room visit of every client, active or not, between the filter's From and
 * To dates, one row per visit on landscape pages. PreloadData flattens the visits into records of
 * name, date, hospital and notes. PrintPage prints a heading with the interval and page number,
 * then a numbered grid of records starting at currentClient. It moves that index forward after
 * each page.
 */
using System;
using System.Collections.Generic;

namespace Reports
{
    public class EmergencyRoomReport : PrintReport
    {
        private DateTime from;
        private DateTime to;
        public EmergencyRoomReport() : base("Emergency Room Report") { Landscape = true; }

        #region data
        /// <summary>
        /// Each entry holds four strings in this order: client name, visit date as MM/dd/yyyy,
        /// hospital, notes.
        /// </summary>
        List<List<string>> records = new List<List<string>>();
        #endregion

        #region styles
        readonly string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        readonly string style = "fontFamily:Arial;fontSize:10";
        readonly string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        readonly string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        readonly string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        readonly string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        readonly System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Brushes.Black, 0.01f);
        #endregion

        /// <summary>
        /// Indexes records, not clients: a client with three visits takes three rows.
        /// </summary>
        int currentClient = 0;
        float rowHeight = 0.2f;
        float sepWidth = 0.3f;

        #region Create report

        public override bool PreloadData(System.Data.IDbConnection conn)
        {
            records.Clear();
            from = Filter.DateFrom.Date;
            to = Filter.DateTo.Date;
            // Records follow the order of AllClients, with each client's visits in the order Get
            // returns them.
            foreach (var client in Client.AllClients())
            {
                var visits = Client.EmergencyRoom.Get(client.Storage, from, to);
                if (visits.Count>0)
                {
                    foreach (var visit in visits)
                    {
                        var record = new List<string>();
                        record.Add(client.FullName);
                        record.Add(Utils.DTime.ToMMddyyyy(visit.Date, "/"));
                        record.Add(visit.Hospital);
                        record.Add(visit.Notes);
                        records.Add(record);
                    }
                }
            }
            // Always true; with no visits in the range the grid is empty.
            return true;
        }

        public override void PrintPage(System.Drawing.Printing.PrintPageEventArgs e)
        {
            float top = page.Top;

            RepTable.Table table = new RepTable.Table();

            table.Location = new System.Drawing.PointF(page.Left, top + 0.1f);
            table.Width = page.Width;
            table.margin = 0;

            System.Drawing.RectangleF bounds = new System.Drawing.RectangleF();
            // The heading carries the page number, since a long interval can span several pages.
            table.AddObjectRow(0, table.Rows.Count, new object[] { "Emergency Room Visits on " + Utils.DTime.IntervalText(from,to), styleBold, "page " + currentPage_, style }, e.Graphics);

            table.Print(e.Graphics, ref bounds);

            top = bounds.Bottom;

            float height = page.Height - top;

            // Page 1 starts again at the first record for a new print run.
            if (currentPage_ == 1)
            {
                currentClient = 0;
            }

            var rowHeight = 0.2f;

            // Each visit row is two row heights tall, and two row heights are kept for the header.
            // With 6.2 left: (6.2-0.4)/0.2/2 = 14 rows.
            int rows = (int)((height - 2 * rowHeight) / rowHeight / 2);
            if (rows > (records.Count - currentClient)) rows = (records.Count - currentClient);

            var grid = table.AddTable(0, 2, rows);

            grid.Width = table.Width;

            grid.Add(0, 0, "", styleBold);
            grid.Add(1, 0, "Name", styleBold);
            grid.Add(2, 0, "Date", styleBold);
            grid.Add(3, 0, "Hospital", styleBold);
            grid.Add(4, 0, "Notes", styleBold);
            grid.Rows[0].Height = 2 * rowHeight;

            // Every column except Name is fitted to its header; Name is never passed to
            // AdjustWidthByCell.
            for(int c=0;c<grid.Columns.Count;c++)
            {
                grid.GetCell(c, 0).outerBorderWidth = 0.01f;
                if(c!=1) grid.Columns[c].AdjustWidthByCell(0, e.Graphics);
            }

            for (int r = 0; r < rows; r++)
            {
                List<string> rec = records[currentClient + r];
                // Row numbers continue across pages.
                grid.Add(0, r + 1, (currentClient + r + 1).ToString(),style+";align:center");
                grid.Add(1, r + 1, rec[0], styleTitle + ";align:center");
                grid.Add(2, r + 1, rec[1], styleTitle + ";align:center");
                grid.Add(3, r + 1, rec[2], styleTitle + ";align:center");
                grid.Add(4, r + 1, rec[3], styleTitle + ";align:center");

                grid.Rows[r + 1].Height = rowHeight * 2;

                for (int c = 0; c < grid.Columns.Count; c++)
                {
                    grid.GetCell(c, r + 1).outerBorderWidth = 0.01f;
                    if (c != 1) grid.Columns[c].AdjustWidthByCell(r + 1, e.Graphics);
                }

            }

            table.Print(e.Graphics, ref bounds);

            // Asks for another page only while records remain past this page. currentClient then
            // points at the first of them.
            if ((records.Count - currentClient) > rows)
            {
                currentClient += rows;
                e.HasMorePages = true;
            }
        }
        #endregion
    }
}
