/*
 * The special marks a client can carry (table spec_marks), by id.
 */
using System.Collections.Generic;
using System.Data;
using Sql;

public class SpecMark : IdObject<SpecMark>
{
    private static Dict_t marks_ = new Dict_t();

    public static bool Load(IDbConnection conn)
    {
        Dict_t marks = new Dict_t();
        bool ok = LoadDict(SqlMacros.QueryCommand("select * from spec_marks", conn), marks);
        // Swapped in even when the load fails. A failed load leaves an empty set, and FindName
        // then gives "" for every id.
        marks_ = marks;
        return ok;
    }

    public static string FindName(uint id)
    {
        SpecMark m;
        // Unknown ids give "".
        return marks_.TryGetValue(id, out m) ? m.getString("name") : "";
    }
}
