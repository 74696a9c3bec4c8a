/*
 * TBTestForm: a client's TB tests and chest X-rays.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace UI
{
    /// <summary>
    /// Edits a client's TB tests and chest X-rays, each a dated record with a type flag and a
    /// positive or negative result.
    /// </summary>
    public class TBTestForm : DatedRecordsForm
    {
        private Client client_;
        private CheckBox xray = new CheckBox { Text = "Chest X-ray", AutoSize = true };
        private CheckBox result = new CheckBox { Text = "Result [+]", AutoSize = true };

        public TBTestForm(Client client)
            : base("TB tests: " + client.FullName)
        {
            client_ = client;
            Add("", xray);
            Add("", result);
        }

        protected override IEnumerable Items()
        {
            return Client.TBTest.GetSorted(client_.Storage);
        }

        protected override string ItemText(object item)
        {
            Client.TBTest t = (Client.TBTest)item;
            // For example, a positive X-ray reads as the date followed by "X-RAY[+]"; any Result
            // other than 1 shows "[-]".
            return DTime.ToMMddyyyy(t.Date, "/") + "  " + (t.IsChestXRay ? "X-RAY" : "TB-TEST") + (t.Result == 1 ? "[+]" : "[-]");
        }

        protected override void ShowItem(object item)
        {
            // A null item clears both boxes and the date.
            Client.TBTest t = item as Client.TBTest;
            ShowDate(t == null ? null : new DTime(t.Date));
            xray.Checked = t != null && t.IsChestXRay;
            result.Checked = t != null && t.Result == 1;
        }

        protected override object Build(object item, DTime date, ref string err)
        {
            // A new record is always built from the controls. The edited item's id is reused so
            // that the save targets the same record.
            Client.TBTest t = new Client.TBTest(client_.Id, date.Date, xray.Checked, result.Checked);
            if (item != null) t.Id = ((Client.TBTest)item).Id;
            return t;
        }

        protected override void Keep(object old, object copy)
        {
            // Puts the saved record in place of the old one in the client's Storage.
            Replace(client_.Storage, old, copy);
        }
    }
}
