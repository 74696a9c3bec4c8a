/*
 * Prints a claims report for a set of visit invoices: an optional detail list of visits and their
 * claims, followed by summary statistics grouped by the selected options. The constructor flattens
 * the nested invoice dictionary into one list. On page 1, PrintPage rebuilds the detail rows with
 * GenerateLines and the statistic rows with CreateStatistic, which tallies Stat counters and turns
 * them into rows through PrintStat and PrintStatTitle. Later pages carry on from the curLine and
 * curStat cursors, printing details first and then statistics, with StatPrint marking the switch.
 * A non-null payment date filter limits claim lines and claim counts to claims with that RADate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using SYRETIA.CALSAVIA;

namespace SYRETIA.Reports
{
    public class ClaimsReport : PrintReport
    {
        /// <summary>
        /// GenerateLines and CreateStatistic read these flags only when page 1 is printed, so they
        /// must be set before printing starts.
        /// </summary>
        public bool PerMonth = false;
        public bool PerProvider = false;
        public bool PerBillDate = false;
        public bool ShowVisits = false;
        public bool ShowClaims = false;
        public bool PerSpecialMark = false;

        DateTime from_, to_;
        List<SELRABEXInvoice> records_ = new List<SELRABEXInvoice>();

        string title_ = "";
        /// <summary>
        /// When set, only claims whose RADate falls on the same day are listed and counted, and
        /// claims with no RADate are dropped.
        /// </summary>
        DTime pd_ = null; //payment date
        /// <summary>
        /// Flattens records, keyed first by string and then by visit date, into one list in
        /// dictionary enumeration order.
        /// </summary>
        public ClaimsReport(SELRABEXInvoice.ClientDict_t records, DateTime dateFrom, DateTime dateTo, string title, DTime pdFilter)
        {
            foreach (string key in records.Keys)
            {
                foreach (DateTime vdate in records[key].Keys)
                {
                    records_.Add(records[key][vdate]);
                }
            }
            pd_ = pdFilter;
            from_ = dateFrom;
            to_ = dateTo;
            title_ = title;
        }

        #region Printing & Stat
        string styleTitle = "fontSize:12;fontStyle:bold;align:center";
        string style = "fontSize:7";
        string styleBold = "fontSize:8;fontStyle:bold";
        string styleData = "fontSize:9;fontStyle:bold";
        string styleCheck = "fontSize:8;fontStyle:bold;align:right";
        Pen pen = new Pen(Brushes.Black, 0.01f);

        /// <summary>
        /// Rebuilds lines_ from scratch. When ShowVisits is false it stays empty, and PrintPage
        /// then goes straight to the statistics.
        /// </summary>
        void GenerateLines()
        {
            lines_.Clear();
            if (ShowVisits)
            {
                foreach (SELRABEXInvoice s in records_)
                {

                    List<string> line = new List<string>();
                    line.Add(s.Name);
                    line.Add(s.Medicaid);
                    line.Add(s.ServiceProviderId);
                    line.Add(DTime.ToMMddyyyy(s.Date,"/"));
                    line.Add("");
                    line.Add(s.PlannedBillingAmount.ToString());
                    line.Add(s.Paid.ToString());
                    // A visit counts as paid when Paid plus Void equals PlannedBillingAmount to
                    // the cent and that amount is nonzero. For example, 100 planned, 80 paid and
                    // 20 void rounds to 0 and shows PAID, while a zero planned amount always shows
                    // ???.
                    bool paid = (Math.Round(s.Paid + s.Void - s.PlannedBillingAmount, 2) == 0 && s.PlannedBillingAmount != 0);
                    line.Add(paid ? "PAID" : "???");
                    // The TCN is shown only when the visit has exactly one claim. With several
                    // claims, each one shows its own TCN on its claim line when claim lines are
                    // printed.
                    line.Add(s.Claims.Count == 1 ? s.Claims[0].TCN.ToString() : "");
                    line.Add(s.BillDatesString);
                    lines_.Add(line);
                    if (ShowClaims)
                    {
                        // Claim lines are added only for visits that have a void or are not fully
                        // paid, so fully paid visits without voids show no claims.
                        if (s.HaveVoid || (!paid))
                        {
                            foreach (SYRETIAClaim c in s.Claims)
                            {
                                // A paid visit reaches this point only through HaveVoid, and its
                                // zero-amount claims are left out.
                                if (c.Amount == 0 && paid) { continue; }
                                DTime raDate = c.RADate;
                                // With pd_ set, claims without an RADate or with an RADate on a
                                // different day are skipped.
                                if (pd_ != null && raDate == null) { continue; } else if (pd_ != null && pd_.Date.Date != raDate.Date) { continue; }
                                line = new List<string>();
                                // Six empty cells, with the provider in cell 2, followed by four
                                // more values place the claim's amount, status, TCN and RADate
                                // under the Paid, Status, TCN and Payment Date headers of the
                                // 10-column detail table.
                                for (int i = 0; i <= 5; i++) line.Add("");
                                line[2] = c.ProviderId;
                                line.Add(c.Amount.ToString());
                                string status = "";
                                // A claim that is not paid, void or denied gets an empty status.
                                if (c.IsPaid) { status = "PAID"; } else if (c.IsVoid) { status = "VOID"; } else if (c.IsDenied) status = "DENIED";
                                line.Add(status);
                                line.Add(c.TCN.ToString());
                                line.Add(DTime.ToMMddyyyy(c.RADate,"/"));
                                lines_.Add(line);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Detail and statistic rows are stored as lists of cells. curLine and curStat index the
        /// first row still to print and persist across PrintPage calls.
        /// </summary>
        List<List<string>> lines_ = new List<List<string>>();
        int curLine = 0;
        List<List<string>> statLines = new List<List<string>>();
        int curStat = 0;
        /// <summary>
        /// Per-group counters. Visit fields sum BillingAmount. Only paid and void claims enter
        /// claimsCount and claimsSum, with void amounts added as negatives, while denied claims are
        /// only counted in claimsDenied.
        /// </summary>
        class Stat
        {
            public int visitsCount = 0;
            public int visitsFinished = 0;
            public int visitsUnfinished = 0;
            public double visitsSum = 0;
            public double visitsFinishedSum = 0;
            public double visitsUnfinishedPaid = 0;
            public double visitsUnfinishedLost = 0;

            public int claimsCount = 0;
            public int claimsPaid = 0;
            public int claimsVoid = 0;
            public int claimsDenied = 0;
            public double claimsSum = 0;
            public double claimsPaidSum = 0;
            public double claimsVoidSum = 0;
        }
        /// <summary>
        /// Group tables keyed by month start, provider, special mark and composite strings. Dates
        /// inside the string keys are zero-padded, so sorting the keys as strings orders the dates
        /// correctly within each provider.
        /// </summary>
        Dictionary<DateTime, Stat> statMonthly = new Dictionary<DateTime, Stat>();
        Dictionary<string, Stat> statProvider = new Dictionary<string, Stat>();
        Dictionary<uint, Stat> statSM = new Dictionary<uint, Stat>();
        Dictionary<string, Stat> statMonthProvider = new Dictionary<string, Stat>();
        Stat statTotal = new Stat();
        Dictionary<DateTime, Stat> statBillDate = new Dictionary<DateTime, Stat>();
        Stat statUnknownBillDate = new Stat();
        Dictionary<string, Stat> statMPB = new Dictionary<string, Stat>();
        Dictionary<string, Stat> statBillDateProvider = new Dictionary<string, Stat>();
        Dictionary<string, Stat> statMonthBillDateProvider = new Dictionary<string, Stat>();

        /// <summary>
        /// Resets every group table first so a reprint does not add to old totals. It then tallies
        /// each invoice into its groups and writes the statistic rows.
        /// </summary>
        void CreateStatistic()
        {
            statMonthly = new Dictionary<DateTime, Stat>();
            statProvider = new Dictionary<string, Stat>();
            statSM = new Dictionary<uint, Stat>();
            statMonthProvider = new Dictionary<string, Stat>();
            statTotal = new Stat();
            statBillDate = new Dictionary<DateTime, Stat>();
            statUnknownBillDate = new Stat();
            statMPB = new Dictionary<string, Stat>();
            statBillDateProvider = new Dictionary<string, Stat>();
            statMonthBillDateProvider = new Dictionary<string, Stat>();

            foreach (SELRABEXInvoice s in records_)
            {
                // Moves the visit date back to day 1 of its month: a date with Day 17 is moved
                // back 16 days.
                DateTime monthDate = s.Date.AddDays(1 - s.Date.Day);
                if (!statMonthly.ContainsKey(monthDate)) statMonthly[monthDate] = new Stat();
                if (!statProvider.ContainsKey(s.ServiceProviderId)) statProvider[s.ServiceProviderId] = new Stat();

                uint sm = Client.Get(s.ClientId).SpecialMark;
                if (!statSM.ContainsKey(sm)) statSM[sm] = new Stat();

                // The key is the provider, a space, the year, a slash and a two-digit month, so
                // month 9 becomes "09" and sorts before "10".
                string smp = string.Format("{0} {1}/{2}", s.ServiceProviderId, s.Date.Year, CommonUtils.NumberZeroLeft(s.Date.Month, 2));
                if (!statMonthProvider.ContainsKey(smp)) statMonthProvider[smp] = new Stat();

                // Slots 0 to 4 hold the visit's fixed groups. Slots 5 to 8 start as throwaway Stat
                // objects that absorb the visit tallies. For each claim they are replaced with
                // payment-date groups: 5 is provider by payment date, 6 is statMPB, 7 is payment
                // date, and 8 is provider by payment date and service month. Visit tallies
                // therefore never reach the payment-date groups.
                Stat[] stats = new Stat[] { 
                    statTotal, 
                    statMonthly[monthDate], 
                    statProvider[s.ServiceProviderId], 
                    statSM[sm], 
                    statMonthProvider[smp], 
                    new Stat(), 
                    new Stat(),
                    new Stat(),
                    new Stat(),
                };


                foreach (Stat stat in stats)
                {
                    // A visit with zero BillingAmount is skipped in every group.
                    if (s.BillingAmount == 0) continue;
                    stat.visitsCount++;
                    stat.visitsSum += s.BillingAmount;
                    // A visit is finished when Paid plus Void matches BillingAmount to the cent.
                    // Otherwise, with billing 100, paid 60 and void 0, it is unfinished with 60
                    // paid and 40 lost.
                    double diff = Math.Round(s.Paid + s.Void - s.BillingAmount, 2); //rounded to cent
                    if (diff == 0)
                    {
                        stat.visitsFinished++;
                        stat.visitsFinishedSum += s.BillingAmount;
                    }
                    else
                    {
                        stat.visitsUnfinished++;
                        stat.visitsUnfinishedPaid += s.Paid + s.Void;
                        stat.visitsUnfinishedLost += s.BillingAmount - (s.Paid + s.Void);
                    }
                }

                // The visit tallies above ignore pd_; only claims are filtered by payment date.
                foreach (SYRETIAClaim c in s.Claims)
                {
                    DTime bd = null;
                    Stat billDate = null, billDateProvider = null, statmpbd = null;
                    string spmp = smp; //ServiceProvider(provider), service month, payment date
                    bd = c.RADate;
                    if (pd_ != null && bd == null) { continue; } else if (pd_ != null && pd_.Date.Date != bd.Date) { continue; }

                    // A claim with an RADate joins the payment-date group, the
                    // provider-by-payment-date group, and a group keyed by provider, payment
                    // yyyy/MM/dd, a dash, and the claim's own year and month. A claim without one
                    // goes to statUnknownBillDate, and slots 5 and 8 become null.
                    if (bd != null)
                    {
                        if (!statBillDate.ContainsKey(bd.Date)) statBillDate[bd.Date] = new Stat();
                        string bd_pr = string.Format("{0} {1}/{2}/{3}", s.ServiceProviderId, bd.Date.Year, CommonUtils.NumberZeroLeft(bd.Date.Month, 2), CommonUtils.NumberZeroLeft(bd.Date.Day, 2));
                        if (!statBillDateProvider.ContainsKey(bd_pr)) statBillDateProvider[bd_pr] = new Stat();
                        string mpbd = string.Format("{0} {1}/{2}/{3} - {4}, {5}", s.ServiceProviderId, bd.Date.Year, CommonUtils.NumberZeroLeft(bd.Date.Month, 2), CommonUtils.NumberZeroLeft(bd.Date.Day, 2), c.Date.Date.Year, CommonUtils.NumberZeroLeft(c.Date.Date.Month,2));
                        if (!statMonthBillDateProvider.ContainsKey(mpbd)) statMonthBillDateProvider[mpbd] = new Stat();
                        statmpbd = statMonthBillDateProvider[mpbd];

                        billDate = statBillDate[bd.Date];
                        billDateProvider = statBillDateProvider[bd_pr];
                        // Puts the payment day in front of the provider-and-month key, so statMPB
                        // splits the same provider and month by payment date. Claims without a
                        // date use the "Unknown" prefix instead.
                        spmp = string.Format("{0}/{1}/{2} {3}",bd.Date.Year, CommonUtils.NumberZeroLeft(bd.Date.Month, 2), CommonUtils.NumberZeroLeft(bd.Date.Day, 2), spmp);
                    }
                    else
                    {
                        billDate = statUnknownBillDate;
                        spmp = "Unknown " + spmp;
                    }
                    if (!statMPB.ContainsKey(spmp)) statMPB[spmp] = new Stat();
                    stats[stats.Length - 3] = statMPB[spmp];
                    stats[stats.Length - 2] = billDate;
                    stats[stats.Length - 4] = billDateProvider;
                    stats[stats.Length - 1] = statmpbd;

                    foreach (Stat stat in stats)
                    {
                        // Null slots come from claims without an RADate.
                        if (stat == null) { continue; }
                        // The checks run in the order denied, paid, void, and only the first match
                        // is counted. A claim matching none of them is not counted at all.
                        if (c.IsDenied)
                        {
                            stat.claimsDenied++;
                        }
                        else if (c.IsPaid)
                        {
                            stat.claimsCount++;
                            stat.claimsSum += c.Amount;
                            stat.claimsPaid++;
                            stat.claimsPaidSum += c.Amount;
                        }
                        else if (c.IsVoid)
                        {
                            stat.claimsCount++;
                            // Void claims subtract Billed rather than Amount, so claimsSum is paid
                            // amounts minus voided billed amounts.
                            stat.claimsSum -= c.Billed;
                            stat.claimsVoid++;
                            stat.claimsVoidSum -= c.Billed;
                        }
                    }
                }
            }

            // Total always comes first. The grouped sections follow in a fixed order, each only
            // when its flags are set, each with a title row and its keys sorted ascending.
            statLines.Clear();
            PrintStat("Total", statTotal);
            List<string> sort = null;
            List<DateTime> sortDate = null;
            if (PerBillDate && PerProvider)
            {
                PrintStatTitle("By Payment Date, Provider");
                sort = statBillDateProvider.Keys.ToList();
                sort.Sort();
                foreach (string key in sort)
                {
                    PrintStat(key, statBillDateProvider[key]);
                }
            }
            if (PerMonth && PerBillDate && PerProvider)
            {
                PrintStatTitle("By Service Month, Payment Date and Provider");
                sort = statMonthBillDateProvider.Keys.ToList();
                sort.Sort();
                foreach (string key in sort)
                {
                    PrintStat(key, statMonthBillDateProvider[key]);
                }
            }
            
            if (PerMonth)
            {
                PrintStatTitle("By Service Month");
                sortDate = statMonthly.Keys.ToList();
                sortDate.Sort();
                foreach (DateTime key in sortDate)
                {
                    // Rows are sorted by the DateTime key but labelled as month/year without
                    // padding, for example 9/ followed by the year.
                    PrintStat(string.Format("{0}/{1}", key.Month, key.Year), statMonthly[key]);
                }

            }
            if (PerProvider)
            {
                PrintStatTitle("By Provider");
                sort = statProvider.Keys.ToList();
                sort.Sort();
                foreach (string key in sort)
                {
                    PrintStat(key, statProvider[key]);
                }
            }
            
            if (PerMonth && PerProvider)
            {
                PrintStatTitle("By Service Month & Provider");
                sort = statMonthProvider.Keys.ToList();
                sort.Sort();
                foreach (string key in sort)
                {
                    PrintStat(key, statMonthProvider[key]);
                }
            }
            if (PerSpecialMark)
            {
                PrintStatTitle("By Special Mark");
                List<uint> sortSM = statSM.Keys.ToList();
                sortSM.Sort();
                foreach (uint key in sortSM)
                {
                    // Sorted by numeric mark and labelled through SpecMark.FindName.
                    PrintStat(SpecMark.FindName(key), statSM[key]);
                }
            }
        }
        List<RepTable.Table> detailTables = new List<RepTable.Table>();
        List<RepTable.Table> statTables = new List<RepTable.Table>();
        /// <summary>
        /// Reuses the last table until it holds maxrows rows. Then it adds a new table placed 0.1
        /// below y and spanning the page width.
        /// </summary>
        RepTable.Table PageDetailsTable(float y, int maxrows)
        {
            if (detailTables.Count == 0 || detailTables[detailTables.Count - 1].Rows.Count == maxrows)
            {
                RepTable.Table tb = new RepTable.Table();
                tb.Location = new PointF(page.Left, y + 0.1f);
                tb.Width = page.Width;
                tb.margin = 0;
                tb.outerBorderWidth = 0.01f;
                detailTables.Add(tb);
                return tb;
            }
            else
                return detailTables[detailTables.Count - 1];
        }
        /// <summary>
        /// Follows the same scheme as PageDetailsTable, but for the statistic tables.
        /// </summary>
        RepTable.Table PageStatTable(float y, int maxrows)
        {
            if (statTables.Count == 0 || statTables[statTables.Count - 1].Rows.Count == maxrows)
            {
                RepTable.Table tb = new RepTable.Table();
                tb.Location = new PointF(page.Left, y + 0.1f);
                tb.Width = page.Width;
                tb.margin = 0;
                tb.outerBorderWidth = 0.01f;
                statTables.Add(tb);
                return tb;
            }
            else
                return statTables[statTables.Count - 1];
        }
        bool StatPrint = false;
        /// <summary>
        /// Adds one 9-cell row matching the statistic headers: the title; visits as count\$sum;
        /// finished visits; unfinished visits as count\$paid\$lost; a blank spacer; claims; paid
        /// claims; voids as count\-$amount; and the denied count. A group whose count is zero and
        /// whose sums round to zero shows blank, and the whole row is dropped when every group is
        /// blank. For example, 3 visits summing 250.456 read 3\$250.46, and two voids summed as -40
        /// read 2\-$40.
        /// </summary>
        private void PrintStat(string title, Stat stat)
        {
            List<string> line = new List<string>();
            line.Add(title);
            bool vcz = stat.visitsCount == 0 && Math.Round(stat.visitsSum, 2) == 0;
            bool vfz = stat.visitsFinished == 0 && Math.Round(stat.visitsFinishedSum, 2) == 0;
            bool vuz = stat.visitsUnfinished == 0 && Math.Round(stat.visitsUnfinishedPaid, 2) == 0 && Math.Round(stat.visitsUnfinishedLost, 2) == 0;

            bool ccz = stat.claimsCount == 0 && Math.Round(stat.claimsSum, 2) == 0;
            bool cpz = stat.claimsPaid == 0 && Math.Round(stat.claimsPaidSum, 2) == 0;
            bool cvz = stat.claimsVoid == 0 && Math.Round(stat.claimsVoidSum, 2) == 0;
            bool cdz = stat.claimsDenied == 0;

            line.Add(vcz ? "" : string.Format("{0}\\${1}", stat.visitsCount, Math.Round(stat.visitsSum, 2)));
            line.Add(vfz ? "" : string.Format("{0}\\${1}", stat.visitsFinished, Math.Round(stat.visitsFinishedSum, 2)));
            line.Add(vuz ? "" : string.Format("{0}\\${1}\\${2}", stat.visitsUnfinished, Math.Round(stat.visitsUnfinishedPaid, 2), Math.Round(stat.visitsUnfinishedLost, 2)));
            line.Add("          ");
            line.Add(ccz ? "" : string.Format("{0}\\${1}", stat.claimsCount, Math.Round(stat.claimsSum, 2)));
            line.Add(cpz ? "" : string.Format("{0}\\${1}", stat.claimsPaid, Math.Round(stat.claimsPaidSum, 2)));
            line.Add(cvz ? "" : string.Format("{0}\\-${1}", stat.claimsVoid, -Math.Round(stat.claimsVoidSum, 2)));
            line.Add(cdz ? "" : string.Format("{0}", stat.claimsDenied));
            if (vcz && vfz && vuz && ccz && cpz && cvz && cdz) return;
            statLines.Add(line);
        }

        /// <summary>
        /// Adds a one-cell title row, which PrintPage spans across every column.
        /// </summary>
        private void PrintStatTitle(string title)
        {
            List<string> line = new List<string>();
            line.Add(title);
            statLines.Add(line);
        }
        #endregion
        #region Printing
        /// <summary>
        /// Prints one page: the title header, then the next slice of either the detail lines or the
        /// statistic lines. Page 1 rebuilds all rows and resets the cursors and the phase, so
        /// printing again starts from scratch.
        /// </summary>
        public override void PrintPage(PrintPageEventArgs e)
        {
            float ypos = page.Top;
            RepTable.Table header = new RepTable.Table();
            header.Location = new PointF(page.Left, ypos + 0.1f);
            header.Width = page.Width;
            header.margin = 0f;
            header.outerBorderWidth = 0.01f;
            header.Add(0, title_, styleTitle);
            RectangleF rf = new RectangleF();
            // Printing the header first puts its bottom edge in rf, and the space left for rows is
            // measured from there.
            header.Print(e.Graphics, ref rf);
            ypos = rf.Bottom;
            float rowh = 0.15f;
            if (currentPage_ == 1)
            {
                GenerateLines();
                curLine = 0;
                CreateStatistic();
                curStat = 0;
                StatPrint = false;
            }
            float height = page.Height - ypos;
            // One row height is kept for the column header. With 9.5 units of height left and rowh
            // 0.15, (9.5 - 0.15) / 0.15 = 62.3, which gives 62 data rows.
            int rc = (int)((height - rowh) / rowh);
            // With no detail lines, the statistics start on page 1.
            if (lines_.Count == 0) StatPrint = true;
            if (!StatPrint)
            {
                // On the last detail page, rc shrinks to the number of lines left.
                if (rc > lines_.Count - curLine) rc = lines_.Count - curLine;
                if (curLine < lines_.Count)
                {
                    RepTable.Table reportspage = header.AddTable(0, 10, rc);
                    reportspage.Width = header.Width;
                    reportspage.Add(0, 0, "Name", styleBold);
                    reportspage.Add(1, 0, "Medicade #", styleBold);
                    reportspage.Add(2, 0, "Provider", styleBold);
                    reportspage.Add(3, 0, "Service Date", styleBold);
                    reportspage.Add(4, 0, "Level", styleBold);
                    reportspage.Add(5, 0, "Amount", styleBold);
                    reportspage.Add(6, 0, "Paid", styleBold);
                    reportspage.Add(7, 0, "Status", styleBold);
                    reportspage.Add(8, 0, "TCN", styleBold);
                    reportspage.Add(9, 0, "Payment Date", styleBold);

                    reportspage.Rows[0].Height = rowh;
                    for (int c = 0; c < reportspage.Columns.Count; c++)
                    {
                        reportspage.GetCell(c, 0).outerBorderWidth = 0.01f;
                        reportspage.Columns[c].AdjustWidthByCell(0, e.Graphics);
                    }
                    //********************************************** SERVICES

                    for (int li = 0; li < rc; li++)
                    {
                        List<string> line = lines_[curLine + li];
                        for (int l = 0; l < line.Count; l++)
                        {
                            string st = l == 0 ? styleBold : style;
                            // The first cell of a row is bold. The other cells, and a row's only
                            // cell, are centered.
                            if (line.Count == 1 || l > 0) st += ";align:center";
                            reportspage.Add(l, li + 1, line[l], st);
                        }
                        // Single-cell rows, which are section titles, span the whole row.
                        if (line.Count == 1) reportspage.GetCell(0, li + 1).ColSpan = reportspage.Columns.Count;
                        reportspage.Rows[li + 1].Height = rowh;
                        for (int c = 0; c < reportspage.Columns.Count; c++)
                        {
                            RepTable.Table.Cell cell = reportspage.GetCell(c, li + 1);
                            if (cell == null) continue;
                            cell.outerBorderWidth = 0.01f;
                            reportspage.Columns[c].AdjustWidthByCell(li + 1, e.Graphics);
                        }
                    }
                }
                header.Print(e.Graphics, ref rf);
                // When the details run out, the phase switches to statistics but another page is
                // still requested, so the statistics start on a new page.
                if (lines_.Count - curLine > rc)
                {
                    curLine += rc;
                    e.HasMorePages = true;
                }
                else
                {
                    e.HasMorePages = true;
                    StatPrint = true;
                }
            }
            else
            {
                // Uses the same layout as the details, but with nine columns matching the rows
                // built by PrintStat.
                if (rc > statLines.Count - curStat) rc = statLines.Count - curStat;
                if (curStat < statLines.Count)
                {
                    RepTable.Table reportspage = header.AddTable(0, 9, rc);
                    reportspage.Width = header.Width;
                    reportspage.Add(0, 0, "", styleBold);
                    reportspage.Add(1, 0, "Visits", styleBold);
                    reportspage.Add(2, 0, "Visits Finished", styleBold);
                    reportspage.Add(3, 0, "Visits Unfinished", styleBold);
                    reportspage.Add(4, 0, "          ", styleBold);
                    reportspage.Add(5, 0, "Claims", styleBold);
                    reportspage.Add(6, 0, "Claims Paid", styleBold);
                    reportspage.Add(7, 0, "Claims Void", styleBold);
                    reportspage.Add(8, 0, "Claims Denied", styleBold);

                    reportspage.Rows[0].Height = rowh;
                    for (int c = 0; c < reportspage.Columns.Count; c++)
                    {
                        RepTable.Table.Cell cell  = reportspage.GetCell(c, 0);
                        if (cell != null)
                        {
                            cell.outerBorderWidth = 0.01f;
                            reportspage.Columns[c].AdjustWidthByCell(0, e.Graphics);
                        }
                    }

                    for (int li = 0; li < rc; li++)
                    {
                        List<string> line = statLines[li + curStat];
                        for (int l = 0; l < line.Count; l++)
                        {
                            string st = l == 0 ? styleBold : style;
                            if (line.Count == 1 || l > 0) st += ";align:center";
                            reportspage.Add(l, li + 1, line[l], st);
                        }
                        if (line.Count == 1) reportspage.GetCell(0, li + 1).ColSpan = reportspage.Columns.Count;
                        reportspage.Rows[li + 1].Height = rowh;
                        for (int c = 0; c < reportspage.Columns.Count; c++)
                        {
                            RepTable.Table.Cell cell = reportspage.GetCell(c, li + 1);
                            if (cell == null) continue;
                            cell.outerBorderWidth = 0.01f;
                            reportspage.Columns[c].AdjustWidthByCell(li + 1, e.Graphics);
                        }
                    }
                    header.Print(e.Graphics, ref rf);
                    // If rows remain, curStat moves forward and another page is requested.
                    // Otherwise HasMorePages keeps its false default and the job ends on this
                    // page.
                    if (statLines.Count - curStat > rc)
                    {
                        curStat += rc;
                        e.HasMorePages = true;
                    }
                }
            }
        }
        #endregion
    }    
}
