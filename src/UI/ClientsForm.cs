/*
 * ClientsForm: the list of the clients in the cache, in name order. In SelectMode a double-click
 * or OK returns the chosen client in ClientId; otherwise a double-click opens the client's edit
 * form, stepping through the listed clients, and New creates a client and opens it there. The
 * signed-in user's saved filter (client_filters), when there is one, narrows the list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace UI
{
    public class ClientsForm : Form
    {
        private ListView list = new ListView();
        private Button btnOK = new Button();
        private Button btnCancel = new Button();
        private Button btnNew = new Button();
        private ClientFilter filter = new ClientFilter();
        private bool filtered = false;

        public bool SelectMode { get; set; }

        /// <summary>
        /// The chosen client, 0 when none.
        /// </summary>
        public uint ClientId { get; private set; }

        public ClientsForm()
        {
            Text = "Clients";
            ClientSize = new System.Drawing.Size(520, 480);
            StartPosition = FormStartPosition.CenterParent;

            list.Dock = DockStyle.Fill;
            list.View = View.Details;
            list.FullRowSelect = true;
            list.MultiSelect = false;
            list.HideSelection = false;
            list.Columns.Add("Name", 240);
            list.Columns.Add("SSN", 110);
            list.Columns.Add("Medicaid", 130);
            list.DoubleClick += (s, e) => choose();

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.AutoSize = true;
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnOK.Text = "OK";
            btnOK.Click += (s, e) => choose();
            btnNew.Text = "New";
            btnNew.Click += (s, e) => newClient();
            buttons.Controls.Add(btnCancel);
            buttons.Controls.Add(btnOK);
            buttons.Controls.Add(btnNew);

            Controls.Add(list);
            Controls.Add(buttons);
            CancelButton = btnCancel;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            btnOK.Visible = SelectMode;
            btnNew.Visible = !SelectMode;
            btnCancel.Text = SelectMode ? "Cancel" : "Close";
            filtered = filter.LoadForUser(DBUtils.OpenConnection, null, CMN.User.Current.Id);
            fill();
        }

        private void fill()
        {
            list.Items.Clear();
            foreach (Client c in Client.AllClients().OrderBy(c => c.LastName).ThenBy(c => c.FirstName))
            {
                if (filtered && !(c.LastName.StartsWith(filter.NameLetter, StringComparison.OrdinalIgnoreCase)
                    && (filter.Programs.Count == 0 || filter.Programs.Contains(c.Program()))))
                    continue;
                ListViewItem item = new ListViewItem(new string[] { c.FullName, c.SSNReport, c.Medicaid });
                item.Tag = c.Id;
                list.Items.Add(item);
            }
        }

        private void choose()
        {
            if (list.SelectedItems.Count == 0)
                return;
            ClientId = (uint)list.SelectedItems[0].Tag;
            if (SelectMode)
            {
                DialogResult = DialogResult.OK;
                return;
            }
            OpenClientForm(list.Items.Cast<ListViewItem>().Select(i => (uint)i.Tag).ToList(), ClientId);
        }

        /// <summary>
        /// Asks the new client's names and SSN and creates the client; Cancel creates nothing.
        /// </summary>
        private void newClient()
        {
            Utils.Dialog.AskTexts dlg = new Utils.Dialog.AskTexts("New client", "First name", "Last name", "SSN");
            if (dlg.ShowDialog(this) != DialogResult.OK)
                return;
            Client c = new Client(dlg.Values[1], dlg.Values[0], dlg.Values[2]);
            IDbConnection conn = DBUtils.OpenConnection;
            IDbTransaction tran = DBUtils.BeginTransaction(conn);
            string reason = "";
            if (c.Create(conn, tran, ref reason))
            {
                tran.Commit();
                Client.Set(c);
                fill();
                OpenClientForm(list.Items.Cast<ListViewItem>().Select(i => (uint)i.Tag).ToList(), c.Id);
            }
            else
            {
                tran.Rollback();
                MessageBox.Show(reason);
            }
        }

        /// <summary>
        /// Opens the client's edit form; Prior and Next step through the listed clients.
        /// </summary>
        private void OpenClientForm(List<uint> ids, uint id)
        {
            ClientForm f = new ClientForm();
            foreach (uint i in ids)
                f.AddClient(i);
            // The list shows the client's edits once the form closes.
            f.FormClosed += (s, e) => fill();
            if (f.LoadClient(id))
                f.Show();
            else
                MessageBox.Show("The client form cannot be opened (clientform.xml).");
        }
    }
}
