/*
 * Builds a landscape report listing, for each day and client, that day's visits with their status
 * and employee, followed by the client's notes for the day. PreloadData loads two kinds of visits
 * and the client notes for a date range. It keeps those of the chosen client, or of every client
 * when the id is 0, and flattens them into rlist_: one record per client per day, ordered by date
 * and then by client name. The print methods walk rlist_ page by page through the currentClient
 * cursor, so PreloadData must run before printing. When Text is set, PreloadData writes the same
 * content to a text file and opens it instead.
 */
using Sql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;


namespace Reports
{
    /// <summary>
    /// The entries and the cursor persist between pages, while the RepTable tables that lay out a
    /// page are built anew on every PrintPage call.
    /// </summary>
    public class DailyClientFeedBackReport : PrintReport
    {
        /// <summary>
        /// When true, PreloadData writes the report to a text file and opens it, and then returns
        /// false.
        /// </summary>
        public bool Text = false;

        private string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        private string style = "fontFamily:Arial;fontSize:10";
        private string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        private string styleSmaller = "fontFamily:Arial;fontSize:7;align:center";
        private string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        private string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        private string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        private Pen pen = new Pen(Brushes.Black, 0.01f);
        /// <summary>
        /// Index in rlist_ of the next record to print. It carries over from one page call to the
        /// next and is reset to 0 only when page 1 is printed.
        /// </summary>
        private int currentClient = 0;
        /// <summary>
        /// Base row height. The two-column layout starts each row at twice this value and lifts any
        /// shorter fitted row back up to it.
        /// </summary>
        private float rowHeight = 0.2f;

        /// <summary>
        /// One entry per client per day, in print order. PreloadData fills it, and both print
        /// layouts and the text output read it.
        /// </summary>
        private List<Record> rlist_ = new List<Record>();

        /// <summary>
        /// Pairs a client with the day its row covers. A client appears once for each day it has
        /// data, or once for every day in the range when a single client is chosen.
        /// </summary>
        struct Record
        {
            public Client client;
            public DateTime dt;
        }

        /// <summary>
        /// Visits that passed the client filter, looked up later by client id and date when each
        /// row is built.
        /// </summary>
        SELRABEXVisit.PersonDict_t pssvisits_ = new SELRABEXVisit.PersonDict_t();
        RNVisit.PersonDict_t rnvisits_ = new RNVisit.PersonDict_t();

        /// <summary>
        /// Report range, inclusive at both ends. When from_ equals to_, the date appears only in
        /// the heading, not on each row.
        /// </summary>
        DateTime from_;
        DateTime to_;
        /// <summary>
        /// Client filter; 0 means all clients.
        /// </summary>
        uint client_ = 0;
        
        /// <summary>
        /// Client notes grouped first by date, then by client id. A client with no note for a day
        /// has no inner entry, so every lookup checks both keys.
        /// </summary>
        Dictionary<DateTime, Dictionary<uint, ClientNote.List_t>> notes_ = new Dictionary<DateTime, Dictionary<uint, ClientNote.List_t>>();

