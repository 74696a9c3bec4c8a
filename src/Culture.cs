/*
 * Holds the cultures lookup list (id, name) in a static list that LoadList replaces on each call.
 */
using Sql;
using System.Data;
using System.Windows.Forms;

public class Culture: DataModel.DictItem
{
    private static Sql.BaseObject<DataModel.DictItem>.List_t items_ = new Sql.BaseObject<DataModel.DictItem>.List_t();
    
    public static Sql.BaseObject<DataModel.DictItem>.List_t Items
    {
        get { return items_; }
    }

    public static bool LoadList(IDbConnection conn, IDbTransaction tran)
    {
        // Items returns the list built here, so it stays empty until this runs.
        items_ = new List_t();
        return Sql.BaseObject<DataModel.DictItem>.LoadList(SqlMacros.QueryCommand("select id,name from cultures", conn, tran), items_);
    }

}
