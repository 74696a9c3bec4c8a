/*
 * Each test resets the database to the single client of Data, so no test depends on another. Saved
 * runs the work in a transaction, fails the test if the work returns false, commits, reloads the
 * clients and returns client 1. Because of that, every later assertion reads what the database
 * gave back, and each test reassigns its client from Saved's result. Changes are made either on
 * the stored item fetched with Only or on a new object given the stored item's id. Most tests end
 * by deleting their records and checking that the client's summary values and child tables are
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

// The client form's history and referral, and each kind of a client's dated records created,
// changed and deleted through the save paths of their dialogs, then read again from the database.
[Collection("db")]
public class ClientRecordsTests
{
    /// <summary>
    /// Ann is client 1, with SSN 123456789 stored without dashes and Medicaid M1. The icd9 rows
    /// give the descriptions that the diagnosis test expects beside its codes, as in 401.9 -
    /// Hypertension.
    /// </summary>
    const string Data = @"
insert into medicaid_providers(id,alias,provider_id,name,city,type) values (1,'SA1','111','Sunrise','Macon',4),(2,'ICF','222','Oaks','Athens',5);
insert into icd9(code,description) values ('250.00','Diabetes'),('401.9','Hypertension');
insert into clients(id,firstName,lastName,ssn,medicaid,group_1) values (1,'Ann','Adams','123456789','M1',1);
";

    /// <summary>
    /// This has the shape of the save, delete and update calls, so a lambda can pass any of them to
    /// Saved. The error is passed by ref so a failure message reaches the assertion.
    /// </summary>
    delegate bool Work(IDbConnection conn, IDbTransaction tran, ref string err);

    /// <summary>
    /// Runs the work in a transaction, commits it and loads the clients again.
    /// </summary>
    static Client Saved(Work work)
    {
        IDbConnection conn = DBUtils.OpenConnection;
        IDbTransaction tran = DBUtils.BeginTransaction(conn);
        string err = "";
        // A false result fails the test with the message the work left in err, before anything is
        // committed.
        Assert.True(work(conn, tran, ref err), err);
        // The commit happens before the reload, so the client below is built from committed rows.
        tran.Commit();
        Assert.True(Client.LoadClients(conn), Sql.Record.LastError);
        return Client.Get(1);
    }

    /// <summary>
    /// Single throws on zero or on several items of the type, so this also checks that exactly one
    /// record of that kind is stored.
    /// </summary>
    static T Only<T>(Client c) where T : Common.DataItem
    {
        return (T)c.Profile.GetItems(typeof(T)).Single();
    }

    [Fact]
    public void AnEditedFieldShowsInTheClientsHistory()
    {
        TestDb.Reset(Data);
        Saved((IDbConnection conn, IDbTransaction tran, ref string err) => Client.Get(1).UpdateMember(conn, tran, "Medicare", "MC7", ref err));
        History.DefaultDecoder d = new History.DefaultDecoder(new uint[] { (uint)History.Types.Client }, "Adams, Ann: General");
        // ObjectId 1 selects the history rows of client 1. The expected text shows the object
        // line, then each changed field with its new value in quotes, each ending in a newline.
        d.ObjectId = 1;
        Common.HistoryRecord.List_t list = new Common.HistoryRecord.List_t();
        Assert.True(d.Load(DBUtils.OpenConnection, list));
        Assert.Equal("Client:Adams, Ann\nMedicare: 'MC7'\n", d.Text(list.Single()));
        Assert.Equal("MC7", Client.Get(1).getValue("Medicare"));

        // the visits view selects by the client's id in the value, not by the object
        d.ObjectId = 0;
        // With ObjectId cleared, only the value filter selects rows. No client 2 exists in Data,
        // so nothing matches.
        d.ValueFilter = "client<=>2";
        Assert.True(d.Load(DBUtils.OpenConnection, list = new Common.HistoryRecord.List_t()));
        Assert.Empty(list);
    }

    [Fact]
    public void TheReferralOfTheClientIsFoundBySSN()
    {
        // Referral 2 (Family) is the one on Ann's screening form, so getting Family back shows the
        // form was picked by her SSN and not just taken first.
        IDbConnection conn = TestDb.Reset(Data, "insert into billing__refferals(id,name) values (1,'Hospital'),(2,'Family');",
            "insert into billing__screeningforms(lastname,firstname,ssn,refferal,username) values ('Adams','Ann','123-45-6789',2,'admin');");
        Assert.True(Ref.ScreeningForm.Load(conn));
        uint id = Ref.ScreeningForm.GetRef(Client.Get(1).SSNReport, conn);
        Assert.True(Ref.Refferal.Load());
        Assert.Equal("Family", Ref.Refferal.Refs[id].Name);
        // An SSN with no screening form gives 0.
        Assert.Equal(0u, Ref.ScreeningForm.GetRef("000-00-0000", conn));
    }

    [Fact]
    public void EnrollmentAndProgramStates()
    {
        TestDb.Reset(Data);
        // Items are created by their Factory and then filled in; Owner 1 ties them to Ann.
        Client.EnrollItem e = (Client.EnrollItem)new Client.EnrollItem.Factory().Create();
        e.Owner = 1;
        e.Date = new DTime(new DateTime(2020, 2, 3));
        e.State = (uint)CMN.Enrollment.Type.Enrolled;
        Client.ProgramItem p = (Client.ProgramItem)new Client.ProgramItem.Factory().Create();
        p.Owner = 1;
        p.Date = new DTime(new DateTime(2020, 2, 3));
        // State is a program number. Program(today) is expected to return 2, so a program dated
        // 2020 is still the one in effect today.
        p.State = 2;
        // The && stops at the first failure, so the program item is not saved when the enrollment
        // fails, and the test then fails in Saved.
        Client c = Saved((IDbConnection conn, IDbTransaction tran, ref string err) => e.DBSave(conn, tran, ref err) && p.DBSave(conn, tran, ref err));
        Assert.Equal(new DateTime(2020, 2, 3), ((DTime)c.getValue("EnrollDate")).Date);
        Assert.Equal(2u, c.Program(DateTime.Today));
        Assert.Equal(Client.ProgramItem.GetAlias(2), c.getValue("Program"));

        // The stored enrollment itself is moved a week later, and EnrollDate follows it to
        // 2020-02-10.
        e = Only<Client.EnrollItem>(c);
        e.Date = new DTime(new DateTime(2020, 2, 10));
        Client.EnrollItem d = (Client.EnrollItem)new Client.EnrollItem.Factory().Create();
        d.Owner = 1;
        d.Date = new DTime(new DateTime(2020, 6, 30));
        d.State = (uint)CMN.Enrollment.Type.Discharged;
        c = Saved((IDbConnection conn, IDbTransaction tran, ref string err) => e.DBSave(conn, tran, ref err) && d.DBSave(conn, tran, ref err));
        Assert.Equal(new DateTime(2020, 2, 10), ((DTime)c.getValue("EnrollDate")).Date);
        Assert.Equal(new DateTime(2020, 6, 30), ((DTime)c.getValue("DischargeDate")).Date);

        // The items are copied to an array first, because each Saved call in the loop reloads the
        // client.
        Common.DataItem[] all = c.Profile.GetItems(typeof(Client.EnrollItem)).Concat(c.Profile.GetItems(typeof(Client.ProgramItem))).ToArray();
        foreach (Common.DataItem i in all)
            c = Saved((IDbConnection conn, IDbTransaction tran, ref string err) => i.DBDelete(conn, tran, ref err));
        Assert.Null(c.getValue("EnrollDate"));
        Assert.Null(c.getValue("Program"));
    }

    [Fact]
    public void DiagnosisAsICD9EntriesThenICD10Text()
    {
        TestDb.Reset(Data);
        Client.Diagnosis d = new Client.Diagnosis { Owner = 1, Date = new DTime(new DateTime(2020, 1, 1)) };
        // icd10 is set to null so that at first the record holds ICD-9 entries only.
        d.set("icd10", null);
        d.Codes9.Add(new DiagnosisRecord("401.9", false));
        // The flag marks a billing code. Only 250.00 has it, and only 250.00 comes back from
        // ICD9BillingCodes, while the ICD9 value shows 401.9 with its description.
        d.Codes9.Add(new DiagnosisRecord("250.00", true));
        Client c = Saved((IDbConnection conn, IDbTransaction tran, ref string err) => SELRABEX.DiagnosisItemForm.SaveRecord(d, conn, tran, ref err));
        Assert.Equal("401.9 - Hypertension", c.getValue("ICD9"));
        Assert.Equal(new[] { "250.00" }, c.ICD9BillingCodes(DateTime.Today, true).Select(r => r.Code));

        d = Only<Client.Diagnosis>(c);
        // Saving ICD-10 text on the stored record drops the leading * from the ICD10 value and
        // removes the ICD-9 rows from client_diagnosis_entry.
        d.ICD10 = "*E11.9 - Type 2 diabetes";
        c = Saved((IDbConnection conn, IDbTransaction tran, ref string err) => SELRABEX.DiagnosisItemForm.SaveRecord(d, conn, tran, ref err));
        Assert.Equal("E11.9 - Type 2 diabetes", c.getValue("ICD10"));
        // count(*) comes back as a long, hence 0L.
        Assert.Equal(0L, TestDb.Scalar("select count(*) from client_diagnosis_entry"));

        d = Only<Client.Diagnosis>(c);
        c = Saved((IDbConnection conn, IDbTransaction tran, ref string err) => SELRABEX.DiagnosisItemForm.DeleteRecord(d, conn, tran, ref err));
        Assert.Empty(c.Profile.GetItems(typeof(Client.Diagnosis)));
    }

    [Fact]
    public void ScheduleWithItsLines()
    {
        TestDb.Reset(Data);
        // The first schedule starts a week back, so that it is the earlier of the two once the
        // second starts today.
        DateTime day = DateTime.Today.AddDays(-7);
        Client.Schedule s = new Client.Schedule { Owner = 1, Date = new DTime(day) };
        // The weekplan has seven places, starting Sunday. H in places 1, 3 and 5 gives Mon, Wed
        // and Fri, so 3 days × 4 units = 12 units per week.
        s.Lines.Add(new Client.Schedule.Line(" H H H ", 4, "S5100", day, s, Client.Schedule.Line.MonthLimitType.All));
        Client c = Saved((IDbConnection conn, IDbTransaction tran, ref string err) => UI.ScheduleItemForm.SaveRecord(s, conn, tran, ref err));
        Assert.Equal("12 units per week", c.getValue("UPW"));
        Assert.StartsWith("S5100:Mon,Wed,Fri", ((List<string>)c.getValue("ScheduleLines")).Single());

        // a new schedule from a copy of the first one, with one line more, from today on
        s = Only<Client.Schedule>(c).Copy();
        s.Date = new DTime(DateTime.Today);
        // A single H in the Sunday place with 2 units adds to the copied line: 12 + 2 = 14 units
        // per week.
        s.Lines.Add(new Client.Schedule.Line("H      ", 2, "T1019", DateTime.Today, s, Client.Schedule.Line.MonthLimitType.One));
        c = Saved((IDbConnection conn, IDbTransaction tran, ref string err) => UI.ScheduleItemForm.SaveRecord(s, conn, tran, ref err));
        Assert.Equal("14 units per week", c.getValue("UPW"));
        // Two schedules show that the copy was stored as a new record rather than over the first.
        Assert.Equal(2, c.Profile.GetItems(typeof(Client.Schedule)).Count);

        // ToList takes a snapshot, because each delete reloads the client.
        foreach (Client.Schedule x in c.Profile.GetItems(typeof(Client.Schedule)).ToList())
            c = Saved((IDbConnection conn, IDbTransaction tran, ref string err) => UI.ScheduleItemForm.DeleteRecord(x, conn, tran, ref err));
        // With no schedule left, UPW is an empty string, not null.
        Assert.Equal("", c.getValue("UPW"));
        Assert.Equal(0L, TestDb.Scalar("select count(*) from client_schedule_lines"));
    }

    [Fact]
    public void MedicationProfile()
    {
        TestDb.Reset(Data);
        Client.MedProfile p = new Client.MedProfile { Owner = 1, Date = new DTime(new DateTime(2020, 1, 1)) };
        p.Records.Add(new MedicationRecord("Aspirin", "10 mg", "daily", "", false));
        Client c = Saved((IDbConnection conn, IDbTransaction tran, ref string err) => UI.MedProfileForm.SaveRecord(p, conn, tran, ref err));
        // ItemOnDate finds the profile dated 2020 as the one in effect today.
        p = Client.MedProfile.ItemOnDate(DateTime.Today, c.Profile);
        Assert.Equal("daily", p.Records.Single().Route);

        // The same profile is saved again with its records replaced. Only then finds one record,
        // so the old entry is not kept beside the new one.
        p.Records.Clear();
        p.Records.Add(new MedicationRecord("Metformin", "500 mg", "twice a day", "with food", true));
        c = Saved((IDbConnection conn, IDbTransaction tran, ref string err) => UI.MedProfileForm.SaveRecord(p, conn, tran, ref err));
        MedicationRecord r = Only<Client.MedProfile>(c).Records.Single();
        Assert.Equal("Metformin 500 mg with food", r.Name + " " + r.Dose + " " + r.Comment);
        Assert.True(r.Control);

        p = Only<Client.MedProfile>(c);
        c = Saved((IDbConnection conn, IDbTransaction tran, ref string err) => UI.MedProfileForm.DeleteRecord(p, conn, tran, ref err));
        Assert.Empty(c.Profile.GetItems(typeof(Client.MedProfile)));
        Assert.Equal(0L, TestDb.Scalar("select count(*) from client_medprofile_entry"));
    }

    [Fact]
    public void AProfileWhoseMedicationIsRefusedIsNotSavedAtAll()
    {
        IDbConnection conn = TestDb.Reset(Data);
        Client.MedProfile p = new Client.MedProfile { Owner = 1, Date = new DTime(new DateTime(2020, 1, 1)) };
        // A 300-character name makes SaveRecord fail. After the rollback, err holds the reason and
        // no client_medprofile row remains, so the profile header is not kept either.
        p.Records.Add(new MedicationRecord(new string('x', 300), "", "", "", false));
        IDbTransaction tran = DBUtils.BeginTransaction(conn);
        string err = "";
        Assert.False(UI.MedProfileForm.SaveRecord(p, conn, tran, ref err));
        tran.Rollback();
        Assert.NotEqual("", err);
        Assert.Equal(0L, TestDb.Scalar("select count(*) from client_medprofile"));
    }

    [Fact]
    public void CarePlanWithItsCodedRecords()
    {
        TestDb.Reset(Data);
        Client.CCP p = new Client.CCP(Client.Get(1)) { Date = new DTime(new DateTime(2020, 1, 1)), DateTo = new DTime(new DateTime(2020, 6, 30)) };
        p.set("smi", "none");
        p.SetRecord("diet", "low salt");
        Client c = Saved((IDbConnection conn, IDbTransaction tran, ref string err) => UI.CCPItemForm.SaveRecord(p, conn, tran, ref err));
        Assert.Equal(new DateTime(2020, 6, 30), ((DTime)c.getValue("CCPTo")).Date);
        Assert.Equal("low salt", Only<Client.CCP>(c).getValue("diet"));

        // changed on a copy with the plan's id, as the dialog does: one record replaced by another
        p = Only<Client.CCP>(c).Copy(true);
        // The copy takes the stored plan's id so that SaveRecord changes that plan. Its records
        // become just walk, while the field smi keeps its value.
        p.Id = Only<Client.CCP>(c).Id;
        p.Records.Clear();
        p.SetRecord("walk", "daily");
        c = Saved((IDbConnection conn, IDbTransaction tran, ref string err) => UI.CCPItemForm.SaveRecord(p, conn, tran, ref err));
        Assert.Equal(new[] { "walk" }, Only<Client.CCP>(c).Records.Keys);
        Assert.Equal("none", Only<Client.CCP>(c).getValue("smi"));

        p = Only<Client.CCP>(c);
        c = Saved((IDbConnection conn, IDbTransaction tran, ref string err) => UI.CCPItemForm.DeleteRecord(p, conn, tran, ref err));
        // After the delete, CCPFrom reads null and no coded records remain in client_ccp_records.
        Assert.Null(c.getValue("CCPFrom"));
        Assert.Equal(0L, TestDb.Scalar("select count(*) from client_ccp_records"));
    }

    [Fact]
    public void TBTestsAndEmergencyRoomVisits()
    {
        TestDb.Reset(Data);
        // The asserts show how the two flags print: false, true gives TB-TEST[+] and true, false
        // gives X-RAY[-].
        Client.TBTest t = new Client.TBTest(1, new DateTime(2020, 3, 2), false, true);
        Client.EmergencyRoom v = new Client.EmergencyRoom(1, new DateTime(2020, 4, 5), "Grady", "fall");
        Client c = Saved((IDbConnection conn, IDbTransaction tran, ref string err) => t.DBSave(conn, tran, ref err) && v.DBSave(conn, tran, ref err));
        Assert.Equal("03/02/2020 TB-TEST[+]", c.getValue("tbtestinfo"));
        Assert.Equal("Grady[04/05/2020]", c.getValue("emroominfo"));

        // changed as the dialogs do: a new record with the old one's id
        t = new Client.TBTest(1, new DateTime(2020, 3, 9), true, false) { Id = Client.TBTest.GetSorted(c.Storage).Single().Id };
        // GetSorted(...).Single() also checks that only one record of each kind was stored before
        // the change.
        v = new Client.EmergencyRoom(1, new DateTime(2020, 4, 6), "Piedmont", "") { Id = Client.EmergencyRoom.GetSorted(c.Storage).Single().Id };
        c = Saved((IDbConnection conn, IDbTransaction tran, ref string err) => t.DBSave(conn, tran, ref err) && v.DBSave(conn, tran, ref err));
        Assert.Equal("03/09/2020 X-RAY[-]", c.getValue("tbtestinfo"));
        Assert.Equal("Piedmont[04/06/2020]", c.getValue("emroominfo"));

        // t and v now carry the stored ids, so their deletes remove those rows, and both info
        // values become empty strings.
        c = Saved((IDbConnection conn, IDbTransaction tran, ref string err) => t.DBDelete(conn, tran, ref err) && v.DBDelete(conn, tran, ref err));
        Assert.Equal("", c.getValue("tbtestinfo"));
        Assert.Equal("", c.getValue("emroominfo"));
    }
}
