/*
 * Wraps one row of selrabex_visits with typed column accessors, texts and colors for schedule
 * views, and SQL loaders. GenerateFrom walks every client and every day of a range and skips days
 * marked in visits_custom or when the client is inactive. PersonDict_t.Generate then turns the
 * template's visits on the same weekday into Planned copies. FindLike compares each copy with the
 * existing visits, and the copy is bucketed under the resulting match code. PersonDict_t indexes
 * the same visit objects both by client and by employee, each by date.
 */
using Sql;
using System.Collections.Generic;
using System;
using System.Data;
using System.Drawing;
using CMN;
using Common;

/// <summary>
/// A single personal-care visit row from selrabex_visits, plus in-memory helpers for generating visits
/// from weekly templates.
/// </summary>
public class SELRABEXVisit : IdObject<SELRABEXVisit>, IVisit
{
    public DateTime GetDate()
    {
        return Date;
    }

    public Common.Shift GetShift()
    {
        return Shift;
    }

    public bool Warning
    {
        // Reads as true only when the stored value is exactly 1; setting writes 1 or 0.
        get { return getUInt("warning", 0) == 1; }
        set { set("warning", value ? 1 : 0); }
    }

    public float BillingRate
    {
        get { return getFloat("billingrate", 0); }
    }
    private bool changed_ = false;
    /// <summary>
    /// An in-memory flag only; it is not among the row's columns and Copy does not carry it over.
    /// </summary>
    public bool Changed
    {
        get
        {
            return changed_;
        }
        set
        {
            changed_ = value;
        }
    }



    public static bool CancelledWithoutLetter(IDbConnection conn, uint client, SELRABEXVisit.List_t result)
    {
        // Status 4 equals Statuses.Cancelled, and the results come newest first.
        string s = @"select * from selrabex_visits where status = 4 and client = {0} and letter is null order by date desc";
        s = string.Format(s, client);

        return LoadList(SqlMacros.QueryCommand(s, conn, null), result);
    }

    public uint Letter
    {
        get { return getUInt("letter"); }
    }

    public uint Reason
    {
        get { return getUInt("creason"); }
        set
        {
            // Zero means no reason and is written as a null column value.
            if (value != 0)
                set("creason", value);
            else
                set("creason", null);
        }
    }

    public SELRABEXVisit Copy()
    {
        SELRABEXVisit result = new SELRABEXVisit();
        
        // Copies the column values and then the id, so the copy stands for the same database row.
        copy(DbValues, result.DbValues, null);
        result.id_ = Id;
        return result;
    }
    
    public string SimpleClientText
    {
        get
        {
            string result = "PCS: " + DTime.ToMMddyyyy(Date, "/") + "    " + (Shift == null ? "" : Shift.IntervalInfo) + "    ";
            if (EmployeeId != 0)
            {
                result += Employee.Get(EmployeeId).FullName;
            }

            return result;
        }
    }

    /// <summary>
    /// Returns three lines: "PCS", the shift interval or "", and the employee's name or a single
    /// space.
    /// </summary>
    public string[] ClientText (int maxcount)
    {
        string[] result = new string[] {
            "PCS",
            Shift == null ? "" : Shift.IntervalInfo,
            EmployeeId > 0 ? Employee.Get(EmployeeId).FullName : " ",
        };

        return result;
    }

    public string SimpleEmployeeText
    {
        get
        {
            string result = "PCS: " + DTime.ToMMddyyyy(Date, "/") + "    " + (Shift == null ? "" : Shift.IntervalInfo) + "    ";
            if (ClientId != 0)
            {
                result += Client.Get(ClientId).FullName;
            }

            return result;
        }
    }

    public string[] EmployeeText(int maxcount)
    {
        string[] result = new string[] {
            "PCS",
            Shift == null ? "" : Shift.IntervalInfo,
            ClientId > 0 ? Client.Get(ClientId).FullName : " ",
        };
        return result;
    }

    /// <summary>
    /// Picks the last entry of Texts whose measured width fits. The first entry is kept even when
    /// too wide, so the result is never empty. If only "4U" and "4U - name" fit, the second is
    /// returned.
    /// </summary>
    public string Text(float width, Font f, Graphics g, bool byclient)
    {
        List<string> list = Texts(byclient);
        string result = "";
        
        for (int i = 0; i < list.Count; i++)
        {
            SizeF size = g.MeasureString(list[i], f);
            if (i == 0 || size.Width <= width)
                result = list[i];
        }

        return result;
    }

