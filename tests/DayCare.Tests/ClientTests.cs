/*
 * Integration tests for the client model against a shared test database. Each test first calls
 * TestDb.Reset with the Data script, sometimes with extra SQL added. It then reads clients from
 * the static Client cache and checks several things: loading limited by the current user's role,
 * activity by enrollment dates, and program, diagnosis and schedule lookups by date. It also
 * checks member updates with history and the client list form. Reset must come before any Client
 * call, since the cache and database are shared. The UI tests also make sure a display exists and
 * set the working directory before building the form.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The "db" collection makes xUnit run these tests one at a time with the other classes that reset
/// the same database and static caches.
/// </summary>
[Collection("db")]
public class ClientTests
{
    // Three clients: Adams (group 1, SA program, enrolled 2015-01-05), Brown (not in group 1,
    // ICF_IID program, enrolled 2016-03-01, discharged 2016-06-30), Clark (group 1, no records).
    const string Data = @"
insert into medicaid_providers(id,alias,provider_id,name,city,type) values (1,'SA1','111','Sunrise','Macon',4),(2,'ICF','222','Oaks','Athens',5);
insert into icd9(code,description) values ('250.00','Diabetes'),('401.9','Hypertension');
insert into clients(id,firstName,lastName,ssn,medicaid,group_1,r_address,r_city,r_state,r_zip) values
 (1,'Ann','Adams','123456789','M1',1,'5 Oak St.','Macon,','GA','31201'),
 (2,'Bob','Brown','987654321','M2',0,'','','',''),
 (3,'Cid','Clark','111223333','M3',1,'','','','');
insert into client_enroll(client,value,date) values (1,1,'2015-01-05'),(2,1,'2016-03-01'),(2,0,'2016-06-30');
insert into client_programs(client,program,date) values (1,1,'2015-01-05'),(2,2,'2016-03-01');
insert into client_diagnosis(id,client,icd10,date) values (1,1,null,'2015-01-05'),(2,1,'*E11.9 - Type 2 diabetes\nI10 - Hypertension','2015-10-01');
insert into client_diagnosis_entry(owner,code,billing,sort) values (1,'250.00',1,0),(1,'401.9',0,1);
insert into client_schedule(id,client,date) values (1,1,'2015-01-05'),(2,1,'2016-01-04');
insert into client_schedule_lines(owner,sort,totallen,monthlimit,start,weekplan,code) values
 (1,0,1,0,'2015-01-05 09:00:00',' H H H ','S5100'),
 (2,0,1,0,'2016-01-04 09:00:00',' HHHHH ','S5100');
insert into client_tbtest(client,date,xray,result) values (1,'2016-02-01',0,1),(1,'2016-02-01',1,0);
insert into client_emroom(client,date,hospital,notes) values (1,'2016-04-02','Grady','fall');
insert into client_medprofile(id,client,date) values (1,1,'2015-01-05');
insert into client_medprofile_entry(owner,name,dose,route,comment,control) values (1,'Metformin','500mg','oral','',0);
insert into client_ccp(id,client,date,dateto) values (1,1,'2015-01-05','2015-12-31');
insert into client_ccp_records(owner,code,value) values (1,'goal','Walk daily');
";

    [Fact]
    public void StartLoadsTheClientsTheUserMaySee()
    {
        // The second script adds user g1 with role client_1. After Reset the cache holds all three
        // clients, and only the LoadClients call below, made with g1 current, narrows it.
        TestDb.Reset(Data, "insert into users(name,roles) values ('g1','client_1');");
        Assert.Equal(3, Client.AllClients().Count);
        Assert.Equal("Adams, Ann", Client.Get(1).FullName);
        // A lookup by Medicaid number returns the same cached object as a lookup by id.
        Assert.Same(Client.Get(2), Client.Get("M2"));

        // With g1 current, the reload keeps only Adams and Clark, the rows with group_1 = 1, so
        // Get(2) for Brown returns null.
        CMN.User.Current = CMN.User.Find("g1");
        Assert.True(Client.LoadClients(DBUtils.OpenConnection));
        Assert.Equal(new uint[] { 1, 3 }, Client.AllClients().Select(c => c.Id).OrderBy(i => i));
        Assert.Null(Client.Get(2));
        // the dated records are attached to the clients that are loaded
        Assert.Equal("5 Oak St, Macon, GA 31201", Client.Get(1).MapAddress);
        // Two TB rows share one date. The xray = 0 row with result 1 reads TB-TEST[+], and the
        // xray = 1 row with result 0 reads X-RAY[-].
        Assert.Equal("02/01/2016 TB-TEST[+], X-RAY[-]", Client.Get(1).getValue("tbtestinfo"));
        Assert.Equal("Grady[04/02/2016]", Client.Get(1).getValue("emroominfo"));
        // The only profile, dated 2015-01-05, is the one found for 2016-01-01.
        Assert.Equal("Metformin", Client.MedProfile.ItemOnDate(new DateTime(2016, 1, 1), Client.Get(1).Profile).Records[0].Name);
        // The care plan runs from 2015-01-05 to 2015-12-31, so 2015-06-01 falls inside it, and the
        // plan's field l1 yields the client's full name.
        Client.CCP ccp = Client.CCP.ItemOnDate(new DateTime(2015, 6, 1), Client.Get(1).Profile, false);
        Assert.Equal("Walk daily", ccp.RecordValue("goal"));
        Assert.Equal("Adams, Ann", ccp.getValue("l1"));
    }

    [Fact]
    public void ActiveClientsOnADateAndInAPeriodInNameOrder()
    {
        TestDb.Reset(Data);
        Client adams = Client.Get(1), brown = Client.Get(2), clark = Client.Get(3);
        // Brown enrolled on 2016-03-01 and has an enroll value of 0 on 2016-06-30, so April is
        // active and July is not.
        Assert.True(brown.Active(new DateTime(2016, 4, 1)));
        Assert.False(brown.Active(new DateTime(2016, 7, 1)));
        Assert.Equal(new[] { adams, brown }, Client.ActiveClients(new DateTime(2016, 4, 1)).OrderBy(c => c.Id));
        // Clark has no enrollment rows, so he is inactive; the Where clause only picks him out of
        // the result.
        Assert.Equal(new[] { clark }, Client.InactiveClients(new DateTime(2014, 1, 1)).Where(c => c.Id == 3));
        // The test expects true for a period that contains Brown's enrolled span and false for one
        // that starts after his discharge.
        Assert.True(brown.IsActive(new DateTime(2016, 1, 1), new DateTime(2016, 12, 31)));
        Assert.False(brown.IsActive(new DateTime(2016, 7, 1), new DateTime(2016, 12, 31)));
        Assert.Equal(new[] { "Adams, Ann", "Brown, Bob", "Clark, Cid" },
            Client.NameOrdered(new[] { clark, adams, brown }).Select(c => c.FullName));
        // Adams is the only client still enrolled, so NextActive and PriorActive from his id both
        // return 0, and FirstActive returns his id.
        Assert.Equal(0u, Client.NextActive(adams.Id));
        Assert.Equal(0u, Client.PriorActive(adams.Id));
        Assert.Equal(adams.Id, Client.FirstActive());
    }

    [Fact]
    public void ProgramEnrollmentCodesAndScheduleOnADate()
    {
        TestDb.Reset(Data);
        Client adams = Client.Get(1), brown = Client.Get(2);
        // Adams's program row points at provider 1, whose alias SA1 is returned as the program
        // name.
        Assert.Equal(1u, adams.Program(new DateTime(2016, 1, 1)));
        Assert.Equal("SA1", adams.ProgramName(new DateTime(2016, 1, 1)));
        Assert.Equal(new DateTime(2015, 1, 5), adams.EnrollDate(new DateTime(2016, 1, 1), false).Date);
        // DischargeDate looks at the given date: on 2016-07-01 it finds the 2016-06-30 discharge,
        // and on 2016-05-01 there is none yet.
        Assert.Equal(new DateTime(2016, 6, 30), brown.DischargeDate(new DateTime(2016, 7, 1), false).Date);
        Assert.Null(brown.DischargeDate(new DateTime(2016, 5, 1), false));
        // The test expects Day under Adams's provider of type 4, Hour under Brown's provider of
        // type 5, and To15min on a date before Brown has any program.
        Assert.Equal(Common.StepType.Type.Day, adams.DefaultUnit(new DateTime(2016, 1, 1)));
        Assert.Equal(Common.StepType.Type.Hour, brown.DefaultUnit(new DateTime(2016, 4, 1)));
        Assert.Equal(Common.StepType.Type.To15min, brown.DefaultUnit(new DateTime(2014, 1, 1)));

        // On 2015-06-01 the ICD-9 diagnosis applies, with its entries in sort order and
        // descriptions from icd9. The ICD-10 text dated 2015-10-01 replaces it later.
        Assert.Equal(new[] { "250.00", "401.9" }, adams.ICDCodes(new DateTime(2015, 6, 1), false).Select(p => p.Key));
        Assert.Equal("Hypertension", adams.ICDCodes(new DateTime(2015, 6, 1), false)[1].Value);
        // Each ICD-10 line of the form 'code - description' yields its code as the key. The
        // starred line E11.9 is expected as the primary code and the only billing code.
        Assert.Equal(new[] { "E11.9", "I10" }, adams.ICDCodes(new DateTime(2016, 6, 1), false).Select(p => p.Key));
        // Only the ICD-9 entry with billing = 1 is a billing code.
        Assert.Equal(new[] { "250.00" }, adams.ICD9BillingCodes(new DateTime(2015, 6, 1), false).Select(r => r.getString("code")));
        Assert.Equal("E11.9 - Type 2 diabetes", adams.PrimaryICD10(new DateTime(2016, 6, 1), false));
        Assert.Equal(new[] { "E11.9" }, adams.ICD10BillingCodes(new DateTime(2016, 6, 1), false).Select(c => c.Code));

        // The plan ' H H H ' has three H marks and gives 3 units. The later schedule, ' HHHHH '
        // from 2016-01-04, has five and gives 5.
        Assert.Equal(3u, adams.UnitsPerWeek(new DateTime(2015, 6, 1)));
        Assert.Equal(5u, adams.UnitsPerWeek(new DateTime(2016, 6, 1)));
        Client.Schedule old = Client.Schedule.ItemOnDate(new DateTime(2015, 6, 1), adams.Profile);
        // The first schedule ends the day before the next one starts, so 2016-01-04 gives
        // 2016-01-03.
        Assert.Equal(new DateTime(2016, 1, 3), old.DateTo.Date);
        Client.Schedule.Line line = old.Lines[0];
        Assert.Equal("Mon,Wed,Fri", line.WeekDays);
        Assert.Equal("9:00 AM - 9:00 AM", line.Interval);
        Assert.StartsWith("S5100:Mon,Wed,Fri", line.Text);
    }

    [Fact]
    public void UpdateMemberSavesTheFieldWithHistoryAndCreateInsertsAClient()
    {
        IDbConnection conn = TestDb.Reset(Data);
        Client adams = Client.Get(1);
        string err = "";
        IDbTransaction tran = conn.BeginTransaction();
        // UpdateMember changes both the cached object and the row inside the caller's transaction,
        // and records the member with its new value in history.
        Assert.True(adams.UpdateMember(conn, tran, "City", "Atlanta", ref err), err);
        tran.Commit();
        Assert.Equal("Atlanta", adams.City);
        Assert.Equal("Atlanta", TestDb.Scalar("select city from clients where id=1"));
        Assert.Equal("City<=>'Atlanta'", TestDb.Scalar("select obj_value from history where obj_type=2 and obj_id=1"));

        // A new client has id 0 until Create inserts the row and takes its id.
        Client c = new Client("Dunn", "Dee", "555667777");
        Assert.True(c.Create(conn, null, ref err), err);
        Assert.NotEqual(0u, c.Id);
        Assert.Equal("Dunn", TestDb.Scalar("select lastName from clients where id=" + c.Id));
    }

    /// <summary>
    /// Resets the database with Data plus an optional extra script, ensures a display exists,
    /// points the working directory at the test binaries, and shows a ClientsForm for the test to
    /// drive.
    /// </summary>
    static UI.ClientsForm List(string filter = "")
    {
        TestDb.Reset(Data + filter);
        TestDisplay.Ensure();
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        UI.ClientsForm f = new UI.ClientsForm();
        f.Show();
        return f;
    }

    static string[] Names(UI.ClientsForm f)
    {
        // Reads the form's private ListView field "list" by name and returns the item texts in
        // display order.
        return VisitReportsTests.Field<ListView>(f, "list").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
    }

    [Fact]
    public void NewInTheClientListCreatesTheClientAndOpensItInTheClientForm()
    {
        UI.ClientsForm f = List();
        // Registers code that fills the next AskTexts dialog with a first name, a last name and an
        // SSN, so newClient runs without input.
        NotebookTests.Answer<Utils.Dialog.AskTexts>(d =>
        {
            TextBox[] tes = VisitReportsTests.Field<TextBox[]>(d, "tes");
            tes[0].Text = "Eve"; tes[1].Text = "Evans"; tes[2].Text = "444556666";
        });
        NotebookTests.Call(f, "newClient");
        // newClient is expected to leave exactly one ClientForm open, holding the cached client it
        // created.
        UI.ClientForm cf = Application.OpenForms.OfType<UI.ClientForm>().Single();
        Client c = VisitReportsTests.Field<Client>(cf, "client");
        Assert.Same(c, Client.Get(c.Id));
        // The SSN typed as nine digits is stored with dashes.
        Assert.Equal("444-55-6666", TestDb.Scalar("select ssn from clients where firstName='Eve' and lastName='Evans' and id=" + c.Id));
        // The list now includes the new client, in name order.
        Assert.Equal(new[] { "Adams, Ann", "Brown, Bob", "Clark, Cid", "Evans, Eve" }, Names(f));
        cf.Close();
        f.Close();
    }

    [Fact]
    public void TheUsersSavedFilterNarrowsTheClientList()
    {
        // With user 1's saved filter on programs 1 and 2, only Adams is listed. Brown, although in
        // program 2, is discharged, and Clark has no program.
        UI.ClientsForm f = List("insert into client_filters(userId,name,program) values (1,'a','1, 2');");
        Assert.Equal(new[] { "Adams, Ann" }, Names(f));
        f.Close();
    }
}
