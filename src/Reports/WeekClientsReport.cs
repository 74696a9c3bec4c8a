  /*
   * Prints a landscape weekly attendance grid of clients. Each client gets a block holding the
   * name and phones, then one column per weekday listing schedule units marked 'H' and the
   * SELRABEX and RN visits, each visit with its shift, employee and employee phones. PreloadData
   * must run first: it fixes the seven-day window, builds the ordered client list with OP clients
   * before HHA ones, and fills the two visit lookups that PrintPage reads. PrintPage is called
   * once per printed page. It keeps its place in the client list in currentClient between calls
   * and asks for further pages through HasMorePages until the list is used up.
   */
  using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Printing;
using System.Data;

using ClientsT = Sql.BaseObject<Client>.List_t;

namespace Reports
{
    /// <summary>
    /// doc_, page, currentPage_ and Filter are not declared here and come from PrintReport; the
    /// layout state that must survive between PrintPage calls is kept in fields.
    /// </summary>
    public class WeekClientsReport : PrintReport
    {
        /// <summary>
        /// PreloadData sets to_ six days after from_, so the window covers seven dates, both ends
        /// inclusive.
        /// </summary>
        private DateTime from_ = default(DateTime);
        private DateTime to_ = default(DateTime);

        /// <summary>
        /// Loads everything PrintPage needs for the seven days starting at dt and returns false if
        /// either visit load fails. Each client is grouped by the provider type of its program at
        /// the week's start; clients whose provider is neither HHA nor OP are left off the report.
        /// </summary>
        public bool PreloadData(IDbConnection conn, DateTime dt)
        {
			// The lookups are cleared first so that a repeated call, for example for another week,
			// does not mix visits from two weeks; clients_ is cleared further down.
			pssvisits_.Clear();
			rnvisits_.Clear();
            from_ = dt;
            // Example: dt on a Monday gives from_ that Monday and to_ the following Sunday; any
            // time of day in dt is kept in both.
            to_ = dt.AddDays(6d);

            ClientsT all = Client.ActiveClients(from_, to_);
            // Name order is applied once here and carries into both groups, because hh and op are
            // filled in this order.
            all = Client.NameOrdered(all.ToArray());
            ClientsT hh = new ClientsT();
            ClientsT op = new ClientsT();
            clients_.Clear();
            foreach (Client cl in all) {
                uint program = cl.Program(from_);
                // When the lookup at from_ yields 0, the program at to_ is used instead, so a
                // client whose program starts mid-week can still be grouped.
                if (program == 0) program= cl.Program(to_);
                Billing.MedicaidProvider provider = Billing.MedicaidProvider.FindByDBId(program);
                if (provider.ProviderType == TELBELIA.DomainModel.Billing.MedicaidProviderType.HHA) {
                    hh.Add(cl);
                }
                else if (provider.ProviderType == TELBELIA.DomainModel.Billing.MedicaidProviderType.OP) {
                    op.Add(cl);
                }
            }
            // OP clients come first, then a null entry, then HHA clients. PrintPage treats the
            // null as a group break that ends the page, so HHA clients start on a fresh page.
            clients_.AddRange(op);
            clients_.Add(null); 
            clients_.AddRange(hh);

            Sql.BaseObject<SELRABEXVisit>.List_t selrabex_ = new Sql.BaseObject<SELRABEXVisit>.List_t();
            Sql.BaseObject<RNVisit>.List_t rn_ = new Sql.BaseObject<RNVisit>.List_t();
            // Both lists are loaded through DBUtils.OpenConnection for the same inclusive window;
            // with &&, the RN load is skipped when the SELRABEX load fails.
            bool result = SELRABEXVisit.LoadList(DBUtils.OpenConnection, new DTime(from_), new DTime(to_), selrabex_);
            result = result && RNVisit.LoadList(DBUtils.OpenConnection, new DTime(from_), new DTime(to_), rn_);
            // Visits are copied into the lookups only when both loads succeed; a failed RN load
            // leaves no SELRABEX visits either.
            if (result)
            {
                foreach (SELRABEXVisit v in selrabex_)
                {
                    // PrintPage later reads these with Get(client id, date, true).
                    pssvisits_.Add(v);
                }
                foreach (RNVisit v in rn_)
                    rnvisits_.Add(v);
            }
            return result;
        }

