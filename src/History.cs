/*
 * Names the kinds of objects whose changes are tracked and turns a stored change record into
 * readable text. The Types numbers are what each record class returns as its history type, and
 * what DefaultDecoder compares ObjectType against. NameDict maps those numbers back to enum names
 * for display.
 */
using System;
using System.Collections.Generic;
using Common;
using CMN;

public class History
{
    /// <summary>
    /// Filled once on first access to NameDict and reused afterwards.
    /// </summary>
    private static Dictionary<uint, string> nd = null;

    /// <summary>
    /// Built lazily from the enum, so an added Types member appears here under its enum name; for
    /// example, 7 maps to "Letter".
    /// </summary>
    public static Dictionary<uint, string> NameDict
    {
        get
        {
            if(nd==null)
            {
                nd = new Dictionary<uint, string>();
                foreach (Types t in Enum.GetValues(typeof(Types)))
                {
                    nd.Add((uint)t, t.ToString());
                }
                
            }
            return nd;
        }
    }
    /// <summary>
    /// Each number must stay unique, because NameDict adds them as dictionary keys and a repeated
    /// value would throw.
    /// </summary>
    public enum Types
    {
        User = 1,
        Client = 2, 
        Employee = 3,
        SELRABEXVisit = 4,
        RNVisit = 5,
        EMPVisit = 6,
        Letter = 7,
        MIF = 8,
        CCNF = 9,
        MedProfile = 10,
        MedProfileRecord = 11,
        Program = 12,
        Enroll = 13,
        CCP = 14,
        Schedule = 15,
        ScheduleLine = 16,
        Diagnosis = 17,
        DiagnosisRecord = 18
    }
    public class DefaultDecoder : HistoryRecord.DefaultDecoder
    {
       public DefaultDecoder(uint[] types, string title)
          : base(types, title)
        { }

       /// <summary>
       /// The obj_value column holds name&lt;=&gt;value pairs separated by &lt;;&gt;. Those markers
       /// become ": " and line breaks, so "Status&lt;=&gt;Active&lt;;&gt;Units&lt;=&gt;4" prints
       /// "Status: Active" and "Units: 4" on two lines. Client, Schedule and ScheduleLine records
       /// get the client's full name on top, looked up by the record's object id. SELRABEXVisit
       /// records get the text alone, every other type starts with the raw id, and a null record
       /// gives an empty string.
       /// </summary>
       public override string Text(HistoryRecord item)
        {
            string s = "";
            if (item != null)
            {
                uint id = item.ObjectId;

                string ret = item.getString("obj_value").Replace("<=>", ": ").Replace("<;>", "\n");

                switch (item.ObjectType)
                {
                    case (uint)History.Types.Client:
                        s += "Client:" + Client.Get(id).FullName + "\n";
                        s += ret + "\n";
                        break;
                    case (uint)History.Types.SELRABEXVisit:
                        s += ret + "\n";
                        break;
                    case (uint)History.Types.Schedule:
                    case (uint)History.Types.ScheduleLine:
                        s += "Client:" + Client.Get(id).FullName + "\n";
                        s += ret  + "\n";
                         break;
                    default:
                        s += "id: "+id+"\n";
                    s += ret;
                        break;
                }
            }
            return s;
        }
    }
}
