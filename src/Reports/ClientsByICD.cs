/*
 * Lists the active clients on the filter day whose diagnosis carries any ICD9 or ICD10 code the
 * user picks, one numbered row per client, paged over as many pages as needed. PreloadData asks
 * for the codes, keeps the picked entries for the heading, and fills clients_ with name-and-code
 * pairs. PrintPage reads clients_ starting at currentClient and moves that index forward after
 * each page. PreloadData has to run before printing, because PrintPage only reads the lists it
 * fills.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

namespace Reports
{
    public class ClientsByICD : PrintReport
    {
        /// <summary>
        /// Filter day, set in PreloadData; it picks the diagnoses and appears in the heading.
        /// </summary>
        DateTime dt_;
        public ClientsByICD() : base("Clients by ICD9") { }
        #region data

        /// <summary>
        /// Picked dialog entries, printed one per heading row.
        /// </summary>
        List<string> texts_ = new List<string>();
        /// <summary>
        /// One pair per client: the full name, then the first picked code that matched.
        /// </summary>
        List<List<string>> clients_ = new List<List<string>>();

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
        /// Index in clients_ of the first client on the next page.
        /// </summary>
        int currentClient = 0;
        float rowHeight = 0.2f;
        float sepWidth = 0.3f;

        #region Create report

        public override bool PreloadData(System.Data.IDbConnection conn)
        {
            clients_.Clear();
            texts_.Clear();

            dt_ = Filter.Day.Date;

            // Every known ICD code by full name, sorted so the picker lists them alphabetically.
            List<string> diagnosis = new List<string>();
            foreach (var ic in ICDCode.Codes.Values.ToList<ICDCode>())
            {
                diagnosis.Add(ic.FullName);
            }
            diagnosis.Sort();

            var list = new List<string>();
            var dgl = new Utils.Dialog.AskItemList(diagnosis.ToArray());
            // On cancel, list stays empty and no client matches, but the method still returns true
            // and the report prints an empty grid.
            if (dgl.ShowDialog() == DialogResult.OK)
            {
                texts_ = new List<string>();
                foreach (string s in dgl.Values)
                {
                    // The code is the text before the first " - ", trimmed: an entry "A12 - Name"
                    // gives "A12".
                    list.Add(s.Substring(0, s.IndexOf(" - ")).Trim());
                    texts_.Add(s);
                }
            }

            var clients = new Sql.BaseObject<Client>.List_t();
            foreach (Client client in Client.ActiveClients(dt_))
            {
                // The diagnosis in force on the day; clients with none are skipped.
                var diag = Client.Diagnosis.ItemAllOnDate(dt_, client.Profile, false);
                if (null == diag) continue;
                bool added = false;
                // ICD9 codes are tried first, and the first one in the picked list is recorded.
                foreach (var icd9 in diag.Codes9)
                {
                    if (list.Contains(icd9.Code))
                    {
                        // The Contains check keeps each client to one row.
                        if (!clients.Contains(client))
                        {
                            clients.Add(client);
                            clients_.Add(new List<string>(new string[] { client.FullName, icd9.Code }));
                            added = true;
                            break;
                        }
                    }
                }
                // ICD10 codes are searched only when no ICD9 code matched, so a client with both
                // kinds shows the ICD9 one.
                if (!added && diag.HasICD10)
                {
                    foreach (var icd10 in diag.Codes10)
                    {
                        if (list.Contains(icd10.Code))
                        {
                            if (!clients.Contains(client))
                            {
                                clients.Add(client);
                                clients_.Add(new List<string>(new string[] { client.FullName, icd10.Code }));
                                added = true;
                                break;
                            }
                        }
                    }
                }
            }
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

            // Heading holds the title and the date, then each picked entry on its own row.
            // Printing it first fills bounds, so the grid can start below it.
            table.AddObjectRow(0, table.Rows.Count, new object[] { "ICD9 REPORT ", styleTitle, " on " + Utils.DTime.ToMMddyyyy(dt_, "/"), styleBold }, e.Graphics);
            foreach (string t in texts_)
            {
                table.AddObjectRow(0, table.Rows.Count, new object[] { t, styleBold }, e.Graphics);
            }
            table.Print(e.Graphics, ref bounds);

            top = bounds.Bottom;

            float height = page.Height - top;

            // Page 1 starts again at the first client, so a second print run of the same report
            // does not continue where the last one stopped.
            if (currentPage_ == 1)
            {
                currentClient = 0;
            }

            var rowHeight = 0.2f;

            // Each client row is two row heights tall. With 6.2 left: (6.2-0.2)/0.2/2 = 15 rows.
            // The count is then capped by the clients still waiting.
            int rows = (int)((height - rowHeight) / rowHeight / 2);
            if (rows > (clients_.Count - currentClient)) rows = (clients_.Count - currentClient);

            var grid = table.AddTable(0, 2, rows);

            grid.Width = table.Width;

            grid.Add(0, 0, "", styleBold);
            grid.Add(1, 0, "Client's Name", styleBold);
            grid.Add(2, 0, "Code", styleBold);
            grid.Rows[0].Height = 2 * rowHeight;

            // Each header cell gets a thin border, and its column is widened to fit the text.
            for(int c=0;c<grid.Columns.Count;c++)
            {
                grid.GetCell(c, 0).outerBorderWidth = 0.01f;
                if(c!=3) grid.Columns[c].AdjustWidthByCell(0, e.Graphics);
            }

            for (int r = 0; r < rows; r++)
            {
                List<string> cell = clients_[currentClient + r];
                // Numbering runs across pages: after 15 rows on page 1, page 2 starts at 16.
                grid.Add(0, r + 1, (currentClient + r + 1).ToString(),style+";align:center");
                string txt = cell[0];
                // Names over 26 characters break at each ", " so they fill the two-line row.
                if (txt.Length > 26) txt = txt.Replace(", ", "\n");
                grid.Add(1, r + 1, txt, styleTitle+";align:center");
                grid.Add(2, r + 1, cell[1], styleBold + ";align:center");
                grid.Rows[r + 1].Height = rowHeight * 2;

                for (int c = 0; c < grid.Columns.Count; c++)
                {
                    grid.GetCell(c, r + 1).outerBorderWidth = 0.01f;
                    if (c != 3) grid.Columns[c].AdjustWidthByCell(r + 1, e.Graphics);
                }

            }

            // Prints the whole table again, now with the grid under the heading rows.
            table.Print(e.Graphics, ref bounds);

            // More pages are asked for only while clients remain past this page. currentClient
            // then points at the first of them.
            if ((clients_.Count - currentClient) > rows)
            {
                currentClient += rows;
                e.HasMorePages = true;
            }
        }
        #endregion
    }
}
