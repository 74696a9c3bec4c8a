/*
 * Round-trip tests for DataTransfer: clients, code tables and a week of visits are packed, then
 * decoded or unpacked and compared with the originals. Pack methods fill a list in which each file
 * name at an even index is followed by the entry that DecodeClient or Unpack takes. Problems are
 * reported through a ref error string. Values turns a record's DbValues into SQL literal strings,
 * so two records compare as plain dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELRABEX;
using Xunit;

[Collection("db")]
public class DataTransferTests
{
    // Dean (Medicaid of 12 characters, case manager 1, ICD-9 and ICD-10 diagnoses, a schedule) and
    // Short (Medicaid M2, which cannot name a file).
    const string Data = @"
insert into case_managers(id,name,phone) values (1,'Mary Case','555-1010');
insert into medicaid_providers(id,alias,provider_id,name,city,type) values (3,'SA1','111','Sunrise','Macon',4),(7,'ICF','222','Oaks','Athens',5);
insert into icd9(code,description) values ('250.00','Diabetes'),('401.9','Hypertension');
insert into medication(name) values ('Aspirin'),('Metformin');
insert into drugdose(name) values ('5 mg');
insert into frequency(name) values ('Daily');
insert into clients(id,firstName,lastName,medicaid,casemanager,d_birth,group_1) values
 (1,'Dora','Dean','111111111111',1,'1940-02-03',1),(2,'Sam','Short','M2',null,null,1);
insert into client_enroll(client,value,date) values (1,1,'2015-01-05'),(2,1,'2015-01-05');
insert into client_diagnosis(id,client,icd10,date) values (1,1,null,'2015-01-05'),(2,1,'*E11.9 - Type 2 diabetes\nI10 - Hypertension','2016-01-04');
insert into client_diagnosis_entry(owner,code,billing,sort) values (1,'250.00',1,0),(1,'401.9',0,1);
insert into client_schedule(id,client,date) values (1,1,'2016-01-04');
insert into client_schedule_lines(owner,sort,totallen,monthlimit,start,weekplan,code) values (1,0,1,0,'2016-01-04 09:00:00',' H H H ','S5100');
";

    /// <summary>
    /// Maps each field to its SQL literal text, giving a string dictionary that Assert.Equal
    /// compares key by key.
    /// </summary>
    static Dictionary<string, string> Values(Sql.Values v)
    {
        return v.ToDictionary(p => p.Key, p => SqlMacros.SqlValue(p.Value));
    }

    [Fact]
    public void PackedClientsUnpackToTheSameClients()
    {
        TestDb.Reset(Data);
        Client dean = Client.Get(1);
        string err = "";
        List<string> files = new List<string>();
        // Only Dean yields a file, since Short's Medicaid M2 cannot name one. Packing still
        // succeeds and leaves the error empty.
        Assert.True(DataTransfer.PackClients(Client.AllClients(), ref err, files));
        Assert.Equal("", err);
        // The even-index entries are file names, taken from the Medicaid number with a .kdc
        // extension.
        Assert.Equal(new[] { "111111111111.kdc" }, files.Where((f, i) => i % 2 == 0));

        Client cl;
        // The entry after the name is decoded into a new Client object.
        Assert.True(DataTransfer.DecodeClient(out cl, files[1], ref err), err);
        Assert.Equal(1u, cl.Id);
        Assert.Equal("Dean, Dora", cl.FullName);
        Assert.Equal("111111111111", cl.Medicaid);
        // the case manager's record comes back in place of its id
        Sql.Values cm = (Sql.Values)cl.DbValues["casemanager"];
        Assert.Equal("Mary Case", cm["name"]);
        Assert.Equal("555-1010", cm["phone"]);
        // Every other field must match once CaseManager is removed from both, because the original
        // holds an id there and the copy holds a record.
        Dictionary<string, string> expected = Values(dean.DbValues), actual = Values(cl.DbValues);
        expected.Remove("CaseManager");
        actual.Remove("CaseManager");
        Assert.Equal(expected, actual);

        DateTime y2015 = new DateTime(2015, 6, 1), y2016 = new DateTime(2016, 6, 1);
        // The decoded client carries its diagnoses and schedule. The ICD-9 set applies in 2015 and
        // the ICD-10 set from 2016-01-04, and the ' H H H ' plan gives 3 units per week.
        Assert.Equal(new[] { "250.00", "401.9" }, cl.ICD9Codes(y2015, false).Select(r => r.Code));
        Assert.Equal(new[] { "250.00" }, cl.ICD9BillingCodes(y2015, false).Select(r => r.Code));
        Assert.Equal(new[] { "E11.9", "I10" }, cl.ICD10Codes(y2016, false).Select(c => c.PointCode));
        Assert.Equal(3u, cl.UnitsPerWeek(y2016));
        Assert.Equal(Client.Schedule.ItemOnDate(y2016, dean.Profile).Lines[0].Text,
                     Client.Schedule.ItemOnDate(y2016, cl.Profile).Lines[0].Text);
    }

    [Fact]
    public void PackedCodeTablesUnpackToTheSameTables()
    {
        TestDb.Reset(Data);
        string err = "";
        List<string> files = new List<string>();
        // PackDB puts the code tables into a single db.db entry.
        Assert.True(DataTransfer.PackDB(ref err, files));
        Assert.Equal("db.db", files[0]);
        Dictionary<string, string> icd = ICDCode.Codes.ToDictionary(p => p.Key, p => p.Value.Description);
        Dictionary<uint, Dictionary<string, string>> providers = Billing.MedicaidProvider.All.ToDictionary(p => p.Key, p => Values(p.Value.DbValues));

        // Empties the in-memory ICD codes, providers and medication list, so the asserts below can
        // pass only on what UnpackDB restores.
        ICDCode.Clear();
        Billing.MedicaidProvider.init(new Billing.MedicaidProvider[0]);
        MedicationRecord.Medications.Clear();
        Assert.True(DataTransfer.UnpackDB(files[1]));
        Assert.Equal(icd, ICDCode.Codes.ToDictionary(p => p.Key, p => p.Value.Description));
        Assert.Equal(providers, Billing.MedicaidProvider.All.ToDictionary(p => p.Key, p => Values(p.Value.DbValues)));
        // Providers keep their database ids, so id 7 still finds Oaks.
        Assert.Equal("Oaks", Billing.MedicaidProvider.FindByDBId(7).Name);
        Assert.Equal(new[] { "Aspirin", "Metformin" }, MedicationRecord.Medications);
        Assert.Equal(new[] { "5 mg" }, MedicationRecord.DrugDose);
        Assert.Equal(new[] { "Daily" }, MedicationRecord.Frequency);
    }

    [Fact]
    public void PackedWeekUnpacksToTheSameVisitsAndEmployees()
    {
        // the week of VisitTests, with an unassigned visit of Adams and a visit of the next week
        System.Data.IDbConnection conn = VisitTests.Reset(
            "insert into selrabex_visits(id,client,employee,date,step,len,status) values (4,1,0,'2016-03-09',2,1,1),(5,1,1,'2016-03-14',2,1,1);");
        // Loads the attendance of the week that contains 2016-03-09; the RN lookup below uses its
        // Monday, 2016-03-07.
        WeekAttendance week = VisitTests.LoadWeek(conn, new DateTime(2016, 3, 9));
        string err = "";
        List<string> files = new List<string>();
        Client.List_t clients = new Client.List_t { Client.Get(1), Client.Get(2) };
        // Packs the visits of both clients for that week, with the employees they name, into one
        // schedule.db entry.
        Assert.True(DataTransfer.Schedule.Pack(clients, week, ref err, files));
        Assert.Equal("", err);
        Assert.Equal("schedule.db", files[0]);

        DataTransfer.Schedule sch = new DataTransfer.Schedule();
        Assert.True(sch.Unpack(files[1]));
        // Only visits 1 to 3 come back, without the unassigned visit 4 or visit 5 of the next
        // week. Each one must match the week's own record field by field.
        Assert.Equal(new uint[] { 1, 2, 3 }, sch.SELRABEXList.Select(v => v.Id).OrderBy(i => i));
        foreach (SELRABEXVisit v in sch.SELRABEXList)
            Assert.Equal(Values(week.SELRABEX.Get(v.ClientId, v.Date, true).First(w => w.Id == v.Id).DbValues), Values(v.DbValues));
        // The week holds one RN visit, id 1, which is compared with the record found for client 1
        // on the week's Monday.
        Assert.Equal(new uint[] { 1 }, sch.RNList.Select(v => v.Id));
        Assert.Equal(Values(week.RN.Get(1, new DateTime(2016, 3, 7), true)[0].DbValues), Values(sch.RNList[0].DbValues));
        // The employees of the packed visits, ids 1 and 2, travel with them.
        Assert.Equal(new uint[] { 1, 2 }, sch.Employees.Keys.OrderBy(i => i));
        Assert.Equal(Values(Employee.Get(2).DbValues), Values(sch.Employees[2].DbValues));
    }

    [Fact]
    public void AWeekThatCannotBePackedIsReportedAsFailed()
    {
        // a visit of Adams by an aide whose record is gone
        System.Data.IDbConnection conn = VisitTests.Reset(
            "insert into selrabex_visits(id,client,employee,date,step,len,status) values (4,1,9,'2016-03-09',2,1,1);");
        WeekAttendance week = VisitTests.LoadWeek(conn, new DateTime(2016, 3, 9));
        string err = "";
        // Pack returns false with a non-empty error when a visit names employee 9, for whom no
        // record exists.
        Assert.False(DataTransfer.Schedule.Pack(new Client.List_t { Client.Get(1) }, week, ref err, new List<string>()));
        Assert.NotEqual("", err);
    }
}
