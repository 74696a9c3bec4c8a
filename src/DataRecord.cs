/*
 * A coded value of a client's care plan (CCP): the code of the field and its value, stored in
 * client_ccp_records by CCPRecordManager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Sql;

/// <summary>
/// A care-plan value keeps its object, and Value gives its text, with "" for null.
/// </summary>
public class DataRecord
{
    public class CodeDict_t : Dictionary<string, DataRecord>
    {
    }

    public uint Id { get; set; }
    public uint Owner { get; set; }
    public string Code { get; private set; }
    public object AsObject { get; set; }

    public DataRecord(string value, string code)
    {
        AsObject = value;
        Code = code;
    }

    public string Value
    {
        // Invariant culture keeps the text independent of the locale, for example 1.5 gives "1.5"
        // and not "1,5".
        get { return AsObject == null ? "" : Convert.ToString(AsObject, System.Globalization.CultureInfo.InvariantCulture); }
    }

    public DataRecord Copy()
    {
        DataRecord r = new DataRecord(null, Code);
        r.Id = Id;
        r.Owner = Owner;
        // The copy refers to the same value object.
        r.AsObject = AsObject;
        return r;
    }
}

public class CCPRecordManager
{
    public static readonly CCPRecordManager Manager = new CCPRecordManager();

    private class Row : IdObject<Row>
    {
    }

    /// <summary>
    /// The coded records of the care plan, by code.
    /// </summary>
    public bool Load(uint ccpId, IDbConnection conn, DataRecord.CodeDict_t records)
    {
        BaseObject<Row>.List_t list = new BaseObject<Row>.List_t();
        // Reads every stored row of the care plan, whatever its code.
        if (!BaseObject<Row>.LoadList(SqlMacros.QueryCommand("select * from client_ccp_records where owner = @owner", conn).With("@owner", ccpId), list))
            return false;
        foreach (Row r in list)
        {
            DataRecord rec = new DataRecord(r.getString("value"), r.getString("code"));
            rec.Id = r.Id;
            rec.Owner = ccpId;
            // Keyed by code, so a later row with the same code replaces an earlier one. Entries
            // already in records are not cleared, so codes absent from the database keep their old
            // values.
            records[rec.Code] = rec;
        }
        return true;
    }

    /// <summary>
    /// Replaces the stored coded records of the care plan with these.
    /// </summary>
    public bool Save(uint ccpId, IDbConnection conn, IDbTransaction tran, DataRecord.CodeDict_t records, ref string err)
    {
        // Deletes all the plan's rows and then inserts the current ones. It returns false at the
        // first failure, leaving the rollback to the caller's transaction.
        if (Record.DeleteRows(SqlMacros.QueryCommand("delete from client_ccp_records where owner = @owner", conn, tran).With("@owner", ccpId), ref err) < 0)
            return false;
        foreach (DataRecord rec in records.Values)
        {
            long id = 0;
            IDbCommand cmd = SqlMacros.QueryCommand("insert into client_ccp_records(owner,code,value) values(@owner,@code,@value);SELECT LAST_INSERT_ID();", conn, tran);
            // The text of Value is what is stored, so a null object is written as "".
            if (!Record.InsertRow(cmd.With("@owner", ccpId).With("@code", rec.Code).With("@value", rec.Value), ref id, ref err))
                return false;
            // The record takes its new database id, so ids read by Load are replaced after each
            // save.
            rec.Id = (uint)id;
            rec.Owner = ccpId;
        }
        return true;
    }
}
