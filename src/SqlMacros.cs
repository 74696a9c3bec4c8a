/*
 * Builds commands on a connection and writes values as SQL literals (MySQL dialect).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

public static class SqlMacros
{
    public static IDbCommand QueryCommand(string sql, IDbConnection conn)
    {
        return QueryCommand(sql, conn, null);
    }

    public static IDbCommand QueryCommand(this string sql, IDbConnection conn, IDbTransaction tran)
    {
        IDbCommand cmd = conn.CreateCommand();
        cmd.CommandText = sql;
        cmd.Transaction = tran;
        return cmd;
    }

    /// <summary>
    /// Adds a parameter to the command and gives the command back.
    /// </summary>
    public static IDbCommand With(this IDbCommand cmd, string name, object value)
    {
        IDbDataParameter p = cmd.CreateParameter();
        p.ParameterName = name;
        p.Value = ToDb(value);
        cmd.Parameters.Add(p);
        return cmd;
    }

    /// <summary>
    /// The value as a parameter takes it: DTime as its DateTime, null as DBNull.
    /// </summary>
    public static object ToDb(object v)
    {
        if (v == null) return DBNull.Value;
        if (v is DTime) return ((DTime)v).Value;
        return v;
    }

    /// <summary>
    /// The value as an SQL literal: NULL, a number, 1/0 for bool, a quoted date or quoted text.
    /// </summary>
    public static string SqlValue(this object v)
    {
        if (v == null || v is DBNull) return "NULL";
        if (v is DTime) v = ((DTime)v).Value;
        if (v is DateTime) return "'" + ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
        if (v is bool) return (bool)v ? "1" : "0";
        if (v is Enum) return Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture);
        if (v is string || v is char)
            return "'" + v.ToString().Replace("\\", "\\\\").Replace("'", "''") + "'";
        if (v is IFormattable) return ((IFormattable)v).ToString(null, CultureInfo.InvariantCulture);
        return SqlValue(v.ToString());
    }

    /// <summary>
    /// An insert of the values into the table, leaving out the names listed in exclude (separated
    /// by spaces).
    /// </summary>
    public static string InsertQuery(string table, Sql.Values values, string exclude)
    {
        string[] ex = (exclude ?? "").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        List<string> names = values.Keys.Where(n => !ex.Contains(n, StringComparer.OrdinalIgnoreCase)).ToList();
        return string.Format("insert into {0}({1}) values({2})", table,
            string.Join(",", names.Select(n => "`" + n + "`").ToArray()),
            string.Join(",", names.Select(n => SqlValue(values[n])).ToArray()));
    }
}
