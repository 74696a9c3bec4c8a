/*
 * SELRABEXVisitForm: edits one PCS visit of a WeekAttendance (date, shift, client, employee, status,
 * cancel reason). A changed shift or client is kept only when the week's CheckVisit accepts it;
 * OK writes the fields into the visit and checks it again, the caller saves it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Common;
using Utils.Dialog;

namespace SELRABEX
{
    /// <summary>
    /// Edits the given visit in place: date, shift and client change the visit as soon as their
    /// dialogs return. Employee, status and cancel reason are written only by Capture, on OK.
    /// </summary>
    public class SELRABEXVisitForm : Form
    {
        SELRABEXVisit visit_;
        WeekAttendance week_;
        Button btnDate = new Button(), btnShift = new Button(), btnClient = new Button();
        ComboBox cobEmployees = new ComboBox(), cobStatuses = new ComboBox(), cobCancel = new ComboBox();
        Label lblCancel = new Label { Text = "Cancel reason:", AutoSize = true };

        /// <summary>
        /// ro disables only the OK button; the fields can still be changed.
        /// </summary>
        public SELRABEXVisitForm(SELRABEXVisit visit, WeekAttendance week, bool ro)
        {
            visit_ = visit;
            week_ = week;
            Text = "PCS Visit";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(380, 230);

            TableLayoutPanel t = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            string[] labels = { "Date:", "Time:", "Client:", "Employee:", "Status:" };
            Control[] controls = { btnDate, btnShift, btnClient, cobEmployees, cobStatuses };
            for (int i = 0; i < labels.Length; i++)
            {
                t.Controls.Add(new Label { Text = labels[i], AutoSize = true }, 0, i);
                controls[i].Width = 250;
                t.Controls.Add(controls[i], 1, i);
            }
            cobCancel.Width = 250;
            t.Controls.Add(lblCancel, 0, 5);
            t.Controls.Add(cobCancel, 1, 5);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Enabled = !ro };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            t.Controls.Add(ok, 0, 6);
            t.Controls.Add(cancel, 1, 6);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(t);

            cobEmployees.DropDownStyle = cobStatuses.DropDownStyle = cobCancel.DropDownStyle = ComboBoxStyle.DropDownList;
            cobEmployees.DisplayMember = "FullName";
            cobCancel.DisplayMember = "FullName";
            // Offers SELRABEX workers active on the visit date. The visit's own employee is also
            // included when active, even if not such a worker, so Fill can select it.
            foreach (Employee e in Employee.NameOrdered(Employee.ActiveEmployees(visit_.Date)))
                if (e.IsSELRABEXWorker || e.Id == visit_.EmployeeId) cobEmployees.Items.Add(e);
            foreach (SELRABEXVisit.Statuses s in Enum.GetValues(typeof(SELRABEXVisit.Statuses))) cobStatuses.Items.Add(s);
            foreach (CancelReason r in CancelReason.Items) cobCancel.Items.Add(r);

            btnDate.Click += btnDate_Click;
            btnShift.Click += btnShift_Click;
            btnClient.Click += btnClient_Click;
            // The cancel-reason label and combo show only while the status is Cancelled. The
            // nullable cast lets an empty selection compare as false instead of throwing.
            cobStatuses.SelectedIndexChanged += (s, e) => lblCancel.Visible = cobCancel.Visible = (SELRABEXVisit.Statuses?)cobStatuses.SelectedItem == SELRABEXVisit.Statuses.Cancelled;
            FormClosing += SELRABEXVisitForm_FormClosing;
            // Fill runs after the status handler is attached, so loading a Cancelled visit also
            // shows the reason row.
            Fill();
        }

        /// <summary>
        /// Redisplays everything from visit_. It runs after every change a button dialog makes.
        /// </summary>
        void Fill()
        {
            btnDate.Text = DTime.ToMMddyyyy(visit_.Date, "/");
            btnShift.Text = visit_.Shift == null ? "" : visit_.Shift.IntervalInfo;
            // ClientId 0 means no client, shown as blank.
            btnClient.Text = visit_.ClientId == 0 ? "" : Client.Get(visit_.ClientId).FullName;
            cobEmployees.SelectedItem = Employee.Get(visit_.EmployeeId);
            cobStatuses.SelectedItem = visit_.Status;
            cobCancel.SelectedItem = CancelReason.Find(visit_.Reason);
        }

        void btnDate_Click(object sender, EventArgs e)
        {
            AskDate dlg = new AskDate();
            dlg.Date = new DTime(visit_.Date);
            // A dialog that returns OK with no date leaves the visit unchanged.
            if (dlg.ShowDialog() == DialogResult.OK && dlg.Date != null)
            {
                visit_.Date = dlg.Date.Date;
                Fill();
            }
        }

        void btnShift_Click(object sender, EventArgs e)
        {
            // The date is not checked here; CheckVisit sees a new date only when Capture runs on
            // OK.
            ShiftForm dlg = new ShiftForm(visit_.Shift);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                Shift old = visit_.Shift;
                visit_.Shift = dlg.Shift;
                string error = "";
                // The new shift is kept only when the week accepts it. Otherwise the old shift is
                // restored and the reason is shown.
                if (!week_.CheckVisit(visit_, ref error))
                {
                    visit_.Shift = old;
                    MessageBox.Show(error);
                }
                Fill();
            }
        }

        void btnClient_Click(object sender, EventArgs e)
        {
            UI.ClientsForm dlg = new UI.ClientsForm();
            dlg.SelectMode = true;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                uint old = visit_.ClientId;
                // Same rule as the shift: a client the week refuses is undone and the reason is
                // shown.
                visit_.ClientId = dlg.ClientId;
                string error = "";
                if (!week_.CheckVisit(visit_, ref error))
                {
                    visit_.ClientId = old;
                    MessageBox.Show(error);
                }
                Fill();
            }
        }

        /// <summary>
        /// Writes the choices into the visit; false, with the reason shown, when the week refuses it.
        /// </summary>
        public bool Capture()
        {
            // Employee 0 means none chosen. Reason keeps the chosen reason only when the status is
            // Cancelled. Under any other status it is 0, even when a reason is still selected in
            // the hidden combo.
            visit_.EmployeeId = cobEmployees.SelectedItem == null ? 0 : (cobEmployees.SelectedItem as Employee).Id;
            visit_.Status = cobStatuses.SelectedItem == null ? SELRABEXVisit.Statuses.None : (SELRABEXVisit.Statuses)cobStatuses.SelectedItem;
            visit_.Reason = visit_.Status == SELRABEXVisit.Statuses.Cancelled && cobCancel.SelectedItem != null ? (cobCancel.SelectedItem as CancelReason).Id : 0;
            string error = "";
            // A final CheckVisit over all fields. The visit already holds the new values even when
            // this returns false.
            if (!week_.CheckVisit(visit_, ref error))
            {
                MessageBox.Show(error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Closing with OK is cancelled while Capture fails, so the form stays open for correction.
        /// Cancel closes without Capture.
        /// </summary>
        void SELRABEXVisitForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
                e.Cancel = !Capture();
        }
    }
}
