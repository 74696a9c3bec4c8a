/*
 * CCPItemForm: a client's care plans (CCP): the period, the specific medical information and
 * symptoms, and the plan's coded records (code and value).
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace UI
{
    /// <summary>
    /// Edits a client's care plans (Client.CCP); the base form lists them, runs Save and Delete in
    /// a transaction, then calls Keep.
    /// </summary>
    public class CCPItemForm : DatedRecordsForm
    {
        private Client client_;
        /// <summary>
        /// The end date as MM/dd/yyyy; left blank, Build stores a null DateTo.
        /// </summary>
        private TextBox until = new TextBox { Width = 90 };
        private TextBox smi = new TextBox { Multiline = true, Width = 420, Height = 60, ScrollBars = ScrollBars.Vertical };
        private TextBox symp = new TextBox { Multiline = true, Width = 420, Height = 60, ScrollBars = ScrollBars.Vertical };
        /// <summary>
        /// One row per coded record, with code in column 0 and value in column 1; Build reads the
        /// cells by these indexes.
        /// </summary>
        private DataGridView records = new DataGridView { Width = 420, Height = 150, RowHeadersWidth = 24 };

        public CCPItemForm(Client client)
            : base("Care plan: " + client.FullName)
        {
            client_ = client;
            ClientSize = new System.Drawing.Size(800, 480);
            records.Columns.Add("code", "Code");
            records.Columns.Add("value", "Value");
            records.Columns[1].Width = 290;
            Add("Until", until);
            Add("Medical information", smi);
            Add("Symptoms", symp);
            Add("Coded records", records);
        }

        protected override IEnumerable Items()
        {
            return client_.Profile.GetItems(typeof(Client.CCP));
        }

        protected override string ItemText(object item)
        {
            return ((Client.CCP)item).Interval;
        }

        protected override void ShowItem(object item)
        {
            // A null item (New, or an empty list) blanks every field and empties the grid.
            Client.CCP c = item as Client.CCP;
            ShowDate(c == null ? null : c.Date);
            until.Text = c == null ? "" : DTime.ToMMddyyyy(c.DateTo, "/");
            smi.Text = c == null ? "" : c.getString("smi");
            symp.Text = c == null ? "" : c.getString("symp");
            // The rows are cleared first so the previous plan's records don't stay in the grid.
            records.Rows.Clear();
            if (c != null)
                foreach (DataRecord r in c.Records.Values)
                    records.Rows.Add(r.Code, r.Value);
        }

        protected override object Build(object item, DTime date, ref string err)
        {
            // A blank field means no end date, but text that fromMMddyyyy can't parse (null)
            // refuses the whole save on the next check.
            DTime to = until.Text.Trim().Length == 0 ? null : DTime.fromMMddyyyy(until.Text.Trim(), "/");
            if (until.Text.Trim().Length > 0 && to == null)
            {
                err = "Enter the end date as MM/dd/yyyy.";
                return null;
            }
            // Commits the cell still being typed in, so the loop below reads its value.
            records.EndEdit();
            // The edits go into a copy, so the plan in memory is unchanged if the transaction
            // rolls back; the copy keeps the original's Id.
            Client.CCP c = item == null ? new Client.CCP(client_) : ((Client.CCP)item).Copy(true);
            if (item != null) c.Id = ((Client.CCP)item).Id;
            c.Date = date;
            c.DateTo = to;
            c.set("smi", smi.Text);
            c.set("symp", symp.Text);
            // The grid replaces the whole set, so rows removed from the grid are dropped from the
            // plan.
            c.Records.Clear();
            foreach (DataGridViewRow r in records.Rows)
            {
                string code = Convert.ToString(r.Cells[0].Value).Trim();
                // Skips the grid's placeholder row for new entries and any row whose code is
                // blank.
                if (!r.IsNewRow && code.Length > 0)
                    c.SetRecord(code, Convert.ToString(r.Cells[1].Value));
            }
            return c;
        }

        protected override bool Save(object copy, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            return SaveRecord((Client.CCP)copy, conn, tran, ref err);
        }

        /// <summary>
        /// Saves the care plan with its coded records.
        /// </summary>
        public static bool SaveRecord(Client.CCP c, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            // With &&, the coded records are saved only after the plan's own row saved; a false
            // result makes the caller roll back both.
            return c.DBSave(conn, tran, ref err) && CCPRecordManager.Manager.Save(c.Id, conn, tran, c.Records, ref err);
        }

        protected override bool Delete(object item, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            return DeleteRecord((Client.CCP)item, conn, tran, ref err);
        }

        /// <summary>
        /// Deletes the care plan with its coded records.
        /// </summary>
        public static bool DeleteRecord(Client.CCP c, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            // The records are emptied by saving an empty set before the plan row is deleted; if
            // that fails, the plan row isn't deleted.
            return CCPRecordManager.Manager.Save(c.Id, conn, tran, new DataRecord.CodeDict_t(), ref err) && c.DBDelete(conn, tran, ref err);
        }

        protected override void Keep(object old, object copy)
        {
            // Runs only after the commit, swapping the old plan for the saved copy (or just
            // removing it) in the client's profile.
            Replace(client_.Profile, old, copy);
        }
    }
}
