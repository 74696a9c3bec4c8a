/*
 * Builds a landscape schedule for one RN. It covers each client the RN has an upcoming visit with
 * and shows the client's contact block, the week's visits by any worker from the given date, and
 * the RN's last and next visit dates. Load runs one query for those dates and loads seven days of
 * visits. It then builds records (four cells per client) and a parallel lines list with each
 * record's estimated line count, ordered by name or by zip. Create needs Load to have run first.
 * It lays the records out into page tables of about 40 lines and starts a new page when the next
 * record would not fit.
 */
using System;
using System.Collections.Generic;
using Sql;
using CMN;
using PrintVersion1;

namespace Reports
{
    public class RNScheduleReport : Document
    {
        /// <summary>
        /// "ZIP" orders rows by zip and street; any other value orders them by client name.
        /// </summary>
        string sort_;
        public RNScheduleReport(string sort)
        {
            sort_ =sort;
            Landscape = true;
            AskPage = true;
        }

        List<List<string>> records = new List<List<string>>();
        /// <summary>
        /// Estimated line count for the record at the same index in records.
        /// </summary>
        List<int> lines = new List<int>();
        uint rn_ = 0;
        /// <summary>
        /// Lines used so far on the current page.
        /// </summary>
        int cnt_ = 0;

        public bool Load(System.Data.IDbConnection conn, DateTime dt, uint rn)
        {
            rn_ = rn;
            records.Clear();
            lines.Clear();
            // For each client, rf gives the RN's earliest status-1 date on or after dt, and rp the
            // latest status-2 date on or before dt. The left join keeps clients with no past date;
            // clients with no future date never appear.
            string query = "select rf.rndate as futuredate,rf.client,rp.rndate as pastdate from ";
            query += "(select min(rn.date) as rndate,rn.client from rn_visits rn where rn.employee = {0} and rn.date >= {1} and rn.status=1  group by rn.client ) rf ";
            query += " left outer join ( select max(rn.date) as rndate,rn.client from rn_visits rn where rn.employee = {0} and rn.date <= {1} and rn.status=2 group by rn.client )  rp on rp.client = rf.client ";
            var weekVisits = new BaseObject<SELRABEXVisit>.List_t();
            var visits = new Dictionary<uint, BaseObject<SELRABEXVisit>.List_t>();
            query = string.Format(query, rn,SqlMacros.SqlValue(dt));
            var rnDates = new DBItem<DBRecord.Item>.List_t();
            bool success = DBItem<DBRecord.Item>.LoadList(SqlMacros.QueryCommand(query, conn, null), rnDates);
            // The week's visits load only if the query succeeded. If either load fails, the method
            // returns false with empty lists.
            success = success ? SELRABEXVisit.LoadList(conn,new Utils.DTime(dt),new Utils.DTime(dt.AddDays(7)),weekVisits) : success;
            if (success)
            {
                foreach (var visit in weekVisits)
                {
                    // Groups the week's visits by client id for the lookup below.
                    if (!visits.ContainsKey(visit.ClientId)) visits[visit.ClientId] = new BaseObject<SELRABEXVisit>.List_t();
                    visits[visit.ClientId].Add(visit);
                }

                SortedList<string, List<List<string>>> items = new SortedList<string, List<List<string>>>();
                SortedList<string, List<int>> lines = new SortedList<string, List<int>>();
                foreach (var rec in rnDates)
                {
                    // The contact cell takes four lines: name, phones, street and city line. A
                    // room adds a fifth.
                    int maxLine = 4;
                    var nextDate = rec.getDate("futuredate");
                    var prevDate = rec.getDate("pastdate");
                    var client = Client.Get(rec.getUInt("client"));
                    if (null == client) continue;
                    var cells = new List<string>(new string[] { "", "","", "" });
                    // Clients with the same key share one list and keep the order of the query
                    // rows.
                    string key = client.FullName;

                    if (null!=client)
                    {
                        var phone1 = client.getString("Phone1");
                        var phone2 = client.getString("Phone2");
                        var client_address = client.getString("r_address") + ", ";
                        if(client.getString("r_room").Length>0)
                        {
                            client_address += "\nAPT: " + client.getString("r_room");
                            maxLine++;
                        }
                        client_address += "\n" + client.getString("r_city") + " " + client.getString("r_state") + ", " + client.getString("r_zip");
                        // The phone pair is stripped of outer commas, spaces and dashes, so blank
                        // or placeholder numbers leave nothing behind.
                        cells[0] = client.FullName + "\n" + (phone1 + ", " + phone2).Trim(new char[] { ',', ' ', '-' }) + "\n" + client_address;
                        if (sort_ == "ZIP")
                        {
                            key = client.getString("r_zip") + "-" + client.getString("r_address");
                        }
                    }

                    cells[2] = Utils.DTime.ToMMddyyyy(prevDate, "/");
                    cells[3] = Utils.DTime.ToMMddyyyy(nextDate, "/");

                    var workers = new List<string>();
                    if (visits.ContainsKey(client.Id))
                    {
                        string prevName = null;
                        foreach (var v in visits[client.Id])
                        {
                            var empl = Employee.Get(v.EmployeeId);
                            if (null == empl) continue;
                            var workerPhone1 = empl.getString("phone1");
                            var workerPhone2 = empl.getString("phone2");
                            var worker = empl.FullName + ", " + (workerPhone1 + ", " + workerPhone2).Trim(new char[] { ',', ' ', '-' });
                            // A worker line is written only when it differs from the previous
                            // visit's. Two visits in a row by one worker give three lines: the
                            // worker, then both dates.
                            if (worker != prevName)
                            {
                                prevName = worker;
                                workers.Add(prevName);
                            }
                            workers.Add(Utils.DTime.ToMMddyyyy(v.Date, "/") + " " + v.Shift.IntervalInfo);
                           
                        }
                        // The record's height is the larger of the contact block and the schedule
                        // list.
                        maxLine = Math.Max(maxLine, workers.Count);
                    }
                    cells[1] = string.Join("\n",workers.ToArray());
                    if (!items.ContainsKey(key))
                    {
                        items[key] = new List<List<string>>();
                        lines[key] = new List<int>();
                    }
                    items[key].Add(cells);
                    lines[key].Add(maxLine);
                }
                // SortedList returns keys in sorted order, so records and this.lines come out
                // ordered by key and still aligned index by index.
                foreach (var key in items.Keys)
                {
                    records.AddRange(items[key]);
                    this.lines.AddRange(lines[key]);
                }
            }
            return success;
        }

