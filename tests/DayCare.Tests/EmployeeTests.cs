/*
 * Tests of employees built from two sets of rows: an employees row and a personal__ row, paired in
 * the data by the same SSN (employee 1 with personnel 10). Reset loads Data and then the static
 * employee cache. The tests check enrollment in department 3, application dates, credential
 * expiry, member saves in a transaction, and applicant conversion with its outbox row. They also
 * check chart items and their expiry.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

[Collection("db")]
public class EmployeeTests
{
    // Smith (employees 1, personnel 10): enrolled 2025-01-10, a CPR card dated 2025-06-01 that
    // expires after 12 months and a licence with a typed expiry, two chart items. Doe (2 / 11):
    // an applicant of department 3, enrolled from 2027-01-01.
    const string Data = @"
insert into personal__employees(id,ssn,firstname,lastname,address,city,state,zip,birthday,language) values
 (10,'111-22-3333','John','Smith','12 Oak St.','Springfield','IL','62701','1980-04-02','1'),
 (11,'222-33-4444','Jane','Doe','5 Elm Rd','Springfield','IL','62702','1990-09-15','2');
insert into employees(id,ssn,firstname,lastname,supervisory_visit,mapaddress) values (1,'111-22-3333','John','Smith',1,''),(2,'222-33-4444','Jane','Doe',0,'');
insert into personal__dep_enroll(employee,department,date,dateto) values (10,3,'2025-01-10',null),(11,3,'2027-01-01',null),(10,2,'2020-01-01','2020-02-01');
insert into personal__dep_application(employee,department,date) values (11,3,'2026-11-20');
insert into employee_expired_format(id,title,has_value,has_expire,expire_period) values (1,'CPR',1,1,12),(2,'Licence',1,1,0);
insert into employee_expired_values(type,employee,date,value,expired) values (1,1,'2025-06-01','CPR-123',null),(2,1,'2024-01-01','D-998','2027-05-01');
insert into personal__chart_types(id,title,expire_date,expire_period,optional,sort) values (1,'I-9',0,0,0,1),(2,'TB test',1,12,0,2);
insert into personal__chart_items(type,employee,date,value,required) values (1,10,'2025-01-05','on file',2),(2,10,'2025-11-01','',0);
";

    /// <summary>
    /// Resets the database with Data, reloads the static employee cache and returns the open
    /// connection for later queries.
    /// </summary>
    static IDbConnection Reset()
    {
        IDbConnection conn = TestDb.Reset(Data);
        Assert.True(Employee.LoadEmployees(conn));
        return conn;
    }

    [Fact]
    public void EmployeesLoadWithPersonnelDataEnrollmentAndCredentials()
    {
        Reset();
        Employee smith = Employee.Get(1), doe = Employee.Get(2);
        Assert.Equal("Smith, John", smith.FullName);
        Assert.Equal(10u, smith.PersonalId);
        Assert.Equal("12 Oak St, Springfield, IL 62701", smith.MapAddress);
        // The enroll date comes from the department 3 row, not from the older department 2 span.
        Assert.Equal(new DateTime(2025, 1, 10), ((DTime)smith.getValue("EnrollDate")).Date);
        Assert.Null(smith.ApplicationDate);
        // Only Doe has an application row.
        Assert.Equal(new DateTime(2026, 11, 20), doe.ApplicationDate.Date);
        // only department 3 enrollments count
        Assert.False(smith.Active(new DateTime(2020, 1, 15)));
        // On 2026-12-15 the test expects Doe among the active employees, even though her
        // enrollment starts only in 2027 and her application is dated 2026-11-20.
        Assert.Equal(new[] { smith, doe }, Employee.ActiveEmployees(new DateTime(2026, 12, 15)).OrderBy(e => e.Id));
        // the CPR card's expiry follows from its date; the licence keeps the typed one
        Assert.Equal(new DateTime(2026, 6, 1), ((DTime)smith.ExpiredValues.getValue("exval_1_expired")).Date);
        Assert.Equal(new DateTime(2027, 5, 1), ((DTime)smith.ExpiredValues.getValue("exval_2_expired")).Date);
        Assert.Equal("CPR-123", smith.ExpiredValues.getValue("exval_1_value"));
        // Doe has no CPR value, so its expiry key reads null.
        Assert.Null(doe.ExpiredValues.getValue("exval_1_expired"));
    }

    [Fact]
    public void EmployeesWithRepeatedMissingOrHalfPersonnelRowsLoad()
    {
        // Doe has a second application; Roe's enrollment has only an end date; Poe has no
        // personnel record
        IDbConnection conn = TestDb.Reset(Data, @"
insert into personal__dep_application(employee,department,date) values (11,3,'2026-12-01');
insert into personal__employees(id,ssn,firstname,lastname) values (12,'444-55-6666','Ed','Roe');
insert into employees(id,ssn,firstname,lastname) values (3,'444-55-6666','Ed','Roe'),(4,'555-66-7777','Al','Poe');
insert into personal__dep_enroll(employee,department,date,dateto) values (12,3,null,'2025-03-01');");
        // Loading must still return true with the repeated, half-filled and missing personnel rows
        // added above.
        Assert.True(Employee.LoadEmployees(conn));
        Assert.Equal("Doe, Jane", Employee.Get(2).FullName);
        // Roe's enrollment has a null start and an end of 2025-03-01, and that end is returned as
        // the discharge date.
        Assert.Equal(new DateTime(2025, 3, 1), Employee.Get(3).DischargeDate(new DateTime(2026, 1, 1), false).Date);
        // Poe has no personnel row and gets an empty language list rather than null.
        Assert.Empty((string[])Employee.Get(4).getValue("langnames"));
    }

    /// <summary>
    /// Saves one member in its own transaction, committing on success and rolling back on failure,
    /// so a rejected member leaves no rows behind.
    /// </summary>
    static bool Save(Employee e, string member, object value, ref string err)
    {
        // as EmployeeForm saves an edited member
        IDbConnection conn = DBUtils.OpenConnection;
        IDbTransaction tr = DBUtils.BeginTransaction(conn);
        bool ok = e.UpdateMember(conn, tr, member, value, ref err);
        if (ok) tr.Commit(); else tr.Rollback();
        return ok;
    }

    [Fact]
    public void EditedMembersAreInTheDatabaseAfterReopening()
    {
        IDbConnection conn = Reset();
        string err = "";
        Assert.True(Save(Employee.Get(1), "mapaddress", "1 Main St", ref err), err);
        Assert.True(Save(Employee.Get(1), "admin", (uint)1, ref err), err);
        // the training of the application: its date, then the initial training dated by it
        Assert.True(Save(Employee.Get(2), "training_date", new DTime(new DateTime(2026, 12, 1)), ref err), err);
        Assert.True(Save(Employee.Get(2), "training", (uint)1, ref err), err);
        // An unknown member is rejected and adds no field to the cached employee.
        Assert.False(Save(Employee.Get(1), "nosuch", "x", ref err));
        Assert.Null(Employee.Get(1).get("nosuch"));

        // Reloading from the database shows the values were stored, not only set in memory.
        Assert.True(Employee.LoadEmployees(conn));
        Assert.Equal("1 Main St", Employee.Get(1).MapAddress);
        Assert.True(Employee.Get(1).getBool("admin"));
        Assert.Equal("12/01/2026", Employee.Get(2).TrainingDateInfo);
        Assert.Equal("DONE", Employee.Get(2).TrainingInfo);
        Assert.Equal("", Employee.Get(1).TrainingInfo);
        // The training row for personnel 11 is flagged initial and carries the saved training
        // date.
        Assert.Equal(Employee.Get(2).TrainingId, Convert.ToUInt32(TestDb.Scalar(
            "select id from personal__trainings where employee = 11 and initial = 1 and date = '2026-12-01'")));
        // Only the two successful saves on employee 1 are in history; the rejected nosuch save
        // added none.
        Assert.Equal(2L, Convert.ToInt64(TestDb.Scalar("select count(*) from history where obj_type = 3 and obj_id = 1")));
    }

    [Fact]
    public void ConvertedApplicantIsEnrolledAndItsOutboxRowGoesWithTheTransaction()
    {
        IDbConnection conn = Reset();
        string err = "";
        DTime today = DTime.Today;
        // The message queued for personnel 11's enrollment, dated today.
        FTPData.OutboxMessage m = new FTPData.OutboxMessage("selrabex_enroll", "employee", 11u, "current", today, "from", today);

        // The first attempt is rolled back, and the empty outbox shows the message row belongs to
        // the caller's transaction.
        IDbTransaction tr = CMN.DB.BeginTransaction(conn);
        Assert.True(FTPData.CreateOutboxMessage(conn, tr, "TELBELIA", m, ref err), err);
        tr.Rollback();
        Assert.Equal(0L, Convert.ToInt64(TestDb.Scalar("select count(*) from outbox")));

        // the batch and message of EmployeeForm's application button
        tr = CMN.DB.BeginTransaction(conn);
        // One batch deletes the department 3 application and inserts today's enrollment, in the
        // same transaction as the outbox row.
        Assert.True(CMN.DB.ExecuteOnRow(conn, tr, "delete from personal__dep_application where department = 3 and employee = 11;"
            + "insert into personal__dep_enroll(date,employee,department) values(" + SqlMacros.SqlValue(today) + ",11,3);", ref err), err);
        Assert.True(FTPData.CreateOutboxMessage(conn, tr, "TELBELIA", m, ref err), err);
        tr.Commit();
        // The message's JSON data names the employee by personnel id 11.
        Assert.Equal("TELBELIA selrabex_enroll 11", TestDb.Scalar(
            "select concat(destination,' ',type,' ',json_value(data,'$.employee')) from outbox"));

        // Reloading only the enroll items already makes Doe active today. Smith is expected to
        // have a single item, because his department 2 row is not counted.
        Assert.True(Employee.EnrollItem.Load(conn, null));
        Assert.True(Employee.Get(2).Active(today.Date));
        Assert.Single(Employee.Get(1).Profile.GetItems(typeof(Employee.EnrollItem)));
        // A full reload no longer finds Doe's application, deleted above, and shows today's
        // enrollment.
        Assert.True(Employee.LoadEmployees(conn));
        Assert.Null(Employee.Get(2).ApplicationDate);
        Assert.Equal(today.Date, Employee.Get(2).EnrollDate().Date);
    }

    [Fact]
    public void ChartItemsOfTheEmployeeWithTheirExpiry()
    {
        Reset();
        NEW_EMP.ChartItem.Dict_t items = new NEW_EMP.ChartItem.Dict_t();
        // Loads the chart items for Smith's personnel id, keyed by chart type.
        Assert.True(NEW_EMP.ChartItem.LoadForEmployee(Employee.Get(1).PersonalId, DBUtils.OpenConnection, null, items));
        Assert.Equal("on file", items[1].Value);
        // Type 1 has expire_date 0, so it has no expiry, and required = 2 reads Optional.
        Assert.Null(items[1].Expires);
        Assert.Equal("Optional", items[1].RequiredText);
        // Type 2 expires: 2025-11-01 plus 12 months gives 2026-11-01, and required = 0 reads
        // Required (default).
        Assert.Equal(new DateTime(2026, 11, 1), items[2].Expires.Date);
        Assert.Equal("Required (default)", items[2].RequiredText);
    }
}
