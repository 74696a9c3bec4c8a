/*
 * Profile: a client's dated items (TB tests, emergency-room visits, supervisory visits), kept by
 * kind and, within a kind, by day.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Profile
{
    public interface IDateItem
    {
        DateTime Date { get; set; }
    }

    /// <summary>
    /// An item of which a day holds at most one.
    /// </summary>
    public interface IDateUniqueItem
    {
    }

    public class DateItemStorage
    {
        public class Dict_t : Dictionary<DateTime, List<IDateItem>>
        {
        }

        private Dict_t items_ = new Dict_t();

        public Dict_t Items { get { return items_; } }

        public void Add(IDateItem item)
        {
            DateTime d = item.Date.Date;
            if (!items_.ContainsKey(d)) items_[d] = new List<IDateItem>();
            items_[d].Add(item);
        }

        public void Remove(IDateItem item)
        {
            foreach (KeyValuePair<DateTime, List<IDateItem>> p in items_.ToList())
            {
                p.Value.Remove(item);
                if (p.Value.Count == 0) items_.Remove(p.Key);
            }
        }

        /// <summary>
        /// The days from..to that hold items, with their items.
        /// </summary>
        public Dict_t Get(DateTime from, DateTime to)
        {
            Dict_t res = new Dict_t();
            foreach (KeyValuePair<DateTime, List<IDateItem>> p in items_)
                if (p.Key >= from.Date && p.Key <= to.Date) res[p.Key] = p.Value;
            return res;
        }
    }

    public class ItemTypedStorage
    {
        public class Items
        {
            public DateItemStorage DateItems = new DateItemStorage();
        }

        private Dictionary<Type, Items> items_ = new Dictionary<Type, Items>();

        /// <summary>
        /// The items of a kind (an empty set when there are none).
        /// </summary>
        public Items Get(Type type)
        {
            Items i;
            if (!items_.TryGetValue(type, out i))
            {
                i = new Items();
                items_[type] = i;
            }
            return i;
        }

        public void AddItem(object item)
        {
            Get(item.GetType()).DateItems.Add((IDateItem)item);
        }

        public void Remove(Type type)
        {
            items_.Remove(type);
        }
    }
}