        /// <summary>
        /// Loads and arranges the data for from..to and the given client, returning true only if
        /// all three loads succeed. In text mode it writes and opens the text file and returns
        /// false.
        /// </summary>
        public bool PreloadData(IDbConnection conn, DateTime from, DateTime to, uint client)
        {
            // All cached state is cleared first, so a second call with another range or client
            // does not mix in earlier results.
            pssvisits_.Clear();
            rnvisits_.Clear();
            notes_.Clear();

            from_ = from;
            to_ = to;
            client_ = client;

            rlist_.Clear();
            // Maps each date to the distinct client ids that have something to show that day; the
            // SortedDictionary keeps the days in ascending order.
            var reportDict = new SortedDictionary<DateTime, List<uint>>();


            SELRABEXVisit.List_t pssList = new SELRABEXVisit.List_t();
            RNVisit.List_t rnList = new RNVisit.List_t();
            ClientNote.List_t noteList = new ClientNote.List_t();

            // Each load runs only if the ones before it succeeded. Once rc is false, the remaining
            // loads are skipped and no records are built.
            bool rc = SELRABEXVisit.LoadList(DBUtils.OpenConnection, new DTime(from_), new DTime(to_), pssList);
            rc = rc ? RNVisit.LoadList(DBUtils.OpenConnection, new DTime(from_), new DTime(to_), rnList) : rc;
            rc = rc ? ClientNote.Load(from_, to_, client_, DBUtils.OpenConnection, noteList) : rc;

            if (rc)
            {
                foreach (SELRABEXVisit v in pssList)
                {
                    // With a client chosen, visits of other clients are dropped here and never
                    // reach the lookups.
                    if (client_ != 0 && v.ClientId != client_) continue;

                    pssvisits_.Add(v);
                    // Registers the client for this day only once, even when it has several visits
                    // that day.
                    if (!reportDict.ContainsKey(v.Date)) reportDict[v.Date] = new List<uint>();
                    if (!reportDict[v.Date].Contains(v.ClientId)) reportDict[v.Date].Add(v.ClientId);
                }

                foreach (RNVisit v in rnList)
                {
                    if (client_ != 0 && v.ClientId != client_) continue;
                    rnvisits_.Add(v);
                    if (!reportDict.ContainsKey(v.Date)) reportDict[v.Date] = new List<uint>();
                    if (!reportDict[v.Date].Contains(v.ClientId)) reportDict[v.Date].Add(v.ClientId);
                }

                foreach (ClientNote v in noteList)
                {
                    if (client_ != 0 && v.ClientId != client_) continue;

                    // Notes are grouped by date and client and also register the pair in
                    // reportDict, so a client with notes but no visits still gets a row.
                    if (!notes_.ContainsKey(v.Date)) notes_[v.Date] = new Dictionary<uint, ClientNote.List_t>();
                    if (!notes_[v.Date].ContainsKey(v.ClientId)) notes_[v.Date][v.ClientId] = new ClientNote.List_t();
                    notes_[v.Date][v.ClientId].Add(v);

                    if (!reportDict.ContainsKey(v.Date)) reportDict[v.Date] = new List<uint>();
                    if (!reportDict[v.Date].Contains(v.ClientId)) reportDict[v.Date].Add(v.ClientId);
                }

                // For a single client, the rows come from the calendar rather than from the data:
                // every day from from_ to to_ gets one row, even a day with no visits or notes.
                // E.g. a range from the 1st to the 3rd gives three records for that client.
                if (client_ != 0)
                {
                    reportDict.Clear();
                    for (var d = from_; d <= to_; d = d.AddDays(1))
                    {
                        reportDict[d] = new List<uint>();
                        reportDict[d].Add(client_);
                    }
                }

                // Days follow in date order, the key order of reportDict. Within a day, clients are
                // sorted by name.
                foreach (DateTime d in reportDict.Keys)
                {
                    var dayClients = new Client.List_t();

                    foreach (uint id in reportDict[d])
                        dayClients.Add(Client.Get(id));

                    dayClients = Client.NameOrdered(dayClients.ToArray());

                    foreach (Client item in dayClients)
                    {
                        // Record is a struct, so each Add stores a copy of r.
                        Record r;
                        r.client = item;
                        r.dt = d;
                        rlist_.Add(r);
                    }
                }
            }

            // Text mode runs whether or not the loads succeeded. After a failed load, rlist_ is
            // empty and the file holds only the heading.
            if (Text)
            {
                
                // Fixed file name under the common application data folder; its backslashes are
                // turned into forward slashes when it is opened below.
                string tmpfile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\psstmptext.txt";

                // Deleting any earlier copy makes the appends below start a fresh file.
                if (File.Exists(tmpfile))
                    File.Delete(tmpfile);

                // Heading: the company name, then the date, or "from - to" for a multi-day range.
                // It has no trailing line break, because each record supplies its own.
                File.AppendAllText(tmpfile, Company.Name + "\r\nClient's feedback list on " + DTime.ToMMddyyyy(from_, "/") + (to_ == from_ ? "" : " - " + DTime.ToMMddyyyy(to_, "/")));

                for (int i = 0; i < rlist_.Count; i++)
                {
                    var data = new List<string>();
                    // Once joined with the CRLF separators below, this leading element puts a
                    // blank line before every record.
                    data.Add("\r\n");
                    var rowClient = rlist_[i].client;
                    var dt = rlist_[i].dt;
                    string cname = rowClient.FullName + " " + (rowClient.getString("Phone1") + ", " + rowClient.getString("Phone2"));
                    // Trimming spaces and commas at both ends drops the separator when phones are
                    // missing. With no phones, "Name , " becomes "Name"; with only Phone1, "Name
                    // P1, " becomes "Name P1".
                    cname = cname.Trim(' ', ',');
                    // The day is shown on each record only for a multi-day range.
                    if (from_ != to_)
                        cname = DTime.ToMMddyyyy(dt, "/") + "\r\n" + cname;
                    data.Add(cname);

                    // Each visit becomes one line: the prefix with the shift interval, then the
                    // status, then the employee's name and phones when EmployeeId is not 0.
                    foreach (SELRABEXVisit v in pssvisits_.Get(rowClient.Id, dt, true))
                    {
                        var vdata = new List<string>();
                        vdata.Add("PCS:" + v.Shift.IntervalInfo);
                        // Billable is shown as "Visited"; any other status is shown by its enum
                        // name.
                        string s = v.Status == SELRABEXVisit.Statuses.Billable ? "Visited" : v.Status.ToString();
                        if (v.Status == SELRABEXVisit.Statuses.Cancelled && CancelReason.Find(v.Reason) != null)
                        {
                            // A cancelled visit also shows its cancellation reason in brackets, when
                            // one was chosen.
                            s += " [" + CancelReason.Find(v.Reason).Name + "]";
                        }
                        vdata.Add(s);
                        if (v.EmployeeId != 0)
                        {
                            string ephone = Employee.Get(v.EmployeeId).getString("phone1") + ", " + Employee.Get(v.EmployeeId).getString("phone2");
                            ephone = ephone.Trim(' ', ',');
                            vdata.Add(Employee.Get(v.EmployeeId).FullName);
                            vdata.Add(ephone);
                        }
                        data.Add(String.Join(" ", vdata.ToArray()));
                    }

                    // Same line layout for the other visit kind, prefixed with its SubTypeTitle
                    // and without the Billable renaming.
                    foreach (RNVisit v in rnvisits_.Get(rowClient.Id, dt, true))
                    {
                        var vdata = new List<string>();
                        vdata.Add(v.SubTypeTitle + ":" + v.Shift.IntervalInfo);
                        string s = v.Status.ToString();
                        if (v.Status == RNVisit.Statuses.Cancelled && CancelReason.Find(v.Reason) != null)
                        {
                            s += " [" + CancelReason.Find(v.Reason).Name + "]";
                        }
                        vdata.Add(s);
                        if (v.EmployeeId != 0)
                        {
                            string ephone = Employee.Get(v.EmployeeId).getString("phone1") + ", " + Employee.Get(v.EmployeeId).getString("phone2");
                            ephone = ephone.Trim(' ', ',');
                            vdata.Add(Employee.Get(v.EmployeeId).FullName);
                            vdata.Add(ephone);
                        }
                        data.Add(String.Join(" ", vdata.ToArray()));
                    }

                    // The day's notes are joined with no separator and form the record's last
                    // line, which is empty when there are none.
                    string note = "";
                    if (notes_.ContainsKey(dt) && notes_[dt].ContainsKey(rowClient.Id))
                    {
                        foreach (ClientNote n in notes_[dt][rowClient.Id])
                        {
                            note += n.Text;
                        }
                    }
                    data.Add(note);
                    // Each record is appended as soon as it is built, with its lines joined by
                    // CRLF.
                    File.AppendAllText(tmpfile, String.Join("\r\n", data.ToArray()));
                }
                // Opens the file with xdg-open; the return below is false whatever rc was.
                System.Diagnostics.Process.Start("xdg-open", tmpfile.Replace('\\', '/'));
                return false;
            }


            return rc;
        }

