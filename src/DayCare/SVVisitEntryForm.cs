/*
 * Provides a form for entering one supervisory visit for a client, building its layout from an XML
 * description and binding every control to the visit object through events. Most controls come
 * from the description and read or write values through the table's get and set events. The
 * handlers send each member either to the visit's DFields (numbers) or SFields (text), to the
 * client record in the database, or to the visit's indexer. A second grid of checkboxes, text
 * boxes, a date button and cycling state buttons is built from SVVisit.Titles, and each control's
 * Tag names its field. While blockSignals_ is set, filling controls from stored data is kept from
 * writing back. Changed is raised whenever an edit is accepted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using Sql;
using CMN;
    using System.Xml;
using System.Linq;

namespace DayCare
{
    public class SVVisitEntryForm : DayCareForm
    {
        private System.Windows.Forms.TableLayoutPanel table;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// While true, tbl_SetValueMember, tbl_SetDateMember and B_Changed ignore incoming changes,
        /// so filling controls from stored data is not written back as an edit.
        /// </summary>
        private bool blockSignals_ = false;
        private Client client_ = null;

        /// <summary>
        /// Sets blockSignals_ before InitForm runs, so nothing raised while the layout is built
        /// counts as an edit.
        /// </summary>
        public SVVisitEntryForm(Client c, SVVisit svisit)
        {
            InitializeComponent();
            blockSignals_ = true;
            client_ = c;
            // Caption is the last name, first and middle name, then the visit date formatted as
            // MM/dd/yyyy.
            this.Text = String.Format("{0} {1}  Supervisory Visit {2}",
                c.LastName, c.FirstMidName, svisit.Date.ToString("MM/dd/yyyy"));
            // Must be assigned before InitForm, because the get handlers read svisit_ while the
            // table fills its controls.
            svisit_ = svisit;
            InitForm();
        }

        private void InitForm()
        {
            tableFormat = new TableLayoutFormat();
            // Events are wired and controls filled only when the XML loads and the table is built
            // from it; otherwise only the scroll settings and resize below run.
            if (LoadTableFormat())
                if (tbl.Make(tableFormat, table, DBUtils.OpenConnection))
                {
                    // Handlers are attached before FillMembers so that the get events can supply
                    // each control's stored value.
                    MakeEvents();

                    // MakeEvents clears the flag at its end, so it is raised again here while
                    // stored values are pushed into the controls.
                    blockSignals_ = true;
                    tbl.FillMembers();
                    FillFieldMembers();
                    // Runs after filling so the visibility follows the radio button's loaded
                    // state.
                    RefreshALevelControls();
                    blockSignals_ = false;
                }
            table.AutoScroll = true;
            table.HorizontalScroll.Visible = false;

            ResizeFieldTable();
        }

        /// <summary>
        /// Members starting with these prefixes are choice checkboxes named "member:value"; several
        /// choices share one stored member.
        /// </summary>
        static List<string> DCheckPrefixes = new List<string>(new string[] { "hyg_", "diet_", "mental_" });
        /// <summary>
        /// Prefix matches, so any member beginning with one of these is stored as a number in
        /// svisit_.DFields.
        /// </summary>
        static List<string> DFieldPrefixes = new List<string>(new string[] { 
            "c13_mental", "c13_func", "c13_med", "c13_t_reg", "c13_m_reg", 
            "c14_ask", "c15_ask", "c16_ask", "c17_ask", "c18_ask", 
            "c13_skin", "c13_lmob" });
        /// <summary>
        /// Matched exactly, not by prefix; these are stored as text in svisit_.SFields.
        /// </summary>
        static List<string> SFieldNames = new List<string>(new string[] { 
            "c13_c_mental", "c13_c_func", "c13_c_med", "c13_c_t_reg", "c13_c_m_reg",
            "c14_c",  "c15_c",   "c16_c", "c17_c", "c18_c",  
            "c13_c_skin", "c13_c_lmob" }); 
        private TableLayoutFormat tableFormat = null;
        private DateFieldTable tbl = new DateFieldTable();
        private SVVisit svisit_ = null;
        /// <summary>
        /// Set by every accepted edit.
        /// </summary>
        public bool Changed = false;
        /// <summary>
        /// Every control built by MakeFieldTable; only those whose Tag is a non-empty string are
        /// refreshed by FillFieldMembers.
        /// </summary>
        private List<Control> controls_ = new List<Control>();
        /// <summary>
        /// Saves one client member in its own transaction: commits on success, otherwise rolls back
        /// and shows the error text from UpdateMember.
        /// </summary>
        bool UpdateClientMember(string member, object value)
        {
            bool res = false;
            IDbConnection conn = DBUtils.OpenConnection;
            IDbTransaction trans = DBUtils.BeginTransaction(conn);
            string err = "";
            if (client_.UpdateMember(conn, trans, member, value, ref err))
            {
                trans.Commit();
                res = true;
            }
            else
            {
                trans.Rollback();
                res = false;
            }
            if (!res)
            {
                MessageBox.Show(err);
            }
            return res;
        }
        bool IsDCheck(string member)
        {
            foreach (string p in DCheckPrefixes)
                if (member.StartsWith(p)) return true;

            return false;
        }

        bool IsDField(string member)
        {
            foreach (string p in DFieldPrefixes)
                if (member.StartsWith(p)) return true;

            return false;
        }

        bool IsSField(string member)
        {
            return SFieldNames.Contains(member);
        }


        /// <summary>
        /// Supplies the value a table control shows for its member; the checks run in order and the
        /// first match wins, so choice checkboxes are tested before plain DField prefixes.
        /// </summary>
        void tbl_GetValueMember(object sender, DateFieldTable.GetValueArgs e)
        {
            if (e.Member.Length > 0)
            {
                // Members starting with "bdiet_" leave e.Value as it came in.
                if (e.Member.StartsWith("bdiet_"))//diet
                {
                }
                else if (e.Member == "svcopy")
                {
                    e.Value = "Reset All Data";
                }
                else if (e.Member == "allergies")
                {
                    e.Value = client_.get(e.Member);
                }
                else if (e.Member == "ClientName")
                    e.Value = String.Format("{0} {1}", client_.LastName, client_.FirstMidName);
                else if (e.Member == "ClientNurse")
                {
                    // A NurseId of 0 means none chosen yet; the client's default nurse is copied
                    // into the visit during this read.
                    if (svisit_.NurseId == 0)
                        svisit_.NurseId = client_.getUInt("Nurse");

                    e.Value = svisit_.NurseId;
                }
                else if (IsDCheck(e.Member))
                {
                    // For a member such as "hyg_x:2", value becomes "2" and member "hyg_x"; the
                    // box shows ticked only when the stored value's text equals "2".
                    string value = e.Member.Substring(e.Member.IndexOf(":") + 1);
                    string member = e.Member.Substring(0, e.Member.Length - value.Length - 1);
                    e.Value = svisit_.DFields.ContainsKey(member) &&
                        svisit_.DFields[member].Value.ToString() == value;
                }
                else if (IsDField(e.Member))
                {
                    string member = e.Member;
                    // A member with no stored entry reads as 0, cast to uint to match the stored
                    // value's type.
                    e.Value = svisit_.DFields.ContainsKey(member) ?
                        svisit_.DFields[member].Value : (uint)0;
                }
                else if (IsSField(e.Member))
                {
                    string member = e.Member;
                    // A member with no stored entry reads as an empty string.
                    e.Value = svisit_.SFields.ContainsKey(member) ?
                        svisit_.SFields[member].Value : "";
                }
                else
                {
                    // Any other member is read from the visit by name.
                    e.Value = svisit_.get(e.Member);
                }
            }
        }
        /// <summary>
        /// Writes an edited control value back; e.Cancel starts true and each branch clears it only
        /// when the store accepts the value.
        /// </summary>
        void tbl_SetValueMember(object sender, DateFieldTable.SetValueArgs e)
        {
            // When the member is empty or signals are blocked, nothing is stored and e.Cancel is
            // left as it arrived.
            if (e.Member.Length > 0 && !blockSignals_)
            {
                e.Cancel = true;

                if (e.Member == "allergies")
                {
                    // Allergies belong to the client, so they are saved to the database at once
                    // rather than with the visit.
                    e.Cancel = !UpdateClientMember(e.Member, e.NewValue);
                }
                else if (e.Member == "ClientNurse")
                {
                    svisit_.NurseId = Convert.ToUInt32(e.NewValue);
                    e.Cancel = false;
                }
                else if (IsDCheck(e.Member))
                {
                    string value = e.Member.Substring(e.Member.IndexOf(":") + 1);
                    string member = e.Member.Substring(0, e.Member.Length - value.Length - 1);
                    // A ticked choice writes its suffix's value into the shared member, so
                    // choices with the same prefix replace one another; unticking writes 0.
                    e.Cancel = !svisit_.SetDField(member,
                        Convert.ToUInt32(e.NewValue) != 0 ? Convert.ToUInt32(value) : 0u);
                }
                else if (IsDField(e.Member))
                {
                    string member = e.Member;
                    e.Cancel = !svisit_.SetDField(member, e.NewValue);
                }
                else if (IsSField(e.Member))
                {
                    string member = e.Member;
                    e.Cancel = !svisit_.SetSField(member, e.NewValue);
                }
                else
                {
                    // Members not matched above are written through the visit's indexer and always
                    // accepted.
                    svisit_[e.Member] = e.NewValue;
                    e.Cancel = false;
                }
                // Changed is only raised when the chosen store accepted the value.
                if (!e.Cancel) Changed = true;
            }
        }
        void tbl_GetDateMember(object sender, DateFieldTable.GetDateArgs e)
        {
            if (e.Member.Length > 0)
            {
                // The date is null when the stored value is missing or not a DTime.
                e.date = svisit_.get(e.Member) as DTime;
            }
        }

        void tbl_SetDateMember(object sender, DateFieldTable.SetDateArgs e)
        {
            if (e.Member.Length > 0 && !blockSignals_)
            {
                // Edits to LastFollowUp are neither stored nor flagged as changes.
                if (e.Member == "LastFollowUp")
                {
                }
                else
                {
                    svisit_[e.Member] = e.NewValue;
                    e.Cancel = false;
                    Changed = true;
                }
            }
        }

        /// <summary>
        /// Looks up controls by their names from the XML layout; the casts are used directly, so
        /// each named control must exist with that type.
        /// </summary>
        private void MakeEvents()
        {
            blockSignals_ = true;
            tbl.SetValueMember += new DateFieldTable.SetValueEvent(tbl_SetValueMember);
            tbl.GetValueMember += new DateFieldTable.GetValueEvent(tbl_GetValueMember);
            tbl.SetDateMember += new DateFieldTable.SetDateEvent(tbl_SetDateMember);
            tbl.GetDateMember += new DateFieldTable.GetDateEvent(tbl_GetDateMember);
            (tbl["rbALevel2"] as RadioButton).CheckedChanged += new EventHandler(rbALevel2_CheckedChanged);

            // The list bound in SVisitForm_Load supplies the Id and Name of each item.
            ComboBox cob = tbl["cobComments"] as ComboBox;
            cob.ValueMember = "Id";
            cob.DisplayMember = "Name";

            tbl["btnAddComment"].Click +=new EventHandler(AddComment);
            tbl["btnMedProfile"].Click +=new EventHandler(MedProfile_Click);
            tbl["btnICD9"].Click += new EventHandler(ICD9_Click);
            
            // The field grid is built here, while signals are still blocked.
            MakeFieldTable();

            Button btn = tbl["btnPrint"] as Button;
            // The image is loaded by a relative file name, so it resolves against the working
            // directory.
            btn.Image = new Bitmap("print.gif");
            btn.Text = "";
            btn.Click += new EventHandler(btnPrint_Click);

            btn = tbl["btnSpell"] as Button;
            btn.Click += new EventHandler(btnSpell_Click);


            blockSignals_ = false;
        }

        /// <summary>
        /// Restyles tblFields as four pairs of an auto-sized item column and a 30-pixel indicator
        /// column, plus a trailing 1-pixel style, with every row 30 pixels high; it is hidden
        /// meanwhile so layout runs once when shown again.
        /// </summary>
        private void ResizeFieldTable()
        {
            TableLayoutPanel tbl_fields = this.tbl["tblFields"] as TableLayoutPanel;
            if (tbl_fields != null)
            {
                tbl_fields.Visible = false;

                float w1 = 30;

                tbl_fields.ColumnStyles.Clear();
                tbl_fields.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                tbl_fields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, w1));

                tbl_fields.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                tbl_fields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, w1));

                tbl_fields.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                tbl_fields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, w1));

                tbl_fields.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                tbl_fields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, w1));

                tbl_fields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 1));

                tbl_fields.RowStyles.Clear();
                for (int i = 0; i < tbl_fields.RowCount; ++i)
                {
                    tbl_fields.RowStyles.Add(new RowStyle(SizeType.Absolute, 30));
                }

                tbl_fields.Visible = true;
            }
        }

        /// <summary>
        /// Lays titles into tblFields column by column: each title fills one row, with its items in
        /// an even column and its key control in the next column. After 22 rows it wraps to the
        /// next pair, so the 23rd title goes to row 0, column 2, and the four pairs hold 88 titles.
        /// </summary>
        private void MakeFieldTable()
        {
            TableLayoutPanel tbl_fields = this.tbl["tblFields"] as TableLayoutPanel;
            if (tbl_fields != null)
            {
                tbl_fields.Parent.MaximumSize = new Size(1000, 2000);
                tbl_fields.ColumnCount = 8;
                tbl_fields.RowCount = 22;
                tbl_fields.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
                tbl_fields.Parent.Margin = new Padding(10);

                int row = 0;
                int col = 0;
                foreach (SVVisit.Title t in SVVisit.Titles)
                {
                    TableLayoutPanel tbl_items = null;
                    // Titles with more than one item get a nested borderless panel that holds the
                    // items side by side in one row.
                    if (t.Items.Count > 1)
                    {
                        tbl_items = new TableLayoutPanel();
                        tbl_items.BorderStyle = BorderStyle.None;
                        tbl_items.ColumnStyles.Clear();
                        tbl_fields.Controls.Add(tbl_items, col, row);
                    }

                    List<Control> cl = new List<Control>();
                    foreach (string key in t.Items)
                    {
                        // "[bNNN]" becomes a checkbox tagged "bNNN", with the brackets stripped.
                        if (key.StartsWith("[b") && key.EndsWith("]"))
                        {
                            CheckBox cb = new CheckBox();
                            cb.AutoSize = true;
                            cb.Tag = key.Substring(1, key.Length - 2);
                            cl.Add(cb);
                            cb.CheckedChanged += new EventHandler(B_Changed);
                        }
                        else if (key.StartsWith("[s") && key.EndsWith("]"))
                        {
                            // Item "[s214]" is a date field shown as a button that opens a date
                            // picker.
                            if (key == "[s214]")
                            {
                                Button s = new Button();
                                cl.Add(s);
                                s.Tag = key.Substring(1, key.Length - 2);
                                s.Click += new EventHandler(Date214_click);
                            }
                            else
                            {
                                // Other "[s...]" items are text boxes that are stored when focus
                                // leaves them or Enter is released.
                                TextBox s = new TextBox();
                                s.Tag = key.Substring(1, key.Length - 2);
                                cl.Add(s);
                                s.Leave += new EventHandler(S_Changed);
                                s.KeyUp += new KeyEventHandler(TextField_KeyUp);
                            }
                        }
                        else
                        {
                            // Anything not bracketed is shown as plain label text.
                            Label l = new Label();
                            l.Text = key;
                            l.AutoSize = true;
                            cl.Add(l);
                        }
                    }

                    int k = 0;
                    foreach (Control c in cl)
                    {
                        // Without a nested panel the title has at most one item, which goes
                        // straight into the grid cell.
                        if (tbl_items == null)
                        {
                            tbl_fields.Controls.Add(c, col, row);
                            break;
                        }

                        tbl_items.ColumnStyles.Add(
                            new ColumnStyle(SizeType.AutoSize));
                        tbl_items.Controls.Add(c, k++, 0);
                    }
                    // Labels are added too, but with no Tag they are skipped when refreshing.
                    controls_.AddRange(cl);

                    if (t.Key != null && t.Key.Length > 0)
                    {
                        // A key starting with "b" gets a checkbox and one starting with "d" gets a
                        // cycling state button; other keys get no control in the indicator cell.
                        if (t.Key.StartsWith("b"))
                        {   
                            CheckBox cb = new CheckBox();
                            cb.Tag = t.Key;
                            tbl_fields.Controls.Add(cb, col + 1, row);
                            cb.Dock = DockStyle.Fill;
                            controls_.Add(cb);
                            cb.CheckedChanged += new EventHandler(B_Changed);
                        }
                        else if (t.Key.StartsWith("d"))
                        {
                            Button b = new Button();
                            b.MaximumSize = new Size(25, 25);
                            b.FlatStyle = FlatStyle.Flat;
                            b.TextAlign = ContentAlignment.TopCenter;
                            b.Font = new Font("Tahoma", 9, FontStyle.Bold);
                            b.Tag = t.Key;
                            b.Dock = DockStyle.Fill;
                            tbl_fields.Controls.Add(b, col + 1, row);
                            controls_.Add(b);
                            b.FlatAppearance.BorderColor = Color.LightGray;
                            b.Click += new EventHandler(D_Click);
                        }
                    }
                    else
                    {
                        // Titles without a key get a gray filler in the indicator column.
                        Label l = new Label();
                        l.BackColor = Color.LightGray;
                        l.Dock = DockStyle.Fill;
                        tbl_fields.Controls.Add(l, col + 1, row);
                    }

                    // After the last row, placement moves two columns right and back to the top.
                    if (++row >= tbl_fields.RowCount)
                    {
                        row = 0;
                        col += 2;
                    }
                }
            }
        }

        /// <summary>
        /// Opens a date dialog seeded from the button text parsed as MM/dd/yyyy, or with today when
        /// the text does not parse. The choice is stored as MM/dd/yyyy text, and the button only
        /// shows it once the store accepts it.
        /// </summary>
        private void Date214_click(object sender, EventArgs e)
        {
            Button b = sender as Button;
            if (b != null)
            {
                Utils.Dialog.AskDate d = new Utils.Dialog.AskDate();
                d.UseEmpty = true;
                DTime dt = DTime.fromMMddyyyy(b.Text, "/");
                if (dt != null)
                    d.Date = dt;
                else
                    d.Date = new DTime(DateTime.Now.Date);

                if (d.ShowDialog() == DialogResult.OK)
                {
                    if (svisit_.SetSField(b.Tag as string, DTime.ToMMddyyyy(d.Date, "/")))
                    {
                        b.Text = DTime.ToMMddyyyy(d.Date, "/");
                        Changed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Releasing Enter commits the text right away, through the same path as leaving the box.
        /// </summary>
        void TextField_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                S_Changed(sender, e);
            }
        }

        /// <summary>
        /// Shows stored state 1, 2 or 3 as the minus, plus or pm image; any other value removes the
        /// image.
        /// </summary>
        void RefreshDButton(Button box, uint val)
        {
            if (box != null)
            {
                Image old = box.Image;
                switch (val)
                {
                    case 1:
                        box.Image = new Bitmap("minus.jpg");
                        box.ImageAlign = ContentAlignment.MiddleLeft;
                        break;
                    case 2:
                        box.Image = new Bitmap("plus.jpg");
                        box.ImageAlign = ContentAlignment.MiddleLeft;
                        break;
                    case 3:
                        box.Image = new Bitmap("pm.jpg");
                        box.ImageAlign = ContentAlignment.MiddleLeft;
                        break;
                    default:
                        if (box.Image != null)
                        {
                            // The old image is disposed here and box.Image becomes null, so the
                            // later dispose of old is skipped for this case.
                            box.Image.Dispose();
                            box.Image = null;
                        }
                        break;
                }
                // A new image replaces the old one, which is released here.
                if (old != null && box.Image != null) old.Dispose();
            }
        }

        /// <summary>
        /// Each click advances the stored state by one, modulo 4.
        /// </summary>
        void D_Click(object sender, EventArgs e)
        {
            Button b = sender as Button;
            if(b != null && b.Tag != null)
            {
                string member = b.Tag as string;
                if (member.Length > 0)
                {
                    uint val = svisit_.DFields.ContainsKey(member) ?
                        svisit_.DFields[member].Value : 0;
                    // A missing entry counts as 0, so the first click stores 1; from 3, (3 + 1) %
                    // 4 gives 0 and clears the image.
                    val = (val + 1) % 4;

                    // The image changes only after the store accepts the new value.
                    if (svisit_.SetDField(member, val))
                    {
                        Changed = true;
                        RefreshDButton(b, val);
                    }
                }
            }
        }

        void B_Changed(object sender, EventArgs e)
        {
            CheckBox b = sender as CheckBox;
            // Ignores the ticks that filling the form from stored data raises.
            if (b != null && b.Tag != null && !blockSignals_)
            {
                string member = b.Tag as string;
                if (member.Length > 0)
                {
                    uint val = (uint)(b.Checked ? 1 : 0);
                    // b115 and b116 exclude each other: ticking b115 stores b115 = 1 and b116 = 0,
                    // and unticking it stores the reverse.
                    if(member == "b115" || member == "b116")
                    {
                        string mem2 = member == "b115" ? "b116" : "b115";
                        if (svisit_.SetDField(member, val) &&
                             svisit_.SetDField(mem2, 1-val))
                        {
                            b.Checked = val == 1;
                            Changed = true;
                            // Refreshing b116's box raises its CheckedChanged, which stores the
                            // same pair again; the b115 box already matches, so the chain stops
                            // there.
                            FillFieldMembers(mem2);
                        }
                    }
                    else
                    {
                        if (svisit_.SetDField(member, val))
                        {
                            // Reassigns the current state, which raises no further event.
                            b.Checked = val == 1;
                            Changed = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores a text box's content in SFields under its Tag; it runs on both focus loss and
        /// Enter.
        /// </summary>
        void S_Changed(object sender, EventArgs e)
        {
            TextBox b = sender as TextBox;
            if (b != null && b.Tag != null)
            {
                string member = b.Tag as string;
                if (member.Length > 0)
                {
                    string val = b.Text;
                    if (svisit_.SetSField(member, val))
                    {
                        b.Text = val;
                        Changed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes every tagged control from the visit.
        /// </summary>
        void FillFieldMembers()
        {
            FillFieldMembers("");
        }

        /// <summary>
        /// Pushes stored values into tagged controls: a "b" Tag ticks a checkbox when the value is
        /// 1, an "s" Tag sets text, and a "d" Tag sets the state image. A non-empty start limits
        /// the refresh to Tags beginning with it.
        /// </summary>
        void FillFieldMembers(string start)
        {
            try
            {
                foreach (Control c in controls_)
                {
                    string member = c.Tag as string;
                    if (member != null && member.Length > 0)
                    {
                        if (start.Length > 0 && !member.StartsWith(start))
                            continue;
                        if (member.StartsWith("b"))
                        {
                            CheckBox cb = c as CheckBox;
                            if (cb != null)
                            {
                                cb.Checked = svisit_.DFields.ContainsKey(member) ? 
                                    svisit_.DFields[member].Value == 1 : false;
                            }
                        }
                        else if (member.StartsWith("s"))
                        {
                            if (member == "s214")
                            {
                                Button s = c as Button;
                                if (s != null)
                                {
                                    s.Text = svisit_.SFields.ContainsKey(member) ?
                                        svisit_.SFields[member].Value : "";
                                }
                            }
                            else
                            {
                                TextBox s = c as TextBox;
                                if (s != null)
                                    s.Text = svisit_.SFields.ContainsKey(member) ?
                                        svisit_.SFields[member].Value : "";
                            }
                        }
                        else if (member.StartsWith("d"))
                        {
                            Button b = c as Button;
                            uint val = svisit_.DFields.ContainsKey(member) ?
                                svisit_.DFields[member].Value : 0;
                            RefreshDButton(b, val);
                        }
                    }
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Opens the client's medication profile as a modal dialog.
        /// </summary>
        private void MedProfile_Click(object sender, EventArgs e)
        {
            UI.MedProfileForm f = new UI.MedProfileForm(client_);
            f.ShowDialog();
        }

        /// <summary>
        /// Opens the client's diagnosis items as a modal dialog.
        /// </summary>
        private void ICD9_Click(object sender, EventArgs e)
        {
            SELRABEX.DiagnosisItemForm f = new SELRABEX.DiagnosisItemForm(client_);
            f.ShowDialog();
        }


        private void RefreshALevelControls()
        {
            // The container of tblALevelNeeded is shown only while rbALevel2 is checked.
            tbl["tblALevelNeeded"].Parent.Visible = (tbl["rbALevel2"] as RadioButton).Checked;
        }

        private void rbALevel2_CheckedChanged(object sender, EventArgs e)
        {
            RefreshALevelControls();
        }

        void btnPrint_Click(object sender, EventArgs e)
        {
            // Builds the visit report for this client and visit and opens its preview.
            Reports.SVVisitReport report = new Reports.SVVisitReport(client_, svisit_);
            report.Preview();
        }


        /// <summary>
        /// Appends the chosen stock comment to the comment box after two spaces, then trims leading
        /// and trailing spaces and newlines and replaces each double space with one. For example,
        /// "a" plus "b" becomes "a  b", then "a b".
        /// </summary>
        private void AddComment(object sender, EventArgs e)
        {
            TextBox tb = tbl["teComment"] as TextBox;
            string s = tb.Text += "  " + 
                (tbl["cobComments"] as ComboBox).Text;
            tb.Text = s.Trim(new char[] { '\n', ' ' }).Replace("  ", " ");
            tbl["teComment"].Focus();
            tbl["btnAddComment"].Focus();
        }

        /// <summary>
        /// Reads svisitform.xml from the working directory and returns true at the first TABLE
        /// element that tableFormat loads. It returns false when the file is missing or no such
        /// element loads.
        /// </summary>
        private bool LoadTableFormat()
        {
            string svisit_form = "svisitform.xml";
            if (File.Exists(svisit_form))
            {
                string data = File.ReadAllText(svisit_form);
                System.Xml.XmlTextReader reader = new XmlTextReader(data, XmlNodeType.Document, null);
                // With no resolver, external entities or DTDs referenced by the file are not
                // fetched.
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    if (reader.Name.ToUpper() == "TABLE")
                        if (reader.NodeType == XmlNodeType.Element)
                            if (tableFormat.LoadXml(reader))
                                return true;
                }
            }
            return false;
        }

        private void SVisitForm_Load(object sender, EventArgs e)
        {
            IDbConnection con = DBUtils.OpenConnection;
            ComboBox cob = tbl["cobComments"] as ComboBox;
            BaseObject<DataModel.DictItem>.List_t list = new BaseObject<DataModel.DictItem>.List_t();
            // The combo box only gets a data source when the comment list loads.
            if (DataModel.Comment.LoadList(DataModel.Comment.Type.AssMonth, con, null, list))
            {
                cob.DataSource = list;
            }
            // Clears the selection so no comment starts out chosen.
            cob.SelectedIndex = -1;
        }

        private void SVisitForm_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// If the comment text differs from the value the table last recorded, the text is captured
        /// and the visit is marked changed.
        /// </summary>
        private void SVisitForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            TextBox tb = tbl["teComment"] as TextBox;
            if (tbl.OldTextValue(tb) != tb.Text)
            {
                tbl.CaptureText(tb);
                Changed = true;
            }
        }

        /// <summary>
        /// The field grid is restyled on every resize.
        /// </summary>
        private void SVisitForm_Resize(object sender, EventArgs e)
        {
            ResizeFieldTable();
        }

        private void btnSpell_Click(object sender, EventArgs e)
        {
            // Spell-checks the comment box in place.
            TextBox tb = tbl["teComment"] as TextBox;
            ASpellChecker a = new ASpellChecker(tb);
            a.Check();
        }

        private void btnViewLetters_Click(object sender, EventArgs e)
        {
        }

        private void btnMSRF_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Disposes designer components before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: one table docked to fill the form, plus the handlers for load, closing
        /// and resize.
        /// </summary>
        private void InitializeComponent()
        {
            this.table = new System.Windows.Forms.TableLayoutPanel();
            this.SuspendLayout();
            // 
            // table
            // 
            this.table.AutoSize = true;
            this.table.ColumnCount = 1;
            this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.table.Dock = System.Windows.Forms.DockStyle.Fill;
            this.table.Location = new System.Drawing.Point(0, 0);
            this.table.Name = "table";
            this.table.RowCount = 1;
            this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 766F));
            this.table.Size = new System.Drawing.Size(1192, 746);
            this.table.TabIndex = 0;
            // 
            // SVVisitEntryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(1192, 746);
            this.Controls.Add(this.table);
            this.Name = "SVVisitEntryForm";
            this.Text = "SVVisitEntryForm";
            this.Load += new System.EventHandler(this.SVisitForm_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SVisitForm_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SVisitForm_FormClosing);
            this.Resize += new System.EventHandler(this.SVisitForm_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    

}
