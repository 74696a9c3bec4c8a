/*
 * The billing database: a second database on the same server as the program's, named after it
 * with "_billing" (daycare gives daycare_billing). Each caller opens a connection of its own and
 * closes it.
 */
using System.Data;
using MySqlConnector;

public static class BillingDBUtils
{
    public static string DataBase
    {
        get { return DBUtils.DataBase + "_billing"; }
    }

    public static IDbConnection OpenBillingConnection
    {
        get
        {
            MySqlConnection conn = new MySqlConnection(DBUtils.ConnectionString(DataBase));
            conn.Open();
            return conn;
        }
    }

    public static void CloseBillingConnection(IDbConnection conn)
    {
        conn.Close();
    }
}
