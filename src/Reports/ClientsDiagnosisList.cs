/*
 * Prints every client active on the filter day with all that day's ICD codes, one bordered row per
 * client on landscape pages. PreloadData loads the active clients into clients_. PrintPage fills a
 * two-column grid starting at currentClient, then drops trailing rows that make the grid too tall.
 * currentClient therefore ends at the first client not printed, and the next page starts there.
 */
using System;
namespace Reports
{
    public class ClientsDiagnosisList : PrintReport
    {
        DateTime dt_;
        /// <summary>
        /// Sets the day and the list from Client.ActiveClients. PreloadData later replaces both,
        /// using the filter day.
        /// </summary>
        public ClientsDiagnosisList(Sql.BaseObject<Client>.List_t clients,DateTime day):this()
        {
            dt_ = day;
            clients_ =Client.ActiveClients(dt_);
        }

        Sql.BaseObject<Client>.List_t clients_ = new Sql.BaseObject<Client>.List_t();

        #region styles
        readonly string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        readonly string style = "fontFamily:Arial;fontSize:10";
        readonly string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        readonly string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        readonly string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        readonly string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        readonly System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Brushes.Black, 0.01f);
        #endregion

        int currentClient = 0;
        float rowHeight = 0.2f;
        float sepWidth = 0.3f;

        #region Create report
        /// <summary>
        /// Pages print in landscape to give the code column room.
        /// </summary>
        public ClientsDiagnosisList():base("Client's diagnosis") { doc_.DefaultPageSettings.Landscape = true; }
        public override bool PreloadData(System.Data.IDbConnection conn)
        {
            dt_ = Filter.Day.Date;
            var active = new Sql.BaseObject<Client>.List_t();
            clients_.Clear();
            // Loads into a separate list; clients_ gets the clients only on success and stays
            // empty on failure.
            bool success = Client.LoadActiveClients(dt_, conn,active);
            if(success)
            {
                foreach(var client in active)
                {
                    clients_.Add(client);
                }                
            }
                return success;
        }

        public override void PrintPage(System.Drawing.Printing.PrintPageEventArgs e)
        {
            #region Heading

            // Page 1 starts again at the first client for a new print run.
            if (currentPage_ == 1)
            {
                currentClient = 0;
            }

            RepTable.Table table = new RepTable.Table();

            table.Location = new System.Drawing.PointF(page.Left, page.Top);
            table.Width = page.Width;
            table.margin = 0;

            System.Drawing.RectangleF bounds = new System.Drawing.RectangleF();
            #endregion

            // Takes up to 90% of the page height in row heights. With a height of 10 and 0.2 rows
            // that is 45 clients; long diagnosis lists make the rows taller, and fewer are kept.
            int cnt = (int)(page.Height * 9f / 10f / rowHeight);
            int start = currentClient;
            // Names go in column 0 and the joined codes in column 1.
            RepTable.Table grid = table.AddTable(0, 2, 1);
            grid.Width = table.Width;

            currentClient = start;
            for (; currentClient < (start + cnt) && currentClient < clients_.Count; currentClient++)
            {
                var client = clients_[currentClient];

                var diag = new System.Collections.Generic.List<string>();
                // The keys of ICDCodes for the day become the diagnosis text, joined with "; ".
                foreach (var pair in client.ICDCodes(dt_, true))
                    diag.Add(pair.Key);

                int index = grid.Rows.Count;
                grid.Add(0, index, client.FullName, style);
                grid.Add(1, index, string.Join("; ", diag.ToArray()), style);
                grid.GetCell(0, index).outerBorderWidth = 0.01f;
                grid.GetCell(1, index).outerBorderWidth = 0.01f;
                // Column 0 is fitted to each name in turn, so it ends up sized for the names on
                // this page.
                grid.Columns[0].AdjustWidthByCell(index, e.Graphics);
            }
            // Column 1 takes the rest of the table width. AdjustRows then sets row heights for the
            // wrapped code text, and the height check below depends on those heights.
            grid.Columns[1].Width = grid.Width - grid.Columns[0].Width;
            grid.AdjustRows(e.Graphics);
            // Long diagnosis lists make rows taller: the clients whose rows would pass the same
            // 90% of the page go back to the next page, keeping at least one client on this one.
            while (grid.Rows.Count > 2 && grid.HintSize(e.Graphics, page.Size).Height > page.Height * 9f / 10f)
            {
                grid.RemoveRow(grid.Rows.Count - 1);
                // Stepping currentClient back makes the removed client the first one on the next
                // page.
                currentClient--;
            }
            

            table.outerBorderWidth = 0.01f;
            table.innerBorderWidth = 0.01f;
            table.Print(e.Graphics, ref bounds);
            // Another page is asked for while any client is left.
            if (currentClient < clients_.Count)
            {
                e.HasMorePages = true;
            }
        }
        #endregion
    }
}
