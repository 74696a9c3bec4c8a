/*
 * DateFieldTable: builds the controls of a TableLayoutFormat into a TableLayoutPanel (Make) and
 * binds every cell that names a member to its owner through events. The table never holds the
 * values: FillMembers asks the owner for each member's value through the Get... events and shows
 * it, and an edit raises the Set... event with Cancel set to true. The owner clears Cancel to
 * accept the new value; when it stays set, the control is filled again from the owner, so it shows
 * the old value. No Set... event is raised while the table fills itself.
 *
 * By cell type (see TableLayoutFormat.cs for the layout file):
 *   label   shows GetValueMember's value, or the cell text when that is empty.
 *   text    TextBox: GetTextMember's text, or GetValueMember's value when no text is given.
 *   memo    the same, several lines. text and memo raise SetValueMember with the new text (a
 *           string) when the box is left, or on Enter in a one-line box, if the text changed.
 *   date    TextBox showing GetDateMember's date as MM/dd/yyyy. Leaving it raises SetDateMember
 *           with the typed date, or null when the box was emptied; text that is not a date is
 *           replaced by the stored date again.
 *   button  caption from GetValueMember, or the cell text. A click raises ClickButtonMember;
 *           when the handler clears CancelFieldUpdate, SetValueMember follows with its NewValue,
 *           and when it sets RefreshValue, the controls of the member are filled again.
 *   check   checked when GetValueMember's value is true, non-zero or "true". A change raises
 *           SetValueMember with (uint)1 or (uint)0.
 *   radio   the same reading; becoming checked raises SetValueMember with the number after ':'
 *           in the member ("diet_x:2" gives (uint)2), or (uint)1. The radios of one table are
 *           one group.
 *   combo   items from GetItemsMember, or else from the cell's query; the item matching
 *           GetValueMember's value (the item itself, its Id, or its text) is selected. Choosing
 *           one raises SetValueMember with the item's Id (uint), or the item when it has no Id.
 *   idlist  CheckedListBox with the same items; the items whose Id is in GetIdListMember's list
 *           are checked. Checking raises SetIdListMember with a new list of the checked Ids.
 *   list    ListBox; never bound, the form fills it (display names the items' shown property).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;

public class DateFieldTable
{
    #region Event arguments and delegates

    public class GetDateArgs : EventArgs
    {
        public GetDateArgs(string member) { Member = member; }
        public string Member { get; private set; }
        public DTime date { get; set; }
    }

    public class SetDateArgs : EventArgs
    {
        public SetDateArgs(string member, DTime newValue) { Member = member; NewValue = newValue; Cancel = true; }
        public string Member { get; private set; }
        public DTime NewValue { get; private set; }
        public bool Cancel { get; set; }
    }

    public class GetTextArgs : EventArgs
    {
        public GetTextArgs(string member) { Member = member; }
        public string Member { get; private set; }
        public string Text { get; set; }
    }

    public class GetValueArgs : EventArgs
    {
        public GetValueArgs(string member) { Member = member; }
        public string Member { get; private set; }
        public object Value { get; set; }
    }

    public class SetValueArgs : EventArgs
    {
        public SetValueArgs(string member, object newValue) { Member = member; NewValue = newValue; Cancel = true; }
        public string Member { get; private set; }
        public object NewValue { get; private set; }
        public bool Cancel { get; set; }
    }

    public class ClickButtonArgs : EventArgs
    {
        public ClickButtonArgs(string member) { Member = member; CancelFieldUpdate = true; }
        public string Member { get; private set; }
        /// <summary>
        /// The value SetValueMember is raised with when CancelFieldUpdate is cleared.
        /// </summary>
        public object NewValue { get; set; }
        public bool CancelFieldUpdate { get; set; }
        public bool RefreshValue { get; set; }
    }

    public class GetIdListArgs : EventArgs
    {
        public GetIdListArgs(string member) { Member = member; }
        public string Member { get; private set; }
        public List<uint> Value { get; set; }
    }

    public class SetIdListArgs : EventArgs
    {
        public SetIdListArgs(string member, List<uint> newValue) { Member = member; NewValue = newValue; Cancel = true; }
        public string Member { get; private set; }
        public List<uint> NewValue { get; private set; }
        public bool Cancel { get; set; }
    }

    public class GetItemsArgs : EventArgs
    {
        public GetItemsArgs(string member) { Member = member; }
        public string Member { get; private set; }
        public List<object> Items { get; set; }
    }

    public delegate void GetDateEvent(object sender, GetDateArgs e);
    public delegate void SetDateEvent(object sender, SetDateArgs e);
    public delegate void GetTextEvent(object sender, GetTextArgs e);
    public delegate void GetValueEvent(object sender, GetValueArgs e);
    public delegate void SetValueEvent(object sender, SetValueArgs e);
    public delegate void ClickButton(object sender, ClickButtonArgs e);
    public delegate void GetIdListEvent(object sender, GetIdListArgs e);
    public delegate void SetIdListEvent(object sender, SetIdListArgs e);
    public delegate void GetItemsEvent(object sender, GetItemsArgs e);

    public event GetDateEvent GetDateMember;
    public event SetDateEvent SetDateMember;
    public event GetTextEvent GetTextMember;
    public event GetValueEvent GetValueMember;
    public event SetValueEvent SetValueMember;
    public event ClickButton ClickButtonMember;
    public event GetIdListEvent GetIdListMember;
    public event SetIdListEvent SetIdListMember;
    public event GetItemsEvent GetItemsMember;

    #endregion

    /// <summary>
    /// A control bound to a member, with the text it showed after the last fill or accepted edit.
    /// </summary>
    private class Field
    {
        public CellLayoutFormat Cell;
        public Control Control;
        public string OldText = "";
        public List<object> QueryItems = null;

        public string Member { get { return Cell.Member; } }
        public string Type { get { return (Cell.Type ?? "").ToLowerInvariant(); } }
    }

    /// <summary>
    /// One row of a cell's query.
    /// </summary>
    private class QueryRow
    {
        public uint Id;
        public string Name;

        public override string ToString()
        {
            return Name;
        }
    }

    private Dictionary<string, Control> names_ = new Dictionary<string, Control>();
    private Dictionary<string, Control> members_ = new Dictionary<string, Control>();
    private List<Field> fields_ = new List<Field>();
    private Dictionary<Control, Field> byControl_ = new Dictionary<Control, Field>();
    private bool filling_ = false;
    private bool committing_ = false;

    /// <summary>
    /// The control with this cell or table name, or else the first control of this member; null
    /// when there is none.
    /// </summary>
    public Control this[string name]
    {
        get { return get(name); }
    }

    public Control get(string name)
    {
        Control c;
        if (name == null)
            return null;
        if (names_.TryGetValue(name, out c))
            return c;
        if (members_.TryGetValue(name, out c))
            return c;
        return null;
    }

    /// <summary>
    /// Replaces the panel's controls with those of the format. Cell queries run on conn. False,
    /// with the panel left empty, when a cell has an unknown type or its query fails.
    /// </summary>
    public bool Make(TableLayoutFormat format, TableLayoutPanel panel, IDbConnection conn)
    {
        if (format == null || panel == null)
            return false;

        names_.Clear();
        members_.Clear();
        fields_.Clear();
        byControl_.Clear();

        panel.SuspendLayout();
        try
        {
            panel.Controls.Clear();
            MakeTable(format, panel, conn);
            return true;
        }
        catch (Exception ex)
        {
            Trace.WriteLine("DateFieldTable.Make: " + ex.Message);
            panel.Controls.Clear();
            names_.Clear();
            members_.Clear();
            fields_.Clear();
            byControl_.Clear();
            return false;
        }
        finally
        {
            panel.ResumeLayout();
        }
    }

    /// <summary>
    /// Shows the owner's value in every bound control.
    /// </summary>
    public void FillMembers()
    {
        FillMembers("");
    }

    /// <summary>
    /// Shows the owner's value in the bound controls whose member starts with prefix.
    /// </summary>
    public void FillMembers(string prefix)
    {
        Fill(f => f.Member.StartsWith(prefix ?? "", StringComparison.Ordinal));
    }

    /// <summary>
    /// The text the box showed after the last fill or accepted edit; the box's own text when it
    /// is not bound.
    /// </summary>
    public string OldTextValue(TextBox tb)
    {
        Field f;
        if (tb != null && byControl_.TryGetValue(tb, out f))
            return f.OldText;
        return tb == null ? null : tb.Text;
    }

    /// <summary>
    /// Hands the box's text to the owner as leaving the box does.
    /// </summary>
    public void CaptureText(TextBox tb)
    {
        Field f;
        if (tb != null && byControl_.TryGetValue(tb, out f))
            Commit(f);
    }

    #region Building

    private void MakeTable(TableLayoutFormat format, TableLayoutPanel panel, IDbConnection conn)
    {
        int columns = 1;
        foreach (RowLayoutFormat row in format.Rows)
            columns = Math.Max(columns, row.Cells.Count);

        panel.ColumnCount = columns;
        panel.RowCount = Math.Max(1, format.Rows.Count);
        panel.ColumnStyles.Clear();
        panel.RowStyles.Clear();
        for (int c = 0; c < panel.ColumnCount; c++)
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        for (int r = 0; r < panel.RowCount; r++)
            panel.RowStyles.Add(new RowStyle(SizeType.AutoSize));

        for (int r = 0; r < format.Rows.Count; r++)
        {
            List<CellLayoutFormat> cells = format.Rows[r].Cells;
            for (int c = 0; c < cells.Count; c++)
            {
                Control control = MakeCell(cells[c], conn);
                if (control != null)
                    panel.Controls.Add(control, c, r);
            }
        }
    }

    private Control MakeCell(CellLayoutFormat cell, IDbConnection conn)
    {
        string type = (cell.Type ?? "").ToLowerInvariant();
        bool readOnly = string.Equals(cell.Style, "readonly", StringComparison.OrdinalIgnoreCase);
        Control control;

        if (cell.Table != null || type == "group")
        {
            TableLayoutPanel panel = null;
            if (cell.Table != null)
            {
                panel = new TableLayoutPanel();
                panel.AutoSize = true;
                panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                MakeTable(cell.Table, panel, conn);
                Register(cell.Table.Name, panel);
            }
            if (type == "group")
            {
                GroupBox box = new GroupBox();
                box.Text = cell.Text ?? "";
                box.AutoSize = true;
                box.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                if (panel != null)
                {
                    panel.Location = box.DisplayRectangle.Location;
                    box.Controls.Add(panel);
                }
                control = box;
            }
            else
                control = panel;
            Register(cell.Name, control);
            return control;
        }

        switch (type)
        {
            case "":
            case "label":
                if (string.IsNullOrEmpty(cell.Text) && string.IsNullOrEmpty(cell.Member) && string.IsNullOrEmpty(cell.Name))
                    return null;
                Label label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Left;
                label.Text = cell.Text ?? "";
                control = label;
                break;
            case "text":
            case "memo":
            case "date":
                TextBox tb = new TextBox();
                tb.ReadOnly = readOnly;
                tb.Anchor = AnchorStyles.Left | AnchorStyles.Right;
                if (type == "memo")
                {
                    tb.Multiline = true;
                    tb.AcceptsReturn = true;
                    tb.ScrollBars = ScrollBars.Vertical;
                    tb.Size = new System.Drawing.Size(300, 60);
                }
                else
                    tb.Width = type == "date" ? 80 : 150;
                tb.Leave += new EventHandler(TextBox_Leave);
                tb.KeyDown += new KeyEventHandler(TextBox_KeyDown);
                control = tb;
                break;
            case "button":
                Button button = new Button();
                button.Text = cell.Text ?? "";
                button.AutoSize = true;
                button.Enabled = !readOnly;
                if (!string.IsNullOrEmpty(cell.Member))
                    button.Click += new EventHandler(Button_Click);
                control = button;
                break;
            case "check":
                CheckBox check = new CheckBox();
                check.Text = cell.Text ?? "";
                check.AutoSize = true;
                check.Enabled = !readOnly;
                check.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
                control = check;
                break;
            case "radio":
                RadioButton radio = new RadioButton();
                radio.Text = cell.Text ?? "";
                radio.AutoSize = true;
                radio.Enabled = !readOnly;
                radio.CheckedChanged += new EventHandler(RadioButton_CheckedChanged);
                control = radio;
                break;
            case "combo":
                ComboBox combo = new ComboBox();
                combo.DropDownStyle = ComboBoxStyle.DropDownList;
                combo.Width = 150;
                combo.Anchor = AnchorStyles.Left | AnchorStyles.Right;
                combo.Enabled = !readOnly;
                if (!string.IsNullOrEmpty(cell.Display))
                    combo.DisplayMember = cell.Display;
                combo.SelectionChangeCommitted += new EventHandler(ComboBox_SelectionChangeCommitted);
                control = combo;
                break;
            case "list":
                ListBox list = new ListBox();
                list.Size = new System.Drawing.Size(200, 100);
                if (!string.IsNullOrEmpty(cell.Display))
                    list.DisplayMember = cell.Display;
                control = list;
                break;
            case "idlist":
                CheckedListBox ids = new CheckedListBox();
                ids.Size = new System.Drawing.Size(200, 100);
                ids.CheckOnClick = true;
                ids.Enabled = !readOnly;
                if (!string.IsNullOrEmpty(cell.Display))
                    ids.DisplayMember = cell.Display;
                ids.ItemCheck += new ItemCheckEventHandler(CheckedListBox_ItemCheck);
                control = ids;
                break;
            default:
                throw new ArgumentException("unknown cell type '" + cell.Type + "'");
        }

        Register(cell.Name, control);

        if (!string.IsNullOrEmpty(cell.Member) && type != "list")
        {
            Field f = new Field();
            f.Cell = cell;
            f.Control = control;
            if (!string.IsNullOrEmpty(cell.Query))
                f.QueryItems = LoadQuery(conn, cell.Query);
            fields_.Add(f);
            byControl_[control] = f;
            if (!members_.ContainsKey(cell.Member))
                members_[cell.Member] = control;
        }
        return control;
    }

    /// <summary>
    /// The first control of a name keeps it.
    /// </summary>
    private void Register(string name, Control control)
    {
        if (string.IsNullOrEmpty(name) || control == null || names_.ContainsKey(name))
            return;
        control.Name = name;
        names_[name] = control;
    }

    private static List<object> LoadQuery(IDbConnection conn, string query)
    {
        if (conn == null)
            throw new ArgumentException("no connection for the query '" + query + "'");

        List<object> items = new List<object>();
        using (IDbCommand cmd = conn.CreateCommand())
        {
            cmd.CommandText = query;
            using (IDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    QueryRow item = new QueryRow();
                    item.Id = Convert.ToUInt32(reader.GetValue(0));
                    item.Name = Convert.ToString(reader.GetValue(reader.FieldCount > 1 ? 1 : 0));
                    items.Add(item);
                }
            }
        }
        return items;
    }

    #endregion

    #region Filling

    private void Fill(Predicate<Field> which)
    {
        bool filling = filling_;
        filling_ = true;
        try
        {
            foreach (Field f in fields_.ToArray())
            {
                if (which(f))
                    Fill(f);
            }
        }
        finally
        {
            filling_ = filling;
        }
    }

    private void Fill(Field f)
    {
        switch (f.Type)
        {
            case "text":
            case "memo":
                {
                    GetTextArgs a = new GetTextArgs(f.Member);
                    if (GetTextMember != null)
                        GetTextMember(this, a);
                    string text = a.Text ?? Format(AskValue(f.Member));
                    f.Control.Text = text;
                    f.OldText = text;
                }
                break;
            case "date":
                {
                    GetDateArgs a = new GetDateArgs(f.Member);
                    if (GetDateMember != null)
                        GetDateMember(this, a);
                    string text = DTime.ToMMddyyyy(a.date, "/");
                    f.Control.Text = text;
                    f.OldText = text;
                }
                break;
            case "check":
                (f.Control as CheckBox).Checked = IsSet(AskValue(f.Member));
                break;
            case "radio":
                (f.Control as RadioButton).Checked = IsSet(AskValue(f.Member));
                break;
            case "combo":
                {
                    ComboBox combo = f.Control as ComboBox;
                    combo.Items.Clear();
                    combo.Items.AddRange(AskItems(f).ToArray());
                    object value = AskValue(f.Member);
                    int index = -1;
                    for (int i = 0; i < combo.Items.Count && index < 0; i++)
                    {
                        if (IsItem(combo, combo.Items[i], value))
                            index = i;
                    }
                    combo.SelectedIndex = index;
                }
                break;
            case "idlist":
                {
                    CheckedListBox list = f.Control as CheckedListBox;
                    list.Items.Clear();
                    list.Items.AddRange(AskItems(f).ToArray());
                    List<uint> ids = AskIdList(f.Member);
                    for (int i = 0; i < list.Items.Count; i++)
                        list.SetItemChecked(i, ids.Contains(IdOf(list.Items[i])));
                }
                break;
            default:
                {
                    // label and button
                    string text = Format(AskValue(f.Member));
                    f.Control.Text = text.Length > 0 ? text : (f.Cell.Text ?? "");
                }
                break;
        }
    }

    private object AskValue(string member)
    {
        GetValueArgs a = new GetValueArgs(member);
        if (GetValueMember != null)
            GetValueMember(this, a);
        return a.Value;
    }

    /// <summary>
    /// A copy of the owner's list, never null.
    /// </summary>
    private List<uint> AskIdList(string member)
    {
        GetIdListArgs a = new GetIdListArgs(member);
        if (GetIdListMember != null)
            GetIdListMember(this, a);
        return a.Value == null ? new List<uint>() : new List<uint>(a.Value);
    }

    private List<object> AskItems(Field f)
    {
        GetItemsArgs a = new GetItemsArgs(f.Member);
        if (GetItemsMember != null)
            GetItemsMember(this, a);
        if (a.Items != null)
            return a.Items;
        return f.QueryItems ?? new List<object>();
    }

    /// <summary>
    /// Dates as MM/dd/yyyy (with the time when there is one), lists one item a line, null as "".
    /// </summary>
    private static string Format(object value)
    {
        if (value == null || value is DBNull)
            return "";
        if (value is System.Collections.IEnumerable && !(value is string) && !(value is byte[]))
        {
            List<string> lines = new List<string>();
            foreach (object v in (System.Collections.IEnumerable)value)
                lines.Add(Format(v));
            return string.Join(Environment.NewLine, lines.ToArray());
        }
        if (value is DTime)
            value = (value as DTime).Value;
        if (value is DateTime)
        {
            DateTime d = (DateTime)value;
            return d.TimeOfDay == TimeSpan.Zero ? DTime.ToMMddyyyy(d, "/") : DTime.ToMMddyyyyHHmmSS(new DTime(d), "/");
        }
        return value.ToString();
    }

    /// <summary>
    /// True for true, a non-zero number, "true" or a number text other than 0, and any other
    /// value that is not null.
    /// </summary>
    private static bool IsSet(object value)
    {
        if (value == null || value is DBNull)
            return false;
        switch (Convert.GetTypeCode(value))
        {
            case TypeCode.Boolean:
                return (bool)value;
            case TypeCode.String:
                {
                    string s = ((string)value).Trim();
                    double d;
                    if (double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
                        return d != 0;
                    return string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
                }
            case TypeCode.SByte:
            case TypeCode.Byte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
            case TypeCode.UInt32:
            case TypeCode.Int64:
            case TypeCode.UInt64:
            case TypeCode.Single:
            case TypeCode.Double:
            case TypeCode.Decimal:
                return Convert.ToDouble(value) != 0;
            default:
                return true;
        }
    }

    private static bool IsNumber(object value)
    {
        switch (Convert.GetTypeCode(value))
        {
            case TypeCode.SByte:
            case TypeCode.Byte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
            case TypeCode.UInt32:
            case TypeCode.Int64:
            case TypeCode.UInt64:
            case TypeCode.Decimal:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// The item's Id property, or null when it has none.
    /// </summary>
    private static object IdPropertyOf(object item)
    {
        if (item == null)
            return null;
        QueryRow row = item as QueryRow;
        if (row != null)
            return row.Id;
        PropertyDescriptor p = TypeDescriptor.GetProperties(item)["Id"];
        return p == null ? null : p.GetValue(item);
    }

    private static uint IdOf(object item)
    {
        object id = IdPropertyOf(item);
        return id == null ? 0 : Convert.ToUInt32(id);
    }

    /// <summary>
    /// The item is the value, has the value as its Id, or shows the value as its text.
    /// </summary>
    private static bool IsItem(ListControl control, object item, object value)
    {
        if (value == null || value is DBNull)
            return false;
        if (Equals(item, value))
            return true;
        if (IsNumber(value))
        {
            object id = IdPropertyOf(item);
            return id != null && IsNumber(id) && Convert.ToDecimal(id) == Convert.ToDecimal(value);
        }
        string text = value as string;
        return text != null && control.GetItemText(item) == text;
    }

    #endregion

    #region Edits

    private Field FieldOf(object sender)
    {
        Field f;
        Control control = sender as Control;
        if (control != null && byControl_.TryGetValue(control, out f))
            return f;
        return null;
    }

    private void TextBox_Leave(object sender, EventArgs e)
    {
        Field f = FieldOf(sender);
        if (f != null)
            Commit(f);
    }

    private void TextBox_KeyDown(object sender, KeyEventArgs e)
    {
        Field f = FieldOf(sender);
        if (f != null && e.KeyCode == Keys.Enter && !(f.Control as TextBox).Multiline)
            Commit(f);
    }

    /// <summary>
    /// Hands a changed text or date box to the owner; while a handler runs, another commit (a
    /// message box moving the focus) is ignored.
    /// </summary>
    private void Commit(Field f)
    {
        TextBox tb = f.Control as TextBox;
        if (filling_ || committing_ || tb.ReadOnly || tb.Text == f.OldText)
            return;

        committing_ = true;
        try
        {
            if (f.Type == "date")
            {
                string typed = tb.Text;
                DTime date = typed.Trim().Length == 0 ? null : DTime.fromMMddyyyy(typed, "/");
                string text = DTime.ToMMddyyyy(date, "/");
                if (typed.Trim().Length > 0 && date == null)
                {
                    Fill(x => x == f);
                    return;
                }
                if (text == f.OldText)
                {
                    tb.Text = text;
                    return;
                }
                SetDateArgs a = new SetDateArgs(f.Member, date);
                if (SetDateMember != null)
                    SetDateMember(this, a);
                if (a.Cancel)
                    Fill(x => x == f);
                else
                {
                    if (tb.Text == typed)
                        tb.Text = text;
                    f.OldText = tb.Text;
                }
            }
            else if (f.Type == "text" || f.Type == "memo")
            {
                SetValueArgs a = new SetValueArgs(f.Member, tb.Text);
                if (SetValueMember != null)
                    SetValueMember(this, a);
                if (a.Cancel)
                    Fill(x => x == f);
                else
                    f.OldText = tb.Text;
            }
        }
        finally
        {
            committing_ = false;
        }
    }

    private void Button_Click(object sender, EventArgs e)
    {
        Field f = FieldOf(sender);
        if (f == null)
            return;

        ClickButtonArgs a = new ClickButtonArgs(f.Member);
        if (ClickButtonMember != null)
            ClickButtonMember(this, a);
        if (!a.CancelFieldUpdate && SetValueMember != null)
            SetValueMember(this, new SetValueArgs(f.Member, a.NewValue));
        if (a.RefreshValue)
            Fill(x => x.Member == f.Member);
    }

    private void CheckBox_CheckedChanged(object sender, EventArgs e)
    {
        Field f = FieldOf(sender);
        if (f == null || filling_)
            return;

        SetValueArgs a = new SetValueArgs(f.Member, (uint)((f.Control as CheckBox).Checked ? 1 : 0));
        if (SetValueMember != null)
            SetValueMember(this, a);
        if (a.Cancel)
            Fill(x => x == f);
    }

    private void RadioButton_CheckedChanged(object sender, EventArgs e)
    {
        Field f = FieldOf(sender);
        if (f == null || filling_ || !(f.Control as RadioButton).Checked)
            return;

        uint value = 1;
        int colon = f.Member.IndexOf(':');
        if (colon >= 0 && !uint.TryParse(f.Member.Substring(colon + 1), out value))
            value = 1;

        SetValueArgs a = new SetValueArgs(f.Member, value);
        if (SetValueMember != null)
            SetValueMember(this, a);
        // The other radios of the group were unchecked by this one, so they are filled again too.
        if (a.Cancel)
            Fill(x => x.Control is RadioButton && x.Control.Parent == f.Control.Parent);
    }

    private void ComboBox_SelectionChangeCommitted(object sender, EventArgs e)
    {
        Field f = FieldOf(sender);
        if (f == null || filling_)
            return;

        object item = (f.Control as ComboBox).SelectedItem;
        object value = IdPropertyOf(item) != null ? (object)IdOf(item) : item;
        SetValueArgs a = new SetValueArgs(f.Member, value);
        if (SetValueMember != null)
            SetValueMember(this, a);
        if (a.Cancel)
            Fill(x => x == f);
    }

    /// <summary>
    /// Raised before the item changes; when the owner refuses, the item takes the state the
    /// owner's list gives it.
    /// </summary>
    private void CheckedListBox_ItemCheck(object sender, ItemCheckEventArgs e)
    {
        Field f = FieldOf(sender);
        if (f == null || filling_)
            return;

        CheckedListBox list = f.Control as CheckedListBox;
        List<uint> ids = new List<uint>();
        for (int i = 0; i < list.Items.Count; i++)
        {
            bool isChecked = i == e.Index ? e.NewValue == CheckState.Checked : list.GetItemChecked(i);
            if (isChecked)
                ids.Add(IdOf(list.Items[i]));
        }

        SetIdListArgs a = new SetIdListArgs(f.Member, ids);
        if (SetIdListMember != null)
            SetIdListMember(this, a);
        if (a.Cancel)
            e.NewValue = AskIdList(f.Member).Contains(IdOf(list.Items[e.Index])) ? CheckState.Checked : CheckState.Unchecked;
    }

    #endregion
}
