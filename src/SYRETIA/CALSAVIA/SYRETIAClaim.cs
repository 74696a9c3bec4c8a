/*
 * SYRETIAClaim: a claim row of the billing database (vicnclaims), the Claim that the web robot
 * stores, with the service date, the billed amount and the remittance (RA) date that the invoices
 * and the claims report read. A row with a negative amount is a void.
 */
using System;
using System.Data;
using System.Linq;

namespace SYRETIA.CALSAVIA
{
    public class SYRETIAClaim : Claim
    {
        float billed_ = 0;
        public float Billed { get { return billed_; } }

        public bool IsVoid { get { return Amount < 0; } }

        public DateTime Date { get { return StartDate == null ? DateTime.MinValue : StartDate.Date; } }

        public DateTime DateRecord { get { return Updated; } }

        public DTime RADate { get { return BillDate; } }

        public override bool Read(IDataReader r)
        {
            if (!base.Read(r)) return false;
            DTime ra = null;
            ReadFloat(r, "billed", ref billed_);
            ReadDTime(r, "radate", ref ra);
            BillDate = ra;
            return true;
        }

        /// <summary>
        /// The claims whose service starts in [from, to] (by day); providers and members, when not
        /// null, keep only the claims of those.
        /// </summary>
        public static bool LoadList(IDbConnection conn, IDbTransaction tran, DateTime from, DateTime to,
            Sql.BaseObject<SYRETIAClaim>.List_t result, string[] providers, string[] members)
        {
            Sql.BaseObject<SYRETIAClaim>.List_t all = new Sql.BaseObject<SYRETIAClaim>.List_t();
            IDbCommand cmd = SqlMacros.QueryCommand("select * from vicnclaims where date(startDate) >= @from and date(startDate) <= @to order by startDate, id", conn, tran)
                .With("@from", from.Date).With("@to", to.Date);
            if (!LoadList<SYRETIAClaim>(cmd, all)) return false;
            result.AddRange(all.Where(c => (providers == null || providers.Contains(c.ProviderId)) && (members == null || members.Contains(c.MemberID))));
            return true;
        }
    }
}
