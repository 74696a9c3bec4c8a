/*
 * The reports window: the list of every report and the filter controls (day, month, interval,
 * doctor, programs, clients) that the chosen report reads through its ReportFilter. Run loads the
 * report's data and opens its preview, or its export. One line per report in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Reports;

namespace UI
{
    public class ReportsForm : Form
    {
        /// <summary>
        /// A report's Depends combines these bits. For example, Day | Doctor is 1 + 8 = 9.
        /// ShowFilter, SetFilter and Run each test a bit with &amp;.
        /// </summary>
        [Flags]
        public enum Depend { None = 0, Day = 1, Month = 2, Interval = 4, Doctor = 8, Programs = 16, Clients = 32 }

        /// <summary>
        /// The first add overload sets only Make, and the second sets only MakeFor. Run uses
        /// MakeFor whenever it is not null.
        /// </summary>
        public class Entry
        {
            public string Name;
            public Depend Depends;
            public Func<object> Make;                    // a PrintReport, a PrintVersion1.Document or a CCNFReport
            public Func<Client, DateTime, object> MakeFor; // a form printed for each chosen client (null: none)

            public override string ToString()
            {
                return Name;
            }
        }

        private ListBox lstReports = new ListBox();
        private DateTimePicker dtDay = new DateTimePicker();
        private DateTimePicker dtMonth = new DateTimePicker();
        private DateTimePicker dtFrom = new DateTimePicker();
        private DateTimePicker dtTo = new DateTimePicker();
        private ComboBox cobDoctors = new ComboBox();
        private CheckedListBox lstPrograms = new CheckedListBox();
        private ComboBox cobClients = new ComboBox();
        private ListBox lstClients = new ListBox();
        /// <summary>
        /// This maps each Depend bit passed to group to its labels and controls. ShowFilter enables
        /// those controls by their bit.
        /// </summary>
        private Dictionary<Depend, Control[]> groups_ = new Dictionary<Depend, Control[]>();

        public ReportsForm()
        {
            Text = "Reports";
            ClientSize = new Size(640, 460);
            StartPosition = FormStartPosition.CenterParent;

            // The list order here is the order in which reports appear in lstReports.
            add("Allergies", Depend.None, () => new AllergiesReport());
            add("Client birthdays (sort by date)", Depend.Month, () => new ClientsBirthdays(true));
            add("Client birthdays (sort by name)", Depend.Month, () => new ClientsBirthdays(false));
            add("Clients by city", Depend.None, () => new ClientsByCity());
            add("Clients by doctor", Depend.Day | Depend.Doctor, () => new ClientsByDoctor());
            add("Clients by ICD9", Depend.Day, () => new ClientsByICD());
            add("Clients by medication", Depend.Day, () => new ClientsByMedication());
            add("Client's diagnosis", Depend.Day, () => new ClientsDiagnosisList());
            add("Clients eligibility", Depend.Day, () => new ClientsEligibility());
            add("Client's phones", Depend.Day, () => new ClientsPhoneList());
            add("Full client list", Depend.Day, () => new FullClientList());
            add("Client's member version report", Depend.Day, () => new LevelOfCareReport());
            add("Emergency room report", Depend.Interval, () => new EmergencyRoomReport());
            add("Employee's phones", Depend.Day, () => new EmployeesPhoneList());
            add("Providers", Depend.None, () => new ProvidersReport());
            add("Clients by case managers (Excel)", Depend.None, () => new ClientsByCM());
            add("Clients in Excel", Depend.None, () => new ClientsExcel());
            // Per-client forms get Depends Day | Clients, which is 1 + 32 = 33. Run builds one of
            // them for each chosen client, using the Day value.
            add("Client information", (c, d) => new ClientInformation(c, d));
            add("Client emergency information", (c, d) => new ClientEmergencyInformation(c, d));
            add("Consent to photograph", Depend.Clients, () => new ConsentPhotograph());
            add("Consent treatment", Depend.Clients, () => new ConsentTreatmentReport());
            add("Participant consent form (version 1)", Depend.Clients, () => new ParticipantConsentForm(1));
            add("Participant consent form (version 2)", Depend.Clients, () => new ParticipantConsentForm(2));
            add("Request for the result of TB tests", Depend.Clients, () => new TbTest());
            add("Brarania letter", Depend.Day, () => new BraraniaLetter());
            // The first loaded letter is used. A client with no letters gives null, which Show
            // skips.
            add("Latest notice letter (CCNF/MIF)", (c, d) => { Letter.List_t l = new Letter.List_t(); Letter.Load(DBUtils.OpenConnection, c.Id, l); return l.Count == 0 ? null : new CCNFReport(l[0]); });
            add("Latest progress note", (c, d) => { ProgressNote.List_t l = new ProgressNote.List_t(); ProgressNote.Load(DBUtils.OpenConnection, c.Id, l); return l.Count == 0 ? null : new SELRABEX.ProgressNoteReport(l[0]); });
            add("Monthly attendance", Depend.Month | Depend.Programs, () => new AttendanceReport(null));
            add("Monthly attendance sheets", Depend.Month | Depend.Programs, () => new AttendanceSheetsReport(null));
            // The lambda reads dtDay when Run calls it, not when the list is built, so the day
            // chosen at run time is used.
            add("Week schedule of an employee", Depend.Day, () => EmployeeWeek(dtDay.Value.Date));
            add("Weekly client attendance", Depend.Day, () => new WeekClientsReport());
            add("Weekly employees attendance", Depend.Day, () => new WeekEmployeesReport());
            add("RN schedule (by name)", Depend.Day, () => RNSchedule("NAME", dtDay.Value.Date));
            add("RN schedule (by zip)", Depend.Day, () => RNSchedule("ZIP", dtDay.Value.Date));
            // Depend.None disables every filter group while this report is selected.
            add("Supervisory visit form (blank)", Depend.None, () => new SVPCSFormGenerator.BlankReport());

            lstReports.SetBounds(10, 10, 250, 400);
            lstReports.SelectedIndexChanged += delegate { ShowFilter(); };

            // x only places the Run button. group places its labels at 280 and its controls at
            // 350.
            int x = 280, y = 10;
            dtMonth.Format = DateTimePickerFormat.Custom;
            dtMonth.CustomFormat = "MMMM yyyy";
            group(Depend.Day, ref y, "Day:", dtDay);
            group(Depend.Month, ref y, "Month:", dtMonth);
            group(Depend.Interval, ref y, "From:", dtFrom, "To:", dtTo);
            cobDoctors.DropDownStyle = ComboBoxStyle.DropDownList;
            // A null Doctors list gives an empty combo. Run then refuses doctor-dependent reports
            // because SelectedItem is null.
            foreach (Doctor d in Doctor.Doctors ?? new Doctor.List_t())
                cobDoctors.Items.Add(DataModel.DictItem.Special(d.Id, d.getString("name")));
            if (cobDoctors.Items.Count > 0) cobDoctors.SelectedIndex = 0;
            group(Depend.Doctor, ref y, "Doctor:", cobDoctors);
            foreach (Billing.MedicaidProvider p in Billing.MedicaidProvider.All.Values)
                lstPrograms.Items.Add(p);
            lstPrograms.CheckOnClick = true;
            lstPrograms.Height = 80;
            group(Depend.Programs, ref y, "Programs:", lstPrograms);
            cobClients.DropDownStyle = ComboBoxStyle.DropDownList;
            // Both client lists hold Client objects and show their FullName.
            cobClients.DisplayMember = lstClients.DisplayMember = "FullName";
            foreach (Client c in Client.AllClients()) cobClients.Items.Add(c);
            Button btnAdd = new Button { Text = "Add" };
            // Add ignores the click when no client is chosen or the client is already in the
            // chosen list.
            btnAdd.Click += delegate { if (cobClients.SelectedItem != null && !lstClients.Items.Contains(cobClients.SelectedItem)) lstClients.Items.Add(cobClients.SelectedItem); };
            Button btnRemove = new Button { Text = "Remove" };
            btnRemove.Click += delegate { if (lstClients.SelectedItem != null) lstClients.Items.Remove(lstClients.SelectedItem); };
            lstClients.Height = 100;
            // The "" labels keep the label/control pairs even when a button has no caption of its
            // own.
            group(Depend.Clients, ref y, "Client:", cobClients, "", btnAdd, "Chosen:", lstClients, "", btnRemove);

            Button btnRun = new Button { Text = "Run", Location = new Point(x, 420) };
            btnRun.Click += delegate { Run(lstReports.SelectedItem as Entry); };
            Controls.Add(lstReports);
            Controls.Add(btnRun);
            // With nothing selected yet, this first call disables all filter controls.
            ShowFilter();
        }

        /// <summary>
        /// Asks for an employee active on the day (a nurse: one who makes supervisory visits);
        /// null when none is chosen.
        /// </summary>
        private Employee AskEmployee(DateTime day, bool nurse)
        {
            List<object> list = new List<object>();
            foreach (Employee e in Employee.NameOrdered(Employee.ActiveEmployees(day)))
                if (!nurse || e.IsSupervisor) list.Add(e);
            Utils.Dialog.AskItem dlg = new Utils.Dialog.AskItem(list.ToArray(), "Id", "FullName");
            dlg.Text = nurse ? "Nurse" : "Employee";
            // Cancelling, or a chosen value that is not an Employee, returns null.
            return dlg.ShowDialog(this) == DialogResult.OK ? dlg.Value as Employee : null;
        }

        // the week (Sunday to Saturday) of the day, for the chosen employee
        private object EmployeeWeek(DateTime day)
        {
            Employee e = AskEmployee(day, false);
            if (e == null) return null;
            WeekAttendance week = new WeekAttendance();
            week.SetDate(day);
            week.EmployeeId = e.Id;
            // A failed week load returns null, so Show does nothing.
            return week.Load(DBUtils.OpenConnection) ? new WeekEmployeeReport(week) : null;
        }

        private object RNSchedule(string sort, DateTime day)
        {
            Employee e = AskEmployee(day, true);
            RNScheduleReport r = new RNScheduleReport(sort);
            // If no nurse is chosen, && skips the Load and null is returned. The report object is
            // still constructed first.
            return e != null && r.Load(DBUtils.OpenConnection, day, e.Id) ? r : null;
        }

        private void add(string name, Depend depends, Func<object> make)
        {
            lstReports.Items.Add(new Entry { Name = name, Depends = depends, Make = make });
        }

        private void add(string name, Func<Client, DateTime, object> makeFor)
        {
            lstReports.Items.Add(new Entry { Name = name, Depends = Depend.Day | Depend.Clients, MakeFor = makeFor });
        }

        // label/control pairs placed one under the other
        private void group(Depend depend, ref int y, params object[] pairs)
        {
            List<Control> list = new List<Control>();
            // pairs must alternate a label string and a Control, because each step reads pairs[i]
            // and pairs[i + 1].
            for (int i = 0; i < pairs.Length; i += 2)
            {
                Control c = (Control)pairs[i + 1];
                list.Add(new Label { Text = (string)pairs[i], Location = new Point(280, y + 3), AutoSize = true });
                c.Location = new Point(350, y);
                // Buttons keep their default width, and all other controls are widened to 270.
                if (!(c is Button)) c.Width = 270;
                list.Add(c);
                // Each pair moves y down by the control's height plus 6. For example, a 20-pixel
                // control at y = 10 puts the next pair at 36. Because y is passed by ref, the next
                // group starts below this one.
                y += c.Height + 6;
            }
            groups_[depend] = list.ToArray();
            Controls.AddRange(groups_[depend]);
        }

        private void ShowFilter()
        {
            Entry entry = lstReports.SelectedItem as Entry;
            foreach (KeyValuePair<Depend, Control[]> g in groups_)
                foreach (Control c in g.Value)
                    c.Enabled = entry != null && (entry.Depends & g.Key) != 0;
        }

        /// <summary>
        /// Wires the controls the report depends on into its filter.
        /// </summary>
        public void SetFilter(ReportFilter filter, Depend depends)
        {
            // The filter is given the controls themselves, not their current values, one call for
            // each bit set in depends.
            if ((depends & Depend.Day) != 0) filter.SetTimeDepend(ReportFilter.TimeDepend.Day, dtDay);
            if ((depends & Depend.Month) != 0) filter.SetTimeDepend(ReportFilter.TimeDepend.Month, dtMonth);
            if ((depends & Depend.Interval) != 0) filter.SetTimeDepend(dtFrom, dtTo);
            if ((depends & Depend.Doctor) != 0) filter.SetDoctorDepend(cobDoctors);
            if ((depends & Depend.Programs) != 0) filter.SetProgramsDepend(lstPrograms);
            if ((depends & Depend.Clients) != 0) filter.SetClientDepend(lstClients);
        }

        private void Run(Entry entry)
        {
            if (entry == null) return;
            // The doctor is the only filter checked before running. The other filters are passed
            // on as they are.
            if ((entry.Depends & Depend.Doctor) != 0 && cobDoctors.SelectedItem == null)
            {
                MessageBox.Show("Choose a doctor.");
                return;
            }
            if (entry.MakeFor != null)
            {
                // MakeFor is called once for each chosen client. An empty Chosen list runs
                // nothing.
                foreach (Client c in lstClients.Items)
                    Show(entry.MakeFor(c, dtDay.Value.Date), entry.Depends);
            }
            else
                Show(entry.Make(), entry.Depends);
        }

        private void Show(object report, Depend depends)
        {
            // A null report, from a cancelled dialog or missing data, is skipped.
            if (report == null) return;
            PrintReport pr = report as PrintReport;
            // CCNFReport and PrintVersion1.Document are previewed directly here. If the report is
            // not also a PrintReport, it stops at the pr check below.
            if (report is CCNFReport)
                ((CCNFReport)report).Preview();
            else if (report is PrintVersion1.Document)
                ((PrintVersion1.Document)report).Preview();
            if (pr == null) return;
            // The filter is wired before PreloadData, so the data load reads the current filter
            // controls. A failed preload shows nothing.
            SetFilter(pr.Filter, depends);
            if (!pr.PreloadData()) return;
            // ExternalExport chooses export over the preview window, as with the Excel entries.
            if (pr.ExternalExport)
                pr.Export();
            else
                pr.Preview();
        }
    }
}
