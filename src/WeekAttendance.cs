/*
 * WeekAttendance: the PCS (SELRABEX), RN and office visits of one week, Sunday to Saturday, indexed
 * by client and by employee, with the employees active in the week. The visit forms check a
 * changed visit against it (CheckVisit); the schedule reports print one employee's week from it
 * (EmployeeId, Times, Note, PersonalNote).
 */
using System;
using System.Collections.Generic;
using System.Data;
using Sql;

public class WeekAttendance
{
    public DateTime DateFrom = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek);
    public DateTime DateTo = DateTime.Today.AddDays(6 - (int)DateTime.Today.DayOfWeek);
    public bool ByClient = false;

    /// <summary>
    /// The employee whose week a schedule report prints, with the notes printed under it.
    /// </summary>
    public uint EmployeeId = 0;
    public string Note = "";
    public string PersonalNote = "";

    public SELRABEXVisit.PersonDict_t SELRABEX = new SELRABEXVisit.PersonDict_t();
    public RNVisit.PersonDict_t RN = new RNVisit.PersonDict_t();
    public EmpVisit.PersonDict_t EMP = new EmpVisit.PersonDict_t();

    public SELRABEXVisit.PersonDict_t SELRABEXDict { get { return SELRABEX; } }
    public RNVisit.PersonDict_t RNDict { get { return RN; } }

    /// <summary>
    /// The employees active at some time in the week, in name order.
    /// </summary>
    public BaseObject<Employee>.List_t Employees = new BaseObject<Employee>.List_t();

    /// <summary>
    /// Sets the week (Sunday to Saturday) that holds the day.
    /// </summary>
    public void SetDate(DateTime date)
    {
        DateFrom = date.Date.AddDays(-(int)date.DayOfWeek);
        DateTo = DateFrom.AddDays(6);
    }

    public bool Load(IDbConnection conn)
    {
        SELRABEX.Clear();
        RN.Clear();
        EMP.Clear();
        Employees.Clear();

        SELRABEXVisit.List_t pcs = new SELRABEXVisit.List_t();
        RNVisit.List_t rn = new RNVisit.List_t();
        EmpVisit.List_t emp = new EmpVisit.List_t();
        DTime from = new DTime(DateFrom), to = new DTime(DateTo);
        bool ok = SELRABEXVisit.LoadList(conn, from, to, pcs)
            && RNVisit.LoadList(conn, from, to, rn)
            && EmpVisit.LoadList(conn, from, to, emp);
        if (!ok) return false;

        foreach (SELRABEXVisit v in pcs) SELRABEX.Add(v);
        foreach (RNVisit v in rn) RN.Add(v);
        foreach (EmpVisit v in emp) EMP.Add(v);
        Employees = Employee.NameOrdered(Employee.ActiveEmployees(DateFrom, DateTo));
        return true;
    }

    /// <summary>
    /// The hours of the day, one [start, end] pair each, that the employee's visits of the week
    /// take, and at least 8 AM to 6 PM.
    /// </summary>
    public List<TimeSpan[]> Times
    {
        get
        {
            int first = 8, last = 18;
            for (DateTime d = DateFrom; d <= DateTo; d = d.AddDays(1))
            {
                List<Common.Shift> shifts = new List<Common.Shift>();
                foreach (SELRABEXVisit v in SELRABEX.Get(EmployeeId, d, false)) shifts.Add(v.Shift);
                foreach (RNVisit v in RN.Get(EmployeeId, d, false)) shifts.Add(v.Shift);
                foreach (EmpVisit v in EMP.Get(EmployeeId, d)) shifts.Add(v.Shift);
                foreach (Common.Shift s in shifts)
                {
                    if (s == null) continue;
                    first = Math.Min(first, s.StartTime.Hours);
                    last = Math.Max(last, (int)Math.Ceiling(s.EndTime.TotalHours));
                }
            }
            List<TimeSpan[]> result = new List<TimeSpan[]>();
            for (int h = first; h < last; h++)
                result.Add(new TimeSpan[] { TimeSpan.FromHours(h), TimeSpan.FromHours(h + 1) });
            return result;
        }
    }

    public bool CheckVisit(RNVisit visit, ref string err)
    {
        return RN.CheckVisit(visit, ref err) && checkEmployee(visit.Id, visit.EmployeeId, visit.Date, visit.Shift, true, ref err);
    }

    /// <summary>
    /// False, with the reason in err, when the client or the employee already has a PCS visit
    /// that overlaps it that day, or the employee has an RN visit that does.
    /// </summary>
    public bool CheckVisit(SELRABEXVisit visit, ref string err)
    {
        if (visit.ClientId != 0 && visit.Shift != null)
        {
            foreach (SELRABEXVisit o in SELRABEX.Get(visit.ClientId, visit.Date, true))
            {
                if (o.Id == visit.Id || o.Id == 0 || o.Shift == null) continue;
                if (Common.Shift.Conflicted(o.Shift, visit.Shift))
                {
                    err = string.Format("Client {0} already busy in interval {1} on {2}", Client.Get(visit.ClientId).FullName,
                        visit.Shift.IntervalInfo, DTime.ToMMddyyyy(visit.Date, "/"));
                    return false;
                }
            }
        }
        return checkEmployee(visit.Id, visit.EmployeeId, visit.Date, visit.Shift, false, ref err);
    }

    /// <summary>
    /// The employee's visits of the other kind (PCS for an RN visit, RN for a PCS visit) and of
    /// the same PCS kind, against the shift.
    /// </summary>
    bool checkEmployee(uint id, uint employee, DateTime date, Common.Shift shift, bool rn, ref string err)
    {
        if (employee == 0 || shift == null) return true;
        List<Common.Shift> busy = new List<Common.Shift>();
        foreach (SELRABEXVisit o in SELRABEX.Get(employee, date, false))
            if (o.Id != 0 && (rn || o.Id != id) && o.Shift != null) busy.Add(o.Shift);
        if (!rn)
            foreach (RNVisit o in RN.Get(employee, date, false))
                if (o.Id != 0 && o.Shift != null) busy.Add(o.Shift);
        foreach (Common.Shift s in busy)
        {
            if (Common.Shift.Conflicted(s, shift))
            {
                err = string.Format("Employee {0} already busy in interval {1} on {2}", Employee.Get(employee).FullName,
                    shift.IntervalInfo, DTime.ToMMddyyyy(date, "/"));
                return false;
            }
        }
        return true;
    }
}
