/*
 * Reads stored invoice rows for a date range and indexes them by Medicaid number and day, so a
 * caller can find the stored invoice for one member on one date. Load runs the range query, and
 * KeyDict_t.Get rebuilds the same key to look a row up. Both sides go through the private key
 * method, so a lookup matches only when the Medicaid string and the calendar day are equal.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Sql;

namespace SYRETIA.CALSAVIA
{
    public class DBInvoice : CMN.DBItem<DBInvoice>
    {
        public class KeyDict_t : Dictionary<string, DBInvoice>
        {
            /// <summary>
            /// Returns null when nothing was loaded under this member and day; the time of day in
            /// date is ignored by the key format.
            /// </summary>
            public DBInvoice Get (DateTime date, string medicaid)
            {
                string k = key (medicaid, date);
                return ContainsKey (k) ? this [k] : null;
            }
        }

        public float Rate {
            get { return getFloat ("rate"); }
        }

        public uint Units {
            get { return getUInt ("units"); }
        }

        public string Medicaid {
            get { return getString ("medicaid"); }
        }

        public DateTime Date {
            get { return getDate ("date").Date; }
        }

        /// <summary>
        /// The key is "medicaid_MM/dd/yyyy" built from the day only, so two rows on the same day
        /// for one member share a key.
        /// </summary>
        private static string key (string medicaid, DateTime date)
        {
            return string.Format ("{0}_{1}", medicaid, CMN.DTime.ToMMddyyyy (date, "/"));
        }

        /// <summary>
        /// Adds to res without clearing it; rows are added only when the query succeeded, and a
        /// later row with the same member and day overwrites an earlier one.
        /// </summary>
        static public bool Load (IDbConnection conn, DateTime from, DateTime to, KeyDict_t res)
        {
            CMN.DBItem<DBInvoice>.List_t l = new CMN.DBItem<DBInvoice>.List_t ();
            string sql = "select * from " + CMN.DBItem<DBInvoice>.DBTable + " where date between {0} and {1}";
            sql = string.Format (sql, CMN.DB.Format.Value (from), CMN.DB.Format.Value (to));
            bool b = LoadList (CMN.DB.QueryCommand (sql, conn, null), l);
            if (b)
            {
                foreach (DBInvoice i in l)
                {
                    string k = key (i.Medicaid, i.Date);
                    res [k] = i;
                }
            }
            return b;
        }
    }
}
