/*
 * Provides two cached, database-backed item types: referral sources, and screening forms keyed by
 * SSN. Both load on first use and set their table names during load. Open checks the user's role
 * and input, asks for a referral source, and then updates an existing form or saves a new one.
 * After a successful save it reloads the form cache.
 */
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using CMN;
using Utils.Dialog;
using System.Linq;
using System.Windows.Forms;


namespace Ref
{
    public class Refferal : DBItem<Refferal>
    {
        public string Name { get { return getString("name"); } }

        /// <summary>
        /// Null until the first Load; each Load replaces the whole dictionary.
        /// </summary>
        static Dict_t refs_ = null;
        
        /// <summary>
        /// Sets the table name on first use, then reads every row into a new dictionary.
        /// </summary>
        public static bool Load()
        {
            init();
            refs_ = new Dict_t();
            string sql = " select * from " + DBTable;
            using (IDbCommand r = SqlMacros.QueryCommand(sql, DBUtils.OpenConnection, null))
            {
                return LoadDict(r, refs_);
            }
        }

        /// <summary>
        /// Loads on first access; later reads return the cached dictionary.
        /// </summary>
        static public Dict_t Refs
        {
            get
            {
                if (refs_ == null)
                    Load();
                return refs_;
            }
        }
        private static void init()
        {
            if (DBTable == null || DBTable.Length == 0)
            {
                DBTable = "billing__refferals";
            }
        }
    }

    public class ScreeningForm : DBItem<ScreeningForm>
    {
        public ScreeningForm(){}
        /// <summary>
        /// A referral of 0 is stored as null, meaning none.
        /// </summary>
        public ScreeningForm(string ln, string fn, string ssn, uint refferal, string username)
        {
            @set("lastname", ln);
            @set("firstname", fn);
            @set("ssn", ssn);
            if (refferal != 0)
                @set("refferal", refferal);
            else
                @set("refferal", null);
            @set("username", username);
        }
        private static void init()
        {
            if (DBTable == null || DBTable.Length == 0)
            {
                DBTable = "billing__screeningforms";
            }
        }

        /// <summary>
        /// Keyed by SSN; if two rows share an SSN, the later row loaded replaces the earlier.
        /// </summary>
        static Dictionary<string, ScreeningForm> scr_ = null;
        public static bool Load(IDbConnection conn)
        {
            init();
            scr_ = new Dictionary<string, ScreeningForm>();
            List_t list = new List_t();
            if(LoadList(SqlMacros.QueryCommand(
                "select * from " + DBTable, conn, null), list))
            {
                foreach (ScreeningForm f in list)
                    scr_[f.getString("ssn")] = f;

                return true;
            }
            return false;
        }
        /// <summary>
        /// Loads the cache on first call and returns null for an unknown SSN.
        /// </summary>
        public static ScreeningForm Get(string ssn, IDbConnection conn)
        {
            if (scr_ == null)
                Load(conn);

            return scr_.ContainsKey(ssn) ? scr_[ssn] : null;
        }

        public static uint GetRef(string ssn, IDbConnection conn)
        {
            ScreeningForm f = Get(ssn, conn);
            // Returns 0 when no form exists for the SSN.
            return f == null ? 0 : f.getUInt("refferal");
        }

        public static bool Open(IDbConnection conn,
            string firstname, string lastname, string ssn)
        {
            if (!User.Current.HasRole("screening"))
                return false;

            // Proceeds only with both names given and an SSN of exactly 11 characters.
            if (firstname.Length > 0 && lastname.Length > 0 && ssn.Length == 11)
            {
                Refferal.Load();
                
                ScreeningForm f = Get(ssn, conn);
                DBItem<Refferal>.List_t refs = new DBItem<Refferal>.List_t();
                // A blank first entry lets the user pick no referral.
                refs.Add(new Refferal());
                refs.AddRange(Refferal.Refs.Values.ToArray());

                AskItem d = new AskItem(refs.ToArray(), "Id", "Name");
                if (f!=null && f.getUInt("refferal") != 0)
                    d.Value = Refferal.Refs[f.getUInt("refferal")];
                if(d.ShowDialog()==DialogResult.OK)
                {
                    Refferal r = d.Value as Refferal;
                    ScreeningForm f2 = new ScreeningForm(lastname, firstname, ssn,
                        r.Id, User.Current.Name);
                    bool res;
                    if (f != null)
                    {
                        // Keeps the existing Id so the save updates that row instead of adding
                        // one.
                        uint id = f.Id;
                        f.CloneFrom(f2);
                        f.Id = id;
                    }
                    else
                    {
                        f = f2;
                    }

                    res = f.DBSaveMessage(conn);
                    
                    if (res)
                    {
                        // Reloads the cache so Get sees the saved form.
                        res = Load(conn);
                    }
                    return res;
                }
            }
            // Returns false for a missing role, bad input or a cancelled dialog.
            return false;
        }
    }
}
