/*
 * The test database: daycare_test (or the name in DAYCARE_TEST_DB) on the local server that
 * db/start.sh runs, made anew from db/schema.sql and db/seed.sql for each test that asks for it;
 * its billing database (the name + "_billing") from db/billing.sql.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using MySqlConnector;

public static class TestDb
{
    static TestDb()
    {
        Global.Config.Path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../config.cfg");
        Global.Config.Reconfig();
        DBUtils.DataBase = Name;
        Client.Init();
    }

    public static readonly string Name = Environment.GetEnvironmentVariable("DAYCARE_TEST_DB") ?? "daycare_test";

    /// <summary>
    /// Makes the test database anew, signs in the seed user and loads the lists.
    /// </summary>
    public static IDbConnection Reset(params string[] extraSql)
    {
        DBUtils.Close();
        using (MySqlConnection c = new MySqlConnection(DBUtils.ConnectionString("")))
        {
            c.Open();
            Run(c, string.Format("drop database if exists {0}; create database {0}; use {0};", Name));
            Run(c, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "db/schema.sql")));
            Run(c, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "db/seed.sql")));
            foreach (string sql in extraSql) Run(c, sql);
        }
        IDbConnection conn = DBUtils.OpenConnection;
        CMN.User.LoadUsers("select * from users", conn, null);
        CMN.User.Current = CMN.User.Find("admin");
        Billing.MedicaidProvider.Load(conn, null);
        // Client.ProgramItem keeps the providers it has seen for the life of the program.
        foreach (string f in new[] { "all_", "providers_" })
            typeof(Client.ProgramItem).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        if (!Global.InitDictionaries(conn, null)) throw new Exception(Sql.Record.LastError);
        return conn;
    }

    /// <summary>
    /// Makes the test's billing database (BillingDBUtils.DataBase) anew from db/billing.sql.
    /// </summary>
    public static void ResetBilling(params string[] extraSql)
    {
        using (MySqlConnection c = new MySqlConnection(DBUtils.ConnectionString("")))
        {
            c.Open();
            Run(c, string.Format("drop database if exists {0}; create database {0}; use {0};", BillingDBUtils.DataBase));
            Run(c, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "db/billing.sql")));
            foreach (string sql in extraSql) Run(c, sql);
        }
    }

    public static void Run(IDbConnection c, string sql)
    {
        IDbCommand cmd = c.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    public static object Scalar(string sql)
    {
        IDbCommand cmd = DBUtils.OpenConnection.CreateCommand();
        cmd.CommandText = sql;
        return cmd.ExecuteScalar();
    }
}

/// <summary>
/// The forms need an X display: without DISPLAY the tests start an Xvfb of their own (it picks a
/// free display number) that a shell stops when the test run's process is gone.
/// </summary>
public static class TestDisplay
{
    static Process xvfb_;

    public static void Ensure()
    {
        if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"))) return;
        string sh = "Xvfb -displayfd 3 -nolisten tcp 3>&1 >/dev/null 2>&1 & x=$!; while kill -0 "
            + Process.GetCurrentProcess().Id + " 2>/dev/null; do sleep 1; done; kill $x";
        xvfb_ = Process.Start(new ProcessStartInfo("sh", "-c '" + sh + "'") { UseShellExecute = false, RedirectStandardOutput = true });
        Environment.SetEnvironmentVariable("DISPLAY", ":" + xvfb_.StandardOutput.ReadLine().Trim());
    }
}
