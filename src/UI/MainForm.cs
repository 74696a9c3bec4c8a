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
            // This needs CMN.User.Current to be set before the main form is built.
            Text = "Day Care - " + CMN.User.Current.Name;
            ClientSize = new Size(960, 400);
            StartPosition = FormStartPosition.CenterScreen;
            MainMenuStrip = menu;
            Controls.Add(menu);
            add("Clients", (s, e) => new ClientsForm().Show());
            // The "name:Comment" spec shows the comments table's name column under the header
            // "Comment".
            add("Comments", (s, e) => new CommentsForm(new TableFormat("comments", "Comments", "name:Comment")).ShowDialog());
            add("Reports", (s, e) => new ReportsForm().ShowDialog(this));
            add("Billing", (s, e) => new SYRETIA.BillingForm().Show());
            // The dialog lists employees in name order and returns if it is cancelled or nothing
            // is chosen. Every listed employee is added to the form in that order before the first
            // chosen one is loaded.
            add("Employees", (s, e) => { Employee.List_t l = Employee.NameOrdered(Employee.AllEmployees()); Utils.Dialog.AskItemList a = new Utils.Dialog.AskItemList(l.ToArray(), "Id", "FullName"); if (a.ShowDialog() != DialogResult.OK || a.Values.Length == 0) return; EmployeeForm f = new EmployeeForm(); l.ForEach(x => f.AddEmployee(x.Id)); f.LoadEmployee((a.Values[0] as Employee).Id); f.Show(); });
            // The notebook opens on today's date with a null second argument.
            add("Notebook", (s, e) => new SELRABEX.ClientNoteBookForm(DateTime.Today, null).Show());
            add("Report Notes", (s, e) => ReportNotes.Edit());
            add("Member Versions", (s, e) => new SELRABEX.MemberVersionsForm().Show());
            add("Export", (s, e) => SELRABEX.DataTransferCommands.Export());
            add("Import", (s, e) => SELRABEX.DataTransferCommands.Import());
        }

        private void add(string text, EventHandler click)
        {
            // Each menu item gets only its text and click handler, with no image.
            menu.Items.Add(new ToolStripMenuItem(text, null, click));
        }
    }
}
