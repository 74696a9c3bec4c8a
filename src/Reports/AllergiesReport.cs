/*
 * Prints a paged list of active clients with their allergies, one numbered row per client under a
 * dated title row. PreloadData fills clients_, and the print framework then calls PrintPage once
 * per page. currentClient carries the index of the next unprinted client from one call to the
 * next. PreloadData must therefore run first, and pages must print in order from page 1.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Data;

namespace Reports
{
	public class AllergiesReport : PrintReport
    {
        /// <summary>
        /// Filled by PreloadData and read by position; PrintPage indexes it from currentClient
        /// onward.
        /// </summary>
        private Sql.BaseObject<Client>.List_t clients_ = new Sql.BaseObject<Client>.List_t();
        
        private string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";

        private string style = "fontFamily:Arial;fontSize:10";
        private string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        private string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        private string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        private string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        
        private System.Drawing.Pen pen = new System.Drawing.Pen(Brushes.Black, 0.01f);

        /// <summary>
        /// Index into clients_ of the first client the next page prints; it is kept across
        /// PrintPage calls.
        /// </summary>
        private int currentClient = 0;
        private float rowHeight = 0.2f;
        private float sepWidth = 0.3f;

        public AllergiesReport() : base("Allergies")
        {
        }

        public override bool PreloadData(IDbConnection conn)
        {
            clients_ = Client.ActiveClients();
            return true;
        }

        public override void PrintPage(PrintPageEventArgs e)
        {
            float currentRowTop_ = page.Top;

            //	print data
            RepTable.Table table = new RepTable.Table();
            table.Location = new System.Drawing.PointF(page.Left, currentRowTop_ + 0.1F);
            table.Width = this.page.Width;
            table.margin = 0F;

            RectangleF rt = new RectangleF();

            DateTime now = System.DateTime.Now;
            table.AddObjectRow(0, table.Rows.Count, new object[] { 
                "Clients with Allergies", styleBold,
                DTime.ToMMddyyyy(now, "/"),  styleBold}, e.Graphics);

            table.Print(e.Graphics, ref rt);

            // Moves the running top below the title row, using the area Print returned in rt.
            currentRowTop_ += rt.Height + rt.Location.Y;

            // Space for client rows is 90% of the page height less the title row height.
            float height = this.page.Height * 0.90F - rt.Height;
            // Reset on page 1 so that each new print run starts with the first client.
            if (this.currentPage_ == 1)
            {
                this.currentClient = 0;
            }

            float rowHeight = 0.2f;

            // One row height is held back for the column headings; for example, a space of 9.0
            // gives (9.0 - 0.2) / 0.2 = 44 client rows.
            int rows = (int)((height - rowHeight) / rowHeight);
            // On the last page the count shrinks to the clients left; with 50 clients and
            // currentClient at 44 it becomes 6.
            if (rows > this.clients_.Count - this.currentClient) rows = this.clients_.Count - this.currentClient;
            RepTable.Table t = table.AddTable(0, 4, rows);
            t.Width = table.Width;
            t.Add(0, 0, "", styleBold);
            t.Add(1, 0, "Last Name", styleBold);
            t.Add(2, 0, "First Name", styleBold);
            t.Add(3, 0, "Allergies", styleBold);
            t.Rows[0].Height = rowHeight;
            // Every column except the last is widened to fit its heading; the data rows below do
            // the same.
            for (int i = 0; i < t.Columns.Count; i++)
            {
                t.GetCell(i, 0).outerBorderWidth = 0.01f;
                if (i < t.Columns.Count - 1) t.Columns[i].AdjustWidthByCell(0, e.Graphics);
            }
            for (int i = 0; i < rows; i++)
            {
                Client c = this.clients_[this.currentClient + i];
                // The number is the client's overall 1-based position, so numbering continues
                // across pages.
                t.Add(0, i + 1, (this.currentClient + i + 1).ToString(), style + ";align:center");
                t.Add(1, i + 1, c.LastName, style + ";align:center");
                t.Add(2, i + 1, c.FirstName, style + ";align:center");
                t.Add(3, i + 1, c.getString("allergies"), style + ";align:center");
                t.Rows[i + 1].Height = rowHeight;
                for (int j = 0; j < t.Columns.Count; j++)
                {
                    t.GetCell(j, i + 1).outerBorderWidth = 0.01f;
                    if (j < t.Columns.Count - 1) t.Columns[j].AdjustWidthByCell(i + 1, e.Graphics);
                }
            }

            table.Print(e.Graphics, ref rt);
            
            // If clients remain past this page, the start index moves forward and another page is
            // requested; otherwise printing stops.
            if (this.clients_.Count - this.currentClient > rows)
            {
                this.currentClient += rows;
                e.HasMorePages = true;
            }
        }
    }
}
