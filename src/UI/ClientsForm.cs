/*
 * ClientsForm: the list of the clients in the cache, in name order. In SelectMode a double-click
 * or OK returns the chosen client in ClientId; otherwise a double-click opens the client's edit
 * form, stepping through the listed clients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace UI
{
    public class ClientsForm : Form
    {
        private ListView list = new ListView();
        private Button btnOK = new Button();
        private Button btnCancel = new Button();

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
            buttons.Controls.Add(btnCancel);
            buttons.Controls.Add(btnOK);

            Controls.Add(list);
            Controls.Add(buttons);
            CancelButton = btnCancel;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            btnOK.Visible = SelectMode;
            btnCancel.Text = SelectMode ? "Cancel" : "Close";
            foreach (Client c in Client.AllClients().OrderBy(c => c.LastName).ThenBy(c => c.FirstName))
            {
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
        /// Opens the client's edit form; Prior and Next step through the listed clients.
        /// </summary>
        private void OpenClientForm(List<uint> ids, uint id)
        {
            ClientForm f = new ClientForm();
            foreach (uint i in ids)
                f.AddClient(i);
            if (f.LoadClient(id))
                f.Show();
            else
                MessageBox.Show("The client form cannot be opened (clientform.xml).");
        }
    }
}
