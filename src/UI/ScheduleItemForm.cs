/*
 * ScheduleItemForm: a client's dated schedules, each with its weekly lines (service code, week
 * days, units, start time, monthly limit).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace UI
{
    /// <summary>
    /// Edits the dated schedules kept in the client's profile; each schedule's weekly lines are
    /// edited as rows of the grid.
    /// </summary>
    public class ScheduleItemForm : DatedRecordsForm
    {
        private Client client_;
        private DataGridView lines = new DataGridView { Width = 470, Height = 260, AllowUserToAddRows = true, RowHeadersWidth = 24 };
        /// <summary>
        /// The items are the names of the MonthLimitType values in enum order, and Build turns a
        /// chosen name back into the enum by its index in this list.
        /// </summary>
        private DataGridViewComboBoxColumn monthLimit = new DataGridViewComboBoxColumn { HeaderText = "Limit", Width = 90 };

        public ScheduleItemForm(Client client)
            : base("Schedule: " + client.FullName)
        {
            client_ = client;
            ClientSize = new System.Drawing.Size(800, 420);
            // Column order is Code (0), the seven week days (1 to 7), Units (8), Start (9) and
            // Limit (10); ShowItem and Build index cells by these fixed positions.
            lines.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Code", Width = 60 });
            for (int i = 0; i < 7; i++)
                lines.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = DTime.WeekDayNames3[i], Width = 34 });
            lines.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Units", Width = 45 });
            lines.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Start", Width = 70 });
            foreach (Client.Schedule.Line.MonthLimitType t in Enum.GetValues(typeof(Client.Schedule.Line.MonthLimitType)))
                monthLimit.Items.Add(Client.Schedule.Line.MonthLimit(t).Name);
            lines.Columns.Add(monthLimit);
            Add("Lines", lines);
        }

        protected override IEnumerable Items()
        {
            return client_.Profile.GetItems(typeof(Client.Schedule));
        }

        protected override string ItemText(object item)
        {
            return ((Client.Schedule)item).Interval;
        }

        protected override void ShowItem(object item)
        {
            Client.Schedule s = item as Client.Schedule;
            // A null item shows no date and an empty grid.
            ShowDate(s == null ? null : s.Date);
            lines.Rows.Clear();
            if (s == null) return;
            foreach (Client.Schedule.Line l in s.Lines)
            {
                object[] cells = new object[11];
                cells[0] = l.Code;
                // A day is checked when its plan character is 'H'. Build writes the plan back as
                // 'H' or a space per day, so days 0 and 2 checked give "H H    ".
                for (int i = 0; i < 7; i++) cells[1 + i] = l.WeekPlan(i) == 'H';
                cells[8] = l.TotalLength.ToString();
                // A zero start shows as an empty cell. An empty cell makes Build keep midnight of
                // the schedule date, so a zero start survives a save.
                cells[9] = l.Start == TimeSpan.Zero ? "" : DTime.ToPM_AM_Time(l.Start);
                cells[10] = Client.Schedule.Line.MonthLimit(l.MLT).Name;
                lines.Rows.Add(cells);
            }
        }

        protected override object Build(object item, DTime date, ref string err)
        {
            // Refuses a second schedule on the same calendar day, ignoring undated schedules and
            // the edited item itself, so re-saving a schedule on its own date passes.
            if (Items().Cast<Client.Schedule>().Any(x => x != item && x.Date != null && x.Date.Date.Date == date.Date.Date))
            {
                err = "Another schedule starts on " + DTime.ToMMddyyyy(date, "/") + ".";
                return null;
            }
            // Commits the cell still being edited, so that its value is read by the loop below.
            lines.EndEdit();
            // The edit goes into a copy, leaving the original in the profile untouched until Keep.
            // The id is carried over so the copy stands for the same record.
            Client.Schedule s = item == null ? new Client.Schedule() : ((Client.Schedule)item).Copy();
            if (item != null) s.Id = ((Client.Schedule)item).Id;
            s.Owner = client_.Id;
            s.Date = date;
            // The lines are rebuilt from the grid rows, so a deleted row drops its line.
            s.Lines.Clear();
            foreach (DataGridViewRow r in lines.Rows)
            {
                // Skips the blank row that AllowUserToAddRows keeps at the bottom.
                if (r.IsNewRow) continue;
                string plan = "";
                for (int i = 0; i < 7; i++) plan += true.Equals(r.Cells[1 + i].Value) ? "H" : " ";
                uint units;
                // Units must parse as an unsigned number; an empty or negative cell stops the
                // whole build with err set and null returned.
                if (!uint.TryParse(Convert.ToString(r.Cells[8].Value), out units))
                {
                    err = "Enter the units of every line as a number.";
                    return null;
                }
                // The start is the schedule date at midnight plus the typed time of day, so "9:30
                // PM" gives 21:30 on that date.
                DateTime start = date.Date.Date;
                string time = Convert.ToString(r.Cells[9].Value).Trim();
                DateTime t;
                if (time.Length > 0)
                {
                    // Only the parsed TimeOfDay is used, so any date typed into the cell is
                    // dropped.
                    if (!DateTime.TryParse(time, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out t))
                    {
                        err = "Enter the start as a time, e.g. 9:00 AM.";
                        return null;
                    }
                    start = start.Add(t.TimeOfDay);
                }
                // An empty or unknown limit cell gives IndexOf -1, which Math.Max turns into 0,
                // the first enum value.
                int limit = Math.Max(0, monthLimit.Items.IndexOf(r.Cells[10].Value));
                s.Lines.Add(new Client.Schedule.Line(plan, units, Convert.ToString(r.Cells[0].Value).Trim(), start, s, (Client.Schedule.Line.MonthLimitType)limit));
            }
            return s;
        }

        protected override bool Save(object copy, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            return SaveRecord((Client.Schedule)copy, conn, tran, ref err);
        }

        /// <summary>
        /// Saves the schedule with its lines.
        /// </summary>
        public static bool SaveRecord(Client.Schedule s, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            // Saves the schedule, deletes all its stored lines, then writes the current lines
            // again under s.Id; the first failure returns false with err set.
            if (!s.DBSave(conn, tran, ref err) || !Client.Schedule.Line.DeleteLines(s.Id, conn, tran, ref err))
                return false;
            return CreateRows(s.Lines, s.Id, "sort", conn, tran, ref err);
        }

        protected override bool Delete(object item, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            return DeleteRecord((Client.Schedule)item, conn, tran, ref err);
        }

        /// <summary>
        /// Deletes the schedule with its lines.
        /// </summary>
        public static bool DeleteRecord(Client.Schedule s, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            // The lines are deleted before the schedule, and the && skips the schedule delete if
            // the line delete fails.
            return Client.Schedule.Line.DeleteLines(s.Id, conn, tran, ref err) && s.DBDelete(conn, tran, ref err);
        }

        protected override void Keep(object old, object copy)
        {
            // Swaps the saved copy in for the old item in the profile, then has the client adjust
            // its schedule.
            Replace(client_.Profile, old, copy);
            client_.AdjustSchedule();
        }
    }
}
