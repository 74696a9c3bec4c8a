/*
 * Builds a landscape monthly attendance sheet, grouped by program, with one column per calendar
 * week of the month. PreloadData loads the month's report notes unless the constructor supplied
 * them, groups the month's active clients by program for the chosen programs, and loads the
 * SELRABEX and RN visits. It then calls Create, which lays out every page in advance into pdoc_.
 * PrintPage only draws the prepared page matching currentPage_, so PreloadData has to run before
 * any page prints. Each client gets a name row, and a client admitted during the month gets a pink
 * cell in the week of admission.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Drawing.Printing;
using System.Data;

namespace Reports 
{
	public class AttendanceSheetsReport : PrintReport
   {
      /// <summary>
      /// Holds every page Create lays out; PrintPage prints from it by page index.
      /// </summary>
      private PrintVersion1.Document pdoc_ = new PrintVersion1.Document();
       private ReportNote.ClientDict_t notes_ = null;

        /// <summary>
        /// Clients keyed by program id, with each list kept in name order.
        /// </summary>
        private Dictionary<uint, Sql.BaseObject<Client>.List_t> pclients_ = new Dictionary<uint, Sql.BaseObject<Client>.List_t>();
        private SELRABEXVisit.PersonDict_t pssvisits_ = new SELRABEXVisit.PersonDict_t();
        private RNVisit.PersonDict_t rnvisits_ = new RNVisit.PersonDict_t();

        private int month_ = 0;
      private int year_ = 0;

        private PrintVersion1.Style styleTitle = new PrintVersion1.Style("fontFamily:Arial;fontSize:12;fontStyle:bold;align:center");

        private PrintVersion1.Style style = new PrintVersion1.Style("fontFamily:Arial;fontSize:10");
        private PrintVersion1.Style styleSmall = new PrintVersion1.Style("fontFamily:Arial;fontSize:8;align:center");
      private PrintVersion1.Style styleSmaller = new PrintVersion1.Style("fontFamily:Arial;fontSize:7;align:center");
        private PrintVersion1.Style styleBold = new PrintVersion1.Style("fontFamily:Arial;fontSize:9;fontStyle:bold");
        private PrintVersion1.Style styleData = new PrintVersion1.Style("fontFamily:Arial;fontSize:10;fontStyle:bold");
      private PrintVersion1.Style styleCheck = new PrintVersion1.Style("fontFamily:Arial;fontSize:9;fontStyle:bold;align:right");

        private PrintVersion1.Style SHPlain_Title = new PrintVersion1.Style("fontFamily:Arial;fontSize:14;fontStyle:bold");
        
        private System.Drawing.Pen pen = new System.Drawing.Pen(Brushes.Black, 0.01f);

	   private int currentClient = 0;
	   private float rowHeight = 0.2f;

      private Dictionary<int, uint> WeekCounts = new Dictionary<int, uint>();
      /// <summary>
      /// Each entry holds the first and last day of one Sunday-to-Saturday week, clipped to the
      /// month; Create fills it.
      /// </summary>
      private List<DateTime[]> weeks = new List<DateTime[]>();

       public AttendanceSheetsReport(ReportNote.ClientDict_t notes) : base("Monthly Attendance")
       {
           notes_ = notes;
           doc_.DefaultPageSettings.Landscape = true;
       }

		public AttendanceSheetsReport(int year, int month)
        {
          DateTime t1 = new DateTime(year, month, 1);
		  
		  this.month_ = month;
		  this.year_ = year;

          doc_.DefaultPageSettings.Landscape = true;
        }

		/// <summary>
		/// Loads everything for the month that starts at dt. The end is the day before the same
		/// date next month, so for the first of a 31-day month it is the 31st. Returns false if
		/// either visit list fails to load, but the pages are built either way.
		/// </summary>
		public bool PreloadData(IDbConnection conn, DateTime dt, List<uint> plist)
		{
            pssvisits_.Clear();

			this.month_ = dt.Month;
			this.year_ = dt.Year;

            // Notes are loaded here only when the constructor supplied no dictionary; they are
            // grouped first by client, then by date.
            if (notes_ == null)
            {
                notes_ = new ReportNote.ClientDict_t();
                Sql.BaseObject<ReportNote>.List_t notes = new Sql.BaseObject<ReportNote>.List_t();
                ReportNote.Load(dt, dt.AddMonths(1).AddDays(-1), 0, DBUtils.OpenConnection, notes);
                foreach (ReportNote n in notes)
                {
                    if (!notes_.ContainsKey(n.ClientId)) notes_[n.ClientId] = new SortedList<DateTime, Sql.BaseObject<ReportNote>.List_t>();
                    if (!notes_[n.ClientId].ContainsKey(n.Date)) notes_[n.ClientId][n.Date] = new Sql.BaseObject<ReportNote>.List_t();
                    notes_[n.ClientId][n.Date].Add(n);
                }
            }
			
			List<uint> programs = new List<uint>();
			foreach (uint p in plist) programs.Add(p);

			Sql.BaseObject<Client>.List_t clients = Client.ActiveClients(dt, dt.AddMonths( 1).AddDays(-1));
            clients = Client.NameOrdered(clients.ToArray());
			pclients_ = new Dictionary<uint,Sql.BaseObject<Client>.List_t>();
			foreach (Client c in clients)
			{
                // A client with no program (0) on the first day is placed by the program on the
                // last day, which covers a client who joins a program mid-month. Clients whose
                // program is not in plist are skipped.
                uint prog = c.Program(dt);
                if (prog == 0) prog = c.Program(dt.AddMonths(1).AddDays(-1));
				if (!programs.Contains(prog)) continue;
				if (!pclients_.ContainsKey(prog)) pclients_[prog] = new Sql.BaseObject<Client>.List_t();
				pclients_[prog].Add(c);
			}
            
            Sql.BaseObject<SELRABEXVisit>.List_t pssvisits = new Sql.BaseObject<SELRABEXVisit>.List_t();
            Sql.BaseObject<RNVisit>.List_t rnvisits = new Sql.BaseObject<RNVisit>.List_t();
            bool res = SELRABEXVisit.LoadList(DBUtils.OpenConnection, new DTime(dt),
                new DTime(dt.AddMonths(1).AddDays(-1)), pssvisits);
            // RN visits are loaded only if the SELRABEX visits loaded, and neither list is stored
            // unless both succeed.
            res = res ? RNVisit.LoadList(DBUtils.OpenConnection, new DTime(dt), new DTime(dt.AddMonths(1).AddDays(-1)), rnvisits) : res;
            
            if (res)
            {
                foreach (SELRABEXVisit pssv in pssvisits)
                {
                    pssvisits_.Add(pssv);
                }
                foreach (RNVisit rnv in rnvisits)
                    rnvisits_.Add(rnv);
            }

            this.Create();
            return res;
		}

        public override bool PreloadData(IDbConnection conn)
        {
            // Uses the month and the set of programs selected in the filter.
            return PreloadData(conn, Filter.Month.Date, Filter.SeveralPrograms);
        }
		
    	public override void PrintPage(PrintPageEventArgs e)
        {
            PrintPage(e, e.Graphics);
        }
        
        public override void PrintPage(PrintPageEventArgs e, Graphics g)
        {
            // currentPage_ is 1-based, so page n prints pdoc_.Pages[n - 1] fitted to the current
            // page area; a page number past the prepared pages prints nothing.
            if (currentPage_ - 1 < pdoc_.Pages.Count)
            {
                pdoc_.Pages[currentPage_ - 1].Bounds = new RectangleF(page.Location, page.Size);
                PrintVersion1.PreparedPrint.Page pp = pdoc_.Pages[currentPage_ - 1].PrintPage(e.Graphics);
                pp.Print(e.Graphics);
                // More pages are requested until the last prepared page has printed.
                if (this.currentPage_ - 1 < pdoc_.Pages.Count-1)
                {
                    e.HasMorePages = true;
                }
            }
        }

        private void Create()
        {
            DateTime t1 = new DateTime(year_, month_, 1);
            DateTime t2 = t1.AddMonths(1).AddDays(-1);
            this.currentClient = 0;

            weeks = new List<DateTime[]>();
            // A week starts on the first day of the month or on any Sunday, and ends on a Saturday
            // or on the last day. For a 30-day month starting on a Wednesday this gives the weeks
            // 1–4, 5–11, 12–18, 19–25 and 26–30. The start test comes first, so a month starting
            // on a Saturday gets a one-day first week.
            for (DateTime r = t1; r <= t2; r = r.AddDays(1))
            {
                if (r == t1 || r.DayOfWeek == DayOfWeek.Sunday)
                {
                    weeks.Add(new DateTime[] { r, r });
                }
                if (r == t2 || r.DayOfWeek == DayOfWeek.Saturday)
                {
                    weeks[weeks.Count - 1][1] = r;
                }
            }
			
			// Each program gets its own run of pages; each pass of the inner loop builds one page
			// and resumes at client pcounter.
			foreach (uint progId in pclients_.Keys)
            {
                bool finished = false;
                int pcounter = 0;
                while (!finished)
                {
                    int row = 0;
                    PrintVersion1.Page page = this.pdoc_.AddPage();
                    page.DefaultBounds.Y = 0.2f;
                    page.DefaultBounds.X = 0.2f;

                    PrintVersion1.Table t = page.Table.AppendTable();
                    // The page number is the count of pages in the whole document, so numbering
                    // runs on across programs.
                    t.Append(new object[] { "Page " + pdoc_.Pages.Count.ToString(), style.Right });

                    t = page.Table.AppendTable();
                    t.Append(new object[] { Company.Name, SHPlain_Title,
                                                                   "PCS ATTENDANCE - " + Client.ProgramItem.ProgramFullName(progId), SHPlain_Title,
                                                                   DTime.Months[month_ - 1] + ", " + year_, SHPlain_Title.Right});
                    
                    // row counts the lines used on this page against the limit of 30 checked
                    // below; the title tables count as two.
                    row += 2;

                    int colWeek_S = 0;
                    // Column 0 holds the client name and columns 1 to weeks.Count hold the weeks,
                    // so with 5 weeks Allow is column 6 and Total is column 7.
                    int colWeek_E = (weeks.Count + 1);
                    t = page.Table.AppendTable();
                    for (int i = 0; i < weeks.Count; i++)
                    {
                        string weekName = DTime.ToMMddyyyy(weeks[i][0], "/");
                        // Only the first week's start and the last week's end carry a weekday
                        // name; a one-day week shows a single date.
                        if (i == 0) weekName = DTime.WeekDayNames3[(int)weeks[i][0].DayOfWeek] + ", " + weekName;

                        if (weeks[i][0] != weeks[i][1])
                        {
                            weekName += " - " + DTime.ToMMddyyyy(weeks[i][1], "/");
                            if (i == weeks.Count - 1) weekName += ", " + DTime.WeekDayNames3[(int)weeks[i][1].DayOfWeek];
                        }
                        t.Add(i + 1, 0, new object[] { weekName, styleSmaller });
                        t.GetItem(i + 1, 0).CellStyle.outerBorderWidth_ = 0.01f;
                    }
                    t.Add(colWeek_E, 0, new object[] { "Allow", styleSmall });
                    t.GetItem(colWeek_E, 0).CellStyle.outerBorderWidth_ = 0.01f;
                    t.CellStyle.outerBorderWidth_ = 0.01f;
                    t.Add(colWeek_E + 1, 0, new object[] { "Total", styleSmall });
                    t.GetItem(colWeek_E + 1, 0).CellStyle.outerBorderWidth_ = 0.01f;
                    t.SetColumnWidth(PrintVersion1.Table.Column.SizePolicy.MinimumSize);

                    row++;
                    
                    while (pcounter < pclients_[progId].Count)
                    {
                        Client client = pclients_[progId][pcounter];
                        int rows = 1;
                        int addrow = 0;
                        // The admission date is looked up as of the month's last day.
                        DTime enroll = client.EnrollDate(t2, true);
                        DTime discharge = client.DischargeDate(t2, true);

                        int rr = t.Rows.Count;
                        t.Add(0, rr, new object[] { client.FullName, style + ";align:center" });
                        t.GetItem(0, rr).CellStyle.outerBorderWidth_ = 0.01f;

                        Sql.BaseObject<Common.DataItem>.List_t schedule = Client.Schedule.ItemsOnDate(t1, t2, client.Profile);
                        // A client not admitted during this month gets one blank cell spanning all
                        // week columns plus Allow and Total.
                        if (enroll == null || !DTime.IsBetween(enroll.Date, t1, t2))
                        {
                            t.Add(colWeek_S + 1, rr, new object[] { " ", "" });
                            t.GetItem(colWeek_S+1, rr).ColSpan = weeks.Count + 2;
                            t.GetItem(colWeek_S+1, rr).CellStyle.outerBorderWidth_ = 0.01f;
                        }
                        else
                        {
                            for (int i = 0; i < weeks.Count; i++)
                            {
                                System.DateTime t1w = weeks[i][0];
                                System.DateTime t2w = weeks[i][1];
                                if (DTime.IsBetween(enroll.Date, t1w, t2w))
                                {

                                    string str1 = "Admitted: " + DTime.ToMMddyyyy(enroll, "/");
                                    DTime firstDay = null;
                                    // Picks the earliest first day of service among the client's
                                    // schedule items for the month.
                                    foreach (Client.Schedule s in schedule)
                                    {
                                        DTime s_d = s.FirstDay;
                                        if (firstDay == null || (s_d != null && s_d.Date < firstDay.Date)) firstDay = s_d;
                                    }
                                    if (firstDay != null)
                                    {
                                        str1 += "\nBegin Services:" + DTime.ToMMddyyyy(firstDay, "/");
                                        // The cell's second line counts as an extra row toward the
                                        // page limit.
                                        addrow = 1;
                                    }
                                	
                                    t.Add(i + 1, rr, new object[] { str1, styleSmall + ";cellBackColor:pink" });
                                    t.GetItem(i + 1, rr).CellStyle.outerBorderWidth_ = 0.01f;
                                    // Blank spans fill the weeks before and after the admission
                                    // week. With 5 weeks and admission in week index 2, columns
                                    // 1–2 and 4–5 are spanned around the pink cell at column 3.
                                    if (i > 0)
                                    {
                                        t.Add(colWeek_S + 1, rr, new object[] { " ", "" });
                                        t.GetItem(colWeek_S+1, rr).ColSpan = i;
                                        t.GetItem(colWeek_S+1, rr).CellStyle.outerBorderWidth_ = 0.01f;
                                    }
                                    if (i < weeks.Count-1)
                                    {
                                        t.Add(i + 2, rr, new object[] { " ", "" });
                                        t.GetItem(i + 2, rr).ColSpan = (weeks.Count-i-1);
                                        t.GetItem(i + 2, rr).CellStyle.outerBorderWidth_ = 0.01f;
                                    }
                                    break;
                                }
                            }
                        }
                        // When this client would pass 30 lines, its row, already added, is
                        // collapsed to zero height. The loop then ends without advancing pcounter,
                        // so the same client starts the next page.
                        if (rows + addrow + row > 30)
                        {
                            t.Rows[rr].Height = 0f;
                            break;
                        }
                        pcounter++;
                        row += rows + addrow;
                        // Reaching the end of the list ends both this page and the program's run
                        // of pages.
                        if (pcounter == pclients_[progId].Count)
                        {
                            finished = true; break;
                        }
                    }
                    if (pcounter == pclients_[progId].Count)
                    {
                        finished = true;
                    }
                }
            }
        }
    }
}
