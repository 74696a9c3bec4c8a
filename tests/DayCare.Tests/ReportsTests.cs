/*
 * Checks the client-list reports, the per-client forms and the Excel exports against a small fixed
 * data set added to the seeded test database. Each test first calls Reset, which brings up an X
 * display and rebuilds the database from Data plus any extra SQL. It then builds a report, wires
 * its ReportFilter through pickers, list boxes or combo boxes, and runs PreloadData. Dialogs the
 * run needs are answered by handlers handed to NotebookTests.Answer before PreloadData. The loaded
 * rows are read back from private fields by reflection, and the report is drawn through
 * VisitReportsTests.Pages to count its pages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Reports;
using Xunit;

/// <summary>
/// Being in the "db" collection keeps these tests from running alongside the other tests that
/// rebuild the same database and static lists.
/// </summary>
[Collection("db")]
public class ReportsTests
{
    // Hill (Macon, doctor 1, ICD-10 I10, Metformin, December birthday, case manager 1, eligible),
    // Irwin (Athens, doctor 2, ICD-9 401.9 and 250.00, Lisinopril, May birthday, not eligible),
    // Jones (May birthday, discharged in 2021). Report day: 2024-06-03.
    const string Data = @"
insert into medicaid_providers(id,alias,provider_id,name,city,type,address,old_alias,phones,faxes) values (1,'SA1','111','Sunrise','Macon',4,'1 Main St','OLD1','555-4001,555-4002','555-4003'),(2,'ICF','222','Oaks','Athens',5,'','','',''),(3,'AG','333','Agency','Macon',0,'','','','');
insert into doctors(id,name,phone) values (1,'Dr. Stone','555-3001'),(2,'Dr. Moss','555-3101');
insert into nurse(id,name) values (1,'Rose Reed');
insert into pharmacy(id,name,phone) values (1,'Corner Drugs','555-3201');
insert into case_managers(id,name,phone,phoneext,fax) values (1,'Mary Case','555-1010','7','555-1011');
insert into icd9(code,description) values ('250.00','Diabetes'),('401.9','Hypertension');
insert into clients(id,firstName,lastName,d_birth,city,phone1,phone2,doctor,nurse,pharmacy,medicaid,casemanager,emname1,emphone1h,allergies,r_address,r_city,r_state,r_zip) values
 (1,'Hank','Hill','1940-12-03','Macon','(478)555-0301','','1','1','1','HH1',1,'Peggy Hill','555-0391','Penicillin','12 Oak Ave','Macon','GA','31201'),
 (2,'Iris','Irwin','1938-05-20','Athens','706-555-0302','','2',null,null,'II2',null,'','','','44 Bay St','Athens','GA','30601'),
 (3,'Jack','Jones','1941-05-02','Macon','','','1',null,null,'JJ3',1,'','','','','','','');
insert into client_enroll(client,value,date) values (1,1,'2020-01-06'),(2,1,'2021-03-01'),(3,1,'2020-01-06'),(3,0,'2021-01-06');
insert into client_programs(client,program,date) values (1,1,'2020-01-06'),(2,1,'2021-03-01'),(3,1,'2020-01-06');
insert into client_diagnosis(id,client,icd10,date) values (1,1,'*I10 - Hypertension','2020-01-06'),(2,2,null,'2021-03-01');
insert into client_diagnosis_entry(owner,code,billing,sort) values (2,'401.9',1,0),(2,'250.00',0,1);
insert into client_medprofile(id,client,date) values (1,1,'2020-01-06'),(2,2,'2021-03-01');
insert into client_medprofile_entry(owner,name,dose) values (1,'Metformin','500mg'),(2,'Lisinopril','10mg');
insert into client_emroom(client,date,hospital,notes) values (1,'2024-05-02','Grady','fall'),(2,'2024-07-01','Piedmont','later');
";
    /// <summary>
    /// On this day Hill and Irwin are enrolled, while Jones's last client_enroll row (value 0,
    /// 2021-01-06) has ended his enrollment. That is why most lists below expect exactly Hill and
    /// Irwin.
    /// </summary>
    static readonly DateTime Day = new DateTime(2024, 6, 3);

    static void Reset(params string[] extra)
    {
        // The display comes first because the reports and forms built afterwards need one.
        Display();
        // Data runs before the extras, so an extra can update or add to the rows it inserts, as
        // the doctor change for Irwin does.
        TestDb.Reset(new[] { Data }.Concat(extra).ToArray());
    }

    static int Pages(PrintReport r)
    {
        return VisitReportsTests.Pages(r);
    }

    static T Field<T>(object o, string name)
    {
        // A wrong field name makes GetField return null, and the call then fails with a
        // NullReferenceException; a wrong T fails the cast.
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    static string[] Names(IEnumerable clients)
    {
        // Null entries in a report's list are dropped, so only the last names of real clients are
        // compared, in the report's own order.
        return clients.Cast<Client>().Where(c => c != null).Select(c => c.LastName).ToArray();
    }

    static T Wire<T>(T r, DateTime? day = null, DateTime? month = null) where T : PrintReport
    {
        // Each date goes in through a fresh DateTimePicker. A null argument leaves that time
        // dependence unset, so Wire(r, Day) sets the day alone.
        if (day != null) r.Filter.SetTimeDepend(ReportFilter.TimeDepend.Day, new DateTimePicker { Value = day.Value });
        if (month != null) r.Filter.SetTimeDepend(ReportFilter.TimeDepend.Month, new DateTimePicker { Value = month.Value });
        return r;
    }

    static T Chosen<T>(T r, params uint[] ids) where T : PrintReport
    {
        ListBox l = new ListBox();
        // Clients are added in the order given, and the consent test relies on this: ids 2, 1 must
        // come back as Irwin, then Hill.
        foreach (uint id in ids) l.Items.Add(Client.Get(id));
        r.Filter.SetClientDepend(l);
        return r;
    }

    static void Display()
    {
        TestDisplay.Ensure();
    }

    //------------------------------------------------------------------ client lists
    [Fact]
    public void AllergiesListsTheActiveClients()
    {
        Reset();
        AllergiesReport r = new AllergiesReport();
        Assert.True(r.PreloadData());
        // The expected list leaves out Jones, whose last client_enroll row has value 0.
        Assert.Equal(new[] { "Hill", "Irwin" }, Names(Field<IEnumerable>(r, "clients_")));
        Assert.Equal(1, Pages(r));
    }

    [Fact]
    public void BirthdaysOfTheChosenMonth()
    {
        Reset();
        // The picker holds 2024-05-17. Irwin (05-20) and Jones (05-02) both have May birthdays,
        // but only Irwin is expected because Jones is no longer enrolled.
        ClientsBirthdays r = Wire(new ClientsBirthdays(true), month: new DateTime(2024, 5, 17));
        Assert.True(r.PreloadData());
        Assert.Equal(new[] { "Irwin" }, Names(Field<IEnumerable>(r, "clients_")));
        Assert.Equal(1, Pages(r));
    }

    [Fact]
    public void ClientsGroupedByCity()
    {
        Reset();
        ClientsByCity r = new ClientsByCity();
        Assert.True(r.PreloadData());
        // Hill of Macon and Irwin of Athens are grouped by city; Jones is left out.
        Assert.Equal(new[] { "Hill", "Irwin" }, Names(Field<IEnumerable>(r, "clients_")));
        Assert.Equal(1, Pages(r));
    }

    [Fact]
    public void ClientsOfTheChosenDoctor()
    {
        Reset();
        ClientsByDoctor r = Wire(new ClientsByDoctor(), Day);
        ComboBox doctors = new ComboBox();
        // The combo holds the one doctor to pick, id 1, and selecting index 0 makes it the chosen
        // one.
        doctors.Items.Add(DataModel.DictItem.Special(1, "Dr. Stone"));
        doctors.SelectedIndex = 0;
        r.Filter.SetDoctorDepend(doctors);
        Assert.True(r.PreloadData());
        // Irwin has doctor 2 and Jones is discharged by Day, so Hill alone remains.
        Assert.Equal(new[] { "Hill" }, Names(Field<IEnumerable>(r, "clients_")));
        Assert.Equal(1, Pages(r));
    }

    [Fact]
    public void ClientsOfTheChosenDoctorOnAnEarlierDay()
    {
        // Irwin, enrolled in 2021, with doctor 1 too; Jones not yet discharged
        Reset("update clients set doctor='1' where id=2;");
        // The expected list shows that the day, not the doctor, keeps Irwin out on 2020-06-01.
        ClientsByDoctor r = Wire(new ClientsByDoctor(), new DateTime(2020, 6, 1));
        ComboBox doctors = new ComboBox();
        doctors.Items.Add(DataModel.DictItem.Special(1, "Dr. Stone"));
        doctors.SelectedIndex = 0;
        r.Filter.SetDoctorDepend(doctors);
        Assert.True(r.PreloadData());
        Assert.Equal(new[] { "Hill", "Jones" }, Names(Field<IEnumerable>(r, "clients_")));
    }

    [Fact]
    public void ClientsByTheCodesPickedSkipOtherICD9Clients()
    {
        Reset();
        ClientsByICD r = Wire(new ClientsByICD(), Day);
        // Hill has only ICD-10 codes; Irwin's ICD-9 codes do not hold the one picked
        NotebookTests.Answer<Utils.Dialog.AskItemList>(f => f.AddValues(new object[] { "250.00 - Diabetes" }));
        Assert.True(r.PreloadData());
        // Each row is a list of strings. Joined with "|", Irwin's row is his name plus the one
        // code of his that was picked, 250.00, and not 401.9.
        Assert.Equal(new[] { "Irwin, Iris|250.00" }, Field<List<List<string>>>(r, "clients_").Select(l => string.Join("|", l)));
        Assert.Equal(1, Pages(r));
    }

    [Fact]
    public void ClientsByTheMedicationPicked()
    {
        Reset();
        ClientsByMedication r = Wire(new ClientsByMedication(), Day);
        // The pick is in lower case while the data holds "Metformin" and "500mg", yet Hill's row
        // is expected.
        NotebookTests.Answer<Utils.Dialog.AskItemList>(f => f.AddValues(new object[] { "metformin 500mg" }));
        Assert.True(r.PreloadData());
        Assert.Equal("Hill, Hank", Field<List<List<string>>>(r, "clients_").Single()[0]);
        Assert.Equal(1, Pages(r));
    }

    [Fact]
    public void ClientsByTheMedicationPickedOnASecondDay()
    {
        // on 2020-06-01 only Hill is active: Irwin's Lisinopril of the first run is no longer offered
        Reset();
        // One picker serves both runs: changing its Value before the second PreloadData moves the
        // report's day without wiring the filter again.
        DateTimePicker day = new DateTimePicker { Value = Day };
        ClientsByMedication r = new ClientsByMedication();
        r.Filter.SetTimeDepend(ReportFilter.TimeDepend.Day, day);
        NotebookTests.Answer<Utils.Dialog.AskItemList>(f => f.AddValues(new object[] { "metformin 500mg" }));
        Assert.True(r.PreloadData());
        day.Value = new DateTime(2020, 6, 1);
        // The second answer also picks Lisinopril, yet only Hill's row is expected for the earlier
        // day.
        NotebookTests.Answer<Utils.Dialog.AskItemList>(f => f.AddValues(new object[] { "metformin 500mg", "lisinopril 10mg" }));
        Assert.True(r.PreloadData());
        Assert.Equal(new[] { "Hill, Hank" }, Field<List<List<string>>>(r, "clients_").Select(l => l[0]));
    }

    [Fact]
    public void DiagnosisListOfTheActiveClients()
    {
        Reset();
        ClientsDiagnosisList r = Wire(new ClientsDiagnosisList(), Day);
        Assert.True(r.PreloadData());
        Assert.Equal(new[] { "Hill", "Irwin" }, Names(Field<IEnumerable>(r, "clients_")));
        Assert.Equal(1, Pages(r));
    }

    [Fact]
    public void DiagnosisListGoesOnToAnotherPageWhenLongListsFillThePage()
    {
        // 20 clients, each with 60 codes that wrap over several lines
        string codes = string.Join(";", Enumerable.Range(10, 60).Select(i => "Z" + i + ".9"));
        // Clients 10 to 29 are each named Kim and Kane plus their id, and each is enrolled on
        // 2020-01-06, so all are active on Day.
        IEnumerable<int> ids = Enumerable.Range(10, 20);
        Reset("insert into clients(id,firstName,lastName) values " + string.Join(",", ids.Select(i => "(" + i + ",'Kim','Kane" + i + "')")) + ";",
            "insert into client_enroll(client,value,date) values " + string.Join(",", ids.Select(i => "(" + i + ",1,'2020-01-06')")) + ";",
            "insert into client_diagnosis(client,icd10,date) values " + string.Join(",", ids.Select(i => "(" + i + ",'" + codes + "','2020-01-06')")) + ";");
        ClientsDiagnosisList r = Wire(new ClientsDiagnosisList(), Day);
        Assert.True(r.PreloadData());
        // With Hill and Irwin that makes 22 clients; the test only asks that the lists spill past
        // one page.
        Assert.True(Pages(r) > 1);
    }

    [Fact]
    public void EligibilityFromTheBillingDatabase()
    {
        // The billing database is built inside Reset's extras. That SQL switches to it, runs
        // db/billing.sql, adds eligibility rows and switches back to the test database, all on the
        // same connection.
        string billing = TestDb.Name + "_billing";
        Reset(string.Format("drop database if exists {0}; create database {0}; use {0};", billing)
            + File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "db/billing.sql"))
            + "insert into eligibility(medicaid,eligible,date,provider_name) values ('HH1',0,'2024-05-01','Old'),('HH1',1,'2024-06-01','Sunrise'),('II2',0,'2024-06-01','Sunrise');"
            + "use " + TestDb.Name + ";");
        ClientsEligibility r = Wire(new ClientsEligibility(), Day);
        Assert.True(r.PreloadData());
        Dictionary<string, GHP.Eligibility> el = Field<Dictionary<string, GHP.Eligibility>>(r, "eligibilities_");
        // HH1 has two rows, and the one dated 2024-06-01 is expected to win over the 2024-05-01
        // row, giving eligible with provider Sunrise.
        Assert.True(el["HH1"].IsEligible);
        Assert.Equal("Sunrise", el["HH1"].getString("provider_name"));
        Assert.False(el["II2"].IsEligible);
        Assert.Equal(1, Pages(r));
    }

    [Fact]
    public void PhoneListOfTheChosenCultures()
    {
        // Irwin alone is given culture 1.
        Reset("insert into cultures(id,name) values (1,'Korean');", "update clients set culture=1 where id=2;");
        ClientsPhoneList r = Wire(new ClientsPhoneList(), Day);
        // Selects the second entry of cobCultures in the filter form; with only Korean inserted,
        // Irwin alone is expected.
        NotebookTests.Answer<SELRABEX.ClientSearchFilterForm>(f => ((ComboBox)f.Controls.Find("cobCultures", true)[0]).SelectedIndex = 1);
        Assert.True(r.PreloadData());
        Assert.Equal(new[] { "Irwin" }, Names(Field<IEnumerable>(r, "clients_")));
        Assert.Equal(1, Pages(r));
    }

    [Fact]
    public void TheFilterDialogShowsAndKeepsTheFiltersCulturesAndMonth()
    {
        Reset("insert into cultures(id,name) values (1,'Korean');");
        // The form is given a filter that already holds culture 1 and month 2. It must list Korean
        // in lstCultures and leave EnrollInMonth at 2.
        Client.SearchFilter filter = new Client.SearchFilter { EnrollInMonth = 2 };
        filter.Cultures.Add(1);
        using (SELRABEX.ClientSearchFilterForm f = new SELRABEX.ClientSearchFilterForm(filter))
        {
            Assert.Equal(new[] { "Korean" }, Field<ListBox>(f, "lstCultures").Items.Cast<DataModel.DictItem>().Select(i => i.Name));
            Assert.Equal(2u, filter.EnrollInMonth);
        }
    }

    [Fact]
    public void FullClientListOfTheDay()
    {
        Reset();
        FullClientList r = Wire(new FullClientList(), Day);
        Assert.True(r.PreloadData());
        // The day's full list again holds the two enrolled clients.
        Assert.Equal(new[] { "Hill", "Irwin" }, Names(Field<IEnumerable>(r, "clients_")));
        Assert.Equal(1, Pages(r));
    }

    [Fact]
    public void EmergencyRoomVisitsInTheInterval()
    {
        Reset();
        EmergencyRoomReport r = new EmergencyRoomReport();
        // The interval runs from 2024-05-01 to Day, so Hill's visit of 2024-05-02 falls inside and
        // Irwin's of 2024-07-01 falls after it.
        r.Filter.SetTimeDepend(new DateTimePicker { Value = new DateTime(2024, 5, 1) }, new DateTimePicker { Value = Day });
        Assert.True(r.PreloadData());
        // This report keeps its rows in records, each a list of strings that starts with the
        // client's name.
        List<List<string>> rows = Field<List<List<string>>>(r, "records");
        Assert.Equal("Hill, Hank", rows.Single()[0]);
        Assert.Contains("Grady", rows.Single());
        Assert.Equal(1, Pages(r));
    }

    [Fact]
    public void EmployeesPhoneListOfTheChosenCultures()
    {
        // John and Jane are both enrolled in department 3, but only John has culture 1. The
        // employees rows match them by ssn and name.
        Reset("insert into cultures(id,name) values (1,'Korean');",
            "insert into personal__employees(id,ssn,firstname,lastname,phone1,culture) values (10,'111-22-3333','John','Smith','555-0001',1),(11,'222-33-4444','Jane','Doe','555-0002',null);",
            "insert into employees(id,ssn,firstname,lastname) values (1,'111-22-3333','John','Smith'),(2,'222-33-4444','Jane','Doe');",
            "insert into personal__dep_enroll(employee,department,date) values (10,3,'2024-01-10'),(11,3,'2024-01-10');");
        // Employees are loaded from the rebuilt database before the report is made.
        Assert.True(Employee.LoadEmployees(DBUtils.OpenConnection));
        EmployeesPhoneList r = Wire(new EmployeesPhoneList(), Day);
        // The employee filter form must hold exactly one ComboBox, since Single throws otherwise;
        // its second entry is chosen.
        NotebookTests.Answer<SELRABEX.EmployeeSearchFilterForm>(f => f.Controls.OfType<ComboBox>().Single().SelectedIndex = 1);
        Assert.True(r.PreloadData());
        Assert.Equal(new[] { "Smith, John" }, Field<IEnumerable>(r, "employees_").Cast<Employee>().Select(e => e.FullName));
        Assert.Equal(1, Pages(r));
    }

    [Fact]
    public void MemberVersionReportListsTheClientsWithAnOldOrNoMV()
    {
        // Hill's MV is recent, Irwin's is of last year, King has none
        Reset("insert into clients(id,firstName,lastName,medicaid) values (4,'Kay','King','KK4');",
            "insert into client_enroll(client,value,date) values (4,1,'2020-01-06');",
            "insert into member_versions(client,year,code,date) values (1,2024,'MV','2024-02-01'),(2,2023,'MV','2023-05-01');");
        LevelOfCareReport r = Wire(new LevelOfCareReport(), Day);
        Assert.True(r.PreloadData());
        // Hill's MV is of 2024, the year of Day, so he is kept off the list.
        Assert.Equal(new[] { "Irwin", "King" }, Names(Field<IEnumerable>(r, "clients_")));
        Dictionary<uint, DTime> dates = Field<Dictionary<uint, DTime>>(r, "dates_");
        Assert.Equal(new DateTime(2023, 5, 1), dates[2].Date);
        // King's id is a key of dates_ with a null value; if the key were missing, the indexer
        // would throw KeyNotFoundException instead.
        Assert.Null(dates[4]);
        Assert.Equal(1, Pages(r));
    }

    [Fact]
    public void ProvidersBesideAgencies()
    {
        Reset();
        Billing.MedicaidProvider.Load(DBUtils.OpenConnection, null);
        ProvidersReport r = new ProvidersReport();
        r.Create();
        // Data inserts three providers, one of them of type 0, and the first page's table is
        // expected to have three rows.
        PrintVersion1.Table t = r.Pages[0].Table;
        Assert.Equal(3, t.Rows.Count);
        // A 1100 by 850 bitmap at 100 dpi is an 11 by 8.5 inch landscape Letter page. The test
        // passes when PrintPage draws on it without throwing.
        Bitmap b = new Bitmap(1100, 850);
        b.SetResolution(100, 100);
        r.Pages[0].PrintPage(Graphics.FromImage(b));
    }

    [Fact]
    public void WindowWiresTheProgramsCheckedAndTheDay()
    {
        Reset();
        UI.ReportsForm f = new UI.ReportsForm();
        CheckedListBox programs = Field<CheckedListBox>(f, "lstPrograms");
        // Checks the program with database id 2, Oaks, in the window's list.
        programs.SetItemChecked(programs.Items.IndexOf(Billing.MedicaidProvider.FindByDBId(2)), true);
        Field<DateTimePicker>(f, "dtDay").Value = Day;
        ReportFilter filter = new ReportFilter();
        // Only Programs and Day are asked for, so the filter gets the checked id and the window's
        // day while Month stays null.
        f.SetFilter(filter, UI.ReportsForm.Depend.Programs | UI.ReportsForm.Depend.Day);
        Assert.Equal(new uint[] { 2 }, filter.SeveralPrograms);
        Assert.Equal(Day, filter.Day.Date);
        Assert.Null(filter.Month);
    }

    //------------------------------------------------------------------ per-client forms
    [Fact]
    public void ClientInformationSheet()
    {
        Reset();
        Assert.Equal(1, Pages(new ClientInformation(Client.Get(1), Day)));
    }

    [Fact]
    public void ClientEmergencyInformationHasTwoPages()
    {
        Reset();
        // Hill's emergency information takes exactly two pages.
        Assert.Equal(2, Pages(new ClientEmergencyInformation(Client.Get(1), Day)));
    }

    [Fact]
    public void ConsentToPhotographAPagePerChosenClient()
    {
        Reset();
        // Chosen in the order 2, 1, so both the list and the pages follow Irwin, then Hill.
        ConsentPhotograph r = Chosen(new ConsentPhotograph(), 2, 1);
        Assert.True(r.PreloadData());
        Assert.Equal(new[] { "Irwin", "Hill" }, Names(Field<IEnumerable>(r, "clients_")));
        Assert.Equal(2, Pages(r));
    }

    [Fact]
    public void ConsentTreatmentAPagePerChosenClient()
    {
        Reset();
        ConsentTreatmentReport r = Chosen(new ConsentTreatmentReport(), 1, 2);
        Assert.True(r.PreloadData());
        Assert.Equal(2, Pages(r));
    }

    [Fact]
    public void ParticipantConsentAPagePerChosenClient()
    {
        Reset();
        ParticipantConsentForm r = Chosen(new ParticipantConsentForm(2), 1, 2);
        Assert.True(r.PreloadData());
        Assert.Equal(2, Pages(r));
    }

    [Fact]
    public void TbTestRequestAPagePerChosenClient()
    {
        Reset();
        TbTest r = Chosen(new TbTest(), 1, 2);
        Assert.True(r.PreloadData());
        Assert.Equal(2, Pages(r));
    }

    [Fact]
    public void LetterToEachActiveClient()
    {
        Reset();
        BraraniaLetter r = Wire(new BraraniaLetter(), Day);
        Assert.True(r.PreloadData());
        // One letter per active client: Hill and Irwin give two pages, and Jones gives none.
        Assert.Equal(2, Pages(r));
    }

    //------------------------------------------------------------------ Excel exports
    static string[] Export(PrintReport r)
    {
        // Only a report with ExternalExport set writes a workbook.
        Assert.True(r.ExternalExport);
        Assert.True(r.PreloadData());
        // Console output is swapped for a StringWriter to catch the line Export writes. The
        // finally puts the old writer back even if Export throws.
        TextWriter old = Console.Out;
        StringWriter w = new StringWriter();
        Console.SetOut(w);
        try { r.Export(); }
        finally { Console.SetOut(old); }
        // Trimmed, the captured text is "Excel workbook saved to " followed by the path. Stripping
        // the prefix leaves the path, whose file is read back as lines of text.
        string path = w.ToString().Trim().Replace("Excel workbook saved to ", "");
        return File.ReadAllLines(path);
    }

    [Fact]
    public void ClientsByCaseManagerToExcel()
    {
        Reset();
        // The expected rows are the header, then provider SA1, then numbered clients: Irwin with
        // an empty case manager cell, and Hill with Mary Case.
        Assert.Equal(new[] { ",Provider\\Client,Case Manager", ", SA1 ,", " 1 ,\" Irwin, Iris \",  ", " 2 ,\" Hill, Hank \", Mary Case " },
            Export(new ClientsByCM()));
    }

    [Fact]
    public void ClientsToExcel()
    {
        Reset();
        string[] rows = Export(new ClientsExcel());
        // the header "Medicaid\nNumber" takes two lines of the file
        Assert.Equal(4, rows.Length);
        // Hill's row holds his number, name, Medicaid number HH1, enrollment date 2020-01-06
        // written as 01/06/2020, and phone. His r_address, r_city, r_state and r_zip values
        // follow, joined into one quoted cell.
        Assert.Equal(" 1 ,\" Hill, Hank \", HH1 , 01/06/2020 , (478)555-0301 ,\" 12 Oak Ave, Macon GA 31201 \"", rows[2]);
        Assert.StartsWith(" 2 ,\" Irwin, Iris \", II2 ", rows[3]);
    }
}
