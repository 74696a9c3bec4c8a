/*
 * Shows a one-day notebook: for the date held on btnDate and an optional chosen client, Reset
 * loads that day's client notes and the attendance week around the date, and groups SELRABEX and RN
 * visits and notes by date and client id. It then lays out one block of grid rows per client, with
 * visits and notes each filling downward from the client's first row. Double-clicking a note cell
 * or a phrase in lstNotes goes through EditNote, which saves or deletes the note in one
 * transaction and, for one facility value, queues an outbox message in that same transaction.
 * Every date and client control changes date_ or client_ and then calls Reset. While the changes
 * dictionary has any entry, Reset, the day-step buttons and closing the form are all refused.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using Sql;
using UI;
using Utils;
using Utils.Dialog;
using Reports;

namespace SELRABEX
{
    public partial class ClientNoteBookForm : Form
    {
        /// <summary>
        /// The current date lives on btnDate.Tag as a DTime, so the button is both its storage and
        /// its display. The getter needs Tag to be a DTime already, which the constructor sets
        /// before anything reads it.
        /// </summary>
        DateTime date_ {
            get {
                return (btnDate.Tag as DTime).Date;
            }
            set {
                btnDate.Tag = new DTime(value);
                btnDate.Text = DTime.ToMMddyyyy(value, "/");
            }
        }

        /// <summary>
        /// While true, Reset updates the client button text and then returns before touching the
        /// grid. The constructor and the day-step handlers raise it around their date_ assignments.
        /// </summary>
        bool blocksignals_ = false;
        Client client_ = null;
        /// <summary>
        /// Phrase cache keyed by a normalized form of each note, with display text as values. It
        /// stays null until Notes first runs, and nothing in this form clears it afterward.
        /// </summary>
        SortedList<string, string> notes_ = null;

        /// <summary>
        /// Digits removed from both the key and the display text in AddTmpNote, so phrases that
        /// differ only in their numbers collapse into one entry.
        /// </summary>
        String[] digits = {"0","1","2","3","4","5","6","7","8","9"};

        /// <summary>
        /// Attendance for the week containing date_. Reset rebuilds it, and it is passed to the
        /// visit edit forms.
        /// </summary>
        WeekAttendance week_ = null;

        /// <summary>
        /// Text boxes marked as edited by te_TextChanged. Any entry here blocks Reset, day stepping
        /// and closing the form.
        /// </summary>
        Dictionary<TextBox, bool> changes = new Dictionary<TextBox, bool>();

        bool changed = false;
        /// <summary>
        /// Sets the date and client with blocksignals_ raised. The grid is filled later, when the
        /// Load handler calls Reset.
        /// </summary>
        public ClientNoteBookForm(DateTime date, Client client)
        {
            InitializeComponent();
            blocksignals_ = true;
            date_ = date;
            client_ = client;
            blocksignals_ = false;
        }

        private void ClientNoteBookForm_Load(object sender, EventArgs e)
        {
            Reset();
        }
        /// <summary>
        /// Builds two versions of a note. The key is lower-cased, trimmed, has its space runs
        /// collapsed and then loses all digits, spaces and the punctuation listed below. The
        /// display text has line breaks turned into spaces, is trimmed of dots, commas and spaces,
        /// and loses its digits. For example, "Ate lunch 2 times." gives the key "atelunchtimes"
        /// and shows as "Ate lunch  times". A later "ate lunch 3 times" maps to the same key and is
        /// skipped. Input such as "12:30" strips down to an empty key and is ignored. notes_ must
        /// already be allocated.
        /// </summary>
        void AddTmpNote(string s)
        {
            string working = s.ToLower().Trim(new char[] { ' ', '\n', '\r' });
            while (working.Contains("  ")) working = working.Replace("  ", " ");

            string wnotes = s.Replace("\n", " ").Replace("\r", " ").Trim(new char[] { '.', ',', ' ' });
            foreach (String digit in digits)
            {
                working = working.Replace(digit, "");
                wnotes = wnotes.Replace(digit, "");
            }
            working = working.Replace(" ", "").Replace(".", "").Replace(";", "").Replace("-","")
                .Replace(",", "").Replace(":", "").Replace("?", "");
            if (working.Length == 0) return;
            if (wnotes.Length == 0) return;
            
            // On a duplicate key the first text added wins. Because the query sorts by text, that
            // is the text that comes first in that order.
            if(!notes_.ContainsKey(working))
            {
                notes_.Add(working, wnotes);
            }
        }
        /// <summary>
        /// Builds the phrase list on first use from distinct trimmed note texts saved in the last
        /// 60 days. That window is measured from the database server's current time, not from
        /// date_. If the load fails, notes_ stays empty but non-null, so the query is not retried.
        /// Values come back in SortedList key order, so the list box is ordered by normalized key,
        /// not by display text.
        /// </summary>
        List<string> Notes {
            get {
                if (notes_ == null)
                {
                    notes_ = new SortedList<string, string>();
                    BaseObject<DBObject>.List_t nl = new BaseObject<DBObject>.List_t();

                    bool ok = BaseObject<DBObject>.LoadList(SqlMacros.QueryCommand("select distinct trim(text) as text from client_notes WHERE DATE >= ADDDATE(NOW(),INTERVAL -60 DAY) order by text", DBUtils.OpenConnection, null), nl);
                    if (ok)
                    {
                        foreach (DBObject o in nl)
                        {
                            AddTmpNote(o.getString("text"));
                        }
                    }
                }
                return notes_.Values.ToList<String>();
            }
        }
        /// <summary>
        /// Rebuilds the visit cell at vrow from the visit object stored in that cell's Tag, which
        /// Reset or the edit handler set beforehand. The text has one item per line: type and
        /// interval, status, the cancel reason when cancelled, and the worker's name and phones.
        /// The colors come from the visit itself. A row whose Tag holds neither visit type is left
        /// untouched.
        /// </summary>
        void FillVisit(int vrow)
        {
            SELRABEXVisit visit = null;
            RNVisit rnvisit = null;

            if ((visit = gv[cVisit.Index, vrow].Tag as SELRABEXVisit) != null)
            {
                String visittext = "PCS:" + (visit.Shift == null ? "" : visit.Shift.IntervalInfo); ;
                visittext += "\n" + visit.Status.ToString();
                // For a SELRABEX visit, a cancel reason that cannot be found shows the "!!!Unknown!!!"
                // marker on the status line.
                if (visit.Status == SELRABEXVisit.Statuses.Cancelled)
                {
                    CancelReason reason = CancelReason.Find(visit.Reason);
                    visittext = visittext + " [" + (reason == null ? "!!!Unknown!!!" : reason.Name) + "]";
                }

                // A zero EmployeeId skips the worker lines. The phone pair is trimmed of commas
                // and spaces: phone1 "A" with an empty phone2 gives "A, " and becomes "A", and two
                // empty phones give an empty line.
                if (visit.EmployeeId != 0u)
                {
                    string phonenumber = Employee.Get(visit.EmployeeId).getString("phone1") + ", " + Employee.Get(visit.EmployeeId).getString("phone2");
                    phonenumber = phonenumber.Trim(new char[] { ' ', ',' });
                    visittext = visittext + "\n" + Employee.Get(visit.EmployeeId).FullName;
                    visittext = visittext + "\n" + phonenumber;
                }
                
                gv[cVisit.Index, vrow].Value = visittext;

                Color BG = Color.White;
                Color FG = Color.Black;
                // White on black are only defaults; GetDrawColors may overwrite either one through
                // the ref parameters.
                visit.GetDrawColors(ref BG, ref FG);

                gv[cVisit.Index, vrow].Style.BackColor = BG;
                gv[cVisit.Index, vrow].Style.ForeColor = FG;
            }else if((rnvisit = gv[cVisit.Index, vrow].Tag as RNVisit) != null){
                String visittext = rnvisit.SubTypeTitle + ":" + (rnvisit.Shift == null ? "" : rnvisit.Shift.IntervalInfo);
                visittext += "\n" + rnvisit.Status.ToString();
                // The RN branch adds the reason only when Reason is non-zero, and puts it on its
                // own line rather than the status line; a reason that cannot be found shows the
                // same marker as above.
                if ((rnvisit.Status == RNVisit.Statuses.Cancelled) && (rnvisit.Reason != 0))
                {
                    CancelReason reason = CancelReason.Find(rnvisit.Reason);
                    visittext = visittext + "\n" + " [" + (reason == null ? "!!!Unknown!!!" : reason.Name) + "]";
                }
                if (rnvisit.EmployeeId != 0u)
                {
                    string phonenumber = Employee.Get(rnvisit.EmployeeId).getString("phone1") + ", " + Employee.Get(rnvisit.EmployeeId).getString("phone2");
                    phonenumber = phonenumber.Trim(new char[] { ' ', ',' });
                    visittext = visittext + "\n" + Employee.Get(rnvisit.EmployeeId).FullName;
                    visittext = visittext + "\n" + phonenumber;
                }
                
                gv[cVisit.Index, vrow].Value = visittext;

                Color BG = Color.White;
                Color FG = Color.Black;
                rnvisit.GetDrawColors(ref BG, ref FG);

                gv[cVisit.Index, vrow].Style.BackColor = BG;
                gv[cVisit.Index, vrow].Style.ForeColor = FG;
            }
        }
        /// <summary>
        /// Rebuilds the whole grid for date_ and client_. It is refused while unsaved edits exist,
        /// and only the client button text is refreshed while blocksignals_ is set.
        /// </summary>
        void Reset()
        {
            if (changes.Count > 0)
            {
                MessageBox.Show("You have unsaved notes");
                return;
            }
            btnClient.Text = (client_ == null ? "Select Client: " : client_.FullName);
            

            if (blocksignals_) return;
            gv.Rows.Clear();
            // Automatic sizing is off while rows are added and is switched back on at the end of
            // this method.
            gv.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            gv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            Dictionary<DateTime, Dictionary<uint, BaseObject<ClientNote>.List_t>> note_dict =
                new Dictionary<DateTime, Dictionary<uint, BaseObject<ClientNote>.List_t>>();

            BaseObject<ClientNote>.List_t notes = new BaseObject<ClientNote>.List_t();
            // From and to are both date_. When no client is chosen, 0 is passed as the client id.
            bool ok = ClientNote.Load(date_, date_, client_==null ? 0u : client_.Id, DBUtils.OpenConnection, notes);

            Dictionary<DateTime, Dictionary<uint, List<IVisit>>> visit_dict =
                new Dictionary<DateTime, Dictionary<uint, List<IVisit>>>();

            week_ = new WeekAttendance();
            week_.SetDate(date_);
            week_.ByClient = true;

            // The week is loaded only if the notes loaded. If either load fails, no visits, notes
            // or gathered clients are used, but a chosen client still gets an empty block.
            ok = ok && week_.Load(DBUtils.OpenConnection);

            BaseObject<Client>.List_t clients = new BaseObject<Client>.List_t();
            if (ok)
            {
                // Visits from the rest of the week are skipped. With no chosen client, each
                // distinct client seen in the visits or notes is gathered for display.
                foreach (SELRABEXVisit v in week_.SELRABEXDict.ClientVisits)
                {
                    if (v.Date != date_) continue;
                    if (client_ == null)
                    {
                        Client cl = Client.Get(v.ClientId);
                        if (cl != null) if (!clients.Contains(cl)) clients.Add(cl);
                    }
                    if (!visit_dict.ContainsKey(v.GetDate()))
                        visit_dict[v.GetDate()] = new Dictionary<uint, List<IVisit>>();
                    if (!visit_dict[v.GetDate()].ContainsKey(v.ClientId))
                        visit_dict[v.GetDate()][v.ClientId] = new List<IVisit>();
                    visit_dict[v.GetDate()][v.ClientId].Add(v);
                 }
                foreach (RNVisit v in week_.RNDict.ClientVisits)
                {
                    if (v.Date != date_) continue;
                    if (client_ == null)
                    {
                        Client cl = Client.Get(v.ClientId);
                        if (cl != null) if (!clients.Contains(cl)) clients.Add(cl);
                    }
                    if (!visit_dict.ContainsKey(v.GetDate()))
                        visit_dict[v.GetDate()] = new Dictionary<uint, List<IVisit>>();
                    if (!visit_dict[v.GetDate()].ContainsKey(v.ClientId))
                        visit_dict[v.GetDate()][v.ClientId] = new List<IVisit>();
                    visit_dict[v.GetDate()][v.ClientId].Add(v);
                }
                foreach (ClientNote cn in notes)
                {
                    if (!note_dict.ContainsKey(cn.Date))
                        note_dict[cn.Date] = new Dictionary<uint, BaseObject<ClientNote>.List_t>();
                    if (!note_dict[cn.Date].ContainsKey(cn.ClientId))
                        note_dict[cn.Date][cn.ClientId] = new BaseObject<ClientNote>.List_t();
                    note_dict[cn.Date][cn.ClientId].Add(cn);

                    if (client_ == null)
                    {
                        Client cl = Client.Get(cn.ClientId);
                        if (cl != null) if (!clients.Contains(cl)) clients.Add(cl);
                    }
                }
            }
            // A chosen client replaces the gathered list, so that client's block appears even on a
            // day with no visits or notes.
            if (client_ != null)
            {
                clients.Clear();
                clients.Add(client_);
            }
            clients = Client.NameOrdered(clients.ToArray());
            // The flag starts true and flips before the first client, so blocks alternate white,
            // AliceBlue, white, and so on.
            bool altcolor = true;
            foreach (Client c in clients)
            {
                // Each client's block begins at this row. Visits fill the visit column and notes
                // fill the note column, each starting here. A new row is added only when a column
                // runs past the last grid row. For example, 3 visits and 1 note use three rows,
                // with the note on the first.
                int clientstart = gv.Rows.Add();
                
                altcolor = !altcolor;

                string clientdata = DTime.ToMMddyyyy(date_, "/") + "\n" + c.FullName + "\n" + c.getString("Phone1") + ", " + c.getString("Phone2");
                clientdata = clientdata.Trim(new char[] { ' ', ',' });
                gv[cClient.Index, clientstart].Value = clientdata;
                gv.Rows[clientstart].Tag = c;
                // Only the client cell of the first row is tinted. Rows added later get the tint
                // through DefaultCellStyle.
                gv[cClient.Index, clientstart].Style.BackColor = altcolor ? Color.White : Color.AliceBlue;

                if (visit_dict.ContainsKey(date_) &&
                    visit_dict[date_].ContainsKey(c.Id))
                {
                    int vrow = clientstart;
                    foreach (IVisit v in visit_dict[date_][c.Id])
                    {
                        SELRABEXVisit pssv = v as SELRABEXVisit;
                        if (pssv != null)
                        {
                            if (vrow >= gv.Rows.Count)
                            {
                                vrow = gv.Rows.Add();
                                gv.Rows[vrow].DefaultCellStyle.BackColor = altcolor ? Color.White : Color.AliceBlue;
                                // Every row in the block carries the client in its Tag, which
                                // EditNote uses when a row has no note object.
                                gv.Rows[vrow].Tag = c;
                            }
                            gv[cVisit.Index, vrow].Tag = pssv;

                            FillVisit(vrow);

                            vrow++;
                        }
                        RNVisit rnv = v as RNVisit;
                        if (rnv != null)
                        {
                            if (vrow >= gv.Rows.Count)
                            {
                                vrow = gv.Rows.Add();
                                gv.Rows[vrow].DefaultCellStyle.BackColor = altcolor ? Color.White : Color.AliceBlue;
                                gv.Rows[vrow].Tag = c;
                            }
                            gv[cVisit.Index, vrow].Tag = rnv;

                            FillVisit(vrow);

                            vrow++;
                        }
                    }
                }
                
                if (!note_dict.ContainsKey(date_))
                    note_dict[date_] = new Dictionary<uint, BaseObject<ClientNote>.List_t>();
                if (!note_dict[date_].ContainsKey(c.Id))
                    note_dict[date_][c.Id] = new BaseObject<ClientNote>.List_t();

                // A client with no notes gets one blank, unsaved ClientNote, so there is always a
                // note cell to double-click.
                if (note_dict[date_][c.Id].Count == 0)
                    note_dict[date_][c.Id].Add(new ClientNote(c.Id, date_));

                int noterow = clientstart;

                foreach (ClientNote cn in note_dict[date_][c.Id])
                {
                    if (noterow >= gv.Rows.Count)
                    {
                        noterow = gv.Rows.Add();
                        gv.Rows[noterow].DefaultCellStyle.BackColor = altcolor ? Color.White : Color.AliceBlue;
                        gv.Rows[noterow].Tag = c;
                    }
                    gv[cNote.Index, noterow].Value = cn.Text;
                    gv[cNote.Index, noterow].Tag = cn;

                    gv[cNote.Index, noterow].Style.BackColor = altcolor ? Color.White : Color.AliceBlue;

                    noterow++;
                }
            }

            // The first call runs the phrase query; later Resets reuse the cached list.
            lstNotes.DataSource = Notes;

            
            gv.Columns[cClient.Index].AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            gv.Columns[cNote.Index].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            gv.Columns[cVisit.Index].AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            gv.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCells;
        }

        /// <summary>
        /// Marks the sending text box as unsaved and turns it yellow, which blocks navigation
        /// through the changes dictionary.
        /// </summary>
        private void te_TextChanged(object sender, EventArgs e)
        {
            TextBox te = sender as TextBox;
            if (te != null)
            {
                changes[te] = true;
                te.BackColor = Color.Yellow;
            }
        }
        /// <summary>
        /// Edits the note in the given row. It uses the note object from the cell Tag, or a new
        /// note for the row's client, and returns if the row has neither. The dialog opens with the
        /// existing text and newval joined by a line break and trimmed: "Ate well" plus "Slept"
        /// becomes "Ate well\r\nSlept". Cancelling changes nothing.
        /// </summary>
        void EditNote(int row, string newval)
        {
            ClientNote cn = gv[cNote.Index, row].Tag as ClientNote;
            string oldtext = (cn == null ? "" : cn.Text);
            if (cn == null)
            {
                Client c = gv.Rows[row].Tag as Client;
                if (c == null) return;
                cn = new ClientNote(c.Id, date_);
            }
            if (cn != null)
            {
                AskLongText te = new AskLongText((cn.Text + "\r\n"+newval).Trim(new char[]{'\r','\n',' '}));
                if (te.ShowDialog() == DialogResult.OK)
                {
                    // The note object takes the new text before it is saved, which is why the
                    // failure branch puts oldtext back.
                    cn.set("text", te.Value);
                }
                else return;
                IDbConnection dbc = DBUtils.OpenConnection;
                IDbTransaction dbt = DBUtils.BeginTransaction(dbc);
                bool ok = true;

                string err = "";
                // Empty text means delete. A note whose Id is not positive has nothing stored, so
                // it counts as success without a database call.
                if (cn.Text.Length == 0)
                {
                    ok = (cn.Id > 0) ? cn.DBDelete(dbc, dbt, ref err) : true;
                    // For that facility value, deleting a stored note also queues an outbox
                    // message with empty text, carrying the same client, date and uid.
                    if ((cn.Id != 0) && ok && Company.Facility == "telbelia")
                    {
                        FTPData.OutboxMessage om = new FTPData.OutboxMessage("selrabex_local_clientnote",
                            "client", cn.ClientId,
                            "date", new DTime(cn.Date),
                            "uid", cn.UID,
                            "text", "");
                        ok = FTPData.CreateOutboxMessage(dbc, dbt, "SELRABEX", om, ref err);
                    }
                }
                else
                {
                    ok = cn.DBSave(dbc, dbt, ref err);
                    if (Company.Facility == "telbelia")
                    {
                        FTPData.OutboxMessage om = new FTPData.OutboxMessage("selrabex_local_clientnote",
                            "client", cn.ClientId,
                            "date", new DTime(cn.Date),
                            "uid", cn.UID,
                            "text", cn.Text);

                        // The outbox message is queued only if the save succeeded, and inside the
                        // same transaction, so the note and the message commit or roll back
                        // together.
                        ok = ok ? FTPData.CreateOutboxMessage(dbc, dbt, "SELRABEX", om, ref err) : ok;
                    }
                }
                if (ok)
                {
                    dbt.Commit();

                    gv[cNote.Index, row].Value = cn.Text;
                    // Keeping the note object in the Tag means the next edit of this cell updates
                    // the same note instead of creating another; a deleted note is dropped, so the
                    // next edit creates a new one.
                    gv[cNote.Index, row].Tag = cn.Text.Length == 0 ? null : cn;
                }
                else
                {
                    // On failure, the transaction is rolled back, the old text is restored in both
                    // the object and the grid, and the error text is shown.
                    dbt.Rollback();
                    cn.set("text",oldtext);
                    gv[cNote.Index, row].Value = oldtext;
                    MessageBox.Show(err);
                }
            }
        }
        /// <summary>
        /// Appends the selected phrase to the note in the first selected grid cell, but only when
        /// that cell is in the note column. A note-column cell without a note object, such as a row
        /// that only holds a visit, gets an empty new-note dialog instead of the phrase.
        /// </summary>
        private void lst_DoubleClick(object sender, EventArgs e)
        {
            DataGridViewCell cell = gv.SelectedCells.Count > 0 ? gv.SelectedCells[0] : null;
            if (cell == null)
                return;

            if (cell.ColumnIndex != cNote.Index) return;

            string newnote = lstNotes.SelectedItem as string;

            ClientNote cn = cell.Tag as ClientNote;
            EditNote(cell.RowIndex, cn==null?"":newnote);
        }
        private void te_Leave(object sender, EventArgs e)
        {
            lstNotes.Tag = sender as TextBox;
        }

        private void bsave_Click(object sender, EventArgs e)
        {
        }

        private void dtpFrom_ValueChanged(object sender, EventArgs e)
        {
            Reset();
        }

        private void dtpTo_ValueChanged(object sender, EventArgs e)
        {
            Reset();
        }

        /// <summary>
        /// Moves one day forward. It is refused while edits are unsaved, and the grid is rebuilt
        /// only by the explicit Reset call.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (changes.Count > 0)
            {
                MessageBox.Show("You have unsaved notes");
                return;
            }
            
            blocksignals_ = true;
            date_ = date_.AddDays(1);
            blocksignals_ = false;

            Reset();
        }

        /// <summary>
        /// Moves one day back, with the same guard and rebuild as the forward button.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            
             if (changes.Count > 0)
             {
                 MessageBox.Show("You have unsaved notes");
                 return;
             }
            blocksignals_ = true;
            date_ = date_.AddDays(-1);      
            blocksignals_ = false;

            Reset();
        }

        /// <summary>
        /// Opens the client list in select mode. On OK, the chosen id becomes client_ and the grid
        /// is rebuilt for that client.
        /// </summary>
        private void btnClient_Click(object sender, EventArgs e)
        {
            ClientsForm f = new ClientsForm();
            f.SelectMode = true;
            if (f.ShowDialog() == DialogResult.OK)
            {
                client_ = Client.Get(f.ClientId);
                Reset();
            }
        }

        /// <summary>
        /// Steps to the next active client after the current one, or to the first active client
        /// when none is chosen, then rebuilds.
        /// </summary>
        private void cNext_Click(object sender, EventArgs e)
        {
            if (client_ != null)
            {
                client_ = Client.Get(Client.NextActive(client_.Id));
            }
            else
            {
                client_ = Client.Get(Client.FirstActive());
            }

            Reset();
        }

        /// <summary>
        /// Mirror of the next button: the prior active client, or the last active one when none is
        /// chosen.
        /// </summary>
        private void cPrior_Click(object sender, EventArgs e)
        {
            if (client_ != null)
            {
                client_ = Client.Get(Client.PriorActive(client_.Id));
            }
            else
            {
                client_ = Client.Get(Client.LastActive());
            }
            Reset();
        }

        /// <summary>
        /// Date picker prefilled with the current date. On OK, date_ takes the picked date and
        /// Reset runs.
        /// </summary>
        private void btnFrom_Click(object sender, EventArgs e)
        {
            AskDate ad = new AskDate();
            ad.Date = new DTime(date_);
            if (ad.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                date_ = ad.Date.Date;
                Reset();
            }
        }

        /// <summary>
        /// Builds the daily feedback report for date_ alone, for the chosen client or 0 for all.
        /// The "In Text File" checkbox sets its Text flag, and the preview opens only when
        /// PreloadData returns true.
        /// </summary>
        private void button3_Click_1(object sender, EventArgs e)
        {
            DailyClientFeedBackReport r = new DailyClientFeedBackReport();
            r.Text = chktext.Checked;
            if (r.PreloadData(DBUtils.OpenConnection, date_, date_,client_==null ?0u : client_.Id))
            {
                r.Preview();
            }
        }

        /// <summary>
        /// Cancels closing while any text box is marked as changed.
        /// </summary>
        private void ClientNoteBookForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (changes.Count > 0)
            {
                e.Cancel = true;
                MessageBox.Show("You have unsaved notes");
            }
        }

        /// <summary>
        /// Header clicks (row -1) are ignored. A note cell opens EditNote with nothing appended. A
        /// visit cell opens the matching SELRABEX or RN edit form on the visit object from the cell Tag,
        /// together with week_. After OK the visit is saved, and the cell is redrawn only if
        /// DBSaveMessage reports success. After Delete in the RN form the visit is deleted and its
        /// cell is cleared.
        /// </summary>
        private void gv_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;

            if (e.ColumnIndex == cNote.Index)
            {
                EditNote(e.RowIndex, "");
            }
            if (e.ColumnIndex == cVisit.Index)
            {
                SELRABEXVisit visit = null;
                RNVisit rnvisit = null;
                if ((visit = gv[cVisit.Index, e.RowIndex].Tag as SELRABEXVisit) != null)
                {
                    SELRABEXVisitForm vf = new SELRABEXVisitForm(visit, week_, false);
                    if (vf.ShowDialog() == DialogResult.OK)
                    {
                        if (visit.DBSaveMessage(DBUtils.OpenConnection))
                        {
                            FillVisit(e.RowIndex);
                        }
                    }
                }
                else if ((rnvisit = gv[cVisit.Index, e.RowIndex].Tag as RNVisit) != null)
                {
                    RNVisitForm vf = new RNVisitForm(rnvisit, week_, false);
                    if (vf.ShowDialog() == DialogResult.OK)
                    {
                        if (rnvisit.DBSaveMessage(DBUtils.OpenConnection))
                        {
                            FillVisit(e.RowIndex);
                        }
                    }
                    else if (vf.DialogResult == DialogResult.Abort && rnvisit.DBDeleteMessage(DBUtils.OpenConnection))
                    {
                        gv[cVisit.Index, e.RowIndex].Tag = null;
                        gv[cVisit.Index, e.RowIndex].Value = null;
                        gv[cVisit.Index, e.RowIndex].Style = null;
                    }
                }
            }
        }

        private void lstNotes_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }
    }
}
