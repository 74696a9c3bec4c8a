/*
 * Keeps invoices, the visits behind them and the payer claims for a date range in static indexes,
 * and saves single invoices with their visit and TCN child rows. Load runs four steps in order:
 * read visits, read invoices with their TCN and visit links, build a VisitInfo per visit (making
 * an unsaved invoice for any visit that has none), then match claims to invoices. Claims are
 * matched by TCN through tcnInvoices_ and, failing that, by member and day through invoicesIndex_.
 * That second index also holds the unsaved invoices, so claims can attach to them too. Create,
 * Update and Delete work inside the caller's transaction and keep the parent row and child rows in
 * step.
 */
using System;
using Sql;
using CMN;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SYRETIA.CALSAVIA
{
    /// <summary>
    /// Invoice row in selrabex_invoices plus its child rows in selrabex_invoice_visits and selrabex_invoice_tcn.
    /// Static members hold the result of the last Load and are replaced on each call.
    /// </summary>
    public class SELRABEXClaim : IdObject<SELRABEXClaim>
    {
        /// <summary>
        /// Filled only by claim matching during Load; Create and Update do not write these claims
        /// anywhere.
        /// </summary>
        private BaseObject<SYRETIAClaim>.List_t selrabexClaims_ = new BaseObject<SYRETIAClaim>.List_t();
        /// <summary>
        /// TCN strings from selrabex_invoice_tcn, added during Load; CreateChildren writes them
        /// back as child rows.
        /// </summary>
        private List<string> tcnList_ = new List<string>();
        /// <summary>
        /// Visit ids from selrabex_invoice_visits, or the single visit added by Create(VisitInfo);
        /// CreateChildren writes one child row per entry.
        /// </summary>
        private List<uint> visitIds_ = new List<uint>();

        /// <summary>
        /// Needs Id to be set already, so it runs only after DBCreate or DBUpdate. Each loop stops
        /// at its first failed insert and leaves the message in err.
        /// </summary>
        private bool CreateChildren(IDbConnection conn, IDbTransaction tran, ref string err)
        {
            bool success = true;

            // Add info about all visits that were added to this invoice
            foreach (uint visitID in visitIds_)
            {
                string query = "insert into selrabex_invoice_visits(invoice,visit) values({0},{1})";
                query = string.Format(query, Id, visitID);
                success = ExecuteOnRow(SqlMacros.QueryCommand(query, conn, tran), ref err);
                if (!success)
                    break;
            }

            // Add TCN that are created for this invoice
            foreach (string tcn in tcnList_)
            {
                string query = "insert into selrabex_invoice_tcn(invoice,tcn) values({0},{1})";
                // The TCN is a string, so it goes through SqlValue; the visit ids above are
                // numbers and are inserted as they are.
                query = string.Format(query, Id, tcn.SqlValue());
                success = ExecuteOnRow(SqlMacros.QueryCommand(query, conn, tran), ref err);
                if (!success)
                    break;
            }

            return success;
        }

        /// <summary>
        /// The parent row goes first so Id exists for the child rows. Undoing a partial failure is
        /// left to the caller's transaction.
        /// </summary>
        public bool Create (IDbConnection conn, IDbTransaction tran, ref string err)
        {
            bool success = DBCreate (conn, tran, ref err);
            if (success)
            {
                success = CreateChildren (conn, tran, ref err);

            }
            return success;
        }   

        /// <summary>
        /// Deletes all stored child rows and then writes the in-memory lists again, so tcnList_ and
        /// visitIds_ fully replace what was stored. Each step runs only if the one before it
        /// succeeded.
        /// </summary>
        public bool Update (IDbConnection conn, IDbTransaction tran, ref string err)
        {
            bool success = DeleteChildren (conn, tran, ref err);
            success = success ? DBUpdate (conn, tran, ref err) : success;
            success = success ? CreateChildren (conn, tran, ref err) : success;
            return success;
        }

        /// <summary>
        /// DeleteRows giving a negative count counts as failure. Zero rows is success, as for an
        /// invoice with no children. The second delete is skipped once the first has failed.
        /// </summary>
        private bool DeleteChildren (IDbConnection conn, IDbTransaction tran, ref string err)
        {
            string query = "delete from selrabex_invoice_visits where invoice = " + Id;
            int count = DeleteRows (query.QueryCommand (conn, tran), ref err);

            query = "delete from selrabex_invoice_tcn where invoice = " + Id;
            count = count >= 0 ? DeleteRows (query.QueryCommand (conn, tran), ref err) : count;

            return count >= 0;
        }
        /// <summary>
        /// Child rows are removed before the invoice row they point to.
        /// </summary>
        public bool Delete(IDbConnection conn, IDbTransaction tran, ref string err)
        {
            bool success = DeleteChildren (conn, tran, ref err);
            success = success ? DBDelete (conn, tran, ref err) : success;
            return success;
        }

        protected override string DBTable(){
            return "selrabex_invoices";
        }

        /// <summary>
        /// Built per visit by CreateVisitsInfo. For invoices that no visit points to, only Invoice
        /// and Customer are filled and Visit stays null.
        /// </summary>
        public class VisitInfo
        {
            public Client Customer = null;
            public String SInfo = "";
            public uint Program = 0;
            public string Provider = "";
            public uint[] Units = new uint[0];
            public RateInfo RateInfo = null;
            public SELRABEXClaim Invoice = null;
            public SELRABEXVisit Visit = null;
        }

        /// <summary>
        /// Returns vi.Invoice when it is set. Otherwise it builds a new invoice, not yet saved,
        /// only when there is a visit with a nonzero Id and a customer, and returns null in every
        /// other case. With no RateInfo the rate and amount are 0.
        /// </summary>
        static public SELRABEXClaim Create (VisitInfo vi)
        {
            SELRABEXClaim selrabex = null;

            if (vi.Invoice != null)
                return vi.Invoice;
            if (vi.Visit != null && vi.Customer != null && vi.Visit.Id != 0)
            {
                float rate = vi.RateInfo != null ? vi.RateInfo.Rate : 0F;
                selrabex = new SELRABEXClaim ();
                selrabex.set ("date", new DTime (vi.Visit.Date));
                selrabex.set ("medicaid", vi.Customer.Medicaid);
                selrabex.set ("provider", vi.Provider);
                selrabex.set ("program", Client.ProgramItem.GetAlias (vi.Program));
                // Units are set only for billable visits, and the amount is rate times those units.
                // For example, a non-billable 8-unit visit at 4.21 gets units 0 and amount 0.
                uint units = vi.Visit.Status == SELRABEXVisit.Statuses.Billable ? vi.Visit.Shift.Length : 0;
                selrabex.set ("units", units);
                selrabex.set ("rate", rate);
                selrabex.set ("amount", rate * units);
                selrabex.visitIds_.Add (vi.Visit.Id);
            }

            return selrabex;
        }

        public BaseObject<SYRETIAClaim>.List_t SELRABEXClaims 
        {
            get {return selrabexClaims_;}
        }

        /// <summary>
        /// Medicaid number, then day, then the invoices for that member on that day.
        /// </summary>
        public class ClientDict_t : Dictionary<string, Dictionary<DateTime, BaseObject<SELRABEXClaim>.List_t>>
        {}

        /// <summary>
        /// Holds the loaded invoices plus those made by CreateVisitsInfo. LoadSELRABEXClaims reads
        /// it for the member-and-day fallback.
        /// </summary>
        static private  ClientDict_t invoicesIndex_ = new ClientDict_t ();

        static BaseObject<SELRABEXVisit>.Dict_t visits_ = new BaseObject<SELRABEXVisit>.Dict_t ();
        static BaseObject<SELRABEXClaim>.Dict_t invoices_ = new BaseObject<SELRABEXClaim>.Dict_t ();
        /// <summary>
        /// Maps a TCN to its invoice. It is filled by index assignment, so if one TCN is linked to
        /// two invoices, the last link read wins.
        /// </summary>
        static Dictionary<string, SELRABEXClaim> tcnInvoices_ = new Dictionary<string, SELRABEXClaim> ();
        /// <summary>
        /// Maps a visit id to the stored invoice it is linked to. CreateVisitsInfo uses it to
        /// decide whether a visit still needs a new invoice.
        /// </summary>
        static Dictionary<uint, SELRABEXClaim> visitInvoices_ = new Dictionary<uint, SELRABEXClaim> ();

        /// <summary>
        /// Keyed by visit id, with one entry for each visit in visits_.
        /// </summary>
        static Dictionary<uint, VisitInfo> visitInfo_ = new Dictionary<uint, VisitInfo> ();
        /// <summary>
        /// Loaded invoices that no loaded visit points to.
        /// </summary>
        static List<VisitInfo> unvisitedInvoices_ = new List<VisitInfo> ();

        static BaseObject<SYRETIAClaim>.List_t unusedClaims_ = new BaseObject<SYRETIAClaim>.List_t ();

        /// <summary>
        /// Must run after LoadSELRABEXInvoices and CreateVisitsInfo, because it reads tcnInvoices_ and
        /// invoicesIndex_. A claim matches by TCN first, then by a single invoice for the member
        /// and day. Anything else goes to unusedClaims_.
        /// </summary>
        static private bool LoadSELRABEXClaims(IDbConnection conn, DateTime from, DateTime to, string[] providers)
        {
            // Cleared at the start, so after a failed claim load it stays empty instead of keeping
            // the previous run's leftovers.
            unusedClaims_.Clear ();
            from = from.Date;
            to = to.Date;
            BaseObject<SYRETIAClaim>.List_t invs = new BaseObject<SYRETIAClaim>.List_t ();
            // Claims are read through a billing connection opened here and closed before any
            // matching, so the loop below does no database work.
            IDbConnection cln = BillingDBUtils.OpenBillingConnection;
            bool res = SYRETIAClaim.LoadList (cln, null, from, to, invs, null, null);
            BillingDBUtils.CloseBillingConnection (cln);
            if (res)
            {
                foreach (SYRETIAClaim claim in invs)
                {
                    // A null providers array means no provider filter.
                    if (providers != null && !providers.Contains (claim.ProviderId))
                        continue;

                    bool found = false;
                    if (tcnInvoices_.ContainsKey (claim.TCN.ToString ()))
                    {
                        tcnInvoices_ [claim.TCN.ToString ()].SELRABEXClaims.Add (claim);
                        found = true;
                    }
                    if (!found)
                    {
                        // The fallback needs exactly one invoice for the member on the claim's
                        // day. With two invoices that day the claim goes to unusedClaims_, because
                        // it cannot tell which one is meant. Both sides are compared as day-only
                        // dates.
                        if (invoicesIndex_.ContainsKey (claim.MemberID) && invoicesIndex_ [claim.MemberID].ContainsKey (claim.Date.Date))
                        {
                            if (invoicesIndex_ [claim.MemberID] [claim.Date.Date].Count == 1)
                            {
                                invoicesIndex_ [claim.MemberID] [claim.Date.Date] [0].SELRABEXClaims.Add (claim);
                                found = true;
                            }
                        }
                    }
                    if (!found)
                        unusedClaims_.Add (claim);
                }
            }
            return res;
        }

        /// <summary>
        /// Fills visits_ keyed by visit id from the visits in the day range, and returns what
        /// SELRABEXVisit.LoadList returned.
        /// </summary>
        static private bool LoadPSSvisits (IDbConnection conn, DateTime from, DateTime to)
        {
            from = from.Date;
            to = to.Date;
            visits_.Clear ();
            BaseObject<SELRABEXVisit>.List_t l = new BaseObject<SELRABEXVisit>.List_t ();
            bool b = SELRABEXVisit.LoadList (conn, new DTime (from), new DTime (to), l);
            foreach (SELRABEXVisit visit in l)
            {
                visits_.Add (visit.Id, visit);
            }
            return b;
        }

        /// <summary>
        /// Clears all four invoice indexes, then reads invoices, TCN links and visit links for the
        /// same inclusive day range. Each query runs only if the one before it succeeded, and the
        /// indexes are filled only when all three did.
        /// </summary>
        static private bool LoadSELRABEXInvoices (IDbConnection conn, DateTime from, DateTime to, string[] providers)
        {
            from = from.Date;
            to = to.Date;
            invoices_.Clear ();
            visitInvoices_.Clear ();
            tcnInvoices_.Clear ();
            invoicesIndex_.Clear ();
            BaseObject<SELRABEXClaim>.List_t res = new BaseObject<SELRABEXClaim>.List_t ();
            BaseObject<DBObject>.List_t tcns = new BaseObject<DBObject>.List_t ();
            BaseObject<DBObject>.List_t vis = new BaseObject<DBObject>.List_t ();
            bool b = SELRABEXClaim.LoadList (conn, null, from, to, res);
            string query = "select * from selrabex_invoice_tcn t inner join selrabex_invoices inv on inv.id=t.invoice where " +
                           " date(inv.date) >= {0} and date(inv.date) <= {1} order by inv.date";
            query = string.Format (query, from.SqlValue (), to.SqlValue ());
            b = b ? BaseObject<DBObject>.LoadList (query.QueryCommand (conn, null), tcns) : b;
            query = "select * from selrabex_invoice_visits t inner join selrabex_invoices inv on inv.id=t.invoice where " +
                          " date(inv.date) >= {0} and date(inv.date) <= {1} order by inv.date";
            query = string.Format (query, from.SqlValue (), to.SqlValue ());
            b = b ? BaseObject<DBObject>.LoadList (query.QueryCommand (conn, null), vis) : b;
            if (b)
            {
                foreach (SELRABEXClaim claim in res)
                {
                    // The provider filter drops the invoice here. Its TCN and visit rows are then
                    // skipped by the invoices_ checks below.
                    if (providers != null && !providers.Contains (claim.Provider))
                        continue;

                    invoices_.Add (claim.Id, claim);
                    if (!invoicesIndex_.ContainsKey (claim.Medicaid))
                        invoicesIndex_ [claim.Medicaid] = new Dictionary<DateTime, BaseObject<SELRABEXClaim>.List_t> ();
                    // claim.Date is a day with no time, so every invoice for a member on one day
                    // lands in the same list.
                    if (!invoicesIndex_ [claim.Medicaid].ContainsKey (claim.Date))
                        invoicesIndex_ [claim.Medicaid] [claim.Date] = new BaseObject<SELRABEXClaim>.List_t ();
                    invoicesIndex_ [claim.Medicaid] [claim.Date].Add (claim);
                }
                foreach (DBObject tcn in tcns)
                {
                    uint id = tcn.getUInt ("invoice");
                    if (invoices_.ContainsKey (id))
                    {
                        invoices_ [id].tcnList_.Add (tcn.getString ("tcn"));
                        tcnInvoices_ [tcn.getString ("tcn")] = invoices_ [id];
                    }
                }
                foreach (DBObject vi in vis)
                {
                    uint id = vi.getUInt ("invoice");
                    if (invoices_.ContainsKey (id))
                    {
                        // The visit id is stored on the invoice and in visitInvoices_. Add needs
                        // each visit to be linked to at most one loaded invoice, and a second link
                        // throws.
                        invoices_ [id].visitIds_.Add (vi.getUInt ("visit"));
                        visitInvoices_.Add (vi.getUInt ("visit"), invoices_ [id]);
                    }
                }
            }
            return b;
        }

        /// <summary>
        /// Expects visits_, invoices_ and visitInvoices_ to be loaded already. For each visit it
        /// finds the customer, the program on the visit date and its provider, the scheduled units,
        /// a rate and a summary string, and it attaches either the linked invoice or a new one.
        /// Invoices that no visit used then become VisitInfo entries in unvisitedInvoices_.
        /// </summary>
        static private void CreateVisitsInfo ()
        {
            List<uint> usedInvoices = new List<uint> ();
            unvisitedInvoices_.Clear ();
            visitInfo_.Clear ();
            foreach (SELRABEXVisit visit in visits_.Values)
            {
                VisitInfo vi = new VisitInfo ();
                vi.Visit = visit;
                vi.Customer = Client.Get (visit.ClientId);
                vi.Program = vi.Customer.Program (visit.Date);
                // A program of 0 leaves Provider as an empty string.
                if (vi.Program != 0)
                {
                    vi.Provider = Client.ProgramItem.ServiceProviderId (vi.Program);
                }

                // From the schedules on the visit date, it keeps the unit total of each line whose
                // week plan for that weekday is 'H' and whose total is nonzero. The weekday is
                // cast to int, so Sunday is 0.
                BaseObject<Common.DataItem>.List_t read = Client.Schedule.ItemsOnDate (visit.Date, visit.Date, vi.Customer.Profile);
                List<uint> list = new List<uint> ();
                foreach (Client.Schedule sh in read)
                {
                    foreach (Client.Schedule.Line ln in sh.Lines)
                    {
                        if (ln.WeekPlan ((int)visit.Date.DayOfWeek) == 'H' && ln.TotalUnits (visit.Date) != 0)
                        {
                            list.Add (ln.TotalUnits (visit.Date));
                        }
                    }
                }
                vi.Units = list.ToArray ();
                // The rate is looked up only when exactly one line qualifies. With zero lines or
                // several lines RateInfo stays null, and a new invoice gets rate 0.
                if (list.Count == 1)
                {
                    vi.RateInfo = GetRateInfo (vi.Customer, visit.Date, list [0]);
                }
                // The slots are provider, program alias, units and rate, joined with a backslash.
                // For example, one 12-unit line with rate 4.21 gives units "12U" and rate "4.21$".
                // Two lines of 8 and 4 first build "8U,4U", which is then replaced by "?", and the
                // rate stays "?".
                string[] info = { "?", "?", "", "?" };
                info [1] = Client.ProgramItem.GetAlias (vi.Program);
                info [0] = vi.Provider;
                foreach (uint u in vi.Units)
                {
                    if (info [2].Length > 0)
                        info [2] += ",";
                    info [2] += u.ToString () + "U";
                }
                if (list.Count == 1)
                {
                    if (vi.RateInfo != null)
                        info [3] = vi.RateInfo.Rate.ToString () + "$";
                }
                else
                    info [2] = "?";
                vi.SInfo = string.Join ("\\", info);
                vi.Invoice = visitInvoices_.ContainsKey (visit.Id) ? visitInvoices_ [visit.Id] : null;
                if (vi.Invoice == null)
                {
                    // The new invoice is not saved and not put into invoices_, so it never shows
                    // up in unvisitedInvoices_. It is added to invoicesIndex_ so that claims can
                    // still match it by member and day.
                    vi.Invoice = Create (vi);
                    SELRABEXClaim claim = vi.Invoice;
                    if (!invoicesIndex_.ContainsKey (claim.Medicaid))
                        invoicesIndex_ [claim.Medicaid] = new Dictionary<DateTime, BaseObject<SELRABEXClaim>.List_t> ();
                    if (!invoicesIndex_ [claim.Medicaid].ContainsKey (claim.Date))
                        invoicesIndex_ [claim.Medicaid] [claim.Date] = new BaseObject<SELRABEXClaim>.List_t ();
                    invoicesIndex_ [claim.Medicaid] [claim.Date].Add (claim);
                }
                else
                {
                    // Marks the stored invoice as reached from a visit; the loop below checks this
                    // list.
                    usedInvoices.Add (vi.Invoice.Id);
                }
                visitInfo_.Add (visit.Id, vi);
            }

            foreach (SELRABEXClaim invoice in invoices_.Values)
            {
                if (!usedInvoices.Contains (invoice.Id))
                {
                    VisitInfo vi = new VisitInfo ();
                    vi.Invoice = invoice;
                    // The customer is looked up by the invoice's Medicaid number, because there is
                    // no visit to give a client id.
                    vi.Customer = Client.Get (vi.Invoice.Medicaid);
                    unvisitedInvoices_.Add (vi);
                }
            }
        }

        /// <summary>
        /// Invoices load only after visits loaded, and claims match only after the earlier loads
        /// succeeded. The result is false if any of those steps failed.
        /// </summary>
        static public bool Load (IDbConnection conn, DateTime from, DateTime to, string[] providers)
        {
            bool b = SELRABEXClaim.LoadPSSvisits(conn, from, to);
            b = b?SELRABEXClaim.LoadSELRABEXInvoices (conn, from, to, providers):b;
            SELRABEXClaim.CreateVisitsInfo();
            b = b ? SELRABEXClaim.LoadSELRABEXClaims(conn, from, to, providers):b;
            return b;
        }

        /// <summary>
        /// Gives the live static dictionary, whose contents are replaced on the next Load.
        /// </summary>
        static public Dictionary<uint, VisitInfo> AllVisitsInfo
        {
            get {return visitInfo_;}
        }

        public List<string> TCNList {
            get{
                return tcnList_;
            }
        }

        public List<uint> VisitIds {
            get {
                return visitIds_;
            }
        }

        public static List<VisitInfo> UnvisitedInvoices
        {
            get { return unvisitedInvoices_; }
        }

        public string Program {
            get{
                return getString("program");
            }
        }

        public float Rate {
            get{
                return getFloat("rate", 0);
            }
        }

        /// <summary>
        /// Cut to the day, so it equals the keys of invoicesIndex_ and the claim dates they are
        /// compared with.
        /// </summary>
        public DateTime Date {
            get{
                return getDate("date").Date;
            }
        }

        public string Medicaid {
            get{
                return getString("medicaid");
            }
        }

        public string Provider {
            get{
                return getString("provider");
            }
        }

        public uint Units {
            get{
                return getUInt("units");
            }
        }


        /// <summary>
        /// Both ends are inclusive and compared by day through date(date). Rows come back ordered
        /// by date.
        /// </summary>
        static bool LoadList (IDbConnection conn, IDbTransaction tran, DateTime from, DateTime to,
            BaseObject<SELRABEXClaim>.List_t result)
        {
            string query = string.Format (
                               "select * from selrabex_invoices where " +
                               " date(date) >= {0} and date(date) <= {1} " +
                               "order by date",
                               from.Date.SqlValue (), to.Date.SqlValue ());
            IDbCommand cmd = query.QueryCommand (conn, null);
            return BaseObject<SELRABEXClaim>.LoadList (cmd, result);
        }

        /// <summary>
        /// Built lazily on the first read of Rates.
        /// </summary>
        static Dictionary<string, RateInfo> rates_ = null;

        public class RateInfo
        {
            public RateInfo (float rate, string mod, string proc)
            {
                Modifier = mod;
                Rate = rate;
                ProcCode = proc;
            }

            public string ProcCode = "";
            public float Rate = 0;
            public string Modifier = "";
        }

        /// <summary>
        /// Holds the same four keys and values as SELRABEXInvoice.Rates, but in a separate
        /// dictionary.
        /// </summary>
        public static Dictionary<string, RateInfo> Rates
        {
            get {
                if (rates_ == null)
                {
                    rates_ = new Dictionary<string, RateInfo> ();
                    rates_.Add ("15_min", new RateInfo (4.21F, "TF", "t1019"));
                    rates_.Add ("15_max", new RateInfo (4.74F, "", "t1019"));
                    rates_.Add ("30_min", new RateInfo (8.41F, "TF", "t1021"));
                    rates_.Add ("30_max", new RateInfo (9.47F, "U1", "t1021"));
                }
                return rates_;
            }
        }

        /// <summary>
        /// Returns null when RateKey gives "" or a key that is not in Rates.
        /// </summary>
        public static RateInfo GetRateInfo (Client cl, DateTime date, uint units)
        {
            string key = RateKey (cl, date, units);
            return Rates.ContainsKey (key) ? Rates [key] : null;
        }

        /// <summary>
        /// The duration is units times the step time of the client's default unit on that date.
        /// Above 2h30 gives a "_min" key and up to 2h30 gives a "_max" key. A zero duration, or a
        /// step type other than the two checked, gives "". For example, if the 15-minute type's
        /// step time is 15 minutes, 12 units make 3h, which gives "15_min" at 4.21, while 10 units
        /// make exactly 2h30, which is not greater, so it gives "15_max" at 4.74.
        /// </summary>
        private static string RateKey (Client cl, DateTime date, uint units)
        {
            string key = "";
            Common.StepType.Type t = cl.DefaultUnit (date);
            // units is cast to long so the product is computed in long ticks.
            TimeSpan ts = new TimeSpan ((long)units * Common.StepType.Steps [t].Time.Ticks);
            if (ts != TimeSpan.Zero)
            {
                if (TimeSpan.Compare (ts, new TimeSpan (2, 30, 0)) > 0)
                {
                    if (t == Common.StepType.Type.To30min)
                    {
                        key = "30_min";
                    }
                    else if (t == Common.StepType.Type.To15min)
                    {
                        key = "15_min";
                    }
                }
                else
                {
                    if (t == Common.StepType.Type.To30min)
                    {
                        key = "30_max";
                    }
                    else if (t == Common.StepType.Type.To15min)
                    {
                        key = "15_max";
                    }
                }
            }
            return key;
        }

    }
}
