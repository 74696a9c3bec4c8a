/*
 * Utils.DataGrid: a grid of the rows of a table (by default the table named like the row class),
 * showing the columns given to NotNull and leaving out rows where one of them is empty, with an
 * optional text filter above it; DataGridDialog.SelectSingle picks one row in a dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace Utils
{
    public class DataGrid<T> : Panel where T : class
    {
        private DataGridView view = new DataGridView();
        private List<KeyValuePair<string, Func<T, object>>> columns_ = new List<KeyValuePair<string, Func<T, object>>>();
        private List<T> rows_ = new List<T>();
        private TextSearchFilterPanel<T> filter_ = null;

        public Func<IDbConnection> GetConnection = () => DBUtils.OpenConnection;
        public string Query = "select * from " + typeof(T).Name.ToLowerInvariant();

        public DataGrid()
        {
            view.Dock = DockStyle.Fill;
            view.ReadOnly = true;
            view.AllowUserToAddRows = false;
            view.AllowUserToDeleteRows = false;
            view.RowHeadersVisible = false;
            view.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            view.MultiSelect = false;
            view.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            view.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0 && RowDoubleClick != null) RowDoubleClick(this, EventArgs.Empty); };
            Controls.Add(view);
        }

        public event EventHandler RowDoubleClick;

        /// <summary>
        /// The columns shown; a row where one of them is empty is left out.
        /// </summary>
        public void NotNull(params Expression<Func<T, object>>[] columns)
        {
            foreach (Expression<Func<T, object>> c in columns)
            {
                Expression body = c.Body is UnaryExpression ? ((UnaryExpression)c.Body).Operand : c.Body;
                string name = body is MemberExpression ? ((MemberExpression)body).Member.Name : body.ToString();
                columns_.Add(new KeyValuePair<string, Func<T, object>>(name, c.Compile()));
            }
        }

        public TextSearchFilterPanel<T> FilterPanel
        {
            get { return filter_; }
            set
            {
                if (filter_ != null) Controls.Remove(filter_);
                filter_ = value;
                if (filter_ != null)
                {
                    filter_.Dock = DockStyle.Top;
                    filter_.Changed += (s, e) => Show();
                    Controls.Add(filter_);
                }
            }
        }

        /// <summary>
        /// Reads the rows again and shows them.
        /// </summary>
        public bool Reload()
        {
            Sql.BaseObject<T>.List_t list = new Sql.BaseObject<T>.List_t();
            if (!Sql.BaseObject<T>.LoadList(SqlMacros.QueryCommand(Query, GetConnection()), list))
            {
                MessageBox.Show(Sql.Record.LastError);
                return false;
            }
            rows_ = list.Where(r => columns_.All(c => text(c.Value(r)).Length > 0)).ToList();
            Show();
            return true;
        }

        private static string text(object v)
        {
            return v == null ? "" : v.ToString().Trim();
        }

        private new void Show()
        {
            view.Rows.Clear();
            view.Columns.Clear();
            foreach (KeyValuePair<string, Func<T, object>> c in columns_)
                view.Columns.Add(c.Key, c.Key);
            if (columns_.Count == 0)
                view.Columns.Add("Row", "");
            foreach (T r in rows_)
            {
                string[] cells = columns_.Count == 0 ? new string[] { r.ToString() } : columns_.Select(c => text(c.Value(r))).ToArray();
                if (filter_ != null && !filter_.Match(cells))
                    continue;
                int i = view.Rows.Add(cells);
                view.Rows[i].Tag = r;
            }
        }

        /// <summary>
        /// The chosen row, or null.
        /// </summary>
        public T Selected
        {
            get { return view.CurrentRow == null ? null : view.CurrentRow.Tag as T; }
        }
    }

    /// <summary>
    /// A text box above a grid: only the rows that contain the text in one of their cells are shown.
    /// </summary>
    public class TextSearchFilterPanel<T> : Panel
    {
        private TextBox text = new TextBox();

        /// <summary>
        /// Filter on every keystroke; otherwise on Enter.
        /// </summary>
        public bool RefreshOnChange { get; set; }

        public event EventHandler Changed;

        public TextSearchFilterPanel()
        {
            Height = 28;
            Label l = new Label { Text = "Search:", AutoSize = true, Location = new System.Drawing.Point(4, 6) };
            text.Location = new System.Drawing.Point(60, 3);
            text.Width = 250;
            text.TextChanged += (s, e) => { if (RefreshOnChange && Changed != null) Changed(this, EventArgs.Empty); };
            text.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter && Changed != null) Changed(this, EventArgs.Empty); };
            Controls.Add(l);
            Controls.Add(text);
        }

        public bool Match(string[] cells)
        {
            string t = text.Text.Trim();
            return t.Length == 0 || cells.Any(c => c.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }

    public static class DataGridDialog
    {
        /// <summary>
        /// Shows the grid in a dialog; the row chosen with OK or a double-click, or null.
        /// </summary>
        public static T SelectSingle<T>(DataGrid<T> grid) where T : class
        {
            Form f = new Form();
            f.Text = "Select";
            f.ClientSize = new System.Drawing.Size(480, 400);
            f.StartPosition = FormStartPosition.CenterParent;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            grid.Dock = DockStyle.Fill;
            grid.RowDoubleClick += (s, e) => f.DialogResult = DialogResult.OK;
            f.Controls.Add(grid);
            f.Controls.Add(buttons);
            f.AcceptButton = ok;
            f.CancelButton = cancel;
            if (!grid.Reload())
                return null;
            T chosen = f.ShowDialog() == DialogResult.OK ? grid.Selected : null;
            f.Controls.Remove(grid);
            f.Dispose();
            return chosen;
        }
    }
}
