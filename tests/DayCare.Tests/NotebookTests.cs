/*
 * Drives the client notebook, the RN and supervisory visit forms, supervisory visit JSON, sending
 * RN visits to the cloud service, and the daily feedback report. All of them run over the week
 * data that VisitReportsTests.Reset loads. Private handlers run through Call, and each modal
 * dialog a handler opens is answered beforehand through Answer. Grid columns are read with Column
 * and database rows with TestDbRows.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using SELRABEX;
using Xunit;

// The client notebook over VisitTests.Week: Monday 2016-03-07.
[Collection("db")]
public class NotebookTests
{
    static readonly DateTime Monday = new DateTime(2016, 3, 7);

    public static object Call(object o, string method, params object[] args)
    {
        // Looks up one method by name among public and non-public instance methods and invokes it.
        // An overloaded name would make GetMethod throw AmbiguousMatchException.
        return o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(o, args);
    }

    static T Field<T>(object o, string name)
    {
        return VisitReportsTests.Field<T>(o, name);
    }

    /// <summary>
    /// Answers the next dialog of type T that opens: act fills it, then it closes with OK.
    /// </summary>
    public static void Answer<T>(Action<T> act) where T : Form
    {
        EventHandler idle = null;
        // A modal dialog's message loop raises Application.Idle, so the dialog can be filled while
        // ShowDialog still blocks the test. The handler unhooks before act runs, so it acts only
        // once. Act may then register another Answer for a dialog it opens in turn.
        idle = (s, e) =>
        {
            T dlg = Application.OpenForms.OfType<T>().FirstOrDefault();
            if (dlg == null) return;
            Application.Idle -= idle;
            act(dlg);
            // If act already closed the dialog, as with Abort, that result stands. Otherwise
            // setting DialogResult to OK closes the modal dialog.
            if (dlg.Visible) dlg.DialogResult = DialogResult.OK;
        };
        Application.Idle += idle;
    }

    static string[] Column(DataGridView gv, string column)
    {
        // Empty cells come back as empty strings, so positions match grid rows.
        return gv.Rows.Cast<DataGridViewRow>().Select(r => (r.Cells[column].Value ?? "").ToString()).ToArray();
    }

    static ClientNoteBookForm Notebook(params string[] more)
    {
        VisitReportsTests.Reset(more);
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        ClientNoteBookForm f = new ClientNoteBookForm(Monday, null);
        f.Show();
        return f;
    }

    [Fact]
    public void TheNotebookShowsTheDayAndStepsThroughDaysAndClients()
    {
        ClientNoteBookForm f = Notebook();
        try
        {
            DataGridView gv = Field<DataGridView>(f, "gv");
            // Adams: his PCS and RN visits beside his note; Brown: his PCS visit and a blank note
            Assert.Equal(new[] { "03/07/2016\nAdams, Ann\n555-0101", "", "03/07/2016\nBrown, Bob\n555-0102" }, Column(gv, "cClient"));
            // A visit cell joins, line by line, the kind with its interval, the status, the
            // employee and the phone.
            Assert.Equal(new[] { "PCS:9:00 AM - 11:00 AM\nVisited\nRuiz, Rita\n555-0201", "SV:11:00 AM - 12:00 PM\nPlanned\nNash, Nell\n555-0202", "PCS:12:00 PM - 1:00 PM\nPlanned\nRuiz, Rita\n555-0201" }, Column(gv, "cVisit"));
            Assert.Equal(new[] { "Ate well", "", "" }, Column(gv, "cNote"));

            // Afterwards the grid holds only the cancelled visit, whose status line carries its
            // reason in brackets.
            Call(f, "button2_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "PCS:12:00 PM - 1:00 PM\nCancelled [In hospital]\nRuiz, Rita\n555-0201" }, Column(gv, "cVisit"));
            // The two cNext_Click calls show client 1 and then client 2 on the next day, one row
            // each.
            Call(f, "cNext_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "03/08/2016\nAdams, Ann\n555-0101" }, Column(gv, "cClient"));
            Call(f, "cNext_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "03/08/2016\nBrown, Bob\n555-0102" }, Column(gv, "cClient"));
            Call(f, "button1_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "PCS:12:00 PM - 1:00 PM\nPlanned\nRuiz, Rita\n555-0201" }, Column(gv, "cVisit"));
            // the client chosen in the client list
            Answer<UI.ClientsForm>(d => { Field<ListView>(d, "list").Items[0].Selected = true; Call(d, "choose"); });
            // The client list opens modally. Its answer selects the first client and calls the
            // private choose, which gives that client's Monday rows alone.
            Call(f, "btnClient_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "03/07/2016\nAdams, Ann\n555-0101", "" }, Column(gv, "cClient"));
            Answer<Utils.Dialog.AskDate>(d => d.Date = new DTime(new DateTime(2016, 3, 8)));
            Call(f, "btnFrom_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "03/08/2016\nAdams, Ann\n555-0101" }, Column(gv, "cClient"));
        }
        finally { f.Close(); }
    }

    [Fact]
    public void AStoredVisitWithNoShiftIsShownWithoutAnInterval()
    {
        // This visit's start is a bare time and its length is 0, so the cell shows the kind and
        // colon with no interval.
        ClientNoteBookForm f = Notebook("insert into selrabex_visits(id,client,employee,date,step,start,len,status) values (9,2,1,'2016-03-07',2,'0001-01-01 14:00:00',0,1);");
        try
        {
            Assert.Contains("PCS:\nPlanned\nRuiz, Rita\n555-0201", Column(Field<DataGridView>(f, "gv"), "cVisit"));
        }
        finally { f.Close(); }
    }

    [Fact]
    public void ANoteIsAddedChangedAndDeleted()
    {
        ClientNoteBookForm f = Notebook();
        try
        {
            Func<string> notes = () => string.Join("|", TestDbRows("select concat(client,':',text) from client_notes order by id"));
            Answer<Utils.Dialog.AskLongText>(d => Field<TextBox>(d, "te").Text = "Slept");
            // EditNote takes the client id and a phrase. With an empty phrase the dialog text is
            // saved as typed.
            Call(f, "EditNote", 2, "");
            Assert.Equal("1:Ate well|2:Slept", notes());
            // the phrase list adds to the chosen note
            Answer<Utils.Dialog.AskLongText>(d => Assert.Equal("Slept\r\nAte well", Field<TextBox>(d, "te").Text));
            // With a phrase, the dialog opens on the current note with the phrase added after a
            // CRLF.
            Call(f, "EditNote", 2, "Ate well");
            Assert.Equal("1:Ate well|2:Slept\r\nAte well", notes());
            Answer<Utils.Dialog.AskLongText>(d => Field<TextBox>(d, "te").Text = "");
            // Clearing the text deletes the note, and the next edit adds it again.
            Call(f, "EditNote", 2, "");
            Assert.Equal("1:Ate well", notes());
            Answer<Utils.Dialog.AskLongText>(d => Field<TextBox>(d, "te").Text = "Again");
            Call(f, "EditNote", 2, "");
            Assert.Equal("1:Ate well|2:Again", notes());
        }
        finally { f.Close(); }
    }

    static string[] TestDbRows(string sql)
    {
        // Uses the shared open connection and reads only each row's first column, as a string.
        IDbCommand cmd = DBUtils.OpenConnection.CreateCommand();
        cmd.CommandText = sql;
        using (IDataReader r = cmd.ExecuteReader())
        {
            var l = new System.Collections.Generic.List<string>();
            while (r.Read()) l.Add(Convert.ToString(r.GetValue(0)));
            return l.ToArray();
        }
    }

    [Fact]
    public void PcsAndRnVisitsAreChangedThroughTheirFormsAndSaved()
    {
        ClientNoteBookForm f = Notebook();
        try
        {
            DataGridView gv = Field<DataGridView>(f, "gv");
            int cVisit = gv.Columns["cVisit"].Index;
            Answer<SELRABEXVisitForm>(d => Field<ComboBox>(d, "cobStatuses").SelectedItem = SELRABEXVisit.Statuses.Visited);
            // Double-clicking row 2's visit cell opens its PCS visit form. The status chosen there
            // is stored as 2 and shown in the cell.
            Call(f, "gv_CellDoubleClick", gv, new DataGridViewCellEventArgs(cVisit, 2));
            Assert.Equal("2", TestDbRows("select status from selrabex_visits where id = 2")[0]);
            Assert.StartsWith("PCS:12:00 PM - 1:00 PM\nVisited", (string)gv[cVisit, 2].Value);

            Answer<RNVisitForm>(d =>
            {
                Field<ComboBox>(d, "cobStatuses").SelectedItem = RNVisit.Statuses.Cancelled;
                Field<ComboBox>(d, "cobCancel").SelectedItem = CancelReason.Find(1);
            });
            // Row 1 holds the RN visit. Cancelling it with reason 1 stores status 4 and reason id
            // 1.
            Call(f, "gv_CellDoubleClick", gv, new DataGridViewCellEventArgs(cVisit, 1));
            Assert.Equal("4 1", TestDbRows("select concat(status,' ',creason) from rn_visits where id = 1")[0]);
        }
        finally { f.Close(); }
    }

    [Fact]
    public void DeleteInAnRnVisitRemovesItFromTheNotebook()
    {
        ClientNoteBookForm f = Notebook();
        try
        {
            DataGridView gv = Field<DataGridView>(f, "gv");
            // Abort from the RN visit form deletes the visit, so the table empties and the row's
            // visit cell goes blank.
            Answer<RNVisitForm>(d => { d.DialogResult = DialogResult.Abort; d.Close(); });
            Call(f, "gv_CellDoubleClick", gv, new DataGridViewCellEventArgs(gv.Columns["cVisit"].Index, 1));
            Assert.Empty(TestDbRows("select id from rn_visits"));
            Assert.Equal("", Column(gv, "cVisit")[1]);
        }
        finally { f.Close(); }
    }

    // The form of Adams's RN visit on Monday.
    static RNVisitForm MondaysRNVisitForm(params string[] more)
    {
        VisitReportsTests.Reset(more);
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        WeekAttendance week = VisitTests.LoadWeek(DBUtils.OpenConnection, Monday);
        // The first RN visit that week.RN.Get returns for client 1 on the Monday.
        RNVisitForm f = new RNVisitForm(week.RN.Get(1, Monday, true)[0], week);
        f.Show();
        return f;
    }

    [Fact]
    public void ASupervisoryVisitIsEnteredSavedAndPrinted()
    {
        RNVisitForm f = MondaysRNVisitForm();
        try
        {
            Answer<DayCare.SVVisitEntryForm>(d =>
            {
                // CaptureText copies the typed value into the table. D_Click on the control tagged
                // d104 sets that member to 1. The asserts show both are saved when the form
                // closes.
                DateFieldTable tbl = Field<DateFieldTable>(d, "tbl");
                TextBox t = (TextBox)tbl["vital2"];
                t.Text = "120/80";
                tbl.CaptureText(t);
                Call(d, "D_Click", FindTagged(d, "d104"), EventArgs.Empty);
                d.Close();
            });
            Call(f, "btnNewSVisit_Click", null, EventArgs.Empty);
            Assert.Equal("1 120/80 Nora Nurse", TestDbRows("select concat(client,' ',vital2,' ',(select name from nurse where id = sv.nurse)) from sv_visits sv")[0]);
            Assert.Equal("d104=1", TestDbRows("select concat(member,'=',value) from sv_visits_d")[0]);

            SVVisit sv = SVVisit.Find(1, Monday);
            sv.LoadFields(DBUtils.OpenConnection, true);
            Assert.Equal(1, VisitReportsTests.Pages(new Reports.SVVisitReport(Client.Get(1), sv)));
        }
        finally { f.Close(); }
    }

    [Fact]
    public void AStoredSupervisoryVisitKeepsItsEditsAndFollowsTheVisitDate()
    {
        RNVisitForm f = MondaysRNVisitForm("insert into sv_visits(id,client,date) values (1,1,'2016-03-07');");
        try
        {
            // a date picked for s214
            Answer<DayCare.SVVisitEntryForm>(d =>
            {
                // The date dialog that Date214_click opens is answered from inside the outer act,
                // before the click.
                Answer<Utils.Dialog.AskDate>(a => a.Date = new DTime(new DateTime(2016, 3, 1)));
                Call(d, "Date214_click", FindTagged(d, "s214"), EventArgs.Empty);
            });
            Call(f, "btnEditSVisit_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "03/01/2016" }, TestDbRows("select value from sv_visits_s where member = 's214'"));

            // a ticked choice whose value follows the colon
            Answer<DayCare.SVVisitEntryForm>(d =>
            {
                // A member name with a colon names a choice. Setting diet_1:2 to 1 stores 2 under
                // diet_1, and asking for diet_1:2 then gives true.
                Call(d, "tbl_SetValueMember", null, new DateFieldTable.SetValueArgs("diet_1:2", 1u));
                DateFieldTable.GetValueArgs got = new DateFieldTable.GetValueArgs("diet_1:2");
                Call(d, "tbl_GetValueMember", null, got);
                Assert.Equal(true, got.Value);
            });
            Call(f, "btnEditSVisit_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "2" }, TestDbRows("select value from sv_visits_d where member = 'diet_1'"));

            // the visit moved to Tuesday has no supervisory visit yet
            Answer<Utils.Dialog.AskDate>(a => a.Date = new DTime(Monday.AddDays(1)));
            // The new date has no supervisory visit, so only New is enabled.
            Call(f, "btnDate_Click", null, EventArgs.Empty);
            Assert.True(Field<Button>(f, "btnNewSVisit").Enabled);
            Assert.False(Field<Button>(f, "btnEditSVisit").Enabled);
        }
        finally { f.DialogResult = DialogResult.Cancel; f.Close(); }
    }

    [Fact]
    public void TheTickedHygieneItemsAreTickedOnThePrintedForm()
    {
        VisitReportsTests.Reset();
        SVVisit sv = new SVVisit();
        // Ink measures what the report draws. Ticking hyg_2 must add ink over the blank form.
        int blank = VisitReportsTests.Ink(new Reports.SVVisitReport(Client.Get(1), sv));
        sv.SetDField("hyg_2", 1u);
        Assert.True(VisitReportsTests.Ink(new Reports.SVVisitReport(Client.Get(1), sv)) > blank);
    }

    [Fact]
    public void SupervisoryVisitValuesComeInAndGoOutAsJson()
    {
        VisitReportsTests.Reset();
        SVVisit sv = new SVVisit();
        // Single-quoted JSON is accepted, and numbers read back as a string or as uint.
        sv.FromJSON("{'vital1':120,'vital2':null,'general':3,'comments':'a'}");
        Assert.Equal("120", sv.getString("vital1"));
        Assert.Equal(3u, sv.getUInt("general"));
        sv.set("comments", "O'Neil \\ said:\nfine");
        // ToJSON output must parse with Newtonsoft and give back the apostrophe, backslash and
        // newline intact.
        var back = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(sv.ToJSON());
        Assert.Equal("O'Neil \\ said:\nfine", back["comments"]);
    }

    static Control FindTagged(Control c, string tag)
    {
        // Depth-first search for the first control whose Tag is the given string. It returns null
        // when none matches.
        if (c.Tag as string == tag) return c;
        foreach (Control k in c.Controls)
        {
            Control r = FindTagged(k, tag);
            if (r != null) return r;
        }
        return null;
    }

    [Fact]
    public void SendToTabletHandsTheVisitToTheCloudService()
    {
        VisitReportsTests.Reset();
        HttpListener l = new HttpListener();
        l.Prefixes.Add("http://127.0.0.1:8799/");
        l.Start();
        try
        {
            // GetContext blocks until a request arrives, so it runs on a pool thread started
            // before the send. The thread reads one body and closes the response so the sender is
            // not left waiting.
            Task<string> got = Task.Run(() =>
            {
                HttpListenerContext c = l.GetContext();
                string body = new StreamReader(c.Request.InputStream).ReadToEnd();
                c.Response.Close();
                return body;
            });
            RNVisitFacade.Url = "http://127.0.0.1:8799/visits";
            RNVisit.List_t rn = new RNVisit.List_t();
            RNVisit.LoadList(DBUtils.OpenConnection, null, null, rn);
            // got.Result waits for that thread, so the body checked is the one SendToCloud posted.
            Assert.True(RNVisitFacade.SendToCloud(rn.ToList(), DBUtils.OpenConnection, "admin", null));
            Assert.Contains("\"clientName\":\"Adams, Ann\"", got.Result);
            Assert.Contains("\"employeeName\":\"Nash, Nell\"", got.Result);
        }
        finally { l.Stop(); }
    }

    [Fact]
    public void TheDailyFeedbackReport()
    {
        VisitReportsTests.Reset("insert into client_notes(client,date,text) values (2,'2016-03-07','Asked for a later visit');");
        Reports.DailyClientFeedBackReport r = new Reports.DailyClientFeedBackReport();
        // With Text off and last argument 0, the result is a printable report of one page for the
        // Monday.
        Assert.True(r.PreloadData(DBUtils.OpenConnection, Monday, Monday, 0));
        Assert.Equal(1, VisitReportsTests.Pages(r));

        // "In Text File": the list goes to a text file that the desktop opens, and no preview
        string stub = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/xdg-open"));
        Environment.SetEnvironmentVariable("PATH", stub + ":" + Environment.GetEnvironmentVariable("PATH"));
        r.Text = true;
        // In text mode PreloadData writes psstmptext.txt under the common application data folder
        // and returns false, so no preview follows. Here the file holds client 2's block and
        // nothing of client 1.
        Assert.False(r.PreloadData(DBUtils.OpenConnection, Monday, Monday, 2));
        string text = File.ReadAllText(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "/psstmptext.txt");
        // In the file each part is on its own CRLF line, with spaces where the grid uses line
        // breaks.
        Assert.Contains("Brown, Bob 555-0102\r\nPCS:12:00 PM - 1:00 PM Planned Ruiz, Rita 555-0201\r\nAsked for a later visit", text);
        Assert.DoesNotContain("Adams", text);
    }

    [Fact]
    public void TheDailyFeedbackOfANoteTallerThanAPage()
    {
        // Every note becomes 80 lines, too tall to share a page.
        VisitReportsTests.Reset("update client_notes set text=repeat(concat('Ate well',char(10)),80);");
        Reports.DailyClientFeedBackReport r = new Reports.DailyClientFeedBackReport();
        Assert.True(r.PreloadData(DBUtils.OpenConnection, Monday, Monday, 0));
        // Adams alone, then Brown
        Assert.Equal(2, VisitReportsTests.Pages(r, 10));
    }

    [Fact]
    public void TheDailyFeedbackOfVisitsCancelledWithNoReason()
    {
        // Visit 3 loses its cancel reason and the RN visit is marked cancelled. Both are then
        // written as Cancelled with no bracketed reason.
        VisitReportsTests.Reset("update selrabex_visits set creason=null where id=3;", "update rn_visits set status=4 where id=1;");
        Reports.DailyClientFeedBackReport r = new Reports.DailyClientFeedBackReport();
        Assert.True(r.PreloadData(DBUtils.OpenConnection, Monday, Monday.AddDays(1), 0));
        Assert.Equal(1, VisitReportsTests.Pages(r));

        string stub = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/xdg-open"));
        Environment.SetEnvironmentVariable("PATH", stub + ":" + Environment.GetEnvironmentVariable("PATH"));
        r.Text = true;
        Assert.False(r.PreloadData(DBUtils.OpenConnection, Monday, Monday.AddDays(1), 0));
        string text = File.ReadAllText(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "/psstmptext.txt");
        Assert.Contains(":11:00 AM - 12:00 PM Cancelled Nash, Nell", text);
        Assert.Contains("PCS:12:00 PM - 1:00 PM Cancelled Ruiz, Rita", text);
    }
}
