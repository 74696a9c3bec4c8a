/*
 * Prints a landscape weekly attendance grid of employees, the counterpart of the client report.
 * Each employee gets a block with name and phones, and one column per weekday lists every SELRABEX
 * and RN visit with its shift, client name and client phones. PreloadData must run first: it fixes
 * the seven-day window, loads both visit types and builds the employee list from the employees
 * named on those visits, ordered by name. PrintPage is then called once per page. It keeps its
 * place in currentEmployee between calls and requests further pages through HasMorePages until all
 * employees are printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Printing;
using System.Data;


using EmployeesT = Sql.BaseObject<Employee>.List_t;

namespace Reports
{
    /// <summary>
    /// An employee appears only with at least one visit in the week; there is no grouping and no
    /// forced page break between employees.
    /// </summary>
    public class WeekEmployeesReport : PrintReport
    {
        private DateTime from_ = default(DateTime);
        private DateTime to_ = default(DateTime);

        /// <summary>
        /// Returns false if either visit load fails. In that case employees_ stays empty and
        /// PrintPage prints only the headers.
        /// </summary>
        public bool PreloadData(IDbConnection conn, DateTime dt) {
            pssvisits_.Clear();
            rnvisits_.Clear();
            employees_.Clear();
            // emps_ holds the ids already added, so an employee with many visits enters employees_
            // once; an id of 0 is skipped.
            List<uint> emps_ = new List<uint>();
            from_ = dt;
            // Seven inclusive days: dt through dt plus six, with any time of day kept.
            to_ = dt.AddDays(6d);

            Sql.BaseObject<SELRABEXVisit>.List_t selrabex_ = new Sql.BaseObject<SELRABEXVisit>.List_t();
            Sql.BaseObject<RNVisit>.List_t rn_ = new Sql.BaseObject<RNVisit>.List_t();
            // Both lists go through DBUtils.OpenConnection; with &&, the RN load is skipped when
            // the SELRABEX load fails.
            bool result = SELRABEXVisit.LoadList(DBUtils.OpenConnection, new DTime(from_), new DTime(to_), selrabex_);
            result = result && RNVisit.LoadList(DBUtils.OpenConnection, new DTime(from_), new DTime(to_), rn_);

            if (result) {
                foreach (SELRABEXVisit v in selrabex_) {
                    pssvisits_.Add(v);
                    if (v.EmployeeId > 0 && !emps_.Contains(v.EmployeeId)) {
                        emps_.Add(v.EmployeeId);
                        employees_.Add(Employee.Get(v.EmployeeId));
                    }
                }
                foreach (RNVisit v in rn_) {
                    rnvisits_.Add(v);
                    if (v.EmployeeId > 0 && !emps_.Contains(v.EmployeeId)) {
                        emps_.Add(v.EmployeeId);
                        employees_.Add(Employee.Get(v.EmployeeId));
                    }
                }
                // Sorting happens after both visit types so SELRABEX-only and RN-only staff are ordered
                // together by name.
                employees_ = Employee.NameOrdered(employees_);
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

        EmployeesT employees_ = new EmployeesT();
        SELRABEXVisit.PersonDict_t pssvisits_ = new SELRABEXVisit.PersonDict_t();
        RNVisit.PersonDict_t rnvisits_ = new RNVisit.PersonDict_t();
        /// <summary>
        /// Index into employees_ of the next employee to lay out; it is the only position kept
        /// between PrintPage calls.
        /// </summary>
        int currentEmployee = 0;

        /// <summary>
        /// Height of one text line; data rows, the space after each block and the two-line header
        /// are built from it.
        /// </summary>
        float rowHeight = 0.2f;

        public WeekEmployeesReport()
            : base("Weekly Employees Attendance")
        {
            doc_.DefaultPageSettings.Landscape = true;
        }

        public override void PrintPage(PrintPageEventArgs e)
        {
            PrintPage(e, e.Graphics);
        }

        public override void PrintPage(PrintPageEventArgs e, Graphics g)
        {
            // Starting over on page 1 lets the same report object print again from the first
            // employee.
            if (currentPage_ == 1)
            {
                currentEmployee = 0;
            }

            RepTable.Table table = new RepTable.Table();
            table.Location = new PointF(page.Left, page.Top);
            table.Width = page.Width;
            table.margin = 0f;

            // Space left on this page; header, title, day header and each employee block are
            // subtracted from it.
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


            // Column 0 holds the employee block, and columns 1 to 7 hold Sunday to Saturday by
            // DayOfWeek, so a window starting on Wednesday fills column 4 first.
            RepTable.Table weekTable = table.AddTable(0, table.Rows.Count, 8, 1);
            weekTable.Width = table.Width;

            for (System.DateTime dt = from_; dt <= to_; dt = dt.AddDays(1d)) {
                weekTable.Add(1 + (int)dt.DayOfWeek, 0, DTime.WeekDayNames3[(int)dt.DayOfWeek] + "\n" + DTime.ToMMddyyyy(dt, "/"), styleSmaller);
                weekTable.GetCell(1 + (int)dt.DayOfWeek, 0).outerBorderWidth = 0.01f;
            }
            weekTable.Rows[0].Height = 2f * rowHeight;
            currentHeight -= 2f * rowHeight;
            weekTable.outerBorderWidth = 0.01f;

            while (currentHeight > 0f && currentEmployee < employees_.Count) {
                Employee em = employees_[currentEmployee];
                // A null entry is skipped without ending the page, unlike the separator in the
                // client report.
                if (em == null) {
                        currentEmployee++;
                        continue;
                }

                // Lines needed: 1 for the name plus one per phone, raised later to the longest day
                // column.
                int height = 1;
                int rowId = weekTable.Rows.Count;
                string name = em.FullName;
                // Trimmed of spaces and dashes, a value ending in ')' is dropped: "(   )   -    "
                // becomes "(   )" and prints nothing.
                string phone1 = em.getString("phone1").Trim(new char[] { ' ', '-' });
                if (phone1.EndsWith(")")) phone1 = "";
                string phone2 = em.getString("phone2").Trim(new char[] { ' ', '-' });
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

                // Visit lines for each DayOfWeek 0 to 6, all keys created up front; this report
                // has no schedule unit lines.
                Dictionary<int, List<string>> t_ = new Dictionary<int, List<string>>();
                for (int i = 0; i <= 6; i++) {
                    t_[i] = new List<string>();
                }
                for (System.DateTime dt = from_; dt <= to_; dt = dt.AddDays(1d)) {
                    int day = (int)dt.DayOfWeek;
                    // Get is called with the employee's id and false, where the client report
                    // passes a client id and true.
                    foreach (SELRABEXVisit p in pssvisits_.Get(em.Id, dt, false)) {
                        t_[day].Add(p.Shift.IntervalInfo);
                        if (p.ClientId != 0) {
                            string clName = Client.Get(p.ClientId).FullName;
                            // A client name longer than 20 characters is split at its first comma
                            // into two lines, and the second part keeps any leading space.
                            // Example: the 24-character "Abcdefghijklmno, Pqrstuv" gives
                            // "Abcdefghijklmno" and " Pqrstuv".
                            if (clName.Length > 20) {
                                t_[day].Add(clName.Substring(0, clName.IndexOf(",")));
                                t_[day].Add(clName.Substring(1+clName.IndexOf(",")));
                            }
                            else {
                                t_[day].Add(clName);
                            }
                            string eph1 = Client.Get(p.ClientId).getString("Phone1").Trim(new char[] { ' ', '-' });
                            if (eph1.EndsWith(")")) eph1 = "";
                            string eph2 = Client.Get(p.ClientId).getString("Phone2").Trim(new char[] { ' ', '-' });
                            if (eph2.EndsWith(")")) eph2 = "";
                            if (eph1.Length > 0) {
                                t_[day].Add(eph1);
                            }
                            if (eph2.Length > 0) {
                                t_[day].Add(eph2);
                            }
                        }
                    }
                    // RN visits print the client name on one line whatever its length, unlike SELRABEX
                    // visits above.
                    foreach (RNVisit p in rnvisits_.Get(em.Id, dt, false)) {
                        t_[day].Add(p.Shift.IntervalInfo);
                        if (p.ClientId != 0) {
                            string clName = Client.Get(p.ClientId).FullName;
                            t_[day].Add(clName);
                            string eph1 = Client.Get(p.ClientId).getString("Phone1").Trim(new char[] { ' ', '-' });
                            if (eph1.EndsWith(")")) eph1 = "";
                            string eph2 = Client.Get(p.ClientId).getString("Phone2").Trim(new char[] { ' ', '-' });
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
                // Visit lines fill rows from rowId down in each day column, and height ends as the
                // larger of the name block and the longest day. Example: two visits, each with a
                // short client name and one phone, give 6 lines, so a name with one phone (height
                // 2) grows to 6.
                for (int i = 0; i <= 6; i++) {
                    for (int c = 0; c < t_[i].Count; c++) {
                        weekTable.Add(1 + i, rowId + c, t_[i][c], styleSmall + ";align:center");
                        weekTable.Rows[rowId + c].Height = rowHeight;
                        weekTable.GetCell(1 + i, rowId + c).leftBorderWidth = 0.01f;
                        weekTable.GetCell(1 + i, rowId + c).rightBorderWidth = 0.01f;
                    }
                    if (height < t_[i].Count) height = t_[i].Count;
                }
                // The name cell spans the whole block so the day columns line up beside it.
                weekTable.GetCell(0, rowId).RowSpan = height;

                // Empty days get a blank cell spanning the block to keep the vertical borders
                // continuous; every day's first cell gets the top border separating employees.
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
                // x then sums the heights of all rows this employee added, including the space
                // after it.
                weekTable.AddRowSpace(rowHeight);
                float x = 0f;
                for (int i = rowId; i < weekTable.Rows.Count; i++) {
                    x += weekTable.Rows[i].Height;
                }
                // An employee who would leave 0.2 or less of height is removed and moved whole to
                // the next page, unless it is the page's first (row 1): a block taller than an
                // empty page prints on a page of its own.
                if (rowId > 1 && currentHeight - x <= 0.2f) {
                    while (weekTable.Rows.Count > rowId) weekTable.RemoveRow(weekTable.Rows.Count - 1);
                    e.HasMorePages = true;
                    break;
                }
                currentHeight -= x;
                currentEmployee++;
            }

            // The page is drawn once, after layout, so an employee removed above is not printed
            // here.
            table.Print(g, ref clipRect);
            // Also covers the case where the loop stopped because currentHeight fell to 0 or
            // below.
            if (currentEmployee < employees_.Count) {
                e.HasMorePages = true;
            }
        }
    }
}