        public override bool PreloadData(IDbConnection conn)
        {
            // The filter's day, without its time, becomes the first day of the week.
            return PreloadData(conn, Filter.Day.Date);
        }

        string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        string style = "fontFamily:Arial;fontSize:10";
        string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        string styleSmaller = "fontFamily:Arial;fontSize:7;align:center";
        string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";

        Pen pen = new Pen(Brushes.Black, 0.01f);

        ClientsT clients_ = new ClientsT();
        SELRABEXVisit.PersonDict_t pssvisits_ = new SELRABEXVisit.PersonDict_t();
        RNVisit.PersonDict_t rnvisits_ = new RNVisit.PersonDict_t();
        /// <summary>
        /// Index into clients_ of the next client to lay out; it is the only position kept between
        /// PrintPage calls.
        /// </summary>
        int currentClient = 0;

        /// <summary>
        /// Height of one text line in the grid. Data rows, the space after each block and the
        /// two-line day header are all built from it.
        /// </summary>
        float rowHeight = 0.2f;

        public WeekClientsReport()
            : base("Weekly Client Attendance")
        {
            // Set on the document's default page settings, so every page prints landscape.
            doc_.DefaultPageSettings.Landscape = true;
        }

        public override void PrintPage(PrintPageEventArgs e)
        {
            PrintPage(e, e.Graphics);
        }

