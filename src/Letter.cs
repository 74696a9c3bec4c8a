/*
 * A notification letter is a row in letters that owns one body, either a MIF or a CCNF record,
 * plus context items (cancelled visits) linked to it through their letter column. Create picks the
 * body kind from the Medicaid provider of the client's program on the letter date. LoadContent
 * attaches bodies and visits to letters that are already loaded. Save writes the letter, relinks
 * visits and saves the body in one transaction. Changes made through AddContext and RemoveContext
 * stay in memory until Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sql;
using System.Data;
using Common;
using Billing;
using TELBELIA.DomainModel.Billing;
using CMN;
using System.Data.SqlClient;

public class Letter : IdObject<Letter>
{
    public override uint GetHistoryType()
    {
        return (uint)History.Types.Letter;
    }

    /// <summary>
    /// History entries for a letter are keyed by its client id rather than the letter id.
    /// </summary>
    public override int GetHistoryRefValue()
    {
        return (int)ClientId;
    }

    public struct Info
    {
       public DTime ChangeDate;
       public DTime DischargeDate;
       public DTime Date;
       public string Remark;
       public string DischargeText;
       public string Comment;
       public string Name;                
    }
    /// <summary>
    /// Flattens the body into the fields of Info, so the same slots carry different columns per
    /// type. For MIF, Remark is c_text and Comment is the comment; for CCNF, Remark is the comment
    /// and Comment is empty. Date is the letter date for both types, and the other fields keep their
    /// defaults when no body is attached.
    /// </summary>
    public Info GetInfo
    {
        get
        {
            Info ret;
            ret = new Info();
            switch (Type)
            {
                case Types.MIF:
                    ret.Name="MIF";
                    ret.Date = new DTime(Date);
                    if (mif_ != null)
                    {
                        ret.ChangeDate = mif_.getDate("c_date");
                        ret.DischargeDate = mif_.getDate("d_date");
                        ret.Remark = mif_.getString("c_text");
                        ret.DischargeText = mif_.getString("d_text");
                        ret.Comment = mif_.getString("comment");
                    }
                    break;
                case Types.CCNF:
                    ret.Name = "CCNF";
                    ret.Remark = "";
                    ret.Date = new DTime(Date);
                    if (ccnf_ != null)
                    {
                        ret.ChangeDate = ccnf_.getDate("c_date");
                        ret.DischargeDate = ccnf_.getDate("d_date");
                        ret.Remark = ccnf_.getString("comment");
                        ret.DischargeText = ccnf_.getString("d_text");
                        ret.Comment = "";
                    }
                    break;
            }
            return ret;
        }
    }

    /// <summary>
    /// Contexts taken off the letter since loading or the last save; Save clears their letter link
    /// before linking the current ones, and empties this list once it commits.
    /// </summary>
    private List<Context> removedContext_ = new List<Context>();
    private List<Context> context_ = new List<Context>();

    private CCNF ccnf_ = null;
    private MIF mif_ = null;

    /// <summary>
    /// The letter row is saved first so its id is known. Removed visits are then unlinked, current
    /// visits linked to that id, and the body saved with the id in its letter column. The first
    /// failure stops the sequence and rolls everything back, leaving err with that step's message.
    /// A letter whose type is neither MIF nor CCNF always ends in rollback.
    /// </summary>
    public bool Save(IDbConnection conn, ref string err)
    {

        IDbTransaction tran = DBUtils.BeginTransaction(conn);
        bool ok = base.DBSave(conn, tran, ref err);
        if (ok)
        {
            foreach (Context c in removedContext_)
            {
                // Passing 0 makes SaveLetter write null into the visit's letter column. Unlinking
                // before linking means a visit that was removed and then added back ends up
                // linked.
                ok = c.SaveLetter(0, conn, tran, ref err);
                if (!ok) break;
            }
            if (ok)
            {
                foreach (Context c in context_)
                {
                    ok = c.SaveLetter(id_, conn, tran, ref err);
                    if (!ok) break;
                }
            }
        }

        if (ok)
        {
            if (Type == Types.MIF)
            {
                mif_.set("letter", Id);
                ok = mif_.DBSave(conn, tran, ref err);
            }
            else
                if (Type == Types.CCNF)
                {
                    ccnf_.set("letter", Id);
                    ok = ccnf_.DBSave(conn, tran, ref err);
                }
                else
                    ok = false;

        }
        if (ok)
        {
            tran.Commit();
            removedContext_.Clear();
        }
        else
            tran.Rollback();
        return ok;
    }

    public Letter()
    {
    }

    protected override string DBTable()
    {
        return "letters";
    }
    public MIF MIF
    {
        get
        {
            return mif_;
        }
    }
    public CCNF CCNF
    {
        get
        {
            return ccnf_;
        }
    }
    public enum Types {MIF=1, CCNF=2};
    /// <summary>
    /// Read from the stored type column, where 1 is MIF and 2 is CCNF, matching the Types enum.
    /// </summary>
    public Types Type { get { return (Types)getUInt("type"); } }
    public DateTime Date
    {
        get
        {
            // The time of day is dropped when read.
            return getDate("date").Date;
        }
        set 
        {
            @set("date", new DTime(value));
        }
    }
    public uint ClientId { get { return this.getUInt("client"); } }

    public Letter(DateTime dt, Types t, uint client)
        : this(dt, t, client, false)
    { }

    /// <summary>
    /// Sets the letter's date, type and client and builds the matching body for the same client and
    /// date. The cancellation flag picks the body kind: FYI instead of Initial for MIF, and
    /// Cancellation instead of Initial for CCNF. A new CCNF starts at version 1.
    /// </summary>
    public Letter(DateTime dt, Types t, uint client, bool cancellation)
    {
        set("date", new DTime(dt));
        set("type", (uint)t);
        set("client", client);
        if (t == Types.MIF) mif_ = new MIF(Client.Get(client), dt, (cancellation ? MIF.Types.FYI : MIF.Types.Initial));
        if (t == Types.CCNF)
        {
            ccnf_ = new CCNF(Client.Get(client), dt, cancellation ? CCNF.Types.Cancellation : CCNF.Types.Initial);
            ccnf_.Version = 1;
        }

    }
    /// <summary>
    /// Returns null when the client has no program item on the date, when no Medicaid provider
    /// matches that program's state id, or when the provider is neither CCNF nor day care. CCNF
    /// providers get their letter through the three-argument constructor, so a CCNF letter built
    /// here always starts as Initial.
    /// </summary>
    public static Letter Create(Client c, DateTime date, bool cancellation)
    {
        Client.ProgramItem p = StateDataItem.ItemOnDate(date, c.Profile, typeof(Client.ProgramItem))as Client.ProgramItem;
        if (p == null) return null;
        MedicaidProvider mp = MedicaidProvider.FindByDBId(p.State);
        if (mp == null) return null;

        switch (mp.ProviderType)
        {
            case MedicaidProviderType.CCNF:
                return new Letter(date, Types.CCNF, c.Id);
            case MedicaidProviderType.DayCare:
                return new Letter(date, Types.MIF, c.Id, cancellation);
        }
        return null;
    }
    /// <summary>
    /// Attaching one body kind clears the other, so a letter holds at most one body.
    /// </summary>
    private void AddContent(CCNF c)
    {
        ccnf_ = c;
        mif_ = null;
    }
    private void AddContent(MIF c)
    {
        mif_ = c;
        ccnf_ = null;
    }
 
    /// <summary>
    /// Wraps an item a letter refers to. Only visit cancellations have a constructor and behaviour,
    /// so other types yield an empty UID and text and a save that returns false.
    /// </summary>
    public class Context
    {
        public enum Types { None, SELRABEXCancellation, SVCancellation }

        private Types type_ = Types.None;
        object item_ = null;

        /// <summary>
        /// Key for the wrapped visit: visit 42 gives "selrabex42". It is empty for other types or
        /// when no visit is held.
        /// </summary>
        public string UID
        {
            get 
            {
                string uid = "";
                switch (type_)
                {
                    case Types.SELRABEXCancellation:
                        SELRABEXVisit v = item_ as SELRABEXVisit;
                        if (v!= null)
                        {
                            uid = "selrabex" + v.Id;
                        }
                        break;
                
                }
                return uid;
            }
        }
        /// <summary>
        /// One display line naming the cancelled visit and its date in MM/dd/yyyy form with
        /// slashes.
        /// </summary>
        public string Text
        {
            get
            {
                string txt = "";
                switch (type_)
                {
                    case Types.SELRABEXCancellation:
                        SELRABEXVisit v = item_ as SELRABEXVisit;
                        if (v != null)
                        {
                            txt = "PCS Visit Canceled " + DTime.ToMMddyyyy(v.Date, "/");
                        }
                        break;

                }
                return txt;

            }
        }
        public Context(SELRABEXVisit v)
        {
            type_ = Types.SELRABEXCancellation;
            item_ = v;
        }
        /// <summary>
        /// Updates only the visit's letter column. A letter id above 0 links the visit, while 0
        /// writes null to unlink it. Any other context type returns false, which makes Letter.Save
        /// roll back.
        /// </summary>
        public bool SaveLetter(uint letter, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            bool f = false;
            switch (type_)
            {
                case Types.SELRABEXCancellation:
                    f=  (item_ as SELRABEXVisit).DBUpdate(conn, tran, "letter", letter > 0 ? letter : (uint?)null, ref err);
                    break;

            }
            return f;
        }
    }
    /// <summary>
    /// Wraps this letter in a one-item list so the batch loader does the work.
    /// </summary>
    public bool LoadContent(IDbConnection conn)
    {

        Letter.List_t lst = new Letter.List_t();
        lst.Add(this);
        return LoadContent(conn, lst);
    }
    /// <summary>
    /// Letters are indexed by id, then CCNF, MIF and visit rows are fetched with letter-id range
    /// queries. Each row is attached only when its letter id is in that index; rows for other
    /// letters are ignored. The three queries run in order, and a failed one skips the rest. Two
    /// letters in the list with the same id make the dictionary Add throw.
    /// </summary>
    public static bool LoadContent(IDbConnection conn, Letter.List_t letters)
    {
        uint minId = 0, maxId = 0;

        Dictionary<uint, Letter> dict = new Dictionary<uint,Letter>();

        foreach (Letter l in letters)
        {
            dict.Add(l.Id, l);
            minId = minId > l.Id ? l.Id : minId;
            maxId = maxId < l.Id ? l.Id : maxId; 
        }
        string qry = "select * from ccnf where letter>={0} and letter <= {1}";
        qry = string.Format (qry, minId, maxId);
        CCNF.List_t cl = new CCNF.List_t();

        bool ok = CCNF.LoadList(SqlMacros.QueryCommand(qry, conn), cl);
        if (ok)
        {
            foreach (CCNF c in cl)
            {
                uint lid = c.getUInt("letter");
                Letter l = dict.ContainsKey(lid) ? dict[lid] : null;
                if (l != null) l.AddContent(c);
            }
        }
        if (ok)
        {
            qry = "select * from mif where letter>={0} and letter <= {1}";
            qry = string.Format(qry, minId, maxId);
            MIF.List_t ml = new MIF.List_t();

            ok = MIF.LoadList(SqlMacros.QueryCommand(qry, conn), ml);
            if (ok)
            {
                foreach (MIF c in ml)
                {
                    uint lid = c.getUInt("letter");
                    Letter l = dict.ContainsKey(lid) ? dict[lid] : null;

                    if (l != null) l.AddContent(c);
                }
            }
        }
        if (ok)
        {
            qry = "select * from selrabex_visits where not letter is null and (letter >={0} and letter <= {1})";
            qry = string.Format(qry, minId, maxId);

            SELRABEXVisit.List_t vl = new SELRABEXVisit.List_t();
            ok = SELRABEXVisit.LoadList(SqlMacros.QueryCommand(qry, conn), vl);
            if (ok)
            {
                foreach (SELRABEXVisit f in vl)
                {
                    // Visits are appended as new contexts next to any already present, not
                    // replacing them.
                    if (dict.ContainsKey(f.Letter))
                    {
                        dict[f.Letter].AddContext(new Context(f));
                    }
                }
            }

        }
        return ok;
    }
    /// <summary>
    /// All letters of one client, newest date first, with bodies and visits attached.
    /// </summary>
    public static bool Load(IDbConnection conn, uint client, Letter.List_t result)
    {
        string s = string.Format(@"select * from letters where client = {0} order by date desc", client);
        bool ok = Letter.LoadList(SqlMacros.QueryCommand(s, conn), result);
        ok = ok ? LoadContent(conn, result) : ok;
        return ok;

    }
    /// <summary>
    /// Succeeds only when exactly one letter has that id; otherwise it returns false and leaves
    /// result as it was.
    /// </summary>
    public static bool Load(IDbConnection conn, uint id, ref Letter result)
    {
        Letter.List_t l = new Letter.List_t();

        string s = string.Format(@"select * from letters where id = {0}", id);
        bool ok = Letter.LoadList(SqlMacros.QueryCommand(s, conn), l);
        ok = ok ? LoadContent(conn, l) : ok;
        if (l.Count == 1)
        {
            result = l[0];
        }
        else
        {
            ok = false;
        }
        return ok;
    }
    /// <summary>
    /// Letters of one client dated from 'from' to 'to' inclusive, ordered by id, with both dates
    /// formatted by SqlMacros.SqlValue.
    /// </summary>
    public static bool Load(IDbConnection conn, uint client, DateTime from, DateTime to, Letter.List_t result)
    {
        string s = string.Format(@"select * from letters where client = {0} and date>={1} and date <={2} order by id",
            client, SqlMacros.SqlValue(from), SqlMacros.SqlValue(to));
        bool ok = Letter.LoadList(SqlMacros.QueryCommand(s, conn), result);
        ok = ok ? LoadContent(conn, result) : ok;
        return ok;

    }
    /// <summary>
    /// Same range query as above, but across every client.
    /// </summary>
    public static bool Load(IDbConnection conn,  DateTime from, DateTime to, Letter.List_t result)
    {
        string s = string.Format(@"select * from letters where date>={0} and date <={1} order by id",
            SqlMacros.SqlValue(from), SqlMacros.SqlValue(to));
        bool ok = Letter.LoadList(SqlMacros.QueryCommand(s, conn), result);
        ok = ok ? LoadContent(conn, result) : ok;
        return ok;
    }

    /// <summary>
    /// Rebuilds the context list from the visits whose letter column holds this id and drops
    /// pending removals, so unsaved context edits are lost.
    /// </summary>
    public bool LoadContext(IDbConnection conn)
    {
        context_.Clear();
        removedContext_.Clear();
        SELRABEXVisit.List_t l = new SELRABEXVisit.List_t();
        bool ok = SELRABEXVisit.LoadList(SqlMacros.QueryCommand("select * from selrabex_visits where letter = " + this.Id, conn), l);
        if (ok)
        {
            foreach (SELRABEXVisit v in l) context_.Add(new Context(v));
        }

        return ok;
    }
    public List<Context> ContextList { get { return context_; } }
    public void AddContext(Context c)
    {
        context_.Add(c);
    }
    /// <summary>
    /// The removed context is kept so the next Save can unlink its visit in the database.
    /// </summary>
    public void RemoveContext(Context c)
    {
        removedContext_.Add(c);
        context_.Remove(c);

    }

}
