/*
 * Keeps one in-memory copy of each employee, loaded from the employees table joined to personnel
 * and application data, and answers lookups, name-ordered browsing and active/inactive queries
 * from that copy. The static dictionary is filled lazily on first use. LoadEmployees refills it,
 * then attaches enrollment state items to each employee's Profile and expired values to its
 * ExpiredValues, so the date-based activity checks only work after that load. Updates write a
 * column to the database, then mirror the new value on the object and add a history record. Nested
 * types load the language table, the expired-value formats and the enrollment items that feed
 * these checks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Sql;
using CMN;
using Common;

    /// <summary>
    /// Row-backed object: each property reads a loaded column by name through getDate, getUInt,
    /// getBool or getString. Profile and ExpiredValues are filled separately during LoadEmployees.
    /// </summary>
    public class Employee : Sql.IdObject<Employee>
    {
        public DTime ApplicationDate { get { return getDate("application");  } }

        public DTime TrainingDate { get { return getDate("training_date");  } }
        public uint TrainingId { get { return getUInt("training");  } }

        public string TrainingDateInfo { get { return DTime.ToMMddyyyy(TrainingDate, "/"); } }
        /// <summary>
        /// Any non-zero training id counts as done. Zero, meaning no training on the application
        /// row, gives an empty string.
        /// </summary>
        public string TrainingInfo { get { return TrainingId > 0 ? "DONE" : ""; } }

        public bool IsSupervisor { get { return getBool("supervisory_visit"); } }
        public bool IsSELRABEXWorker { get { return getBool("selrabex_visit"); } }
        public string MapAddress { get { return getString("mapaddress"); } }

        /// <summary>
        /// Builds a dictionary keyed by FullName, then sorts the keys with the default string
        /// comparison, so the result is ordered by "LastName, FirstName". Two employees with the
        /// same FullName collapse to one entry, and the one later in the input wins.
        /// </summary>
        public static BaseObject<Employee>.List_t NameOrdered(BaseObject<Employee>.List_t list)
        {
            Dictionary<string, Employee> dict = new Dictionary<string, Employee>();
            foreach (Employee c in list)
            {
                dict[c.FullName] = c;
            }
            List<string> keys = new List<string>(dict.Keys);
            keys.Sort();
            BaseObject<Employee>.List_t ordlist = new BaseObject<Employee>.List_t();

            foreach (string key in keys)
                ordlist.Add(dict[key]);

            return ordlist;
        }

        /// <summary>
        /// Returns the id of the next employee, in name order, among those active between today and
        /// 30 days ahead. Get and ActiveEmployees read the same cache, so the object looked up here
        /// is the one held in the list.
        /// </summary>
        public static uint NextActive(uint id)
        {
            Employee c = Get(id);

            if (c == null)
                return 0;

            BaseObject<Employee>.List_t list = NameOrdered(ActiveEmployees(DateTime.Now.Date, DateTime.Now.Date.AddDays(30)));

            // An employee who is cached but not in the active list gets -1 here, so the check
            // below passes and the first active employee's id is returned.
            int pos = list.IndexOf(c);

            // Covers the last position and an empty list. With Count 0 the bound is -1, and pos -1
            // satisfies it, so 0 is returned.
            if (pos >= list.Count -1)
                return 0;

            return list[pos + 1].Id;
        }

        /// <summary>
        /// Mirror of NextActive. It gives the preceding employee in name order, or 0 for an unknown
        /// id, the first position or an employee missing from the list.
        /// </summary>
        public static uint PriorActive(uint id)
        {
            Employee c = Get(id);

            if (c == null)
                return 0;

            BaseObject<Employee>.List_t list = NameOrdered(ActiveEmployees(DateTime.Now.Date, DateTime.Now.Date.AddDays(30)));

            int pos = list.IndexOf(c);

            if (pos <= 0)
                return 0;

            return list[pos - 1].Id;
        }

        /// <summary>
        /// Cache keyed by Id. It stays null until Init or LoadEmployees creates it.
        /// </summary>
        static Dictionary<uint, Employee> employees_ = null;
        static Dictionary<uint, Employee> Employees
        {
            get
            {
                Init();
                return employees_;
            }
        }

        /// <summary>
        /// Loads at most once. The dictionary is created before LoadEmployees runs, so the
        /// Employees and Get calls made during the nested loads see a non-null cache and don't
        /// start a second load.
        /// </summary>
        static void Init()
        {
            if (employees_ == null)
            {
                employees_ = new Dictionary<uint, Employee>();
                LoadEmployees(DBUtils.OpenConnection);
            }
        }

        public uint PersonalId { get { return getUInt("personalId"); } }

        /// <summary>
        /// Copies name and SSN from personnel rows whose SSN is not yet in employees, leaving
        /// existing rows untouched. It does not touch the cache, so imported employees appear only
        /// after LoadEmployees runs again.
        /// </summary>
        public static bool ImportNewEmployees(IDbConnection conn)
        {
            string query = "insert into employees(lastname,firstname,ssn) select pe.lastname,pe.firstname,pe.ssn from personal__employees pe where not pe.ssn in (select ssn from employees)";

            return DB.ExecuteOnRowMessage(conn, query);
        }
        
        public static bool LoadEmployees(IDbConnection conn)
        {
            if (employees_ == null)
                employees_ = new Dictionary<uint,Employee>();

            // The cache is emptied before the query runs, so a failed query leaves it empty rather
            // than stale.
            employees_.Clear();
            List_t list = new List_t();

            // Personnel fields are left-joined on SSN, so an employee with no personnel record
            // still loads, with those columns empty. FirstName and LastName then fall back to the
            // "fn"/"ln" aliases. An employee whose joins give several rows (two department 3
            // applications, or two personnel records with its SSN) keeps the last row.
            String query =  "select e.id as personalId, a.date as application,a.training_date,a.training, e1.id,e1.ssn,e1.selrabex_visit,e1.supervisory_visit,e1.admin,e1.mapaddress,e.comment," +
            "e1.firstname as fn,e1.lastname as ln, e.firstname, e.lastname,e.midname,e.address,e.room,e.city,e.state,e.zip,e.phone1,e.phone2,e.phoneext1,e.phoneext2,e.birthday,e.county,e.sex,e.marital "+
            ",e.race,e.privInsurance,e.privPay,e.indigent,e.language,e.culture, e.EmName1,e.EmName2,e.EmPhone1H,e.EmPhone1W,e.EmPhone2H,e.EmPhone2W,e.EmRel1,e.EmRel2,e.EmPhoneExt1H,e.EmPhoneExt1W,e.EmPhoneExt2H,e.EmPhoneExt2W "+
            ",e.EmEmail1,e.EmEmail2,e.Email from employees e1 left outer join personal__employees e on e.ssn = e1.ssn left outer join personal__dep_application a on a.department=3 and a.employee=e.id order by e1.lastname,e1.firstname";


            bool res = LoadList(SqlMacros.QueryCommand(query,conn,null), list);
            if (res)
            {
                foreach (Employee child in list)
                {
                    employees_[child.Id] = child;
                }
            }
            // Enrollment items and expired values attach themselves through Employee.Get, so they
            // must load after the dictionary is filled. Each step runs only if every earlier one
            // succeeded, and the result is true only when all three succeed.
            res = res ? Employee.EnrollItem.Load(conn, null) : res; 
            res = res ? Employee.ExpiredValue.Load(conn, null) : res; 
            

            return res;
        }

        /// <summary>
        /// Replaces the cached object for that id. An employee with Id 0, one that Create has not
        /// yet inserted, is ignored.
        /// </summary>
        public static void Set(Employee e)
        {
            if (e.Id != 0)
            {
               Employees[e.Id] = e;
            }
        }

        /// <summary>
        /// The first call triggers the lazy load. Unknown ids give null.
        /// </summary>
        public static Employee Get(uint id )
        {
            return Employees.ContainsKey(id) ? Employees[id] : null;
        }

        /// <summary>
        /// An employee is included when enrolled on from, when enrolled on to, or when there is no
        /// state item on from but there is one on to. For example, someone discharged before from
        /// but enrolled again before to passes through the second test.
        /// </summary>
        public static List_t ActiveEmployees(DateTime from, DateTime to)
        {
            List_t res = new List_t();
            foreach (Employee c in Employees.Values)
            {
                Employee.EnrollItem fromItem = StateDataItem.ItemOnDate(from, c.Profile, typeof(Employee.EnrollItem)) as Employee.EnrollItem;
                Employee.EnrollItem toItem = StateDataItem.ItemOnDate(to, c.Profile, typeof(Employee.EnrollItem)) as Employee.EnrollItem;

                if ((fromItem != null && fromItem.State == (uint)CMN.Enrollment.Type.Enrolled) || (toItem != null && toItem.State == (uint)CMN.Enrollment.Type.Enrolled) || (fromItem == null && toItem != null))
                {
                    res.Add(c);
                }
            }
            return res;
        }

        /// <summary>
        /// Checks the date and the same day one month later, so someone whose enrollment begins
        /// within the coming month is already listed. AddMonths clamps the day, so Jan 31 checks
        /// Feb 28 or 29.
        /// </summary>
        public static List_t ActiveEmployees(DateTime date)
        {
            List_t res = new List_t();
            foreach (Employee c in Employees.Values)
            {
                if (c.Active(date) || c.Active(date.AddMonths(1)))
                {
                    res.Add(c);
                }
            }
            return res;
        }

        public static List_t ActiveEmployees()
        {
            Init();
            // Uses today's date without a time part, so the result matches the state items as of
            // midnight.
            return ActiveEmployees(System.DateTime.Now.Date);
        }

        /// <summary>
        /// Only the date itself is tested, not the month ahead. An employee enrolling next month
        /// therefore appears both here and in ActiveEmployees(date).
        /// </summary>
        public static List_t InactiveEmployees(DateTime date)
        {
            List_t res = new List_t();
            foreach (Employee c in Employees.Values)
            {
                if (!c.Active(date))
                {
                    res.Add(c);
                }
            }
            return res;
        }
        public static List_t InactiveEmployees()
        {
            return InactiveEmployees(DateTime.Now.Date);
        }
        /// <summary>
        /// Returns a new list, so callers can change it without affecting the cache. The order is
        /// the dictionary's enumeration order, not name order.
        /// </summary>
        public static List_t AllEmployees()
        {
            List_t res = new List_t();

            foreach (Employee c in Employees.Values)
                res.Add(c);

            return res;
        }
        /// <summary>
        /// A two-part "x.y" name is sent to the member object that getIMember returns for x. When
        /// there is no such object, or the name has more parts, the lookup falls through to the
        /// named cases and then to the raw column.
        /// </summary>
        public object getValue(string member)
        {
            string[] members = member.Split(new char[] { '.' });

            if (members.Length == 2)
            {
                IMembers t = getIMember(members[0]);
                if (t != null)
                {
                    return t.get(members[1]);
                }
            }

            // The computed members use today's date and the extended lookup. "langnames" turns the
            // stored language id list into names through Language.FromIdListNames.
            if (member == "EnrollDate")                
                return EnrollDate(DateTime.Now.Date,true);
            else if (member == "DischargeDate")
                return DischargeDate(DateTime.Now.Date,true);
            else if (member == "langnames")
                return Employee.Language.FromIdListNames(getString("language"));
            else
                return @get(member);
        }

        /// <summary>
        /// True only when the enrollment item that ItemOnDate gives for the date is in the Enrolled
        /// state. With no item, the employee counts as inactive.
        /// </summary>
        public bool Active(DateTime date)
        {
            Employee.EnrollItem item = StateDataItem.ItemOnDate(date, Profile, typeof(Employee.EnrollItem)) as Employee.EnrollItem;

            return item != null && item.State == (uint)CMN.Enrollment.Type.Enrolled;
        }

        static Employee()
        {
            InitFieldNames();            
        }

        public string EMail
        {
            get
            {
                return getString("Email");
            }
        }
        public string SSN 
        { 
            get 
            {
                return getString("ssn");
            }
        }

        /// <summary>
        /// Builds "LastName, FirstName" from the properties, including their fallbacks. NameOrdered
        /// uses this string as its sort key.
        /// </summary>
        public string FullName { get { return String.Format("{0}, {1}", LastName, FirstName); } }

        /// <summary>
        /// The training fields live outside the employees table and go to UpdateTraining, which
        /// writes no history record. Any other member is used as a column name of employees. The
        /// object is changed only after the update succeeds, and the result then depends on writing
        /// the history entry "member&lt;=&gt;value".
        /// </summary>
        public bool UpdateMember(IDbConnection conn, IDbTransaction tran, string member, object newValue, ref string err)
        {
            if (member == "training_date" || member == "training")
                return UpdateTraining(conn, tran, member, newValue, ref err);
            string query = String.Format("update employees set {0} = {1} where id = {2}", member, SqlMacros.SqlValue(newValue), id_);

            if (ExecuteOnRow(SqlMacros.QueryCommand(query, conn, tran), ref err))
            {
                set(member, newValue);
                return HistoryRecord.UpdateItem(conn, tran, ref err, id_, (uint)HistoryRecord.Record_t.UserRecord.Update, member+"<=>"+SqlMacros.SqlValue(newValue) , 0);
            }
            return false;            
        }

        /// <summary>
        /// The training date and training live on the department-3 application: a set training
        /// (non-zero) creates the initial training, dated the training date or today.
        /// </summary>
        bool UpdateTraining(IDbConnection conn, IDbTransaction tran, string member, object newValue, ref string err)
        {
            // Hands the date to Training.SetTrainingDate as a DTime. A value of another type
            // reaches it as null.
            if (member == "training_date")
            {
                if (!Training.SetTrainingDate(conn, tran, PersonalId, newValue as DTime, ref err))
                    return false;
            }
            else
            {
                uint training = 0;
                // A null value counts as 0. Clearing the training then stores id 0 without
                // creating a training row.
                if (Convert.ToUInt32(newValue ?? 0) != 0)
                {
                    // Dates the new training by the stored training date, or by today if none is
                    // set. A returned id of 0 means creation failed, and nothing more is written.
                    training = Training.CreateInitial(conn, tran, PersonalId, TrainingDate != null ? TrainingDate.Date : DateTime.Now.Date, ref err);
                    if (training == 0)
                        return false;
                }
                if (!Training.SetTrainingId(conn, tran, PersonalId, training, ref err))
                    return false;
                // The object keeps the id that was created, not the value passed in, so TrainingId
                // refers to the new training row.
                newValue = training;
            }
            set(member, newValue);
            return true;
        }

        /// <summary>
        /// Tells whether the employee was enrolled at any point in [from, to] by walking backwards
        /// through the state items. It looks at the item ItemOnDate gives for to: Enrolled returns
        /// true, a non-enrolled item dated on or before from returns false, and otherwise it
        /// repeats with to set to the day before that item. For example, with from on the 5th and a
        /// discharge item dated the 10th, the next call checks the 9th. No item at all gives false.
        /// </summary>
        public bool IsActive(DateTime from, DateTime to)
        {
            EnrollItem item = StateDataItem.ItemOnDate(to, Profile, typeof(EnrollItem)) as EnrollItem;
            if (item != null)
            {
                if (item.State == (uint)CMN.Enrollment.Type.Enrolled)
                {
                    return true;
                }
                else if (from >= item.Date.Date)
                {
                    return false;
                }
                else
                {
                    return IsActive(from, item.Date.Date.AddDays(-1));
                }
            }
            return false;
        }

        /// <summary>
        /// Inserts only an employee not yet stored (id 0), writing first and last name and taking
        /// LAST_INSERT_ID as the new id. It then writes a create history record. The result is
        /// false when an id already exists, the insert fails or an exception is caught, and the
        /// exception message is put in front of err. The cache is not changed, so the caller must
        /// call Set.
        /// </summary>
        public bool Create(IDbConnection conn, IDbTransaction tran, ref string err)
        {
            if (id_ == 0)
            {
                try
                {
                    string query = "insert into employees(firstname,lastname) values({0},{1});SELECT LAST_INSERT_ID();";
                    long nameid = 0;

                    IDbCommand cmd = SqlMacros.QueryCommand(String.Format(query, SqlMacros.SqlValue(FirstName), SqlMacros.SqlValue(LastName)), conn, tran);

                    if (InsertRow(cmd, ref nameid, ref err))
                    {
                        id_ = (uint)nameid;
                        return HistoryRecord.UpdateItem(conn, tran, ref err, id_, (uint)HistoryRecord.Record_t.UserRecord.Create, String.Format("firstname<=>{0}<;>lastname<=>{1}", SqlMacros.SqlValue(FirstName), SqlMacros.SqlValue(LastName)), 0);
                    }

                }
                catch (Exception e)
                {
                    err = "Error: " + e.Message + "\n" + err;
                }
            }

            return false;
        }

        static void InitFieldNames()
        {
        }

        public string FullAddress
        {
            get
            {
                // Format is "address, city state zip", with no comma between city and state,
                // unlike the map address built in InitMembers.
                return String.Format("{0}, {1} {2} {3}", getString("address"), getString("city"), getString("state"), getString("zip"));
            }
        }


        /// <summary>
        /// Fills mapaddress only when it is empty and always returns true. Spaces, commas and
        /// periods are trimmed from the ends of street and city so the added separators don't
        /// double. For example, "12 Main St.," and "Town" give "12 Main St, Town, ST 12345".
        /// </summary>
        public override bool InitMembers(IDbConnection conn, IDbTransaction tran)
        {
            if (getString("mapaddress") == "")
            {
                string addr = getString("address");
                string city = getString("city");
                string state = getString("state");
                string zip = getString("zip");

                addr = addr.Trim(new char[] { ' ', ',', '.' });
                city = city.Trim(new char[] { ' ', ',', '.' });
                
                String addr1 = addr + ", " + city + ", " + state + " " + zip;
                set("mapaddress", addr1);
            }
            return true;
        }

        /// <summary>
        /// Looks the race id up in Race.Items. The result is empty when the column is null or the
        /// id has no entry.
        /// </summary>
        public string RaceName
        {
            get
            {
                string s = "";
                object o = get("race");
                if (o != null)
                {
                    DataModel.DictItem dI = DataModel.DictItem.FindItem(Convert.ToUInt32(o), Race.Items);
                    if (dI != null)
                    {
                        s = dI.Name;
                    }
                }
                return s;
            }
        }

        /// <summary>
        /// Same lookup as RaceName, but against Race.ShortItems.
        /// </summary>
        public string RaceShortName
        {
            get
            {
                string s = "";
                object o = get("race");
                if (o != null)
                {
                    DataModel.DictItem dI = DataModel.DictItem.FindItem(Convert.ToUInt32(o), Race.ShortItems);
                    if (dI != null)
                    {
                        s = dI.Name;
                    }
                }
                return s;
            }
        }

        public int AgeOnDate(DateTime dt)
        {
            return DTime.AgeOn(dt, get("DBirth") as DTime);
        }
        /// <summary>
        /// Same lookup pattern against County.Items, with an empty string for a missing column or
        /// an unknown id.
        /// </summary>
        public string CountyName
        {
            get
            {
                string s = "";
                object o = get("County");
                if (o != null)
                {
                    DataModel.DictItem dI = DataModel.DictItem.FindItem(Convert.ToUInt32(o), County.Items);
                    if (dI != null)
                    {
                        s = dI.Name;
                    }
                }
                return s;
            }
        }

        /// <summary>
        /// Prefers the personnel record's name. When it is empty, for example when no personnel row
        /// shares the SSN, it uses the employees table's "fn" column prefixed with "-   ". The
        /// setter writes only "firstname".
        /// </summary>
        public string FirstName
        {
            get
            {
                string s = getString("firstname");
                if (s.Length == 0)
                    s = "-   " + getString("fn");
                    return s;
            }
            set
            {
                set("firstname", value);
            }
        }
        /// <summary>
        /// Same fallback as FirstName, using the "ln" column.
        /// </summary>
        public string LastName
        {
            get
            {
                string s = getString("lastname");
                if (s.Length == 0)
                    s = "-   " + getString("ln");
                return s;
            }
            set
            {
                set("lastname", value);
            }
        }
        /// <summary>
        /// Holds the EnrollItems that EnrollItem.Load attaches. Active, IsActive, EnrollDate and
        /// DischargeDate all read it, so a new or unloaded employee has no items and counts as
        /// inactive.
        /// </summary>
        public  DataItemMultiStorage Profile = new DataItemMultiStorage();
        /// <summary>
        /// Filled by ExpiredValue.Load, keyed by the value's type id.
        /// </summary>
        public ExpiredValueStorage ExpiredValues = new ExpiredValueStorage();

        public Employee(uint id)
        {
            id_ = id;
        }

        /// <summary>
        /// The names go through the property setters, and the id stays 0 until Create inserts the
        /// row.
        /// </summary>
        public Employee(string lastName, string firstName)
        {
            LastName = lastName;
            FirstName = firstName;
        }

        public Employee()
        {
        }

        public DTime EnrollDate()
        {
            return EnrollDate(System.DateTime.Now.Date, false);
        }

        /// <summary>
        /// Asks ItemOnDate for an item in the Enrolled state only, with the extended flag passed
        /// through. It returns that item's date, or null when there is none.
        /// </summary>
        public DTime EnrollDate(System.DateTime date, bool extended)
        {
            DataItem i = StateDataItem.ItemOnDate((uint)CMN.Enrollment.Type.Enrolled, date, Profile,  typeof(EnrollItem), extended);
            return i != null ? i.Date : null;
        }

        public DTime DischargeDate()
        {
            return DischargeDate(System.DateTime.Now.Date, false);
        }

        public DTime DischargeDate(System.DateTime date, bool extended)
        {
            // The first argument picks the state to look for: the latest enrollment or the latest
            // discharge. A discharge only counts when there is no enrollment or it is on or after
            // that enrollment, so a re-enrolled person has no discharge date.
            DataItem i = StateDataItem.ItemOnDate((uint)CMN.Enrollment.Type.Enrolled, date, Profile, typeof(EnrollItem), extended);
            DataItem d = StateDataItem.ItemOnDate((uint)CMN.Enrollment.Type.Discharged, date, Profile, typeof(EnrollItem), extended);

            // Because the test is <=, an enrollment and a discharge on the same day still give the
            // discharge date.
            return d != null && (i == null || i.Date.Date <= d.Date.Date) ? d.Date : null;
        }

        //prerequsited employee.profile

        static public bool LoadActiveEmployees(System.DateTime from, System.DateTime to, System.Data.IDbConnection conn, BaseObject<Employee>.List_t results)
        {
            results.Clear();
            
            // Replaces the contents of results with cached employees enrolled at any point in
            // [from, to], as IsActive decides. It reads only the cache and always returns true.
            foreach (Employee c in AllEmployees())
            {
                if (c.IsActive(from, to))
                {
                    results.Add(c);
                }
            }
            return true;
        }

        static public bool LoadActiveEmployees(System.DateTime day, System.Data.IDbConnection conn, BaseObject<Employee>.List_t results)
        {
            // Uses the same rule as ActiveEmployees(day): active on the day or one month later.
            results.Clear();

            results.AddRange(ActiveEmployees(day));
            
            return true;
        }

        /// <summary>
        /// Check lets every employee through when no cultures are listed. Otherwise the employee's
        /// culture id must be one of them.
        /// </summary>
        public class SearchFilter
        {
            public bool Check(Employee c)
            {                
                    if (cultures_.Count > 0 && !cultures_.Contains(c.getUInt("culture")))
                    {
                        return false;
                    }
              
                return true;
            }

            public List<uint> Cultures { get { return cultures_; } }
            List<uint> cultures_ = new List<uint>();
        }
        /// <summary>
        /// Lookup table for languages, loaded once from personal__languages and kept for the life
        /// of the process.
        /// </summary>
        public class Language : CMN.DBItem<Language>
        {
            static CMN.DBItem<Language>.Dict_t items_ = null;
            public string Name
            {
                get
                {
                    return getString("name");
                }
            }


            public static CMN.DBItem<Language>.Dict_t Items
            {
                get
                {
                    if (items_ == null)
                    {
                        items_ = new CMN.DBItem<Language>.Dict_t();

                        String query = "select * from personal__languages";
                        CMN.DBItem<Language>.LoadDict(SqlMacros.QueryCommand(query, DBUtils.OpenConnection, null), items_);
                    }
                    return items_;
                }
            }

            /// <summary>
            /// Splits on commas and spaces and drops empty pieces, so "1, 4" gives ids 1 and 4.
            /// Each id is turned into its name, and an empty string gives an empty array.
            /// </summary>
            public static string[] FromIdListNames(string ids)
            {
                List<string> langs = new List<string>();

                string[] list = ids.Split(new string[] { ",", " " }, StringSplitOptions.RemoveEmptyEntries);

                   foreach (string n in list)
                   {
                         langs.Add(Items[Convert.ToUInt32(n)].Name);
                   }

                return langs.ToArray();
            }

            /// <summary>
            /// Same parsing as FromIdListNames, but returns the language objects instead of their
            /// names.
            /// </summary>
            public static CMN.DBItem<Language>.List_t FromIdListItems(string ids)
            {
                CMN.DBItem<Language>.List_t langs = new CMN.DBItem<Language>.List_t();

                string[] list = ids.Split(new string[] { ",", " " }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string n in list)
                {
                    langs.Add(Items[Convert.ToUInt32(n)]);
                }

                return langs;
            }

        }
        /// <summary>
        /// One row of employee_expired_values. Load attaches it to its employee under its type id.
        /// </summary>
        public class ExpiredValue : IdObject<ExpiredValue>, IExpiredValue
        {
            protected override string DBTable()
            {
                return "employee_expired_values";
            }

            public ExpiredValue()
            {
            }

            /// <summary>
            /// A new value is dated today and recorded as made by the current user.
            /// </summary>
            public ExpiredValue(uint type, uint employee)
            {

                set("type", type);
                set("employee", employee);
                set("date", new DTime(DateTime.Now.Date));
                set("userrecord", User.Current.Id);
            }

            /// <summary>
            /// "date" returns the date without its time part. "expired" returns the computed
            /// Expires rather than the stored column.
            /// </summary>
            public object getValue(string member)
            {
                if (member == "date")
                    return new DTime(Date);
                else
                    if (member == "expired")
                        return Expires;
                    else
                        return @get(member);

            }

            /// <summary>
            /// Reads every row and attaches it to the cached employee. Rows whose employee is not
            /// in the cache are dropped.
            /// </summary>
            static public bool Load(System.Data.IDbConnection conn, System.Data.IDbTransaction tran)
            {
                BaseObject<ExpiredValue>.List_t list = new BaseObject<ExpiredValue>.List_t();
                bool res = LoadList<ExpiredValue>(SqlMacros.QueryCommand("select * from employee_expired_values", conn, tran), list);

                if (res)
                {
                    foreach (ExpiredValue value in list)
                    {
                        Employee employee = Employee.Get(value.EmployeeId);

                        if (employee != null)
                            employee.ExpiredValues.Add(value.TypeId, value);
                    }
                }

                return res;
            }  

            public uint EmployeeId { get { return getUInt("employee"); } }
            public uint TypeId { get { return getUInt("type"); } }
            public string Value { get { return getString("value"); } }
            public DateTime Date { get { return getDate("date").Date; } }
            /// <summary>
            /// Reads the format of this value's type from the lazily loaded ExpiredInfo table.
            /// </summary>
            public Employee.ExpiredInfo Info { get { return ExpiredInfo.Info[TypeId]; } }
            /// <summary>
            /// Null when the type has no expiry. A non-zero period counts months from Date, so a
            /// value dated Jan 15 with period 6 expires Jul 15. A period of 0 uses the stored
            /// "expired" date.
            /// </summary>
            public DTime Expires
            {
                get
                {
                    DTime v = null;

                    if (Info.HasExpire)
                    {
                        if (Info.ExpirePeriod != 0)
                        {
                            v = new DTime(Date.AddMonths((int)Info.ExpirePeriod));
                        }
                        else
                        {
                            v = getDate("expired");
                        }
                    }

                    return v;
                }                
            }
        }

        /// <summary>
        /// Format of one expired-value type: title, whether it has a value and an expiry, and the
        /// expiry period. It also builds the header and row layouts for showing these values as a
        /// table.
        /// </summary>
        public class ExpiredInfo: IdObject<ExpiredInfo>
        {
            static BaseObject<ExpiredInfo>.Dict_t info_ = null;
            /// <summary>
            /// Cell order matches RowFormat: Title, Value, Date, Expired.
            /// </summary>
            public static RowLayoutFormat HeaderRowFormat
            {
                get
                {
                    RowLayoutFormat header = new RowLayoutFormat();

                    CellLayoutFormat cell = new CellLayoutFormat();

                    cell.Text = "Title";
                    header.Cells.Add(cell);
                    cell = new CellLayoutFormat();

                    cell.Text = "Value";
                    header.Cells.Add(cell);
                    cell = new CellLayoutFormat();

                    cell.Text = "Date";
                    header.Cells.Add(cell);
                    cell = new CellLayoutFormat();

                    cell.Text = "Expired";
                    header.Cells.Add(cell);
                    return header;
                }
            }

            /// <summary>
            /// Always builds four cells so rows line up with the header. The value and expiry cells
            /// get no type or member when the type lacks them. Member names embed the type id, so
            /// type 7 gives "exval_7_date". The expiry cell is read-only when a period computes it,
            /// matching Expires.
            /// </summary>
            public RowLayoutFormat RowFormat
            {
                get
                {
                    RowLayoutFormat row = new RowLayoutFormat();

                    CellLayoutFormat cell = new CellLayoutFormat();

                    cell.Text = Title;
                    row.Cells.Add(cell);
                    cell = new CellLayoutFormat();

                    if (HasValue)
                    {
                        cell.Type = "text";
                        cell.Member = "exval_" + Id + "_value";
                    }

                    row.Cells.Add(cell);
                    cell = new CellLayoutFormat();

                    cell.Type = "date";
                    cell.Member = "exval_" + Id + "_date";
                    row.Cells.Add(cell);
                    cell = new CellLayoutFormat();

                    if (HasExpire)
                    {
                        cell.Type = "date";
                        cell.Member = "exval_" + Id + "_expired";
                        if (ExpirePeriod != 0)
                        {
                            cell.Style = "readonly";
                        }
                    }

                    row.Cells.Add(cell);

                    return row;
                }

            }
            

            public string Title { get { return getString("title"); } }
            public bool HasValue { get { return getBool("has_value"); } }
            public bool HasExpire { get { return getBool("has_expire"); } }
            /// <summary>
            /// 0 when the column is missing, which makes Expires use the expiry date entered by
            /// hand.
            /// </summary>
            public uint ExpirePeriod { get { return getUInt("expire_period",0); } }

            public ExpiredInfo()
            {
            }

            /// <summary>
            /// Loaded once, ordered by title. On failure the cache resets to null, so that call
            /// returns null and the next access tries again.
            /// </summary>
            public static new BaseObject<ExpiredInfo>.Dict_t Info
            {
                get
                {
                    if (info_ == null)
                    {
                        info_ = new BaseObject<ExpiredInfo>.Dict_t();
                        bool res = LoadDict(SqlMacros.QueryCommand("select * from employee_expired_format order by title", DBUtils.OpenConnection, null), info_);
                        if (!res)
                        {
                            info_ = null;
                        }
                    }

                    return info_;
                }
            }

        }
        /// <summary>
        /// Enrollment state item. Its Factory builds one from each query row and returns null when
        /// Read fails.
        /// </summary>
        public class EnrollItem : StateDataItem
        {
            public class Factory : Sql.Factory<DataItem>
            {
                public override DataItem Create(System.Data.IDataReader r)
                {
                    EnrollItem item = new EnrollItem();

                    return item.Read(r) ? item : null;
                }

                public override DataItem Create()
                {
                    return new EnrollItem();
                }
            }

            static Dictionary<uint, String> titles_ = null;

            /// <summary>
            /// Display names for the two enrollment states, built on first use.
            /// </summary>
            static public new Dictionary<uint, String> Titles
            {
                get
                {
                    if (titles_ == null)
                    {
                        titles_ = new Dictionary<uint, String>();
                        titles_.Add((uint)CMN.Enrollment.Type.Enrolled, "Enrolled");
                        titles_.Add((uint)CMN.Enrollment.Type.Discharged, "Discharged");
                    }

                    return titles_; 
                }
            }

            public override bool DBCreate(IDbConnection conn,  IDbTransaction tran,    ref string err)
            {
                return base.DBCreate(conn, tran, ref err);
            }

            protected override string DBTable() { return null; }
       

            /// <summary>
            /// Map the "employee" and "value" columns of the load query to the owner and state of
            /// each item.
            /// </summary>
            protected override string f_owner { get { return "employee"; } }
            protected override string f_state { get { return "value"; } }

            static public bool Load(System.Data.IDbConnection conn, System.Data.IDbTransaction tran)
            {
                BaseObject<DataItem>.List_t list = new BaseObject<DataItem>.List_t();
                // Each enrollment row gives an item with value 1 at its start date and, if it has
                // an end date, another with value 0 at that end date. The union merges identical
                // rows. The join on SSN turns the personnel employee id into the employees id that
                // the cache uses.
                String query =  "select  en.date,e.id as employee,1 as userrecord,en.daterecord,1 as value from personal__dep_enroll en "+
                "inner join personal__employees pe on pe.id = en.employee "+
                "inner join employees e on e.ssn=pe.ssn where en.department = 3 and not (en.date is null) ";


                query += " union ";
                query += "select  en.dateto,e.id as employee,1 as userrecord,en.daterecord,0 as value from personal__dep_enroll en "+ 
                "inner join personal__employees pe on pe.id = en.employee "+
                "inner join employees e on e.ssn=pe.ssn where en.department = 3 and not (en.dateto is null)";

                bool res = LoadList(SqlMacros.QueryCommand(query, conn, tran), list, new EnrollItem.Factory());
                if (res)
                {
                    // A reload (after an applicant's enrollment) replaces the items already held.
                    foreach (Employee e in Employees.Values)
                        e.Profile.ClearItems(typeof(EnrollItem));
                    // Items whose owner is not in the cache are skipped.
                    foreach (EnrollItem child in list)
                    {
                        Employee i = Employee.Get(child.Owner);
                        if (i != null)
                            i.Profile.AddItem(child);
                    }
                }

                return res;
            }

        }
    
    }
