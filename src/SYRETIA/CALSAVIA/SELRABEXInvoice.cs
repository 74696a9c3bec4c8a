/*
 * Sums up one client's billing for one day: the visits and payer claims grouped under that client
 * and date, and the units, rate and amounts worked out from them. Schedule-based figures use the
 * client's schedule and the key for the rate table. Visit-based figures count units by visit
 * status. Once a DBInvoice is attached as StoredInvoice, its rate times units replaces the
 * computed billing amounts. ClientDict_t and DateDict_t index these objects by a string key and
 * then by date, and both count visits rather than entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CMN;
using Sql;

namespace SYRETIA.CALSAVIA
{
    public class SELRABEXInvoice
    {
        private DateTime date_;

        /// <summary>
        /// Count sums DateDict_t.Count over all clients, so it is the total number of visits. It
        /// hides the dictionary's entry count.
        /// </summary>
        public class ClientDict_t : Dictionary<string, DateDict_t>
        {
            public uint Count {
                get {
                    uint c = 0;
                    foreach (DateDict_t d in this.Values)
                    {
                        c += d.Count;
                    }
                    return c;
                }
            }
        }

        /// <summary>
        /// Count is the number of visits across all invoices in this dictionary, not the number of
        /// dates.
        /// </summary>
        public class DateDict_t : Dictionary<DateTime, SELRABEXInvoice>
        {
            public uint Count {
                get {
                    uint c = 0;
                    foreach (SELRABEXInvoice i in Values)
                    {
                        c += (uint)i.Visits.Count;
                    }
                    return c;
                }
            }
        }

        static private Dictionary<string, RateInfo> rates_ = null;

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
        /// Holds the same four rates as SELRABEXClaim.Rates, kept in a separate dictionary.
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
        /// Gives 0 when there is no client, the client is not active on Date, or there is no
        /// schedule on Date. Otherwise it gives the schedule's total units for Date.
        /// </summary>
        public uint TotalUnitsBySchedule {
            get {
                uint count = 0;
                if (GetClient != null)
                {
                    Client.Schedule shd = GetClient.Active (Date) ? Client.Schedule.ItemOnDate (Date, GetClient.Profile) : null;
                    if (shd != null)
                    {
                        count = shd.TotalUnits (Date);
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Same thresholds as SELRABEXClaim's key: "min" above 2.5 hours, "max" at 2.5 hours or less,
        /// and "" for zero units or another step type. GetClient is not null-checked here.
        /// </summary>
        public string RateKey {
            get {
                string key = "";
                Common.StepType.Type t = Client.Get (client_).DefaultUnit (Date);
                // A zero schedule total gives "" here. For example, if the 30-minute step time is
                // 30 minutes, 6 units make 3h, which gives "30_min" at 8.41.
                TimeSpan ts = new TimeSpan ((long)TotalUnitsBySchedule * Common.StepType.Steps [t].Time.Ticks);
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

        /// <summary>
        /// Gives 0 when RateKey is "" or not found.
        /// </summary>
        public float RateBySchedule {
            get {
                string key = RateKey;
                if (Rates.ContainsKey (key))
                    return Rates [key].Rate;
                return 0;
            }
        }

        /// <summary>
        /// Counts shift units of Billable visits only.
        /// </summary>
        public uint TotalUnits {
            get {
                uint res = 0;
                foreach (SELRABEXVisit v in Visits)
                {
                    if (v.Status == SELRABEXVisit.Statuses.Billable)
                        res += v.Shift.Length;
                }
                return res;
            }
        }

        /// <summary>
        /// Also counts Visited and Planned visits, so it is never less than TotalUnits.
        /// </summary>
        public uint PlannedUnits {
            get {
                uint res = 0;
                foreach (SELRABEXVisit v in Visits)
                {
                    if (v.Status == SELRABEXVisit.Statuses.Billable || v.Status == SELRABEXVisit.Statuses.Visited || v.Status == SELRABEXVisit.Statuses.Planned)
                        res += v.Shift.Length;
                }
                return res;
            }
        }

        /// <summary>
        /// Sums Amount over paid claims and rounds the running sum to cents after each addition.
        /// </summary>
        public float Paid {
            get {
                float sum = 0;
                foreach (SYRETIAClaim c in Claims)
                {
                    if (c.IsPaid)
                    {
                        sum += c.Amount;
                        sum = (float)Math.Round (sum, 2);
                    }
                }
                return sum;
            }
        }

        /// <summary>
        /// Gives a value of 0 or below. For example, void claims billed at 10.50 and 4.21 give
        /// -14.71.
        /// </summary>
        public float Void {
            get {
                float sum = 0;
                foreach (SYRETIAClaim c in Claims)
                {
                    if (c.IsVoid)
                    {
                        sum -= c.Billed;
                        sum = (float)Math.Round (sum, 2);
                    }
                }
                return sum;
            }
        }

        public string PrimaryDiagnosis9 {
            get {
                // Takes the first code returned for date_, and "" when there is none.
                BaseObject<DiagnosisRecord>.List_t d9 = GetClient.ICD9BillingCodes (date_, true);
                return d9.Count > 0 ? d9 [0].Code : "";
            }
        }

        /// <summary>
        /// For example, 12 scheduled units at 4.21 give 50.52.
        /// </summary>
        public float ToBillBySchedule {
            get { 
                return TotalUnitsBySchedule * RateBySchedule;
            }
        }

        public string ToBillInfo {
            get { 
                // For example, "50.52$", and with a stored invoice of 4.21 for 12 units,
                // "50.52$=4.21x12U".
                string res = Math.Round (ToBillBySchedule, 2).ToString () + "$";
                if (StoredInvoice != null)
                {
                    res += string.Format ("={0}x{1}U", StoredInvoice.Rate, StoredInvoice.Units);
                }
                return res;
            }
        }

        /// <summary>
        /// Set from outside this class. When it is set, it replaces the computed values in
        /// BillingAmount and PlannedBillingAmount.
        /// </summary>
        public DBInvoice StoredInvoice = null;

        public float BillingAmount {
            get { 
                // Billable units times the schedule rate. For example, 8 billable units at 4.74
                // give 37.92, unless a stored invoice gives its own rate times units.
                float sum = TotalUnits * RateBySchedule;
                if (StoredInvoice != null)
                {
                    sum = StoredInvoice.Rate * StoredInvoice.Units;
                }
                return sum;
            }
        }

        public float PlannedBillingAmount {
            get { 
                float sum = PlannedUnits * RateBySchedule;
                if (StoredInvoice != null)
                {
                    sum = StoredInvoice.Rate * StoredInvoice.Units;
                }
                return sum;
            }
        }


        public string Medicaid {
            get { return GetClient.Medicaid; }
        }

        public DTime DOB {
            get { return GetClient.getDate ("DBirth"); }
        }

        public string ServiceProviderId {
            get { return Client.ProgramItem.ServiceProviderId (date_, GetClient); }
        }

        private uint client_ = 0;

        public uint ClientId {
            get { return client_; }
        }

        /// <summary>
        /// Looks the client up on each access rather than keeping it.
        /// </summary>
        public Client GetClient {
            get { return Client.Get (client_); }
        }

        public DateTime Date {
            get { return date_; }
        }

        public SELRABEXInvoice (uint client, DateTime date)
        {
            client_ = client;
            date_ = date;
        }

        private BaseObject<SELRABEXVisit>.List_t visits_ = new BaseObject<SELRABEXVisit>.List_t ();

        public BaseObject<SELRABEXVisit>.List_t Visits {
            get { return visits_; }
        }

        private BaseObject<SYRETIAClaim>.List_t claims_ = new BaseObject<SYRETIAClaim>.List_t ();

        public BaseObject<SYRETIAClaim>.List_t Claims {
            get { return claims_; }
        }

        public int ClaimsCount {
            get { return Claims.Count; }
        }

        public string Name {
            get { return GetClient.FullName; }
        }

        /// <summary>
        /// The latest DateRecord among the claims, or null when there are no claims.
        /// </summary>
        public DTime Updated {
            get {
                DTime d = null;
                foreach (SYRETIAClaim claim in Claims)
                {
                    if (d == null || claim.DateRecord > d.Date)
                        d = new DTime (claim.DateRecord);
                }
                return d;
            }
        }

        /// <summary>
        /// Distinct remittance days of the claims, sorted and joined with ", ". Claims with no
        /// RADate are skipped, and no claims give "".
        /// </summary>
        public string BillDatesString {
            get {
                List<DateTime> days = new List<DateTime> ();
                string res = "";
                foreach (SYRETIAClaim claim in Claims)
                {
                    if (claim.RADate != null && !days.Contains (claim.RADate.Date))
                    {
                        days.Add (claim.RADate.Date);
                    }
                }
                days.Sort ();
                foreach (DateTime date in days)
                {
                    if (res.Length > 0)
                        res += ", ";
                    res += DTime.ToMMddyyyy (date, "/");
                }
                return res;
            }
        }

        /// <summary>
        /// True as soon as one claim is void.
        /// </summary>
        public bool HaveVoid {
            get {
                foreach (SYRETIAClaim c in Claims)
                {
                    if (c.IsVoid)
                        return true;
                }
                return false;
            }
        }
    }
}
