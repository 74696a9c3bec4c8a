/*
 * Edits a letter's CCNF record in a form whose controls are laid out from ccnfform.xml by a
 * DateFieldTable. The table never touches the record directly: it raises get and set events. These
 * handlers map each event to a ccnf_ field, to the letter's date, or to single-character flags
 * packed into the c_checks string. Buttons add stock comments, print, open the native page editor
 * and list the client's letters, while two list boxes move cancelled visits on and off the letter.
 * Any edit sets changed_, which makes closing ask whether to save.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RegDoc;
using System.Xml;
using System.IO;

namespace SELRABEX
{
    public partial class CCNFForm : Form
    {
        /// <summary>
        /// Layout read from ccnfform.xml; Make uses it to build the controls inside table.
        /// </summary>
        private TableLayoutFormat tableFormat = null;
        private DateFieldTable tbl = new DateFieldTable();
        /// <summary>
        /// The letter's CCNF record, read and written through get and set.
        /// </summary>
        private CCNF ccnf_ = null;
        private Letter let_ = null;
        /// <summary>
        /// True while handlers are being attached; the set handlers ignore changes during that
        /// time.
        /// </summary>
        private bool blockSignals = false;
        /// <summary>
        /// Set by any edit and checked when the form closes.
        /// </summary>
        private bool changed_ = false;
        /// <summary>
        /// Linked visits and unlinked cancelled visits; both list boxes are found in the generated
        /// layout by MakeEvents.
        /// </summary>
        private ListBox lstVisits = null;
        private ListBox lstFreeVisits = null;

        public CCNFForm(Letter let)
        {
            let_ = let;
            ccnf_ = let.CCNF;
            InitForm();
        }

        /// <summary>
        /// Order matters here. The designer table must exist before Make fills it, and handlers
        /// must be attached before FillMembers pulls values through them. RefreshVisits also needs
        /// the list boxes that MakeEvents finds. If the layout file or Make fails, none of these
        /// steps run.
        /// </summary>
        private void InitForm()
        {
            InitializeComponent();
            tableFormat = new TableLayoutFormat();
            if (LoadTableFormat() && tbl.Make(tableFormat, table, DBUtils.OpenConnection))
            {
                MakeEvents();
                tbl.FillMembers();
                RefreshVisits();
            }
        }

        private void tbl_GetDateMember(object sender, DateFieldTable.GetDateArgs e)
        {
            // The member name date maps to the letter's own date. Any other non-empty member is
            // read from the record and comes back null when the stored value is not a DTime.
            if (e.Member == "date")
            {
                e.date = new DTime(let_.Date);
            }
            else if (e.Member.Length > 0)
            {
                e.date = ccnf_.get(e.Member) as DTime;
            }
        }

        private void tbl_SetDateMember(object sender, DateFieldTable.SetDateArgs e)
        {
            // A date member updates the letter's date even while signals are blocked, and it is
            // also stored in the record under date.
            if (e.Member == "date")
            {
                let_.Date = e.NewValue.Date;
            }
            if (e.Member.Length > 0 && !blockSignals)
            {
                ccnf_.set(e.Member, e.NewValue);
                e.Cancel = false;
                changed_ = true;
            }
        }

        private void tbl_SetValueMember(object sender, DateFieldTable.SetValueArgs e)
        {
            if (e.Member.Length > 0 && !blockSignals)
            {
                // Cancel starts set, so a checkbox change that alters nothing is reported as
                // cancelled.
                e.Cancel = true;
                // c_checks:K stands for one flag, which is checked when the character K appears in
                // the c_checks string. With v = AC, checking B gives ACB, and unchecking A removes
                // its first occurrence to give CB.
                if (e.Member.StartsWith("c_checks:"))
                {
                    string k = e.Member.Substring(e.Member.IndexOf(":") + 1);
                    string v = ccnf_.get("c_checks") as string;
                    if (v == null) v = "";
                    // Checkbox values arrive as uint, with 1 meaning checked.
                    bool nv = (uint)e.NewValue == 1;
                    bool ov = v.Contains(k);
                    if (nv && !ov)
                    {
                        v += k;
                        ccnf_.set("c_checks", v);
                        e.Cancel = false;
                        changed_ = true;
                    }
                    else if (!nv && ov)
                    {
                        v = v.Remove(v.IndexOf(k), 1);
                        ccnf_.set("c_checks", v);
                        e.Cancel = false;
                        changed_ = true;
                    }
                }
                else
                {
                    ccnf_.set(e.Member, e.NewValue);
                    e.Cancel = false;
                    changed_ = true;
                }
            }
        }

        private void Save_Click(object sender, EventArgs e)
        {
            // Closing this way still runs FormClosing, which prompts if changed_ is set.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void tbl_GetValueMember(object sender, DateFieldTable.GetValueArgs e)
        {
            if (e.Member.Length > 0)
            {
                if (e.Member.StartsWith("c_checks:"))
                {
                    string k = e.Member.Substring(e.Member.IndexOf(":") + 1);
                    string v = ccnf_.get("c_checks") as string;
                    // Only a one-character key can read as checked, matching the single character
                    // that unchecking removes.
                    e.Value = v != null && k.Length == 1 && v.Contains(k);
                }
                else
                {
                    e.Value = ccnf_.get(e.Member);
                }
            }
        }

        private void MakeEvents()
        {
            this.blockSignals = true;
            tbl.SetValueMember += new DateFieldTable.SetValueEvent(tbl_SetValueMember);
            tbl.GetValueMember += new DateFieldTable.GetValueEvent(tbl_GetValueMember);
            tbl.GetDateMember += new DateFieldTable.GetDateEvent(tbl_GetDateMember);
            tbl.SetDateMember += new DateFieldTable.SetDateEvent(tbl_SetDateMember);
            tbl.get("btnSave").Click += new EventHandler(Save_Click);
            tbl.get("btnViewLetters").Click += new EventHandler(ViewLetters_Click);
            // The display and value members are set here; the list itself is bound in
            // CCNFForm_Load.
            ComboBox cob = tbl.get("cobComments") as ComboBox;
            cob.ValueMember = "Id";
            cob.DisplayMember = "Name";
            tbl.get("btnAddComment").Click += new EventHandler(AddComment);
            tbl.get("btnAddExplain").Click += new EventHandler(AddExplain);
            tbl.get("btnAddDischarge").Click += new EventHandler(AddDischarge);
            tbl.get("btnPrint").Click += new EventHandler(Print_Click);
            tbl.get("btnNative").Click += new EventHandler(Native_Click);
            // Controls are looked up by their names in the layout, so these names must match
            // ccnfform.xml.
            lstVisits = tbl.get("lstVisits") as ListBox;
            lstFreeVisits = tbl.get("lstFreeVisits") as ListBox;
            lstVisits.KeyUp += new KeyEventHandler(lstVisits_KeyUp);
            lstFreeVisits.MouseDoubleClick += new MouseEventHandler(lstFreeVisits_MouseDoubleClick);
            this.blockSignals = false;
        }

        private void Print_Click(object sender, EventArgs e)
        {
            Reports.CCNFReport report = new Reports.CCNFReport(let_);
            report.Preview();
        }

        private void Native_Click(object sender, EventArgs e)
        {
            if (let_ != null && let_.CCNF != null)
            {
                CCNF ccnf = let_.CCNF;
                // A negative version is raised to 1 and kept on the record. The type name is ccnf
                // plus the version, so version 2 gives ccnf2 and version 0 gives plain ccnf.
                if (ccnf.Version < 0) ccnf.Version = 1;
                string type = "ccnf" + (ccnf.Version == 0 ? "" : ccnf.Version.ToString());
                DocTypeField.Dict_t fields = DocTypeField.Load(type);
                PageForm[] pfs = PageForm.Load(type);
                PageMapping[] pms = PageMapping.Load(type);
                // The native editor opens only if the type has fields, page forms and mappings.
                if (fields.Count > 0 && pfs.Length > 0 && pms.Length > 0)
                {
                    CMN.Record record = new CMN.Record();
                    // Only version 1 and up export fields into the record; the data blob is then
                    // applied on top.
                    if (ccnf.Version >= 1) ccnf.ExportToNative(record);
                    // The blob unpacks to alternating names and values, so a, 1, b, 2 sets
                    // record[a] = 1 and record[b] = 2. A name in the blob replaces an exported
                    // value, and an odd-length list is ignored.
                    object[] pairs = CMN.Utils.UnpackTypeObjectList(ccnf.get("data") as byte[]);
                    if (pairs != null && pairs.Length % 2 == 0)
                    {
                        for (int i = 0; i < pairs.Length; i += 2) record[pairs[i] as string] = pairs[i + 1];
                    }
                    DocNativeForm frm = new DocNativeForm(fields, pfs, pms, record, null);
                    frm.ContextFactory = null;
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        // After OK, the record is copied back for version 1 and up, and the table
                        // is refilled to show the native edits.
                        if (ccnf.Version >= 1) ccnf.ImportFromNative(record);
                        tbl.FillMembers();
                    }
                    frm.Dispose();
                }
            }
        }

        private void ViewLetters_Click(object sender, EventArgs e)
        {
            // Needs a letter tied to a client; a ClientId of 0 does nothing.
            if (let_ != null && let_.ClientId != 0)
            {
                LettersListForm.OpenLetterList(let_.ClientId);
            }
        }

        private void lstFreeVisits_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Letter.Context ctx = lstFreeVisits.SelectedItem as Letter.Context;
            // Double-clicking a free visit links it to the letter, and the refresh then moves it
            // to the linked list.
            if (ctx != null)
            {
                let_.AddContext(ctx);
                changed_ = true;
                RefreshVisits();
            }
        }

        private void lstVisits_KeyUp(object sender, KeyEventArgs e)
        {
            // The Delete key unlinks the selected visit. The refresh can put it back in the free
            // list if it is still returned as cancelled without a letter.
            if (Keys.Delete == e.KeyCode)
            {
                Letter.Context ctx = lstVisits.SelectedItem as Letter.Context;
                if (ctx != null)
                {
                    let_.RemoveContext(ctx);
                    changed_ = true;
                    RefreshVisits();
                }
            }
        }

        /// <summary>
        /// Both lists are rebuilt. The client's cancelled visits are filtered by the UIDs already
        /// linked, so a visit never appears in both lists.
        /// </summary>
        private void RefreshVisits()
        {
            lstVisits.Items.Clear();
            List<string> uids = new List<string>();
            foreach (Letter.Context ctx in let_.ContextList)
            {
                uids.Add(ctx.UID);
                lstVisits.Items.Add(ctx);
            }
            lstFreeVisits.Items.Clear();
            SELRABEXVisit.List_t visits = new SELRABEXVisit.List_t();
            SELRABEXVisit.CancelledWithoutLetter(DBUtils.OpenConnection, let_.ClientId, visits);
            foreach (SELRABEXVisit v in visits)
            {
                Letter.Context ctx = new Letter.Context(v);
                if (!uids.Contains(ctx.UID))
                {
                    lstFreeVisits.Items.Add(ctx);
                }
            }
        }

        /// <summary>
        /// Appends the combo's text to the comment box, whereas the explain and discharge buttons
        /// replace the text in their boxes.
        /// </summary>
        private void AddComment(object sender, EventArgs e)
        {
            (tbl.get("teComment") as TextBox).Text += (tbl.get("cobComments") as ComboBox).Text;
            tbl.CaptureText(tbl.get("teComment") as TextBox);
            changed_ = true;
        }

        private void AddExplain(object sender, EventArgs e)
        {
            (tbl.get("teExplain") as TextBox).Text = (tbl.get("cobComments") as ComboBox).Text;
            tbl.CaptureText(tbl.get("teExplain") as TextBox);
            changed_ = true;
        }

        private void AddDischarge(object sender, EventArgs e)
        {
            (tbl.get("teDischarge") as TextBox).Text = (tbl.get("cobComments") as ComboBox).Text;
            tbl.CaptureText(tbl.get("teDischarge") as TextBox);
            changed_ = true;
        }

        /// <summary>
        /// Reads ccnfform.xml from the working directory and scans for TABLE elements, matched
        /// case-insensitively. The first one that loads sets the title and returns true; a missing
        /// file or no loadable TABLE returns false.
        /// </summary>
        private bool LoadTableFormat()
        {
            string path = "ccnfform.xml";
            if (File.Exists(path))
            {
                string xml = File.ReadAllText(path);
                XmlTextReader reader = new XmlTextReader(xml, XmlNodeType.Document, null);
                // With no resolver, the reader does not fetch external DTDs or entities.
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    if ("TABLE" == reader.Name.ToUpper() && reader.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        if (tableFormat.LoadXml(reader))
                        {
                            this.Text = "CCNF";
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private void CCNFForm_Load(object sender, EventArgs e)
        {
            IDbConnection db = DBUtils.OpenConnection;
            ComboBox cob = tbl.get("cobComments") as ComboBox;
            DataModel.DictItem.List_t values = new DataModel.DictItem.List_t();
            // Lists only comments of type CCNF_MIF; if loading fails, the combo gets no data
            // source.
            if (DataModel.Comment.LoadList(DataModel.Comment.Type.CCNF_MIF, db, null, values))
            {
                cob.DataSource = values;
            }
            // The combo starts with no selection, so pressing an add button before choosing an
            // item adds empty text.
            cob.SelectedIndex = -1;
        }

        private void CCNFForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Answering Yes sets OK for the caller of OpenEditor and No sets Cancel, even after
            // Save; the form closes on either answer.
            if (changed_)
            {
                if (MessageBox.Show("Save Changes?", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    this.DialogResult = DialogResult.OK;
                    e.Cancel = false;
                }
                else
                    this.DialogResult = DialogResult.Cancel;
            }
        }
    }
}
