/*
 * Common.HistoryRecord: one row of the history table, the trail of changes to the program's
 * records (the object's id and kind, the changed values as name<=>value pairs joined by <;>, the
 * user and the time), and the decoders that select and word them for the history window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Common
{
    public class HistoryRecord : Sql.IdObject<HistoryRecord>
    {
        public class Record_t
        {
            /// <summary>
            /// The history kind of an employee's (user) record, created or changed.
            /// </summary>
            public enum UserRecord
            {
                Create = (int)History.Types.Employee,
                Update = (int)History.Types.Employee
            }
        }

        protected override string DBTable()
        {
            return "history";
        }

        public uint ObjectId { get { return getUInt("obj_id"); } }
        public uint ObjectType { get { return getUInt("obj_type"); } }
        public DTime Date { get { return getDate("date"); } }

        /// <summary>
        /// Writes a history row for a change of the object, by the current user, now.
        /// </summary>
        public static bool UpdateItem(IDbConnection conn, IDbTransaction tran, ref string err, uint objectId, uint type, string value, int refValue)
        {
            HistoryRecord r = new HistoryRecord();
            r.set("obj_id", objectId);
            r.set("obj_type", type);
            r.set("obj_value", value);
            r.set("ref_value", refValue);
            r.set("user_id", CMN.User.Current == null ? 0 : CMN.User.Current.Id);
            r.set("date", DTime.Now);
            return r.DBCreate(conn, tran, ref err);
        }

        /// <summary>
        /// Chooses the history rows of one view and words each of them.
        /// </summary>
        public abstract class Decoder
        {
            public uint ObjectId = 0;
            public string ValueFilter = "";
            public string Title = "";
            public uint[] Types = new uint[0];

            public abstract string Text(HistoryRecord item);

            /// <summary>
            /// The rows of the decoder's types, of its object (0: any object) whose value holds the
            /// filter, newest first.
            /// </summary>
            public bool Load(IDbConnection conn, List_t list)
            {
                string sql = "select * from history where obj_type in (" + string.Join(",", Types.Select(t => t.ToString()).ToArray()) + ")";
                if (ObjectId != 0) sql += " and obj_id = @obj";
                if (ValueFilter.Length > 0) sql += " and obj_value like @filter";
                IDbCommand cmd = SqlMacros.QueryCommand(sql + " order by date desc, id desc", conn);
                return LoadList(cmd.With("@obj", ObjectId).With("@filter", "%" + ValueFilter + "%"), list);
            }

            public override string ToString()
            {
                return Title;
            }
        }

        public class DefaultDecoder : Decoder
        {
            public DefaultDecoder(uint[] types, string title)
            {
                Types = types;
                Title = title;
            }

            public override string Text(HistoryRecord item)
            {
                return item == null ? "" : item.getString("obj_value").Replace("<=>", ": ").Replace("<;>", "\n");
            }
        }
    }
}
