/*
 * Shows one case manager's clients against year-and-code columns, filled from MemberVersion
 * records, and lets the user edit, delete or print the entries. Load caches all clients, loads the
 * records and builds columns named c_year_code. RefreshClients then adds one row per client, and a
 * manager change or the inactive toggle rebuilds the rows from those columns. A double-click opens
 * a record dialog; its result is saved or deleted, then written back to both the cell and
 * MemberVersion's list. The nested Report turns the grid into landscape print pages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SELRABEX
{
    public partial class MemberVersionsForm : Form
    {
        public MemberVersionsForm()
        {
            InitializeComponent();
            // Binding the DataSource raises SelectedIndexChanged; the flag stops RefreshClients
            // from running before Load has built the columns and the client cache.
            blocksignal = true;
            cobManagers.DataSource = CaseManager.CaseManagers;
            cobManagers.DisplayMember = "Name";
            cobManagers.ValueMember = "Id";
            blocksignal = false;
        }

        /// <summary>
        /// Codes become columns in this order for each year, and cells find their code again by
        /// splitting the column name.
        /// </summary>
        public static string[] Codes = new string[] { "CP","MV", "F5588", "DMA"};

        private void cobManagers_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!blocksignal) 
            {
                RefreshClients();
            }
        }

        private bool blocksignal = false;
        /// <summary>
        /// Full client list refilled in Load; it is read only when Show Inactive is checked.
        /// </summary>
        private Client.List_t clist = new Client.List_t();

        /// <summary>
        /// With Show Inactive checked, rows start from the cached full list; otherwise they start
        /// from clients active today. Only clients whose case manager Id matches the selected
        /// manager are kept, so no rows appear when no manager is selected.
        /// </summary>
        private void RefreshClients() 
        {
            gvTable.Rows.Clear();
            CaseManager manager = cobManagers.SelectedItem as CaseManager;
            Client.List_t ms = new Client.List_t();
            if (chkInactive.Checked)
            {
                ms.AddRange(clist);
            }
            else
            {
                ms = Client.ActiveClients(DateTime.Now.Date);
            }
            foreach (Client c in ms)
            {
                if (manager == null) continue;
                if (c.CaseManager == null) continue;
                if (c.CaseManager.Id != manager.Id) continue;
                int row = gvTable.Rows.Add();
                gvTable.Rows[row].Tag = c;
                gvTable.Rows[row].Cells["cName"].Value = c.FullName;
                for (int i = 0; i < gvTable.Columns.Count; i++)
                {
                    // Only generated columns are named c_year_code, so cName is skipped; a name
                    // like c_<year>_CP splits into c, the year and CP.
                    if (!gvTable.Columns[i].Name.StartsWith("c_")) continue;
                    string[] cc = gvTable.Columns[i].Name.Split('_');
                    uint year = Convert.ToUInt32(cc[1]);
                    string code = cc[2];
                    MemberVersion mv = MemberVersion.Get(c.Id, year, code);
                    // Text is date, dash, text; trimming spaces and dashes drops the dash when
                    // Text is empty, and a missing record gives an empty cell.
                    gvTable.Rows[row].Cells[i].Value = (
                        (mv == null ? "" : DTime.ToMMddyyyy(mv.Date, "/") + "-" + mv.Text) + " ").Trim(' ', '-');
                    // Green marks a record with a database Id; unsaved or missing ones are gray.
                    gvTable.Rows[row].Cells[i].Style.ForeColor =
                        mv != null && mv.Id > 0 ? Color.DarkGreen : Color.Gray;
                }
            }
        }

        private void MemberVersionsForm_Load(object sender, EventArgs e)
        {
            clist.Clear();
            clist.AddRange(Client.AllClients());
            // Records are loaded before RefreshClients, which reads them through
            // MemberVersion.Get.
            MemberVersion.Load(DBUtils.OpenConnection);
            gvTable.Columns.Clear();
            gvTable.Rows.Clear();
            DataGridViewColumn col = new DataGridViewTextBoxColumn();
            col.HeaderText = "Name";
            col.Name = "cName";
            col.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            gvTable.Columns.Add(col);
            // Counting down puts the oldest year first: with current year Y, columns go Y-2, then
            // Y-1, then Y, each with the codes in Codes order.
            for (int i = 2; i >= 0; i--)
            {
                int year = DateTime.Now.Year - i;
                foreach (string code in Codes)
                {
                    // DMA columns are created only for years at or before 2009.
                    if (year > 2009 && code == "DMA") continue;
                    col = new DataGridViewTextBoxColumn();
                    col.HeaderText = year.ToString() + " : " + code;
                    col.Name = "c_" + year + "_" + code;
                    gvTable.Columns.Add(col);
                }
            }
            RefreshClients();
        }

        private void Edit(int row, int col)
        {
            // Header clicks report index -1 and are ignored; so is the name column, because only
            // c_ columns map to a year and code.
            if (row < 0 || col < 0) return;
            DataGridViewCell cell = gvTable.Rows[row].Cells[col];
            if (!gvTable.Columns[col].Name.StartsWith("c_")) return;
            string[] cc = gvTable.Columns[col].Name.Split('_');
            uint year = Convert.ToUInt32(cc[1]);
            string code = cc[2];
            // The row Tag holds the Client set in RefreshClients, and that client's Id keys the
            // record.
            Client client = gvTable.Rows[row].Tag as Client;
            MemberVersionRecordForm frm = new MemberVersionRecordForm(client.Id, year, code);
            frm.Location = cell.ContentBounds.Location;
            DialogResult rc = frm.ShowDialog();
            // OK saves the dialog's record. Only if the save succeeds is the cell updated, in the
            // same format as RefreshClients, and the record added to MemberVersion's list.
            if (rc == DialogResult.OK)
            {
                MemberVersion mv = frm.Record;
                if (mv.DBSaveMessage(DBUtils.OpenConnection))
                {
                    cell.Value = (DTime.ToMMddyyyy(mv.Date, "/") + "-" + mv.Text + " ").Trim(' ', '-');
                    cell.Style.ForeColor = mv.Id > 0 ? Color.DarkGreen : Color.Gray;
                    MemberVersion.Add(mv);
                }
            }
            else if (rc == DialogResult.Abort)
            {
                MemberVersion mv = frm.Record;
                if (mv != null && mv.Id > 0 && mv.DBDeleteMessage(DBUtils.OpenConnection))
                {
                    cell.Value = "";
                    MemberVersion.Remove(mv);
                }
            }
        }

        private void gvTable_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            Edit(e.RowIndex, e.ColumnIndex);
        }

        private void gvTable_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        private void chkInactive_CheckedChanged(object sender, EventArgs e)
        {
            RefreshClients();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            CaseManager manager = cobManagers.SelectedItem as CaseManager;
            // The selected manager's name heads each printed page; with no manager selected, the
            // heading shows an empty name.
            Report report = new Report(gvTable, manager == null ? "" : manager.Name);
            report.Preview();
        }

        /// <summary>
        /// Print document built from the live grid's displayed values, so it follows the current
        /// filter and any edits.
        /// </summary>
        private class Report : PrintVersion1.Document
        {
            System.Windows.Forms.DataGridView tbl_ = null;
            string cm_ = "";

            public Report(System.Windows.Forms.DataGridView tbl, string cm)
            {
                tbl_ = tbl;
                cm_ = cm;
            }

            public override void Create()
            {
                Landscape = true;
                this.Pages.Clear();
                PrintVersion1.Page page = null;
                PrintVersion1.Style style = new PrintVersion1.Style("fontSize:8");
                foreach (DataGridViewRow row in tbl_.Rows)
                {
                    // A new page starts at rows 0, 25, 50 and so on, so row 24 stays on page one
                    // and row 25 begins page two.
                    if (row.Index == 0 || row.Index % 25 == 0)
                    {
                        page = AddPage();
                        // Table row 0 is the title spanning all grid columns, and row 1 holds the
                        // headers.
                        page.Table.Add(0, 0, "Case Manager: " + cm_, tbl_.Columns.Count, style.Bold.Size(12));
                        page.Table.DefaultColumnSizePolicy = PrintVersion1.Table.Column.SizePolicy.WidthCoefficient;
                        page.Table.AddColumns(0);
                        page.Table.Columns[0].Width = 1.5f;
                        int col = 0;
                        for (int c = 0; c < tbl_.Columns.Count; c++)
                        {
                            // Columns whose header contains the current year minus 2 are left out;
                            // the same test in the data loop keeps headers and cells aligned.
                            if (tbl_.Columns[c].HeaderText.Contains((DateTime.Now.Year - 2).ToString())) continue;
                            page.Table.Add(col, 1, tbl_.Columns[c].HeaderText);
                            page.Table.GetCellStyle(col, 1).outerBorderWidth_ = 0.01f;
                            col++;
                        }
                        // A trailing blank column with its own width coefficient follows the data,
                        // and each data row gets one space in it.
                        page.Table.Add(col, 1, "                                  .");
                        page.Table.GetCellStyle(col, 1).outerBorderWidth_ = 0.01f;
                        page.Table.SetColumnWidth(PrintVersion1.Table.Column.SizePolicy.WidthCoefficient, new int[] { col });
                    }
                    // Data rows are appended after the rows already on this page, so the first one
                    // lands at row 2, below the title and headers.
                    int rr = page.Table.Rows.Count;
                    int cc = 0;
                    for (int c = 0; c < tbl_.Columns.Count; c++)
                    {
                        if (tbl_.Columns[c].HeaderText.Contains((DateTime.Now.Year - 2).ToString())) continue;
                        page.Table.Add(cc, rr, row.Cells[c].Value, style);
                        page.Table.GetCellStyle(cc, rr).outerBorderWidth_ = 0.01f;
                        cc++;
                    }
                    page.Table.Add(cc, rr, " ", style);
                    page.Table.GetCellStyle(cc, rr).outerBorderWidth_ = 0.01f;
                }
            }
        }
    }
}
