/*
 * AskItem: a modal dialog listing items to choose one; OK returns the chosen item in Value.
 */
using System;
using System.Windows.Forms;

namespace Utils.Dialog
{
    public class AskItem : Form
    {
        private ListBox list;
        private string valueMember_;

        /// <summary>
        /// displayMember names the property shown for each item (its ToString when empty);
        /// valueMember names the property Value is matched by when it is set.
        /// </summary>
        public AskItem(object[] items, string valueMember, string displayMember)
        {
            InitializeComponent();
            valueMember_ = valueMember;
            if (!string.IsNullOrEmpty(displayMember))
                list.DisplayMember = displayMember;
            if (items != null)
                list.Items.AddRange(items);
        }

        /// <summary>
        /// The chosen item, or null. Setting it chooses the item that is the value or has the same
        /// value member; nothing when none does.
        /// </summary>
        public object Value
        {
            get { return list.SelectedItem; }
            set
            {
                int index = -1;
                for (int i = 0; i < list.Items.Count && index < 0; i++)
                {
                    if (AskItemList.SameItem(list.Items[i], value, valueMember_))
                        index = i;
                }
                list.SelectedIndex = index;
            }
        }

        private void InitializeComponent()
        {
            this.list = new ListBox();
            this.list.Dock = DockStyle.Fill;
            this.list.IntegralHeight = false;
            Frame.Lay(this, this.list, "Select", 320, 400, true);
        }
    }
}
