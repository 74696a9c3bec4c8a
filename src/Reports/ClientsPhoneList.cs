/*
 * Prints a landscape contact sheet for the active clients on the filter day who pass a search
 * filter the user sets. Each row shows the name, phones, emergency contacts and home address.
 * PreloadData loads the active clients, shows the filter form and keeps the passing clients in
 * clients_. PrintPage adds one fixed-height row per client starting at currentClient and leaves
 * currentClient at the first client not yet printed.
 */
using System;
namespace Reports
{
    public class ClientsPhoneList : PrintReport
    {
        DateTime dt_;
        public ClientsPhoneList(Sql.BaseObject<Client>.List_t clients, DateTime day) : this()
        {
            dt_ = day;
            clients_ = Client.ActiveClients(dt_);
        }

        Sql.BaseObject<Client>.List_t clients_ = new Sql.BaseObject<Client>.List_t();
        /// <summary>
        /// Set when the filter names an enrollment month; it adds an enrollment date under each
        /// name.
        /// </summary>
        bool displayenroll = false;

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
        /// <summary>
        /// Rows are 0.4 tall here, twice the height used by the other client lists.
        /// </summary>
        float rowHeight = 0.4f;
        float sepWidth = 0.3f;

        #region Create report
        public ClientsPhoneList() : base("Client's phones") { doc_.DefaultPageSettings.Landscape = true; }
        public override bool PreloadData(System.Data.IDbConnection conn)
        {
            dt_ = Filter.Day.Date;
            var active = new Sql.BaseObject<Client>.List_t();
            clients_.Clear();
            // A failed load returns false without showing the form.
            bool success = Client.LoadActiveClients(dt_, conn, active);
            if(success)
            {
                var filter = new Client.SearchFilter();
                var frm = new SELRABEX.ClientSearchFilterForm(filter);
                
                // Cancelling the form returns false with clients_ empty.
                if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    displayenroll = filter.EnrollInMonth != 0;
                    foreach (var client in active)
                    {                        
                        if (filter.Check(client))
                        {
                            clients_.Add(client);
                        }
                    }
                }
                else return false;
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

            // Rows per page come only from 90% of the page height. With a height of 7.5, 6.75/0.4
            // gives 16 clients.
            int cnt = (int)(page.Height * 9f / 10f / rowHeight);
            int start = currentClient;
            
            currentClient = start;
            for (; currentClient < (start + cnt) && currentClient < clients_.Count; currentClient++)
            {
                var client = clients_[currentClient];
                var phone1 = client.getString("Phone1");
                var phone2 = client.getString("Phone2");
                // The address reads "street, APT: room, city state, zip". The APT part appears
                // only when a room is set.
                var client_address = client.getString("r_address") + ", ";
                if (client.getString("r_room").Length > 0) client_address += "APT: " + client.getString("r_room") + ", ";
                client_address += client.getString("r_city") + " " + client.getString("r_state") + ", " + client.getString("r_zip");
                var em1 = client.getString("EmPhone1H") + ", " + client.getString("EmPhone1W");
                // Home and work numbers are joined, then stripped of outer commas and spaces, so a
                // missing number leaves no stray separator. A contact with neither number stays
                // empty and gets no name.
                em1 = em1.Trim(new char[] { ' ', ',' });
                var em2 = client.getString("EmPhone2H") + ", " + client.getString("EmPhone2W");
                em2 = em2.Trim(new char[] { ' ', ',' });
                if (em1.Length > 0)
                {
                    em1 = client.getString("EmName1") + ":" + em1;
                }
                if (em2.Length > 0)
                {
                    em2 = client.getString("EmName2") + ":" + em2;
                }

                var emerg = em1 + "\n" + em2;
                // The trim removes newlines and separators left by empty contacts. An empty first
                // contact therefore does not start the cell with a blank line.
                emerg = emerg.Trim(new char[] { ' ', ',', '\n', ':' });
                var name = client.FullName;
                // The enrollment date is looked up against today's date, not the report day.
                if (displayenroll) name = name +"\nEnrolled: " + Utils.DTime.ToMMddyyyy(client.EnrollDate(System.DateTime.Now.Date, true), "/");
                // Four styled cells: name, phones, emergency contacts, address. The phone pair is
                // trimmed the same way, so a blank number leaves just the other one.
                var row = table.AddObjectRow(0, table.Rows.Count, new object[] { name,style,
                    (phone1 + ", " + phone2).Trim(new char[] { ' ', ',' }),style,
                    emerg,style,
                    client_address,style}, e.Graphics);
                // Each row is set to rowHeight, the same height cnt was computed from.
                row.Rows[0].Height = rowHeight;
                row.outerBorderWidth = 0.01f;
                row.innerBorderWidth = 0.01f;
                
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
