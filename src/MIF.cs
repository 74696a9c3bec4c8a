/*
 * A MIF letter body stored in the mif table. The constructor fills header fields from a client.
 * Boxes ticked on the form are kept as a string of key letters in c_checks, which CCheck reads
 * back.
 */
using System;
using System.Linq;
using Sql;
using Common;

public class MIF : IdObject<MIF>
{
    public override uint GetHistoryType()
    {
        return (uint)History.Types.MIF;
    }

    public MIF()
    { }
    protected override string DBTable()
    {
        return "mif";
    }

    /// <summary>
    /// CheckTitles and CheckKeys pair up by index, nine entries each. The keys skip the letter I,
    /// so index 8, "FYI", has key 'J'.
    /// </summary>
    public static string[] CheckTitles = new string[] { "Recommendation for Change in Service", "Change in frequency/units SOURCE", "Approved by SCM or PM", "Change in Member's financial status", "Change of Phisician/Case Manager", "Hospitalization", "Other", "Service not delivered", "FYI" };
    public static char[] CheckKeys = "ABCDEFGHJ".ToCharArray();
    public enum Types { Initial = 1, Change = 2, Discharge=3, FYI=4 };
    public enum WayDir { ToProvider=0, FromProvider=1};

    /// <summary>
    /// Copies the member name as "Last, First", the Medicaid number and the case manager name (null
    /// when there is none) from the client. The direction is FromProvider, and c_checks
    /// starts empty.
    /// </summary>
    public MIF(Client c, DateTime date, Types type) 
    {
        set("date", new DTime(date));
        set("client", c.Id);
        set("member", string.Format("{0}, {1}", c.LastName, c.FirstName));
        set("medicaid", c.get("Medicaid"));
        set("cmname", c.CaseManager == null ? null : c.CaseManager.getString("Name"));
        set("type", (uint)type);
        set("serviceType",6);
        set("direction", (int)WayDir.FromProvider);
        set("resp", 1);
        set("c_checks", "");
        set("provider", Company.SELRABEXName);
        
    }
    public  Types Type { get { return (Types)getUInt("type"); } }
    /// <summary>
    /// An index outside the key table returns false instead of throwing.
    /// </summary>
    public bool CCheck(int index)
    {
        if (index >= 0 && index < CheckKeys.Length)
        {
            return CCheck(CheckKeys[index]);
        }
        return false;
    }
    /// <summary>
    /// True when the key letter appears anywhere in c_checks, so "ACJ" reports boxes A, C and J. A
    /// null column reports none.
    /// </summary>
    public bool CCheck(char c)
    {
        object o = get("c_checks");
        if( o != null && (o as string).Contains(c)) return true;
        return false;
    }
}
