/*
 * DatedRecordsForm: the frame of the dialogs that edit a client's dated records (enrollment,
 * program, diagnosis, schedule, medication profile, care plan, TB tests, ER visits): the records
 * on the left, the chosen one's fields on the right, and New / Save / Delete. Save and Delete run
 * in one transaction; the records kept in memory change only once it commits.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

namespace UI
{
    public abstract class DatedRecordsForm : Form
    {
        protected ListBox list = new ListBox();
        protected TextBox date = new TextBox();
        protected Panel editor = new Panel();
        private int y_ = 8;
        private Button btnNew = new Button { Text = "New" };
        private Button btnSave = new Button { Text = "Save" };
        private Button btnDelete = new Button { Text = "Delete" };
        private bool readOnly_ = false;

        private class Entry
        {
            public object Item;
            public string Text;
            public override string ToString() { return Text; }
        }

        protected DatedRecordsForm(string title)
        {
            Text = title;
            ClientSize = new System.Drawing.Size(760, 420);
            StartPosition = FormStartPosition.CenterParent;

            list.Dock = DockStyle.Left;
            list.Width = 200;
            list.IntegralHeight = false;
            list.SelectedIndexChanged += (s, e) => ShowItem(Selected);

            editor.Dock = DockStyle.Fill;
            editor.AutoScroll = true;
            date.Width = 90;
            Add("Date (MM/dd/yyyy)", date);

            Button close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { btnNew, btnSave, btnDelete, close });
            btnNew.Click += (s, e) => { list.ClearSelected(); ShowItem(null); };
            btnSave.Click += (s, e) => save();
            btnDelete.Click += (s, e) => delete();
            CancelButton = close;

            Controls.Add(editor);
            Controls.Add(list);
            Controls.Add(buttons);
        }

        /// <summary>
        /// Shows the records without letting them change.
        /// </summary>
        public bool ReadOnly
        {
            get { return readOnly_; }
            set { readOnly_ = value; btnNew.Enabled = btnSave.Enabled = btnDelete.Enabled = !value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Fill(null);
        }

        /// <summary>
        /// A row of the editor: a caption and its control.
        /// </summary>
        protected void Add(string caption, Control c)
        {
            editor.Controls.Add(new Label { Text = caption, AutoSize = true, Location = new System.Drawing.Point(8, y_ + 3) });
            c.Location = new System.Drawing.Point(120, y_);
            editor.Controls.Add(c);
            y_ += c.Height + 8;
        }

        protected object Selected
        {
            get { Entry en = list.SelectedItem as Entry; return en == null ? null : en.Item; }
        }

        /// <summary>
        /// Lists the records again and chooses item (the first one when it is not listed).
        /// </summary>
        protected void Fill(object item)
        {
            list.Items.Clear();
            foreach (object i in Items())
            {
                int n = list.Items.Add(new Entry { Item = i, Text = ItemText(i) });
                if (i == item) list.SelectedIndex = n;
            }
            if (list.SelectedIndex < 0 && list.Items.Count > 0) list.SelectedIndex = 0;
            if (list.Items.Count == 0) ShowItem(null);
        }

        protected void ShowDate(DTime d)
        {
            date.Text = DTime.ToMMddyyyy(d, "/");
        }

        private void save()
        {
            DTime d = DTime.fromMMddyyyy(date.Text.Trim(), "/");
            if (d == null)
            {
                MessageBox.Show("Enter the date as MM/dd/yyyy.");
                return;
            }
            string err = "";
            object old = Selected;
            object copy = Build(old, d, ref err);
            if (copy == null)
            {
                MessageBox.Show(err);
                return;
            }
            if (run((IDbConnection conn, IDbTransaction tran, ref string e) => Save(copy, conn, tran, ref e)))
            {
                Keep(old, copy);
                Fill(copy);
            }
        }

        private void delete()
        {
            object old = Selected;
            if (old == null || MessageBox.Show("Delete the record?", Text, MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;
            if (run((IDbConnection conn, IDbTransaction tran, ref string e) => Delete(old, conn, tran, ref e)))
            {
                Keep(old, null);
                Fill(null);
            }
        }

        private delegate bool Work(IDbConnection conn, IDbTransaction tran, ref string err);

        private static bool run(Work work)
        {
            IDbConnection conn = DBUtils.OpenConnection;
            IDbTransaction tran = DBUtils.BeginTransaction(conn);
            string err = "";
            bool ok = false;
            try
            {
                ok = work(conn, tran, ref err);
            }
            catch (Exception ex)
            {
                err = ex.Message + "\n" + err;
            }
            if (ok) tran.Commit();
            else
            {
                tran.Rollback();
                MessageBox.Show(err);
            }
            return ok;
        }

        /// <summary>
        /// The records, in the order shown.
        /// </summary>
        protected abstract IEnumerable Items();

        protected abstract string ItemText(object item);

        /// <summary>
        /// Shows the record's fields; null clears them for a new record.
        /// </summary>
        protected abstract void ShowItem(object item);

        /// <summary>
        /// A copy of the record (a new record when item is null) with the fields shown; null,
        /// with the reason in err, when a field is refused.
        /// </summary>
        protected abstract object Build(object item, DTime date, ref string err);

        /// <summary>
        /// Saves the record's own row; records with rows of their own override it.
        /// </summary>
        protected virtual bool Save(object copy, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            return ((Sql.Record)copy).DBSave(conn, tran, ref err);
        }

        protected virtual bool Delete(object item, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            return ((Sql.Record)item).DBDelete(conn, tran, ref err);
        }

        /// <summary>
        /// Puts the saved copy in the place of old in memory (copy null: old was deleted).
        /// </summary>
        protected abstract void Keep(object old, object copy);

        /// <summary>
        /// Keep for a record of the owner's dated records (Profile).
        /// </summary>
        protected static void Replace(Common.DataItemMultiStorage storage, object old, object copy)
        {
            if (old != null) storage.RemoveItem((Common.DataItem)old);
            if (copy != null) storage.AddItem((Common.DataItem)copy);
        }

        /// <summary>
        /// Keep for an item of the owner's dated items (Storage).
        /// </summary>
        protected static void Replace(Profile.ItemTypedStorage storage, object old, object copy)
        {
            if (old != null) storage.Get(old.GetType()).DateItems.Remove((Profile.IDateItem)old);
            if (copy != null) storage.AddItem(copy);
        }

        /// <summary>
        /// Creates a record's rows anew under its id, numbered in sortColumn when one is named.
        /// </summary>
        protected static bool CreateRows(IEnumerable rows, uint owner, string sortColumn, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            int i = 0;
            foreach (Sql.Record r in rows)
            {
                r.set("owner", owner);
                if (sortColumn != null) r.set(sortColumn, i++);
                if (!r.DBCreate(conn, tran, ref err)) return false;
            }
            return true;
        }
    }
}
