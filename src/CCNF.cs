/*
 * CCNF: the body of a CCNF letter, a row of the ccnf table. Flags ticked on the form are kept as
 * key characters in c_checks; the values of the native form that have no column of their own are
 * kept in data as alternating names and values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sql;

public class CCNF : IdObject<CCNF>
{
    public enum Types { Initial = 1, Cancellation = 2 };

    public override uint GetHistoryType()
    {
        return (uint)History.Types.CCNF;
    }

    protected override string DBTable()
    {
        return "ccnf";
    }

    public CCNF()
    { }

    public CCNF(Client c, DateTime date, Types type)
    {
        set("date", new DTime(date));
        set("client", c.Id);
        set("type", (uint)type);
        set("version", 0);
        set("c_checks", "");
        foreach (string n in new string[] { "c_date", "d_date", "comment", "e_text", "d_text", "data" }) set(n, null);
    }

    public Types Type { get { return (Types)getUInt("type"); } }

    public int Version
    {
        get { return getInt("version"); }
        set { set("version", value); }
    }

    /// <summary>
    /// The columns of the record, but the keys and the packed data, go to the native form's values.
    /// </summary>
    public void ExportToNative(CMN.Record record)
    {
        foreach (KeyValuePair<string, object> p in DbValues)
        {
            if (p.Key != "letter" && p.Key != "data") record[p.Key] = p.Value;
        }
    }

    /// <summary>
    /// A native value whose name is a column is set there; the others are kept in data.
    /// </summary>
    public void ImportFromNative(CMN.Record record)
    {
        List<object> pairs = new List<object>();
        foreach (KeyValuePair<string, object> p in record)
        {
            if (p.Key == "letter" || p.Key == "data" || p.Key == "id") continue;
            if (DbValues.ContainsKey(p.Key)) set(p.Key, p.Value);
            else { pairs.Add(p.Key); pairs.Add(p.Value); }
        }
        set("data", CMN.Utils.PackTypeObjectList(pairs.ToArray()));
    }
}
