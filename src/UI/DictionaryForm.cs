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
            Grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = true, AllowUserToDeleteRows = false, };
            // saved once the edit has ended, when a new row is a row of the grid
            Grid.CellEndEdit += (s, e) => BeginInvoke(new Action<int>(save), e.RowIndex);
            Grid.KeyDown += grid_KeyDown;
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
            Grid.Rows.Clear();
            Grid.Columns.Clear();
            try
            {
                using (IDataReader r = SqlMacros.QueryCommand(LoadQuery(format_), DBUtils.OpenConnection).ExecuteReader())
                {
                    for (int i = 0; i < r.FieldCount; i++)
                    {
                        string n = r.GetName(i);
                        int c = Grid.Columns.Add(n, format_.Columns.ContainsKey(n) ? format_.Columns[n] : n);
                        Grid.Columns[c].Visible = format_.Columns.ContainsKey(n);
                        if (Grid.Columns[c].Visible) Grid.Columns[c].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    }
                    while (r.Read())
                    {
                        object[] v = new object[r.FieldCount];
                        r.GetValues(v);
                        Grid.Rows.Add(v.Select(o => o is DBNull ? null : o).ToArray());
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// An edited row is inserted (no id yet) or updated.
        /// </summary>
        private void save(int index)
        {
            if (index < 0 || index >= Grid.Rows.Count || Grid.Rows[index].IsNewRow) return;
            DataGridViewRow row = Grid.Rows[index];
            List<string> cols = Grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name).Where(n => n != "id").ToList();
            bool add = row.Cells["id"].Value == null;
            if (add) InitValues(index);
            string sql = add
                ? string.Format("insert into {0}({1}) values({2});SELECT LAST_INSERT_ID();", format_.Name, string.Join(",", cols.Select(c => "`" + c + "`").ToArray()), string.Join(",", cols.Select((c, i) => "@p" + i).ToArray()))
                : string.Format("update {0} set {1} where id = @id", format_.Name, string.Join(",", cols.Select((c, i) => "`" + c + "` = @p" + i).ToArray()));
            IDbCommand cmd = SqlMacros.QueryCommand(sql, DBUtils.OpenConnection);
            for (int i = 0; i < cols.Count; i++) cmd.With("@p" + i, row.Cells[cols[i]].Value);
            string err = "";
            if (add)
            {
                long id = 0;
                if (Sql.Record.InsertRow(cmd, ref id, ref err)) row.Cells["id"].Value = (uint)id;
                else MessageBox.Show(err);
            }
            else if (!Sql.Record.ExecuteOnRow(cmd.With("@id", row.Cells["id"].Value), ref err)) MessageBox.Show(err);
        }

        /// <summary>
        /// The Delete key removes the current row.
        /// </summary>
        private void grid_KeyDown(object sender, KeyEventArgs e)
        {
            DataGridViewRow row = Grid.CurrentRow;
            if (e.KeyCode != Keys.Delete || Grid.IsCurrentCellInEditMode || row == null || row.IsNewRow) return;
            object id = row.Cells["id"].Value;
            string err = "";
            IDbCommand cmd = SqlMacros.QueryCommand("delete from " + format_.Name + " where id = @id", DBUtils.OpenConnection).With("@id", id);
            if (id != null && Sql.Record.DeleteRows(cmd, ref err) < 0) MessageBox.Show(err);
            else Grid.Rows.Remove(row);
        }
    }
}
