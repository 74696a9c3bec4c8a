/*
 * Builds two landscape printed reports on RepTable layouts. AttendanceReport first runs
 * PreloadData, which fills clients_, pssvisits_, rnvisits_ and notes_ for one month. Each later
 * PrintPage call reads that state and draws one page, with one block per client: scheduled
 * (allowed) units against delivered and cancelled visits for each Sunday–Saturday week, followed
 * by totals and a percentage. currentClient and weeks carry across pages and are reset only when
 * currentPage_ is 1. WeekEmployeeReport draws one page for one employee: a weekly time grid in
 * which each visit's position and height follow its start time and length, then daily and weekly
 * hour totals, notes and a signature line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Report=RepTable;

namespace Reports
{
    /// <summary>
    /// Page state lives in fields because PrintPage is called once per page. clients_ and
    /// currentClient say where the next page resumes, weeks holds the month's week columns, and
    /// programName holds the title of the program group being printed.
    /// </summary>
    public class AttendanceReport : PrintReport
    {
        /// <summary>
        /// Notes are keyed by client id, then by date in a SortedList, with every note for that
        /// client and date kept. A dictionary passed to the constructor is kept as it is. When the
        /// field is null, PreloadData loads the notes for the month.
        /// </summary>
        ReportNote.ClientDict_t notes_ = null;
        /// <summary>
        /// Set whenever PrintPage meets a program header entry. Later pages of the same program
        /// start with this title until another header replaces it.
        /// </summary>
        string programName = "";

        /// <summary>
        /// Loads one month of data starting at dt, keeping only clients and SELRABEX visits whose
        /// program is in plist. dt is expected to be the first day of the month, because every
        /// range below runs from dt to one month later minus one day.
        /// </summary>
        public bool PreloadData(System.Data.IDbConnection conn, DateTime dt, List<uint> plist)
        {
            Sql.BaseObject<Client>.List_t dictionaryClients;
            Sql.BaseObject<SELRABEXVisit>.List_t visits;
            Sql.BaseObject<RNVisit>.List_t rnVisits;
            bool result;

            // The delivered-visit collection is emptied so that a repeated preload does not add
            // the same month twice. month_ and year_ fix the date range that PrintPage rebuilds.
            pssvisits_.Clear();
            month_ = dt.Month; year_ = dt.Year;
            if (notes_ == null)
            {
                notes_ = new ReportNote.ClientDict_t();
                Sql.BaseObject<ReportNote>.List_t allNotes = new Sql.BaseObject<ReportNote>.List_t();
                // Notes for the month are read over DBUtils.OpenConnection, not over the conn
                // argument, and each one is filed under its client and date.
                ReportNote.Load(dt, dt.AddMonths(1).AddDays(-1), 0, DBUtils.OpenConnection, allNotes);
                foreach (ReportNote note in allNotes)
                {
                    if (!notes_.ContainsKey(note.ClientId))
                        notes_[note.ClientId] = new SortedList<DateTime,Sql.BaseObject<ReportNote>.List_t>();
                    if (!notes_[note.ClientId].ContainsKey(note.Date))
                        notes_[note.ClientId][note.Date] = new Sql.BaseObject<ReportNote>.List_t();
                    notes_[note.ClientId][note.Date].Add(note);
                }
            }
            List<uint> planKeys = new List<uint>();
            foreach (uint plan in plist) planKeys.Add(plan);
            Dictionary<uint, Sql.BaseObject<Client>.List_t> dictClients = new Dictionary<uint, Sql.BaseObject<Client>.List_t>();
            // Only clients active in the month are taken, sorted by name, so the clients inside
            // each program group print in name order.
            dictionaryClients = Client.ActiveClients(dt, dt.AddMonths(1).AddDays(-1));
            dictionaryClients = Client.NameOrdered(dictionaryClients.ToArray());
            clients_.Clear();
            foreach (Client client in dictionaryClients)
            {
                // Each day of the month is scanned until the client is active on that day and in a
                // listed program. The client joins that program's group and the scan stops, so a
                // client appears in at most one group. For example, a client in program 5 on days
                // 1–10 and in program 7 from day 11 goes only under 5 when both are listed.
                for (DateTime date = dt; date <= dt.AddMonths(1).AddDays(-1); date = date.AddDays(1))
                {
                    if (!client.Active(date))
                        continue;
                    uint programid = client.Program(date);
                    if (planKeys.Contains(programid))
                    {
                        if(!dictClients.ContainsKey(programid)) dictClients[programid] = new Sql.BaseObject<Client>.List_t();
                        dictClients[programid].Add(client);
                        break;
                    }
                }
            }
            
            // clients_ becomes a flat sequence of header, the group's clients, then null for each
            // program. PrintPage treats an entry with Id 0 as a header, reads the program name
            // from its LastName, and treats null as the end of a group.
            foreach (uint planid in dictClients.Keys)
            {
                Client fake = new Client(Client.ProgramItem.ProgramFullName(planid),"","");
                clients_.Add(fake);
                clients_.AddRange(dictClients[planid]);
                clients_.Add(null);
            }
            
            visits = new Sql.BaseObject<SELRABEXVisit>.List_t();
            rnVisits = new Sql.BaseObject<RNVisit>.List_t();
            result = SELRABEXVisit.LoadList(DBUtils.OpenConnection, new DTime(dt), new DTime(dt.AddMonths(1).AddDays(-1)), visits);
            // Because of &&, the RN visits load only if the SELRABEX load succeeded. On any
            // failure no visits are stored and false is returned.
            result = result && RNVisit.LoadList(DBUtils.OpenConnection, new DTime(dt), new DTime(dt.AddMonths(1).AddDays(-1)), rnVisits);
            if (result)
            {
                foreach (SELRABEXVisit v in visits)
                {
                    // A visit is kept when the client's program on the visit's own date is listed.
                    // That date can differ from the day that decided the client's group.
                    uint plan = Client.Get(v.ClientId).Program(v.Date);
                    if (!planKeys.Contains(plan)) continue;
                    pssvisits_.Add(v);
                }
                foreach (RNVisit v in rnVisits)
                {
                    // RN visits are all added with no program filter.
                    rnvisits_.Add(v);
                }
            }
            return result;
        }

        public override bool PreloadData (System.Data.IDbConnection conn)
        {
            // Without a month filter, the first day of the current month is used. For example, on
            // the 17th, AddDays(1 - 17) moves back 16 days to the 1st.
            DateTime dt = Filter.Month != null ? Filter.Month.Date : DateTime.Now.AddDays(1 - DateTime.Now.Day).Date;
            return PreloadData(conn, dt, Filter.SeveralPrograms);
        }
		
        /// <summary>
        /// Holds the ordered print list that PreloadData lays out, with headers and null
        /// separators, or the plain active-client list set by the year/month constructor.
        /// </summary>
        Sql.BaseObject<Client>.List_t clients_ = new Sql.BaseObject<Client>.List_t();
        SELRABEXVisit.PersonDict_t pssvisits_ =  new SELRABEXVisit.PersonDict_t();
        RNVisit.PersonDict_t rnvisits_ =  new RNVisit.PersonDict_t();
        int month_, year_;
        string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        string style = "fontFamily:Arial;fontSize:10";
        string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        string styleSmaller = "fontFamily:Arial;fontSize:7;align:center";
        string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Brushes.Black, 0.01f);

        /// <summary>
        /// Index into clients_ of the next entry to print. It survives between PrintPage calls so
        /// each page starts where the last one stopped.
        /// </summary>
        int currentClient = 0;
        /// <summary>
        /// Height in page units of the week header row and of the spacer placed after each client
        /// block.
        /// </summary>
        float rowHeight=0.2f;

        Dictionary<int, uint> WeekCounts = new Dictionary<int, uint>();
        /// <summary>
        /// Each entry is {first day, last day} of one Sunday–Saturday week, clipped to the month.
        /// </summary>
        List<DateTime[]> weeks = new List<DateTime[]>();
        
        /// <summary>
        /// A notes dictionary passed here makes PreloadData skip its own note loading.
        /// </summary>
        public AttendanceReport(ReportNote.ClientDict_t notes) : base ("Monthly Attendance")
        {
            notes_ = notes;
            doc_.DefaultPageSettings.Landscape = true;
        }

        /// <summary>
        /// Sets clients_ straight to the month's active clients, with no program headers or null
        /// separators, so PrintPage never changes the title or breaks the page between groups.
        /// </summary>
        public AttendanceReport(int year, int month)
        {
            DateTime dt = new DateTime(year, month,1);
            month_ = month;
            year_ = year;
            clients_ = Client.ActiveClients(dt, dt.AddMonths(1).AddDays(-1));
            doc_.DefaultPageSettings.Landscape = true;
        }
    
        public override void PrintPage(System.Drawing.Printing.PrintPageEventArgs e)
        {
            PrintPage(e, e.Graphics);
        }

        /// <summary>
        /// Each call builds a new table, prints clients until the page height runs out or a program
        /// group ends, and sets e.HasMorePages when entries remain.
        /// </summary>
        public override void PrintPage(System.Drawing.Printing.PrintPageEventArgs e, System.Drawing.Graphics g)
        {
            DateTime dateFrom = new DateTime(year_, month_, 1);
            DateTime dateTo = dateFrom.AddMonths(1).AddDays(-1);
    
            if (currentPage_ == 1)
            {
                currentClient = 0;
                weeks = new List<DateTime[]>();
                // A week starts on the month's first day or on a Sunday and closes on a Saturday
                // or on the last day. For a 30-day month that begins on a Wednesday this gives
                // days 1–4, 5–11, 12–18, 19–25 and 26–30, which is five weeks.
                for (DateTime d = dateFrom; d <= dateTo; d = d.AddDays(1))
                {
                    if (d == dateFrom || d.DayOfWeek == DayOfWeek.Sunday)
                    {
                        weeks.Add(new DateTime[] { d, d });
                    }
                    if (d == dateTo || d.DayOfWeek == DayOfWeek.Saturday)
                    {
                        weeks[weeks.Count - 1][1] = d;
                    }
                }
            }
            
            Report.Table table = new Report.Table();
            table.Location = new System.Drawing.PointF(page.Left, page.Top/4);
            table.Width = page.Width;
            table.margin = 0;

            // height tracks the vertical space still free on this page. It is reduced by each
            // header row and by each client block placed below.
            float height = page.Height;

            System.Drawing.RectangleF bounds;
            bounds = new System.Drawing.RectangleF();

            Report.Table tbl1 = table.AddObjectRow(0, table.Rows.Count, new object[] {  "Page " + currentPage_.ToString(), style + ";align:right" }, e.Graphics);
            tbl1.AdjustRows(e.Graphics);

            // The values alternate text and style, giving four cells. Cell 2 holds the program
            // title, which a header entry can rewrite later on this same page.
            Report.Table tbl3 = table.AddObjectRow(0, table.Rows.Count, new object[] { Company.Name, "fontFamily:Arial;fontSize:14;fontStyle:bold", " ", "", "PCS ATTENDANCE - " + programName, "fontFamily:Arial;fontSize:14;fontStyle:bold", DTime.Months[month_-1] + ", " + year_.ToString(), "fontFamily:Arial;fontSize:14;fontStyle:bold;align:right"}, e.Graphics);
            tbl3.Columns[0].AdjustWidthByCell(0, e.Graphics);
            tbl3.Columns[2].AdjustWidthByCell(0, e.Graphics);
            tbl3.AdjustRows(e.Graphics);

            height -= tbl1.Rows[0].Height;
            height -= tbl3.Rows[0].Height;

            int row = 0;
            // The columns are laid out as 0 for names and notes, 1..weeks.Count for weeks, then
            // Allow and Total. With five weeks, Allow is column 6 and Total is column 7.
            int columnTotal = weeks.Count + 1;

            Report.Table rtbl2 = table.AddTable(0, table.Rows.Count, 1, 1);
            rtbl2.Width = table.Width;

            for (int i = 0; i < weeks.Count; i++)
            {
                // Only the first week's label is prefixed with its weekday, and only a multi-day
                // last week gets its end weekday appended. A one-day week shows a single date.
                string weekDate = DTime.ToMMddyyyy(weeks[i][0], "/");
                if (i == 0) 
                    weekDate =  DTime.WeekDayNames3[(int)weeks[i][0].DayOfWeek] + ", " + weekDate;
                if (weeks[i][0] != weeks[i][1])
                {
                    weekDate += " - " + DTime.ToMMddyyyy(weeks[i][1], "/");
                    if (i == weeks.Count - 1)
                        weekDate += ", " + DTime.WeekDayNames3[(int)weeks[i][1].DayOfWeek];
                }
                rtbl2.Add(i + 1, 0, weekDate, styleSmaller);
                rtbl2.GetCell(i + 1, 0).outerBorderWidth = 0.01f;
                rtbl2.Rows[0].Height = rowHeight;
            }
            height -= rowHeight;
            rtbl2.Add(columnTotal, 0, "Allow", styleSmall);
            rtbl2.GetCell(columnTotal, 0).outerBorderWidth = 0.01f;
            rtbl2.Columns[columnTotal].AdjustWidthByCell(0, e.Graphics);
            rtbl2.outerBorderWidth = 0.01f;
            rtbl2.Add(columnTotal + 1, 0, "Total", styleSmall);
            rtbl2.GetCell(columnTotal + 1, 0).outerBorderWidth = 0.01f;
            rtbl2.Columns[columnTotal + 1].AdjustWidthByCell(0, e.Graphics);

            while (height > 0 && currentClient < clients_.Count)
            {
                Client client = clients_[currentClient];
                // A null entry ends its program group. The index moves past it and the page ends
                // there, so the next group starts on a fresh page. More pages are requested only
                // if entries remain.
                if (client == null)
                {
                    currentClient++;
                    e.HasMorePages = currentClient < clients_.Count;
                    break;
                }
                // A header entry prints no row. It rewrites the title cell on this page and is
                // remembered for the following pages.
                if (client.Id == 0)
                {
                    Report.Text txt2 = tbl3.GetCell(2, 0).Element as Report.Text;
                    if (txt2 != null)
                        txt2.Value = "PCS ATTENDANCE - " + client.LastName;
                    programName = client.LastName;
                    tbl3.Columns[2].AdjustWidthByCell(0, e.Graphics);
                    currentClient++;
                    continue;
                }

                // admitDate is taken from EnrollDate for the month's last day and may be null.
                DTime admitDate = client.EnrollDate(dateTo, true);

                int tableRow = rtbl2.Rows.Count;

                rtbl2.Add(0, tableRow, client.FullName, style + ";align:center");
                rtbl2.GetCell(0, tableRow).outerBorderWidth = 0.01f;
                rtbl2.Columns[0].AdjustWidthByCell(tableRow, e.Graphics);

                Sql.BaseObject<Common.DataItem>.List_t clientSchedule = Client.Schedule.ItemsOnDate(dateFrom, dateTo, client.Profile);
                                
                // With no admission inside the month, one blank bordered cell spans every week
                // column plus Allow and Total.
                if (admitDate == null || !DTime.IsBetween(admitDate.Date,dateFrom, dateTo))
                {
                    rtbl2.Add(1, tableRow, " ", "");
                    rtbl2.GetCell(1, tableRow).ColSpan = weeks.Count + 2;
                    rtbl2.GetCell(1, tableRow).outerBorderWidth = 0.01f;
                }
                else
                {
                    for (int i = 0; i < weeks.Count; i++)
                    {
                        DateTime startDate = weeks[i][0];
                        DateTime endDate = weeks[i][1];

                        if (DTime.IsBetween(admitDate.Date, startDate, endDate))
                        {
                            string text = "Admitted: " + DTime.ToMMddyyyy(admitDate, "/");
                            DTime beginServiceDate = null;
                            // Begin Services is the earliest FirstDay of a schedule item on or
                            // after the admission date. Items with no FirstDay, or one before
                            // admission, are skipped.
                            foreach (Client.Schedule item in clientSchedule)
                            {
                                DTime firstDate = item.FirstDay;
                                if (firstDate == null || firstDate.Date < admitDate.Date) continue;
                                if (beginServiceDate == null || firstDate != null && firstDate.Date < beginServiceDate.Date)
                                    beginServiceDate = firstDate;
                            }
                            if (beginServiceDate != null)
                                text += "\nBegin Services:" + DTime.ToMMddyyyy(beginServiceDate, "/");
                            rtbl2.Add(i + 1, tableRow, text, styleSmall + ";cellBackColor:pink");
                            rtbl2.Rows[tableRow].AdjustHeightByCell(i + 1, e.Graphics);
                            rtbl2.GetCell(i + 1, tableRow).outerBorderWidth = 0.01f;

                            // Blank spans fill the weeks before and after the pink admission cell
                            // so the row stays bordered. With five weeks and admission in week
                            // index 2, columns 1–2 span two, the pink cell is column 3, and
                            // columns 4–5 span two.
                            if (i > 0)
                            {
                                rtbl2.Add(1, tableRow, " ", "");
                                rtbl2.GetCell(1, tableRow).ColSpan = i;
                                rtbl2.GetCell(1, tableRow).outerBorderWidth = 0.01f;
                            }
                            if (i < weeks.Count - 1)
                            {
                                rtbl2.Add(i + 2, tableRow, " ", "");
                                rtbl2.GetCell(i + 2, tableRow).ColSpan = weeks.Count - i - 1;
                                rtbl2.GetCell(i + 2, tableRow).outerBorderWidth = 0.01f;
                            }
                            break;
                        }
                    }
                }

                rtbl2.Rows[tableRow].AdjustHeightByCell(0, e.Graphics);
                
                // These are client-wide sums over all items: allowed units, delivered units, and
                // delivered plus cancelled units, which feed the percentage row.
                uint totalSum = 0, totalSELRABEX = 0, totalItemCount = 0;
                foreach (Client.Schedule item in clientSchedule)
                {
                    // Items that start before admission are skipped. When admitDate is null every
                    // item is skipped, so the block shows only the name row and zero totals.
                    if (admitDate == null || item.Date.Date < admitDate.Date) continue;
                    uint sum = 0, sumSELRABEX = 0;
                    int tableRow1 = rtbl2.Rows.Count;

                    List<string> descs = new List<string>();
                    // The first line of the name-column cell is the item's start date. Each
                    // non-empty schedule line follows as weekdays x length U.
                    descs.Add(DTime.ToMMddyyyy(item.Date, "/"));
                    // hourSum maps a day of the week (0 = Sunday) to the scheduled units for that
                    // day. Each of the 7 days starts at 0, so the lookups below never miss, even
                    // for an item with no lines. When several lines plan the same day with 'H',
                    // their units add up.
                    Dictionary<int, uint> hourSum = Enumerable.Range(0, 7).ToDictionary(d => d, d => 0u);
                    foreach (Client.Schedule.Line line in item.Lines)
                    {
                        // Lines with zero length are neither listed nor counted.
                        if (line.TotalLength == 0) continue;
                        string desc = line.WeekDays + " x " + line.TotalLength + "U";
                        descs.Add(desc);
                        for (int day = 0; day < 7; day++)
                        {
                            if (line.WeekPlan(day) == 'H')
                            {
                                hourSum[day] += line.TotalLength;
                            }
                        }
                    }
                    rtbl2.Add(0, tableRow1, string.Join("\n", descs.ToArray()), styleSmall);
                    rtbl2.Columns[0].AdjustWidthByCell(tableRow1, e.Graphics);
                    rtbl2.Rows[tableRow1].AdjustHeightByCell(0, e.Graphics);
                    rtbl2.GetCell(0, tableRow1).outerBorderWidth = 0.01f;
                    List<ReportNote> clientNotes = new List<ReportNote>();
                    // Days outside the item's date range or when the client is inactive are
                    // skipped. For each other day, the planned units for its weekday are added to
                    // the allowed sums. For example, a 4-unit line planned 'H' on Monday and
                    // Wednesday adds 8 in a week where both days count.
                    for (int i = 0; i < weeks.Count; i++)
                    {
                        // Delivered visits are grouped by shift length into lines such as "Mon,
                        // Wed x 4U". Cancelled visits are grouped by reason id into "Tue  - code"
                        // lines, where reason 0 shows "?".
                        Dictionary<uint, string> selrabexDays = new Dictionary<uint, string>();
                        Dictionary<uint, string> cancelledDays = new Dictionary<uint, string>();
                        for (DateTime date = weeks[i][0]; date <= weeks[i][1]; date = date.AddDays(1))
                        {
                            if (date < item.Date.Date || (item.DateTo!=null && date > item.DateTo.Date)) continue;
                            if (!client.Active(date)) continue;
                            sum += hourSum[(int)date.DayOfWeek];
                            totalSum += hourSum[(int)date.DayOfWeek];
                            Sql.BaseObject<SELRABEXVisit>.List_t visits = pssvisits_.Get(client.Id,date,true);
                            foreach (SELRABEXVisit v in visits)
                            {
                                // Only Billable and Visited visits add to the delivered units
                                // (sumSELRABEX and totalSELRABEX). Cancelled visits add to totalItemCount
                                // only, so the percentage below counts both delivered and
                                // cancelled units against the allowed units.
                                if (v.Status == SELRABEXVisit.Statuses.Billable || v.Status == SELRABEXVisit.Statuses.Visited)
                                {
                                    uint dur = v.Shift.Length;
                                    sumSELRABEX += dur;
                                    totalSELRABEX += dur;
                                    totalItemCount += dur;
                                    if (!selrabexDays.ContainsKey(dur))
                                    {
                                        selrabexDays.Add(dur, DTime.WeekDayNames3[(int)v.Date.DayOfWeek]);
                                    }
                                    else selrabexDays[dur] += ", " + DTime.WeekDayNames3[(int)v.Date.DayOfWeek];
                                }
                                if (v.Status == SELRABEXVisit.Statuses.Cancelled)
                                {
                                    uint reason = v.Reason;
                                    uint length = v.Shift.Length;
                                    totalItemCount += length;
                                    if (!cancelledDays.ContainsKey(reason))
                                    {
                                        cancelledDays.Add(reason, DTime.WeekDayNames3[(int)v.Date.DayOfWeek]);
                                    }
                                    else cancelledDays[reason] += ", " + DTime.WeekDayNames3[(int)v.Date.DayOfWeek];
                                }
                                // A note found for any visit date is collected once per schedule
                                // item and printed in a row under that item.
                                ReportNote note = ReportNote.Get(client.Id, v.Date, notes_);
                                if (note != null && !clientNotes.Contains(note))
                                    clientNotes.Add(note);
                            }
                        }
                        List<string> pats = new List<string>();
                        foreach (uint dur in selrabexDays.Keys)
                        {
                            pats.Add(selrabexDays[dur] + " x " + dur + "U");
                        }
                        foreach (uint dur in cancelledDays.Keys)
                        {
                            pats.Add(cancelledDays[dur] + "  - " + (dur==0? "?": CancelReason.Find(dur).Code));
                        }
                        rtbl2.Add(1 + i, tableRow1, string.Join("\n", pats.ToArray()), styleSmall);
                        rtbl2.Rows[tableRow1].AdjustHeightByCell(1 + i, e.Graphics);
                        // Guarantees a cell exists at this position so that the border can be set
                        // on the next line.
                        if (rtbl2.GetCell(1 + i, tableRow1) == null)
                            rtbl2.Add(1 + i, tableRow1, " ", "");
                        rtbl2.GetCell(1 + i, tableRow1).outerBorderWidth = 0.01f;
                    }

                    rtbl2.Add(columnTotal, tableRow1, sum.ToString(), styleSmall);
                    rtbl2.Add(columnTotal + 1, tableRow1, sumSELRABEX.ToString(), styleSmall);
                    rtbl2.GetCell(columnTotal, tableRow1).outerBorderWidth = 0.01f;
                    rtbl2.GetCell(columnTotal + 1, tableRow1).outerBorderWidth = 0.01f;
                    rtbl2.Columns[columnTotal].AdjustWidthByCell(tableRow1, e.Graphics);
                    rtbl2.Columns[columnTotal + 1].AdjustWidthByCell(tableRow1, e.Graphics);
                    // The notes get their own row spanning the week columns. The name, Allow and
                    // Total cells of the item row span both rows so they line up beside it.
                    if (clientNotes.Count > 0)
                    {
                        List<string> notesText = new List<string>();
                        foreach (ReportNote cn in clientNotes) notesText.Add(cn.Text);
                        rtbl2.Add(1, tableRow1 + 1, string.Join("\n", notesText.ToArray()), "fontFamily:Arial;fontSize:7");
                        rtbl2.GetCell(1, tableRow1 + 1).ColSpan = weeks.Count;
                        rtbl2.GetCell(1, tableRow1 + 1).outerBorderWidth = 0.01f;
                        rtbl2.GetCell(0, tableRow1).RowSpan = 2;
                        rtbl2.GetCell(columnTotal, tableRow1).RowSpan = 2;
                        rtbl2.GetCell(columnTotal + 1, tableRow1).RowSpan = 2;
                        rtbl2.Rows[tableRow1 + 1].AdjustHeightByCell(1, e.Graphics);
                    }
                }
                // This row shows the client's totals across all items in the Allow and Total
                // columns.
                int totalRow = rtbl2.Rows.Count;
                rtbl2.Add(columnTotal, totalRow, totalSum.ToString(), styleSmall);
                rtbl2.GetCell(columnTotal, totalRow).outerBorderWidth = 0.01f;
                rtbl2.Add(columnTotal + 1, totalRow, totalSELRABEX.ToString(), styleSmall);
                rtbl2.GetCell(columnTotal + 1, totalRow).outerBorderWidth = 0.01f;
                rtbl2.Rows[totalRow].AdjustHeightByCell(columnTotal, e.Graphics);
    
                // The percentage row appears only when allowed units are non-zero. Total shows
                // delivered plus cancelled units over allowed, capped at 100%. For example, 30
                // delivered and 4 cancelled against 40 allowed gives 34/40, shown as 85%.
                if (totalSum != 0)
                {
                    totalRow = rtbl2.Rows.Count;
                    rtbl2.Add(columnTotal, totalRow, "100%", styleSmall);
                    rtbl2.GetCell(columnTotal, totalRow).outerBorderWidth = 0.01f;
                    rtbl2.Add(columnTotal + 1, totalRow, totalItemCount > totalSum ? "100%" : Math.Round((float)totalItemCount / totalSum * 100f).ToString() + "%", styleSmall);
                    rtbl2.GetCell(columnTotal + 1, totalRow).outerBorderWidth = 0.01f;
                    rtbl2.Rows[totalRow].AdjustHeightByCell(columnTotal, e.Graphics);
                    rtbl2.Columns[columnTotal].AdjustWidthByCell(totalRow, e.Graphics);
                    rtbl2.Columns[columnTotal + 1].AdjustWidthByCell(totalRow, e.Graphics);
                }
                rtbl2.AddRowSpace(rowHeight);

                float rtbl2Height = 0;
                // The week columns share equally whatever width is left after the name, Allow and
                // Total columns. This is recomputed for each client because those columns can
                // widen to fit its cells.
                float weekColWidth = rtbl2.Width - rtbl2.Columns[0].Width - rtbl2.Columns[columnTotal].Width - rtbl2.Columns[columnTotal + 1].Width;
                for (int i = 0; i < weeks.Count; i++)
                {
                    rtbl2.Columns[i + 1].Width = weekColWidth / weeks.Count;
                }

                // Adds up the heights of every row this client added, including the spacer, to
                // test whether the block fits in what remains of the page.
                for (int i = tableRow; i < rtbl2.Rows.Count; i++)
                {
                    rtbl2Height += rtbl2.Rows[i].Height;
                }
                // If the whole block for this client does not fit, all of its rows are removed and
                // the client is printed on the next page. A client never splits across pages, and
                // currentClient stays where it is; only the page's first client (row 1) stays even
                // when it is taller than the page.
                if (tableRow > 1 && height - rtbl2Height <= 0)
                {
                    while (rtbl2.Rows.Count > tableRow)
                        rtbl2.RemoveRow(rtbl2.Rows.Count - 1);
                    e.HasMorePages = true;
                    break;
                }
    
                height -= rtbl2Height;
                currentClient++;
            }
            
            table.Print(g, ref bounds);

            // Also covers a page that ended on a full height with entries still waiting.
            if (currentClient < clients_.Count)
            {
                e.HasMorePages = true;
            }
        }

    }


    /// <summary>
    /// Prints a single page showing one week of one employee's SELRABEX, RN and office visits as
    /// blocks on a time grid. It never sets HasMorePages.
    /// </summary>
    public class WeekEmployeeReport : PrintReport
    {
        WeekAttendance week_ = null;
        string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        string style = "fontFamily:Arial;fontSize:10";
        string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        string styleSmaller = "fontFamily:Arial;fontSize:7;align:center";
        string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Brushes.Black, 0.01f);

        public WeekEmployeeReport(WeekAttendance week)
        {
            week_ = week;
            doc_.DefaultPageSettings.Landscape = true;
        }
    
        public override void PrintPage(System.Drawing.Printing.PrintPageEventArgs e)
        {
            PrintPage(e, e.Graphics);
        }

        public override void PrintPage(System.Drawing.Printing.PrintPageEventArgs e, System.Drawing.Graphics g)
        {
            Report.Table table = new Report.Table();
            table.Location = new System.Drawing.PointF(page.Left, page.Top);
            table.Width = page.Width;
            table.margin = 0;

            System.Drawing.RectangleF bounds;
            bounds = new System.Drawing.RectangleF();
            
            Report.Table tbl3 = table.AddObjectRow(0, table.Rows.Count, new object[] {Company.Name, "fontFamily:Arial;fontSize:14;fontStyle:bold", " ", "-", "Personal Support Services", "fontFamily:Arial;fontSize:14;fontStyle:bold"}, e.Graphics, true);

            table.Add(0, table.Rows.Count, "Schedule on period " + DTime.ToMMddyyyy(week_.DateFrom, "/") +
                                        " - " + DTime.ToMMddyyyy(week_.DateTo, "/") + 
                                        "  for " + Employee.Get(week_.EmployeeId).FullName,
                                        "fontFamily:Arial;fontSize:14;fontStyle:bold;align:center");
            
            // Column 0 holds the slot times, and column 1 + DayOfWeek holds each day, from Sunday
            // in 1 to Saturday in 7. Row 0 holds the day headers and row 1 holds each day's nested
            // table.
            Report.Table tbl1 = table.AddTable(0, table.Rows.Count, 8, 1);
            tbl1.Width = table.Width;
            float height = 4.5f;
            tbl1.Columns[0].Width = 0.5f;
    
            List<TimeSpan[]> times = week_.Times;
            // With no time slots, the grid falls back to the hours from 8:00 to 23:00, one slot
            // each like the week's, so hourHeight is never divided by zero.
            if (times.Count == 0) for (int h = 8; h < 23; h++) times.Add(new TimeSpan[] { new TimeSpan(h, 0, 0), new TimeSpan(h + 1, 0, 0) });
            // The grid height of 4.5 is divided evenly among the slots. The fallback gives 15
            // slots, from 8:00 up to 22:00, so each slot is 0.3 high.
            float hourHeight = height / times.Count;

            int row = 1;
            // Collects the total shift time of each day, which is read back by DayOfWeek for the
            // totals row.
            List<TimeSpan> hourSum = new List<TimeSpan>();
    
            for (DateTime date = week_.DateFrom; date <= week_.DateTo; date = date.AddDays(1))
            {
                hourSum.Add(TimeSpan.Zero);
                tbl1.Columns[1 + (int)date.DayOfWeek].Width = (tbl1.Width - tbl1.Columns[0].Width) / 7;
                tbl1.Add(1 + (int)date.DayOfWeek, 0, DTime.WeekDayNames3[(int)date.DayOfWeek] + ", " + DTime.ToMMddyyyy(date, "/"), styleBold + ";align:center");
                tbl1.GetCell(1 + (int)date.DayOfWeek, 0).outerBorderWidth = 0.01f;
    
                // Each day gets a nested one-column table. Its rows alternate empty gaps and visit
                // blocks, with every height proportional to time from the grid start.
                Report.Table dayTable = tbl1.AddTable(1 + (int)date.DayOfWeek, 1, 1, 1);
                dayTable.Width = tbl1.Columns[1 + (int)date.DayOfWeek].Width;
                dayTable.outerBorderWidth = 0.01f;
    
                // Visits of all three kinds share one map keyed by start time. Two visits with the
                // same start time on one day make Dictionary.Add throw ArgumentException.
                Dictionary<TimeSpan, object> intervals = new Dictionary<TimeSpan, object>();
                Dictionary<TimeSpan, TimeSpan> intervalEnds = new Dictionary<TimeSpan, TimeSpan>();
                foreach (SELRABEXVisit v in week_.SELRABEX.Get(week_.EmployeeId, date, false))
                {
                    intervals.Add(v.Shift.StartTime, v);
                    intervalEnds.Add(v.Shift.StartTime, v.Shift.EndTime);
                    hourSum[(int)date.DayOfWeek] += v.Shift.EndTime - v.Shift.StartTime;
                }

                foreach (RNVisit v in week_.RN.Get(week_.EmployeeId, date, false))
                {
                    intervals.Add(v.Shift.StartTime, v);
                    intervalEnds.Add(v.Shift.StartTime, v.Shift.EndTime);
                    hourSum[(int)date.DayOfWeek] += v.Shift.EndTime - v.Shift.StartTime;
                }
                foreach (EmpVisit v in week_.EMP.Get(week_.EmployeeId, date))
                {
                    intervals.Add(v.Shift.StartTime, v);
                    intervalEnds.Add(v.Shift.StartTime, v.Shift.EndTime);
                    hourSum[(int)date.DayOfWeek] += v.Shift.EndTime - v.Shift.StartTime;
                }
                List<TimeSpan> keys = intervals.Keys.ToList();
                keys.Sort();
                // The grid runs from the first slot's start to the last slot's end, so every
                // position is measured from start.
                TimeSpan start = times[0][0];
                TimeSpan end = times[times.Count - 1][1];

                int tableRow = 0;
    
                float offset = 0;
    
                for (int i = 0; i < keys.Count; i++)
                {
                    // offset is the height already used in this day column. For example, with
                    // hourHeight 0.3, start 8:00 and a visit from 9:30 to 11:00, the gap is 0.45,
                    // the block is 0.45 and offset becomes 0.9. A visit at 11:00 then gets no gap
                    // row. After each visit offset equals its end position, whether or not a gap
                    // row was added.
                    float height1 = (float)(keys[i] - start).TotalHours * hourHeight - offset;
                    if (height1 > 0)
                    {
                        dayTable.Add(0, tableRow, "", "");
                        dayTable.Rows[tableRow].Height = height1;
                        tableRow++;
                    }
                    offset += height1;
    
                    float height2 = (float)(intervalEnds[keys[i]] - keys[i]).TotalHours * hourHeight;
                    offset += height2;
    
                    // The block text is the client name and interval for SELRABEX and RN visits,
                    // or "Office" and the interval for employee visits.
                    object value = intervals[keys[i]];
    
                    string descr = "";
                    if (value is SELRABEXVisit)
                        descr = Client.Get((value as SELRABEXVisit).ClientId).FullName + "\n" + (value as SELRABEXVisit).Shift.IntervalInfo;
                    if (value is RNVisit)
                        descr = Client.Get((value as RNVisit).ClientId).FullName + "\n" + (value as RNVisit).Shift.IntervalInfo;
                    if (value is EmpVisit)
                        descr = "Office" + "\n" + (value as EmpVisit).Shift.IntervalInfo;
                            
                    dayTable.Add(0, tableRow, descr, styleSmall + ";align:center");
                    dayTable.Rows[tableRow].Height = height2;
                    dayTable.GetCell(0, tableRow).leftBorderWidth = 0.03f;
                    dayTable.GetCell(0, tableRow).topBorderWidth = 0.03f;
    
                    tableRow++;
                }
                // A final empty row fills the space from the last visit to the end of the grid.
                dayTable.Add(0, tableRow, "", "");
                dayTable.Rows[tableRow].Height = (float)(end - start).TotalHours * hourHeight - offset;
                tableRow++;
            }

            // Each slot row in column 0 shows its start time and takes one hourHeight.
            foreach (TimeSpan[] time in times)
            {
                tbl1.Add(0, row, DTime.ToPM_AM_Time(time[0]), style);
                tbl1.GetCell(0, row).outerBorderWidth = 0.01f;
                tbl1.Columns[0].AdjustWidthByCell(row, e.Graphics);
                tbl1.Rows[row].Height = hourHeight;
                row++;
            }

            int tableRow1 = tbl1.Rows.Count;
            TimeSpan sumHours = TimeSpan.Zero;
    
            for (DateTime date = week_.DateFrom; date <= week_.DateTo; date = date.AddDays(1))
            {
                // The day's nested-table cell spans every slot row so it sits beside the time
                // labels. Below it, the totals row shows that day's shift time, and column 0 shows
                // the week's sum.
                tbl1.GetCell(1 + (int)date.DayOfWeek, 1).RowSpan = times.Count;
                tbl1.Add(1 + (int)date.DayOfWeek, tableRow1, DTime.ToTime(hourSum[(int)date.DayOfWeek]), style + ";align:center");
                tbl1.GetCell(1 + (int)date.DayOfWeek, tableRow1).outerBorderWidth = 0.01f;
                sumHours += hourSum[(int)date.DayOfWeek];
            }
            tbl1.Add(0, tableRow1, DTime.ToTime(sumHours), styleData);
    
            // Adds an empty bordered row, 1 unit high, under the totals.
            tableRow1 = tbl1.Rows.Count;
            for (DateTime date = week_.DateFrom; date <= week_.DateTo; date = date.AddDays(1))
            {
                tbl1.GetCell(1 + (int)date.DayOfWeek, 1).RowSpan = times.Count;
                tbl1.Add(1 + (int)date.DayOfWeek, tableRow1, " ", style + ";align:center");
                tbl1.GetCell(1 + (int)date.DayOfWeek, tableRow1).outerBorderWidth = 0.01f;
            }
            tbl1.Rows[tableRow1].Height = 1;
            tbl1.outerBorderWidth = 0.01f;
            
            table.Add(0, " ", "");

            // The Note and Personal Note rows are added only when their text is non-empty. Each
            // places its label in a 1-unit column and its text across the rest of the width.
            string txt = week_.Note;
            string txt2 = week_.PersonalNote;
            if (txt.Length > 0)
            {
                tbl1 = table.AddObjectRow(0, table.Rows.Count, new object[] { "Note:", styleBold, txt, style }, e.Graphics);
                tbl1.GetCell(1,0).outerBorderWidth = 0.02f;
                tbl1.Columns[0].Width = 1;
                tbl1.Columns[1].Width = table.Width - tbl1.Columns[0].Width;
                tbl1.Rows[0].AdjustHeightByCell(1, e.Graphics);
            }
            table.Add(0, " ", "");
            if (txt2.Length > 0)
            {
                tbl1 = table.AddObjectRow(0, table.Rows.Count, new object[] { "Personal Note:", styleBold, txt2, style }, e.Graphics);
                tbl1.GetCell(1,0).outerBorderWidth = 0.02f;
                tbl1.Columns[0].Width = 1;
                tbl1.Columns[1].Width = table.Width - tbl1.Columns[0].Width;
                tbl1.Rows[0].AdjustHeightByCell(1, e.Graphics);
            }
            table.Add(0, " ", "");
            // The page ends with a signature line for the employee.
            table.AddObjectRow(0, table.Rows.Count, new object[] { "Signature of employee:", style, "__________________________", style }, e.Graphics, true);

            table.Print(g, ref bounds);
        }
    }
}
