/*
 * The main window: a menu with an item for each screen of the program.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UI
{
    public class MainForm : Form
    {
        private MenuStrip menu = new MenuStrip();

        public MainForm()
        {
            Text = "Day Care - " + CMN.User.Current.Name;
            ClientSize = new Size(640, 400);
            StartPosition = FormStartPosition.CenterScreen;
            MainMenuStrip = menu;
            Controls.Add(menu);
            add("Clients", (s, e) => new ClientsForm().Show());
            add("Comments", (s, e) => new CommentsForm(new TableFormat("comments", "Comments", "name:Comment")).ShowDialog());
            add("Reports", (s, e) => new ReportsForm().ShowDialog(this));
            add("Member Versions", (s, e) => new SELRABEX.MemberVersionsForm().Show());
        }

        private void add(string text, EventHandler click)
        {
            menu.Items.Add(new ToolStripMenuItem(text, null, click));
        }
    }
}
