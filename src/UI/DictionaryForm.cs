/*
 * UI.DictionaryForm: a grid over the rows of a dictionary table (TableFormat) in which rows are
 * added, changed and removed; each change is written to the table at once. Derived forms choose
 * the rows (LoadQuery) and the values of a new row (InitValues), and may put controls in the
 * first row of TableLayout above the grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace UI
{
    /// <summary>
    /// A dictionary table: its name, the form's title and the columns shown ("column:Header").
    /// </summary>
    public class TableFormat
    {
        public string Name { get; private set; }
        public string Title { get; private set; }
        public Dictionary<string, string> Columns { get; private set; }

        public TableFormat(string name, string title, params string[] columns)
        {
            Name = name;
            Title = title;
            Columns = columns.Select(c => c.Split(':')).ToDictionary(c => c[0], c => c.Length > 1 ? c[1] : c[0]);
        }
    }

    public class DictionaryForm : Form
    {
        private TableFormat format_;
        private DataTable data_ = null;
        private bool saving_ = false;

        public TableLayoutPanel TableLayout { get; private set; }
        public DataGridView Grid { get; private set; }

        public DictionaryForm(TableFormat f)
        {
            format_ = f;
            Text = f.Title;
            Width = 600; Height = 450;
            StartPosition = FormStartPosition.CenterParent;
            TableLayout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 2 };
            TableLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 0));
            TableLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            Grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = true, AllowUserToDeleteRows = true, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            Grid.DefaultValuesNeeded += (s, e) => InitValues(e.Row.Index);
            Grid.DataError += (s, e) => { MessageBox.Show(e.Exception.Message); e.ThrowException = false; };
            TableLayout.Controls.Add(Grid, 0, 1);
            Controls.Add(TableLayout);
            Load += (s, e) => RefreshDictionary();
        }

        protected virtual string LoadQuery(TableFormat format)
        {
            return "select * from " + format.Name;
        }

        /// <summary>
        /// Sets the values of the new row at that index.
        /// </summary>
        public virtual void InitValues(int row)
        {
        }

        public void RefreshDictionary()
        {
            DataTable t = new DataTable();
            try
            {
                using (IDataReader r = SqlMacros.QueryCommand(LoadQuery(format_), DBUtils.OpenConnection).ExecuteReader()) t.Load(r);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return;
            }
            t.PrimaryKey = null;
            foreach (DataColumn c in t.Columns) { c.ReadOnly = false; c.AutoIncrement = false; c.AllowDBNull = true; c.Unique = false; }
            t.RowChanged += row_Changed;
            t.RowDeleting += row_Deleting;
            data_ = t;
            Grid.DataSource = t;
            foreach (DataGridViewColumn c in Grid.Columns)
            {
                c.Visible = format_.Columns.ContainsKey(c.DataPropertyName);
                if (c.Visible) c.HeaderText = format_.Columns[c.DataPropertyName];
            }
        }

        private List<string> ValueColumns
        {
            get { return data_.Columns.Cast<DataColumn>().Select(c => c.ColumnName).Where(n => n != "id").ToList(); }
        }

        private void row_Changed(object sender, DataRowChangeEventArgs e)
        {
            if (saving_ || (e.Action != DataRowAction.Add && e.Action != DataRowAction.Change)) return;
            List<string> cols = ValueColumns;
            bool add = e.Row["id"] is DBNull;
            string sql = add
                ? string.Format("insert into {0}({1}) values({2});SELECT LAST_INSERT_ID();", format_.Name, string.Join(",", cols.Select(c => "`" + c + "`").ToArray()), string.Join(",", cols.Select((c, i) => "@p" + i).ToArray()))
                : string.Format("update {0} set {1} where id = @id", format_.Name, string.Join(",", cols.Select((c, i) => "`" + c + "` = @p" + i).ToArray()));
            IDbCommand cmd = SqlMacros.QueryCommand(sql, DBUtils.OpenConnection);
            for (int i = 0; i < cols.Count; i++) cmd.With("@p" + i, e.Row[cols[i]] is DBNull ? null : e.Row[cols[i]]);
            string err = "";
            saving_ = true;
            if (add)
            {
                long id = 0;
                if (Sql.Record.InsertRow(cmd, ref id, ref err)) e.Row["id"] = id;
                else MessageBox.Show(err);
            }
            else if (!Sql.Record.ExecuteOnRow(cmd.With("@id", e.Row["id"]), ref err)) MessageBox.Show(err);
            saving_ = false;
        }

        private void row_Deleting(object sender, DataRowChangeEventArgs e)
        {
            if (e.Row["id"] is DBNull) return;
            string err = "";
            IDbCommand cmd = SqlMacros.QueryCommand("delete from " + format_.Name + " where id = @id", DBUtils.OpenConnection).With("@id", e.Row["id"]);
            if (Sql.Record.DeleteRows(cmd, ref err) < 0) MessageBox.Show(err);
        }
    }
}