    public void GetDrawColors(ref Color back, ref Color fore)
    {
        back = Color.White;
        fore = Color.Black;

        // A visit with no id yet keeps the plain white and black colors.
        if (Id == 0)
            return;

        // Invalidity takes precedence over every status color.
        if (IsInvalid)
        {
            fore = Global.Config.InvalidFColor;
            back = Global.Config.InvalidBGColor;
            return;
        }

        // Volonteer shares the Visited colors, and None keeps white and black.
        switch(Status)
        {
            case Statuses.Planned: fore = Global.Config.PlannedFColor;
                back = Global.Config.PlannedBGColor;
                break;
            case Statuses.Visited:
            case Statuses.Volonteer: fore = Global.Config.VisitedFColor;
                back = Global.Config.VisitedBGColor;
                break;

            case Statuses.Billable: fore = Global.Config.BillableFColor;
                back = Global.Config.BillableBGColor;
                break;

            case Statuses.Cancelled: fore = Global.Config.CanceledFColor;
                back = Global.Config.CanceledBGColor;
                break;

        }
    }

    public override uint GetHistoryType()
    {
        return (uint)History.Types.SELRABEXVisit;
    }

    public List<string> Texts(bool byclient)
    {
        List<string> result = new List<string>();

        // Default label is the shift length followed by "U", for example "4U", or "0U" with no
        // shift.
        string stxt = (Shift == null ? 0 : Shift.Length) + "U";
        string ctxt = "";
        // A cancelled visit shows "?" until it has a reason. With a reason, the label becomes the
        // reason code and an extra "code - name" entry is added.
        if (Status == Statuses.Cancelled)
        {
            stxt = "?";
            if (Reason != 0)
            {
                stxt = CancelReason.Find(Reason).Code;
                ctxt = stxt + " - " + CancelReason.Find(Reason).Name;
            }
        }

        string named = stxt + " - ";
        
        if (byclient && EmployeeId != 0)
            named += Employee.Get(EmployeeId).FullName;

        if (!byclient && ClientId != 0)
            named += Client.Get(ClientId).FullName;

        string withInterval = named + "<";
        withInterval += ((Shift == null ? "" : Shift.IntervalInfo) + ">");

        // Entries are added from shortest to longest so that Text can choose the fullest one that
        // fits the width.
        result.Add(stxt);
        if (ctxt.Length > 0)
            result.Add(ctxt);

        result.Add(named);
        result.Add(withInterval);

        if (ClientId != 0)
        {
            // Only visits with a client get the final entry, which adds the client's full address.
            string addr = withInterval + ", ";
            addr += Client.Get(ClientId).FullAddress;

            result.Add(addr);
        }

        return result;
    }

    public bool IsInvalid {
        get
        {
            // Shift returns null when step or len is 0; such a row is invalid too.
            if (EmployeeId == 0 || ClientId == 0 || Status == Statuses.None || Shift == null || Shift.Length == 0)
                return true;

            return false;
        }
    }
    /// <summary>
    /// The numeric values are what the status column stores, so reordering them would change how
    /// existing rows read.
    /// </summary>
    public enum Statuses
    {
        None=0, Planned=1, Visited =2, Billable =3, Cancelled =4,
        Volonteer=5

    }
    public Statuses Status
    {
        get { return (Statuses)getUInt("status",0); }
        set { set("status", (uint)value); }
    }

    public SELRABEXVisit()
    {
    }

