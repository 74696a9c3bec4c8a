/*
 * CMN: the second row base of the program, for the kinds whose table is named once at start-up
 * (DBItem<T>.DBTable), with the statement helpers, the connection, the users and the record
 * packing that go with it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace CMN
{
    public class DBItem<T> : Sql.BaseObject<T> where T : DBItem<T>
    {
        /// <summary>
        /// The table of this kind, set before the kind is loaded or saved.
        /// </summary>
        public static string DBTable { get; set; }

        protected override string TableName()
        {
            return DBTable;
        }

        public virtual void CloneFrom(T t)
        {
            id_ = t.id_;
            values_ = new Sql.Values();
            copy(t.values_, values_);
        }

        public virtual T Clone()
        {
            T t = (T)Activator.CreateInstance(typeof(T), true);
            t.CloneFrom((T)this);
            return t;
        }
    }

    /// <summary>
    /// A row of any query, read by column name.
    /// </summary>
    public class DBRecord
    {
        public class Item : DBItem<Item>
        {
        }
    }

    public interface IDateItem
    {
        global::DTime StartDate { get; set; }
        global::DTime EndDate { get; set; }
    }

    public class Enrollment
    {
        public enum Type
        {
            Discharged = 0,
            Enrolled = 1
        }
    }

    public static class Adapt
    {
        public static IDbConnection Open
        {
            get { return DBUtils.OpenConnection; }
        }
    }

    public static class DB
    {
        public static IDbCommand Select(string sql, IDbConnection conn)
        {
            return SqlMacros.QueryCommand(sql, conn, null);
        }

        public static IDbCommand QueryCommand(string sql, IDbConnection conn, IDbTransaction tran = null)
        {
            return SqlMacros.QueryCommand(sql, conn, tran);
        }

        public static IDbTransaction BeginTransaction(IDbConnection conn)
        {
            return DBUtils.BeginTransaction(conn);
        }

        public static bool ExecuteOnRow(IDbConnection conn, IDbTransaction tran, string sql, ref string err)
        {
            return Sql.Record.ExecuteOnRow(SqlMacros.QueryCommand(sql, conn, tran), ref err);
        }

        /// <summary>
        /// Runs the statement and shows the error, if any.
        /// </summary>
        public static bool ExecuteOnRowMessage(IDbConnection conn, string sql)
        {
            string err = "";
            bool ok = ExecuteOnRow(conn, null, sql, ref err);
            if (!ok) MessageBox.Show(err, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return ok;
        }

        public static class Format
        {
            public static string Value(object v)
            {
                return SqlMacros.SqlValue(v);
            }
        }
    }

    /// <summary>
    /// A user of the program, from the users table: name, roles (a comma-separated list) and the
    /// developer flag.
    /// </summary>
    public class User : DBItem<User>
    {
        private static Dict_t users_ = new Dict_t();

        public static User Current { get; set; }

        public static bool LoadUsers(string sql, IDbConnection conn, IDbTransaction tran)
        {
            Dict_t users = new Dict_t();
            if (!LoadDict(SqlMacros.QueryCommand(sql, conn, tran), users)) return false;
            users_ = users;
            return true;
        }

        public static User GetUser(uint id)
        {
            User u;
            return users_.TryGetValue(id, out u) ? u : null;
        }

        /// <summary>
        /// The loaded user of that name (not case-sensitive), or null.
        /// </summary>
        public static User Find(string name)
        {
            return users_.Values.FirstOrDefault(u => string.Equals(u.Name, name.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public string Name { get { return getString("name"); } }

        public IEnumerable<string> Roles
        {
            get { return getString("roles").Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries); }
        }

        public bool HasRole(string role)
        {
            return Roles.Contains(role);
        }

        public bool HasDeveloper { get { return getBool("developer"); } }
    }
}

namespace CMN
{
    /// <summary>
    /// The layout an EDI element is written by.
    /// </summary>
    public class Scheme
    {
    }
}
