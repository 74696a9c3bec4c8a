/*
 * Keeps two static lookup lists of races, each filled only by its own loader. Items uses the name
 * column, while ShortItems uses the q column under the name alias.
 */
using Sql;
using System.Data;
using System.Windows.Forms;

public class Race: DataModel.DictItem
{
    private static Sql.BaseObject<DataModel.DictItem>.List_t items_ = new Sql.BaseObject<DataModel.DictItem>.List_t();
    private static Sql.BaseObject<DataModel.DictItem>.List_t shortItems_ = new Sql.BaseObject<DataModel.DictItem>.List_t();
    
    public static Sql.BaseObject<DataModel.DictItem>.List_t Items
    {
        get { return items_; }
    }

    public static Sql.BaseObject<DataModel.DictItem>.List_t ShortItems
    {
        get { return shortItems_; }
    }

    public static bool LoadList(IDbConnection conn, IDbTransaction tran)
    {
        items_ = new List_t();
        // Replaces the list object, so a reference taken from Items before this call keeps the old
        // rows.
        return Sql.BaseObject<DataModel.DictItem>.LoadList(SqlMacros.QueryCommand("select id,name from races", conn, tran), items_);
    }

    public static bool LoadShortList(IDbConnection conn, IDbTransaction tran)
    {
        shortItems_ = new List_t();
        // Aliasing q as name lets the same DictItem loader fill the short list, whose entries then
        // show q as their Name.
        return Sql.BaseObject<DataModel.DictItem>.LoadList(SqlMacros.QueryCommand("select id,q as name from races", conn, tran), shortItems_);
    }
}
