/*
 * Keeps the hospital reference list in a static collection shared by the whole process, refilled
 * from the hospital table by LoadList.
 */
using System.Data;
using Sql;
using DataModel;

public class Hospital : DictItem
{
    private static BaseObject<DictItem>.List_t items_ = new BaseObject<DictItem>.List_t();

    public static BaseObject<DictItem>.List_t Items { get { return items_; } }
    public static bool LoadList(IDbConnection conn, IDbTransaction tran)
    {
        // A new list replaces the old one before loading, so a reload never appends to earlier
        // rows.
        items_ = new BaseObject<DictItem>.List_t();
        return BaseObject<DictItem>.LoadList(SqlMacros.QueryCommand("select * from hospital", conn, tran), items_);
    }
}
