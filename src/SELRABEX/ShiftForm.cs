/*
 * ShiftForm: a modal dialog to choose a visit's shift (the step, the start time and the length in
 * steps); OK gives it in Shift.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Common;

namespace SELRABEX
{
    /// <summary>
    /// Holds no Shift itself: the Shift property builds one from the controls, so read it after
    /// ShowDialog returns OK.
    /// </summary>
    public class ShiftForm : Form
    {
        ComboBox cobStep = new ComboBox();
        DateTimePicker dtpStart = new DateTimePicker();
        NumericUpDown numLen = new NumericUpDown();

        public ShiftForm(Shift shift)
        {
            Text = "Time";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(260, 150);

            // Every StepType.Type value is offered as a step.
            foreach (StepType.Type t in Enum.GetValues(typeof(StepType.Type))) cobStep.Items.Add(t);
            cobStep.DropDownStyle = ComboBoxStyle.DropDownList;
            dtpStart.Format = DateTimePickerFormat.Custom;
            // A 12-hour time with AM/PM, set with up/down arrows instead of a calendar.
            dtpStart.CustomFormat = "hh:mm tt";
            dtpStart.ShowUpDown = true;
            numLen.Minimum = 1;
            // The length is whole steps from 1 to 96; the decimal places stay at 0.
            numLen.Maximum = 96;

            // With no shift given, the dialog starts at an Hour step, 9:00 AM, one step long.
            if (shift == null) shift = new Shift(StepType.Type.Hour, new TimeSpan(9, 0, 0), 1);
            cobStep.SelectedItem = shift.Step;
            // The start time is put on today's date only because the picker needs a DateTime; only
            // its hour and minute are read back.
            dtpStart.Value = DateTime.Today + shift.StartTime;
            // A length of 0 would be below Minimum, and NumericUpDown.Value throws for
            // out-of-range values, so 0 is raised to 1.
            numLen.Value = Math.Max(1, shift.Length);

            TableLayoutPanel t1 = new TableLayoutPanel();
            t1.Dock = DockStyle.Fill;
            t1.ColumnCount = 2;
            t1.Controls.Add(new Label { Text = "Step:", AutoSize = true }, 0, 0);
            t1.Controls.Add(cobStep, 1, 0);
            t1.Controls.Add(new Label { Text = "Start:", AutoSize = true }, 0, 1);
            t1.Controls.Add(dtpStart, 1, 1);
            t1.Controls.Add(new Label { Text = "Length (steps):", AutoSize = true }, 0, 2);
            t1.Controls.Add(numLen, 1, 2);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            t1.Controls.Add(ok, 0, 3);
            t1.Controls.Add(cancel, 1, 3);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(t1);
        }

        /// <summary>
        /// A new Shift is built on each read and seconds are dropped. For example, 02:30 PM with a
        /// length of 4 gives start 14:30:00 and length 4.
        /// </summary>
        public Shift Shift
        {
            get
            {
                return new Shift((StepType.Type)cobStep.SelectedItem,
                    new TimeSpan(dtpStart.Value.Hour, dtpStart.Value.Minute, 0), (uint)numLen.Value);
            }
        }
    }
}
