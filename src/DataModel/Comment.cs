/*
 * DataModel.Comment: the stock comment texts of the comments table, by the kind of form that
 * offers them.
 */
using System.Collections.Generic;
using System.Data;

namespace DataModel
{
    public class Comment
    {
        public enum Type { CCNF_MIF = 1, AssMonth = 2 }

        public static readonly Dictionary<Type, string> Types = new Dictionary<Type, string>
        {
            { Type.CCNF_MIF, "CCNF / MIF letters" },
            { Type.AssMonth, "Supervisory visit assessment" },
        };

        /// <summary>
        /// The comments of one type, as items whose name is the text.
        /// </summary>
        public static bool LoadList(Type type, IDbConnection conn, IDbTransaction tran, DictItem.List_t list)
        {
            return DictItem.LoadList(SqlMacros.QueryCommand("select id, name from comments where type = @t order by name", conn, tran).With("@t", (int)type), list);
        }
    }
}
