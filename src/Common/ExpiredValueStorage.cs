/*
 * Common: an employee's expiring credentials by type, read by the members exval_<type>_<field>.
 */
using System;
using System.Collections.Generic;

namespace Common
{
    public interface IExpiredValue
    {
        object getValue(string member);
    }

    public class ExpiredValueStorage
    {
        private Dictionary<uint, IExpiredValue> items_ = new Dictionary<uint, IExpiredValue>();

        public void Add(uint type, IExpiredValue value)
        {
            items_[type] = value;
        }

        public void Remove(uint type)
        {
            items_.Remove(type);
        }

        public IExpiredValue getItem(uint type)
        {
            IExpiredValue v;
            return items_.TryGetValue(type, out v) ? v : null;
        }

        public IExpiredValue this[uint type]
        {
            get { return getItem(type); }
            set { items_[type] = value; }
        }

        /// <summary>
        /// The field of the credential named exval_&lt;type&gt;_&lt;field&gt;; null when there is none.
        /// </summary>
        public object getValue(string member)
        {
            string[] key = member.Split('_');
            if (key.Length != 3) return null;
            IExpiredValue v = getItem(Convert.ToUInt32(key[1]));
            return v == null ? null : v.getValue(key[2]);
        }
    }
}
