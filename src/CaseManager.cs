/*
 * The case managers of the clients (table case_managers), loaded once with the other lists.
 */
using System.Data;
using System.Linq;
using Sql;

/// <summary>
/// Rows of case_managers, kept in one static list that every lookup below searches.
/// </summary>
public class CaseManager : IdObject<CaseManager>
{
    private static List_t managers_ = new List_t();

    protected override string DBTable()
    {
        return "case_managers";
    }

    public static List_t CaseManagers { get { return managers_; } }

    public static bool LoadCaseManagers(IDbConnection conn, IDbTransaction tran)
    {
        List_t list = new List_t();
        bool ok = LoadList(SqlMacros.QueryCommand("select * from case_managers order by name", conn, tran), list);
        // The new list replaces the old one only after LoadList returns, and it replaces it even
        // when LoadList returns false.
        managers_ = list;
        return ok;
    }

    public static CaseManager Find(uint id)
    {
        // A linear search by id; it gives null when no manager has that id, which FindName turns
        // into an empty string.
        return managers_.FirstOrDefault(m => m.Id == id);
    }

    public static string FindName(uint id)
    {
        CaseManager m = Find(id);
        return m == null ? "" : m.Name;
    }

    public string Name { get { return getString("Name"); } }
    public string Phone { get { return getString("Phone"); } }
    public string PhoneExt { get { return getString("PhoneExt"); } }
    public string Fax { get { return getString("Fax"); } }

    public override string ToString()
    {
        return Name;
    }
}
