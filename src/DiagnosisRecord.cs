/*
 * Represents a client's diagnosis entry in client_diagnosis_entry, owned by a record id, whose
 * code is resolved through the static ICDCode cache for its name and description. Entries can be
 * deleted by owner, copied value by value, and bulk-loaded into per-owner lists.
 */
using System.Data;
using System.Collections.Generic;
using Sql;

public class DiagnosisRecord : IdObject<DiagnosisRecord>
{
    public override uint GetHistoryType()
    {
        return (uint)History.Types.DiagnosisRecord;
    }
    public static bool DeleteByOwner(uint owner,IDbConnection conn, IDbTransaction tran, ref string err)
    {
        // Owner 0 means nothing to delete, so success is reported without touching the database.
        if (owner == 0)
            return true;
        var delSQL = "delete from client_diagnosis_entry where owner = " + owner;
        // Any count of zero or more is success, so deleting no rows still returns true.
        return DeleteRows(SqlMacros.QueryCommand(delSQL, conn, tran), ref err) >= 0;
    }
    protected override string DBTable()
    {
        return "client_diagnosis_entry";
    }

    public DiagnosisRecord Copy()
    {
        var crec = new DiagnosisRecord();
        copy(DbValues, crec.DbValues, null);
        return crec;
    }

    public ICDCode OriginalCode
    {
        // Needs ICDCode.LoadCodes or ICDCode.Clear to have run, since Get reads the cache
        // directly; an unknown code gives null.
        get { return ICDCode.Get(getString("code")); }
    }

    public string Name
    {
        get { var code = OriginalCode;
                return code == null ? "" : code.FullName;
        }
    }

    public string Description
    {
        get
        {
            var code = OriginalCode;
            return code == null ? "" : code.Description;
        }
    }

    public DiagnosisRecord() { }

    public DiagnosisRecord(string code, bool billing)
    {
        set("billing", billing ? 1 : 0);
        set("code", code);        
    }

    public uint OwnerId { get { return getUInt("owner"); } }
    public bool Billing { get { return getBool("billing"); } }
    public string Code { get { return getString("code"); }
    }

    public static bool Load(IDbConnection conn, Dictionary<uint, List_t> codes)
    {
        codes.Clear();
        var lst = new List_t();
        // Ordering by owner then sort means each owner's list below is filled in sort order.
        var ok = LoadList(SqlMacros.QueryCommand("select * from client_diagnosis_entry order by owner,sort", conn, null), lst);
        if (ok)
        {
            foreach (var drec in lst)
            {
                var owner = drec.OwnerId;
                if (!codes.ContainsKey(owner))
                    codes[owner] = new List_t();
                codes[owner].Add(drec);
            }
        }
        return ok;
    }
}
