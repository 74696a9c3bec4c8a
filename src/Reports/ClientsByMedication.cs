/*
 * Lists the active clients on the filter day who take any medication the user picks, paged the
 * same way as ClientsByICD. PreloadData first builds filtered, which maps each lower-cased
 * name-and-dose string to the clients whose profile lists it. It then shows those strings in a
 * picker and fills clients_ from the choice. PrintPage reads clients_ starting at currentClient
 * and moves that index forward after each page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

namespace Reports
{
    public class ClientsByMedication : PrintReport
    {
        DateTime dt_;
        public ClientsByMedication():base("Clients by Medication") { }
        #region data

        List<string> texts_ = new List<string>();

        /// <summary>
        /// One pair per client: the full name, then the picked medication text that brought them
        /// in.
        /// </summary>
        List<List<string>> clients_ = new List<List<string>>();
        /// <summary>
        /// The key is the name-and-dose text. A client is added once per record with that text, so
        /// twice if two records give the same text.
        /// </summary>
        Dictionary<string,Sql.BaseObject<Client>.List_t> filtered = new Dictionary<string, Sql.BaseObject<Client>.List_t>();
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
            filtered.Clear();

            dt_ = Filter.Day.Date;

			foreach (Client client in Client.ActiveClients(dt_))
            {
                // The medication profile in force on the day; clients with none are skipped.
                var medProfile = Client.MedProfile.ItemOnDate(dt_, client.Profile, true);
                if (null == medProfile) continue;
				foreach(MedicationRecord rec in medProfile.Records)
				{	
					// Name and dose are trimmed and lower-cased, so case and spacing differences
					// share one key. "Aspirin " and "81 MG" give "aspirin 81 mg", and a blank dose
					// gives just "aspirin".
					string medication = rec.Name.Trim().ToLower();
					medication = medication + " " + rec.Dose.Trim().ToLower();
					medication = medication.Trim();
					// A record with both name and dose blank adds nothing.
					if(medication.Length==0)continue;
				
					// filtered is cleared at the start of each run, so the picker offers only the
					// keys of this day.
					if(!filtered.ContainsKey(medication))
					{
						filtered[medication] = new Sql.BaseObject<Client>.List_t();
					}						
					filtered[medication].Add(client);
				}
            }
			
			var meds = filtered.Keys.ToList<string>();				
			meds.Sort();
			// The picker offers only medications that some active client takes, sorted.
			var picker = new Utils.Dialog.AskItemList(meds.ToArray());
			// Cancelling returns false with all lists empty, where ClientsByICD returns true.
			if (picker.ShowDialog() == DialogResult.OK)
			{
				// Tracks clients already listed across all picked medications. Each client gets
				// one row, labeled with the first picked medication that names them.
				var added = new Sql.BaseObject<Client>.List_t();
				foreach (string s in picker.Values)
				{				
					texts_.Add(s);
					foreach(var c in filtered[s])
					{
						if(!added.Contains(c))
						{
							added.Add(c);
							clients_.Add(new List<string>(new string[] { c.FullName, s}));	
						}
					}					
				}
				return true;
			}
			else return false;
        }

        public override void PrintPage(System.Drawing.Printing.PrintPageEventArgs e)
        {
            float top = page.Top;

            RepTable.Table table = new RepTable.Table();

            table.Location = new System.Drawing.PointF(page.Left, top + 0.1f);
            table.Width = page.Width;
            table.margin = 0;

            System.Drawing.RectangleF bounds = new System.Drawing.RectangleF();

            table.AddObjectRow(0, table.Rows.Count, new object[] { "SEARCH CLIENTS BY MEDICATION ", styleTitle, " on " + Utils.DTime.ToMMddyyyy(dt_, "/"), styleBold }, e.Graphics);
            // All picked medications share a single heading row, joined by ", ".
            table.AddObjectRow(0, table.Rows.Count, new object[] {string.Join(", ",texts_.ToArray()), styleBold}, e.Graphics);
            
            table.Print(e.Graphics, ref bounds);

            top = bounds.Bottom;

            float height = page.Height - top;

            // Page 1 starts again at the first client for a new print run.
            if (currentPage_ == 1)
            {
                currentClient = 0;
            }

            var rowHeight = 0.2f;

            // Same sizing as ClientsByICD: two row heights per client and one held back. With 6.2
            // left this gives 15 rows, capped by the clients still waiting.
            int rows = (int)((height - rowHeight) / rowHeight / 2);
            if (rows > (clients_.Count - currentClient)) rows = (clients_.Count - currentClient);

            var grid = table.AddTable(0, 2, rows);

            grid.Width = table.Width;

            grid.Add(0, 0, "", styleBold);
            grid.Add(1, 0, "Client's Name", styleBold);
			grid.Add(2, 0, "Medication", styleBold);
            grid.Rows[0].Height = 2 * rowHeight;

            for(int c=0;c<grid.Columns.Count;c++)
            {
                grid.GetCell(c, 0).outerBorderWidth = 0.01f;
                if(c!=3) grid.Columns[c].AdjustWidthByCell(0, e.Graphics);
            }

            for (int r = 0; r < rows; r++)
            {
                List<string> cell = clients_[currentClient + r];
                // Row numbers continue across pages.
                grid.Add(0, r + 1, (currentClient + r + 1).ToString(),style+";align:center");
                string txt = cell[0];
                // Names over 26 characters break at each ", " onto the second line of the row.
                if (txt.Length > 26) txt = txt.Replace(", ", "\n");
                grid.Add(1, r + 1, txt, styleTitle+";align:center");
                grid.Add(2, r + 1, cell[1], styleTitle + ";align:center");
                grid.Rows[r + 1].Height = rowHeight * 2;

                for (int c = 0; c < grid.Columns.Count; c++)
                {
                    grid.GetCell(c, r + 1).outerBorderWidth = 0.01f;
                    if (c != 3) grid.Columns[c].AdjustWidthByCell(r + 1, e.Graphics);
                }

            }

            table.Print(e.Graphics, ref bounds);

            // Asks for another page only while clients remain. currentClient then points at the
            // first of them.
            if ((clients_.Count - currentClient) > rows)
            {
                currentClient += rows;
                e.HasMorePages = true;
            }
        }
        #endregion
    }
}
