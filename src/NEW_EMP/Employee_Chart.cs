/*
 * Loads chart types and each employee's chart items from the database and shows them in a grid.
 * ChartType keeps a lazily loaded static dictionary of all types, and ChartItem reads it to
 * resolve its own optional flag and expiry rule. EmployeeChartWidget loads the chosen employee's
 * items keyed by type id, then adds one grid row per type, filled from the matching item or from
 * the type's defaults alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Data;
using Drawing = System.Drawing;

using CMN;


namespace NEW_EMP
{
    public class ChartType : CMN.DBItem<ChartType>
    {
        public string Title { get { return getString("title"); } }
        public bool TextValue { get { return getBool("text_value"); } }
        public bool ExpireDate { get { return getBool("expire_date"); } }
        /// <summary>
        /// Months added to an item's Date to get its expiry; 0 means the expiry is stored on the
        /// item instead.
        /// </summary>
        public uint ExpirePeriod { get { return getUInt("expire_period", 0); } } // Months
        public bool Optional { get { return getBool("optional"); } }
        public bool Reminder { get { return getBool("reminder"); } }

        public static bool Load(System.Data.IDbConnection conn)
        {
            // The cache is replaced before loading, and on failure it goes back to null so the
            // next Types access tries again.
            info_ = new Dict_t();
            var all  = new List_t();
            var bRes = LoadList(CMN.DB.QueryCommand("select * from " + DBTable + " order by sort,id", conn), all);
            if (!bRes)
                info_ = null;
            else
                foreach (var t in all)
                    info_.Add(t.Id, t);
            return bRes;
        }

        public static Dict_t Types
        {get 
            {
                // Loads on first use; the Load result is not checked, so after a failed load this
                // returns null.
                if (null == info_)
                    Load( DBUtils.OpenConnection );
                return info_;
            }
            
        }
        static Dict_t info_ = null;
    }

    public class ChartItem: DBItem<ChartItem>, IEmployeeItem
    {
        // IDateItem implementation
        public DTime StartDate { get { return null; } set { } }
        public DTime EndDate { get { return null; } set { } }

        public ChartItem()
        {
        }
        /// <summary>
        /// Creates a new record for the given type and employee, dated today with the time stripped
        /// and stamped with the current user's id.
        /// </summary>
        public ChartItem(uint type, uint employee)
        {
            set("type", type);
            set("employee", employee);
            set("date", new DTime(DateTime.Now.Date));
            set("userrecord", User.Current.Id);
        }
        /// <summary>
        /// Adds into result keyed by type id without clearing it first; if two rows share a type,
        /// the one read later replaces the earlier.
        /// </summary>
        public static bool LoadForEmployee(uint employee, System.Data.IDbConnection conn, System.Data.IDbTransaction tran, ChartItem.Dict_t result)
        {
            var all = new List_t();
            var bRes = LoadList(CMN.DB.QueryCommand("select * from " + DBTable + " where employee = " + employee, conn, tran), all);
            if (bRes)
                foreach (var item in all)
                    result[item.TypeId] = item;
            return bRes;
        }
        public enum RequiredStatus { Default, Required, Optional }
        /// <summary>
        /// Appends chart items of every employee to items and keeps what is already there.
        /// </summary>
        public static bool Load(System.Data.IDbConnection conn, List<IEmployeeItem> items)
        {
            List_t registered = new List_t();
            var bRes = LoadList(SqlMacros.QueryCommand("select * from " + DBTable, conn, null), registered);
            if (bRes)
                foreach (var reg in registered)
                    items.Add(reg);
            return bRes;
        }
        /// <summary>
        /// Cast from the stored integer: 0 is Default, 1 Required, 2 Optional.
        /// </summary>
        public RequiredStatus IsRequired {get { return (RequiredStatus)getInt("required"); }}
        /// <summary>
        /// An explicit per-item setting wins; Default falls back to the type's Optional flag.
        /// </summary>
        public bool IsRealOptional {get { return IsRequired == RequiredStatus.Optional || (IsRequired == RequiredStatus.Default && Type.Optional); }}
        public uint EmployeeId { get { return getUInt("employee"); } }
        public uint TypeId { get { return getUInt("type"); } }
        public string Value { get { return getString("value"); } }
        public DTime Date { get { return getDate("date"); } set { set("date", value); } }

        public ChartType Type { get { return ChartType.Types[TypeId]; } }
        public string RequiredText 
        { 
            get 
            { 
                // For example, required 0 on an optional type gives "Optional (default)", and
                // required 1 gives "Required".
                string result = IsRealOptional ? "Optional" : "Required"; ;
                if ( IsRequired == RequiredStatus.Default )
                    result += " (default)";
                return result;
            } 
        }
        public DTime Expires 
        {
            get
            {
                DTime dtExpires = null;
                // Null unless the type tracks expiry; with a period, a 12-month period puts expiry
                // one year after Date, and AddMonths clamps to the month's last day.
                if (Type.ExpireDate)
                {
                    if (Type.ExpirePeriod != 0)
                    {
                        if (Date != null)
                            dtExpires = new CMN.DTime(Date.Date.AddMonths((int)Type.ExpirePeriod));
                    }
                    else
                        dtExpires = getDate("expired");
                }
                return dtExpires;
            } set
            {
                // Stored only when expiry is not derived from a period; otherwise the value is
                // ignored.
                if (Type.ExpirePeriod == 0)
                    set("expired", value);
            }
        }

    }

    public class EmployeeChartWidget
    {
        System.Windows.Forms.DataGridView gv_ = null;
        Employee emp_ = null;
        ChartItem.Dict_t items_ = new ChartItem.Dict_t();

        public EmployeeChartWidget(System.Windows.Forms.DataGridView gv)
        {
            gv_ = gv;
            // No columns are generated, so the grid must already have columns named ccTitle,
            // ccDate, ccValue, ccExpired and cRequired.
            gv_.AutoGenerateColumns = false;
        }

        public void SetEmployee(Employee e)
        {
            emp_ = e;
            Reset();
        }

        void Reset()
        {
            // Both are cleared first because LoadForEmployee only adds to items_.
            gv_.Rows.Clear();
            items_.Clear();
            if ( null != emp_ ) 
                ChartItem.LoadForEmployee( emp_.PersonalId, DBUtils.OpenConnection, null, items_ );
            // One row per type in the order ChartType.Load read them, with the type kept in the
            // row's Tag.
            foreach (var t in ChartType.Types.Values)
            {
                var ri = gv_.Rows.Add();
                gv_.Rows[ri].Tag = t;
                gv_["ccTitle", ri].Value = t.Title;
                // With no employee set, only titles are shown.
                if (null == emp_) 
                    continue;
                if (items_.ContainsKey(t.Id))
                {
                    //active
                    ChartItem ci = items_[t.Id];
                    gv_["ccDate", ri].Value = CMN.DTime.ToMMddyyyy(ci.Date, "/");
                    gv_["ccValue", ri].Value = ci.Value;
                    gv_["ccExpired", ri].Value = CMN.DTime.ToMMddyyyy(ci.Expires, "/");
                    gv_["cRequired", ri].Value = ci.RequiredText;
                    gv_.Rows[ri].DefaultCellStyle.BackColor = ci.IsRealOptional ? Drawing.Color.Gray : Drawing.Color.LightGreen;
                }
                else
                {
                    //empty
                    gv_["cRequired", ri].Value = t.Optional ? "Optional( default)" : "Required( default)";
                    gv_.Rows[ri].DefaultCellStyle.BackColor = t.Optional ? Drawing.Color.Gray : Drawing.Color.LightGreen;
                }
            }
        }
    }
}
