/*
 * The program's database connection: one shared connection to the MySQL-dialect server named
 * in config.cfg (server, database, password), opened on first use and reopened when closed.
 */
using System.Data;
using MySqlConnector;

public static class DBUtils
{
    public static string Server = "127.0.0.1";
    public static string DataBase = "daycare";
    public static string Password = "";
    public static string User = "daycare";

    private static MySqlConnection conn_ = null;

    public static string ConnectionString(string database)
    {
        MySqlConnectionStringBuilder b = new MySqlConnectionStringBuilder();
        b.Server = Server;
        b.Database = database;
        b.UserID = User;
        b.Password = Password;
        b.SslMode = MySqlSslMode.None;
        b.ConvertZeroDateTime = true;
        b.AllowUserVariables = true;
        b.CharacterSet = "utf8mb4";
        return b.ConnectionString;
    }

    /// <summary>
    /// The shared connection; it throws when the server cannot be reached.
    /// </summary>
    public static IDbConnection OpenConnection
    {
        get
        {
            if (conn_ == null || conn_.State != ConnectionState.Open)
            {
                if (conn_ != null) conn_.Dispose();
                conn_ = new MySqlConnection(ConnectionString(DataBase));
                conn_.Open();
            }
            return conn_;
        }
    }

    public static IDbTransaction BeginTransaction(IDbConnection conn)
    {
        return conn.BeginTransaction();
    }

    /// <summary>
    /// Closes the shared connection; the next use opens a new one.
    /// </summary>
    public static void Close()
    {
        if (conn_ != null) conn_.Dispose();
        conn_ = null;
    }
}
