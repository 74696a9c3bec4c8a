/*
 * Maps report_notes rows, each covering a date range for one client, and finds the note covering a
 * given day. Load fetches the notes overlapping a period; Get scans a ClientDict_t, which holds,
 * per client, note lists under ascending date keys.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Sql;

public class ReportNote : IdObject<ReportNote>
{
    /// <summary>
    /// SortedList keeps date keys ascending, which lets Get stop early.
    /// </summary>
    public class ClientDict_t : Dictionary<uint,SortedList<DateTime,List_t>> {}

    public static ReportNote Get(uint client,DateTime date,ClientDict_t notes)
    {
        if (notes.ContainsKey(client)) {
            foreach (var dt in notes[client].Keys) {
                // Keys ascend, so the scan stops at the first key later than date and no group
                // from there on is checked.
                if (date < dt)
                    break;
                foreach(var n in notes[client][dt]) {
                    // The first note in key order whose range holds date is returned.
                    if (DTime.IsBetween(date,n.Date,n.DateTo))
                        return n;
                }
            }
        }
        return null;
    }
    protected override string DBTable()
    {
        return "report_notes";
    }

    public ReportNote() { }

    public ReportNote(uint client,DateTime date)
    {
        set("client",client);
        set("date",new DTime(date));
        set("dateto",new DTime(date));
    }
    public string Text { get {return getString("text");} }
    public DateTime Date { get { return getDate("date").Date; } }
    public DateTime DateTo { get { return getDate("dateto").Date; } }
    public uint ClientId { get { return getUInt("client"); } }

    /// <summary>
    /// Loads the notes whose range overlaps the period; both date bounds are inclusive. Client 0
    /// means all clients.
    /// </summary>
    public static bool Load(DateTime from, DateTime to, uint client, IDbConnection conn, List_t result)
    {
        // A note matches when it ends on or after from and starts on or before to; a note spanning
        // days 3 to 10 matches a period of days 5 to 20.
        var sql = "select * from report_notes where dateto >= {0} and date <= {1} ";
        sql = string.Format(sql, SqlMacros.SqlValue(from), SqlMacros.SqlValue(to));
        if (client != 0) {
            sql += " and client = "+client;
        }
        sql += " order by date, client,id ";
        return LoadList(SqlMacros.QueryCommand(sql, conn, null), result);
    }
}
