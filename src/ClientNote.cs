/*
 * Maps client_notes rows to note objects, each tagged with a uid drawn from one shared Random, and
 * loads the notes dated within an inclusive range, optionally for one client.
 */
using System;
using System.Data;
using Sql;

public class ClientNote : IdObject<ClientNote>
{
    private static Random rnd = new Random();

    public int UID { get { return getInt("uid"); } }

    protected override string DBTable()
    {
        return "client_notes";
    }

    public ClientNote()
    {
        // Only when uid still reads as 0 does the default constructor assign a random non-negative
        // value.
        if(UID==0)
            set("uid",rnd.Next());
    }

    public ClientNote(uint client,DateTime date)
    {
        set("client",client);
        set("date",new DTime(date));
        set("uid",rnd.Next());
    }
    public string Text { get {return getString("text");} }
    /// <summary>
    /// The time of day is dropped, so notes compare by calendar day.
    /// </summary>
    public DateTime Date { get { return getDate("date").Date; } }
    public uint ClientId { get { return getUInt("client"); } }

    public static bool Load(DateTime from, DateTime to, uint client, IDbConnection conn, List_t result)
    {
        var sql = "select * from client_notes where date >= {0} and date <= {1} ";
        sql = string.Format(sql, SqlMacros.SqlValue(from), SqlMacros.SqlValue(to));
        // Client 0 adds no filter, so notes of every client are returned.
        if (client != 0) {
            sql += " and client = "+client;
        }
        sql += " order by date, client,id ";
        return LoadList(SqlMacros.QueryCommand(sql, conn, null), result);
    }
}