        public override void PrintPage(PrintPageEventArgs e, Graphics g)
        {
            // Starting over on page 1 lets the same report object print again from the first
            // client, for example after a preview.
            if (currentPage_ == 1)
            {
                currentClient = 0;
            }

            RepTable.Table table = new RepTable.Table();
            table.Location = new PointF(page.Left, page.Top);
            table.Width = page.Width;
            table.margin = 0f;

            // currentHeight is the space left on this page; each fixed part and each client block
            // is subtracted from it.
            float currentHeight = page.Height;

            RectangleF clipRect = new RectangleF();

            RepTable.Table headerR = table.AddObjectRow(0, table.Rows.Count,
                                                       new object[] { "Page " + currentPage_.ToString(), style + ";align:right" },
                                                       e.Graphics);
            headerR.AdjustRows(e.Graphics);

            RepTable.Table titleR = table.AddObjectRow(0, table.Rows.Count,
                                                     new object[] { Company.Name, "fontFamily:Arial;fontSize:14;fontStyle:bold", " ", "",
										"PCS ATTENDANCE","fontFamily:Arial;fontSize:14;fontStyle:bold",
                                        DTime.ToMMddyyyy(from_, "/")+" - "+ DTime.ToMMddyyyy(to_, "/"), "fontFamily:Arial;fontSize:14;fontStyle:bold;align:right" },
                                                     e.Graphics, true);
            titleR.Columns[0].AdjustWidthByCell(0, e.Graphics);
            titleR.AdjustRows(e.Graphics);

            currentHeight -= headerR.Rows[0].Height;
            currentHeight -= titleR.Rows[0].Height;


            // Eight columns: column 0 holds the client block, and columns 1 to 7 hold Sunday to
            // Saturday by DayOfWeek, not by position in the window. Example: when from_ is a
            // Wednesday, Wednesday goes to column 4 and the following Sunday to column 1.
            RepTable.Table weekTable = table.AddTable(0, table.Rows.Count, 8, 1);
            weekTable.Width = table.Width;

            for (System.DateTime dt = from_; dt <= to_; dt = dt.AddDays(1d)) {
                weekTable.Add(1 + (int)dt.DayOfWeek, 0, DTime.WeekDayNames3[(int)dt.DayOfWeek] + "\n" + DTime.ToMMddyyyy(dt, "/"), styleSmaller);
                weekTable.GetCell(1 + (int)dt.DayOfWeek, 0).outerBorderWidth = 0.01f;
            }
            // The header row is two lines tall, for the weekday name and the date.
            weekTable.Rows[0].Height = 2f * rowHeight;
            currentHeight -= 2f * rowHeight;
            weekTable.outerBorderWidth = 0.01f;

            // Stops when the page is full or the list ends; a client that does not fit is handled
            // at the bottom of the loop body.
            while (currentHeight > 0f && currentClient < clients_.Count) {
                Client cl = clients_[currentClient];
                // Reaching the separator ends this page even if space remains; another page
                // follows when clients remain.
                if (cl == null) {
                        currentClient++;
                        e.HasMorePages = currentClient < clients_.Count;
                        break;
                }
                // height counts the text lines the block needs: 1 for the name plus one per phone,
                // raised later to the longest day column.
                int height = 1;
                int rowId = weekTable.Rows.Count;
                string name = cl.FullName;
                // Spaces and dashes are trimmed from both ends, and a value that then ends in ')'
                // is dropped. Example: "(   )   -    " trims to "(   )" and prints nothing.
                string phone1 = cl.getString("Phone1").Trim(new char[] { ' ', '-' });
                if (phone1.EndsWith(")")) phone1 = "";
                string phone2 = cl.getString("Phone2").Trim(new char[] { ' ', '-' });
                if (phone2.EndsWith(")")) phone2 = "";
                if (phone1.Length > 0) {
                    name += "\n" + phone1;
                    height++;
                }
                if (phone2.Length > 0) {
                    name += "\n" + phone2;
                    height++;
                }
                weekTable.Add(0, rowId, name, style + ";align:center");
                weekTable.GetCell(0, rowId).topBorderWidth = 0.01f;
                weekTable.Columns[0].AdjustWidthByCell(rowId, e.Graphics);
                weekTable.Rows[rowId].Height = rowHeight;

                // h_ holds the unit lines and t_ the visit lines for each DayOfWeek 0 to 6. All
                // seven keys are created so the layout loops below can index any day.
                Dictionary<int, List<string>> h_ = new Dictionary<int, List<string>>();
                Dictionary<int, List<string>> t_ = new Dictionary<int, List<string>>();
                for (int i = 0; i <= 6; i++) {
                    h_[i] = new List<string>();
                    t_[i] = new List<string>();
                }
                for (System.DateTime dt = from_; dt <= to_; dt = dt.AddDays(1d)) {
                    int day = (int)dt.DayOfWeek;
                    Client.Schedule sc = cl.Active(dt) ? (Client.Schedule.ItemOnDate(dt, cl.Profile)) : null;
                    // A day the client is inactive or has no schedule gets no units or visits; the
                    // later days of the week still do.
                    if (sc == null) continue;
                    foreach (Client.Schedule.Line l in sc.Lines) {
                        // Only schedule lines with a positive length marked 'H' for this weekday
                        // count; a TotalLength of 4 adds the line "4U".
                        if (l.TotalLength > 0 && l.WeekPlan(day) == 'H') {
                            h_[day].Add("" + l.TotalLength+"U");
                        }
                    }

                    // Each visit adds its shift interval, then the employee's name and up to two
                    // phones when an employee is assigned, so one visit takes one to four lines.
                    foreach (SELRABEXVisit p in pssvisits_.Get(cl.Id, dt, true)) {
                        t_[day].Add(p.Shift.IntervalInfo);

                        if (p.EmployeeId != 0) {
                            t_[day].Add(Employee.Get(p.EmployeeId).FullName);
                            string eph1 = Employee.Get(p.EmployeeId).getString("phone1").Trim(new char[] { ' ', '-' });
                            if (eph1.EndsWith(")")) eph1 = "";
                            string eph2 = Employee.Get(p.EmployeeId).getString("phone2").Trim(new char[] { ' ', '-' });
                            if (eph2.EndsWith(")")) eph2 = "";
                            if (eph1.Length > 0) {
                                t_[day].Add(eph1);
                            }
                            if (eph2.Length > 0) {
                                t_[day].Add(eph2);
                            }
                        }

                    }
                    // RN visits follow the SELRABEX ones in the same day list, with the same
                    // shift, name and phone lines.
                    foreach (RNVisit p in rnvisits_.Get(cl.Id, dt, true)) {
                        t_[day].Add(p.Shift.IntervalInfo);
                        if (p.EmployeeId != 0) {
                            t_[day].Add(Employee.Get(p.EmployeeId).FullName);
                            string eph1 = Employee.Get(p.EmployeeId).getString("phone1").Trim(new char[] { ' ', '-' });
                            if (eph1.EndsWith(")")) eph1 = "";
                            string eph2 = Employee.Get(p.EmployeeId).getString("phone2").Trim(new char[] { ' ', '-' });
                            if (eph2.EndsWith(")")) eph2 = "";
                            if (eph1.Length > 0) {
                                t_[day].Add(eph1);
                            }
                            if (eph2.Length > 0) {
                                t_[day].Add(eph2);
                            }
                        }
                    }
                }
                // Day column i+1 gets its unit lines from rowId down and its visit lines below
                // them. Example: 1 unit plus 1 visit with an employee and one phone fill rows
                // rowId to rowId+3, so height becomes at least 4.
                for (int i = 0; i <= 6; i++) {
                    for (int c = 0; c < h_[i].Count; c++) {
                        weekTable.Add(1 + i, rowId + c, h_[i][c], styleBold + ";align:center");
                        weekTable.Rows[rowId + c].Height = rowHeight;
                        weekTable.GetCell(1 + i, rowId + c).leftBorderWidth = 0.01f;
                        weekTable.GetCell(1 + i, rowId + c).rightBorderWidth = 0.01f;
                    }
                    for (int c = 0; c < t_[i].Count; c++) {
                        weekTable.Add(1 + i, rowId + c + h_[i].Count, t_[i][c], styleSmall + ";align:center");
                        weekTable.Rows[rowId + c + h_[i].Count].Height = rowHeight;
                        weekTable.GetCell(1 + i, rowId + c + h_[i].Count).leftBorderWidth = 0.01f;
                        weekTable.GetCell(1 + i, rowId + c + h_[i].Count).rightBorderWidth = 0.01f;
                    }
                    if (height < h_[i].Count + t_[i].Count) height = h_[i].Count + t_[i].Count;
                }
                // The name cell spans the whole block so the day columns line up beside it.
                weekTable.GetCell(0, rowId).RowSpan = height;

                // Days with nothing get a blank cell spanning the block, which keeps the vertical
                // borders continuous; every day's first cell gets the top border that separates
                // clients.
                for (System.DateTime dt = from_; dt <= to_; dt = dt.AddDays(1d)) {
                    int day = (int)dt.DayOfWeek;
                    RepTable.Table.Cell cell = weekTable.GetCell(day + 1, rowId);
                    if (cell == null) {
                        weekTable.Add(day + 1, rowId, " ", "");
                        weekTable.GetCell(day + 1, rowId).RowSpan = height;
                        cell = weekTable.GetCell(day + 1, rowId);
                        cell.leftBorderWidth = 0.01f;
                        cell.rightBorderWidth = 0.01f;
                    }
                    cell.topBorderWidth = 0.01f;
                }
                // x then sums the heights of all rows this client added, including the space after
                // it.
                weekTable.AddRowSpace(rowHeight);
                float x = 0f;
                for (int i = rowId; i < weekTable.Rows.Count; i++) {
                    x += weekTable.Rows[i].Height;
                }
                // A client that would leave 0.2 or less of height is removed and carried to the
                // next page, unless it is the page's first client (row 1): a block taller than an
                // empty page prints on a page of its own.
                if (rowId > 1 && currentHeight - x <= 0.2f) {
                    while (weekTable.Rows.Count > rowId) weekTable.RemoveRow(weekTable.Rows.Count - 1);
                    e.HasMorePages = true;
                    break;
                }
                currentHeight -= x;
                currentClient++;
            }

            // The page is drawn once, after layout is complete, so a client removed above is not
            // printed here.
            table.Print(g, ref clipRect);
            // Also covers the case where the loop stopped because currentHeight fell to 0 or
            // below.
            if (currentClient < clients_.Count) {
                e.HasMorePages = true;
            }
        }
    }
}
