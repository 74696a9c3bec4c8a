/*
 * Keeps clients and their dated records in static in-memory caches that are filled from the
 * database. LoadClients reads every client row and indexes clients by id, keeping only those that
 * match the current user's client groups. It also indexes every client by trimmed Medicaid value.
 * It then attaches enrollment, program, diagnosis, schedule, medication-profile and CCP items to
 * each cached client's Profile, and test and emergency-room rows to its Storage. The first Get
 * through either cache property triggers this load. The date lookups choose the latest item that
 * starts on or before a date, and getValue maps report member names onto them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml;
using CMN;
using Sql;
using DataModel;
using Common;
using Profile;
using Billing;
using NEW_EMP;

using TELBELIA.DomainModel.Common;
using TELBELIA.Persistence.Common;

/////////////////////////////////////////////////////////////
public class Client : Sql.IdObject<Client>
{
	//============================================
	public DataItemMultiStorage Profile = new DataItemMultiStorage();
	/// <summary>
	/// Profile holds the dated items that the nested types' Load methods attach, and the ItemOnDate
	/// helpers search it. Storage holds TBTest and EmergencyRoom rows by type and date, and is
	/// filled at the end of LoadClients.
	/// </summary>
	public ItemTypedStorage Storage = new ItemTypedStorage();
	/// <summary>
	/// Filters clients by culture id and enrollment month. An empty culture list and an
	/// EnrollInMonth of zero each switch their test off, so a new filter accepts every client.
	/// </summary>
	public class SearchFilter
	{
		//----------------------------------------------------
		public bool Check(Client c)
		{
			// The culture test runs only once at least one id has been added through Cultures.
			if( cultures_.Count > 0 )
				if( !cultures_.Contains(c.getUInt("culture")) )return false;
			// Months are compared modulo 3, so this matches a position within a quarter rather
			// than one month. EnrollInMonth 4 gives 4%3 = 1, which accepts enrollments in months
			// 1, 4, 7 and 10.
			if( EnrollInMonth != 0)
			{
				// This is the start of the Enrolled enrollment item found for today, looked up
				// with the extended flag set.
				DTime d = c.EnrollDate(DateTime.Now.Date, true);
				// A client with no enrollment date passes the month test.
				if(d!=null)
				{
					if(d.Date.Month%3 != EnrollInMonth%3)
						return false;
				}
			}
			return true;
		}
		//----------------------------------------------------
		public List<uint> Cultures
		{
			// Returns the live list, so callers add culture ids to it directly.
			get { return cultures_; }
		}
		private List<uint> cultures_ = new List<uint>();
		/// <summary>
		/// Zero means no month filter. Any other value is only compared modulo 3.
		/// </summary>
		public uint EnrollInMonth = 0;
	}	
	//----------------------------------------------------
	public interface IClientItem
	{
		/// <summary>
		/// LoadClients uses this id to route each loaded test or emergency-room row to its owner's
		/// Storage.
		/// </summary>
		uint ClientId { get; }
	}
	//----------------------------------------------------
	public uint UnitsPerWeek(DateTime date)
	{
		// Takes the units of the schedule found for the date with extended lookup, and returns 0
		// when the client has no schedule.
		Schedule s = Schedule.ItemOnDate(date, Profile, true);
		return s==null ? 0 : s.UnitsPerWeek;
	}
	//----------------------------------------------------
	public void AdjustSchedule()
	{
		// Recomputes every schedule's end date from the start of the next one. Schedules are
		// sorted by start day, each one except the last ends the day before its successor starts,
		// and the last gets a null (open) end.
		SortedList<DateTime, Schedule> items = new SortedList<DateTime, Schedule>();
		foreach (Schedule i in Profile.GetItems(typeof(Schedule)))
		{
			// Keys are start days, so at most one schedule may start on a given day.
			// SortedList.Add throws ArgumentException on a duplicate key.
			items.Add(i.Date.Date,i);
		}
		for(int i=0; i<items.Count; i++)
		{
			// For starts on Jan 1 and Mar 1, the first gets DateTo Feb 28 (or 29) and the second
			// gets null.
			DTime end = i < items.Count-1 ? new DTime(items[items.Keys[i+1]].Date.Date.AddDays(-1)) : null;
			items[items.Keys[i]].DateTo = end;
		}
	}
	//----------------------------------------------------
	public string BirthdayInfo
	{
		get
		{
			// Date of birth formatted by DTime.ToMMddyyyy with "/" as the separator.
			return DTime.ToMMddyyyy(getDate("DBirth"), "/");
		}
	}
	//----------------------------------------------------
	public static void Init()
	{
		// Sets the table names that the generic DBItem loaders query. This must run before
		// TBTest.Load and EmergencyRoom.Load, which build their select from DBItem<T>.DBTable.
		DBItem<TBTest>.DBTable = "client_tbtest";
		DBItem<EmergencyRoom>.DBTable = "client_emroom";
		DBItem<ChartItem>.DBTable = "personal__chart_items";
		DBItem<ChartType>.DBTable = "personal__chart_types";
		DBItem<SVVisit>.DBTable = "sv_visits";
		DBItem<SVVisit.DField>.DBTable = "sv_visits_d";
		DBItem<SVVisit.SField>.DBTable = "sv_visits_s";
		DBItem<SYRETIA.CALSAVIA.DBInvoice>.DBTable = "selrabex_invoices";
	}
	//----------------------------------------------------
	public uint SpecialMark
	{
		get { return getUInt("specmark"); }
	}
	//----------------------------------------------------
	public static List<uint> UserGroups(CMN.User u)
	{
		// Turns the user's roles named client_<n> into group ids. Substring(7) drops the
		// seven-character prefix, so role client_12 yields 12. A suffix that is not a valid uint
		// makes Convert.ToUInt32 throw.
		List<uint> l = new List<uint>();
		foreach(string role in u.Roles)
		{
			if(role.StartsWith("client_"))
			{
				l.Add(Convert.ToUInt32(role.Substring(7)));
			}
		}
		return l;
	}
	//----------------------------------------------------
	public List<uint> ClientGroups
	{
		get
		{
			List<uint> l = new List<uint>();
			// Probes group_1, group_2, and so on, until a key is missing from values_, so only a
			// contiguous run from 1 is examined. With group_1 and group_3 present but group_2
			// absent, only group 1 is checked.
			uint id = 1;
			while(values_.ContainsKey("group_"+id))
			{
				if( getBool("group_"+id) )l.Add(id);
				id++;
			}
			return l;
		}
	}
	//----------------------------------------------------
	public static void InitStorage()
	{
		// Empties both caches without loading. The lazy properties load only while the backing
		// field is null, so after this call Get finds nothing until LoadClients runs.
		m_medicaidClients_ = new Dictionary<string, Client>();
		c_clients_ = new Dictionary<uint, Client>();
	}
	//----------------------------------------------------
	private static Dictionary<uint, Client> clients_
	{
		get
		{
			// The first access loads every client through a fresh DBUtils.OpenConnection.
			if(c_clients_ == null) LoadClients(DBUtils.OpenConnection);
			return c_clients_;
		}
	}
	//----------------------------------------------------
	private static Dictionary<string, Client> medicaidClients_
	{
		get
		{
			// LoadClients fills both dictionaries, so the first access through either property
			// initialises the other as well.
			if(m_medicaidClients_ == null)
			{
				LoadClients(DBUtils.OpenConnection);
			}
			return m_medicaidClients_;
		}
	}
	
	//----------------------------------------------------
	public string MapAddress
	{
		get{return getString("mapaddress");}
	}
	//----------------------------------------------------
	public static bool LoadClients(IDbConnection conn)
	{
		// Both caches are replaced before the query, so a failed load leaves them empty instead of
		// holding the old clients.
		m_medicaidClients_ = new Dictionary<string, Client>();
		c_clients_ = new Dictionary<uint, Client>();
		List_t list = new List_t();
		bool ok = LoadList(
			SqlMacros.QueryCommand("select * from clients order by lastname,firstname",conn), 
			list);
		if(ok)
		{
			// Filtering uses the groups of CMN.User.Current at load time. A user with no client_
			// roles gets every client.
			List<uint> user_groups = UserGroups(CMN.User.Current);
			foreach(Client c in list)
			{
				// A client is kept when it shares at least one group id with the user.
				// Dictionary.Add throws if two rows carry the same id.
				if(user_groups.Count == 0 || c.ClientGroups.Intersect(user_groups).Count() > 0)
				{
					c_clients_.Add(c.Id,c);
				}
					
				// The Medicaid index is filled for every loaded client, including those left out
				// of the id cache. Get(string) can therefore return a client that Get(uint) does
				// not. A nonblank Medicaid value shared by two clients makes Add throw.
				if(c.Medicaid.Length > 0) m_medicaidClients_.Add(c.Medicaid, c);
			}
		}
		// The item loaders run in this order and stop at the first failure. Each one attaches its
		// items through Client.Get, so the id cache must already be filled, and items owned by
		// clients outside it are dropped.
		ok = ok ? Client.EnrollItem.Load(conn,null) : ok;
		ok = ok ? Client.ProgramItem.Load(conn,null) : ok;
		ok = ok ? Client.Diagnosis.Load(conn, null) : ok;
		// Schedule.Load also calls AdjustSchedule on every cached client once its lines and
		// schedules are attached.
		ok = ok ? Client.Schedule.Load(conn,null) : ok;
		ok = ok ? Client.MedProfile.Load(conn,null) : ok;
		ok = ok ? Client.CCP.Load(conn,null) : ok;
		if(ok)
		{
			// Test and emergency-room rows are gathered into one list and then handed to their
			// owners' Storage.
			List<IClientItem> items = new List<IClientItem>();
			ok = TBTest.Load(conn,items);
			ok = ok ? EmergencyRoom.Load(conn, items) : ok;
			foreach(IClientItem i in items)
			{
				// Rows whose client is not in the id cache are skipped.
				Client c = Get(i.ClientId);
				if(c != null)
				{
					c.Storage.AddItem(i);
				}
			}
		}
		return ok;
	}
	//----------------------------------------------------
	public static List_t NameOrdered1(Client[] list)
	{
		// Same ordering key as NameOrdered. The LINQ sort keeps every client, including clients
		// whose name and SSN text are equal.
		var res = from c in list
						orderby c.FullName+" "+c.SSNReport
						select c;
		List_t ordered = new List_t();
		ordered.AddRange(res);
		return ordered;
	}
	//----------------------------------------------------
	public static List_t NameOrdered(Client[] list)
	{
		// Orders clients by the text "FullName SSNReport". The indexer overwrites entries, so
		// clients with identical keys collapse to the last one in the input.
		SortedList<string, Client> items = new SortedList<string, Client>();
		foreach(Client c in list)
		{
			items[c.FullName+" "+c.SSNReport] = c;
		}
		List_t res = new List_t();
		res.AddRange(items.Values);
		return res;
	}
	//----------------------------------------------------
	public static uint NextActive(uint id)
	{
		Client c = Client.Get(id);
		if (c == null)return 0;
		// Steps through clients active between today and 30 days ahead, in NameOrdered order.
		// Returns 0 for an unknown id or for the last client in the list.
		List_t sorted = NameOrdered(ActiveClients(System.DateTime.Now.Date, System.DateTime.Now.Date.AddDays(30)).ToArray());
		// If the client is not in the active list, IndexOf gives -1 and the next line returns the
		// first active client's id.
		int index = sorted.IndexOf(c);
		if(index >=sorted.Count-1)return 0;
		return sorted[index+1].Id;
	}
	//----------------------------------------------------
	public static uint PriorActive(uint id)
	{
		Client c = Client.Get(id);
		if (c == null)return 0;
		List_t sorted = NameOrdered(ActiveClients(System.DateTime.Now.Date, System.DateTime.Now.Date.AddDays(30)).ToArray());
		int index = sorted.IndexOf(c);
		// An index of -1 (not in the list) or 0 (first in the list) both give 0.
		if(index<=0)return 0;
		return sorted[index-1].Id;
	}
	//----------------------------------------------------
	public static uint FirstActive()
	{
		List_t sorted = NameOrdered(ActiveClients(System.DateTime.Now.Date, System.DateTime.Now.Date.AddDays(30)).ToArray());
		// 0 stands for "none" when no client is active in the window. FirstActive and LastActive
		// share the same 30-day window.
		return sorted.Count == 0 ? 0 : sorted[0].Id;
	}
	//----------------------------------------------------
	public static uint LastActive()
	{
		List_t sorted = NameOrdered(ActiveClients(System.DateTime.Now.Date, System.DateTime.Now.Date.AddDays(30)).ToArray());
		return sorted.Count == 0 ? 0 : sorted[sorted.Count-1].Id;
	}
	//----------------------------------------------------
	public static Client Get(uint id)
	{
		// Reading clients_ triggers the full load on first use.
		return clients_.ContainsKey(id) ? clients_[id] : null;
	}

	//----------------------------------------------------
	public static Client Get(string medicaid)
	{
		// The key must match exactly. Stored keys are already trimmed by the Medicaid getter, so
		// untrimmed input finds nothing.
		return medicaidClients_.ContainsKey(medicaid) ? medicaidClients_[medicaid] : null;
	}
	//----------------------------------------------------
	public static void Set(Client c)
	{
		// Clients with id 0 (not yet created) are not cached. A cached client overwrites the
		// entries under its id and its Medicaid value.
		if(c.Id != 0)
		{
			clients_[c.Id] = c;
			// Unlike LoadClients, this also stores an empty Medicaid value as a key.
			medicaidClients_[c.Medicaid] = c;
		}
	}
	//----------------------------------------------------
	public static List_t ActiveClients(DateTime from, DateTime to)
	{
		List_t list = new List_t();
		foreach(Client c in clients_.Values)
		{
			// Enrollment items are found for both ends of the range.
			EnrollItem fromItem = StateDataItem.ItemOnDate(from, c.Profile, typeof(EnrollItem)) as EnrollItem;
			EnrollItem toItem = StateDataItem.ItemOnDate(to, c.Profile, typeof(EnrollItem)) as EnrollItem;
			// A client counts if enrolled at from, enrolled at to, or having no item at from but
			// one at to in any state. For example, enrolled on day 10 and checked with from=5,
			// to=15: there is no item at 5 and an Enrolled item at 15, so the client is included.
			if((fromItem!=null && fromItem.State==(uint)CMN.Enrollment.Type.Enrolled)
				|| (toItem!=null && toItem.State==(uint)CMN.Enrollment.Type.Enrolled)
				|| (fromItem==null && toItem!=null) )
			{
				list.Add(c);
			}
		}
		return list;
	}
	//----------------------------------------------------
	public static List_t ActiveClients(DateTime date)
	{
		List_t list = new List_t();
		foreach(Client c in clients_.Values)
		{
			// Only clients whose enrollment item on the date is in the Enrolled state are
			// included.
			if(c.Active(date))
			{
				list.Add(c);
			}
		}
		return list;
	}
	//----------------------------------------------------
	public static List_t ActiveClients()
	{
		return ActiveClients(System.DateTime.Now.Date);
	}
	//----------------------------------------------------
	public static List_t InactiveClients(DateTime date)
	{
		List_t list = new List_t();
		foreach(Client c in clients_.Values)
		{
			// Complement of ActiveClients(date) over the same cached clients, so a client with no
			// enrollment item at all counts as inactive.
			if(!c.Active(date))
			{
				list.Add(c);
			}
		}
		return list;
	}
	//----------------------------------------------------
	public static List_t InactiveClients()
	{
		return InactiveClients(System.DateTime.Now.Date);
	}
	//----------------------------------------------------
	public static List_t AllClients()
	{
		List_t list = new List_t();
		// Copies into a new list, so callers can change the result without touching the cache.
		foreach(Client c in clients_.Values)list.Add(c);
		return list;
	}
	//----------------------------------------------------
	public object getValue(string member)
	{
		// Resolves a report member name in three stages. A two-part dotted name reads a field of
		// the related object from getIMember. Fixed computed names come next. Everything else is a
		// stored value, with column names translated back to member names.
		string[] parts = member.Split(new char[]{'.'});
		if(parts.Length == 2)
		{
			// For "Doctor.x" this reads x from the doctor found by the client's Doctor id. If no
			// related object is found, the dotted name falls through to the final get call.
			Sql.IMembers item = getIMember(parts[0]);
			if(item!=null)
			{
				return item.get(parts[1]);
			}
		}
		// If there is no schedule, this branch returns nothing and execution ends at the final
		// get("ScheduleLines").
		if(member == "ScheduleLines")
		{
			Schedule sch = Schedule.ItemOnDate(DateTime.Now.Date, Profile,true);
			if(sch != null)
			{
				List<string> list = new List<string>();
				foreach(Schedule.Line sl in sch.Lines)
				{
					list.Add(sl.Text);
				}
				return list;
			}
		}
		else if(member == "ScheduleInterval")
		{
			Schedule sch = Schedule.ItemOnDate(DateTime.Now.Date, Profile,true);
			return sch == null ? "" : sch.Interval;
		}
		else if(member == "UPW")
		{
			uint n = UnitsPerWeek(DateTime.Now.Date);
			// 12 units gives "12 units per week". Zero gives an empty string instead of "0 units".
			return n==0 ? "" : n+" units per week";
		}
		else if(member == "CCPFrom")
		{
			CCP ccp = CCP.ItemOnDate(DateTime.Now.Date, this.Profile, true);
			// The cast to object lets the conditional mix null with the date value.
			return ccp==null ? null : (object)ccp.Date;
		}
		else if(member == "CCPTo")
		{
			CCP ccp = CCP.ItemOnDate(DateTime.Now.Date, this.Profile, true);
			return ccp==null ? null : (object)ccp.DateTo;
		}
		else if(member == "ICD9")
		{
			return PrimaryICD9(System.DateTime.Now.Date, true);
		}
		else if(member == "ICD10")
		{
			return PrimaryICD10(System.DateTime.Now.Date, true);
		}
		else if(member == "Program")
		{
			// Uses DistinctItemOnDate with extended set, unlike ProgramName, which uses the plain
			// ItemOnDate.
			ProgramItem pi = StateDataItem.DistinctItemOnDate(System.DateTime.Now.Date, Profile, typeof(ProgramItem), true) as ProgramItem;
			return pi==null ? null : pi.Alias;
		}
		else if(member == "ProgramDate")
		{
			ProgramItem pi = StateDataItem.DistinctItemOnDate(System.DateTime.Now.Date, Profile, typeof(ProgramItem), true) as ProgramItem;
			return pi==null ? null : (object)pi.Date;
		}
		else if(member == "emroominfo")
		{
			// Summary of the most recent emergency-room date held in this client's Storage.
			return EmergencyRoom.LastInfo(Storage);
		}
		else if(member == "tbtestinfo")
		{
			// Summary of the most recent test date held in this client's Storage.
			return TBTest.LastInfo(Storage);
		}
		else if(member=="EnrollDate") return EnrollDate(System.DateTime.Now.Date, true);
		else if(member=="DischargeDate") return DischargeDate(System.DateTime.Now.Date, true);
		else if(memberFields.ContainsKey(member))
		{
			return get(member);
		}
		else if(fieldMembers.ContainsKey(member))
		{
			return get(fieldMembers[member]);
		}
		// Unknown names are passed to get unchanged.
		return get(member);
	}
	//----------------------------------------------------
	public bool Active(DateTime date)
	{
		// A client is active on a date only when the enrollment item found for that date has the
		// Enrolled state. Having no item means inactive.
		EnrollItem ei = StateDataItem.ItemOnDate(date,Profile, typeof(EnrollItem)) as EnrollItem;
		return ei != null && ei.State == (uint)CMN.Enrollment.Type.Enrolled;
	}
	//============================================
	static Dictionary<uint, Client> c_clients_ = null;
	static Dictionary<string, Client> m_medicaidClients_ = null;
	/// <summary>
	/// Member-to-column map and its inverse. The static constructor fills both before any member
	/// lookup.
	/// </summary>
	static Dictionary<string, string> memberFields = null, fieldMembers;
	//----------------------------------------------------
	static Client()
	{
		// Runs before any static or instance use of Client, so FieldName, Read and getValue can
		// rely on both maps.
		InitFieldNames();
	}
	//----------------------------------------------------
	public string SSNReport
	{
		get
		{
			string ssn = getString("SSN");
			// Exactly nine characters get dashes after the third and fifth, so 123456789 becomes
			// 123-45-6789. Any other length, or null, is returned unchanged.
			if(ssn != null && ssn.Length == 9)
			{
				string s = ssn.Substring(0,3);
				s+="-";
				s+=ssn.Substring(3,2);
				s+="-";
				s+=ssn.Substring(5);
				ssn = s;
			}
			return ssn;
		}
	}
	//----------------------------------------------------
	public string FullName{get {return string.Format("{0}, {1}",LastName, FirstName);}}
	//----------------------------------------------------
	public string Room{get{return getString("Room");}}
	public string Address{get{return getString("Address");}}
	public string City{get{return getString("City");}}
	public string State{get{return getString("State");}}
	public string Zip{get{return getString("Zip");}}
	public string FullAddress
	{
		get
		{
			// The room is appended to the street part with a leading space only when it is
			// nonempty, giving "Address[ Room], City State Zip".
			return string.Format("{0}{1}, {2} {3} {4}",
			                     Address, Room.Length > 0 ? " "+Room : "", City, State, Zip);
		}
	}
	//----------------------------------------------------
	public string FullRealAddress
	{
		get
		{
			// Same layout built from the r_ address columns.
			return string.Format("{0}{1}, {2} {3} {4}", 
			                     getString("r_address"), getString("r_room").Length>0?" "+getString("r_room"):"", getString("r_city"), getString("r_state"), getString("r_zip"));
		}
	}
	

	//----------------------------------------------------
	public bool UpdateMember(IDbConnection conn, IDbTransaction tran, string member, object newValue, ref string err)
	{
		// The column comes from FieldName, which returns an empty string for a member it does not
		// map. The id is the stored key of this client.
		string cmd = string.Format("update clients set {0} = {1} where id = {2}", FieldName(member), SqlMacros.SqlValue(newValue), id_);
		// The in-memory value changes only after the row update succeeds. The history record is
		// written inside the same transaction afterwards.
		if( ExecuteOnRow(SqlMacros.QueryCommand(cmd,conn,tran), ref err) )
		{
			set(member, newValue);
			
			// The method's result is the result of the history write, stored as "member<=>value".
			return Common.HistoryRecord.UpdateItem(conn, tran, ref err, id_, (uint)History.Types.Client, member+"<=>"+SqlMacros.SqlValue(newValue), 0);
		}
		return false;
	}
	//----------------------------------------------------
	public override uint GetHistoryType()
	{
		return (uint)History.Types.Client;
	}
	//----------------------------------------------------
	public CaseManager CaseManager
	{
		get
		{
			uint id = getUInt("CaseManager");
			// global:: is needed because inside Client the name CaseManager refers to this
			// property, not to the type.
			CaseManager cm = global::CaseManager.Find(id);
			return cm;
		}
	}
	//----------------------------------------------------
	public uint PharmacyId
	{
		get
		{
			return getUInt("Pharmacy");
		}
	}
	//----------------------------------------------------
	public bool IsActive(DateTime from, DateTime to)
	{
		// Walks backward through enrollment items, starting at to. It returns true at the first
		// Enrolled item. If that item starts on or after from it returns false, and otherwise it
		// repeats with to set to the day before the item's start.
		EnrollItem ei = StateDataItem.ItemOnDate(to, Profile, typeof(EnrollItem)) as EnrollItem;
		if(ei != null)
		{
			if(ei.State == (uint)CMN.Enrollment.Type.Enrolled)return true;
			if(from >= ei.Date.Date)return false;
			// For example, with enrolled from day 10, discharged on day 20, from=15 and to=25: the
			// item at 25 is the discharge (20 > 15), so the check repeats with to=19, finds the
			// enrolled item, and returns true.
			return IsActive(from, ei.Date.Date.AddDays(-1));
		}
		return false;
	}
	//----------------------------------------------------
	public bool Create(IDbConnection conn, IDbTransaction tran, ref string err)
	{
		// Only an unsaved client (id 0) is inserted. Otherwise the method returns false without
		// touching the database.
		if(id_ == 0)
		{
			try
			{
				// The trailing select hands the new row id back through InsertRow.
				string cmd = "insert into clients(firstname,lastname,ssn) values(@firstname,@lastname,@ssn);SELECT LAST_INSERT_ID();";
				long id = 0;
				IDbCommand qc = SqlMacros.QueryCommand(cmd, conn, tran);
				AddParameter(qc, "@firstname", FirstName);
				AddParameter(qc, "@lastname", LastName);
				// A nine-character SSN is stored in its dashed SSNReport form.
				AddParameter(qc, "@ssn", SSNReport);
				if(InsertRow(qc, ref id, ref err))
				{
					id_ = (uint)id;
					// After the insert, a history record of the first and last names is written in
					// the same transaction, and its result is returned.
					return Common.HistoryRecord.UpdateItem(conn, tran, ref err, id_, (uint)History.Types.Client
					                                       , string.Format("firstName<=>{0}<;>lastName<=>{1}", 
					                             SqlMacros.SqlValue(FirstName),
					                             SqlMacros.SqlValue(LastName)),
					                             0);
				}
			}
			catch(Exception e)
			{
				// The exception message is placed in front of any text already in err, and the
				// method returns false.
				err = "Error: "+e.Message+"\n" + err;
			}
		}
		return false;
	}
	//----------------------------------------------------
	private static void AddParameter(IDbCommand cmd, string name, object value)
	{
		IDbDataParameter p = cmd.CreateParameter();
		p.ParameterName = name;
		// A null value is sent as an empty string, so null names are stored as ''.
		p.Value = value ?? "";
		cmd.Parameters.Add(p);
	}
	//----------------------------------------------------
	private static void InitFieldNames()
	{
		// Fills the map that Read, FieldName and getValue use, and its inverse. Add throws on a
		// duplicate key in either dictionary, so member names and column names must each be
		// unique.
		fieldMembers = new Dictionary<string,string>();
		memberFields = new Dictionary<string,string>();
		memberFields.Add("FirstName","firstName");
		memberFields.Add("LastName","lastName");
		memberFields.Add("MidName","midName");
		
		memberFields.Add("DReferral","d_referral");
		memberFields.Add("DContact","d_contact");
		memberFields.Add("DAdmission","d_admission");
		memberFields.Add("DSOF","d_sof");
		memberFields.Add("DDischarge","d_discharge");
		memberFields.Add("DBirth","d_birth");
		memberFields.Add("RealBirthday","real_birthday");
		
		memberFields.Add("Address","address");
		memberFields.Add("City","city");
		memberFields.Add("Room","room");
		memberFields.Add("State","state");
		memberFields.Add("Phone1","phone1");
		memberFields.Add("Phone2","phone2");
		memberFields.Add("PhoneExt1","phoneext1");
		memberFields.Add("PhoneExt2","phoneext2");
		memberFields.Add("Zip","zip");
		memberFields.Add("County","county");
		
		memberFields.Add("Sex","sex");
		memberFields.Add("Marital","marital");
		memberFields.Add("Race","race");
		memberFields.Add("culture","culture");
		memberFields.Add("Language","language");
		memberFields.Add("Doctor","doctor");
		memberFields.Add("Nurse","nurse");
		memberFields.Add("Nurse1","nurse1");
		memberFields.Add("Pharmacy","pharmacy");
		
		memberFields.Add("SSN","ssn");
		memberFields.Add("Medicaid","medicaid");
		memberFields.Add("Medicare","medicare");
		memberFields.Add("MedicaidA","medicaidA");
		memberFields.Add("MedicaidB","medicaidB");
		memberFields.Add("MedicaidC","medicaidC");
		memberFields.Add("MedicaidD","medicaidD");
		
		memberFields.Add("PrivateInsurance","privInsurance");
		memberFields.Add("Indigent","indigent");
		memberFields.Add("PrivatePay","privpay");
		
		memberFields.Add("CaseManager","casemanager");
		memberFields.Add("Hospital1","hospital1");
		memberFields.Add("Hospital2","hospital2");
		
		memberFields.Add("EmName1","emname1");
		memberFields.Add("EmPhone1H","emphone1h");
		memberFields.Add("EmPhone1W","emphone1w");
		memberFields.Add("EmPhoneExt1H","emphoneext1h");
		memberFields.Add("EmPhoneExt1W","emphoneext1w");
		memberFields.Add("EmRel1","emrel1");
		memberFields.Add("EmName2","emname2");
		memberFields.Add("EmPhone2H","emphone2h");
		memberFields.Add("EmPhone2W","emphone2w");
		memberFields.Add("EmPhoneExt2H","emphoneext2h");
		memberFields.Add("EmPhoneExt2W","emphoneext2w");
		memberFields.Add("EmRel2","emrel2");
		
		memberFields.Add("allergies","allergies");
		memberFields.Add("AdvanceDirectives","advDir");
		memberFields.Add("LivingWill","livWill");
		
		memberFields.Add("admission","admission");
		
		memberFields.Add("r_address","r_address");
		memberFields.Add("r_city","r_city");
		memberFields.Add("r_room","r_room");
		memberFields.Add("r_state","r_state");
		memberFields.Add("r_zip","r_zip");
		memberFields.Add("r_county","r_county");
		
		memberFields.Add("mapaddress","mapaddress");

		// Only group_1 is mapped here, so Read fills only that group column.
		memberFields.Add("group_1","group_1");
		
		memberFields.Add("codes","codes");
		
		memberFields.Add("specmark","specmark");

		// Builds the column-to-member inverse from the finished map.
		foreach( string field in memberFields.Keys)
		{
			fieldMembers.Add(memberFields[field], field);
		}
	}
	//----------------------------------------------------
	public string SearchCodes
	{
		get{ return getString("codes");}
	}
	//----------------------------------------------------
	public override bool InitMembers(IDbConnection conn, IDbTransaction tran)
	{
		// When mapaddress is empty, it is derived from the r_ columns as "address, city, state
		// zip" and set in memory. The method always returns true.
		if(getString("mapaddress") == "")
		{
			string a = getString("r_address");
			string c = getString("r_city");
			string s = getString("r_state");
			string z = getString("r_zip");
			// Street and city lose leading and trailing spaces, commas and periods, so their own
			// trailing punctuation does not double the separators.
			a = a.Trim(new char[]{' ', ',', '.'});
			c = c.Trim(new char[]{' ', ',', '.'});
			string addr = a + ", " + c + ", " + s + " " + z;
			set("mapaddress", addr);
		}
		return true;
	}
	//----------------------------------------------------
	public string MaritalName
	{
		get
		{
			string s = "";
			// The stored Marital id is looked up in Marital.Items. The result is empty when the
			// value is unset or has no match.
			object v = get("Marital");
			if(v != null)
			{
				// Convert.ToUInt32 throws if the stored value cannot be converted to a uint.
				DataModel.DictItem di = DataModel.DictItem.FindItem(Convert.ToUInt32(v), Marital.Items);
				if(di!=null)
				{
					s = di.Name;
				}
			}
			return s;
		}
	}
	//----------------------------------------------------
	public string CultureName
	{
		get
		{
			string s = "";
			object v = get("culture");
			if(v != null)
			{
				// Same lookup against Culture.Items, using the culture value that SearchFilter
				// also tests.
				DataModel.DictItem di = DataModel.DictItem.FindItem(Convert.ToUInt32(v), Culture.Items);
				if(di!=null)
				{
					s = di.Name;
				}
			}
			return s;
		}
	}
	//----------------------------------------------------
	public string RaceName
	{
		get
		{
			string s = "";
			object v = get("Race");
			if(v != null)
			{
				DataModel.DictItem di = DataModel.DictItem.FindItem(Convert.ToUInt32(v), Race.Items);
				if(di!=null)
				{
					s = di.Name;
				}
			}
			return s;
		}
	}
	//----------------------------------------------------
	public string RaceShortName
	{
		get
		{
			string s = "";
			object v = get("Race");
			if(v != null)
			{
				// Uses the same Race id as RaceName, but takes the label from Race.ShortItems.
				DataModel.DictItem di = DataModel.DictItem.FindItem(Convert.ToUInt32(v), Race.ShortItems);
				if(di!=null)
				{
					s = di.Name;
				}
			}
			return s;
		}
	}
	//----------------------------------------------------
	public int AgeOnDate(DateTime dt)
	{
		// The "as" cast yields null when DBirth is not a DTime, and that null is passed to
		// DTime.AgeOn.
		return DTime.AgeOn(dt, get("DBirth") as DTime);
	}
	//----------------------------------------------------
	public DateTime? DOB
	{
		get
		{
			DTime t = getDate("DBirth");
			// Null when there is no stored birth date.
			return t==null ? null : (DateTime?)t.Date;
		}
	}
	//----------------------------------------------------
	public override Sql.IMembers getIMember(string member)
	{
		IMembers list = null;
		// Only Doctor, CaseManager and Pharmacy resolve to objects, each by the uint id stored
		// under that member. Any other name gives null.
		switch(member)
		{
		case "Doctor":
			list = Doctor.Find(getUInt(member));
			break;
		case "CaseManager":
			list = global::CaseManager.Find(getUInt(member));
			break;
		case "Pharmacy":
			list = PharmacyOld.Find(getUInt(member));
			break;
		}
		return list;
	}
	//----------------------------------------------------
	public static string FieldName(string memberName)
	{
		// Returns the empty string for unmapped members, and UpdateMember then formats that empty
		// name into its command.
		return memberFields.ContainsKey(memberName) ? memberFields[memberName] : "";
	}
	//----------------------------------------------------
	public string CountyName
	{
		get
		{
			string s = "";
			object v = get("County");
			if(v != null)
			{
				DataModel.DictItem di = DataModel.DictItem.FindItem(Convert.ToUInt32(v), County.Items);
				if(di!=null)
				{
					s = di.Name;
				}
			}
			return s;
		}
	} 
	//----------------------
	public string RealCountyName
	{
		get
		{
			string s = "";
			object v = get("r_county");
			if(v != null)
			{
				// Same county dictionary as CountyName, applied to the r_county value.
				DataModel.DictItem di = DataModel.DictItem.FindItem(Convert.ToUInt32(v), County.Items);
				if(di!=null)
				{
					s = di.Name;
				}
			}
			return s;
		}
	}
	
	//----------------------------------------------------
	public override bool Read(IDataReader r)
	{
		// Reads only the mapped columns and stores them under member names.
		return ReadMembers(r, memberFields);
	}
	//----------------------------------------------------
	public string FirstName
	{
		get { return getString("FirstName"); }
		set { set("FirstName", value); }
	}
	//----------------------------------------------------
	public string MidName
	{
		get { return getString("MidName"); }
		set { set("MidName", value); }
	}
	//----------------------------------------------------
	public string LastName
	{
		get { return getString("LastName"); }
		set { set("LastName", value); }
	}
	//----------------------------------------------------
	public string Medicaid
	{
		// The value is trimmed both on write and on read.
		get { return getString("Medicaid").Trim(); }
		// A null value makes the setter throw, because Trim is called on it.
		set { set("Medicaid", value.Trim()); }
	}
	//----------------------------------------------------
	public string FirstMidName
	{
		// The final Trim drops the trailing space when MidName is empty.
		get { return  string.Format("{0} {1}",this.FirstName, this.MidName).Trim(); }
	}
	//----------------------------------------------------
	public Client(uint id)
	{
		id_ = id;
	}
	//----------------------------------------------------
	public Client(string lastName, string firstName, string ssn)
	{
		// The SSN is stored as given. Create later writes it in SSNReport form.
		this.LastName = lastName;
		this.FirstName = firstName;
		set("SSN", ssn);
	}
	//----------------------------------------------------
	public Client(){}
	//----------------------------------------------------
	public DTime EnrollDate()
	{
		return EnrollDate(DateTime.Now.Date, false);
	}
	//----------------------------------------------------
	public DTime EnrollDate(DateTime date, bool extended)
	{
		// Start date of the Enrolled-state item found for the date. Null when there is none.
		StateDataItem item = StateDataItem.ItemOnDate((uint)CMN.Enrollment.Type.Enrolled, date, Profile, typeof(EnrollItem), extended);
		return item != null ? item.Date : null;
	}
	//----------------------------------------------------
	public string ProgramName()
	{
		return ProgramName(DateTime.Now.Date);
	}
	//----------------------------------------------------
	public string ProgramName(DateTime date)
	{
		// Program alias as of the date, found without extended lookup. Empty when the client has
		// no program item.
		ProgramItem pi = StateDataItem.ItemOnDate(date, Profile, typeof(ProgramItem)) as ProgramItem;
		return pi == null ? "" : pi.Alias;
	}
	//----------------------------------------------------
	public Common.StepType.Type DefaultUnit(DateTime date)
	{
		Common.StepType.Type unit = default(Common.StepType.Type);
		// The program value is a provider database id, which is how FindByDBId locates the
		// provider.
		uint prog = Program(date);
		Billing.MedicaidProvider mp = Billing.MedicaidProvider.FindByDBId(prog);
		// SA providers map to Day steps and ICF_IID providers map to Hour steps. Any other type,
		// or no provider, gets the enum's default value.
		if(mp != null && mp.ProviderType == TELBELIA.DomainModel.Billing.MedicaidProviderType.SA)
		{
			unit = Common.StepType.Type.Day;
		}
		else if(mp != null && mp.ProviderType == TELBELIA.DomainModel.Billing.MedicaidProviderType.ICF_IID)
		{
			unit = Common.StepType.Type.Hour;
		}
		else
		{
			unit = default(Common.StepType.Type);
		}
		return unit;
	}
	//----------------------------------------------------
	public uint Program()
	{
		return Program(DateTime.Now.Date);
	}
	//----------------------------------------------------
	public uint Program(DateTime date)
	{
		ProgramItem pi = StateDataItem.ItemOnDate(date, Profile, typeof(ProgramItem)) as ProgramItem;
		// Returns the State of the program item, which ProgramItem uses as a provider database id.
		// Returns 0 when there is no program item.
		return pi == null ? 0 : pi.State;
	}
	//----------------------------------------------------
	public DTime DischargeDate()
	{
		return DischargeDate(DateTime.Now.Date, false);
	}
	//----------------------------------------------------
	public DTime DischargeDate(DateTime date, bool extended)
	{
		StateDataItem enrolled = StateDataItem.ItemOnDate((uint)CMN.Enrollment.Type.Enrolled, date, Profile, typeof(EnrollItem), extended);
		StateDataItem discharged = StateDataItem.ItemOnDate((uint)CMN.Enrollment.Type.Discharged, date, Profile, typeof(EnrollItem), extended);
		// A discharge date is returned only when an enrolled item exists and starts no later than
		// the discharge. Either item missing gives null.
		return discharged != null && enrolled != null && enrolled.Date.Date <= discharged.Date.Date ? discharged.Date : null;
	}
	//----------------------------------------------------
	public List<KeyValuePair<string, string>> ICDCodes(DateTime dt, bool extended)
	{
		// Dates before ServiceEvent.ICD10Date use ICD9 pairs (Code, Description), and later dates
		// use ICD10 pairs (PointCode, Name).
		return dt < Billing.ServiceEvent.ICD10Date
			? ICD9Codes(dt, extended).Select(s => new KeyValuePair<string, string>(s.Code, s.Description)).ToList()
			: ICD10Codes(dt, extended).Select(s => new KeyValuePair<string, string>(s.PointCode, s.Name)).ToList();
	}
	//----------------------------------------------------
	public BaseObject<DiagnosisRecord>.List_t ICD9Codes(DateTime date, bool extended)
	{
		Diagnosis d = Diagnosis.ItemICD9OnDate(date, Profile, extended);
		// An empty list, rather than null, when no ICD9 diagnosis applies.
		return d == null ? new BaseObject<DiagnosisRecord>.List_t() : d.Codes9;
	}
	//----------------------------------------------------
	public ClientICD10[] ICD10Codes(DateTime date, bool extended)
	{
		Diagnosis d = Diagnosis.ItemICD10OnDate(date, Profile, extended);
		// An empty array when no ICD10 diagnosis applies.
		return d == null ? new ClientICD10[0] : d.Codes10;
	}
	//----------------------------------------------------
	public BaseObject<DiagnosisRecord>.List_t ICD9BillingCodes(DateTime date, bool extended)
	{
		Diagnosis d = Diagnosis.ItemICD9OnDate(date, Profile, extended);
		return d == null ? new BaseObject<DiagnosisRecord>.List_t() : d.BillingCodes9;
	}
	//----------------------------------------------------
	public ClientICD10[] ICD10BillingCodes(DateTime date, bool extended)
	{
		Diagnosis d = Diagnosis.ItemICD10OnDate(date, Profile, extended);
		return d == null ? new ClientICD10[0] : d.BillingCodes10;
	}
	//----------------------------------------------------
	public string PrimaryICD9(DateTime date, bool extended)
	{
		Diagnosis d = Diagnosis.ItemICD9OnDate(date, Profile, extended);
		return d == null ? "" : d.PrimaryICD9;
	}
	//----------------------------------------------------
	public string PrimaryICD10(DateTime date, bool extended)
	{
		Diagnosis d = Diagnosis.ItemICD10OnDate(date, Profile, extended);
		return d == null ? "" : d.PrimaryICD10;
	}
	//----------------------------------------------------
	public static bool LoadActiveClients(DateTime from, DateTime to, IDbConnection conn, List_t results)
	{
		// Works entirely from the cache. Each client is checked with IsActive over the range, and
		// the method always returns true.
		results.Clear();
		foreach(Client c in AllClients())
		{
			if(c.IsActive(from, to))
			{
				results.Add(c);
			}
		}
		return true;
	}
	//----------------------------------------------------
	public static bool LoadActiveClients(DateTime day, IDbConnection conn, List_t results)
	{
		results.Clear();
		// Same set as ActiveClients(day), copied into the caller's list after it is cleared.
		results.AddRange(ActiveClients(day));
		return true;
	}
	//----------------------------------------------------
	public class EmergencyRoom : DBItem<EmergencyRoom>, IClientItem, Profile.IDateItem
	{
		/// <summary>
		/// Returns the emergency-room entries that the storage reports for the range, ordered by
		/// date ascending and kept in storage order within each date.
		/// </summary>
		public static DBItem<EmergencyRoom>.List_t Get(ItemTypedStorage storage, DateTime from, DateTime to)
		{
			DBItem<EmergencyRoom>.List_t list = new DBItem<EmergencyRoom>.List_t();
			if(storage != null)
			{
				// The item returned by storage.Get is used without a null check.
				DateItemStorage.Dict_t dt = storage.Get(typeof(EmergencyRoom)).DateItems.Get(from, to);
				List<DateTime> datelist = dt.Keys.ToList();
				// Date keys are sorted here, so the output does not depend on how the storage
				// orders them.
				datelist.Sort();
				foreach(DateTime d in datelist)
				{
					foreach(EmergencyRoom er in dt[d])
					{
						list.Add(er);
					}
				}
			}
			return list;
		}
		//---------------------
		public static DBItem<EmergencyRoom>.List_t GetSorted(ItemTypedStorage storage)
		{
			DBItem<EmergencyRoom>.List_t list = new DBItem<EmergencyRoom>.List_t();
			if(storage != null)
			{
				DateItemStorage ds = storage.Get(typeof(EmergencyRoom)).DateItems;
				// Same as Get, but over every stored date.
				List<DateTime> datelist = ds.Items.Keys.ToList();
				datelist.Sort();
				foreach(DateTime d in datelist)
				{
					foreach(EmergencyRoom er in ds.Items[d])
					{
						list.Add(er);
					}
				}
			}
			return list;
		}
		//---------------------
		public static string LastInfo(ItemTypedStorage storage)
		{
			// Reports only the latest date, listing each of its entries as Hospital[MM/dd/yyyy]
			// separated by commas. Returns empty when there is no storage or no entry.
			string s = "";
			if(storage != null)
			{
				DateItemStorage ds = storage.Get(typeof(EmergencyRoom)).DateItems;
				List<DateTime> datelist = ds.Items.Keys.ToList();
				if(datelist.Count > 0)
				{
					datelist.Sort();
					// After sorting and reversing, index 0 holds the most recent date.
					datelist.Reverse();
					foreach(EmergencyRoom er in ds.Items[datelist[0]])
					{
						if(s.Length>0)s+=", ";
						s += er.Hospital+"["+DTime.ToMMddyyyy(er.Date,"/")+"]";
					}
				}
			}
			return s;
		}
		//------------------
		public EmergencyRoom(){}
		public EmergencyRoom(uint client, DateTime date, string hospital, string notes)
		{
			// The date is stored as a DTime, and the Date getter returns only its date part.
			Date = date;
			ClientId = client;
			set("hospital", hospital);
			set("notes", notes);
		}
		//------------
		public DateTime Date
		{
			get{ return getDate("date").Date; }
			set{ set("date", new DTime(value));}
		}
		//------------
		public uint ClientId
		{
			get{return getUInt("client");}
			set{set("client",value);}
		}
		//------------
		public string Notes
		{
			get{return getString("notes");}
		}
		//------------
		public string Hospital
		{
			get{return getString("hospital");}
		}
		//-----------
		public static bool Load(IDbConnection conn, List<IClientItem> items)
		{
			DBItem<EmergencyRoom>.List_t list = new DBItem<EmergencyRoom>.List_t();
			// The table name comes from Client.Init, so Init must have run first.
			bool ok = DBItem<EmergencyRoom>.LoadList(SqlMacros.QueryCommand("select * from "+DBItem<EmergencyRoom>.DBTable, conn), list);
			if(ok)
			{
				foreach(IClientItem i in list)
				{
					items.Add(i);
				}
			}
			return ok;
		}
	}
	//----------------------------------------------------
	public class TBTest : DBItem<TBTest>, IClientItem, Profile.IDateItem
	{
		/// <summary>
		/// Walks the dates in ascending order. Chest X-rays are appended, while other tests are
		/// inserted at the front. Test in Jan, X-ray in Feb, test in Mar gives: test Mar, test Jan,
		/// X-ray Feb.
		/// </summary>
		public static DBItem<TBTest>.List_t GetSorted(ItemTypedStorage storage)
		{
			DBItem<TBTest>.List_t list = new DBItem<TBTest>.List_t();
			if(storage != null)
			{
				DateItemStorage ds = storage.Get(typeof(TBTest)).DateItems;
				List<DateTime> datelist = ds.Items.Keys.ToList();
				datelist.Sort();
				foreach(DateTime d in datelist)
				{
					foreach(TBTest er in ds.Items[d])
					{
						if(er.IsChestXRay) list.Add(er);
						else list.Insert(0,er);
					}
				}
			}
			return list;
		}
		//---------------------
		public static string LastInfo(ItemTypedStorage storage)
		{
			string s = "";
			if(storage != null)
			{
				DateItemStorage ds = storage.Get(typeof(TBTest)).DateItems;
				List<DateTime> datelist = ds.Items.Keys.ToList();
				if(datelist.Count > 0)
				{
					datelist.Sort();
					datelist.Reverse();
					List<string> list = new List<string>();
					foreach(TBTest tbt in ds.Items[datelist[0]])
					{
						// A result of 1 shows [+], and any other value shows [-]. An X-ray with
						// result 1 appears as X-RAY[+].
						string item = tbt.IsChestXRay ? "X-RAY" : "TB-TEST";
						item += tbt.Result==1 ? "[+]" : "[-]";
						list.Add(item);
					}
					if(list.Count > 0)
					{
						// The latest date is written once, followed by every entry for that date.
						s = DTime.ToMMddyyyy(datelist[0],"/") +" "+string.Join(", ",list.ToArray());
					}
				}
			}
			return s;
		}
		//------------------
		public TBTest(){}
		public TBTest(uint client, DateTime date, bool xray, bool ok)
		{
			// The bool flags are stored as 1 or 0, and Result and IsChestXRay read them back.
			ClientId = client;
			Date = date;
			set("xray", xray ? 1 : 0);
			set("result", ok ? 1 : 0);
		}
		//------------
		public DateTime Date
		{
			get{ return getDate("date").Date; }
			set{ set("date", new DTime(value));}
		}
		//------------
		public uint ClientId
		{
			get{return getUInt("client");}
			set{set("client",value);}
		}
		//------------
		public uint Result
		{
			get{return getUInt("result");}
		}
		//-------------
		public bool IsChestXRay
		{
			get{return getBool("xray");}
		}
		//-----------
		public static bool Load(IDbConnection conn, List<IClientItem> items)
		{
			DBItem<TBTest>.List_t list = new DBItem<TBTest>.List_t();
			bool ok = DBItem<TBTest>.LoadList(SqlMacros.QueryCommand("select * from "+DBItem<TBTest>.DBTable, conn), list);
			if(ok)
			{
				foreach(IClientItem i in list)
				{
					items.Add(i);
				}
			}
			return ok;
		}
	}
	//----------------------------------------------------
	public class MedProfile : DataItem
	{
		//------
		public override string ToXML(string tag, string fields = null)
		{
			// Writes the item's own values as one Base64 packed blob inside <root>, followed by
			// one <record> per medication record. FromXML reads the same layout back.
			string xml = "<"+tag+" id='"+this.Id+"'><root>"+Convert.ToBase64String(CMN.Utils.PackRecord(DbValues,null))+"</root>";
			foreach (MedicationRecord r in Records)
			{
				xml += "\n"+r.ToXML("record",null);
			}
			xml+="</"+tag+">";
			return xml;
		}
		//------
		public override bool FromXML(System.Xml.XmlTextReader reader, ref string err)
		{
			try
			{
				// Convert.ToUInt32 turns a missing id attribute (null) into 0.
				id_ = Convert.ToUInt32(reader.GetAttribute("id"));
				string top = reader.Name;
				bool ok = true;
				// Reads until the end tag that matches the opening element. A failed record parse
				// or unpack stops the loop, and that false is returned.
				while(reader.Read() && ok)
				{
					if(reader.Name == top && reader.NodeType == System.Xml.XmlNodeType.EndElement)
					{
						break;
					}
					if(reader.Name == "record")
					{
						MedicationRecord r = new MedicationRecord();
						ok = r.FromXML(reader, ref err);
						if(ok) Records.Add(r);
					}
					else if(reader.Name == "root")
					{
						// ReadString takes the Base64 text of <root>, and the unpacked values
						// replace the current DbValues.
						ok = CMN.Utils.UnpackRecord(DbValues,Convert.FromBase64String(reader.ReadString()));
					}
				}
				return ok;
			}
			catch(Exception e)
			{
				// Any exception, for example from bad Base64, is returned as err with a false
				// result.
				err = e.Message;
			}
			return false;
		}
		//------
		public Sql.BaseObject<MedicationRecord>.List_t Records
		{
			get{return records_;}
		}
		//----------------------
		public override uint GetHistoryType()
		{
			return (uint)History.Types.MedProfile;
		}
		//----------------------
		public override int GetHistoryRefValue()
		{
			// The history reference is the owning client's id.
			return (int)Owner;
		}
		//----------------------
		public static MedProfile Restore(Common.HistoryRecord rec)
		{
			// Returns a new, empty profile flagged as Historical. None of the record's data is
			// copied into it.
			MedProfile mp = new MedProfile();
			mp.Historical = true;
			return mp;
		}

		public MedProfile(){}
		//----------------------------
		protected override string DBTable(){return "client_medprofile";}
		//---------------------------
		protected override string f_owner{get{return "client";}}
		//----------------------------
		private Sql.BaseObject<MedicationRecord>.List_t records_ = new Sql.BaseObject<MedicationRecord>.List_t();
		//----------------------------------
		public bool Historical = false;
		//----------------------------------
		public static bool Load(IDbConnection conn, IDbTransaction tran)
		{
			// Medication records are loaded first and grouped by profile id. Then each profile
			// whose client is cached is attached together with its records.
			Dictionary<uint, Sql.BaseObject<MedicationRecord>.List_t> dict = new Dictionary<uint, Sql.BaseObject<MedicationRecord>.List_t>();
			bool ok = MedicationRecord.Load(conn, dict);
			if(ok)
			{
				List_t list = new List_t();
				ok = LoadList(SqlMacros.QueryCommand("select * from client_medprofile",conn,tran), list, new Factory());
				if(ok)
				{
					foreach(MedProfile mp in list)
					{
						// Profiles of clients outside the cache are dropped, along with their
						// records.
						Client c = Client.Get(mp.Owner);
						if(c!=null)
						{
							c.Profile.AddItem(mp);
							if(dict.ContainsKey(mp.Id))
							{
								mp.Records.AddRange(dict[mp.Id]);
							}
						}
					}
				}
			}
			return ok;
		}
		//------------
		public static MedProfile ItemOnDate(DateTime date, DataItemMultiStorage storage,bool extended)
		{
			// Finds the latest profile starting on or before the date. With extended set and none
			// found, the first stored profile is used if it starts after the date.
			MedProfile mp = null;
			List<DataItem> items = storage.GetItems(typeof(MedProfile));
			foreach(MedProfile p in items)
			{
				if(p.Date.Date > date) continue;
				// Because of <=, a later item in storage order with the same start date replaces
				// an earlier one.
				if(mp==null || mp.Date.Date <= p.Date.Date) mp = p;
			}
			if(extended && mp == null && items.Count > 0 && items[0].Date.Date > date) mp = items[0] as MedProfile;
			return mp;
		}
		//------------
		public static MedProfile ItemOnDate(DateTime date, DataItemMultiStorage storage)
		{
			// Same choice without the extended fallback, so the result is null when every profile
			// starts after the date.
			MedProfile mp = null;
			List<DataItem> items = storage.GetItems(typeof(MedProfile));
			foreach(MedProfile p in items)
			{
				if(p.Date.Date > date) continue;
				if(mp==null || mp.Date.Date <= p.Date.Date) mp = p;
			}
			return mp;
		}
		//---------------------------
		public class Factory : Sql.Factory<DataItem>
		{
			public override DataItem Create(IDataReader r)
			{
				MedProfile p = new MedProfile();
				// Returns null for a row that Read rejects.
				return p.Read(r) ? p : null;
			}
			public override Common.DataItem Create()
			{
				return new MedProfile();
			}
		}
	}
	//----------------------------------------------------
	public class ProgramItem : Common.StateDataItem
	{
		//----------------------------------------------
		private static Dictionary<uint, Billing.MedicaidProvider> all_ = null;
		//---------------------
		public static List<Billing.MedicaidProvider> All
		{
			get
			{
				// Calls init() before reading, so All is never built from a null map.
				init();
				return all_.Values.ToList();
			}
		}
		//--------
		private static void init()
		{
			// The map is never rebuilt, so providers added to MedicaidProvider.All after the first
			// call are not seen here.
			if( all_ == null)
			{
				all_ = new Dictionary<uint, Billing.MedicaidProvider>();
				foreach(Billing.MedicaidProvider mp in Billing.MedicaidProvider.All.Values)
				{
					all_[mp.DBId] = mp;
				}
			}
		}
		//---------------------
		public static Billing.MedicaidProvider GetMedicalProvider(uint program)
		{
			init();
			// Null for program 0 or for an id with no provider.
			return all_.ContainsKey(program) ? all_[program] : null;
		}
		//---------------------
		public static TELBELIA.DomainModel.Billing.MedicaidProviderType ProviderType(uint program)
		{
			Billing.MedicaidProvider p = GetMedicalProvider(program);
			// Uses the enum's default value when no provider matches.
			return p != null ? p.ProviderType : default(TELBELIA.DomainModel.Billing.MedicaidProviderType);
		}
		//----------------------
		public static Dictionary<uint, string> GetTitles
		{
			get
			{
				// Keys come from all_, which is keyed by database id, so Add cannot hit a
				// duplicate.
				Dictionary<uint, string> dict = new Dictionary<uint, string>();
				foreach(Billing.MedicaidProvider mp in All)
				{
					// Each title reads "Alias - ProviderId,   [Name City]".
					string n = string.Format("{0} - {1},   [{2} {3}]", mp.Alias, mp.ProviderId, mp.Name, mp.City);
					dict.Add(mp.DBId, n);
				}
				return dict;
			}
		}
		//------------
		public override uint GetHistoryType()
		{
			return (uint)History.Types.Program;
		}
		//------------
		public override int GetHistoryRefValue()
		{
			return (int)Owner;
		}
		//-------------------------
		public static bool IsAcceptedProvider(string provider)
		{
			// True only when the given string equals one of the fixed id strings that providers
			// assigns to SA or ICF_IID providers.
			return new List<string>(providers.Values).Contains(provider);
		}
		//----------------------
		public static string ProgramFullName(uint program)
		{
			Billing.MedicaidProvider p = GetMedicalProvider(program);
			// Provider type name and name joined by a space. Empty for an unknown program.
			return p!=null ? p.TypeName+" "+p.Name : "";
		}
		//---------------
		static Dictionary<uint, string> providers_ = null;
		//---------------
		private static Dictionary<uint, string> providers
		{
			get
			{
				// Built once. Only SA and ICF_IID providers get an entry, each with the fixed id
				// string for its type. Providers of other types are absent.
				if(providers_==null)
				{
					providers_ = new Dictionary<uint, string>();
					foreach(Billing.MedicaidProvider mp in Billing.MedicaidProvider.All.Values)
					{
						if(mp.ProviderType == TELBELIA.DomainModel.Billing.MedicaidProviderType.SA)
						{
							providers_.Add(mp.DBId, "000000000F");
						}
						else if(mp.ProviderType == TELBELIA.DomainModel.Billing.MedicaidProviderType.ICF_IID)
						{
							providers_.Add(mp.DBId, "000000000C");
						}
					}
				}
				return providers_;
			}
		}
		//-------------------------
		public static string ServiceProviderId(uint program)
		{
			// Empty for programs that are not SA or ICF_IID providers.
			return providers.ContainsKey(program) ? providers[program] : "";
		}
		//------------------
		public static string ServiceProviderId(DateTime date, Client client)
		{
			string s = "";
			uint prog = client.Program(date);
			// Program 0 means the client has no program item on the date, so the result stays
			// empty.
			if(prog != 0)
			{
				s = ServiceProviderId(prog);
			}
			return s;
		}
		//--------------------
		public static string GetAlias(uint program)
		{
			Billing.MedicaidProvider mp = GetMedicalProvider(program);
			// "??" marks an unknown program id here, while the instance Alias uses "???".
			return mp != null ? mp.Alias : "??";
		}
		//--------------------
		public string Alias{get{
			// State holds the provider's database id for this item.
			Billing.MedicaidProvider mp = GetMedicalProvider(State);
			return mp!=null?mp.Alias : "???";
			}}

		//-------------------
		protected override string DBTable(){return "client_programs";}
		//----------------------------
		protected override string f_owner{get{return "client";}}
		//----------------------------
		protected override string f_state{get{return "program";}}

		public ProgramItem(){}
		//----------------------------------
		public static bool Load(IDbConnection conn, IDbTransaction tran)
		{
			List_t list = new List_t();
			// Every program row is read in one query and attached to cached owners.
			bool ok = LoadList(
				SqlMacros.QueryCommand("select * from client_programs",conn,tran), list , new Factory());
			if(ok)
			{
				foreach(ProgramItem pi in list)
				{
					Client c = Client.Get(pi.Owner);
					// Rows whose owner is not cached are dropped.
					if(c != null) c.Profile.AddItem(pi);
				}
			}
			return ok;
		}
		//---------------------------
		public class Factory : Sql.Factory<DataItem>
		{
			public override DataItem Create(IDataReader r)
			{
				ProgramItem p = new ProgramItem();
				return p.Read(r) ? p : null;
			}
			public override Common.DataItem Create()
			{
				return new ProgramItem();
			}
		}

	}
	//----------------------------------------------------
	public class EnrollItem : StateDataItem
	{
		/// <summary>
		/// Built lazily with one title for each enrollment state used here, Enrolled and
		/// Discharged.
		/// </summary>
		static private Dictionary<uint, string> titles_ = null;
		//----------------------
		public override uint GetHistoryType()
		{
			return (uint)History.Types.Enroll;
		}
		//----------------------
		public override int GetHistoryRefValue()
		{
			return (int)Owner;
		}
		//----------------------
		protected override string DBTable(){return "client_enroll";}
		//-------------------------
		public static Dictionary<uint,string> Titles
		{
			get
			{
				// Built on first read and reused afterwards.
				if(titles_ == null)
				{
					titles_ = new Dictionary<uint, string>();
					titles_.Add((uint)CMN.Enrollment.Type.Enrolled, "Enrolled");
					titles_.Add((uint)CMN.Enrollment.Type.Discharged, "Discharged");
				}
				return titles_;
			}
		}
		//-----------------------
		protected override string f_owner{get{return "client";}}
		//----------------------------
		protected override string f_state{get{return "value";}}
		public EnrollItem(){}
		//---------------------
		public static bool Load(IDbConnection conn, IDbTransaction tran)
		{
			// Same loading scheme as ProgramItem.Load, run against the enrollment rows.
			List_t list = new List_t();
			bool ok = LoadList(
				SqlMacros.QueryCommand("select * from client_enroll",conn,tran), list, new Factory());
			if(ok)
			{
				foreach(EnrollItem pi in list)
				{
					Client c = Client.Get(pi.Owner);
					// Rows for owners outside the cache are dropped.
					if(c != null) c.Profile.AddItem(pi);
				}
			}
			return ok;
		}
		//---------------------------
		public class Factory : Sql.Factory<DataItem>
		{
			public override DataItem Create(IDataReader r)
			{
				EnrollItem p = new EnrollItem();
				return p.Read(r) ? p : null;
			}
			public override Common.DataItem Create()
			{
				return new EnrollItem();
			}
		}

	}
	//----------------------------------------------------
	public class Diagnosis : DataItem
	{
		//--------------
		public override string ToXML(string tag, string fields = null)
		{
			// Same layout as MedProfile.ToXML. The <record> elements come from the Codes9 list
			// only.
			string xml = "<"+tag+" id='"+this.Id+"'><root>"+Convert.ToBase64String(CMN.Utils.PackRecord(DbValues,null))+"</root>";
			foreach (DiagnosisRecord r in Codes9)
			{
				xml += "\n"+r.ToXML("record",null);
			}
			xml+="</"+tag+">";
			return xml;
		}
		//------
		public override bool FromXML(XmlTextReader reader, ref string err)
		{
			try
			{
				// A missing id attribute converts to 0.
				id_ = Convert.ToUInt32(reader.GetAttribute("id"));
				string top = reader.Name;
				bool ok = true;
				while(reader.Read() && ok)
				{
					if(reader.Name == top && reader.NodeType == XmlNodeType.EndElement)
					{
						break;
					}
					if(reader.Name == "record")
					{
						DiagnosisRecord r = new DiagnosisRecord();
						ok = r.FromXML(reader, ref err);
						// Parsed records are added to the ICD9 list (Codes9).
						if(ok) Codes9.Add(r);
					}
					else if(reader.Name == "root")
					{
						ok = CMN.Utils.UnpackRecord(DbValues,Convert.FromBase64String(reader.ReadString()));
					}
				}
				return ok;
			}
			catch(Exception e)
			{
				err = e.Message;
			}
			return false;
		}

		//-------------- History Type
		public override uint GetHistoryType()
		{
			return (uint)History.Types.Diagnosis;
		}
		//-------------- History Type
		public override int GetHistoryRefValue()
		{
			return (int)Owner;
		}

		/// <summary>
		/// Decides which kind of diagnosis this is. Any stored icd10 value, even an empty string,
		/// counts as ICD10.
		/// </summary>
		public bool HasICD10
		{
			// Only a null icd10 value counts as absent.
			get{ return get("icd10")!=null;}
		}

		//--------ICD-10
		public string ICD10
		{
			get
			{
				return getString("icd10");
			}
			set
			{
				set("icd10",value);
			}
		}
		
		public ClientICD10[] Codes10
		{
			get
			{
				// Parses the stored icd10 text. Returns null, not an empty array, when there is no
				// icd10 value.
				return HasICD10 ? ClientICD10Facade.FromString(ICD10, true) : null;
			}
		}
		
		public string PrimaryICD10
		{
			get
			{
				ClientICD10[] codes = Codes10;
				// The first parsed code is the primary one. Empty when there are no codes.
				return codes==null || codes.Length == 0 ? "" : codes[0].FullName;
			}
		}
		
		//--------ICD-9 or ICD-10
		public string PrimaryCodeName
		{
			get
			{
				// ICD10 diagnoses use the first parsed ICD10 code, and the rest use the first ICD9
				// record's Name.
				if(HasICD10)
				{
					ClientICD10[] codes = Codes10;
					return codes==null || codes.Length == 0 ? "" : codes[0].FullName;
				}
				else return codes_.Count > 0 ? codes_[0].Name : "";
			}
		}
		
		public string PrimaryICD9
		{
			get{ return codes_.Count > 0 ? codes_[0].Name : "";}
		}

		/// <summary>
		/// ICD9 records. Diagnosis.Load and FromXML fill this list.
		/// </summary>
		private BaseObject<DiagnosisRecord>.List_t codes_ = new BaseObject<DiagnosisRecord>.List_t();
		//------------------
		public BaseObject<DiagnosisRecord>.List_t Codes9
		{
			get{return codes_;}
		}
		//------------------
		public BaseObject<DiagnosisRecord>.List_t BillingCodes9
		{
			get
			{
				BaseObject<DiagnosisRecord>.List_t list = new BaseObject<DiagnosisRecord>.List_t();
				// Only records flagged Billing are kept, in their original order.
				foreach(DiagnosisRecord r in codes_)if(r.Billing)list.Add(r);
				return list;
			}
		}
		
		public ClientICD10[] BillingCodes10
		{
			get
			{
				List<ClientICD10> list = new List<ClientICD10>();
				// Iterates Codes10, which is null for a diagnosis without an icd10 value.
				foreach(ClientICD10 r in Codes10)if(r.Billing)list.Add(r);
				return list.ToArray();
			}
		}

		//--------------------
		public Diagnosis(){}
		//----------------------------
		protected override string DBTable(){return "client_diagnosis";}
		//---------------------------
		protected override string f_owner{get{return "client";}}
		//----------------------------------
		public static bool Load(IDbConnection conn, IDbTransaction tran)
		{
			// ICD9 records are loaded first and grouped by diagnosis id, then attached to each
			// diagnosis of a cached client.
			Dictionary<uint, Sql.BaseObject<DiagnosisRecord>.List_t> dict = new Dictionary<uint, BaseObject<DiagnosisRecord>.List_t>();
			bool ok = DiagnosisRecord.Load(conn, dict);
			if(ok)
			{
				List_t list = new List_t();
				ok = LoadList(SqlMacros.QueryCommand("select * from client_diagnosis",conn,tran), list, new Factory());
				if(ok)
				{
					foreach(Diagnosis d in list)
					{
						Client c = Client.Get(d.Owner);
						if(c!=null)
						{
							// A diagnosis is added to the Profile before its records are filled
							// in.
							c.Profile.AddItem(d);
							if(dict.ContainsKey(d.Id))
							{
								// Writes the private list directly, because Codes9 exposes the
								// same list.
								d.codes_.AddRange(dict[d.Id]);
							}
						}
					}
				}
			}
			return ok;
		}
		//-------------
		public static Diagnosis ItemICD9OnDate(DateTime date, DataItemMultiStorage storage,bool extended)
		{
			// ICD9 lookup: only diagnoses without an icd10 value are considered.
			return items_on_date(date,storage,extended,ICD.ICD9);
		}
		
		//-------------
		public static Diagnosis ItemICD10OnDate(DateTime date, DataItemMultiStorage storage,bool extended)
		{
			return items_on_date(date,storage,extended,ICD.ICD10);
		}
		
		public static Diagnosis ItemAllOnDate(DateTime date, DataItemMultiStorage storage,bool extended)
		{
			return items_on_date(date,storage,extended,ICD.ALL);
		}
		//------
		private static Diagnosis items_on_date(DateTime date, DataItemMultiStorage storage, bool extended, ICD icd)
		{
			// Finds the latest diagnosis of the requested kind starting on or before the date.
			Diagnosis d = null;
			List<DataItem> items = storage.GetItems(typeof(Diagnosis));
			foreach(Diagnosis c in items)
			{
				// ICD10 requests skip diagnoses without icd10, ICD9 requests skip those with it,
				// and ALL keeps both.
				if(icd==ICD.ICD10 && ! c.HasICD10) continue;
				if(icd==ICD.ICD9 && c.HasICD10) continue;
				if(c.Date.Date > date) continue;
				// Because of <=, a later item in storage order with the same start date wins.
				if(d==null || d.Date.Date <= c.Date.Date) d = c;
			}
			// With extended set, when nothing starts on or before the date, the first stored item
			// is used if it starts after the date and is of the requested ICD kind. That item need
			// not be the earliest one.
			if(extended && d == null && items.Count > 0 && items[0].Date.Date > date
				&& (icd == ICD.ALL || ((Diagnosis)items[0]).HasICD10 == (icd == ICD.ICD10))) d = items[0] as Diagnosis;
			return d;
		}
		//------
		private enum ICD { ALL, ICD9, ICD10 }
		
		//---------------------------
		public class Factory : Sql.Factory<DataItem>
		{
			public override DataItem Create(IDataReader r)
			{
				Diagnosis p = new Diagnosis();
				return p.Read(r) ? p : null;
			}
			public override Common.DataItem Create()
			{
				return new Diagnosis();
			}
		}
	}
	//----------------------------------------------------
	public class CCP : DataItem
	{
		//---------------
		public override uint GetHistoryType()
		{
			return (uint)History.Types.CCP;
		}
		//----------------------
		public override int GetHistoryRefValue()
		{
			return (int)Owner;
		}
		//---------------
		public object getValue(string member)
		{
			// Resolves form field codes. Codes starting with cmnt_s are always blank. Fixed codes
			// take values from the owning client or from its schedule as of this CCP's start date.
			// Any other code reads the stored record with that code. Every client-based case looks
			// up Client.Get(Owner) from the cache.
			if(member.StartsWith("cmnt_s")) return "";
			object value = null;
			switch(member)
			{
			case "smi": value = this.get(member); break;
			case "symp": value = this.get(member); break;
			// "l1" and "l2" give the owner's "Last, First" name and trimmed Medicaid value.
			case "l1": value = Client.Get(Owner).FullName; break;
			case "l2": value = Client.Get(Owner).Medicaid; break;
			case "l5":
				// Uses the schedule found with extended lookup for this CCP's start date. An empty
				// string is returned when there is none.
				Schedule s = Schedule.ItemOnDate(this.Date.Date, Client.Get(Owner).Profile,true);
				value = s==null ? "" : s.TimesPerDay(Client.Get(Owner));
				break;
			case "l6":
				Schedule s1 = (Schedule.ItemOnDate(this.Date.Date, Client.Get(Owner).Profile,true));
				value = s1==null ? "" : s1.DaysPerWeek;
				break;
			case "l7":
				Schedule s2 = Schedule.ItemOnDate(this.Date.Date, Client.Get(Owner).Profile,true);
				value = s2==null? "" : s2.DurationsPerDay(Client.Get(Owner));
				break;
			case "l8":
				Schedule s3 = (Schedule.ItemOnDate(this.Date.Date, Client.Get(Owner).Profile,true));
				uint v = s3==null ? 0: s3.UnitsPerWeek;
				// The step length comes from the owner's default unit on the CCP start date.
				TimeSpan ts = Common.StepType.Steps[Client.Get(Owner).DefaultUnit(this.Date.Date)].Time;
				TimeSpan tsp = new TimeSpan(ts.Ticks*v);
				// Weekly units times the step length. With 10 units and a 15-minute step, that is
				// 150 minutes passed to DTime.ToTime, followed by "hr (10U)". Zero units give an
				// empty string.
				value = v==0? "" : DTime.ToTime(tsp)+"hr ("+v+"U)";
				break;
			case "l9_1": value = DTime.ToMMddyyyy(this.Date,"/"); break;
			case "l9_2": value = DTime.ToMMddyyyy(this.DateTo,"/"); break;
			case "l10": value = DTime.ToMMddyyyy(Client.Get(Owner).EnrollDate(this.Date.Date,true),"/"); break;
			// "l11" and "l14" always yield null.
			case "l11": break;
			case "lst12":
				List<string> l = new List<string>();
				// Diagnosis codes are looked up without the extended fallback, each shown as "code
				// - text".
				List<KeyValuePair<string, string>> list = Client.Get(Owner).ICDCodes(this.Date.Date, false);
				foreach(KeyValuePair<string,string> s_ in list) l.Add(string.Format("{0} - {1}",s_.Key, s_.Value));
				value = l.ToArray();
				break;
			case "l13": value = "see Medication Profile"; break;
			case "l14": break;
			default:
				// Any other code reads the stored record. Null when there is none.
				DataRecord r = Record(member);
				value = r==null ? null : r.AsObject;
				break;
			}
			return value;
		}
		
		public CCP Copy(bool withID)
		{
			CCP ccp = new CCP();
			// records_ starts null, so the first AddRecord inside CopyFrom loads records for the
			// copy's current Id from the database. The copied records then replace those with the
			// same code. With withID, that Id is the source's id.
			ccp.CopyFrom(this, withID ? null : "id");
			if(! withID)
			{
				// Reading Records here uses the already-initialised dictionary.
				foreach(DataRecord rec in ccp.Records.Values)
				{
					rec.Id = 0;
					rec.Owner = 0;
				}
			}
			return ccp;
		}

		protected override string DBTable(){return "client_ccp";}
		//---------------------------
		protected override string f_owner{get{return "client";}}
		//----------------------------------
		private DataRecord.CodeDict_t records_ = null;

		public void CopyFrom(CCP plan, string exclude = null)
		{
			// Copies the source's stored values, skipping the field named by exclude, then copies
			// each record.
			copy(plan.DbValues, DbValues, exclude);
			foreach(DataRecord r in plan.Records.Values)
			{
				AddRecord(r.Copy());
			}
		}

		public CCP(){}

		public CCP(Client c)
		{
			// Only the owner is set, and the rest of the plan stays empty.
			this.Owner = c.Id;
		}

		
		public bool LoadRecords(IDbConnection conn, IDbTransaction tran)
		{
			// Assumes records_ is not null. InitRecords creates the dictionary before calling this
			// method.
			records_.Clear();
			bool ok = CCPRecordManager.Manager.Load(Id, conn, records_);
			return ok;
		}

		//-------------------------
		public static bool Load(Client cl, IDbConnection conn)
		{
			// Replaces only this client's CCP items. Other item types in its Profile stay
			// untouched.
			cl.Profile.ClearItems(typeof(CCP));
			List_t list = new List_t();
			
			// The client id is a uint, so it is concatenated as a number.
			bool ok = LoadList(
				DB.Select("select * from client_ccp where client = "+cl.Id,conn), list, new Factory());
			if(ok)
			{
				foreach(CCP ccp in list)
				{
					cl.Profile.AddItem(ccp);
				}
			}
			return ok;
		}

		public static bool Load(IDbConnection conn, IDbTransaction tran)
		{
			List_t list = new List_t();
			bool ok = LoadList(
				SqlMacros.QueryCommand("select * from client_ccp",conn,tran), list, new Factory());
			if(ok)
			{
				foreach(CCP p in list)
				{
					// Plans whose owner is not cached are dropped.
					Client c = Client.Get(p.Owner);
					if(c != null)
					{
						c.Profile.AddItem(p);
					}
				}
			}
			return ok;
		}
		//-------------------------
		public static CCP ItemOnDate(DateTime date, DataItemMultiStorage storage, bool extended)
		{
			// Latest plan starting on or before the date. With extended set and nothing found,
			// falls back to the first stored plan if it starts after the date.
			CCP ccp = null;
			List<DataItem> items = storage.GetItems(typeof(CCP));
			foreach(CCP s in items)
			{
				if(s.Date.Date > date) continue;
				if(ccp==null || ccp.Date.Date <= s.Date.Date) ccp = s;
			}
			// The fallback checks items[0] only.
			if(extended && ccp == null && items.Count > 0 && items[0].Date.Date > date) ccp = items[0] as CCP;
			return ccp;
		}
		
		//---------------------
		private void InitRecords()
		{
			// Records are fetched on first access, not when the plan is loaded.
			if(records_ == null)
			{
				records_ = new DataRecord.CodeDict_t();
				// The records come through a new DBUtils.OpenConnection and outside any
				// transaction.
				LoadRecords(DBUtils.OpenConnection, null);
			}
		}
		//------------------
		public void AddRecord(DataRecord rec)
		{
			InitRecords();
			if(rec!=null)
			{
				// Records are keyed by code, so adding a record with an existing code replaces it.
				records_[rec.Code] = rec;
			}
		}
		//----------------
		public void SetRecord(string code, object value)
		{
			InitRecords();
			// A missing code gets a new record, built with an empty first argument, before the
			// value is set.
			if( ! records_.ContainsKey(code) ) records_[code] = new DataRecord("", code);
			records_[code].AsObject = value;
		}
		//------------------------
		public DataRecord Record(string code)
		{
			InitRecords();
			return records_.ContainsKey(code) ? records_[code] : null;
		}
		//-----------------
		public string RecordValue(string code)
		{
			DataRecord r = Record(code);
			// Empty string when the code has no record.
			return r==null ? "" : r.Value;
		}
		//----------------
		public DataRecord.CodeDict_t Records
		{
			get 
			{
				// Reading Records triggers the lazy load.
				InitRecords();
				return records_;
			}
		}
		
		//---------------------------
		public class Factory : Sql.Factory<DataItem>
		{
			public override DataItem Create(IDataReader r)
			{
				CCP p = new CCP();
				return p.Read(r) ? p : null;
			}
			public override Common.DataItem Create()
			{
				return new CCP();
			}
		}

	}
	//----------------------------------------------------
	public class Schedule : DataItem
	{
		//------
		public override string ToXML(string tag, string fields = null)
		{
			// Same XML layout as MedProfile, with schedule lines written as <record> elements.
			string xml = "<"+tag+" id='"+this.Id+"'><root>"+Convert.ToBase64String(CMN.Utils.PackRecord(DbValues,null))+"</root>";
			foreach (Line r in Lines)
			{
				xml += "\n"+r.ToXML("record",null);
			}
			xml+="</"+tag+">";
			return xml;
		}
		//------
		public override bool FromXML(System.Xml.XmlTextReader reader, ref string err)
		{
			try
			{
				id_ = Convert.ToUInt32(reader.GetAttribute("id"));
				string top = reader.Name;
				bool ok = true;
				// Reads until the matching end tag. Parsed lines are appended to Lines, and a
				// failure stops the loop.
				while(reader.Read() && ok)
				{
					if(reader.Name == top && reader.NodeType == System.Xml.XmlNodeType.EndElement)
					{
						break;
					}
					if(reader.Name == "record")
					{
						Line r = new Line();
						ok = r.FromXML(reader, ref err);
						if(ok) Lines.Add(r);
					}
					else if(reader.Name == "root")
					{
						ok = CMN.Utils.UnpackRecord(DbValues,Convert.FromBase64String(reader.ReadString()));
					}
				}
				return ok;
			}
			catch(Exception e)
			{
				err = e.Message;
			}
			return false;
		}
		//---------------
		public DTime FirstDay
		{
			get
			{
				DTime d = null;
				// Returns the first of the seven days from the schedule's start date that has any
				// units, or null when none of them has units.
				for(int i=0; i<7; i++)
				{
					DateTime dt = Date.Date.AddDays(i);
					// For example, with a Saturday start and lines marked only on Monday: i=1 is
					// Sunday with no units, and i=2 is Monday, which is returned.
					if(TotalUnits(dt) != 0)
					{
						d = new DTime(dt);
						break;
					}
				}
				return d;
			}
		}
		//---------------
		public override uint GetHistoryType()
		{
			return (uint)History.Types.Schedule;
		}
		//-------
		public override int GetHistoryRefValue()
		{
			return (int)Owner;
		}
		//--------------------
		public string TimesPerDay(Client c)
		{
			// For each weekday marked 'H' on a line with a nonzero length, collects that line's
			// nonblank Interval. The result reads "Day - interval + interval" per day, joined by "
			// ; ".
			Dictionary<int, List<string>> dict = new Dictionary<int, List<string>>();
			foreach(Line line in lines_)
			{
				if(line.TotalLength != 0)
				{
					for(int i=0; i<7; i++)
					{
						// Weekday indexes follow DayOfWeek numbering, with 0 for Sunday, as
						// Line.TotalUnits also does.
						if(line.WeekPlan(i) == 'H')
						{
							if(!dict.ContainsKey(i))dict[i] = new List<string>();
							string s = line.Interval;
							if(s.Length > 0)
							{
								dict[i].Add(s);
							}
						}
					}
				}
			}
			List<string> list = new List<string>();
			foreach(int i in dict.Keys)
			{
				// A marked day whose lines all have blank intervals still appears, with nothing
				// after the dash.
				list.Add(DTime.WeekDayNames3[i]+" - "+string.Join(" + ", dict[i].ToArray()));
			}
			return string.Join(" ; ", list.ToArray());
		}
		//----------------
		public string DurationsPerDay(Client c)
		{
			Dictionary<int, List<string>> dict = new Dictionary<int, List<string>>();
			
			foreach(Line line in lines_)
			{
				if(line.TotalLength != 0)
				{
					for(int i=0; i<7; i++)
					{
						if(line.WeekPlan(i) == 'H')
						{
							// Length as time is TotalLength multiplied by the ticks of the
							// client's default step on the schedule start date. If the step were
							// one hour, 4 units would show as 4 hours and "(4U)".
							string s =DTime.ToTime(new TimeSpan((long)line.TotalLength * Common.StepType.Steps[c.DefaultUnit(Date.Date)].Time.Ticks))+"hr";
							string us = line.TotalLength+"U";
							if(!dict.ContainsKey(i))
							{
								dict[i] = new List<string>();
							}
							dict[i].Add(s+" ("+us+")");
						}
					}
				}
			}
			List<string> list = new List<string>();
			foreach(int i in dict.Keys)
			{
				list.Add(DTime.WeekDayNames3[i]+" - "+string.Join(" + ", dict[i].ToArray()));
			}
			return string.Join(" ; ", list.ToArray());
		}
		//----------------
		public string DurationsPerWeek(Client c)
		{
			// One entry per line with units, in the form "(Mon, Wed) X time", joined by " | ".
			List<string> list = new List<string>();
			string rv = "";
			foreach(Line line in lines_)
			{
				if(line.TotalLength != 0)
				{
					List<string> l = new List<string>();
					
					for(int i=0; i<7; i++)
					{
						if(line.WeekPlan(i) == 'H')
						{
							l.Add(DTime.WeekDayNames3[i]);
						}
					}
					if(l.Count > 0)
					{
						// Lines with a length but no marked days are left out.
						list.Add("("+string.Join(", ",l.ToArray())+") X "
						         +DTime.ToTime(new TimeSpan((long)line.TotalLength * Common.StepType.Steps[c.DefaultUnit(Date.Date)].Time.Ticks)));
					}
				}
			}
			rv = string.Join(" | ", list.ToArray());
			return rv;
		}
		//-------------------
		public string DaysPerWeek
		{
			get
			{
				// Counts distinct marked weekdays across all lines, in the order they are first
				// seen. Three days give "3 day(s) per week (Mon,Wed,Fri)".
				List<DayOfWeek> days = new List<DayOfWeek>();
				List<string> list = new List<string>();
				string rv = "";
				foreach(Line line in lines_)
				{
					if(line.TotalLength != 0)
					{
						for(int i=0; i<7; i++)
						{
							// A day marked on several lines is counted once.
							if(line.WeekPlan(i) == 'H' && !days.Contains((DayOfWeek)i))
							{
								days.Add((DayOfWeek)i);
								list.Add(DTime.WeekDayNames3[i]);
							}
						}
					}
				}
				// The day count is always written, even as 0 with empty brackets.
				rv = days.Count+" day(s) per week ("+string.Join(",", list.ToArray())+")";
				return rv;
			}
		}
		//----------------
		public uint UnitsPerWeek
		{
			get
			{
				// Each line adds its length once for every marked day. A 4-unit line on Mon, Wed
				// and Fri plus a 2-unit line on Sat gives 4*3 + 2 = 14.
				uint sum = 0;
				foreach(Line line in lines_)
				{
					if(line.TotalLength != 0)
					{
						for(int i=0; i<7; i++)
						{
							if(line.WeekPlan(i) == 'H')
							{
								// The sum is a uint and is not range-checked.
								sum += line.TotalLength;
							}
						}
					}
				}
				return sum;
			}
		}
		//-------------
		public uint TotalUnits(DateTime date)
		{
			uint sum = 0;
			foreach(Line line in lines_)
			{
				if(line.TotalLength != 0)
				{
					// Only lines marked on the date's weekday add their length.
					sum += line.TotalUnits(date);
				}
			}
			return sum;
		}
		//----------
		public Schedule Copy()
		{
			// Copies the stored values and each line.
			Schedule r = new Schedule();
			copy(this.DbValues, r.DbValues);
			foreach(Line line in Lines)
			{
				// Line.Copy keeps the old schedule reference. The Lines getter on r relinks the
				// lines to r the next time it is read.
				r.Lines.Add(line.Copy());
			}
			return r;
		}

		//---------------------------
		protected override string DBTable(){return "client_schedule";}
		//---------------------------
		protected override string f_owner{get{return "client";}}
		//----------------------------------
		private BaseObject<Line>.List_t lines_ = new BaseObject<Line>.List_t();

		public Schedule(){}

		//----------------------------------
		public static bool Load(IDbConnection conn, IDbTransaction tran)
		{
			// Lines are loaded first and grouped by schedule id. Schedules of cached clients are
			// then attached with their lines, and finally every client's end dates are recomputed.
			Dictionary<uint, Sql.BaseObject<Line>.List_t> dict = new Dictionary<uint, BaseObject<Line>.List_t>();
			bool ok = Line.Load(conn, dict);
			if(ok)
			{
				List_t list = new List_t();
				ok = LoadList(
					SqlMacros.QueryCommand("select * from client_schedule",conn,tran), list, new Factory());
				if(ok)
				{
					foreach(Schedule s in list)
					{
						Client c = Client.Get(s.Owner);
						if(c != null)
						{
							c.Profile.AddItem(s);
							// Lines keep the owner and sort order from the query.
							if(dict.ContainsKey(s.Id))
							{
								s.Lines.AddRange(dict[s.Id]);
							}
							// Links each line back to its schedule, because Interval needs the
							// schedule to find the client.
							foreach(Line l in s.Lines) l.Schedule = s;
						}
						
					}
				}
				// AdjustSchedule runs for every cached client after all schedules are in place, so
				// DateTo values depend on a full load.
				foreach(Client c in Client.AllClients()) c.AdjustSchedule();
			}
			return ok;
		}
		//--------------
		public static List_t ItemsOnDate(DateTime from, DateTime to, DataItemMultiStorage storage)
		{
			List_t list = new List_t();
			// A null item list from storage gives an empty result.
			List<DataItem> items = storage.GetItems(typeof(Schedule));
			if(items != null)
			{
				foreach(Schedule s in items)
				{
					// The range test is done by each schedule's ActiveOnDate.
					if(s.ActiveOnDate(from, to))list.Add(s);
				}
			}
			return list;
		}
//-------------
		public static Schedule ItemOnDate(DateTime date, DataItemMultiStorage storage)
		{
			return ItemOnDate(date, storage, false);
		}
		//------------
		public static Schedule ItemOnDate(DateTime date, DataItemMultiStorage storage, bool extended)
		{
			// Among the schedules the storage reports active on the date, the latest start wins.
			Schedule d = null;
			List<DataItem> items = storage.ActiveOnDate(date, typeof(Schedule));
			if(items != null)
			{
				foreach(Schedule c in items)
				{
					// Because of <=, a later item in storage order with the same start wins.
					if(d==null ||  d.Date.Date <= c.Date.Date) d = c;
				}
			}
			if(extended && d == null)
			{
				items = storage.GetItems(typeof(Schedule));
				// The extended fallback takes the first stored schedule whatever its dates.
				if(items != null && items.Count > 0) d = items[0] as Schedule;
			}
			return d;
		}

		//--------------
		public BaseObject<Line>.List_t Lines
		{
			get
			{
				// Each read relinks every line to this schedule, so lines added directly to the
				// list get their link on the next read.
				foreach(Line l in lines_)l.Schedule = this;
				return lines_;
			}
		}
		//-------------------------
		public class Line : IdObject<Line>
		{
			public enum MonthLimitType
			{
				/// <summary>
				/// The numeric values 0 to 6 match the keys of mltInfo_.
				/// </summary>
				All, One, OneFirst, OneLast, Two, Two13, Two24
			};
			//-------------
			private static void init_mlt()
			{
				// Built once. Each enum value maps to a label used in Text and ShortText, and All
				// maps to an empty label, which adds nothing.
				if(mltInfo_ == null)
				{
					mltInfo_ = new DBItem<DataModel.DictItem>.Dict_t();
					mltInfo_.Add(0, DataModel.DictItem.Special(0,""));
					mltInfo_.Add(1, DataModel.DictItem.Special(1,"One"));
					mltInfo_.Add(2, DataModel.DictItem.Special(2,"First"));
					mltInfo_.Add(3, DataModel.DictItem.Special(3,"Last"));
					mltInfo_.Add(4, DataModel.DictItem.Special(4,"Two"));
					mltInfo_.Add(5, DataModel.DictItem.Special(5,"First, Third"));
					mltInfo_.Add(6, DataModel.DictItem.Special(6,"Second, Forth"));
					
				}
			}
			private static DBItem<DataModel.DictItem>.Dict_t mltInfo_ = null;
			//-------------
			public static DataModel.DictItem MonthLimit(MonthLimitType type)
			{
				init_mlt();
				// The stored monthlimit value is used as a key into this table.
				return mltInfo_[(uint)type];
			}
			//----------------
			public MonthLimitType MLT
			{
				get
				{
					// A missing monthlimit value reads as 0, which is All.
					uint v = getUInt("monthlimit", 0);
					return (MonthLimitType)v;
				}
			}

			//----------------
			public override uint GetHistoryType()
			{
				return (uint)History.Types.ScheduleLine;
			}
			
			//-----------------------------
			public static bool DeleteLines(uint owner, IDbConnection conn, IDbTransaction tran, ref string err)
			{
				// Owner 0 means an unsaved schedule, so there is nothing to delete and the result
				// is success.
				if(owner == 0)return true;
				string cmd = "delete from client_schedule_lines where owner = "+owner;
				// Any non-negative row count, including 0, counts as success.
				return DeleteRows(SqlMacros.QueryCommand(cmd, conn, tran), ref err) >= 0;
			}
			//---------------
			public uint TotalUnits(DateTime date)
			{
				// Units count only when the date's weekday is marked 'H'.
				int wDay = (int)date.DayOfWeek;
				if(WeekPlan(wDay) == 'H')
				{
					return TotalLength;
				}
				return 0;
			}
			//-------------------------
			protected override string DBTable(){return "client_schedule_lines";}
			//------------------------
			public Line Copy()
			{
				Line r = new Line();
				copy(this.DbValues, r.DbValues);
				// The copy shares the source's schedule reference.
				r.schedule_ = schedule_;
				return r;
			}
			//----------
			public string ShortText(Client c, DateTime date)
			{
				// Fixed-width line: the code and colon padded to 5 characters, then the days and
				// month-limit label padded to 35, then nine spaces, then the length as time.
				string s = Code+":";
				// A code of "A" gives "A:" padded to "A:   ". Longer codes are not cut.
				if(s.Length < 5)
				{
					s+=new string(' ', (5-s.Length));
				}
				List<string> list = new List<string>();
				for(int i=0; i<7; i++)
				{
					if(WeekPlan(i) == 'H')
					{
						list.Add(DTime.WeekDayNames3[i]);
					}
				}
				string days = string.Join(",", list.ToArray());
				// Only non-empty labels are shown, in brackets after the days.
				string mlt = MonthLimit(MLT).Name;
				if(mlt.Length > 0)
				{
					days += " ("+mlt+")";
				}
				if(days.Length < 35)
				{
					days+= new string(' ', 35 - days.Length);
				}
				s += days;
				s+="         ";
				// The time uses the client's default step on the given date, not the schedule's
				// start date.
				s+= DTime.ToTime(new TimeSpan((long)TotalLength * Common.StepType.Steps[c.DefaultUnit(date)].Time.Ticks));
				return s;
			}
			//----------
			public string WeekDays
			{
				get
				{
					string s = "";
					List<string> list = new List<string>();
					for(int i=0; i<7; i++)
					{
						if(WeekPlan(i) == 'H')
						{
							list.Add(DTime.WeekDayNames3[i]);
						}
					}
					s = string.Join(",", list.ToArray());
					return s;
				}
			}

			public string Text
			{
				get
				{
					string s = Code+":";
					// Same layout as ShortText, but shows the unit count and the interval instead
					// of a time.
					if(s.Length < 5) s+=new string(' ', (5-s.Length));
					List<string> list = new List<string>();
					for(int i=0; i<7; i++)
					{
						if(WeekPlan(i) == 'H')
						{
							list.Add(DTime.WeekDayNames3[i]);
						}
					}
					string days = string.Join(",", list.ToArray());
					string mlt = MonthLimit(MLT).Name;
					if(mlt.Length > 0)
					{
						days += " ("+mlt+")";
					}
					if(days.Length < 35) days+= new string(' ', 35 - days.Length);
					s += days;
					// For example, 4 units appear as "4U" after nine spaces.
					s+="         "+TotalLength.ToString()+"U";
					string iv = Interval;
					if(iv.Length > 0)
					{
						s+="         "+iv;
					}
					return s;
				}
			}
			//------------
			public string Interval
			{
				get
				{
					// A zero start time, which includes a start at exactly midnight, is treated as
					// unset and gives an empty interval.
					if(Start == TimeSpan.Zero) return "";
					string s = DTime.ToPM_AM_Time(Start);
					if(schedule_ != null)
					{
						Client c = Client.Get(schedule_.Owner);
						if(c != null)
						{
							// The end time is added only when the line is linked to a schedule
							// whose owner is cached. With a 9:00 start, 2 units and a one-hour
							// step, the line shows 9:00 to 11:00 in PM/AM form.
							TimeSpan ts = new TimeSpan(Common.StepType.Steps[c.DefaultUnit(schedule_.Date.Date)].Time.Ticks*TotalLength);
							s+= " - "+DTime.ToPM_AM_Time(Start+ts);
						}
					}
					return s;
				}
			}
			//-----------------------
			public uint TotalLength
			{
				get
				{
					// A missing length reads as 0, and lines of length 0 are skipped by the
					// schedule totals.
					return getUInt("totallen", 0);
				}
			}
			//-----------------------
			public string Code
			{
				get{return getString("code");}
			}
			//-----------------------
			public char WeekPlan(int day)
			{
				// One character per weekday from Sunday (index 0). 'H' marks a day.
				string s = getString("weekplan");
				// A plan shorter than seven characters is replaced by seven spaces, so no day is
				// marked. Characters after the seventh are ignored.
				if(s.Length < 7) s = new string(' ', 7);
				return s[day];
			}
			//----------------
			public int DaysCount
			{
				get
				{
					// Counts every non-space character of the whole plan, not only 'H' marks.
					string s = getString("weekplan");
					s = s.Replace(" ","");
					return s.Length;
				}
			}

			private Schedule schedule_ = null;
			

			public Schedule Schedule
			{
				get { return schedule_; }
				set { schedule_ = value; }
			}
			//-----------------------------
			public Line(string weekplan, uint totallen, string code, DateTime d, Schedule schedule, MonthLimitType mlt)
			{
				// Builds an unsaved line with employee 0. Start later reads only the time of day
				// from d.
				schedule_ = schedule;
				set("totallen", totallen);
				set("monthlimit",(uint)mlt);
				set("start", new DTime(d));
				set("weekplan", weekplan);
				set("employee", 0);
				set("code", code);
			}
			//-----------------------
			public TimeSpan Start
			{
				get
				{
					DTime t = getDate("start");
					return t==null ? TimeSpan.Zero : t.Value.TimeOfDay;
				}
			}
			//-----------------------
			public Line(){}
			//----------------------------------
			public static bool Load(IDbConnection conn, Dictionary<uint, BaseObject<Line>.List_t> lines)
			{
				// Clears the caller's dictionary first, so a failed load leaves it empty.
				lines.Clear();
				List_t list = new List_t();
				// Ordering by owner and sort keeps each schedule's lines in sort order.
				bool ok = LoadList(
					SqlMacros.QueryCommand("select * from client_schedule_lines order by owner,sort",conn), list);
				if(ok)
				{
					foreach(Line l in list)
					{
						uint id = l.getUInt("owner");
						// Groups the lines by the owning schedule's id, read from the owner
						// column.
						if(!lines.ContainsKey(id)) lines[id] = new List_t();
						lines[id].Add(l);
					}
				}
				return ok;
			}

		};
		//---------------------------
		public class Factory : Sql.Factory<DataItem>
		{
			public override DataItem Create(IDataReader r)
			{
				// Returns null for a row that Read rejects.
				Schedule p = new Schedule();
				return p.Read(r) ? p : null;
			}
			public override Common.DataItem Create()
			{
				return new Schedule();
			}
		}
	}
}
