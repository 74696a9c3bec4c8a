/*
 * Keeps a static list of county items from the county table; each LoadList call swaps in a fresh
 * list before filling it.
 */
using System.Data;
using Sql;
using DataModel;

public class County : DictItem
{
    private static BaseObject<DictItem>.List_t items_ = new BaseObject<DictItem>.List_t();
    public static BaseObject<DictItem>.List_t Items { get { return items_; } }

    public static bool LoadList(IDbConnection conn, IDbTransaction tran)
    {
        items_ = new BaseObject<DictItem>.List_t();
        return BaseObject<DictItem>.LoadList(SqlMacros.QueryCommand("select * from county", conn, tran), items_);
    }
}
