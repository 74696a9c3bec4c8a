/*
 * Caches ICD codes from the icd9 table in a static dictionary keyed by code, used by diagnosis
 * records to look up names and descriptions.
 */
using System.Collections.Generic;
using System.Data;
using CMN;

public class ICDCode : DBItem<ICDCode>
{
    public string Code
    {
        get { return getString("code"); }
        set { set("code", value); }
    }

    public string Description
    {
        get { return getString("description"); }
        set { set("description", value); }
    }

    public string FullName
    {
        // For example code "A1" with description "Fever" gives "A1 - Fever".
        get { return string.Format("{0} - {1}", Code, Description); }
    }
    private static Dictionary<string, ICDCode> codes_ = null;

    public static ICDCode Get(string code)
    {
        // Needs a successful LoadCodes or a Clear first, as both leave codes_ non-null; a missing
        // code gives null.
        return codes_.ContainsKey(code) ? codes_[code] : null;
    }

    public static bool LoadCodes(IDbConnection conn, IDbTransaction tran)
    {
        // Left null when the load fails.
        codes_ = null;
        var lst = new List_t();
        if (LoadList(DB.Select("select * from icd9", conn), lst))
        {
            codes_ = new Dictionary<string, ICDCode>();
            foreach (var d in lst)
            {
                // Dictionary.Add throws if two rows share a code.
                codes_.Add(d.Code, d);
            }
            return true;
        }
        return false;
    }

    public static void Clear()
    {
        codes_ = new Dictionary<string, ICDCode>();
    }

    public static Dictionary<string, ICDCode> Codes
    {
        get { return codes_; }
    }
}
