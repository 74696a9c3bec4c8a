/*
 * ProgressNoteListForm: the progress notes of a client; Add, Edit (or double-click), Delete and
 * Print (preview of the selected note). A note is edited in ProgressNoteListForm.NoteForm.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

public class ProgressNoteListForm : Form
{
    private Client client_;
    /// <summary>
    /// With MultiSelect off and FullRowSelect on, at most one note is selected, and Selected reads
    /// it from the row's Tag. HideSelection off keeps the row highlighted while a button has focus.
    /// </summary>
    private ListView list_ = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };

    public ProgressNoteListForm(Client client)
    {
        client_ = client;
        Text = "Progress Notes: " + client.FullName;
        Width = 700; Height = 450;
        StartPosition = FormStartPosition.CenterParent;
        list_.Columns.Add("Date", 90);
        list_.Columns.Add("Focus", 160);
        list_.Columns.Add("Note", 420);
        list_.DoubleClick += (s, e) => Edit();
        FlowLayoutPanel buttons = Utils.Dialog.Frame.Buttons(new Dictionary<string, Action> { { "Add", Add }, { "Edit", Edit }, { "Delete", Delete }, { "Print", Print }, { "Close", Close } });
        Controls.Add(list_);
        Controls.Add(buttons);
        Fill();
    }

    /// <summary>
    /// Reloads the client's notes from the database on each call and rebuilds the list, so it shows
    /// stored data after every save or delete; rows keep the newest-first order of
    /// ProgressNote.Load.
    /// </summary>
    private void Fill()
    {
        ProgressNote.List_t notes = new ProgressNote.List_t();
        ProgressNote.Load(DBUtils.OpenConnection, client_.Id, notes);
        list_.Items.Clear();
        foreach (ProgressNote n in notes)
        {
            // FocusMembers and FocusTitles are paired by index, so both arrays must keep the same
            // length and order. For example, a note with f_health and f_other set shows "Health,
            // Other".
            string focus = string.Join(", ", ProgressNote.FocusMembers.Select((m, i) => n.getBool(m) ? ProgressNote.FocusTitles[i] : null).Where(t => t != null).ToArray());
            // Line breaks are turned into spaces so each note fits on one row, and Tag keeps the
            // note object for Selected.
            list_.Items.Add(new ListViewItem(new string[] { DTime.ToMMddyyyy(n.Date, "/"), focus, n.Note.Replace("\r", " ").Replace("\n", " ") }) { Tag = n });
        }
    }

    /// <summary>
    /// Null when no row is selected; Edit, Delete and Print do nothing in that case.
    /// </summary>
    private ProgressNote Selected
    {
        get { return list_.SelectedItems.Count > 0 ? list_.SelectedItems[0].Tag as ProgressNote : null; }
    }

    private void Add()
    {
        // A new note dated today with every box cleared; it reaches the database only if the
        // dialog ends with OK and the save succeeds.
        Open(new ProgressNote(client_.Id, DateTime.Today));
    }

    private void Edit()
    {
        if (Selected != null) Open(Selected);
    }

    private void Open(ProgressNote n)
    {
        NoteForm f = new NoteForm(n);
        // The list is refreshed only when the user pressed OK and DBSaveMessage reported success.
        if (f.ShowDialog(this) == DialogResult.OK && n.DBSaveMessage(DBUtils.OpenConnection)) Fill();
    }

    private void Delete()
    {
        ProgressNote n = Selected;
        // Asks for confirmation first, then refreshes only if the delete succeeded.
        if (n != null && MessageBox.Show("Delete this note?", "", MessageBoxButtons.YesNo) == DialogResult.Yes && n.DBDeleteMessage(DBUtils.OpenConnection)) Fill();
    }

    private void Print()
    {
        if (Selected != null) new SELRABEX.ProgressNoteReport(Selected).Preview();
    }

    /// <summary>
    /// Edits the date, the check boxes and the text of one note; OK puts them in the note.
    /// </summary>
    public class NoteForm : Form
    {
        private ProgressNote note_;
        private TextBox date_ = new TextBox { Width = 100 };
        private TextBox text_ = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical, MaxLength = 4000 };
        private Dictionary<string, CheckBox> checks_ = new Dictionary<string, CheckBox>();

        public NoteForm(ProgressNote note)
        {
            note_ = note;
            Text = "Progress Note";
            Width = 560; Height = 420;
            StartPosition = FormStartPosition.CenterParent;
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            top.Controls.Add(new Label { Text = "Date (MM/dd/yyyy):", AutoSize = true });
            date_.Text = DTime.ToMMddyyyy(note.Date, "/");
            top.Controls.Add(date_);
            FlowLayoutPanel focusPanel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            FlowLayoutPanel visitTypePanel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            visitTypePanel.Controls.Add(new Label { Text = "Visit type:", AutoSize = true });
            for (int i = 0; i < ProgressNote.FocusMembers.Length; i++) focusPanel.Controls.Add(check(ProgressNote.FocusMembers[i], ProgressNote.FocusTitles[i]));
            for (int i = 0; i < ProgressNote.VisitTypeMembers.Length; i++) visitTypePanel.Controls.Add(check(ProgressNote.VisitTypeMembers[i], ProgressNote.VisitTypeTitles[i]));
            text_.Text = note.Note;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK" };
            ok.Click += ok_Click;
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            // Docking is applied from the last added control to the first. The buttons take the
            // bottom edge, then the date row, focus row and visit-type row stack from the top, and
            // the text box, added first, fills what is left.
            Controls.Add(text_);
            Controls.Add(visitTypePanel);
            Controls.Add(focusPanel);
            Controls.Add(top);
            Controls.Add(buttons);
            CancelButton = cancel;
        }

        private CheckBox check(string member, string title)
        {
            // Each box starts from the note's stored value. It is registered under its column name
            // so ok_Click can write it back.
            CheckBox c = new CheckBox { Text = title, AutoSize = true, Checked = note_.getBool(member) };
            checks_[member] = c;
            return c;
        }

        void ok_Click(object sender, EventArgs e)
        {
            // Null when the text is not MM/dd/yyyy; the form then stays open and the note is
            // unchanged.
            DTime d = DTime.fromMMddyyyy(date_.Text, "/");
            if (d == null)
            {
                MessageBox.Show("The date is not MM/dd/yyyy");
                return;
            }
            note_.set("date", d);
            note_.set("note", text_.Text);
            // Every check box is written to its column as 1 or 0.
            foreach (KeyValuePair<string, CheckBox> c in checks_) note_.set(c.Key, c.Value.Checked ? 1 : 0);
            // Only this path returns OK; the Cancel button closes with Cancel and changes nothing
            // in the note.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
