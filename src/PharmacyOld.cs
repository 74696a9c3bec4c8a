/*
 * Holds pharmacy rows in a static list that is filled on first use. Each row is read through a
 * fixed map from member names to column names, so only those columns are loaded.
 */
using System.Collections.Generic;
using Sql;
using System.Linq;
using System.Data;

public class PharmacyOld : IdObject<PharmacyOld>
{

    /// <summary>
    /// Read passes this map to ReadMembers, and FieldName exposes it, returning an empty string for
    /// an unknown member name.
    /// </summary>
    private static Dictionary<string, string> memberFields = null;

    /// <summary>
    /// Runs once before the type is first used, so the map is ready before any row is read.
    /// </summary>
    static PharmacyOld()
    {
        InitFieldNames();

    }

    private static void InitFieldNames()
    {
        memberFields = new Dictionary<string, string>();

        memberFields.Add("Name", "name");

        memberFields.Add("Phone", "phone");

        memberFields.Add("Fax", "fax");

        memberFields.Add("PhoneExt", "phoneext");
        memberFields.Add("FaxExt", "faxext");
    }

    public static string FieldName(string memberName)
    {
        return memberFields.ContainsKey(memberName) ? memberFields[memberName] : "";
    }

    private static BaseObject<PharmacyOld>.List_t pharmacy_ = null;
    public static bool LoadPharmacys()
    {
        // A new list replaces the old one before loading, so a reload never appends to earlier
        // rows.
        pharmacy_ = new BaseObject<PharmacyOld>.List_t();
        return LoadList<PharmacyOld>("select * from pharmacy", pharmacy_);
    }
    public override bool InitMembers(IDbConnection conn, IDbTransaction tran)
    {
        return true;
    }

    public override bool Read(IDataReader r)
    {
        return ReadMembers(r, memberFields);
    }

    /// <summary>
    /// Triggers the lazy load if needed, and returns null when no pharmacy has the id.
    /// </summary>
    public static PharmacyOld Find(uint id)
    {
        return Pharmacys.FirstOrDefault(p => p.Id == id);
    }

    /// <summary>
    /// Loads on first access; after that, only an explicit LoadPharmacys call refreshes the list.
    /// </summary>
    public static BaseObject<PharmacyOld>.List_t Pharmacys
    {
        get 
        {
            if (pharmacy_ == null) LoadPharmacys();
            return pharmacy_; 
        }
    }
}
