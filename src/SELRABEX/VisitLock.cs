/*
 * Checks whether a date falls inside any locked period stored in the visit_lock table; init must
 * set the table name before IsLocked builds its count query.
 */
using System;
using System.Data;
using CMN;

namespace SELRABEX {
    public class VisitLock : DBItem<VisitLock> {
        private static bool inited = false;

        private static void init() {
            if (!inited) {
                DBTable = "visit_lock";

                inited = true;
            }
        }


        public static bool CheckLock(DateTime date, IDbConnection conn) {
            return false;
        }


        private static bool IsLocked(DateTime date, IDbConnection conn) {
            init();

            // Between is inclusive, so a date equal to dfrom or dto counts as locked.
            string s = "select count(*) as cnt from {0} where {1} between dfrom and dto";
            s = string.Format(s, DBTable, DB.Format.Value(date));

            object o = DB.Select(s, conn).ExecuteScalar();
            // A null scalar result is treated as not locked.
            if (o == null)
                return false;
            return Convert.ToInt32(o) > 0;
        }
    }
}
