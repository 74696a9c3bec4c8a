/*
 * Holds one claim line, filled either from a CLAIM element of an XML file by ReadXml or from a
 * database row by Read, with LoadList fetching rows by start date. Status checks upper-case the
 * stored status and compare it with four fixed strings, so they ignore case. UniqueTCN derives a
 * second key from the TCN and caches it, and InitMembers refreshes that cache from the loaded TCN.
 * Fill copies the status of another claim with the same TCN, and Text formats the claim as one
 * tab-separated report line.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;

namespace SYRETIA.CALSAVIA
{
	/// <summary>
	/// Claim, corresponding to 
	/// each line in xml
	/// </summary>
    public class Claim : Sql.IdObject<Claim>
	{
		/// <summary>
		/// These must stay upper case, because the Is... checks compare them with the upper-cased
		/// status.
		/// </summary>
		public const string sPaid		= "PAID";
		public const string	sToBePaid	= "TO BE PAID";
		public const string	sToBeDenied	= "TO BE DENIED";
		public const string	sDenied		= "DENIED";
        DateTime daterecord_;

        string error_ = "";
        public string Error { get { return error_; } set { error_ = value; } }
        DTime billDate_ = null;
        public DTime BillDate { get { return billDate_; } set { billDate_ = value; } }
        public bool IsDenied { get { return status_.ToUpper() == sDenied; } }
        public bool IsToBeDenied { get { return status_.ToUpper() == sToBeDenied; } }
        public bool IsPaid { get { return status_.ToUpper() == sPaid; } }
        public bool IsToBePaid { get { return status_.ToUpper() == sToBePaid; } }

        UInt64 tcn_ = 0;
        UInt64 uniqueTCN_ = 0;
        public UInt64 TCN { get { return tcn_; } }
        string memberID_ = "";
        public string MemberID { get { return memberID_; } set { memberID_ = value; } }

		string status_ = "";
		public string Status { get { return status_; } set { status_ = value; } }

        float amount_ = 0;
        public float Amount { get { return amount_; } set { amount_ = value; } }

        DTime startDate_ = null;
        public DTime StartDate { get { return startDate_; } set { startDate_ = value; } }
        DTime throughDate_ = null;
        public DTime ThroughDate { get { return throughDate_; } set { throughDate_ = value; } }

        string provider_ = "";
        public string ProviderId { get { return provider_; } set { provider_ = value; } }


        List<string> errors_ = new List<string>();
        
        /// <summary>
        /// Computed from UTCN on first use and cached. A result of zero is not cached, so it is
        /// computed again on the next call.
        /// </summary>
        public UInt64 UniqueTCN { get {
            if (uniqueTCN_ == 0) uniqueTCN_ = UTCN;
            return uniqueTCN_; 
        } }

        /// <summary>
        /// Returns the TCN minus 100000 when its digits at zero-based positions 10 and 11 read
        /// "31", and otherwise the TCN unchanged. For a 16-digit value such as 1000000000310000 the
        /// result is 1000000000210000, which turns that pair into "21". A nonzero TCN shorter than
        /// 12 digits makes Substring throw.
        /// </summary>
        UInt64 UTCN { get {
                UInt64 utcn = tcn_;
                if (tcn_ > 0 && tcn_.ToString().Substring(10, 2) == "31")
                {
                    utcn = tcn_ - 100000;
                }
                return utcn;
            }
        }
        #region Utils
        /// <summary>
        /// Overwrites the cached unique TCN so it matches the current TCN, for example one just
        /// loaded by Read. It always reports success.
        /// </summary>
        public override bool InitMembers(IDbConnection conn, IDbTransaction tran)
        {
            uniqueTCN_ = UTCN;
            return true;
        }
        UInt64 oldtcn_ = 0;
        public UInt64 VoidedTCN { get { return oldtcn_; } }

        /// <summary>
        /// Expects the reader to be on a CLAIM start element. A missing tcn or oldtcn attribute
        /// leaves that field unchanged, while a non-numeric value makes Convert.ToUInt64 throw. It
        /// always returns true.
        /// </summary>
        public bool ReadXml(XmlTextReader r)
        {
            string s;
            s = r.GetAttribute("oldtcn");
            if (s != null)
                oldtcn_ = Convert.ToUInt64(s);
            s = r.GetAttribute("tcn");
            if (s != null)
                tcn_ = Convert.ToUInt64(s);
            s = r.GetAttribute("startDate");
            startDate_ = DTime.fromMMddyyyy(s, "/");
            s = r.GetAttribute("throughDate");
            throughDate_ = DTime.fromMMddyyyy(s, "/");
            status_ = r.GetAttribute("status") ?? "";
            s = r.GetAttribute("amount");
            if (s != null)
            {
                // Parentheses mark a negative amount. " $(12.50) " is trimmed and loses the dollar
                // sign to give "(12.50)", is flagged negative, and is stripped of both parentheses
                // to "12.50". It is then stored as minus the parsed value. A single unmatched
                // parenthesis is removed but does not make the amount negative.
                s = s.Trim().Replace("$", "");
                bool neg = (s.StartsWith("(") && s.EndsWith(")"));
                s = s.Trim(new char[] { ')', '(' });
                amount_ = ((float)CommonUtils.ToDouble(s)) * (neg ? -1 : 1);
            }
            s = r.GetAttribute("error_code");
            if (s != null)
            {
                error_ = s;
            }

            // Skips forward to the CLAIM end tag so the reader is left after this claim. Any child
            // elements are ignored. An empty CLAIM element has no end tag, so the reader stays on it.
            if (!r.IsEmptyElement)
                while (r.Read() && !(r.Name == "CLAIM" && r.NodeType == XmlNodeType.EndElement))
                {
                }
            return true;
        }

        public DateTime Updated { get { return daterecord_; } }

        /// <summary>
        /// Copies the listed columns into the fields. If any read throws, it returns false, and
        /// fields read before the failing column keep their new values.
        /// </summary>
        public override bool Read(IDataReader r)
        {
            try
            {
                ReadUInt(r, "id", ref id_);
                ReadString(r, "provider", ref provider_, "");
                ReadULong(r, "tcn", ref tcn_);
                ReadString(r, "member", ref memberID_);
                ReadDTime(r, "startDate", ref startDate_);
                ReadDTime(r, "throughDate", ref throughDate_);
                ReadString(r, "status", ref status_);
                ReadFloat(r, "amount", ref amount_);
                ReadDateTime(r, "daterecord", ref daterecord_);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        bool changed_ = false;
        /// <summary>
        /// Takes the other claim's status only when both claims have the same TCN and the status
        /// text differs, and then sets changed_. No other field is copied.
        /// </summary>
        public void Fill(Claim c)
        {
            if (c.tcn_ == tcn_)
            {
                if (status_ != c.status_)
                {
                    changed_ = true;
                    status_ = c.status_;
                }
            }
        }
        /// <summary>
        /// Selects claims whose startDate falls on a day from from.Date through to.Date, both
        /// inclusive, ordered by startDate. The time parts of both bounds are dropped before they
        /// go into the SQL.
        /// </summary>
        public static bool LoadList(IDbConnection conn, IDbTransaction tran, DateTime from, DateTime to, 
            List_t result)
        {
            string sql = string.Format("select * from vicnclaims " + 
                                    "where " +
                                    " date(startDate) >= {0}" +
                                    " and date(startDate) <= {1}" + 
                                    " order by startDate",
                                    SqlMacros.SqlValue(from.Date), SqlMacros.SqlValue(to.Date));
            IDbCommand cmd = SqlMacros.QueryCommand(sql, conn, tran);
            return LoadList(cmd, result);
        }
        #endregion

        /// <summary>
        /// A negative amount prints VOID in place of the status. Statuses shorter than five
        /// characters get an extra tab so the later columns line up, so PAID is followed by two
        /// tabs and DENIED by one. The bill date is left off when it is not set.
        /// </summary>
        public string Text {
            get
            {
                string text = provider_;
                text += "\t";
                text += amount_.ToString();
                text += "\t";
                if (amount_ < 0)
                {
                    text += "VOID\t";
                }
                else
                {
                    text += status_;
                    if (status_.Length < 5) text += "\t";
                }
                text += "\t";
                text += tcn_;
                text += "    ";
                text += DTime.ToMMddyyyy(startDate_, "/");
                text += "    ";
                if (billDate_ != null) {
                    text += DTime.ToMMddyyyy(billDate_, "/");
                }
                return text;
            }
        }
	}
}
