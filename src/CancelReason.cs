/*
 * Caches the rows of cancel_reasons in two static maps that LoadList rebuilds together, one keyed
 * by numeric id and one by the code column. Items loads on first use through Init. The two Find
 * methods only read whatever maps already exist and return null before any load.
 */
using Sql;
using System.Collections.Generic;
using System.Data;
public class CancelReason: IdObject<CancelReason>
{
    private static Dict_t idList_ = null;
    private static Dictionary<string, CancelReason> codeList_ = null;

    private static void Init()
    {
        // Loads only while the id map has never been built, so after the first load a refresh
        // needs an explicit LoadList call.
        if (idList_ == null)
            LoadList(DBUtils.OpenConnection, null);
    }

    public static CancelReason Find(uint id)
    {
        return idList_ != null && idList_.ContainsKey(id) ? idList_[id] : null;
    }

    public static CancelReason Find(string code)
    {
        return codeList_ != null && codeList_.ContainsKey(code) ? codeList_[code] : null;
    }

    public string Code
    {
        get { return getString("code"); }
    }

    public string Name
    {
        get { return getString("name"); }
    }

    public int MCode
    {
        get { return getInt("mcode"); }
    }

    public string FullName
    {
        // For example, Code "X1" and Name "Sick" give "X1 - Sick".
        get { return string.Format("{0} - {1}", Code, Name); }
    }

    public static List_t Items
    {
        get
        {
            Init();
            List_t result = new List_t();
            // Returns a new list on each call, so callers can change it without altering the
            // cached map.
            result.AddRange(idList_.Values);
            return result;
        }
    }

    public static bool LoadList(IDbConnection conn, IDbTransaction tran)
    {
        idList_ = new Dict_t();
        codeList_ = new Dictionary<string, CancelReason>();

        // The code map is built only when LoadDict reports success; if two rows share a code, the
        // one enumerated last wins.
        bool result = LoadDict<CancelReason>(SqlMacros.QueryCommand("select * from cancel_reasons", conn, tran), idList_);

        if (result)
        {
            foreach (CancelReason r in idList_.Values)
            {
                codeList_[r.Code] = r;
            }   
        }

        return result;
    }
}
