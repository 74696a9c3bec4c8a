/*
 * Keeps every nurse row in one static list that LoadList replaces wholesale, and answers lookups
 * by id with a linear scan of that list.
 */
using System.Data;
using Sql;

public class Nurse : IdObject<Nurse>
{
    private static BaseObject<Nurse>.List_t nurses_ = new BaseObject<Nurse>.List_t();
    /// <summary>
    /// Returns an empty string when no loaded nurse has the id.
    /// </summary>
    public static string FindName(uint id)
    {
        foreach (Nurse n in nurses_)
            if (n.Id == id)
                return n.Name;
        return "";
    }
    /// <summary>
    /// Returns null when no loaded nurse has the id.
    /// </summary>
    public static Nurse Find(uint id)
    {
        foreach (Nurse n in nurses_)
            if (n.Id == id)
                return n;
        return null;
    }
    public static BaseObject<Nurse>.List_t Nurses
    {
        get
        {
            return nurses_;
        }
    }
    public static bool LoadList(IDbConnection conn, IDbTransaction tran)
    {
        nurses_ = new BaseObject<Nurse>.List_t();
        return BaseObject<Nurse>.LoadList(SqlMacros.QueryCommand("select * from nurse", conn, tran), nurses_);
    }

    public override bool InitMembers(IDbConnection conn, IDbTransaction tran)
    {
        return true;
    }

    public override bool Read(IDataReader r)
    {
        return ReadAllMembers(r);
    }

    public string Name
    {
        get
        {
            return getString("name");
        }
    }
    public uint UserId { get { return getUInt("userId"); } }
    /// <summary>
    /// Builds an unsaved placeholder with id 0 and the given name. It is never added to the shared
    /// list, so Find and FindName do not see it.
    /// </summary>
    public static Nurse NullNurse(string name)
    {
        Nurse n = new Nurse();
        n.id_ = 0;
        n.set("name",name);
        return n;
    }
}
