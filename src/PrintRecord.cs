/*
 * Logs print events in print_records. Each record names a print type, the id of the printed item
 * and a print code, and stores the user who was current. The constructor fills values for a new
 * row, and Create inserts it once. The static loaders read back either the latest record or all
 * records for one type and item.
 */
using Sql;
using System;
using CMN;
using System.Data;
using System.Data.SqlClient;

public class PrintRecord : IdObject<PrintRecord>
{
    /// <summary>
    /// The inner query takes the highest id for the type and print id, so rec receives the most
    /// recently inserted matching record. type is sent as a parameter, and null becomes an empty
    /// string.
    /// </summary>
    public static bool LoadLastRecord(IDbConnection conn, string type, uint printId, ref PrintRecord rec)
    {
        string q = string.Format("select * from print_records where id in ( select max(pr.id) from print_records pr where type = @type and printId = {0})", printId);

        var cmd = SqlMacros.QueryCommand(q, conn);
        var p = cmd.CreateParameter();
        p.ParameterName = "@type";
        p.Value = type ?? "";
        cmd.Parameters.Add(p);
        return LoadOne(cmd, ref rec);
    }

    /// <summary>
    /// Clears result first so it holds only this query's rows. The query sets no order, and a null
    /// type is sent as an empty string.
    /// </summary>
    public static bool LoadRecords(IDbConnection conn, string type, uint printId,  PrintRecord.List_t result)
    {
        result.Clear();
        string q = string.Format("select * from print_records where type = @type and printId = {0}", printId);

        var cmd = SqlMacros.QueryCommand(q, conn);
        var p = cmd.CreateParameter();
        p.ParameterName = "@type";
        p.Value = type ?? "";
        cmd.Parameters.Add(p);
        return LoadList(cmd, result);

    }

    public PrintRecord()
    { }
    public string Type
    {
        get
        {
            return getString("type");
        }
    }
    public string PrintCode
    {
        get
        {
            return getString("printCode");
        }
    }
    public uint PrintId 
    {
        get
        {
            return getUInt("printId");
        }
    }
    /// <summary>
    /// A print id of 0 is stored as null. userId comes from the user who is current when the record
    /// is built.
    /// </summary>
    public PrintRecord(string type, uint id, string code)
    {
        set("type", type);
        if (id != 0)
            set("printId", id);
        else
            set("printId", null);
        if (code.Length > 0)
            set("printCode", code);
        else
            set("printCode", code);

        set("userId", User.Current.Id);
    }

    public override bool Read(IDataReader r)
    {
        return ReadAllMembers(r);
    }
    public override bool InitMembers(IDbConnection conn, IDbTransaction tran)
    {
        return true;
    }
    /// <summary>
    /// Inserts only a record that has no id yet, and on success stores the new row's id. A record
    /// that already has an id returns false without touching the database.
    /// </summary>
    public bool Create(IDbConnection conn, IDbTransaction tran, ref string err)
    {
        if (id_ == 0)
        {
            string s = SqlMacros.InsertQuery("print_records", values_, "id date");
            long Id = 0;
            if (InsertRow(SqlMacros.QueryCommand(s, conn, tran), ref Id, ref err))
            {
                id_ = (uint)Id;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Empty when the stored user id matches no known user.
    /// </summary>
    public string UserName
    {
        get
        {
            User u =  User.GetUser(this.getUInt("userId"));
            return u == null ? "" : u.Name;
        }
    }

    /// <summary>
    /// Formats the stored date and time as month/day/year followed by hours, minutes and seconds.
    /// </summary>
    public string PrintDate
    {
        get
        {
            return DTime.ToMMddyyyyHHmmSS(get("date") as DTime, "/");
        }
    }
}
