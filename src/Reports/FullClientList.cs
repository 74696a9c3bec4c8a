/*
 * Prints, in landscape, a numbered table of the clients loaded as active on the filter's day, with
 * name, phones, address, room, city, state and zip. PreloadData loads the clients once. Each
 * PrintPage call prints the dated title, works out how many two-line rows fit in the height left
 * below it, and fills that many rows starting at currentClient, which carries over between pages.
 */
using System.Data;
using System.Drawing.Printing;
using Sql;

using Common;
using TELBELIA;
using TELBELIA.DomainModel;

using RepTable;

namespace Reports {

    public class FullClientList : PrintReport {

        System.DateTime dt_;
        Client.List_t clients_ = new Client.List_t();   // client list
        string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        string style = "fontFamily:Arial;fontSize:10";
        string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Brushes.Black, 0.01f);
        int currentClient = 0;
        float rowHeight = 0.2f;
        float sepWidth = 0.3f;

        public FullClientList() : base("Full Client List") {
            doc_.DefaultPageSettings.Landscape = true;
        }

        /*----------------------------------------------------------------------*/
        public override bool PreloadData(IDbConnection conn) {

            // Only the date part of the filter day is kept; it selects the clients and appears in
            // the title.
            dt_ = Filter.Day.Date;
            return Client.LoadActiveClients(dt_, conn, clients_);
        }//PreloadData

        /*----------------------------------------------------------------------*/
        public override void PrintPage(PrintPageEventArgs e) {

            float nextY = page.Top;
            RepTable.Table table = new RepTable.Table();
            table.Location = new System.Drawing.PointF(page.Left, nextY + 0.1f);
            table.Width = page.Width;
            table.margin = 0;

            System.Drawing.RectangleF bounds = new System.Drawing.RectangleF();

            table.AddObjectRow(0, table.Rows.Count, new object[] { "Client's List on " + DTime.ToMMddyyyy(dt_,"/"), styleBold }, e.Graphics);
            // The title is printed first so bounds.Bottom tells where it ends and how much height
            // is left.
            table.Print(e.Graphics, ref bounds);

            nextY = bounds.Bottom;

            float bottom = page.Height - nextY;

            // calculations

            if(currentPage_ == 1) {
                currentClient = 0;
            }

            float rowHeight = 0.2f;
            // Each client row is twice rowHeight and one rowHeight goes to the column titles: with
            // 7.0 left, (7.0 - 0.2) / 0.2 / 2 = 17 clients fit.
            int onClient = (int)((bottom - rowHeight)/ rowHeight/2);    // number of client to output on one page
            // The last page is cut down to the clients still left.
            if(onClient > clients_.Count - currentClient)
                onClient = clients_.Count - currentClient;

            RepTable.Table tname = table.AddTable(0, 8, onClient);
            tname.Width = table.Width;

            tname.Add(0, 0, "",  styleBold);
            tname.Add(1, 0, "Client's Name",   styleBold);
            tname.Add(2, 0, "Phone",   styleBold);
            tname.Add(3, 0, "Address", styleBold);
            tname.Add(4, 0, "Room",    styleBold);
            tname.Add(5, 0, "City",    styleBold);
            tname.Add(6, 0, "State",   styleBold);
            tname.Add(7, 0, "Zip",     styleBold);
            
            tname.Rows[0].Height = rowHeight;
            // Every header cell gets a border; every column but Address (3) is widened to fit its
            // text.
            for(int i = 0; i < tname.Columns.Count; i++) {
                tname.GetCell(i, 0).outerBorderWidth = 0.01f;
                if(i != 3) tname.Columns[i].AdjustWidthByCell(0, e.Graphics);
            }

            for(int j = 0; j < onClient; j++) {
                Client cl = clients_[currentClient + j];    // client to output

                // The number runs on across pages, so with 17 per page the first row of page 2
                // shows 18.
                tname.Add(0, j + 1, (currentClient + j + 1).ToString(), style + ";align:center");

                string name = cl.FullName;
                // A name over 16 characters is split onto two lines wherever a comma and space
                // appear.
                if(name.Length > 16)
                    name = name.Replace(", ", "\n");
                tname.Add(1, j + 1, name, styleTitle + ";align:center");

                string phone = cl.getString("Phone1") + ", " + cl.getString("Phone2");
                // Trimming removes the ", " left over when the second phone is empty, and any
                // stray dash at the ends.
                phone = phone.Trim(new char[] { ',', ' ', '-' });
                // With both phones present, each goes on its own line.
                phone = phone.Replace(", ", "\n");
                tname.Add(2, j + 1, phone, style + ";align:center");

                string addr = cl.getString("r_address");
                // The address breaks after the first comma in its second half: 12 Oak St, Apt 4,
                // Springfield has 29 characters, so the search starts at 14 and finds the comma at
                // 16, giving 12 Oak St, Apt 4, over Springfield; with no such comma it stays on
                // one line.
                int nn = addr.IndexOf(',', addr.Length / 2);
                if(nn > 0)
                    addr = addr.Substring(0, nn+1).Trim() + "\n" + addr.Substring(nn + 1);
                tname.Add(3, j + 1, addr, style + ";align:center");

                tname.Add(4, j + 1, cl.getString("r_room"), style + ";align:center");
                tname.Add(5, j + 1, cl.getString("r_city"), style + ";align:center");
                tname.Add(6, j + 1, cl.getString("r_state"), style + ";align:center");
                tname.Add(7, j + 1, cl.getString("r_zip"), style + ";align:center");

                tname.Rows[j+1].Height = rowHeight*2;
                for(int i = 0; i < tname.Columns.Count; i++) {
                    tname.GetCell(i, j + 1).outerBorderWidth = 0.01f;
                    // Fitted columns grow to the widest text seen so far, so each data row can
                    // widen them further.
                    if(i != 3) tname.Columns[i].AdjustWidthByCell(j + 1, e.Graphics);
                }
            }

            table.Print(e.Graphics, ref bounds);

            // Next Page?
            if(clients_.Count - currentClient > onClient) {
                // More pages follow while clients remain past this page; an empty list prints only
                // the title and column titles.
                currentClient += onClient;
                e.HasMorePages = true;
            }

        }//PrintPage

    }//FullClientList class

}//Reports namespace
