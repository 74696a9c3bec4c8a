/*
 * The billing window: the PCS visits of a period (and optional providers) with their invoices
 * and matched claims (SELRABEXClaim.Load). A double-click opens the invoice editor; OK saves the
 * invoice and Delete removes it, each in one transaction. Claims Report previews ClaimsReport over
 * what is listed; the other buttons queue the web robot's requests for the chosen row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SYRETIA.CALSAVIA;

namespace SYRETIA
{
    /// <summary>
    /// Reload fills rows_ and the list from SELRABEXClaim's static results. ReportRecords also
    /// reads those results, so the report follows the last Load.
    /// </summary>
    public class BillingForm : Form
    {
        private DateTimePicker dtFrom = new DateTimePicker();
        private DateTimePicker dtTo = new DateTimePicker();
        private TextBox teProviders = new TextBox();
        private ListView lvVisits = new ListView();
        /// <summary>
        /// Holds the rows in the same order as the list items. Chosen finds a row by its list
        /// index, so both are rebuilt together in Reload.
        /// </summary>
        private List<SELRABEXClaim.VisitInfo> rows_ = new List<SELRABEXClaim.VisitInfo>();

        public BillingForm()
        {
            Text = "Billing";
            ClientSize = new Size(1000, 600);
            // The default period is the current month, from its first day to the day before the
            // first of the next month.
            DateTime month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            dtFrom.Value = month;
            dtTo.Value = month.AddMonths(1).AddDays(-1);
            foreach (DateTimePicker dt in new[] { dtFrom, dtTo })
            {
                dt.Format = DateTimePickerFormat.Custom;
                dt.CustomFormat = "MM/dd/yyyy";
                dt.Width = 100;
            }
            teProviders.Width = 160;

            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            top.Controls.Add(new Label { Text = "From", AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            top.Controls.Add(dtFrom);
            top.Controls.Add(new Label { Text = "To", AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            top.Controls.Add(dtTo);
            top.Controls.Add(new Label { Text = "Providers", AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            top.Controls.Add(teProviders);
            addButton(top, "Load", (s, e) => Reload());
            addButton(top, "Claims Report", (s, e) => ClaimsReport());

            FlowLayoutPanel robot = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            addButton(robot, "Create Claim", (s, e) => QueueCreateClaim());
            addButton(robot, "View Claims", (s, e) => QueueViewClaims());
            addButton(robot, "Void Claim", (s, e) => QueueVoidClaim());
            addButton(robot, "View Eligibility", (s, e) => QueueViewEligibility());
            addButton(robot, "GHP Reports", (s, e) => QueueGHPReports());
            addButton(robot, "Distance", (s, e) => QueueDistance());

            lvVisits.Dock = DockStyle.Fill;
            lvVisits.View = View.Details;
            lvVisits.FullRowSelect = true;
            lvVisits.MultiSelect = false;
            lvVisits.HideSelection = false;
            // The Claims and Visit columns are 200 wide; the others are 80.
            foreach (string c in new[] { "Date", "Client", "Medicaid", "Visit", "Provider\\Program\\Units\\Rate", "Units", "Rate", "Amount", "Invoice", "Claims" })
                lvVisits.Columns.Add(c, c == "Claims" || c == "Visit" ? 200 : 80);
            lvVisits.DoubleClick += (s, e) => EditInvoice();

            // Docked controls are laid out in reverse order of the collection. Adding the Fill
            // list first makes it take the space left by the top and bottom panels.
            Controls.Add(lvVisits);
            Controls.Add(top);
            Controls.Add(robot);
        }

        private static void addButton(Control parent, string text, EventHandler click)
        {
            Button b = new Button { Text = text, AutoSize = true };
            b.Click += click;
            parent.Controls.Add(b);
        }

        private string[] Providers
        {
            get
            {
                // Splits on commas, spaces and semicolons, dropping empty pieces, so "A, B;C"
                // gives A, B and C. Blank text gives null, which is what Load receives.
                string[] p = teProviders.Text.Split(new char[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
                return p.Length == 0 ? null : p;
            }
        }

        public void Reload()
        {
            // When loading fails, the error is shown, but the list is still rebuilt from what
            // SELRABEXClaim then holds.
            if (!SELRABEXClaim.Load(DBUtils.OpenConnection, dtFrom.Value.Date, dtTo.Value.Date, Providers))
                MessageBox.Show("Loading failed:\n" + Sql.Record.LastError);
            // Visits are sorted by date, then client name, with no client sorting as "". Invoices
            // without a visit are appended after them in their own order.
            rows_ = SELRABEXClaim.AllVisitsInfo.Values.OrderBy(v => v.Visit.Date).ThenBy(v => v.Customer == null ? "" : v.Customer.FullName).ToList();
            rows_.AddRange(SELRABEXClaim.UnvisitedInvoices);
            lvVisits.BeginUpdate();
            lvVisits.Items.Clear();
            foreach (SELRABEXClaim.VisitInfo vi in rows_)
            {
                SELRABEXClaim inv = vi.Invoice;
                // A row without a visit uses its invoice's date.
                DateTime date = vi.Visit != null ? vi.Visit.Date : inv.Date;
                // Each claim shows as "TCN status amount", with VOID in place of the status for
                // voided claims, joined by "; ".
                string claims = inv == null ? "" : string.Join("; ", inv.SELRABEXClaims.Select(c => string.Format("{0} {1} {2}", c.TCN, c.IsVoid ? "VOID" : c.Status, c.Amount)).ToArray());
                // Medicaid comes from the client, or from the invoice when the row has no client.
                // Invoice Id 0 is shown as "new".
                lvVisits.Items.Add(new ListViewItem(new[] {
                    DTime.ToMMddyyyy(date, "/"),
                    vi.Customer == null ? "" : vi.Customer.FullName,
                    vi.Customer == null ? (inv == null ? "" : inv.Medicaid) : vi.Customer.Medicaid,
                    vi.Visit == null ? "(no visit)" : vi.Visit.Status + " " + (vi.Visit.Shift == null ? "" : vi.Visit.Shift.IntervalInfo),
                    vi.SInfo,
                    inv == null ? "" : inv.Units.ToString(),
                    inv == null ? "" : inv.Rate.ToString(),
                    inv == null ? "" : inv.getFloat("amount").ToString("0.00"),
                    inv == null ? "" : (inv.Id == 0 ? "new" : inv.Id.ToString()),
                    claims }));
            }
            lvVisits.EndUpdate();
        }

        private SELRABEXClaim.VisitInfo Chosen
        {
            // Only a single selected row counts; otherwise the result is null.
            get { return lvVisits.SelectedIndices.Count == 1 ? rows_[lvVisits.SelectedIndices[0]] : null; }
        }

        /// <summary>
        /// Saves (OK: Create or Update) or deletes (Abort) the chosen row's invoice in one transaction.
        /// </summary>
        private void EditInvoice()
        {
            SELRABEXClaim.VisitInfo vi = Chosen;
            // Rows without an invoice do nothing on double-click.
            if (vi == null || vi.Invoice == null) return;
            SELRABEXClaim inv = vi.Invoice;
            DialogResult res;
            using (SELRABEXInvoiceForm frm = new SELRABEXInvoiceForm(inv))
                res = frm.ShowDialog(this);
            // OK always saves. Abort deletes only a stored invoice (Id not 0). Any other result,
            // including Abort on a new invoice, just reloads.
            if (res != DialogResult.OK && (res != DialogResult.Abort || inv.Id == 0))
            {
                Reload();
                return;
            }
            // The save or delete runs in one transaction that is committed or rolled back here.
            IDbConnection conn = DBUtils.OpenConnection;
            IDbTransaction tran = DBUtils.BeginTransaction(conn);
            string err = "";
            // Abort deletes the invoice. OK creates it when Id is 0 and updates it otherwise.
            bool ok = res == DialogResult.Abort ? inv.Delete(conn, tran, ref err)
                : inv.Id == 0 ? inv.Create(conn, tran, ref err) : inv.Update(conn, tran, ref err);
            if (ok) tran.Commit();
            else
            {
                tran.Rollback();
                MessageBox.Show(err, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Reload runs after a commit or a rollback, so the list shows the state read back from
            // the database.
            Reload();
        }

        /// <summary>
        /// The loaded visits and invoices by client (Medicaid) and day, with their claims and the
        /// stored invoice of the day, as ClaimsReport takes them.
        /// </summary>
        public static SELRABEXInvoice.ClientDict_t ReportRecords(IDbConnection conn, DateTime from, DateTime to)
        {
            // Groups by Medicaid, then by date, with one SELRABEXInvoice per client and day. Each
            // is created on first sight, with the stored invoice of that date and Medicaid
            // attached, and then collects that day's visits and claims.
            SELRABEXInvoice.ClientDict_t records = new SELRABEXInvoice.ClientDict_t();
            DBInvoice.KeyDict_t stored = new DBInvoice.KeyDict_t();
            // Stored invoices are read for the given dates, but the visits and invoices come from
            // the last Load, whatever dates were used for it.
            DBInvoice.Load(conn, from.Date, to.Date, stored);
            foreach (SELRABEXClaim.VisitInfo vi in SELRABEXClaim.AllVisitsInfo.Values.Concat(SELRABEXClaim.UnvisitedInvoices))
            {
                // Rows without a client are left out of the report.
                if (vi.Customer == null) continue;
                DateTime date = vi.Visit != null ? vi.Visit.Date : vi.Invoice.Date;
                string medicaid = vi.Customer.Medicaid;
                if (!records.ContainsKey(medicaid)) records[medicaid] = new SELRABEXInvoice.DateDict_t();
                if (!records[medicaid].ContainsKey(date))
                {
                    records[medicaid][date] = new SELRABEXInvoice(vi.Customer.Id, date);
                    records[medicaid][date].StoredInvoice = stored.Get(date, medicaid);
                }
                SELRABEXInvoice si = records[medicaid][date];
                if (vi.Visit != null) si.Visits.Add(vi.Visit);
                // A claim is added once, even when several rows of the same client and day carry
                // it.
                if (vi.Invoice != null)
                    foreach (SYRETIAClaim c in vi.Invoice.SELRABEXClaims)
                        if (!si.Claims.Contains(c)) si.Claims.Add(c);
            }
            return records;
        }

        private void ClaimsReport()
        {
            string[] flags = { "Per Month", "Per Provider", "Per Bill Date", "Show Visits", "Show Claims", "Per Special Mark" };
            Utils.Dialog.AskItemList ask = new Utils.Dialog.AskItemList(flags);
            // Show Visits and Show Claims are preselected.
            ask.AddValues(new object[] { "Show Visits", "Show Claims" });
            if (ask.ShowDialog(this) != DialogResult.OK) return;
            List<object> on = ask.Values.ToList();
            Reports.ClaimsReport rep = new Reports.ClaimsReport(ReportRecords(DBUtils.OpenConnection, dtFrom.Value, dtTo.Value),
                dtFrom.Value.Date, dtTo.Value.Date,
                string.Format("Claims {0} - {1}", DTime.ToMMddyyyy(dtFrom.Value, "/"), DTime.ToMMddyyyy(dtTo.Value, "/")), null);
            // Each report switch is on when its title was chosen. The indexes follow the order of
            // the flags array.
            rep.PerMonth = on.Contains(flags[0]);
            rep.PerProvider = on.Contains(flags[1]);
            rep.PerBillDate = on.Contains(flags[2]);
            rep.ShowVisits = on.Contains(flags[3]);
            rep.ShowClaims = on.Contains(flags[4]);
            rep.PerSpecialMark = on.Contains(flags[5]);
            rep.Preview();
        }

        //---------------------------------------------- web robot
        /// <summary>
        /// Queues the written request (RequestXml) in the billing database's tasks.
        /// </summary>
        private void Queue(WebRobotRequest r, string provider)
        {
            // ParseType is called before CreateTask; the type and UID appear in the confirmation
            // message.
            r.ParseType();
            if (r.CreateTask(provider, r.RequestXml, 0))
                MessageBox.Show(string.Format("Queued {0} ({1})", r.Type, r.UID));
            else
                MessageBox.Show("The request cannot be queued:\n" + Sql.Record.LastError);
        }

        private void QueueGHPReports()
        {
            // The request is saved before it is queued, and it is queued with an empty provider.
            LoadGHPReportsRequest req = new LoadGHPReportsRequest();
            req.Save();
            Queue(req.Request, "");
        }

        private SELRABEXClaim.VisitInfo ChosenInvoice()
        {
            SELRABEXClaim.VisitInfo vi = Chosen;
            // Requests about an invoice need a row with both an invoice and a client; otherwise
            // the user is told and null is returned.
            if (vi == null || vi.Invoice == null || vi.Customer == null)
            {
                MessageBox.Show("Choose a row with an invoice.");
                return null;
            }
            return vi;
        }

        private void QueueCreateClaim()
        {
            SELRABEXClaim.VisitInfo vi = ChosenInvoice();
            if (vi == null) return;
            SELRABEXClaim inv = vi.Invoice;
            Client cl = vi.Customer;
            // The diagnoses sent are the client's ICD-9 billing codes on the invoice date.
            List<string> diags = cl.ICD9BillingCodes(inv.Date, true).Select(d => d.Code).ToList();
            // The service runs from and to the invoice date. The modifier and procedure code are
            // "" when the row has no RateInfo.
            CreateClaimsRequest req = new CreateClaimsRequest(cl.Medicaid, cl.LastName, cl.FirstName, inv.getFloat("amount"), "",
                inv.Provider, "", "", cl.getDate("DBirth"), new DTime(inv.Date), new DTime(inv.Date),
                vi.RateInfo == null ? "" : vi.RateInfo.Modifier, vi.RateInfo == null ? "" : vi.RateInfo.ProcCode,
                cl.getUInt("sex"), diags, inv.Program, inv.Units);
            req.Save();
            Queue(req.Request, inv.Provider);
        }

        private void QueueViewClaims()
        {
            SELRABEXClaim.VisitInfo vi = ChosenInvoice();
            if (vi == null) return;
            SELRABEXClaim inv = vi.Invoice;
            // The first TCN of the invoice is sent, or "" when it has none.
            ViewClaimsRequest req = new ViewClaimsRequest(inv.Medicaid, inv.TCNList.Count > 0 ? inv.TCNList[0] : "",
                new DTime(inv.Date), new DTime(inv.Date), inv.Provider);
            req.Save();
            Queue(req.Request, inv.Provider);
        }

        private void QueueVoidClaim()
        {
            SELRABEXClaim.VisitInfo vi = ChosenInvoice();
            if (vi == null) return;
            // Only the first claim that is not void is voided, and the request is queued under
            // that claim's provider.
            SYRETIAClaim claim = vi.Invoice.SELRABEXClaims.FirstOrDefault(c => !c.IsVoid);
            if (claim == null)
            {
                MessageBox.Show("The invoice has no claim to void.");
                return;
            }
            VoidClaimRequest req = new VoidClaimRequest(claim.TCN, claim.ProviderId);
            req.Save();
            Queue(req.Request, claim.ProviderId);
        }

        private void QueueViewEligibility()
        {
            SELRABEXClaim.VisitInfo vi = ChosenInvoice();
            if (vi == null) return;
            ViewEligibilityRequest req = new ViewEligibilityRequest(vi.Customer.Medicaid, vi.Invoice.Provider);
            req.Save();
            Queue(req.Request, vi.Invoice.Provider);
        }

        /// <summary>
        /// The distance from the chosen visit's client to its employee.
        /// </summary>
        private void QueueDistance()
        {
            SELRABEXClaim.VisitInfo vi = Chosen;
            // Distance needs a visit whose employee is found and a client. An invoice is not
            // required.
            Employee em = vi == null || vi.Visit == null ? null : Employee.Get(vi.Visit.EmployeeId);
            if (em == null || vi.Customer == null)
            {
                MessageBox.Show("Choose a visit with a client and an employee.");
                return;
            }
            // The client's r_address and r_city are sent with the employee's address and city.
            DistanceRequest req = new DistanceRequest(vi.Customer.getString("r_address"), vi.Customer.getString("r_city"),
                em.getString("address"), em.getString("city"));
            req.Save();
            Queue(req.Request, "");
        }
    }
}
