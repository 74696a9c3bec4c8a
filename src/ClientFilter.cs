/*
 * Loads one user's saved filter from client_filters into NameLetter and Programs; the date range
 * fields start at the current time and are not read from the row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CMN;

public class ClientFilter
{
    public System.DateTime dateFrom = DateTime.Now;
    public System.DateTime dateTo = DateTime.Now;
    public string NameLetter = "";
    public List<uint> Programs = new List<uint>();

    public bool LoadForUser(IDbConnection conn, IDbTransaction tran, uint user)
    {
        var objdb = new DBObject();
        var ok = Sql.BaseObject<DBObject>.LoadOne(SqlMacros.QueryCommand("select * from client_filters where userId = " + user, conn, tran), ref objdb);
        if (ok)
        {
            NameLetter = objdb.getString("name");
            // Commas and spaces both separate entries and empty ones are dropped, so "1, 2" yields
            // 1 and 2; a non-numeric entry makes Convert.ToUInt32 throw.
            var programs = objdb.getString("program").Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var s in programs)
            {
                Programs.Add(Convert.ToUInt32(s));
            }
        }
        return ok;
    }
}
