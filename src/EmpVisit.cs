/*
 * Stores one employee office visit as a row of the emp_visits table, holding its date, shift,
 * status, warning flag and employee, and turns it into display text and colours for the schedule
 * grid. The shift is kept in three columns (step, start, len) and rebuilt into a Shift object on
 * every read. LoadList fills a List_t for a date range, optionally for one employee. PersonDict_t
 * indexes those visits by employee and then by date, so that CheckVisit only compares a visit
 * against the same employee's visits on the same day when it looks for overlapping shifts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using Common;
using Sql;

public class EmpVisit : IdObject<EmpVisit>, IVisit
{
	public override uint GetHistoryType()
	{ return (uint)History.Types.EMPVisit; }
	public DateTime GetDate()
	{
		return Date;
	}
	public Shift GetShift()
	{
		return Shift;
	}

	/// <summary>
	/// Stored as 0 or 1 in the warning column, and a missing value reads as 0, so only an explicit
	/// 1 counts as true.
	/// </summary>
	public bool Warning
	{
		get { return getUInt("warning", 0) == 1; }
		set { @set("warning", value ? 1 : 0); }
	}

	
	/// <summary>
	/// The column values are copied into a new object and the Id is carried over, so the copy
	/// stands for the same database row as the source.
	/// </summary>
	public EmpVisit Copy()
	{
		EmpVisit v = new EmpVisit();
		copy(DbValues, v.DbValues);
		v.id_ = Id;
		return v;
	}

	public string SimpleEmployeeText
	{
		get
		{
			string ret = "OFFICE: " + DTime.ToMMddyyyy(Date, "/") + "    " + (Shift == null ? "" : Shift.IntervalInfo) + "    ";
			return ret;
		}
	}

	/// <summary>
	/// Always returns the same two lines, the label and the shift interval, whatever maxcount is.
	/// </summary>
	public string[] Text(int maxcount)
	{
		string[] ret = new string[]{"OFFICE", Shift == null ? "" : Shift.IntervalInfo};
		return ret;
	}

	/// <summary>
	/// Texts returns candidates from shortest to longest, so the loop keeps the longest one that
	/// fits the width. The first candidate is taken even when it is too wide, so the result is
	/// never empty. For example, if "1:30 - name" fits but "1:30 - name&lt;interval&gt;" does not,
	/// the middle text is returned.
	/// </summary>
	public string Text(float width, Font f, Graphics g, bool byclient)
	{
		List<string> tx = Texts(byclient);
		string ret = "";
		for (int i = 0; i < tx.Count; i++)
		{
			SizeF sz = g.MeasureString(tx[i], f);
			if (i == 0 || sz.Width <= width)
				ret = tx[i];
		}
		return ret;
	}

	/// <summary>
	/// Unsaved visits (Id 0) keep white on black. The invalid colours take precedence over any
	/// status colour. A status with no case in the switch also keeps white on black.
	/// </summary>
	public void GetDrawColors(ref Color back, ref Color fore)
	{
		back = Color.White;
		fore = Color.Black;

		if (Id == 0) return;

		if (IsInvalid)
		{
			fore = Global.Config.InvalidFColor;
			back = Global.Config.InvalidBGColor;
		}
		else
			switch (Status)
			{ 
				case Statuses.Planned: 
					fore = Global.Config.PlannedFColor; 
					back = Global.Config.PlannedBGColor; 
					break;
				case Statuses.Visited:
					fore = Global.Config.VisitedFColor; 
					back = Global.Config.VisitedBGColor; 
					break;
				case Statuses.Cancelled:
					fore = Global.Config.CanceledFColor; 
					back = Global.Config.CanceledBGColor; 
					break;
		
			}
	}

	/// <summary>
	/// The order of the list matters to Text: the duration alone, then the duration with the
	/// employee name (only when byclient is set and an employee is assigned), then that text with
	/// the interval in angle brackets.
	/// </summary>
	public List<string> Texts(bool byclient)
	{
		List<string> ret = new List<string>();
		string time = DTime.ToTime(Shift == null ? TimeSpan.Zero : Shift.EndTime - Shift.StartTime);
		string named = time + " - ";

		if (byclient && EmployeeId != 0)
			named += Employee.Get(EmployeeId).FullName;

		string withInterval = named + "<";
		withInterval += (Shift == null ? "" : Shift.IntervalInfo) + ">";

		ret.Add(time);
		ret.Add(named);
		ret.Add(withInterval);

		return ret;
	}

	/// <summary>
	/// A visit is invalid when it has no employee, has status None, or has no shift or a
	/// zero-length one.
	/// </summary>
	public bool IsInvalid
	{
		get
		{
			if (EmployeeId == 0 || Status == Statuses.None ||
				Shift == null || Shift.Length == 0)
			return true;
			return false;
		}
	}

	public enum Statuses
	{
		None = 0,
		Planned = 1,
		Visited = 2,
		Cancelled = 4
	}

	public Statuses Status
	{
		get { return (Statuses)getUInt("status"); }
		set { @set("status", (uint)value); }
	}

	public string Description
	{
		get
		{
			Employee e = Employee.Get(EmployeeId);
			return string.Format("OFFICE VISIT [{0}]", e == null ? "" : e.FullName);
		}
	}

	public EmpVisit()
	{
	}
	public EmpVisit(DateTime dt, uint employee)
	{
		Date = dt;
		EmployeeId = employee;
	}

	public static bool LoadList(IDbConnection conn, DTime from, DTime to, List_t visits)
	{
		return LoadList(conn, 0, from, to, visits);
	}

	/// <summary>
	/// Both date bounds are inclusive. An employee value of 0 drops the employee filter, which is
	/// how the shorter overload loads every employee.
	/// </summary>
	public static bool LoadList(IDbConnection conn, uint employee, DTime from, DTime to, List_t visits)
	{
		bool ret = true;

		string cmd = "select * from emp_visits ";
		cmd += " where date >= " + SqlMacros.SqlValue(from);
		cmd += " and date <=" + SqlMacros.SqlValue(to);

		if (employee != 0)
			cmd += " and employee = " + employee;
			
		ret = BaseObject<EmpVisit>.LoadList(SqlMacros.QueryCommand(cmd, conn), visits);

		return ret;
	}

	/// <summary>
	/// Zero is written as NULL, so the row carries no employee rather than employee 0.
	/// </summary>
	public uint EmployeeId
	{
		get { return getUInt("employee"); }
		set 
		{
			if (value != 0)
				@set("employee", value);
			else
				@set("employee", null);
		}
	}

	protected override string DBTable()
	{
		return "emp_visits";
	}

	/// <summary>
	/// Two-level index: employee id, then date, then the visits of that day. Visits with no
	/// employee are never added.
	/// </summary>
	public class PersonDict_t
	{
		// person id -> dict of date -> visits
		Dictionary< uint, Dictionary<DateTime, List_t> > byemployee_ = new Dictionary<uint, Dictionary<DateTime,List_t>>();

		public List_t GetVisits(uint person)
		{
			List_t ret = new List_t();
			Dictionary<DateTime, List_t> d = DateDict(person);
			foreach (DateTime dt in d.Keys)
				ret.AddRange(d[dt]);

			return ret;
		}

		public List_t EmployeeVisits
		{
			get
			{
				List_t l = new List_t();
				foreach (uint eid in byemployee_.Keys)
				{
					foreach (DateTime dt in byemployee_[eid].Keys)
						l.AddRange(byemployee_[eid][dt].ToArray());
				}
				return l;
			}
		}

		/// <summary>
		/// Visits are compared only with those of the same employee on the same date. The visit
		/// itself (same Id), unsaved entries (Id 0) and visits with no shift are skipped. The first
		/// overlap found by Shift.Conflicted fills err and returns false. A visit with no employee
		/// always passes, and err is left untouched on success.
		/// </summary>
		public bool CheckVisit(EmpVisit visit, ref string err)
		{
			bool ret = true;
			if (ret && visit.EmployeeId != 0)
			{
				List_t l = Get(visit.EmployeeId, visit.Date);
				foreach (EmpVisit sv in l)
				{
					if (sv.Id == visit.Id || sv.Id == 0 || sv.Shift == null) continue;
					if (Shift.Conflicted(sv.Shift, visit.Shift))
					{
						ret = false;
						err = string.Format("Employee {0} already busy in interval {1} on {2}",
							Employee.Get(visit.EmployeeId).FullName,
							visit.Shift.IntervalInfo,
							DTime.ToMMddyyyy(visit.Date, "/"));
						break;
					}
				}
			}

			return ret;
		}

		public bool Contains(uint person)
		{
			return byemployee_.ContainsKey(person);
		}

		public void Clear()
		{
			byemployee_.Clear();
		}

		/// <summary>
		/// For an unknown person this returns a new empty dictionary that is not stored, so adding
		/// to it does not change the index.
		/// </summary>
		public Dictionary<DateTime, List_t> DateDict(uint person)
		{
			return byemployee_.ContainsKey(person) ? byemployee_[person] : new Dictionary<DateTime,List_t>(); 
		}

		/// <summary>
		/// There is no duplicate check, so adding the same visit twice lists it twice under its
		/// date.
		/// </summary>
		public void Add(EmpVisit v)
		{
			if (v.EmployeeId != 0)
			{
				if (!byemployee_.ContainsKey(v.EmployeeId))
					byemployee_[v.EmployeeId] = new Dictionary<DateTime,List_t>();


				if (!byemployee_[v.EmployeeId].ContainsKey(v.Date))
					byemployee_[v.EmployeeId][v.Date] = new List_t();

				byemployee_[v.EmployeeId][v.Date].Add(v);
			}
		}

		/// <summary>
		/// For a known employee and date, the stored list itself is returned, so changing it
		/// changes the index. Otherwise a new, detached empty list is returned.
		/// </summary>
		public List_t Get(uint person, DateTime date)
		{
			return byemployee_.ContainsKey(person) && byemployee_[person].ContainsKey(date) ?
				byemployee_[person][date] : new List_t();
		}

	}

	/// <summary>
	/// The time of day is removed on both read and write, so visits are keyed by calendar day only.
	/// </summary>
	public DateTime Date
	{
		get { return getDate("date").Date.Date; }
		set { @set("date", new DTime(value.Date)); }
	}

	/// <summary>
	/// Null is returned when step or len is 0. Only the time of day of the start column is used.
	/// The setter stores StartTime ticks as a DateTime, so for example a 09:30 start is saved as
	/// 09:30 on day one of year one.
	/// </summary>
	public Shift Shift
	{
		get
		{
			uint s = getUInt("step", 0);
			DTime st = getDate("start");
			uint len = getUInt("len", 0);
			return s == 0 || len == 0 ? null : new Shift((StepType.Type)s, st.Value.TimeOfDay, len);
		}
		set
		{
			if (value == null)
			{
				@set("step", null);
				@set("start", 0);
				@set("len", 0);
			}
			else
			{
				@set("step", (uint)value.Step);
				@set("start", new DTime(new DateTime(value.StartTime.Ticks)));
				@set("len", value.Length);
			}
		}
	}

	#region Factory
	/// <summary>
	/// Create(IDataReader) returns null instead of a half-filled object when Read fails.
	/// </summary>
	public class Factory : Factory<EmpVisit>
	{
		public override EmpVisit Create(IDataReader r)
		{
			EmpVisit ret = new EmpVisit();
			return ret.Read(r) ? ret : null;
		}

		public override EmpVisit Create()
		{
			return new EmpVisit();
		}
	}
	#endregion

}