        /// <summary>
        /// Default entry point: the single day from Filter.Day and all clients (0), so the rows
        /// carry no date prefix.
        /// </summary>
        public override bool PreloadData(IDbConnection conn)
        {
            return PreloadData(conn, Filter.Day.Date, Filter.Day.Date, 0);
        }

        /// <summary>
        /// Passes the report title to the base class and switches the page to landscape.
        /// </summary>
        public DailyClientFeedBackReport() : base("Daily Client's Feedback")
        {
            doc_.DefaultPageSettings.Landscape = true;
        }

        public override void PrintPage(PrintPageEventArgs e)
        {
            PrintPage(e, e.Graphics);
        }

        /// <summary>
        /// Prints one page of the two-column layout, client in one column and visits plus notes in
        /// the other. It resumes at currentClient and sets e.HasMorePages while records remain.
        /// </summary>
        public override void PrintPage(PrintPageEventArgs e, Graphics g)
        {
            // Printing page 1 restarts from the first record.
            if (currentPage_ == 1)
            {
                currentClient = 0;
            }
                
            var table1 = new RepTable.Table();

            table1.Location = new PointF(page.Left, page.Top);
            table1.Width = page.Width;

            table1.margin = 0;
            
            // Tracks the height still free on the page; the header rows and each placed entry are
            // subtracted from it.
            float pageBottom = page.Height;
            
            var bounds = new RectangleF();

            RepTable.Table t0;
            RepTable.Table t1;

            // Top row: the page number, right-aligned.
            t0 = table1.AddObjectRow(0, table1.Rows.Count, new object[] { "Page " + currentPage_.ToString(), style + ";align:right" }, e.Graphics);
            t0.AdjustRows(e.Graphics);

            // Heading row: company name, a spacer, the title, and the date or range right-aligned,
            // all in 14pt bold.
            t1 = table1.AddObjectRow(0, table1.Rows.Count, new object[] {
                    Company.Name, "fontFamily:Arial;fontSize:14;fontStyle:bold",
                    " ", "",
                    "Client's feedback list", "fontFamily:Arial;fontSize:14;fontStyle:bold",
                    DTime.ToMMddyyyy(from_, "/") + (to_ == from_ ? "" : " - " + DTime.ToMMddyyyy(to_, "/")), "fontFamily:Arial;fontSize:14;fontStyle:bold;align:right"
                }, e.Graphics, true);

            t1.Columns[0].AdjustWidthByCell(0, e.Graphics);
            t1.AdjustRows(e.Graphics);
            // E.g. a page height of 7.5 with header rows of 0.2 and 0.35 leaves 6.95 for entries.
            pageBottom -= t0.Rows[0].Height;
            
            pageBottom -= t1.Rows[0].Height;

            int row = 0;

            // Nested table that receives one row per entry, below the headings in table1.
            RepTable.Table table2 = table1.AddTable(0, table1.Rows.Count, 2, 1);

            table2.Width = table1.Width;

            // Each pass places currentClient's entry. The update step charges that row's height to
            // pageBottom and advances the cursor, and the loop ends when the page is used up or
            // every record is placed.
            for (; pageBottom > 0 && currentClient < rlist_.Count; pageBottom -= table2.Rows[row].Height, currentClient++)
            {
                var client = rlist_[currentClient].client;
                var dt = rlist_[currentClient].dt;

                int n1 = 1;
                // Each new entry is appended after the rows already in table2.
                row = table2.Rows.Count;

                // Column 0 holds the client name over the phones, trimmed of spaces and commas at
                // both ends. A multi-day range adds the day on top.
                string cname = client.FullName + "\n" + client.getString("Phone1") + ", " + client.getString("Phone2");
                cname = cname.Trim(' ', ',');
                if (from_ != to_)
                    cname = DTime.ToMMddyyyy(dt, "/") + "\n" + cname;
                table2.Add(0, row, cname, style + ";align:center");

                n1 = 2;

                table2.Columns[0].AdjustWidthByCell(row, e.Graphics);
                // Starting height of two base rows (0.4) before the row is fitted to its cells.
                table2.Rows[row].Height = n1 * rowHeight;

                // Column 1 text: one line per visit, built as in the text output, then the notes.
                var data = new List<string>();

                foreach (SELRABEXVisit v in pssvisits_.Get(client.Id, dt, true))
                {
                    var vdata = new List<string>();
                    vdata.Add("PCS:" + v.Shift.IntervalInfo);
                    string s = v.Status == SELRABEXVisit.Statuses.Billable ? "Visited" : v.Status.ToString();
                    if (v.Status == SELRABEXVisit.Statuses.Cancelled && CancelReason.Find(v.Reason) != null)
                    {
                        s += " [" + CancelReason.Find(v.Reason).Name + "]";
                    }
                    vdata.Add(s);
                    if (v.EmployeeId != 0)
                    {
                        string ephone = Employee.Get(v.EmployeeId).getString("phone1") + ", " + Employee.Get(v.EmployeeId).getString("phone2");
                        ephone = ephone.Trim(' ', ',');
                        vdata.Add(Employee.Get(v.EmployeeId).FullName);
                        vdata.Add(ephone);
                    }
                    data.Add(String.Join(" ", vdata.ToArray()));
                }

                foreach (RNVisit v in rnvisits_.Get(client.Id, dt, true))
                {
                    var vdata = new List<string>();
                    vdata.Add(v.SubTypeTitle + ":" + v.Shift.IntervalInfo);
                    string s = v.Status.ToString();
                    if (v.Status == RNVisit.Statuses.Cancelled && CancelReason.Find(v.Reason) != null)
                    {
                        s += " [" + CancelReason.Find(v.Reason).Name + "]";
                    }
                    vdata.Add(s);
                    if (v.EmployeeId != 0)
                    {
                        string ephone = Employee.Get(v.EmployeeId).getString("phone1") + ", " + Employee.Get(v.EmployeeId).getString("phone2");
                        ephone = ephone.Trim(' ', ',');
                        vdata.Add(Employee.Get(v.EmployeeId).FullName);
                        vdata.Add(ephone);
                    }
                    data.Add(String.Join(" ", vdata.ToArray()));
                }

                string note = "";
                if (notes_.ContainsKey(dt) && notes_[dt].ContainsKey(client.Id))
                {
                    foreach (ClientNote n in notes_[dt][client.Id])
                    {
                        note += n.Text;
                        // Here each note ends with a line break, unlike in the text file.
                        note += "\n";
                    }
                }
                data.Add(note);

                if (n1 < data.Count) n1 = data.Count;

                table2.Add(1, row, String.Join("\n", data.ToArray()), style);
                table2.Columns[1].AdjustWidthByCell(row, e.Graphics);
                // Column 1 takes whatever width column 0 leaves, which is why column 0 is fitted
                // first.
                table2.Columns[1].Width = table2.Width - table2.Columns[0].Width;
                // The row is fitted to both cells and then held at a minimum of rowHeight.
                table2.Rows[row].AdjustHeightByCell(1, e.Graphics);
                table2.Rows[row].AdjustHeightByCell(0, e.Graphics);
                if (table2.Rows[row].Height < rowHeight)
                    table2.Rows[row].Height = rowHeight;

                // Thin borders on both cells outline each entry.
                table2.GetCell(1, row).outerBorderWidth = 0.01f;
                table2.GetCell(0, row).outerBorderWidth = 0.01f;
                

                // A row that would leave 0.1 or less of the page is removed and moved to the next
                // page, unless it is the page's first entry (row 1): an entry taller than a whole
                // page prints on a page of its own.
                if (row > 1 && pageBottom - table2.Rows[row].Height <= 0.1f)
                {
                    // Because break skips the loop's update step, currentClient is not advanced
                    // and pageBottom is not charged, so this record starts the next page. E.g.
                    // with 0.5 left and a row of 0.45, 0.05 ≤ 0.1, so the row moves on.
                    table2.RemoveRow(row);
                    e.HasMorePages = true;
                    break;
                }
            }

            // table1 holds the headings and table2, so this one call draws the whole page.
            table1.Print(g, ref bounds);

            // Covers a loop that stopped because pageBottom reached 0 while records remained; the
            // removal path has already set this flag.
            if (currentClient < rlist_.Count)
            {
                e.HasMorePages = true;
            }

        }

        
        /// <summary>
        /// Same paging as PrintPage, but with three columns: client, visit details, and the notes
        /// in a column of their own. Every row here is at least 1 high.
        /// </summary>
        public void PrintPageThreeColumns(PrintPageEventArgs e, Graphics g)
        {
            if (currentPage_ == 1)
            {
                // As in PrintPage, page 1 restarts from the first record.
                currentClient = 0;
            }

            var table1 = new RepTable.Table();

            table1.Location = new PointF(page.Left, page.Top);
            table1.Width = page.Width;

            table1.margin = 0;

            float pageBottom = page.Height;

            var bounds = new RectangleF();

            RepTable.Table t0;
            RepTable.Table t1;



            t0 = table1.AddObjectRow(0, table1.Rows.Count, new object[] { "Page " + currentPage_.ToString(), style + ";align:right" }, e.Graphics);
            t0.AdjustRows(e.Graphics);

            t1 = table1.AddObjectRow(0, table1.Rows.Count, new object[] {
                    Company.Name, "fontFamily:Arial;fontSize:14;fontStyle:bold",
                    " ", "",
                    "Client's feedback list", "fontFamily:Arial;fontSize:14;fontStyle:bold",
                    DTime.ToMMddyyyy(from_, "/") + (to_ == from_ ? "" : " - " + DTime.ToMMddyyyy(to_, "/")), "fontFamily:Arial;fontSize:14;fontStyle:bold;align:right"
                }, e.Graphics, true);

            t1.Columns[0].AdjustWidthByCell(0, e.Graphics);
            t1.AdjustRows(e.Graphics);
            pageBottom -= t0.Rows[0].Height;
            
            pageBottom -= t1.Rows[0].Height;

            int row = 0;

            // Three columns this time: client, visits, notes.
            RepTable.Table table2 = table1.AddTable(0, table1.Rows.Count, 3, 1);

            table2.Width = table1.Width;

            for (; pageBottom > 0 && currentClient < rlist_.Count; pageBottom -= table2.Rows[row].Height, currentClient++)
            {
                var client = rlist_[currentClient].client;
                var dt = rlist_[currentClient].dt;

                int n1 = 1;
                row = table2.Rows.Count;

                string cname = client.FullName + "\n" + client.getString("Phone1") + ", " + client.getString("Phone2");
                cname = cname.Trim(' ', ',');
                if (from_ != to_)
                    cname = DTime.ToMMddyyyy(dt, "/") + "\n" + cname;
                table2.Add(0, row, cname, style + ";align:center");

                n1 = 2;

                table2.Columns[0].AdjustWidthByCell(row, e.Graphics);
                table2.Rows[row].Height = n1 * rowHeight;

                var data = new List<string>();

                // Each visit field (interval, status, employee name, phones) gets its own line
                // here, rather than one line per visit.
                foreach (SELRABEXVisit v in pssvisits_.Get(client.Id, dt, true))
                {
                    data.Add("PCS:" + v.Shift.IntervalInfo);
                    string s = v.Status == SELRABEXVisit.Statuses.Billable ? "Visited" : v.Status.ToString();
                    if (v.Status == SELRABEXVisit.Statuses.Cancelled && CancelReason.Find(v.Reason) != null)
                    {
                        s += " [" + CancelReason.Find(v.Reason).Name + "]";
                    }
                    data.Add(s);
                    if (v.EmployeeId != 0)
                    {
                        string ephone = Employee.Get(v.EmployeeId).getString("phone1") + ", " + Employee.Get(v.EmployeeId).getString("phone2");
                        ephone = ephone.Trim(' ', ',');
                        data.Add(Employee.Get(v.EmployeeId).FullName);
                        data.Add(ephone);
                    }
                }

                foreach (RNVisit v in rnvisits_.Get(client.Id, dt, true))
                {
                    data.Add(v.SubTypeTitle + ":" + v.Shift.IntervalInfo);
                    string s = v.Status.ToString();
                    if (v.Status == RNVisit.Statuses.Cancelled && CancelReason.Find(v.Reason) != null)
                    {
                        s += " [" + CancelReason.Find(v.Reason).Name + "]";
                    }
                    data.Add(s);
                    if (v.EmployeeId != 0)
                    {
                        string ephone = Employee.Get(v.EmployeeId).getString("phone1") + ", " + Employee.Get(v.EmployeeId).getString("phone2");
                        ephone = ephone.Trim(' ', ',');
                        data.Add(Employee.Get(v.EmployeeId).FullName);
                        data.Add(ephone);
                    }
                }

                if (n1 < data.Count) n1 = data.Count;

                table2.Add(1, row, String.Join("\n", data.ToArray()), style);

                string note = "";
                if (notes_.ContainsKey(dt) && notes_[dt].ContainsKey(client.Id))
                {
                    foreach (ClientNote n in notes_[dt][client.Id])
                    {
                        note += n.Text;
                        note += "\n";
                    }
                }

                // Notes go in column 2, each one followed by a line break.
                table2.Add(2, row, note, style);
                table2.Columns[1].AdjustWidthByCell(row, e.Graphics);
                // Columns 0 and 1 are fitted to their content, and column 2 gets the remaining
                // width.
                table2.Columns[2].Width = table2.Width - table2.Columns[0].Width - table2.Columns[1].Width;

                table2.Rows[row].AdjustHeightByCell(1, e.Graphics);
                table2.Rows[row].AdjustHeightByCell(0, e.Graphics);
                table2.Rows[row].AdjustHeightByCell(2, e.Graphics);
                // The minimum row height in this layout is 1, five times rowHeight.
                if (table2.Rows[row].Height < 1f)
                    table2.Rows[row].Height = 1f;

                table2.GetCell(1, row).outerBorderWidth = 0.01f;
                table2.GetCell(2, row).outerBorderWidth = 0.01f;
                table2.GetCell(0, row).outerBorderWidth = 0.01f;

                // Same page-break rule as the two-column layout: the row is removed and its record
                // is retried on the next page.
                if (row > 1 && pageBottom - table2.Rows[row].Height <= 0.1f)
                {
                    table2.RemoveRow(row);
                    e.HasMorePages = true;
                    break;
                }
            }

            table1.Print(g, ref bounds);

            // Records left after the loop mean another page follows.
            if (currentClient < rlist_.Count)
            {
                e.HasMorePages = true;
            }

        }

    }
}
