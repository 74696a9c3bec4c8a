/*
 * Common: the dated records of a client or an employee (a record starts on Date and, when DateTo
 * is set, ends on DateTo), the records that hold a state from their date on, and the store that
 * keeps an owner's records by kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common
{
    public class DataItem : Sql.IdObject<DataItem>
    {
        /// <summary>
        /// The column that holds the owner's id.
        /// </summary>
        protected virtual string f_owner { get { return "owner"; } }

        public uint Owner
        {
            get { return getUInt(f_owner); }
            set { set(f_owner, value); }
        }

        public DTime Date
        {
            get { return getDate("date"); }
            set { set("date", value); }
        }

        public DTime DateTo
        {
            get { return getDate("dateto"); }
            set { set("dateto", value); }
        }

        /// <summary>
        /// The record's period as text, "from - to" (an open end is left blank).
        /// </summary>
        public string Interval
        {
            get { return DTime.ToMMddyyyy(Date, "/") + " - " + DTime.ToMMddyyyy(DateTo, "/"); }
        }

        /// <summary>
        /// True when the record's period meets the days from..to.
        /// </summary>
        public bool ActiveOnDate(DateTime from, DateTime to)
        {
            if (Date == null || Date.Date.Date > to.Date) return false;
            return DateTo == null || DateTo.Date.Date >= from.Date;
        }
    }

    public class StateDataItem : DataItem
    {
        /// <summary>
        /// The column that holds the state.
        /// </summary>
        protected virtual string f_state { get { return "state"; } }

        public uint State
        {
            get { return getUInt(f_state); }
            set { set(f_state, value); }
        }

        private static IEnumerable<StateDataItem> items(DataItemMultiStorage storage, Type type)
        {
            return storage.GetItems(type).OfType<StateDataItem>().Where(i => i.Date != null);
        }

        private static StateDataItem latest(IEnumerable<StateDataItem> list, DateTime date)
        {
            StateDataItem item = null;
            foreach (StateDataItem i in list)
            {
                if (i.Date.Date.Date > date.Date) continue;
                if (item == null || item.Date.Date.Date <= i.Date.Date.Date) item = i;
            }
            return item;
        }

        /// <summary>
        /// The latest record of the kind that started on or before the date.
        /// </summary>
        public static StateDataItem ItemOnDate(DateTime date, DataItemMultiStorage storage, Type type)
        {
            return latest(items(storage, type), date);
        }

        /// <summary>
        /// The latest record with that state on or before the date; extended, the first one after
        /// the date when there is none before it.
        /// </summary>
        public static StateDataItem ItemOnDate(uint state, DateTime date, DataItemMultiStorage storage, Type type, bool extended)
        {
            List<StateDataItem> list = items(storage, type).Where(i => i.State == state).ToList();
            StateDataItem item = latest(list, date);
            if (item == null && extended) item = list.OrderBy(i => i.Date.Date).FirstOrDefault();
            return item;
        }

        /// <summary>
        /// The record in force on the date; extended, the first one when none has started yet.
        /// </summary>
        public static StateDataItem DistinctItemOnDate(DateTime date, DataItemMultiStorage storage, Type type, bool extended)
        {
            List<StateDataItem> list = items(storage, type).ToList();
            StateDataItem item = latest(list, date);
            if (item == null && extended) item = list.OrderBy(i => i.Date.Date).FirstOrDefault();
            return item;
        }
    }

    /// <summary>
    /// An owner's dated records by kind, each kind in date order.
    /// </summary>
    public class DataItemMultiStorage
    {
        private Dictionary<Type, List<DataItem>> items_ = new Dictionary<Type, List<DataItem>>();

        public List<DataItem> GetItems(Type type)
        {
            List<DataItem> list;
            if (!items_.TryGetValue(type, out list))
            {
                list = new List<DataItem>();
                items_[type] = list;
            }
            return list;
        }

        /// <summary>
        /// The kinds held, each with its records (Items).
        /// </summary>
        public IEnumerable<Type> Keys
        {
            get { return items_.Keys; }
        }

        public Kind this[Type type]
        {
            get { return new Kind { Items = GetItems(type) }; }
        }

        public class Kind
        {
            public List<DataItem> Items;
        }

        public void AddItem(DataItem item)
        {
            List<DataItem> list = GetItems(item.GetType());
            DateTime d = item.Date == null ? DateTime.MinValue : item.Date.Date;
            int i = list.Count;
            while (i > 0 && list[i - 1].Date != null && list[i - 1].Date.Date > d) i--;
            list.Insert(i, item);
        }

        public void RemoveItem(DataItem item)
        {
            GetItems(item.GetType()).Remove(item);
        }

        public void ClearItems(Type type)
        {
            GetItems(type).Clear();
        }

        public List<DataItem> ActiveOnDate(DateTime date, Type type)
        {
            return GetItems(type).Where(i => i.ActiveOnDate(date, date)).ToList();
        }

        public DataItem FirstActiveOnDate(DateTime date, Type type)
        {
            return ActiveOnDate(date, type).FirstOrDefault();
        }
    }
}
