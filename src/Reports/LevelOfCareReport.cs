/*
 * Lists active clients whose "MV" member-version date is missing or more than eleven months old on
 * the filter day, one bordered row per client. PreloadData loads active clients and member
 * versions, picks each client's date, and keeps the qualifying clients in clients_ with their
 * dates in dates_. PrintPage repeats a header row on each page. It then prints that page's quota
 * of clients, starting from currentClient.
 */
using RepTable;
using Sql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;

namespace Reports
{
    public class LevelOfCareReport : PrintReport
    {
        BaseObject<Client>.List_t clients_ = new BaseObject<Client>.List_t();
        /// <summary>
        /// Maps a client id to the chosen date, or null when none was found; every client in
        /// clients_ has an entry.
        /// </summary>
        Dictionary<uint, DTime> dates_ = new Dictionary<uint, DTime>();
        DateTime dt_;
        String styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        String style = "fontFamily:Arial;fontSize:10";
        String styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        String styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        String styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        String styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        Pen  pen = new Pen(Brushes.Black, 0.01f);
        int  currentClient = 0;
        float rowHeight = 0.2f;
        float sepWidth = 0.3f;

        public LevelOfCareReport()
            : base("Client's Member Version Report")
        {
        }

        public override bool PreloadData(IDbConnection conn)
        {
            dates_.Clear();
            dt_ = Filter.Day.Date;
            clients_.Clear();
            Client.List_t allClients = new Client.List_t();
            bool res = Client.LoadActiveClients (dt_, conn, allClients);
            MemberVersion.Load (conn);
            foreach (Client client in allClients) {
                // The date is the client's "MV" of the filter day's year, else of the year before;
                // a client with neither is listed with no date.
                MemberVersion mv = MemberVersion.Get (client.Id, (uint)dt_.Year, "MV") ?? MemberVersion.Get (client.Id, (uint)dt_.Year - 1, "MV");
                DTime date = mv == null ? null : mv.Date;
                bool active = client.Active (dt_);
                // A client qualifies when no date exists or the date plus eleven months falls
                // before the filter day. A date twelve months earlier, plus eleven months, lands
                // one month before the filter day and qualifies; a date ten months earlier does
                // not.
                if (date == null || date.Date.AddMonths (11) < dt_) {
                    if (active) {
                        clients_.Add (client);
                        dates_[client.Id] = date;
                    }
                }
            }
            // The load result is returned even though the list is built either way.
            return res;
        }

        public override void PrintPage(PrintPageEventArgs e)
        {
            if (currentPage_ == 1)
            {
                currentClient = 0;
            }
            Table main = new Table();
            main.Location = new PointF(page.Left, page.Top);
            main.Width = page.Width;
            main.margin = 0;
            RectangleF rc = new RectangleF();
            Table t = main.AddObjectRow(0, main.Rows.Count, new object[] {
                "Client's name", styleBold,
                "Level Updated", styleBold }, e.Graphics);
            t.Rows[0].Height = rowHeight;
            t.outerBorderWidth = 0.01f;
            t.innerBorderWidth = 0.01f;
            // Rows per page use 90% of the page height: a height of 10 gives 9 / 0.2 = 45 data
            // rows, below the header row.
            int rowsCount = (int)(page.Height*9/10/rowHeight);
            int firstClient = currentClient;
            for (; currentClient < firstClient + rowsCount && currentClient < clients_.Count; currentClient++)
            {
                Client client = clients_[currentClient];                
                String s = style;
                // The lookup succeeds because PreloadData stores a date, possibly null, for each
                // client it adds.
                DTime date = dates_[client.Id];
                // Same test as in PreloadData, so with that filter every listed date cell gets the
                // pink background.
                if (date == null || date.Date.AddMonths (11) < dt_) {
                    s += ";cellBackColor:pink";
                }
                t = main.AddObjectRow(0, main.Rows.Count, new object[] {
                    client.FullName, style,
                    DTime.ToMMddyyyy (date, "/"), s }, e.Graphics);
                t.Rows[0].Height = rowHeight;
                t.outerBorderWidth = 0.01f;
                t.innerBorderWidth = 0.01f;
            }
            main.outerBorderWidth = 0.01f;
            main.innerBorderWidth = 0.01f;
            main.Print(e.Graphics, ref rc);
            if (currentClient < clients_.Count)
            {
                e.HasMorePages = true;
            }
        }
    }
}