        private Table AddPageTable()
        {
            Page page = AddPage();
            // A one-column table holding the RN's name heads each page.
            Table table = page.Table.AppendTable(new int[1]);
            table.Append(new object[] { Employee.Get(rn_).FullName });

            table = page.Table.AppendTable();
            table.Append(new object[] { "Client\\Address", "Week Schedule", "Prev. SV", "Next SV."});
            table.SetColumnWidth(Table.Column.SizePolicy.PercentPage);

       
            // The heading rows are not counted in cnt_; only client records are.
            cnt_ = 0;
            return table;
        }

        public override void Create()
        {
            // Page capacity in estimated lines, the same unit as lines.
            int pageSize = 40;

            Table table = AddPageTable();
            for (int i = 0; i < records.Count; i++)
            {
                int lineCnt = lines[i];
                // Breaks when the record would overflow: with cnt_ at 37, a 5-line record gives 42
                // > 40, so a new page starts and cnt_ becomes 5. A record of 40 lines or more
                // never forces a break and goes on the current page.
                if (lineCnt + cnt_ > pageSize && lineCnt < pageSize)
                {
                    // Each table gets its borders here, before the next page replaces it, since
                    // nothing comes back to earlier tables.
                    Border(table);
                    table = AddPageTable();
                }

                var row = records[i];
                int y = table.Rows.Count;
                for (int c = 0; c < row.Count;c++)
                {
                    table.Add(c,y,row[c]);
                }
                cnt_ += lineCnt;
            }
            // The last page's table is bordered after the loop.
            Border(table);
        }



        /// <summary>
        /// Gives every cell a thin outer border, then sets the column widths with the
        /// percent-of-page policy.
        /// </summary>
        private void Border(Table tbl)
        {
            for (int r = 0; r < tbl.Rows.Count; r++)
            {
                for (int c = 0; c < tbl.Columns.Count; c++)
                {
                    tbl.GetItem(c, r).CellStyle.outerBorderWidth_ = 0.01f;                       
                }
            }
            tbl.SetColumnWidth(Table.Column.SizePolicy.PercentPage, 0, 1);
        }
    }
}
