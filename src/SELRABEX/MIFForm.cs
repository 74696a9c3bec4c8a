/*
 * SELRABEX.MIFForm: edits a letter's MIF body: the letter date, the kind, the member lines, the
 * flags (c_checks), the change and discharge dates and texts, a comment (with the stock comments
 * of CCNF_MIF) and the cancelled visits linked to the letter (double-click a free visit to link
 * it, Delete to unlink). Save returns OK; the caller saves the letter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SELRABEX
{
    /// <summary>
    /// A resizable editor over a Letter and its MIF. Save, and also Print, first copy the editors
    /// into the letter and the MIF through Take.
    /// </summary>
    public class MIFForm : Form
    {
        private Letter let_;
        private MIF mif_;
        private TableLayoutPanel table_ = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
        /// <summary>
        /// Maps each MIF member name to its TextBox. text() fills it, and Take reads the boxes back
        /// by the same keys, including "date", "c_date" and "d_date".
        /// </summary>
        private Dictionary<string, Control> boxes_ = new Dictionary<string, Control>();
        /// <summary>
        /// Parallel to MIF.CheckKeys and MIF.CheckTitles. Box i takes its caption from
        /// CheckTitles[i] and its state from CCheck(i), and Take writes CheckKeys[i] when it is
        /// checked.
        /// </summary>
        private CheckBox[] checks_ = new CheckBox[MIF.CheckKeys.Length];
        private ComboBox type_ = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
        private ComboBox comments_ = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 400 };
        private ListBox visits_ = new ListBox { Height = 70, Width = 400, DisplayMember = "Text" };
        private ListBox freeVisits_ = new ListBox { Height = 70, Width = 400, DisplayMember = "Text" };

        public MIFForm(Letter let)
        {
            let_ = let;
            // mif_ is the letter's own MIF object, so Take writes into the letter's data directly.
            mif_ = let.MIF;
            Text = "MIF";
            Width = 700; Height = 900;
            StartPosition = FormStartPosition.CenterParent;
            table_.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table_.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            foreach (MIF.Types t in Enum.GetValues(typeof(MIF.Types))) type_.Items.Add(t);
            type_.SelectedItem = mif_.Type;
            // The letter's date is edited in the "date" box. Take writes it both to let_.Date and
            // to the MIF's "date".
            text("date", "Date (MM/dd/yyyy)", DTime.ToMMddyyyy(let.Date, "/"), false);
            row("Kind", type_);
            text("member", "Member", mif_.getString("member"), false);
            text("medicaid", "Medicaid", mif_.getString("medicaid"), false);
            text("cmname", "Case manager", mif_.getString("cmname"), false);
            FlowLayoutPanel flags = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
            for (int i = 0; i < checks_.Length; i++)
            {
                checks_[i] = new CheckBox { Text = MIF.CheckTitles[i], AutoSize = true, Checked = mif_.CCheck(i) };
                flags.Controls.Add(checks_[i]);
            }
            // The flags panel stacks one check box per CheckKeys entry top-down, without wrapping.
            row("Reason", flags);
            text("c_date", "Change date (MM/dd/yyyy)", DTime.ToMMddyyyy(mif_.getDate("c_date"), "/"), false);
            text("c_text", "Change", mif_.getString("c_text"), true);
            text("d_date", "Discharge date (MM/dd/yyyy)", DTime.ToMMddyyyy(mif_.getDate("d_date"), "/"), false);
            text("d_text", "Discharge", mif_.getString("d_text"), true);
            text("comment", "Comment", mif_.getString("comment"), true);
            DataModel.DictItem.List_t values = new DataModel.DictItem.List_t();
            // The stock comments are added only when LoadList succeeds; otherwise the combo stays
            // empty.
            if (DataModel.Comment.LoadList(DataModel.Comment.Type.CCNF_MIF, DBUtils.OpenConnection, null, values)) comments_.Items.AddRange(values.ToArray());
            Button add = new Button { Text = "Add comment", AutoSize = true };
            // Appends the chosen stock comment to the end of the Comment box, with no separator
            // between texts.
            add.Click += (s, e) => boxes_["comment"].Text += comments_.Text;
            FlowLayoutPanel stock = new FlowLayoutPanel { AutoSize = true };
            stock.Controls.Add(comments_);
            stock.Controls.Add(add);
            row("Stock comments", stock);
            row("Linked visits (Delete unlinks)", visits_);
            row("Cancelled visits (double-click links)", freeVisits_);
            // The Delete key unlinks the selected visit. RefreshVisits then lists it again among
            // the free cancelled visits.
            visits_.KeyUp += (s, e) =>
            {
                Letter.Context ctx = visits_.SelectedItem as Letter.Context;
                if (e.KeyCode == Keys.Delete && ctx != null) { let_.RemoveContext(ctx); RefreshVisits(); }
            };
            // A double-click links the free visit to the letter. RefreshVisits then moves it into
            // the linked list.
            freeVisits_.DoubleClick += (s, e) =>
            {
                Letter.Context ctx = freeVisits_.SelectedItem as Letter.Context;
                if (ctx != null) { let_.AddContext(ctx); RefreshVisits(); }
            };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            Button save = new Button { Text = "Save" };
            // The form closes with OK only after Take has accepted the dates. Saving the letter is
            // left to the caller.
            save.Click += (s, e) => { if (Take()) { DialogResult = DialogResult.OK; Close(); } };
            Button print = new Button { Text = "Print" };
            // Print takes the editors first, so the preview shows the values on screen.
            print.Click += (s, e) => { if (Take()) new Reports.CCNFReport(let_).Preview(); };
            Button letters = new Button { Text = "Letters" };
            letters.Click += (s, e) => LettersListForm.OpenLetterList(let_.ClientId);
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttons.Controls.AddRange(new Control[] { save, print, letters, cancel });
            Controls.Add(table_);
            Controls.Add(buttons);
            CancelButton = cancel;
            // The first fill happens after both lists are built and their handlers wired.
            RefreshVisits();
        }

        /// <summary>
        /// Each call adds a title label and a control as the next pair in the two-column table. The
        /// order of the calls therefore sets the order of the rows.
        /// </summary>
        private void row(string title, Control c)
        {
            table_.Controls.Add(new Label { Text = title, AutoSize = true, Anchor = AnchorStyles.Left });
            table_.Controls.Add(c);
        }

        private void text(string member, string title, string value, bool memo)
        {
            TextBox tb = new TextBox { Text = value, Width = 400, Multiline = memo, Height = memo ? 50 : 20, ScrollBars = memo ? ScrollBars.Vertical : ScrollBars.None };
            boxes_[member] = tb;
            row(title, tb);
        }

        /// <summary>
        /// Rebuilds both lists. Linked visits come from let_.ContextList. Free visits are the
        /// client's cancelled visits without a letter, minus any whose UID is already linked, so a
        /// visit linked in this session and not yet saved appears only once.
        /// </summary>
        private void RefreshVisits()
        {
            visits_.Items.Clear();
            foreach (Letter.Context ctx in let_.ContextList) visits_.Items.Add(ctx);
            List<string> uids = let_.ContextList.Select(c => c.UID).ToList();
            freeVisits_.Items.Clear();
            SELRABEXVisit.List_t visits = new SELRABEXVisit.List_t();
            SELRABEXVisit.CancelledWithoutLetter(DBUtils.OpenConnection, let_.ClientId, visits);
            foreach (SELRABEXVisit v in visits)
            {
                Letter.Context ctx = new Letter.Context(v);
                if (!uids.Contains(ctx.UID)) freeVisits_.Items.Add(ctx);
            }
        }

        /// <summary>
        /// Puts the shown values into the letter and its MIF; false, with a message, when a date
        /// is not a date.
        /// </summary>
        private bool Take()
        {
            Dictionary<string, DTime> dates = new Dictionary<string, DTime>();
            // Checks the three date boxes the same way, but only "date" is required.
            foreach (string d in new string[] { "date", "c_date", "d_date" })
            {
                string s = boxes_[d].Text.Trim();
                // An empty box gives null. Any other text must parse as MM/dd/yyyy. For example,
                // an empty Change date is null and accepted, while an empty letter date fails.
                dates[d] = s.Length == 0 ? null : DTime.fromMMddyyyy(s, "/");
                if ((s.Length > 0 || d == "date") && dates[d] == null)
                {
                    MessageBox.Show("The date is not MM/dd/yyyy");
                    boxes_[d].Focus();
                    return false;
                }
            }
            // dates["date"] is never null here, since the loop above returns false for an empty or
            // bad letter date.
            let_.Date = dates["date"].Date;
            mif_.set("date", dates["date"]);
            mif_.set("c_date", dates["c_date"]);
            mif_.set("d_date", dates["d_date"]);
            // The selected enum value is stored as a uint.
            mif_.set("type", (uint)(MIF.Types)type_.SelectedItem);
            foreach (string m in new string[] { "member", "medicaid", "cmname", "c_text", "d_text", "comment" }) mif_.set(m, boxes_[m].Text);
            string c = "";
            // c_checks is the CheckKeys entries of the checked boxes joined in index order. With
            // boxes 0 and 2 checked it is CheckKeys[0] + CheckKeys[2]; with none checked it is "".
            for (int i = 0; i < checks_.Length; i++) if (checks_[i].Checked) c += MIF.CheckKeys[i];
            mif_.set("c_checks", c);
            return true;
        }
    }
}
