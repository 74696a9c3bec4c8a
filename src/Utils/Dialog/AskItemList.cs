/*
 * AskItemList: a modal dialog listing items with check boxes; OK returns the checked items in
 * Values.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Utils.Dialog
{
    public class AskItemList : Form
    {
        private CheckedListBox list;
        private string valueMember_;

        public AskItemList(object[] items)
            : this(items, null, null)
        {
        }

        /// <summary>
        /// displayMember names the property shown for each item (its ToString when empty);
        /// valueMember names the property AddValues matches items by.
        /// </summary>
        public AskItemList(object[] items, string valueMember, string displayMember)
        {
            InitializeComponent();
            valueMember_ = valueMember;
            if (!string.IsNullOrEmpty(displayMember))
                list.DisplayMember = displayMember;
            if (items != null)
                list.Items.AddRange(items);
        }

        /// <summary>
        /// Checks the items that are one of values, or have the same value member as one of them.
        /// </summary>
        public void AddValues(object[] values)
        {
            if (values == null)
                return;
            foreach (object value in values)
            {
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (SameItem(list.Items[i], value, valueMember_))
                        list.SetItemChecked(i, true);
                }
            }
        }

        /// <summary>
        /// The checked items, in list order.
        /// </summary>
        public object[] Values
        {
            get
            {
                object[] values = new object[list.CheckedItems.Count];
                list.CheckedItems.CopyTo(values, 0);
                return values;
            }
        }

        internal static bool SameItem(object item, object value, string valueMember)
        {
            if (Equals(item, value))
                return true;
            if (string.IsNullOrEmpty(valueMember) || item == null || value == null)
                return false;
            PropertyDescriptor p = TypeDescriptor.GetProperties(item)[valueMember];
            PropertyDescriptor q = TypeDescriptor.GetProperties(value)[valueMember];
            return p != null && q != null && Equals(p.GetValue(item), q.GetValue(value));
        }

        private void InitializeComponent()
        {
            this.list = new CheckedListBox();
            this.list.Dock = DockStyle.Fill;
            this.list.CheckOnClick = true;
            this.list.IntegralHeight = false;
            Frame.Lay(this, this.list, "Select", 320, 400, true);
        }
    }
}
