/*
 * Sql: the row objects of the program. A Record keeps the values of one row by name, reads them
 * from a data reader, saves itself with parameterised statements (writing a history row for the
 * kinds that name a history type) and packs itself into XML. BaseObject<T> adds the typed lists
 * and the loaders; IdObject<T> is the base of the program's own row classes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace Sql
{
    /// <summary>
    /// The values of one row, by column or member name (names are not case-sensitive).
    /// </summary>
    public class Values : Dictionary<string, object>
    {
        /// <summary>
        /// "Name" and "name" share one entry, so a column read under one spelling is found under
        /// the other.
        /// </summary>
        public Values() : base(StringComparer.OrdinalIgnoreCase) { }
    }

    public interface IMembers
    {
        object get(string member);
    }

    public abstract class Factory<T>
    {
        public abstract T Create(IDataReader r);
        public abstract T Create();
    }

    public abstract class Record : IMembers
    {
        /// <summary>
        /// Kept outside values_, so the id never appears in the column lists that DBCreate and
        /// DBUpdate build.
        /// </summary>
        protected uint id_ = 0;
        protected Values values_ = new Values();

        /// <summary>
        /// The text of the last failed load or statement.
        /// </summary>
        public static string LastError = "";

        public uint Id
        {
            get { return id_; }
            set { id_ = value; }
        }

        public Values DbValues { get { return values_; } }

        //---------------------------------------------- values
        public object get(string member)
        {
            object v;
            // values_ is searched first. Since set and the readers send "id" to id_, the second
            // check is what normally answers "id", returning the boxed uint.
            if (member != null && values_.TryGetValue(member, out v)) return v;
            if (member != null && member.Equals("id", StringComparison.OrdinalIgnoreCase)) return id_;
            return null;
        }

        public void set(string member, object value)
        {
            // "id" in any letter case goes to id_, with null becoming 0. A null member throws
            // here, because Equals is called on it.
            if (member.Equals("id", StringComparison.OrdinalIgnoreCase))
            {
                id_ = value == null ? 0 : Convert.ToUInt32(value);
                return;
            }
            values_[member] = value;
        }

        public object this[string member]
        {
            get { return get(member); }
            set { set(member, value); }
        }

        public string getString(string member)
        {
            object v = get(member);
            if (v == null) return "";
            if (v is string) return (string)v;
            // Byte arrays are decoded as UTF-8 text.
            if (v is byte[]) return System.Text.Encoding.UTF8.GetString((byte[])v);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public uint getUInt(string member, uint dflt = 0)
        {
            object v = get(member);
            // Null or blank text gives dflt and a bool gives 1 or 0. Other text is parsed with the
            // invariant culture, so "12" gives 12, while "abc" throws FormatException and "-1"
            // throws OverflowException.
            if (v == null || (v is string && ((string)v).Trim().Length == 0)) return dflt;
            if (v is bool) return (bool)v ? 1u : 0u;
            return Convert.ToUInt32(v, CultureInfo.InvariantCulture);
        }

        public int getInt(string member, int dflt = 0)
        {
            object v = get(member);
            if (v == null || (v is string && ((string)v).Trim().Length == 0)) return dflt;
            if (v is bool) return (bool)v ? 1 : 0;
            return Convert.ToInt32(v, CultureInfo.InvariantCulture);
        }

        public float getFloat(string member, float dflt = 0)
        {
            object v = get(member);
            if (v == null || (v is string && ((string)v).Trim().Length == 0)) return dflt;
            return Convert.ToSingle(v, CultureInfo.InvariantCulture);
        }

        public bool getBool(string member)
        {
            object v = get(member);
            if (v == null) return false;
            if (v is bool) return (bool)v;
            if (v is string)
            {
                string s = ((string)v).Trim();
                // Only "1" or "true" (any case) count as true. "yes" gives false, and a number is
                // true when it is non-zero.
                return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
            return Convert.ToDouble(v, CultureInfo.InvariantCulture) != 0;
        }

        public DTime getDate(string member)
        {
            object v = get(member);
            if (v is DTime) return (DTime)v;
            if (v is DateTime) return new DTime((DateTime)v);
            // Strings go through DTime.fromMMddyyyy with "/". Any other type gives null.
            if (v is string) return DTime.fromMMddyyyy((string)v, "/");
            return null;
        }

        //---------------------------------------------- reading
        /// <summary>
        /// Dates are kept as DTime, a missing or zero date as null.
        /// </summary>
        public static object FromDb(object v)
        {
            if (v == null || v is DBNull) return null;
            if (v is DateTime)
            {
                DateTime d = (DateTime)v;
                // Every other value, DateTime or not, is passed through unchanged.
                return d == DateTime.MinValue ? null : new DTime(d);
            }
            return v;
        }

        public virtual bool Read(IDataReader r)
        {
            return ReadAllMembers(r);
        }

        protected bool ReadAllMembers(IDataReader r)
        {
            // Every column is taken under its own name, except "id", which goes to id_.
            for (int i = 0; i < r.FieldCount; i++)
            {
                object v = FromDb(r.GetValue(i));
                string name = r.GetName(i);
                if (name.Equals("id", StringComparison.OrdinalIgnoreCase))
                    id_ = v == null ? 0 : Convert.ToUInt32(v);
                else
                    values_[name] = v;
            }
            return true;
        }

        /// <summary>
        /// Reads the id and the mapped columns only, keeping each under its member name.
        /// </summary>
        protected bool ReadMembers(IDataReader r, Dictionary<string, string> memberToColumn)
        {
            // Maps each column name to its index, ignoring case. Mapped columns the reader lacks
            // are skipped and keep any value already held.
            Dictionary<string, int> columns = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < r.FieldCount; i++) columns[r.GetName(i)] = i;
            int idx;
            if (columns.TryGetValue("id", out idx))
            {
                object id = FromDb(r.GetValue(idx));
                id_ = id == null ? 0 : Convert.ToUInt32(id);
            }
            foreach (KeyValuePair<string, string> p in memberToColumn)
            {
                if (columns.TryGetValue(p.Value, out idx))
                    values_[p.Key] = FromDb(r.GetValue(idx));
            }
            return true;
        }

        /// <summary>
        /// Hook called by Load after the reader is closed, with the command's connection and
        /// transaction. Returning false stops the whole load.
        /// </summary>
        public virtual bool InitMembers(IDbConnection conn, IDbTransaction tran)
        {
            return true;
        }

        public virtual IMembers getIMember(string member)
        {
            return null;
        }

        //---------------------------------------------- history
        public virtual uint GetHistoryType()
        {
            return 0;
        }

        public virtual int GetHistoryRefValue()
        {
            return 0;
        }

        /// <summary>
        /// The values as the history keeps them: name&lt;=&gt;value pairs joined by &lt;;&gt;.
        /// </summary>
        public string HistoryText()
        {
            // Example: values a=1 and b=x give "a<=>" plus SqlValue(1), then "<;>b<=>" plus
            // SqlValue("x"). The pairs follow the dictionary's order.
            return string.Join("<;>", values_.Select(p => p.Key + "<=>" + SqlMacros.SqlValue(p.Value)).ToArray());
        }

        //---------------------------------------------- saving
        /// <summary>
        /// The table the row is saved in.
        /// </summary>
        protected virtual string TableName()
        {
            return "";
        }

        private bool history(IDbConnection conn, IDbTransaction tran, ref string err)
        {
            uint type = GetHistoryType();
            // A history type of 0 means the kind keeps no history, which counts as success.
            if (type == 0) return true;
            return Common.HistoryRecord.UpdateItem(conn, tran, ref err, id_, type, HistoryText(), GetHistoryRefValue());
        }

        public virtual bool DBCreate(IDbConnection conn, IDbTransaction tran, ref string err)
        {
            // Names are fixed in a list so position i ties column i to @p{i}. For example, [a, b]
            // gives "insert into t(`a`,`b`) values(@p0,@p1);SELECT LAST_INSERT_ID();".
            List<string> names = values_.Keys.ToList();
            string sql = string.Format("insert into {0}({1}) values({2});SELECT LAST_INSERT_ID();", TableName(),
                string.Join(",", names.Select(n => "`" + n + "`").ToArray()),
                string.Join(",", names.Select((n, i) => "@p" + i).ToArray()));
            IDbCommand cmd = SqlMacros.QueryCommand(sql, conn, tran);
            for (int i = 0; i < names.Count; i++) cmd.With("@p" + i, values_[names[i]]);
            long id = 0;
            if (!InsertRow(cmd, ref id, ref err)) return false;
            // The new id is stored before the history is written, so the history row refers to the
            // inserted row.
            id_ = (uint)id;
            return history(conn, tran, ref err);
        }

        public virtual bool DBUpdate(IDbConnection conn, IDbTransaction tran, ref string err)
        {
            List<string> names = values_.Keys.ToList();
            // With no values there is nothing to set, so the method returns true without touching
            // the database or the history.
            if (names.Count == 0) return true;
            string sql = string.Format("update {0} set {1} where id = @id", TableName(),
                string.Join(",", names.Select((n, i) => "`" + n + "` = @p" + i).ToArray()));
            IDbCommand cmd = SqlMacros.QueryCommand(sql, conn, tran);
            for (int i = 0; i < names.Count; i++) cmd.With("@p" + i, values_[names[i]]);
            cmd.With("@id", id_);
            // Because of &&, history is written only after the update succeeded.
            return ExecuteOnRow(cmd, ref err) && history(conn, tran, ref err);
        }

        /// <summary>
        /// Saves one value and keeps it in the row.
        /// </summary>
        public bool DBUpdate(IDbConnection conn, IDbTransaction tran, string member, object value, ref string err)
        {
            // The member name goes into the statement text inside backticks; only the value and id
            // are parameters.
            IDbCommand cmd = SqlMacros.QueryCommand(string.Format("update {0} set `{1}` = @v where id = @id", TableName(), member), conn, tran);
            cmd.With("@v", value);
            cmd.With("@id", id_);
            if (!ExecuteOnRow(cmd, ref err)) return false;
            set(member, value);
            return true;
        }

        public bool DBSave(IDbConnection conn, IDbTransaction tran, ref string err)
        {
            // An id of 0 marks a row not yet inserted.
            return id_ == 0 ? DBCreate(conn, tran, ref err) : DBUpdate(conn, tran, ref err);
        }

        public virtual bool DBDelete(IDbConnection conn, IDbTransaction tran, ref string err)
        {
            IDbCommand cmd = SqlMacros.QueryCommand(string.Format("delete from {0} where id = @id", TableName()), conn, tran);
            cmd.With("@id", id_);
            // A delete that matches no rows still counts as success; only a failed statement gives
            // -1 and false.
            return DeleteRows(cmd, ref err) >= 0;
        }

        /// <summary>
        /// Saves in a transaction of its own and shows the error, if any.
        /// </summary>
        public bool DBSaveMessage(IDbConnection conn)
        {
            return inTransaction(conn, (IDbTransaction tran, ref string err) => DBSave(conn, tran, ref err));
        }

        public bool DBDeleteMessage(IDbConnection conn)
        {
            return inTransaction(conn, (IDbTransaction tran, ref string err) => DBDelete(conn, tran, ref err));
        }

        private delegate bool Work(IDbTransaction tran, ref string err);

        private static bool inTransaction(IDbConnection conn, Work work)
        {
            string err = "";
            IDbTransaction tran = DBUtils.BeginTransaction(conn);
            bool ok = false;
            try
            {
                // A thrown exception leaves ok false, and its message is put in front of any text
                // the work already wrote to err.
                ok = work(tran, ref err);
            }
            catch (Exception e)
            {
                err = e.Message + "\n" + err;
            }
            // Commit happens only on success. Any failure rolls back and then shows err in a
            // message box.
            if (ok) tran.Commit();
            else
            {
                tran.Rollback();
                MessageBox.Show(err, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return ok;
        }

        //---------------------------------------------- XML
        public virtual string ToXML(string tag, string fields = null)
        {
            // The id is an attribute and the values are packed by CMN.Utils.PackRecord and
            // base64-encoded as the element text.
            return "<" + tag + " id='" + id_ + "'>" + Convert.ToBase64String(CMN.Utils.PackRecord(values_, fields)) + "</" + tag + ">";
        }

        public virtual bool FromXML(XmlTextReader reader, ref string err)
        {
            try
            {
                // A missing id attribute converts to 0. Bad base64 or a failed unpack ends in the
                // catch with false.
                id_ = Convert.ToUInt32(reader.GetAttribute("id"));
                return CMN.Utils.UnpackRecord(values_, Convert.FromBase64String(reader.ReadString()));
            }
            catch (Exception e)
            {
                err = e.Message;
            }
            return false;
        }

        //---------------------------------------------- statements
        private static void fail(Exception e, ref string err)
        {
            LastError = e.Message;
            // The newest message comes first, and any earlier err text follows after a newline.
            err = e.Message + (err != null && err.Length > 0 ? "\n" + err : "");
        }

        /// <summary>
        /// Runs a statement that changes rows; false, with the reason in err, when it fails.
        /// </summary>
        public static bool ExecuteOnRow(IDbCommand cmd, ref string err)
        {
            try
            {
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception e)
            {
                fail(e, ref err);
            }
            return false;
        }

        /// <summary>
        /// Runs an insert and gives the new row's id.
        /// </summary>
        public static bool InsertRow(IDbCommand cmd, ref long newId, ref string err)
        {
            try
            {
                object v = cmd.ExecuteScalar();
                // When the scalar is empty, the command's LastInsertedId property is read through
                // reflection. A command type without that property ends in the catch and returns
                // false.
                if (v == null || v is DBNull) v = cmd.GetType().GetProperty("LastInsertedId").GetValue(cmd, null);
                newId = Convert.ToInt64(v);
                return true;
            }
            catch (Exception e)
            {
                fail(e, ref err);
            }
            return false;
        }

        /// <summary>
        /// The number of rows deleted, or -1 when the statement fails.
        /// </summary>
        public static int DeleteRows(IDbCommand cmd, ref string err)
        {
            try
            {
                // Returns the affected row count, which may be 0.
                return cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fail(e, ref err);
            }
            return -1;
        }

        //---------------------------------------------- reading one column into a field
        /// <summary>
        /// The column's value, or null when it is NULL (a missing column throws).
        /// </summary>
        private static object column(IDataReader r, string name)
        {
            object v = r.GetValue(r.GetOrdinal(name));
            return v is DBNull ? null : v;
        }

        public static void ReadUInt(IDataReader r, string name, ref uint v)
        {
            object o = column(r, name);
            // NULL leaves the field as it was, and the same holds for the other Read helpers
            // except ReadDTime and ReadString with a dflt.
            if (o != null) v = Convert.ToUInt32(o);
        }

        public static void ReadULong(IDataReader r, string name, ref ulong v)
        {
            object o = column(r, name);
            if (o != null) v = Convert.ToUInt64(o);
        }

        public static void ReadFloat(IDataReader r, string name, ref float v)
        {
            object o = column(r, name);
            if (o != null) v = Convert.ToSingle(o);
        }

        /// <summary>
        /// NULL gives dflt when one is given, otherwise leaves the field.
        /// </summary>
        public static void ReadString(IDataReader r, string name, ref string v, string dflt = null)
        {
            object o = column(r, name);
            if (o != null) v = Convert.ToString(o, CultureInfo.InvariantCulture);
            else if (dflt != null) v = dflt;
        }

        /// <summary>
        /// NULL or a zero date gives null.
        /// </summary>
        public static void ReadDTime(IDataReader r, string name, ref DTime v)
        {
            // Unlike the others, NULL here overwrites the field with null.
            v = FromDb(column(r, name)) as DTime;
        }

        public static void ReadDateTime(IDataReader r, string name, ref DateTime v)
        {
            object o = column(r, name);
            if (o != null) v = Convert.ToDateTime(o);
        }

        /// <summary>
        /// Copies the values, leaving out the names listed in exclude (separated by spaces or commas).
        /// </summary>
        public static void copy(Values src, Values dst, string exclude = null)
        {
            // Example: "id, name" splits into "id" and "name", and these are matched against the
            // keys ignoring case.
            string[] ex = (exclude ?? "").Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (KeyValuePair<string, object> p in src)
            {
                if (!ex.Contains(p.Key, StringComparer.OrdinalIgnoreCase)) dst[p.Key] = p.Value;
            }
        }

        //---------------------------------------------- loading
        /// <summary>
        /// Reads every row with create, then lets each loaded row finish itself (InitMembers) on the
        /// command's connection once the reader is closed.
        /// </summary>
        protected static bool Load<U>(IDbCommand cmd, ICollection<U> list, Func<IDataReader, U> create)
        {
            try
            {
                // Rows are buffered first so the reader is closed before InitMembers gets the same
                // connection.
                List<U> loaded = new List<U>();
                using (IDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        U o = create(r);
                        // A null from create, such as a row whose Read failed, is dropped.
                        if (o != null) loaded.Add(o);
                    }
                }
                foreach (U o in loaded)
                {
                    Record rec = o as Record;
                    // Stops at the first row that fails to finish; rows before it are already in
                    // list.
                    if (rec != null && !rec.InitMembers(cmd.Connection, cmd.Transaction)) return false;
                    list.Add(o);
                }
                return true;
            }
            catch (Exception e)
            {
                // Errors are recorded in LastError and written to standard error, and the method
                // returns false instead of throwing.
                LastError = e.Message;
                Console.Error.WriteLine("load failed: " + cmd.CommandText + ": " + e.Message);
            }
            return false;
        }

        protected static U Make<U>(IDataReader r)
        {
            // Passing true lets a non-public parameterless constructor be used.
            U o = (U)Activator.CreateInstance(typeof(U), true);
            Record rec = o as Record;
            // A failed Read gives default(U), null for classes, which Load then skips.
            return rec == null || rec.Read(r) ? o : default(U);
        }

        public static bool LoadList<U>(IDbCommand cmd, BaseObject<U>.List_t list)
        {
            return Load(cmd, list, Make<U>);
        }

        /// <summary>
        /// Loads on the program's connection.
        /// </summary>
        public static bool LoadList<U>(string sql, BaseObject<U>.List_t list)
        {
            return LoadList(SqlMacros.QueryCommand(sql, DBUtils.OpenConnection), list);
        }
    }

    public class BaseObject<T> : Record
    {
        public class List_t : List<T>
        {
        }

        public class Dict_t : Dictionary<uint, T>
        {
        }

        public static bool LoadList(IDbCommand cmd, List_t list)
        {
            return Load(cmd, list, Make<T>);
        }

        public static bool LoadList(IDbCommand cmd, List_t list, Factory<T> factory)
        {
            return Load(cmd, list, factory.Create);
        }

        /// <summary>
        /// Reads the first row into obj; false when there is none.
        /// </summary>
        public static bool LoadOne(IDbCommand cmd, ref T obj)
        {
            List_t list = new List_t();
            // All rows are loaded, but only the first one is handed back.
            if (!LoadList(cmd, list) || list.Count == 0) return false;
            obj = list[0];
            return true;
        }

        public static bool LoadDict(IDbCommand cmd, Dict_t dict)
        {
            return LoadDict<T>(cmd, dict);
        }

        /// <summary>
        /// Loads the rows keyed by id.
        /// </summary>
        public static bool LoadDict<U>(IDbCommand cmd, BaseObject<U>.Dict_t dict)
        {
            BaseObject<U>.List_t list = new BaseObject<U>.List_t();
            if (!LoadList(cmd, list)) return false;
            // Rows with the same id overwrite one another, so the last one read is kept.
            foreach (U o in list) dict[(o as Record).Id] = o;
            return true;
        }
    }

    public class IdObject<T> : BaseObject<T>
    {
        protected virtual string DBTable()
        {
            return "";
        }

        protected override string TableName()
        {
            // Row classes name their table through DBTable, which this routes into the saving
            // code.
            return DBTable();
        }
    }
}
