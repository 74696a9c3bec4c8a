/*
 * Holds one visit record for a client, with fixed columns plus two open-ended sets of child rows:
 * numeric D fields and string S fields, each keyed by a member name. FromJSON fills the fixed
 * columns from known keys and sends every other key to SetDField or SetSField by its first letter;
 * ToJSON writes them back out with a leading underscore on field keys. LoadFields reads the child
 * rows for a saved visit. Save writes the visit row and then deletes and re-inserts all of its
 * child rows. The static Titles list pairs display text with the D, B and S keys that the child
 * fields use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Common;
using Newtonsoft.Json;


public class SVVisit : CMN.DBItem<SVVisit>, Profile.IDateUniqueItem, Profile.IDateItem, Client.IClientItem
{
    public void FromJSON(string json)
    {
        if (string.IsNullOrEmpty(json))
            return;
        // Values come back as JSON types, so numbers arrive as long and are converted below before
        // use.
        Dictionary<string, object> data = JsonConvert.DeserializeObject(json, typeof(Dictionary<string, object>)) as Dictionary<string, object>;
        string[] items = new string[]{
            "vital1","vital2","vital3","vital4","vital5","vital6","vital7",
            "comments", "signature", "signDate"
        };
        foreach (string key in items)
            if (data.ContainsKey(key))
            {
                string value = data[key] == null ? null : data[key].ToString();
                // Vital readings longer than 10 characters are cut, so "120/80 sitting" is stored
                // as "120/80 sit".
                if (key.StartsWith("vital") && value != null && value.Length > 10)
                    value = value.Substring(0, 10);
                set(key, value);
            }
        // These values come in as strings or numbers and are converted to unsigned numbers, so "3"
        // is stored as 3. A null value gives 0.
        string[] uintItems = new string[]{"general", "activityLevel", "assistanceNeeded"};
        foreach (string key in uintItems)
            if (data.ContainsKey(key))
                set(key, Convert.ToUInt32(data[key]));
        // A present but empty or non-string datePCP clears the date; otherwise it is parsed as
        // month/day/year with "/" separators.
        string datePCP = "datePCP";
        if (data.ContainsKey(datePCP))
        {
            string sdatePCP = data[datePCP] as string;
            set(datePCP, string.IsNullOrEmpty(sdatePCP) ? null : DTime.fromMMddyyyy(sdatePCP, "/"));
        }
        // Keys handled above are skipped first because several share the routing prefixes: datePCP
        // starts with "d" and signature and signDate start with "s".
        foreach(string key in data.Keys)
        {
            if (items.Contains(key))
                continue;
            if (uintItems.Contains(key))
                continue;
            if (datePCP == key)
                continue;
            // Keys starting with "b" or "d" become numeric fields, so "d104": "1" stores 1. A
            // non-string S value becomes null in SetSField, which then stores nothing.
            if (key.StartsWith("b") || key.StartsWith("d"))
                SetDField(key, Convert.ToUInt32(data[key]));
            if (key.StartsWith("s"))
                SetSField(key, data[key] as string);
        }
    }
    /// <summary>
    /// Builds a single-quoted object rather than strict JSON. D and S fields are written under "_"
    /// plus their key, followed by the fixed columns and the nurse's name. signature and signDate
    /// are read by FromJSON but are not written here.
    /// </summary>
    public string ToJSON()
    {
        string json = "{";
        List<string> fields = new List<string>();
        // D values are written as quoted strings, so a value of 1 under d104 becomes '_d104':'1'.
        fields.AddRange(DFields.Select<KeyValuePair<string, SVVisit.DField>, string>(field => FieldToJSON("_" + field.Key, field.Value.Value.ToString())));
        fields.AddRange(SFields.Select<KeyValuePair<string, SVVisit.SField>, string>(field => FieldToJSON("_" + field.Key, field.Value.Value)));
        string[] items = new string[]{"vital1","vital2","vital3","vital4","vital5","vital6","vital7","comments"};
        foreach (string key in items)
            fields.Add(FieldToJSON(key, getString(key)));
        items = new string[]{"general", "activityLevel", "assistanceNeeded"};
        foreach (string key in items)
            fields.Add(FieldToJSON(key, getUInt(key).ToString()));
        fields.Add(FieldToJSON("datePCP", DTime.ToMMddyyyy(getDate("datePCP"), "/")));
        fields.Add(FieldToJSON("nurse", Nurse.FindName(NurseId)));
        json += string.Join(",", fields);
        json += "}";
        return json;
    }
    /// <summary>
    /// The value is escaped for a single-quoted JSON string, so O'Neil becomes 'O\'Neil'.
    /// </summary>
    private string FieldToJSON(string name, string value)
    {
        // A null value is written as an empty quoted string.
        return string.Format("'{0}':{1}", name, JsonConvert.ToString(value == null ? "" : value, '\''));
    }
    
    /// <summary>
    /// Returns the latest visit date on or before d for this client whose D field with key code
    /// holds value, for example the last visit where d104 was 1. max over zero matching rows yields
    /// NULL, which comes back as DBNull and is returned as null.
    /// </summary>
    public static DTime LoadLastFieldDDate(DateTime d, string code, int value, uint client)
    {
        string sql = "select max(sv.date) as date"
            + "  from sv_visits sv inner join sv_visits_d d on d.visit = sv.id"
            + " where d.value = {0} and d.member={1} and sv.client={2} and sv.date <= {3}";
        sql = string.Format(sql, value, SqlMacros.SqlValue(code), client, SqlMacros.SqlValue(d));

        object val = SqlMacros.QueryCommand(sql,
            DBUtils.OpenConnection, null).ExecuteScalar();
        val = val == DBNull.Value ? null : new DTime((DateTime)val);
        return val as DTime;
    }

    /// <summary>
    /// Matches the visit date exactly and returns the first matching visit. It returns null when
    /// nothing matches or the load reports failure.
    /// </summary>
    public static SVVisit Find(uint clientId, DateTime date)
    {
        List_t list = new List_t();
        string sql = "select * from {0} where client = {1} and date = {2} ";
        sql = string.Format(sql, DBTable, clientId, SqlMacros.SqlValue(date));
        return LoadList(SqlMacros.QueryCommand(sql,
            DBUtils.OpenConnection, null), list) 
            ? list.FirstOrDefault() : null;
    }

    /// <summary>
    /// Built on first access and then reused, so every caller shares the same dictionary instance
    /// and any change made through it persists. The keys are the ones used for diet selections.
    /// </summary>
    public static Dictionary<string, string> Diets
    {
        get
        {
            if (diets_ == null)
            {
                diets_ = new Dictionary<string, string>();
                diets_.Add("diet_1", "Diabetic");
                diets_.Add("diet_2", "Low Sodium");
                diets_.Add("diet_3", "Low Fat / Low Cholesterol");
                diets_.Add("diet_4", "Renal");
                diets_.Add("diet_5", "Regular");
                diets_.Add("diet_6", "Other");
            }
            return diets_;
        }
    }

    /// <summary>
    /// Built lazily and shared, in the same way as Diets.
    /// </summary>
    public static Dictionary<string, string> Hygienes
    {
        get
        {
            if (hyg_ == null)
            {
                hyg_ = new Dictionary<string, string>();
                hyg_.Add("hyg_1", "Toileting");
                hyg_.Add("hyg_2", "Bathing");
                hyg_.Add("hyg_3", "Oral Hygiene");
                hyg_.Add("hyg_4", "Dressing");
                hyg_.Add("hyg_5", "Eating");
            }
            return hyg_;
        }
    }

    /// <summary>
    /// Built lazily and shared, in the same way as Diets.
    /// </summary>
    public static Dictionary<string, string> MentalStatus
    {
        get
        {
            if (mentals_ == null)
            {
                mentals_ = new Dictionary<string, string>();
                mentals_.Add("mental_1", "Alert");
                mentals_.Add("mental_2", "Oriented");
                mentals_.Add("mental_3", "Disoriented");
                mentals_.Add("mental_4", "Forgetful");
                mentals_.Add("mental_5", "Depressed");
                mentals_.Add("mental_6", "Anxious");
                mentals_.Add("mental_7", "Agitated");
                mentals_.Add("mental_8", "Other");
            }
            return mentals_;
        }
    }

    static Dictionary<string, string> diets_ = null;
    static Dictionary<string, string> hyg_ = null;
    static Dictionary<string, string> mentals_ = null;

    public class jsonRecord
    {
        public string Name { get; set; }
        public Object Value { get; set; }
    };


    /// <summary>
    /// A display line for the visit form. The text is split on commas into Items, so "Lung
    /// sounds:,[s118]" gives "Lung sounds:" and "[s118]". Bracketed pieces name B or S field keys,
    /// and Key names the D field for the whole line. An empty text gives one empty item.
    /// </summary>
    public class Title
    {
        public List<string> Items
        {
            get { return items; }
        }
        private List<string> items = new List<string>();
        public string Key = null;

        public Title(string text, string key)
        {
            items = new List<string>(text.Split(','));
            Key = key;
        }

        public Title(string text)
            : this(text, null)
        {
        }
    }

    static List<Title> titles = null;
    /// <summary>
    /// Built once in this order, which is the order of the form's sections. Entries without a key
    /// are headings or spacer lines.
    /// </summary>
    public static List<Title> Titles
    {
        get
        {
            if (titles == null)
            {
                titles = new List<Title>();
                titles.Add(new Title("1. CARDIOVASCULAR"));
                titles.Add(new Title("Heart rhythm:"));
                titles.Add(new Title("   Regular rhythm", "b103"));
                titles.Add(new Title("   Irregular rhythm", "d104"));
                titles.Add(new Title("Chest pain:", "d105"));
                titles.Add(new Title("Edema:", "d106"));
                titles.Add(new Title("   Type:"));
                titles.Add(new Title("      Pitting", "d108"));
                titles.Add(new Title("      Non-pitting", "d109"));
                titles.Add(new Title("   Location and Size:"));
                titles.Add(new Title("      Generalized", "d111"));
                titles.Add(new Title("      Local:", "d112"));
                titles.Add(new Title("     RUE(,[b113a],)  LUE(,[b113b],)", "d113"));
                titles.Add(new Title("     RLE(,[b114a],)  LLE(,[b114b],)", "d114"));

                titles.Add(new Title("2. RESPIRATORY"));
                titles.Add(new Title("Lung sounds:,[s118]", "d118"));
                titles.Add(new Title("[s119]"));
                titles.Add(new Title("Dyspnea / SOB", "d120"));
                titles.Add(new Title("   With exertion", "d121"));
                titles.Add(new Title("   Without exertion", "d122"));
                titles.Add(new Title("Oxygen:,[s201]", "d201"));
                titles.Add(new Title("[s202]"));
                titles.Add(new Title("Cough:"));
                titles.Add(new Title("   Productive", "d204"));
                titles.Add(new Title("   Non-productive", "d205"));
                titles.Add(new Title(""));

                titles.Add(new Title("3. GI"));
                titles.Add(new Title("Indigestion ,[b208a], / Heartburn ,[b208b]", "d208"));
                titles.Add(new Title("Nausea ,[b209a],/ Vomiting ,[b209b]", "d209"));
                titles.Add(new Title("Appetite", "d210"));
                titles.Add(new Title("Flatus", "d211"));
                titles.Add(new Title("Diarrhea", "d212"));
                titles.Add(new Title("Constipation", "d213"));
                titles.Add(new Title("Date of last BM:,[s214]"));
                titles.Add(new Title(""));

                titles.Add(new Title("4. GU"));
                titles.Add(new Title("Burning pain", "d217"));
                titles.Add(new Title("Frequency", "d219"));
                titles.Add(new Title("Urgency", "d220"));
                titles.Add(new Title("Nocturia,[s221]", "d221"));
                titles.Add(new Title("Incontinence", "d222"));

                titles.Add(new Title("5. MOBILITY"));
                titles.Add(new Title("Poor balance", "d302"));
                titles.Add(new Title("Unsteady gait", "d303"));
                titles.Add(new Title("Ambulation,[s304]", "d304"));
                titles.Add(new Title("Cast,[s308]", "d308"));
                titles.Add(new Title("Supportive devices:,[s309]", "d309"));
                titles.Add(new Title("[s310]"));

                titles.Add(new Title("6. SKIN"));
                titles.Add(new Title("Integrity"));
                titles.Add(new Title("   Lesion,[s313]", "d313"));
                titles.Add(new Title("   Bruises,[s314]", "d314"));
                titles.Add(new Title("   Rash,[s317]", "d317"));
                titles.Add(new Title("   Other:,[s319]", "d319"));
                titles.Add(new Title(""));

                titles.Add(new Title("7. MUSCULOSCELETAL"));
                titles.Add(new Title("Weakness", "d322"));
                titles.Add(new Title("Joint Pain:,[s401]", "d401"));
                titles.Add(new Title("Swollen Joints:,[s403]", "d403"));
                titles.Add(new Title("Stiffness,[s404]", "d404"));
                titles.Add(new Title("Leg cramps", "d405"));
                titles.Add(new Title("Numbness,[s406]", "d406"));
                titles.Add(new Title("ROM:"));
                titles.Add(new Title("      RUE(,[b408a],)  LUE(,[b408b],)", "d408"));
                titles.Add(new Title("      RLE(,[b409a],)  LLE(,[b409b],)", "d409"));
                titles.Add(new Title(""));

                titles.Add(new Title("8. NERVOUS  SYSTEM"));
                titles.Add(new Title("Headache", "d412"));
                titles.Add(new Title("Vertigo(,[b413a],)  Dizziness(,[b413b],)", "d413"));
                titles.Add(new Title("Tinnitus,[s414]", "d414"));
                titles.Add(new Title("Tremors,[s415]", "d415"));
                titles.Add(new Title("Aphasia ,[b417a],/ Inarticulate speech ,[b417b]", "d417"));
                titles.Add(new Title(""));

                titles.Add(new Title("9. PSYCHOSOCIAL"));
                titles.Add(new Title("Coping ability", "d420"));
                titles.Add(new Title("Delaved grieving reaction", "d421"));
                titles.Add(new Title("", "d422"));
            }
            return titles;
        }
    }


    /// <summary>
    /// Copies the field dictionaries entry by entry with Clone, so the copy and the source do not
    /// share field objects. The loaded flag is copied too, so a cloned visit does not reload its
    /// fields unless forced.
    /// </summary>
    public override void CloneFrom(SVVisit t)
    {
        dfields_.Clear();
        foreach (DField field in t.dfields_.Values)
        {
            dfields_.Add(field.Key, field.Clone());
        }
        sfields_.Clear();
        foreach (SField field in t.sfields_.Values)
        {
            sfields_.Add(field.Key, field.Clone());
        }
        loaded_ = t.loaded_;
        base.CloneFrom(t);
    }

    public override SVVisit Clone()
    {
        SVVisit clone = new SVVisit();
        clone.CloneFrom(this);
        return clone;
    }



    public static bool Load(IDbConnection conn, List<Client.IClientItem> items)
    {
        return Load(conn, items, 0);
    }

    /// <summary>
    /// A client id of 0 drops the filter and loads every visit. Visits are appended to items only
    /// when the whole load succeeds.
    /// </summary>
    private static bool Load(IDbConnection conn, List<Client.IClientItem> items, uint client)
    {
        List_t list = new List_t();
        string sql = "select * from " + CMN.DBItem<SVVisit>.DBTable;
        if (client != 0)
            sql += " where client = " + client;
        bool res = LoadList(SqlMacros.QueryCommand(sql
            , conn, null), list);
        if (res)
        {
            foreach (SVVisit item in list)
            {
                items.Add(item);
            }
        }
        return res;

    }

    /// <summary>
    /// The client's cached SVVisit entries are replaced only on success; a failed load leaves the
    /// old entries in place.
    /// </summary>
    public static bool Load(IDbConnection conn, Client client)
    {
        List<Client.IClientItem> items = new List<Client.IClientItem>();
        bool res = Load(conn, items, client.Id);
        if (res)
        {
            client.Storage.Remove(typeof(SVVisit));
            foreach (Client.IClientItem item in items)
                client.Storage.AddItem(item);
        }
        return res;
    }

    public DateTime Date
    {
        // The time of day is dropped, so callers compare whole dates only.
        get { return getDate("date").Date; }
        set { set("date", new DTime(value)); }
    }

    public uint ClientId
    {
        get { return getUInt("client"); }
        set { set("client", value); }
    }

    public uint UserRecord
    {
        get { return getUInt("userrecord"); }
        set { set("userrecord", value); }
    }

    public DTime DateRecord
    {
        get { return getDate("daterecord"); }
        set { set("daterecord", value); }
    }

    public uint NurseId
    {
        get { return getUInt("nurse"); }
        // Zero is stored as null rather than 0, so an unassigned nurse is written as an empty
        // column.
        set
        {
            if (value == 0)
                set("nurse", null);
            else
                set("nurse", value);
        }
    }


    /// <summary>
    /// Runs inside the caller's transaction and stops at the first failure, leaving the message in
    /// err. For an existing visit, all child rows are deleted and then re-created from the
    /// in-memory dictionaries, so any field removed from a dictionary disappears from the database.
    /// </summary>
    public bool Save(IDbConnection conn, IDbTransaction tran, ref string err)
    {
        bool isNew = Id == 0;
        bool res = isNew ? DBCreate(conn, tran, ref err) : DBUpdate(conn, tran, ref err);
        if (res && !isNew)
        {
            res = DField.DeleteByVisit(conn, tran, Id, ref err);
            res = res ? SField.DeleteByVisit(conn, tran, Id, ref err) : res;
        }
        if (res)
            foreach (SField field in SFields.Values)
            {
                // Resetting Id makes DBCreate insert a fresh row even for a field that was loaded
                // from the database. Setting visit points the row at this visit's Id after the
                // visit row is written.
                field.Id = 0;
                field.set("visit", Id);
                res = field.DBCreate(conn, tran, ref err);
                if (!res)
                    break;
            }
        if (res)
            foreach (DField field in DFields.Values)
            {
                field.Id = 0;
                field.set("visit", Id);
                res = field.DBCreate(conn, tran, ref err);
                if (!res)
                    break;
            }
        return res;
    }

    /// <summary>
    /// Returns false without touching the database for an unsaved visit (Id 0). Child rows are
    /// removed before the visit row so none are left pointing at the deleted id.
    /// </summary>
    public bool Delete(IDbConnection conn, IDbTransaction tran, ref string err)
    {
        bool res = false;

        if (Id != 0)
        {
            res = DField.DeleteByVisit(conn, tran, Id, ref err);
            res = res ? SField.DeleteByVisit(conn, tran, Id, ref err) : res;
            res = res ? DBDelete(conn, tran, ref err) : res;
        }
        return res;
    }



    /// <summary>
    /// A missing key reads as "", the same as a stored empty string.
    /// </summary>
    public string SValue(string key)
    {
        return sfields_.ContainsKey(key) ? sfields_[key].Value : "";
    }

    public uint DValue(string key)
    {
        // A missing key reads as 0.
        return dfields_.ContainsKey(key) ? dfields_[key].Value : 0;
    }

    public bool BValue(string key)
    {
        // True only for a stored value of exactly 1, so 2 or a missing key gives false.
        return dfields_.ContainsKey(key) && dfields_[key].Value == 1;
    }



    public Dictionary<string, DField> DFields
    {
        get { return dfields_; }
    }

    public Dictionary<string, SField> SFields
    {
        get { return sfields_; }
    }

    /// <summary>
    /// Accepts only a boxed uint or int, so a long or a numeric string returns false. A negative
    /// int makes Convert.ToUInt32 throw OverflowException. An existing field keeps its row object
    /// and only its value changes; a new field is tagged with the current Id.
    /// </summary>
    public bool SetDField(string key, object value)
    {
        if (value == null)
            return false;
        if (value.GetType() != typeof(uint) && value.GetType() != typeof(int))
            return false;
        
        value = Convert.ToUInt32(value);

        if (key == null || key.Length == 0)
        {
            return false;
        }
        DField field = dfields_.ContainsKey(key) ? dfields_[key] : null;
        if (field == null)
        {
            field = new DField(Id, (uint)value, key);
            dfields_[key] = field;
        }
        else
            field.Value = Convert.ToUInt32(value);
        return true;
    }


    /// <summary>
    /// Accepts only a string; an empty string is stored as a value. The value replaces the one on
    /// an existing field or creates a new field under the current Id.
    /// </summary>
    public bool SetSField(string key, object value)
    {
        if (value == null)
            return false;
        if (value.GetType() != typeof(string))
            return false;
        string svalue = value as string;
        if (key == null || key.Length == 0)
        {
            return false;
        };
        SField field = sfields_.ContainsKey(key) ? sfields_[key] : null;
        if (field == null)
        {
            field = new SField(Id, svalue, key);
            sfields_[key] = field;
        }
        else
            field.Value = svalue;
        return true;
    }



    /// <summary>
    /// Set by LoadFields and copied by CloneFrom; a true value stops LoadFields from re-reading the
    /// child rows unless forced.
    /// </summary>
    bool loaded_ = false;
    private Dictionary<string, DField> dfields_ = new Dictionary<string, DField>();
    private Dictionary<string, SField> sfields_ = new Dictionary<string, SField>();

    public bool Loaded
    {
        get { return loaded_; }
    }

    /// <summary>
    /// When not yet loaded or forced, the dictionaries are replaced, which discards unsaved
    /// in-memory fields. An unsaved visit (Id 0) ends with empty dictionaries and stays unloaded. S
    /// fields are read only if the D fields loaded.
    /// </summary>
    public bool LoadFields(IDbConnection conn, bool force)
    {
        bool res = false;
        if (force)
            loaded_ = false;
        if (!loaded_)
        {
            dfields_ = new Dictionary<string, DField>();
            sfields_ = new Dictionary<string, SField>();

            if (Id != 0)
            {
                res = DField.Load(conn, Id, dfields_);
                res = res ? SField.Load(conn, Id, sfields_) : res;
            }
            loaded_ = res;
        }
        return res;

    }

    /// <summary>
    /// One numeric child row of a visit, holding the visit id, the member key and an unsigned
    /// value; B keys are stored here as well.
    /// </summary>
    public class DField : CMN.DBItem<DField>
    {
        public DField(uint svisit, uint value, string key)
        {
            set("visit", svisit);
            set("value", value);
            set("member", key);
        }

        public DField()
        {
        }

        public uint Visit
        {
            get { return getUInt("visit"); }
        }

        public string Key
        {
            get { return getString("member"); }
        }

        public uint Value
        {
            get { return getUInt("value"); }
            set { set("value", value); }
        }

        /// <summary>
        /// Any value other than 1 reads as false.
        /// </summary>
        public bool AsBool { get { return Value == 1; } }

        public static bool DeleteByVisit(IDbConnection conn, IDbTransaction tran, 
            uint visit, ref string err)
        {
            string sql = "delete from " + CMN.DBItem<DField>.DBTable + " where visit = " + visit;
            int res = DeleteRows(SqlMacros.QueryCommand(sql, conn, tran), ref err);
            // Deleting zero rows still counts as success; only a negative result from DeleteRows
            // means failure.
            return res >= 0;
        }

        public static bool Load(IDbConnection conn, uint visit, Dictionary<string, DField> result)
        {
            List_t list = new List_t();
            bool res = LoadList(SqlMacros.QueryCommand("select * from "
                + CMN.DBItem<DField>.DBTable + " where visit = " + visit, conn, null), list);
            if (res)
            {
                foreach (DField item in list)
                {
                    // Keyed by member name; two rows with the same member for one visit make
                    // Dictionary.Add throw ArgumentException.
                    result.Add(item.Key, item);
                }
            }
            return res;
        }
    } //DField

    /// <summary>
    /// One string child row of a visit, with the same visit and member columns as DField.
    /// </summary>
    public class SField : CMN.DBItem<SField>
    {
        public SField(uint svisit, string value, string key)
        {
            set("visit", svisit);
            set("value", value);
            set("member", key);
        }

        public uint Visit
        {
            get { return getUInt("visit"); }
        }

        public string Key
        {
            get { return getString("member"); }
        }
        public string Value
        {
            get { return getString("value"); }
            set { set("value", value); }
        }

        public SField()
        {
        }

        public static bool DeleteByVisit(IDbConnection conn, IDbTransaction tran, uint visit, ref string err)
        {
            string sql = "delete from " + CMN.DBItem<SField>.DBTable + " where visit = " + visit;
            int res = DeleteRows(SqlMacros.QueryCommand(sql, conn, tran), ref err);
            // As with DField, deleting zero rows still counts as success.
            return res >= 0;
        }

        public static bool Load(IDbConnection conn, uint visit, Dictionary<string, SField> result)
        {

            List_t list = new List_t();
            bool res = LoadList(SqlMacros.QueryCommand("select * from "
                + CMN.DBItem<SField>.DBTable + " where visit = " + visit, conn, null), list);
            if (res)
            {
                foreach (SField item in list)
                {
                    // As with DField, a duplicate member key for the same visit makes
                    // Dictionary.Add throw ArgumentException.
                    result.Add(item.Key, item);
                }
                return true;
            }
            return false;
        }
    } //SField
}