    /// <summary>
    /// Fills result keyed by FindLike's code from 0 to 3 with Planned visits for every day from
    /// from to to inclusive. The result is cleared only after the visits_custom load succeeds, so a
    /// failed load leaves it untouched and returns false. Matching against custom dates and
    /// template days uses exact DateTime values, so from is expected at midnight.
    /// </summary>
    public static bool GenerateFrom(DateTime from, DateTime to, PersonDict_t template, PersonDict_t visits
        , Dictionary<int, PersonDict_t> result)
    {
        CustomVisit.Dict_t customs = new CustomVisit.Dict_t();
        bool ok = CustomVisit.LoadList(from, to, DBUtils.OpenConnection, null, customs);

        if (ok)
        {
            result.Clear();

            foreach (Client cl in Client.AllClients())
            {
                for (DateTime dt = from; dt <= to; dt = dt.AddDays(1))
                {
                    // Any day marked in visits_custom for the client gets no generated visits at
                    // all.
                    if (customs.ContainsKey(cl.Id) && customs[cl.Id].Contains(dt))
                        continue;
                    
                    if (!cl.Active(dt))
                        continue;

                    if (template.Contains(cl.Id, true))
                    {
                        List_t list = template.Generate(dt, cl.Id);
                        foreach(SELRABEXVisit v in list)
                        {
                            // visits holds the existing visits; the match code becomes the bucket,
                            // so 0 collects the visits that are new for that day.
                            int status = visits.FindLike(v);
                            if (!result.ContainsKey(status))
                                result[status] = new PersonDict_t();

                            result[status].Add(v);
                        }
                    }
                }
            }
        }

        return ok;
    }

    public class CustomVisit : IdObject<CustomVisit>
    {
        public uint UserId
        {
            get { return getUInt("userId"); }
        }

        public DateTime Date
        {
            get { return getDate("date").Date; }
        }

        public uint ClientId
        {
            get { return getUInt("client"); }
        }

        /// <summary>
        /// Runs as one batch that deletes any existing custom mark for the client and date, inserts
        /// a new mark stamped with the current user's id, and reads LAST_INSERT_ID through
        /// InsertRow. Any exception is turned into err and a false result.
        /// </summary>
        public static bool Update(DateTime dt, uint client, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            bool ok = false;
            try
            {
                string s = "DELETE from visits_custom where client = " + client.ToString()
                    + " and date = " + SqlMacros.SqlValue(dt);

                s += ";";

                s += string.Format("INSERT INTO visits_custom(client,date,userId) values({0},{1},{2}); SELECT LAST_INSERT_ID() ;",
                        SqlMacros.SqlValue(client),
                        SqlMacros.SqlValue(dt),
                        SqlMacros.SqlValue(User.Current.Id)
                    );

                IDbCommand cmd = SqlMacros.QueryCommand(s, conn, tran);
                long id = 0;
                ok = InsertRow(cmd, ref id, ref err);
            }
            catch (Exception e)
            {
                err = e.Message;
            }

            return ok;
        }

        public static bool LoadList(DateTime from, DateTime to, IDbConnection conn, IDbTransaction tran, Dict_t result)
        {
            // Clears result, loads the inclusive date range, and records each date at most once
            // per client. Because Date drops the time part, several marks on one day collapse into
            // a single entry.
            result.Clear();
            List_t list = new List_t();
            string s = string.Format("select * from visits_custom where date >= {0} and date <= {1}",
                SqlMacros.SqlValue(from),
                SqlMacros.SqlValue(to)
                );

            bool ok = LoadList(SqlMacros.QueryCommand(s, conn, tran), list);
            if (ok)
            {
                foreach (CustomVisit s1 in list)
                {
                    if (!result.ContainsKey(s1.ClientId))
                        result[s1.ClientId] = new List<DateTime>();

                    if (!result[s1.ClientId].Contains(s1.Date))
                        result[s1.ClientId].Add(s1.Date);
                }
            }

            return ok;
        }

        public class Dict_t : Dictionary<uint, List<DateTime>>
        {
            public Dict_t()
            {
            }
        }
    }

    public class PersonDict_t
    {
        /// <summary>
        /// Both maps hold the same visit objects. A visit whose ClientId is 0 appears only in the
        /// employee index, and one whose EmployeeId is 0 appears only in the client index.
        /// </summary>
        private Dictionary<uint, Dictionary<DateTime, List_t>> byclient_ = new Dictionary<uint, Dictionary<DateTime, List_t>>();
        private Dictionary<uint, Dictionary<DateTime, List_t>> byemployee_ = new Dictionary<uint, Dictionary<DateTime, List_t>>();

        
        /// <returns>list of generated SELRABEXVisit objects</returns>
        public List_t Generate(DateTime dt, uint client)
        {
            List_t list = new List_t();

            if (Contains(client, true))
            {
                Dictionary<DateTime, List_t> daysOfWeek = DateDict(client, true);
                foreach (DateTime d in daysOfWeek.Keys)
                {
                    // A template day matches dt when the two are whole weeks apart in either
                    // direction: a template on a Monday matches Mondays that are 7, 14 or -7 days
                    // away.
                    if ((d - dt).TotalDays % 7 != 0)
                        continue;

                    List_t datelist = daysOfWeek[d];
                    foreach (SELRABEXVisit v in datelist)
                    {
                        SELRABEXVisit newvis = new SELRABEXVisit(dt, v.ClientId, v.EmployeeId);
                        // The shift is copied so that edits to the generated visit leave the
                        // template unchanged, and every generated visit starts as Planned.
                        newvis.Shift = v.Shift == null ? null : v.Shift.Copy;
                        newvis.Status = Statuses.Planned;

                        list.Add(newvis);
                    }
                }
            }

            return list;
        }

