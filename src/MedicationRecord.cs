/*
 * Represents one entry of a client's medication profile in client_medprofile_entry, holding name,
 * dose, route, comment and a control flag. Separately, LoadAll fills three static pick lists from
 * the medication, drugdose and frequency tables. Entries can be deleted by owner, copied value by
 * value, and loaded into lists grouped by owner.
 */
using System.Collections.Generic;
using System.Data;
using CMN;
using Sql;

public class MedicationRecord : IdObject<MedicationRecord>
{
    public static List<string> Medications = new List<string>();
    public static List<string> DrugDose = new List<string>();
    public static List<string> Frequency = new List<string>();

    public static bool LoadAll(IDbConnection conn)
    {
        // All three lists are cleared first and filled only after every query succeeds, so any
        // failure returns false with all three left empty.
        Medications.Clear();
        DrugDose.Clear();
        Frequency.Clear();
        var medicationRows = new DBItem<DBRecord.Item>.List_t();
        var doseRows = new DBItem<DBRecord.Item>.List_t();
        var frequencyRows = new DBItem<DBRecord.Item>.List_t();
        // Each query drops null and empty names and returns every distinct name once, sorted by
        // name.
        if (!DBItem<DBRecord.Item>.LoadList(DB.Select("select distinct name from medication where not name is null and not name='' order by name", Adapt.Open), medicationRows))
            return false;
        if (!DBItem<DBRecord.Item>.LoadList(DB.Select("select distinct name from drugdose where not name is null and not name='' order by name", Adapt.Open), doseRows))
            return false;
        if (!DBItem<DBRecord.Item>.LoadList(DB.Select("select distinct name from frequency where not name is null and not name='' order by name", Adapt.Open), frequencyRows))
            return false;
        foreach (var n in medicationRows)
            Medications.Add(n.getString("name"));
        foreach (var n in doseRows)
            DrugDose.Add(n.getString("name"));
        foreach (var n in frequencyRows)
            Frequency.Add(n.getString("name"));
        return true;
    }
    public override uint GetHistoryType()
    {
        return (uint)History.Types.MedProfileRecord;
    }
    public static bool DeleteByOwner(uint owner, IDbConnection conn, IDbTransaction tran, ref string err)
    {
        // Owner 0 means nothing to delete, so success is reported without touching the database.
        if (owner == 0)
            return true;
        var delSQL = "delete from client_medprofile_entry where owner = " + owner;
        // Any count of zero or more is success, so deleting no rows still returns true.
        return DeleteRows(SqlMacros.QueryCommand(delSQL, conn, tran), ref err) >= 0;
    }
    protected override string DBTable()
    {
        return "client_medprofile_entry";
    }

    public MedicationRecord Copy()
    {
        var crec = new MedicationRecord();
        copy(DbValues, crec.DbValues, null);
        return crec;
    }

    public MedicationRecord() { }

    public MedicationRecord(string name,string dose,string route,string comment,bool control)
    {
        set("name", name);
        set("dose", dose);
        set("route", route);
        set("comment", comment);
        set("control", control ? 1 : 0);
    }

    public string Name { get { return getString("name"); } }    
    public string Comment { get { return getString("comment"); } }    
    public bool Control { get { return getBool("control"); } }    
    public string Dose { get { return getString("dose"); } }    
    public string Route { get { return getString("route"); } }

    public static bool Load(IDbConnection conn, Dictionary<uint, List_t> records)
    {
        records.Clear();
        var lst = new List_t();
        // Rows come sorted by owner then name, so each owner's list below is in name order.
        var ok = LoadList(SqlMacros.QueryCommand("select * from client_medprofile_entry order by owner,name", conn, null), lst);
        if (ok)
        {
            foreach (var mrec in lst)
            {
                var owner = mrec.getUInt("owner");
                if (!records.ContainsKey(owner))
                    records[owner] = new List_t();
                records[owner].Add(mrec);
            }
        }
        return ok;
    }
}
