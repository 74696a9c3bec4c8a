/*
 * Tests the attendance, week, nurse schedule and blank supervisory visit reports on the week data
 * that VisitTests.Reset loads, adding rows where a test needs them. Pages are counted by printing
 * the report's private PrintDocument through a PrintController that hands out a fresh bitmap per
 * page. Ink counts the pixels drawn on those bitmaps, so two drawings of one report can be
 * compared after a test changes its schedule lines or titles. The Pages overload with a limit
 * stops a report that would keep adding pages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Reports;
using Xunit;

// The attendance, week and schedule reports over VisitTests.Week (the week of 2016-03-06).
[Collection("db")]
public class VisitReportsTests
{
    static readonly DateTime Sunday = new DateTime(2016, 3, 6);

    public static IDbConnection Reset(params string[] more)
    {
        // The display is made ready before any report or form is built.
        TestDisplay.Ensure();
        return VisitTests.Reset(more);
    }

    public static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    /// <summary>
    /// Draws every page on bitmaps, as the preview does; the number of pages.
    /// </summary>
    public static int Pages(PrintReport r)
    {
        return Draw(r).Count;
    }

    /// <summary>
    /// The pixels that the drawing of the pages covers.
    /// </summary>
    public static int Ink(PrintReport r)
    {
        // Each page is 1100 by 1100, so 1,210,000 pixels are checked per page, with index i
        // mapping to x = i % Width and y = i / Width. A new bitmap starts fully transparent, so a
        // pixel counts only once drawing has given it some alpha.
        return Draw(r).Sum(b => Enumerable.Range(0, b.Width * b.Height).Count(i => b.GetPixel(i % b.Width, i / b.Width).A > 0));
    }

    /// <summary>
    /// The number of pages, drawing no more than most of them (of a report that would not end).
    /// </summary>
    public static int Pages(PrintReport r, int most)
    {
        int n = 0;
        // Handlers run in the order they were added, so this one runs after any the report added
        // earlier and clears HasMorePages once n reaches most. With most 10, the tenth page sets n
        // to 10, 10 < 10 is false, and printing stops. The handler stays on doc_, so n keeps
        // counting through later drawings.
        Field<PrintDocument>(r, "doc_").PrintPage += (s, e) => e.HasMorePages &= ++n < most;
        return Pages(r);
    }

    static List<Bitmap> Draw(PrintReport r)
    {
        PrintDocument doc = Field<PrintDocument>(r, "doc_");
        // Without a valid printer, the default paper is set to Letter, 8.5 by 11 inches given in
        // hundredths of an inch.
        if (!doc.PrinterSettings.IsValid) doc.DefaultPageSettings.PaperSize = new PaperSize("Letter", 850, 1100);
        Bitmaps c = new Bitmaps();
        // The controller stands in for the printer: Print raises the document's events, and each
        // page is drawn on the bitmap that OnStartPage returns.
        doc.PrintController = c;
        doc.Print();
        return c.Pages;
    }

    /// <summary>
    /// A preview controller that gives every page a bitmap of 1100 by 1100 at 100 dpi, 11 inches
    /// each way, which holds a Letter page whichever way it is turned.
    /// </summary>
    class Bitmaps : PrintController
    {
        public List<Bitmap> Pages = new List<Bitmap>();
        public override bool IsPreview { get { return true; } }
        public override Graphics OnStartPage(PrintDocument document, PrintPageEventArgs e)
        {
            Bitmap b = new Bitmap(1100, 1100);
            Pages.Add(b);
            b.SetResolution(100, 100);
            return Graphics.FromImage(b);
        }
    }

    static string[] Names(IEnumerable people)
    {
        // A null entry marks the end of a group and shows as "-"; an entry that is neither a
        // Client nor an Employee fails the cast.
        return people.Cast<object>().Select(o => o == null ? "-" : o is Client ? ((Client)o).FullName : ((Employee)o).FullName).ToArray();
    }

    [Fact]
    public void MonthlyAttendanceOfTheProgramsCheckedInTheReportsWindow()
    {
        Reset("insert into report_notes(client,date,dateto,text) values (1,'2016-03-01','2016-03-09','Old');");
        // a note on the report, from the main window's Report Notes, in place of the one it overlaps
        NotebookTests.Answer<UI.ClientsForm>(d => { Field<ListView>(d, "list").Items[0].Selected = true; NotebookTests.Call(d, "choose"); });
        NotebookTests.Answer<ReportNoteForm>(d => { d.From = d.To = new DateTime(2016, 3, 7); d.Text = "Late start"; });
        UI.ReportNotes.Edit();
        // A count of one shows the "Old" row is gone rather than kept beside the new note.
        Assert.Equal(1L, Convert.ToInt64(TestDb.Scalar("select count(*) from report_notes")));
        AttendanceReport r = new AttendanceReport(null);
        DateTimePicker month = new DateTimePicker { Value = new DateTime(2016, 3, 17) };
        CheckedListBox programs = new CheckedListBox();
        programs.Items.Add(Billing.MedicaidProvider.FindByDBId(1), true);
        r.Filter.SetTimeDepend(ReportFilter.TimeDepend.Month, month);
        r.Filter.SetProgramsDepend(programs);
        // The filter reads the checked items, so provider 1 is the only program.
        Assert.Equal(new uint[] { 1 }, r.Filter.SeveralPrograms);
        Assert.True(r.PreloadData());
        // the program's header, its clients, and the end of the program
        Assert.Equal(new[] { "OP Sunrise, ", "Adams, Ann", "Brown, Bob", "-" }, Names(Field<IEnumerable>(r, "clients_")));
        SELRABEXVisit.PersonDict_t visits = Field<SELRABEXVisit.PersonDict_t>(r, "pssvisits_");
        Assert.Equal(3, visits.ClientVisits.Count);
        // The note found for client 1 on 2016-03-07 is the one entered above.
        Assert.Equal("Late start", ReportNote.Get(1, new DateTime(2016, 3, 7), Field<ReportNote.ClientDict_t>(r, "notes_")).Text);
        Assert.Equal(1, Pages(r));
    }

    [Fact]
    public void MonthlyAttendanceAllowsTheUnitsOfEveryScheduleLine()
    {
        // Adams has 4 and 1 units on Mondays; Brown a schedule with no lines from the 14th
        Reset("update client_schedule_lines set totallen=4, weekplan=' H     ' where owner=1;",
            "insert into client_schedule_lines(owner,sort,totallen,monthlimit,start,weekplan,code) values (1,1,1,0,'2016-01-04 15:00:00',' H     ','S5100');",
            "insert into client_schedule(id,client,date) values (3,2,'2016-03-14');");
        AttendanceReport r = new AttendanceReport(null);
        // This overload takes the connection, the first of the month and the program ids directly,
        // with no filter.
        Assert.True(r.PreloadData(DBUtils.OpenConnection, new DateTime(2016, 3, 1), new List<uint> { 1 }));
        int ink = Ink(r);
        // the lines the other way round allow the same 20 units
        Client.Schedule.ItemOnDate(Sunday, Client.Get(1).Profile).Lines.Reverse();
        // The list is reversed in place on the loaded schedule and the report is drawn again from
        // it; equal ink means the order of the lines changes nothing.
        Assert.Equal(ink, Ink(r));
    }

    [Fact]
    public void MonthlyAttendanceSheetsPerProgram()
    {
        Reset();
        AttendanceSheetsReport r = new AttendanceSheetsReport(null);
        Assert.True(r.PreloadData(DBUtils.OpenConnection, new DateTime(2016, 3, 1), new List<uint> { 1 }));
        // pclients_ maps a program id to its clients, and program 1 holds Adams and Brown.
        Assert.Equal(new[] { "Adams, Ann", "Brown, Bob" }, Names(Field<Dictionary<uint, Sql.BaseObject<Client>.List_t>>(r, "pclients_")[1]));
        Assert.Single(Field<PrintVersion1.Document>(r, "pdoc_").Pages);
        Assert.Equal(1, Pages(r));
    }

    [Fact]
    public void OneEmployeesWeekSchedule()
    {
        Reset();
        WeekAttendance week = VisitTests.LoadWeek(DBUtils.OpenConnection, Sunday);
        // Selects the employee with id 1 within the loaded week.
        week.EmployeeId = 1;
        Assert.Equal(1, Pages(new WeekEmployeeReport(week)));
    }

    [Fact]
    public void WeekOfTheClientsByProgramGroup()
    {
        Reset();
        WeekClientsReport r = new WeekClientsReport();
        Assert.True(r.PreloadData(DBUtils.OpenConnection, Sunday));
        // the OP group, then the separator before the (empty) home-health group
        Assert.Equal(new[] { "Adams, Ann", "Brown, Bob", "-" }, Names(Field<IEnumerable>(r, "clients_")));
        Assert.Equal(1, Pages(r));
    }

    [Fact]
    public void WeekOfAClientWhoStartsMidWeekShowsHisDaysAfterTheStart()
    {
        // Cole comes in on Tuesday, with 4 units on Wednesdays and Thursdays from Wednesday on
        Reset("insert into clients(id,firstName,lastName,medicaid) values (3,'Cy','Cole','M3');",
            "insert into client_enroll(client,value,date) values (3,1,'2016-03-08');",
            "insert into client_programs(client,program,date) values (3,1,'2016-03-08');",
            "insert into client_schedule(id,client,date) values (3,3,'2016-03-09');",
            "insert into client_schedule_lines(owner,sort,totallen,monthlimit,start,weekplan,code) values (3,0,4,0,'2016-03-09 09:00:00','   HH  ','S5100');");
        WeekClientsReport r = new WeekClientsReport();
        Assert.True(r.PreloadData(DBUtils.OpenConnection, Sunday));
        int ink = Ink(r);
        // the same week without his units has less on it
        Client.Schedule.ItemOnDate(Sunday.AddDays(3), Client.Get(3).Profile).Lines.Clear();
        Assert.True(ink > Ink(r));
    }

    [Fact]
    public void WeekOfTheEmployeesWithVisits()
    {
        Reset();
        WeekEmployeesReport r = new WeekEmployeesReport();
        Assert.True(r.PreloadData(DBUtils.OpenConnection, Sunday));
        Assert.Equal(new[] { "Nash, Nell", "Ruiz, Rita" }, Names(Field<IEnumerable>(r, "employees_")));
        Assert.Equal(1, Pages(r));
    }

    [Fact]
    public void AWeekLoadedAgainHoldsItsRNVisitsOnce()
    {
        Reset();
        WeekClientsReport c = new WeekClientsReport();
        WeekEmployeesReport w = new WeekEmployeesReport();
        // Each report loads the same week twice.
        for (int i = 0; i < 2; i++)
        {
            Assert.True(c.PreloadData(DBUtils.OpenConnection, Sunday));
            Assert.True(w.PreloadData(DBUtils.OpenConnection, Sunday));
        }
        // One client in rnvisits_ after two loads shows the second load does not add the visits
        // again.
        Assert.Single(Field<RNVisit.PersonDict_t>(c, "rnvisits_").ClientVisits);
        Assert.Single(Field<RNVisit.PersonDict_t>(w, "rnvisits_").ClientVisits);
    }

    [Fact]
    public void AClientOrEmployeeTallerThanAPagePrintsOnAPageOfItsOwn()
    {
        // twelve more visits of Adams by Ruiz on Tuesday, and a note of eighty lines on her Monday
        Reset("insert into selrabex_visits(id,client,employee,date,step,start,len,status) values "
            + string.Join(",", Enumerable.Range(0, 12).Select(h => string.Format("({0},1,1,'2016-03-08',2,'0001-01-01 {1:00}:00:00',1,1)", 10 + h, 6 + h))) + ";",
            "insert into report_notes(client,date,dateto,text) values (1,'2016-03-07','2016-03-07',repeat(concat('Late start',char(10)),80));");
        WeekClientsReport c = new WeekClientsReport();
        Assert.True(c.PreloadData(DBUtils.OpenConnection, Sunday));
        // Adams alone, then Brown
        Assert.Equal(2, Pages(c, 10));
        WeekEmployeesReport w = new WeekEmployeesReport();
        Assert.True(w.PreloadData(DBUtils.OpenConnection, Sunday));
        // Nash, then Ruiz alone
        Assert.Equal(2, Pages(w, 10));
        AttendanceReport a = new AttendanceReport(null);
        Assert.True(a.PreloadData(DBUtils.OpenConnection, new DateTime(2016, 3, 1), new List<uint> { 1 }));
        Assert.Equal(2, Pages(a, 10));
    }

    [Fact]
    public void ANursesWeek()
    {
        Reset();
        RNScheduleReport r = new RNScheduleReport("NAME");
        Assert.True(r.Load(DBUtils.OpenConnection, Sunday, 2));
        List<List<string>> records = Field<List<List<string>>>(r, "records");
        // One record is expected, and it names Adams.
        Assert.Single(records);
        Assert.Contains("Adams", string.Join("|", records[0]));
        r.Create();
        Assert.Single(r.Pages);
    }

    [Fact]
    public void TheBlankSupervisoryVisitForm()
    {
        Reset();
        Assert.Equal(1, Pages(new SVPCSFormGenerator.BlankReport()));
    }

    [Fact]
    public void TheBlankSupervisoryVisitFormPrintsItsLastTitle()
    {
        Reset();
        // Titles is a static list read by every BlankReport, so the change below is undone in
        // finally for the tests that follow.
        List<SVPCSFormGenerator.BlankReport.Title> titles = SVPCSFormGenerator.BlankReport.Titles;
        SVPCSFormGenerator.BlankReport.Title last = titles[titles.Count - 1];
        int blank = Ink(new SVPCSFormGenerator.BlankReport());
        titles[titles.Count - 1] = new SVPCSFormGenerator.BlankReport.Title("Other", "d422");
        // More ink after the last title is replaced shows that the last title is drawn.
        try { Assert.True(Ink(new SVPCSFormGenerator.BlankReport()) > blank); }
        finally { titles[titles.Count - 1] = last; }
    }
}
