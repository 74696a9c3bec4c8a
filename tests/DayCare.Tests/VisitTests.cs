/*
 * Integration tests for the weekly attendance model, run against a database seeded with one fixed
 * week of clients, aides and visits. Each test calls Reset to rebuild the data, optionally with
 * extra SQL, then LoadWeek to load the week around a given day. The tests then read visits by
 * client or by employee, check how visits without a shift are flagged, and check the overlap
 * checks that refuse a moved visit.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

[Collection("db")]
public class VisitTests
{
    // Clients Adams (1) and Brown (2) in the SA program from 2016; aides Ruiz (1, PCS) and
    // Nash (2, RN, supervisory visits). The week of Sunday 2016-03-06: PCS visits of Adams on
    // Monday 9-11 by Ruiz, of Brown on Monday 12-13 by Ruiz and on Tuesday (cancelled, reason 1);
    // an RN visit of Adams by Nash on Monday 11-12; a note of Adams on Monday.
    public const string Week = @"
insert into medicaid_providers(id,alias,provider_id,name,city,type) values (1,'OP1','111','Sunrise','Macon',3);
insert into cancel_reasons(id,code,name) values (1,'H','In hospital');
insert into clients(id,firstName,lastName,medicaid,phone1,nurse) values (1,'Ann','Adams','M1','555-0101',1),(2,'Bob','Brown','M2','555-0102',null);
insert into nurse(id,name) values (1,'Nora Nurse');
insert into client_enroll(client,value,date) values (1,1,'2016-01-04'),(2,1,'2016-01-04');
insert into client_programs(client,program,date) values (1,1,'2016-01-04'),(2,1,'2016-01-04');
insert into client_schedule(id,client,date) values (1,1,'2016-01-04'),(2,2,'2016-01-04');
insert into client_schedule_lines(owner,sort,totallen,monthlimit,start,weekplan,code) values
 (1,0,2,0,'2016-01-04 09:00:00',' HH    ','S5100'),(2,0,1,0,'2016-01-04 12:00:00',' HH    ','S5100');
insert into employees(id,ssn,firstname,lastname,selrabex_visit,supervisory_visit) values (1,'1','Rita','Ruiz',1,0),(2,'2','Nell','Nash',0,1);
insert into personal__employees(id,ssn,firstname,lastname,phone1) values (1,'1','Rita','Ruiz','555-0201'),(2,'2','Nell','Nash','555-0202');
insert into personal__dep_enroll(employee,department,date) values (1,3,'2016-01-01'),(2,3,'2016-01-01');
insert into selrabex_visits(id,client,employee,date,step,start,len,status,creason) values
 (1,1,1,'2016-03-07',2,'0001-01-01 09:00:00',2,2,null),
 (2,2,1,'2016-03-07',2,'0001-01-01 12:00:00',1,1,null),
 (3,2,1,'2016-03-08',2,'0001-01-01 12:00:00',1,4,1);
insert into rn_visits(id,client,employee,date,step,start,len,status,adm) values (1,1,2,'2016-03-07',2,'0001-01-01 11:00:00',1,1,0);
insert into client_notes(id,client,date,text) values (1,1,'2016-03-07','Ate well');
";

    /// <summary>
    /// The extra SQL runs after the Week script, so it can add rows that refer to the seeded
    /// clients and employees. Employees are loaded again after every reset so that the names used
    /// by later checks come from the fresh rows.
    /// </summary>
    public static IDbConnection Reset(params string[] more)
    {
        IDbConnection conn = TestDb.Reset(new string[] { Week }.Concat(more).ToArray());
        Employee.LoadEmployees(conn);
        return conn;
    }

    public static WeekAttendance LoadWeek(IDbConnection conn, DateTime day)
    {
        WeekAttendance week = new WeekAttendance();
        // The date is set before Load, which reads the week containing that day.
        week.SetDate(day);
        Assert.True(week.Load(conn));
        return week;
    }

    [Fact]
    public void TheWeekHoldsItsVisitsByClientAndByEmployee()
    {
        IDbConnection conn = Reset();
        WeekAttendance week = LoadWeek(conn, new DateTime(2016, 3, 9));
        // Wednesday 2016-03-09 gives a week running from Sunday the 6th to Saturday the 12th.
        Assert.Equal(new DateTime(2016, 3, 6), week.DateFrom);
        Assert.Equal(new DateTime(2016, 3, 12), week.DateTo);
        Assert.Same(week.SELRABEX, week.SELRABEXDict);
        // With false the lookup is by employee: Ruiz (1) has visit 1 with Adams and visit 2 with
        // Brown on Monday.
        Assert.Equal(new uint[] { 1, 2 }, week.SELRABEX.Get(1, new DateTime(2016, 3, 7), false).Select(v => v.Id).OrderBy(i => i));
        // With true the lookup is by client: Adams (1) has the RN visit by Nash (2).
        Assert.Equal(2u, week.RNDict.Get(1, new DateTime(2016, 3, 7), true)[0].EmployeeId);
        // Employees are listed as "last, first" in alphabetical order.
        Assert.Equal(new[] { "Nash, Nell", "Ruiz, Rita" }, week.Employees.Select(e => e.FullName));
        week.EmployeeId = 1;
        // The grid is read only after an employee is chosen. For Ruiz it has 10 rows, and the
        // first row starts at 8:00.
        Assert.Equal(TimeSpan.FromHours(8), week.Times[0][0]);
        Assert.Equal(10, week.Times.Count);
    }

    [Fact]
    public void AVisitWithNoShiftIsShownAsInvalidAndMatchesNothing()
    {
        // Each of the three visit kinds gets a visit with len 0 at 14:00, so none of them has a
        // shift.
        IDbConnection conn = Reset(@"
insert into selrabex_visits(id,client,employee,date,step,start,len,status) values (4,1,1,'2016-03-07',2,'0001-01-01 14:00:00',0,1);
insert into rn_visits(id,client,employee,date,step,start,len,status,adm) values (2,1,2,'2016-03-07',2,'0001-01-01 14:00:00',0,1,0);
insert into emp_visits(id,employee,date,step,start,len,status) values (1,1,'2016-03-07',2,'0001-01-01 14:00:00',0,1);");
        WeekAttendance week = LoadWeek(conn, new DateTime(2016, 3, 7));
        System.Drawing.Color back = System.Drawing.Color.White, fore = System.Drawing.Color.Black;
        week.SELRABEX.Get(1, new DateTime(2016, 3, 7), true).Single(v => v.Id == 4).GetDrawColors(ref back, ref fore);
        // The zero-length PCS visit is drawn with the configured invalid background colour.
        Assert.Equal(Global.Config.InvalidBGColor, back);
        Assert.True(week.EMP.Get(1, new DateTime(2016, 3, 7)).Single().IsInvalid);

        RNVisit.List_t rn = week.RN.Get(1, new DateTime(2016, 3, 7), true);
        Assert.Equal("0U", rn.Single(v => v.Id == 2).Texts(true)[0]);
        // Visit 2 shares client, day and employee with visit 1, yet FindLike still returns 1 for
        // visit 1.
        Assert.Equal(1, week.RN.FindLike(rn.Single(v => v.Id == 1)));
    }

    [Fact]
    public void AnOverlappingShiftIsRefusedWithTheReason()
    {
        IDbConnection conn = Reset();
        WeekAttendance week = LoadWeek(conn, new DateTime(2016, 3, 7));
        SELRABEXVisit pcs = week.SELRABEX.Get(2, new DateTime(2016, 3, 7), true)[0];
        string err = "";
        // Brown's visit at its seeded time is accepted before any change.
        Assert.True(week.CheckVisit(pcs, ref err));
        // Brown's noon visit moved to 10: Ruiz is with Adams then
        pcs.Shift = new Common.Shift(Common.StepType.Type.Hour, TimeSpan.FromHours(10), 1);
        Assert.False(week.CheckVisit(pcs, ref err));
        // The refusal names the employee as "last, first" and gives the date as MM/dd/yyyy.
        Assert.Equal("Employee Ruiz, Rita already busy in interval 10:00 AM - 11:00 AM on 03/07/2016", err);
        // Adams' RN visit moved to 10: Adams has his PCS visit then, but only RN visits of the
        // client count; Nash at Brown's at noon does
        RNVisit rn = week.RN.Get(1, new DateTime(2016, 3, 7), true)[0];
        rn.Shift = new Common.Shift(Common.StepType.Type.Hour, TimeSpan.FromHours(10), 1);
        Assert.True(week.CheckVisit(rn, ref err));
        rn.EmployeeId = 1;
        // Once the RN visit is given to Ruiz it is refused, so the RN check also counts the
        // employee's PCS visit with Adams from 9 to 11.
        Assert.False(week.CheckVisit(rn, ref err));
        Assert.StartsWith("Employee Ruiz, Rita already busy", err);
    }
}
