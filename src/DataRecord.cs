/*
 * A coded value of a client's care plan (CCP): the code of the field and its value, stored in
 * client_ccp_records by CCPRecordManager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Sql;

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
        get { return AsObject == null ? "" : Convert.ToString(AsObject, System.Globalization.CultureInfo.InvariantCulture); }
    }

    public DataRecord Copy()
    {
        DataRecord r = new DataRecord(null, Code);
        r.Id = Id;
        r.Owner = Owner;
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
        if (!BaseObject<Row>.LoadList(SqlMacros.QueryCommand("select * from client_ccp_records where owner = @owner", conn).With("@owner", ccpId), list))
            return false;
        foreach (Row r in list)
        {
            DataRecord rec = new DataRecord(r.getString("value"), r.getString("code"));
            rec.Id = r.Id;
            rec.Owner = ccpId;
            records[rec.Code] = rec;
        }
        return true;
    }
}
