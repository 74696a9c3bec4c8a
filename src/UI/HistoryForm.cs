/*
 * HistoryForm: the one history window. Each decoder is a view of the history table (a client's
 * general changes, its visits); the chosen view lists its rows, newest first, and shows the
 * chosen row's text as the decoder words it.
 */
using System;
using System.Windows.Forms;
using Common;

namespace UI
{
    public class HistoryForm : Form
    {
        /// <summary>
        /// This holds the window made by Open, and SetDecoder and CloseHistory act on it. The
        /// FormClosed handler sets it back to null, so the static calls stop touching a closed
        /// window.
        /// </summary>
        private static HistoryForm form_ = null;

        private ComboBox decoders = new ComboBox();
        private ListBox rows = new ListBox();
        private TextBox text = new TextBox();

        public static void Open(HistoryRecord.Decoder[] list)
        {
            // Each call builds a new window and points form_ at it. Adding the decoders does not
            // select one, so the lists stay empty until a decoder is chosen.
            form_ = new HistoryForm();
            form_.decoders.Items.AddRange(list);
            form_.Show();
        }

        public static void SetDecoder(HistoryRecord.Decoder d)
        {
            // Setting SelectedItem raises SelectedIndexChanged, which runs load for that decoder.
            if (form_ != null && d != null)
                form_.decoders.SelectedItem = d;
        }

        public static void CloseHistory()
        {
            if (form_ != null)
                form_.Close();
            form_ = null;
        }

        private class Row
        {
            public HistoryRecord Record;
            public override string ToString()
            {
                // The user is looked up by the record's user_id. An unknown user leaves only the
                // timestamp in the list text.
                CMN.User u = CMN.User.GetUser(Record.getUInt("user_id"));
                return DTime.ToMMddyyyyHHmmSS(Record.Date, "/") + "  " + (u == null ? "" : u.Name);
            }
        }

        public HistoryForm()
        {
            Text = "History";
            ClientSize = new System.Drawing.Size(640, 420);
            decoders.Dock = DockStyle.Top;
            decoders.DropDownStyle = ComboBoxStyle.DropDownList;
            rows.Dock = DockStyle.Left;
            rows.Width = 220;
            rows.IntegralHeight = false;
            text.Dock = DockStyle.Fill;
            text.Multiline = true;
            text.ReadOnly = true;
            text.ScrollBars = ScrollBars.Both;
            // Docked controls are laid out in reverse order of adding. Because of that, decoders
            // takes the whole top edge, rows takes the left side below it, and text fills the
            // rest. Changing the Add order changes this layout.
            Controls.Add(text);
            Controls.Add(rows);
            Controls.Add(decoders);

            decoders.SelectedIndexChanged += (s, e) => load();
            rows.SelectedIndexChanged += (s, e) =>
            {
                HistoryRecord.Decoder d = decoders.SelectedItem as HistoryRecord.Decoder;
                Row r = rows.SelectedItem as Row;
                // A multiline TextBox breaks lines only on "\r\n", so the decoder's "\n" breaks
                // are converted first.
                text.Text = d == null || r == null ? "" : d.Text(r.Record).Replace("\n", "\r\n");
            };
            // form_ is cleared only when it still refers to this window. That way, closing an
            // older window does not forget a newer one opened by Open.
            FormClosed += (s, e) => { if (form_ == this) form_ = null; };
        }

        private void load()
        {
            rows.Items.Clear();
            text.Text = "";
            HistoryRecord.Decoder d = decoders.SelectedItem as HistoryRecord.Decoder;
            if (d == null)
                return;
            HistoryRecord.List_t list = new HistoryRecord.List_t();
            // A failed Load shows the error but still lists whatever rows were added to list.
            if (!d.Load(DBUtils.OpenConnection, list))
                MessageBox.Show(Sql.Record.LastError);
            foreach (HistoryRecord r in list)
                rows.Items.Add(new Row { Record = r });
            if (rows.Items.Count > 0)
                rows.SelectedIndex = 0;
        }
    }
}
