/*
 * Keeps the marital-status reference list in a static collection shared by the process, refilled
 * from the marital table by LoadList.
 */
using System.Linq;
using System.Data;
using Sql;
using DataModel;

public class Marital : DictItem
{
    private static BaseObject<DictItem>.List_t items_ = new BaseObject<DictItem>.List_t();

    public static BaseObject<DictItem>.List_t Items { get { return items_; } }
    public static bool LoadList(IDbConnection conn, IDbTransaction tran)
    {
        // A new list replaces the old one before loading, so a reload never appends to earlier
        // rows.
        items_ = new BaseObject<DictItem>.List_t();
        return BaseObject<DictItem>.LoadList(SqlMacros.QueryCommand("select * from marital", conn, tran), items_);
    }
}