        public List_t GetVisits(uint person, bool byclient)
        {
            List_t result = new List_t();

            // An unknown person yields an empty dictionary, so the result is empty.
            Dictionary<DateTime, List_t> daysdict = DateDict(person, byclient);
            foreach (DateTime dt in daysdict.Keys)
            {
                result.AddRange(daysdict[dt]);
            }
            return result;
        }

        public List_t EmployeeVisits
        {
            get
            {
                List_t result = new List_t();

                foreach (uint emp in byemployee_.Keys)
                {
                    foreach (DateTime dt in byemployee_[emp].Keys)
                    {
                        // ToArray copies each day's list before it is appended.
                        result.AddRange(byemployee_[emp][dt].ToArray());
                    }
                }

                return result;
            }
        }
        
        public List_t ClientVisits
        {
            get
            {
                List_t result = new List_t();

                foreach (uint c in byclient_.Keys)
                {
                    foreach (DateTime dt in byclient_[c].Keys)
                    {
                        result.AddRange(byclient_[c][dt].ToArray());
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Codes: 0 no visit on that day; 1 same shift; 2 overlapping shift; 3 same shift with a
        /// different status or employee. A 1 can still be replaced by a later 2 or 3. A visit with
        /// no shift matches nothing.
        /// </summary>
        public int FindLike(SELRABEXVisit v)
        {
            int result = 0;

            List_t list = Get(v.ClientId, v.Date, true);
            if (list.Count > 0)
            {
                foreach (SELRABEXVisit vt in list)
                {
                    if (vt.Shift == null || v.Shift == null)
                        continue;
                    // Equal Info strings count as the same shift; otherwise
                    // Common.Shift.Conflicted decides whether the shifts overlap.
                    if (vt.Shift.Info == v.Shift.Info)
                    {
                        result = 1;
                        if (vt.Status != v.Status || vt.EmployeeId != v.EmployeeId)
                        {
                            result = 3;
                            break;
                        }
                    } else if (Common.Shift.Conflicted(vt.Shift, v.Shift))
                    {
                        result = 2;
                        break;
                    }
                }
            }

            return result;
        }

        public bool Contains(uint person, bool byclient)
        {
            if (byclient)
            {
                return byclient_.ContainsKey(person);
            }

            return byemployee_.ContainsKey(person);
        }

        public void Clear()
        {
            byclient_.Clear();
            byemployee_.Clear();
        }

        /// <summary>
        /// For an unknown person this returns a new empty dictionary that is not stored, so adding
        /// entries to it changes nothing here.
        /// </summary>
        public Dictionary<DateTime, List_t> DateDict(uint person, bool byclient)
        {
            if (byclient)
                return byclient_.ContainsKey(person) ? byclient_[person] : new Dictionary<DateTime, List_t>();

            return byemployee_.ContainsKey(person) ? byemployee_[person] : new Dictionary<DateTime, List_t>();
        }

        /// <summary>
        /// The date key is the visit's Date without its time of day, so Get and FindLike must look
        /// up by the same midnight value.
        /// </summary>
        public void Add(SELRABEXVisit v)
        {
            if (v.ClientId != 0)
            {
                if (!byclient_.ContainsKey(v.ClientId))
                    byclient_[v.ClientId] = new Dictionary<DateTime, List_t>();

                if (!byclient_[v.ClientId].ContainsKey(v.Date))
                    byclient_[v.ClientId][v.Date] = new List_t();

                byclient_[v.ClientId][v.Date].Add(v);
            }

            if (v.EmployeeId != 0)
            {
                if (!byemployee_.ContainsKey(v.EmployeeId))
                    byemployee_[v.EmployeeId] = new Dictionary<DateTime, List_t>();

                if (!byemployee_[v.EmployeeId].ContainsKey(v.Date))
                    byemployee_[v.EmployeeId][v.Date] = new List_t();

                byemployee_[v.EmployeeId][v.Date].Add(v);
            }
        }

        /// <summary>
        /// Returns the live map rather than a copy, so changes to it alter this index.
        /// </summary>
        public Dictionary<uint, Dictionary<DateTime, List_t>> GetDict(bool byclient)
        {
            return byclient ? byclient_ : byemployee_;
        }

        /// <summary>
        /// For a known person and date this returns the stored list itself; otherwise it returns a
        /// new empty list.
        /// </summary>
        public List_t Get(uint person, DateTime date, bool byclient)
        {
            if (byclient)
                return byclient_.ContainsKey(person) && byclient_[person].ContainsKey(date) ? byclient_[person][date] : new List_t();

            return byemployee_.ContainsKey(person) && byemployee_[person].ContainsKey(date) ? byemployee_[person][date] : new List_t();
        }
    }

    public string Description
    {
        get
        {
            Client c = Client.Get(ClientId);
            Employee e = Employee.Get(EmployeeId);
            // Placeholder {1} is the employee and {0} the client, giving "PCS VISIT
            // [employee]->[client]".
            return string.Format("PCS VISIT [{1}]->[{0}]",
                c == null ? "" : c.FullName,
                e == null ? "" : e.FullName
            );
        }
    }

    public static bool LoadList(IDbConnection conn, DTime from, DTime to, List_t visits)
    {
        // A client or employee of 0 means no filter on that column.
        return LoadList(conn, 0, 0, from, to, visits);
    }

    public static bool LoadList(IDbConnection conn, uint client, uint employee, DTime from, DTime to, List_t visits)
    {
        bool ok = true;
        string s = "select * from selrabex_visits ";
        // Both bounds are inclusive and drop the time of day.
        s += " where date >= " + SqlMacros.SqlValue(from.Date.Date);
        s += " and date <=" + SqlMacros.SqlValue(to.Date.Date);

        if (client != 0)
            s += " and client = " + client;

        if (employee != 0)
            s += " and employee = " + employee;

        ok = LoadList<SELRABEXVisit>(SqlMacros.QueryCommand(s, conn, null), visits);

        return ok;
    }

    public uint ClientId
    {
        get { return getUInt("client"); }
        set { set("client", value); }
    }

    public uint EmployeeId
    {
        get { return getUInt("employee"); }
        set
        {
            // Zero is written as a null column value.
            if (value != 0)
                set("employee", value);
            else
                set("employee", null);
        }
    }

    protected override string DBTable()
    {
        return "selrabex_visits";
    }

    public DateTime Date
    {
        // getDate returns a DTime; its Date gives the DateTime, and the second Date removes the
        // time of day.
        get { return getDate("date").Date.Date; }
        set { set("date", new DTime(value.Date)); }
    }

    public Shift Shift
    {
        get
        {
            // The shift is built from three columns. A step or len of 0 means no shift, and start
            // contributes only its time of day.
            uint step = getUInt("step", 0);
            DTime d = getDate("start");
            uint len = getUInt("len", 0);
            if(step == 0 || len == 0)
                return null;

            return new Shift((StepType.Type)step, d.Value.TimeOfDay, len);
        }
        set
        {
            // A null shift clears step and writes 0 to start and len. Otherwise start is stored as
            // a DTime built from the StartTime ticks, so Shift's getter can read them back through
            // TimeOfDay.
            if (value == null)
            {
                set("step", null);
                set("start", 0);
                set("len", 0);
            } else
            {
                set("step", (uint)value.Step);
                set("start", new DTime(new DateTime(value.StartTime.Ticks)));
                set("len", value.Length);
            }

        }
    }

    public SELRABEXVisit(DateTime dt, uint client, uint employee)
    {
        this.Date = dt;
        this.ClientId = client;
        // Goes through the setters, so an employee of 0 is written as a null column value.
        this.EmployeeId = employee;
    }

    public class Factory : Sql.Factory<SELRABEXVisit>
    {
        public override SELRABEXVisit Create(System.Data.IDataReader r)
        {
            SELRABEXVisit result = new SELRABEXVisit();
            // Returns null when Read reports failure.
            return result.Read(r) ? result : null;
        }

        public override SELRABEXVisit Create()
        {
            return new SELRABEXVisit();
        }
    }
}
