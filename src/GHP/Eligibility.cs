/*
 * GHP: the Medicaid eligibility answers kept in the billing database (table eligibility), one row
 * per check of a member: medicaid (member id), eligible, date of the check, provider_name.
 */
using System.Collections.Generic;
using System.Data;
using Sql;

namespace GHP
{
    public class Eligibility : IdObject<Eligibility>
    {
        protected override string DBTable()
        {
            return "eligibility";
        }

        public bool IsEligible { get { return getBool("eligible"); } }

        public bool Save(IDbConnection conn, IDbTransaction tran)
        {
            string err = "";
            return DBSave(conn, tran, ref err);
        }

        /// <summary>
        /// The latest check of each member, keyed by Medicaid number.
        /// </summary>
        public static bool LoadList(IDbConnection conn, IDbTransaction tran, Dictionary<string, Eligibility> byMedicaid)
        {
            List_t list = new List_t();
            if (!LoadList(SqlMacros.QueryCommand("select * from eligibility order by date, id", conn, tran), list)) return false;
            foreach (Eligibility el in list) byMedicaid[el.getString("medicaid")] = el;
            return true;
        }
    }
}
