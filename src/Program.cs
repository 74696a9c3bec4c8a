/*
 * The start of the program: reads config.cfg, opens the database, signs a user in, loads the
 * lists and the clients, and runs the main window. When the database cannot be reached, ExitForm
 * shows why and ends the program.
 */
using System;
using System.Data;
using System.Windows.Forms;

static class Program
{
    [STAThread]
    static void Main()
    {
        Application.EnableVisualStyles();
        Global.Config.Reconfig();
        Client.Init();
        IDbConnection conn;
        try
        {
            conn = DBUtils.OpenConnection;
        }
        catch (Exception e)
        {
            Application.Run(new ExitForm("The database cannot be reached (" + DBUtils.Server + ", " + DBUtils.DataBase + "):\n" + e.Message));
            return;
        }
        if (!CMN.User.LoadUsers("select * from users", conn, null))
        {
            Application.Run(new ExitForm("The users cannot be read:\n" + Sql.Record.LastError));
            return;
        }
        if (new UI.SignInForm().ShowDialog() != DialogResult.OK)
            return;
        if (!Global.InitDictionaries(conn, null))
        {
            Application.Run(new ExitForm("The lists cannot be loaded:\n" + Sql.Record.LastError));
            return;
        }
        Application.Run(new UI.MainForm());
    }
}
