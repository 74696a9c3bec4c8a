/*
 * EmRoomForm: a client's emergency-room visits.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;

namespace UI
{
    public class EmRoomForm : DatedRecordsForm
    {
        private Client client_;
        private ComboBox hospital = new ComboBox { Width = 250 };
        private TextBox notes = new TextBox { Multiline = true, Width = 400, Height = 120, ScrollBars = ScrollBars.Vertical };

        /// <summary>
        /// The constructor adds two fields, Hospital and Notes, to the base dated-record layout.
        /// The client is kept so that Items, Build and Keep all work on the same client's Storage
        /// and Id.
        /// </summary>
        public EmRoomForm(Client client)
            : base("Emergency room visits: " + client.FullName)
        {
            client_ = client;
            // The choices come from Hospital.Items by name. The ComboBox keeps its default
            // DropDown style, so typed text is accepted too, and Build trims it.
            hospital.Items.AddRange(Hospital.Items.Select(h => (object)h.Name).ToArray());
            Add("Hospital", hospital);
            Add("Notes", notes);
        }

        protected override IEnumerable Items()
        {
            return Client.EmergencyRoom.GetSorted(client_.Storage);
        }

        protected override string ItemText(object item)
        {
            Client.EmergencyRoom r = (Client.EmergencyRoom)item;
            return DTime.ToMMddyyyy(r.Date, "/") + "  " + r.Hospital;
        }

        protected override void ShowItem(object item)
        {
            Client.EmergencyRoom r = item as Client.EmergencyRoom;
            // A null item clears the date, hospital and notes. The cast uses 'as', so null does
            // not throw here.
            ShowDate(r == null ? null : new DTime(r.Date));
            hospital.Text = r == null ? "" : r.Hospital;
            notes.Text = r == null ? "" : r.Notes;
        }

        protected override object Build(object item, DTime date, ref string err)
        {
            Client.EmergencyRoom r = new Client.EmergencyRoom(client_.Id, date.Date, hospital.Text.Trim(), notes.Text);
            // Copying the edited visit's Id onto the new object ties the copy to that record. With
            // no item, Id is left as the constructor set it.
            if (item != null) r.Id = ((Client.EmergencyRoom)item).Id;
            return r;
        }

        protected override void Keep(object old, object copy)
        {
            // Replace is given client_.Storage, the same collection Items reads, so the next
            // listing shows the copy.
            Replace(client_.Storage, old, copy);
        }
    }
}
