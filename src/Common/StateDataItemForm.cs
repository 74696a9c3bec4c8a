/*
 * Common.StateDataItemForm: the dated states of an owner (a client's enrollment or program, an
 * employee's enrollment): each record is a date and one of the titled states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Edits one owner's dated states through the base dated-records form. Items lists the stored
    /// records of type_, ItemText and ShowItem present one record, Build turns the date and the
    /// chosen title into a record, and Keep hands the old and built records to the base Replace.
    /// </summary>
    public class StateDataItemForm : UI.DatedRecordsForm
    {
        private uint owner_;
        private DataItemMultiStorage storage_;
        private Type type_;
        private Dictionary<uint, string> titles_;
        private Sql.Factory<DataItem> factory_;
        private ComboBox state = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 340 };

        public StateDataItemForm(uint owner, DataItemMultiStorage storage, Type type, Dictionary<uint, string> titles, Sql.Factory<DataItem> factory)
            : base("History")
        {
            owner_ = owner;
            storage_ = storage;
            type_ = type;
            titles_ = titles;
            factory_ = factory;
            // The list shows the titles in the dictionary's order, and Build maps the chosen text
            // back to its key, so two states with the same title both resolve to the first one.
            state.Items.AddRange(titles.Values.ToArray());
            Add("State", state);
        }

        protected override IEnumerable Items()
        {
            return storage_.GetItems(type_);
        }

        private string title(uint s)
        {
            // A state with no title shows as its number, for example state 7 with no entry shows
            // "7".
            return titles_.ContainsKey(s) ? titles_[s] : s.ToString();
        }

        protected override string ItemText(object item)
        {
            StateDataItem i = (StateDataItem)item;
            return DTime.ToMMddyyyy(i.Date, "/") + "  " + title(i.State);
        }

        protected override void ShowItem(object item)
        {
            StateDataItem i = item as StateDataItem;
            ShowDate(i == null ? null : i.Date);
            // A record whose state has no title leaves the list with nothing chosen, so Build then
            // asks for a state.
            state.SelectedItem = i == null || !titles_.ContainsKey(i.State) ? null : titles_[i.State];
        }

        protected override object Build(object item, DTime date, ref string err)
        {
            if (state.SelectedIndex < 0)
            {
                err = "Choose the state.";
                return null;
            }
            // A new record comes from the factory each time, so the edited item itself is not
            // changed by Build.
            StateDataItem i = (StateDataItem)factory_.Create();
            if (item != null)
            {
                // When editing, the stored values and the id are copied first, so columns this
                // form does not show keep their values.
                Sql.Record.copy(((DataItem)item).DbValues, i.DbValues);
                i.Id = ((DataItem)item).Id;
            }
            i.Owner = owner_;
            i.Date = date;
            // The state is found by title text, because the combo box holds only the titles.
            i.State = titles_.First(p => p.Value == (string)state.SelectedItem).Key;
            return i;
        }

        protected override void Keep(object old, object copy)
        {
            Replace(storage_, old, copy);
        }
    }
}
