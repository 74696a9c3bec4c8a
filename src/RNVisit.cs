/*
 * Maps one row of rn_visits to a visit with client, employee, day, shift, status, subtype and
 * cancel reason, and turns it into grid text and colours. The shift is rebuilt on each read from
 * the step, start, len and spec_step columns, and the date is kept without its time part. Static
 * loaders build filtered, date-ordered selects. RNPlanInfo turns one client's loaded visits into
 * gaps in days between neighbouring visits. PersonDict_t indexes visits by client and by employee
 * per day so that CheckVisit and FindLike can look for clashing shifts on the same day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using CMN;
using System.Data;
#pragma warning disable 659

/// <summary>
/// RN-выезд.
/// </summary>
public class RNVisit : Sql.IdObject<RNVisit>, IVisit
{
    //security document list
    private CMN.DBItem<RegDoc.SecuredDocRecord>.List_t docs_ = new CMN.DBItem<RegDoc.SecuredDocRecord>.List_t();
    /// <summary>
    /// Attached secured documents; a non-empty list makes ClientText and EmployeeText append "
    /// (files)" to the subtype title.
    /// </summary>
    public CMN.DBItem<RegDoc.SecuredDocRecord>.List_t Docs { get { return docs_; } }

    //
    public override uint GetHistoryType() { return (uint)History.Types.RNVisit; }

    //
    public string Description
    {
        // The employee name fills the first brackets and the client name the second; a missing
        // client or employee gives empty brackets.
        get
        {
            Client p = Client.Get(ClientId);
            Employee e = Employee.Get(EmployeeId);
            return string.Format("RN VISIT [{1}]->[{0}]", p == null ? "" : p.FullName, e == null ? "" : e.FullName);
        }
    }

    //
    public System.DateTime GetDate() { return Date; }
    //
    public Shift GetShift() { return Shift; }

    /// <summary>
    /// текст в сетке в режиме по клиенту
    /// </summary>
    public string SimpleClientText
    {
        get
        {
            // The subtype title is left-aligned in three characters, followed by the date and the
            // shift interval, or an empty string when there is no shift; the employee name is
            // appended only when an employee is set.
            string txt = String.Format("{0,-3}: {1}   {2}   ", this.SubTypeTitle, DTime.ToMMddyyyy(Date,"/"), Shift == null ? "" : Shift.IntervalInfo);
            if (EmployeeId != 0)
            {
                txt += Employee.Get(EmployeeId).FullName;
            }
            return txt;
        }
    }

    /// <summary>
    /// текст в сетке в режиме по сотруднику
    /// </summary>
    public string SimpleEmployeeText
    {
        get
        {
            // Same layout as SimpleClientText, but the client name is appended instead of the
            // employee name.
            string txt = String.Format("{0,-3}: {1}   {2}   ", this.SubTypeTitle, DTime.ToMMddyyyy(Date, "/"), Shift == null ? "" : Shift.IntervalInfo);
            if (ClientId != 0)
            {
                txt += Client.Get(ClientId).FullName;
            }
            return txt;
        }
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="maxcount"></param>
    /// <returns></returns>
    public string[] ClientText(int maxcount)
    {
        // Three grid cells: title plus file marker, shift interval or empty, and the employee name
        // or a single space when there is no employee.
        string files = Docs.Count > 0 ? " (files)" : "";
        string[] res = new string[]{this.SubTypeTitle + files,
                                         Shift == null ? "" : Shift.IntervalInfo,
                                         this.EmployeeId > 0 ? Employee.Get(this.EmployeeId).FullName:" " };
        return res;
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="maxcount"></param>
    /// <returns></returns>
    public string[] EmployeeText(int maxcount)
    {
        // Like ClientText, but the third cell holds the client name.
        string files = Docs.Count > 0 ? " (files)" : "";
        string[] res = new string[]{this.SubTypeTitle  + files,
                                         Shift == null ? "" : Shift.IntervalInfo,
                                         this.ClientId > 0 ? Client.Get(this.ClientId).FullName:" " }; 
        return res;
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="width"></param>
    /// <param name="f"></param>
    /// <param name="g"></param>
    /// <param name="byclient"></param>
    /// <returns></returns>
    public string Text(float width, System.Drawing.Font f, System.Drawing.Graphics g, bool byclient) 
    {
        // The first candidate is always taken, and each later one that fits the width replaces it,
        // so the result is the last fitting entry. For example, with a width of 100 and measured
        // widths 20, 80, 150 and 200, the entry at index 1 is returned.
        List<string> txts = Texts(byclient);
        string txt = "";
        for (int i = 0; i < txts.Count; ++i)
        {
            System.Drawing.SizeF sz = g.MeasureString(txts[i], f);
            if ((i == 0) || (sz.Width <= width)) txt = txts[i];
        }
        return txt;
    }

    /// <summary>
    /// цвета отображения в списках
    /// </summary>
    /// <param name="back"></param>
    /// <param name="fore"></param>
    public void GetDrawColors(ref System.Drawing.Color back, ref System.Drawing.Color fore)
    {
        // Unsaved visits with Id 0 keep white on black; invalid visits take the invalid colours
        // before status is looked at, and a status outside the four cases keeps the defaults.
        back = System.Drawing.Color.White;
        fore = System.Drawing.Color.Black;
        if (Id == 0) return;
        if (IsInvalid)
        {
            fore = Global.Config.InvalidFColor;
            back = Global.Config.InvalidBGColor;
        }
        else
        {
            switch (Status)
            {
                case RNVisit.Statuses.Planned: fore = Global.Config.PlannedFColor; back = Global.Config.PlannedBGColor; break;
                case RNVisit.Statuses.Visited: fore = Global.Config.VisitedFColor; back = Global.Config.VisitedBGColor; break;
                case RNVisit.Statuses.Billable: fore = Global.Config.BillableFColor; back = Global.Config.BillableBGColor; break;
                case RNVisit.Statuses.Cancelled: fore = Global.Config.CanceledFColor; back = Global.Config.CanceledBGColor; break;
            }
        }
    }

    //
    public List<string> Texts(bool byclient)
    {
        List<string> txts = new List<string>();
        // Candidates grow in detail: length such as "4U" ("0U" without a shift), the cancel code
        // and name, length plus person, the same plus "<interval>", and finally the client
        // address. A cancelled visit shows "?" or its reason code instead of the length.
        string slen = (Shift == null ? 0 : Shift.Length).ToString() + "U";
        string cinfo = "";
        if (Status == Statuses.Cancelled)
        {
            slen = "?";
            if (Reason != 0)
            {
                slen = CancelReason.Find(Reason).Code;
                cinfo = slen + " - " + CancelReason.Find(Reason).Name;
            }
        }
        string t = slen + " - ";
        if (byclient && (EmployeeId != 0))
            t += Employee.Get(EmployeeId).FullName;
        if (!byclient && (ClientId != 0))
            t += Client.Get(ClientId).FullName;

        string t2 = t + "<";
        t2 = t2 + (Shift == null ? "" : Shift.IntervalInfo) + ">";

        txts.Add(slen);
        if (cinfo.Length > 0) txts.Add(cinfo);
        txts.Add(t);
        txts.Add(t2);
        if (ClientId != 0)
        {
            string t3 = t2 + ", ";
            t3 += Client.Get(ClientId).FullAddress;
            txts.Add(t3);
        }
        return txts;
    }

    //
    public string SubTypeTitle { get { return SubTypeTitles[(int)SubType]; } }
    /// <summary>
    /// Indexed by the numeric subtype: 0 gives "SV", 1 "ADM", 2 "YF" and 3 "PH"; a stored adm value
    /// of 5 or more throws IndexOutOfRangeException in SubTypeTitle.
    /// </summary>
    public static string[] SubTypeTitles = new string[] { "SV", "ADM", "YF", "PH", "YF" };
    public static string[] SubTypeNames = new string[] { "Superisory Visit", "Admission", "Yearly Follow Up", "Post Hospital" };

    //
    public SubTypes SubType 
    { 
        // The subtype is stored as a number in the adm column.
        get { return (SubTypes)getUInt("adm"); }
        set { @set("adm", (uint)value); }
    }

    //не заполнено какое-либо поле
    public bool IsInvalid 
    {
        get
        {
            // A visit counts as invalid when it lacks an employee, a client, a status, or a shift
            // of non-zero length.
            if ((EmployeeId == 0) || (ClientId == 0) || (Status == Statuses.None) || (Shift == null) || (Shift.Length == 0)) return true;
            return false;
        }
    }

    // "Planned", "Visited", "Cancelled"
    public Statuses Status 
    {
        // A missing status reads as 0, which is Statuses.None.
        get { return (Statuses)getUInt("status", 0); }
        set { @set("status", (uint)value); }
    }

    //
    public static bool LoadList(IDbConnection conn, DTime from, DTime to, List_t visits)
    {
        // Passing 0 for both client and employee removes those filters, leaving only the date
        // bounds.
        return LoadList(conn, 0, 0, from, to, visits);
    }

    //
    public static bool FindPrevious(IDbConnection conn, RNVisit visit, out RNVisit prevVisit)
    {
        // Finds the latest visit of the same client on a strictly earlier day, so visits on the
        // same day are skipped; prevVisit is null when none is found or the load fails.
        string select = "select * from rn_visits where client = {0} and date < {1} order by date desc limit 1";
        select = string.Format(select, visit.ClientId, DB.Format.Value(visit.Date));
        var visits = new RNVisit.List_t();
        bool loaded = LoadList<RNVisit>(SqlMacros.QueryCommand(select, conn, null), visits);
        prevVisit = loaded && visits.Any() ? visits.First() : null;
        return loaded;
    }

    //
    public static bool LoadList(IDbConnection conn, uint client, uint employee, DTime from, DTime to, List_t visits)
    {
        // Each non-null bound and non-zero id adds one condition joined with "and". For example,
        // client 7 with only from set gives "where date >= <from> and client = 7 order by date".
        bool res = true;
        string select = "select * from rn_visits ";
        List<string> args = new List<string>();
        if (from != null) args.Add("date >= " + DB.Format.Value(from));
        if (to != null) args.Add("date <= " + DB.Format.Value(to));
        if (client != 0) args.Add("client = " + client);
        if (employee != 0) args.Add("employee = " + employee);
        if (args.Count > 0)
            select += " where " + string.Join(" and ", args.ToArray());
        select  += " order by date ";
        res = LoadList<RNVisit>(SqlMacros.QueryCommand(select, conn, null), visits);
        return res;
    }

    //
    public uint ClientId
    {
        get { return getUInt("client"); }
        set { @set("client", value); }
    }

    //
    public uint EmployeeId
    {
        get { return getUInt("employee"); }
        // An employee id of 0 is written as null rather than 0.
        set { if (value != 0) @set("employee", value); else @set("employee", null); }
    }

    //
    protected override string DBTable() { return "rn_visits"; }

    //
    public DateTime Date
    {
        // The time part is dropped on get and set, which makes Date usable as a day key in
        // PersonDict_t.
        get { return getDate("date").Date.Date; }
        set { @set("date", new DTime(value.Date)); }
    }

    //
    public Common.Shift Shift
    {
        get
        {
            // The start column supplies only the time of day; a zero step or zero length means no
            // shift, and each read builds a new Shift object.
            uint step = getUInt("step", 0);
            DTime dt = getDate("start");
            uint len = getUInt("len", 0);
            if ((step == 0) || (len == 0)) return null;
            Shift sh = new Common.Shift((Common.StepType.Type)step, dt.Value.TimeOfDay, len);
            sh.SpecStep = getUInt("spec_step", 0);
            return new Common.Shift(sh);
        }
        set
        {
            // Clearing sets step to null and the other shift columns to 0, which the getter reads
            // back as no shift.
            if (value == null)
            {
                @set("step", null);
                @set("start", 0);
                @set("len", 0);
                @set("spec_step", 0);
            }
            else
            {
                @set("step", (uint)value.Step);
                // The start time's ticks become a DateTime on 1 January of year 1, so only the
                // time of day is kept.
                @set("start", new DTime(new DateTime(value.StartTime.Ticks)));
                @set("len", value.Length);
                @set("spec_step", value.SpecStep);
            }
        }
    }

    //
    public uint Letter
    {
        // The letter column; CancelledWithoutLetter selects the rows where it is null.
        get { return getUInt("letter"); }
    }

    //
    public System.Boolean Warning
    {
        // Stored as 1 or 0; any other stored value reads as false.
        get { return (getUInt("warning", 0) == 1); }
        set { @set("warning", value ? 1 : 0); }
    }

    //
    public static bool CancelledWithoutLetter(IDbConnection conn, uint client, List_t result)
    {
        // Status 4 is Statuses.Cancelled; the matches are appended to result, newest first.
        string select = "select * from rn_visits where status = 4 and client = {0} and letter is null order by date desc"; 
        select = string.Format(select, client);
        return LoadList(SqlMacros.QueryCommand(select, conn, null), result);
    }

    //
    public uint Reason
    {
        get { return getUInt("creason"); }
        // A reason of 0 is written as null; Texts looks the reason up through CancelReason.Find
        // only when it is non-zero.
        set { if (value != 0)  @set("creason", value); else  @set("creason",null); }
    }

    //
    //статические данные
    public class RNPlanInfo
    {
        //
        public class Dict_t : Dictionary<uint, Dictionary<DateTime, List<RNVisit.RNPlanInfo>>>
        {
            //
            public RNVisit.RNPlanInfo[] All(uint client)
            {
                // Concatenates all days of one client in dictionary order; the indexer throws
                // KeyNotFoundException for an unknown client.
                List<RNVisit.RNPlanInfo> res = new List<RNVisit.RNPlanInfo>();
                foreach (DateTime dt in this[client].Keys) res.AddRange(this[client][dt]);
                return res.ToArray();
            }

            //
            public RNVisit.RNPlanInfo.Dict_t GroupedByMonth
            {
                get
                {
                    // Builds a new dictionary in which each day key moves to the first day of its
                    // month, for example the 17th of March to the 1st of March, merging the lists;
                    // the entries themselves are shared with the source.
                    RNVisit.RNPlanInfo.Dict_t res = new RNPlanInfo.Dict_t();
                    foreach (uint client in this.Keys)
                    {
                        res[client] = new Dictionary<DateTime, List<RNPlanInfo>>();
                        foreach (DateTime dt in this[client].Keys)
                        {
                            DateTime d = dt.AddDays(1 - dt.Day);
                            if (!res[client].ContainsKey(d)) res[client][d] = new List<RNPlanInfo>();
                            res[client][d].AddRange(this[client][dt]);
                        }
                    }
                    return res;
                }
            }
        }

        //
        public static bool Load(IDbConnection conn, uint client, RNPlanInfo.Dict_t results)
        {
            RNVisit.List_t vis = new RNVisit.List_t();
            // A client of 0 loads every client's visits; LoadList orders them by date, so each
            // client's group below stays in date order.
            bool res = RNVisit.LoadList(conn, client, 0, null, null, vis);
            //
            Dictionary<uint, RNVisit.List_t> cls = new Dictionary<uint, RNVisit.List_t>();
            if (res)
            {
                foreach (RNVisit v in vis)
                {
                    if (!cls.ContainsKey(v.ClientId)) cls[v.ClientId] = new RNVisit.List_t();
                    cls[v.ClientId].Add(v);
                }

                foreach (uint c in cls.Keys)
                {
                    Client cl = Client.Get(c);
                    for (int i = 0; i < cls[c].Count; ++i)
                    {
                        RNPlanInfo p = new RNPlanInfo();
                        p.Visit = cls[c][i];
                        // Units per week come from the client at the visit's date; 24 or fewer
                        // give an Interval of 90, more give 60.
                        p.UnitsPerWeek = cl.UnitsPerWeek(p.Visit.Date);
                        p.Interval = p.UnitsPerWeek <= 24 ? 90 : 60;
                        // Gaps are whole days between adjacent visits of the client, and -1 marks
                        // no neighbour. For visits on 1 March, 31 March and 15 April, the middle
                        // one gets PreviousInterval 30 and NextInterval 15.
                        p.PreviousInterval = (i == 0) ? -1 : (int)(p.Visit.Date - cls[c][i - 1].Date).TotalDays;
                        p.NextInterval = (i == cls[c].Count - 1) ? -1 : (int)(cls[c][i + 1].Date - p.Visit.Date).TotalDays;
                        //
                        if (!results.ContainsKey(c)) results[c] = new Dictionary<DateTime, List<RNPlanInfo>>();
                        // results is not cleared, so repeated calls append, and several visits on
                        // one day share a list.
                        if (!results[c].ContainsKey(p.Visit.Date)) results[c][p.Visit.Date] = new List<RNPlanInfo>();
                        results[c][p.Visit.Date].Add(p);
                    }
                }
            }
            return res;
        }

        //
        public RNVisit Visit = null;
        public uint UnitsPerWeek = 0;
        public int Interval = 0;
        public int PreviousInterval = -1;
        public int NextInterval = -1;
    }

    //
    public class PersonDict_t
    {
        //словари:
        //1. byclient[client_id] -> DateDict_t (byemployee[employee_id] -> DateDict_t)
        //2. DateDict_t[date] -> visits(список визитов)
        private Dictionary<uint, Dictionary<DateTime, RNVisit.List_t>> byclient_ = new Dictionary<uint, Dictionary<DateTime, RNVisit.List_t>>();
        /// <summary>
        /// Mirrors byclient_ keyed by employee id; a visit with both ids sits in both indexes.
        /// </summary>
        private Dictionary<uint, Dictionary<DateTime, RNVisit.List_t>> byemployee_ = new Dictionary<uint, Dictionary<DateTime, RNVisit.List_t>>();

        //
        public RNVisit.List_t GetVisits(uint person, bool byclient)
        {
            // An unknown person gives an empty list.
            RNVisit.List_t res = new RNVisit.List_t();
            Dictionary<DateTime, RNVisit.List_t> dts = DateDict(person, byclient);
            foreach (DateTime dt in dts.Keys)
            {
                res.AddRange(dts[dt]);
            }
            return res;
        }

        //
        public RNVisit.List_t EmployeeVisits
        {
            get
            {
                // Only visits with an employee are present here, so visits without one are left
                // out; ClientVisits likewise leaves out visits without a client.
                RNVisit.List_t res = new RNVisit.List_t();
                foreach (uint e in byemployee_.Keys)
                {
                    foreach (DateTime dt in byemployee_[e].Keys)
                    {
                        res.AddRange(byemployee_[e][dt].ToArray());
                    }
                }
                return res;
            }
        }

        //
        public RNVisit.List_t ClientVisits
        {
            get
            {
                RNVisit.List_t res = new RNVisit.List_t();
                foreach (uint c in byclient_.Keys)
                {
                    foreach (DateTime dt in byclient_[c].Keys)
                    {
                        res.AddRange(byclient_[c][dt].ToArray());
                    }
                }
                return res;
            }
        }


        //
        public int FindLike(RNVisit v)
        {
            int foundLike = 0;
            // Only the client index is searched, so a visit with ClientId 0 never finds a match
            // because Add does not index it by client.
            RNVisit.List_t exists = Get(v.ClientId, v.Date, true);
            if (exists.Count > 0)
            {
                foreach (RNVisit o in exists)
                {
                    // Equal Shift.Info counts as the same slot. The result is 1 for an identical
                    // visit, 3 when the slot matches but the status or employee differs, and 2 for
                    // a different slot that overlaps. 0 means no match. A 3 or 2 ends the scan,
                    // but a 1 does not, so a later match can still raise it to 3 or 2. A visit
                    // with no shift matches nothing.
                    if (o.Shift == null || v.Shift == null) continue;
                    if (o.Shift.Info == v.Shift.Info)
                    {
                        foundLike = 1;
                        if ((o.Status != v.Status) || (o.EmployeeId != v.EmployeeId))
                        {
                            foundLike = 3;
                            break;
                        }
                    }
                    else if (Shift.Conflicted(o.Shift, v.Shift))
                    {
                        foundLike = 2;
                        break;
                    }
                }
            }
            return foundLike;
        }
        public bool CheckVisit(RNVisit visit, ref string err)
        {
            // The client's day is checked before the employee's, so when both clash only the
            // client message is set; err is left unchanged when the result is true.
            bool res = true;
            {
                if (res && (visit.ClientId != 0))
                {
                    //list визитов, проходящих в этот день по клиенту
                    List_t exists = Get(visit.ClientId, visit.Date, true);
                    foreach (RNVisit o in exists)
                    {
                        // Skips the visit itself, and unsaved entries with Id 0, so editing a
                        // visit does not clash with its own stored copy. Visits with no shift
                        // clash with nothing.
                        if ((o.Id == visit.Id) || (o.Id == 0) || (o.Shift == null)) continue;
                        //проверка на конфликт по времени
                        if (Shift.Conflicted(o.Shift, visit.Shift))
                        {
                            res = false;
                            err = string.Format("Client {0} already busy in interval {1} on {2}", Client.Get(visit.ClientId).FullName,
                                                                                                   visit.Shift.IntervalInfo,
                                                                                                   DTime.ToMMddyyyy(visit.Date, "/"));
                            break;
                        }
                    }
                }
                if (res && (visit.EmployeeId != 0))
                {
                    //list визитов, проходящих в этот день по сотруднику
                    List_t exists_visit = Get(visit.EmployeeId, visit.Date, false);
                    foreach (RNVisit o in exists_visit )
                    {
                        if ((o.Id == visit.Id) || (o.Id == 0) || (o.Shift == null)) continue;
                        //проверка на конфликт по времени
                        if (Shift.Conflicted(o.Shift, visit.Shift))
                        {
                            res = false;
                            err = string.Format("Employee {0} already busy in interval {1} on {2}", Employee.Get(visit.EmployeeId).FullName,
                                                                                                    visit.Shift.IntervalInfo,
                                                                                                    DTime.ToMMddyyyy(visit.Date, "/"));
                            break;
                        }
                    }
                }
            }
            return res;
        }

        //
        public bool Contains(uint person, bool byclient)
        {
            // Reports whether the person has ever been indexed, even if the lists are empty.
            if (byclient) return byclient_.ContainsKey(person);
            else return byemployee_.ContainsKey(person);
        }
        //
        public void Clear()
        {
            byclient_.Clear();
            byemployee_.Clear();
        }
        //
        public Dictionary<DateTime, RNVisit.List_t> DateDict(uint person, bool byclient)
        {
            // For a known person the stored dictionary itself is returned, so changes to it change
            // the index; an unknown person gets a fresh empty dictionary that is not stored.
            if (byclient) return byclient_.ContainsKey(person) ? byclient_[person] : new Dictionary<DateTime, RNVisit.List_t>();
            else return byemployee_.ContainsKey(person) ? byemployee_[person] : new Dictionary<DateTime, RNVisit.List_t>();
        }
        //
        public void Add(RNVisit v)
        {
            // Nothing prevents duplicates, so adding the same visit twice lists it twice; the key
            // is the time-free Date.
            if (v.ClientId != 0)
            {
                if(!byclient_.ContainsKey(v.ClientId))byclient_[v.ClientId] = new Dictionary<DateTime, RNVisit.List_t>();
                if (!byclient_[v.ClientId].ContainsKey(v.Date)) byclient_[v.ClientId][v.Date] = new RNVisit.List_t();
                byclient_[v.ClientId][v.Date].Add(v);
            }
            if (v.EmployeeId != 0)
            {
                if (!byemployee_.ContainsKey(v.EmployeeId)) byemployee_[v.EmployeeId] = new Dictionary<DateTime, RNVisit.List_t>();
                if (!byemployee_[v.EmployeeId].ContainsKey(v.Date)) byemployee_[v.EmployeeId][v.Date] = new RNVisit.List_t();
                byemployee_[v.EmployeeId][v.Date].Add(v);
            }
        }
        //
        public RNVisit.List_t Get(uint person, DateTime date, bool byclient)
        {
            if (byclient)
            {
                // The stored list itself is returned; a date carrying a time part never matches,
                // because keys are whole days.
                return (byclient_.ContainsKey(person) && byclient_[person].ContainsKey(date)) ? byclient_[person][date] : new RNVisit.List_t();
            }
            else return (byemployee_.ContainsKey(person) && byemployee_[person].ContainsKey(date)) ? byemployee_[person][date] : new RNVisit.List_t();
        }
}

    //
    public class Factory : Sql.Factory<RNVisit>
    {
        #region Sql.Factory<RNVisit> Members

        //
        public override RNVisit Create(IDataReader r)
        {
            RNVisit res = new RNVisit();
            // A row that fails to read gives null instead of a half-filled visit.
            return res.Read(r) ? res : null;
        }

        //
        public override RNVisit Create()
        {
            return new RNVisit();
        }
        #endregion
    }

    //
    public RNVisit()
    {
    }
    //
    public RNVisit(DateTime dt, uint client, uint employee, SubTypes st)
    {
        // Setting EmployeeId to 0 here stores null, as in the property setter.
        Date = dt;
        ClientId = client;
        EmployeeId = employee;
        SubType = st;
    }

    //
    public RNVisit Copy()
    {
        // The stored column values are passed through copy, and the id is then set separately from
        // Id.
        RNVisit visit = new RNVisit();
        //оставляем db-данные без изменений
        copy(this.DbValues, visit.DbValues);
        //явно назначенные данные
        visit.id_ = Id;
        return visit;
    }

    /// <summary>
    /// состояния визита по выполнению
    /// </summary>
    public enum Statuses
    {
        /// <summary>
        /// Values are stored as numbers; Billable is 3 and Cancelled is 4, the literal used in
        /// CancelledWithoutLetter.
        /// </summary>
        None = 0,
        Planned = 1,
        Visited = 2, //посещено
        Cancelled = 4,
        Billable = 3
    }
    /// <summary>
    /// тип визита.
    /// </summary>
    public enum SubTypes
    {
        /// <summary>
        /// The numeric value is the index into SubTypeTitles and SubTypeNames, and it is stored in
        /// the adm column.
        /// </summary>
        None = 0,
        Admission = 1,
        YearlyFU = 2,
        PostHospital = 3,
    }
}
