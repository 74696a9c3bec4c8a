/*
 * MedProfileForm: a client's dated medication profiles, each a list of medications with dose,
 * frequency (kept as the route), comment and the controlled-drug mark, chosen from the pick lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace UI
{
    public class MedProfileForm : DatedRecordsForm
    {
        private Client client_;
        /// <summary>
        /// The columns are added in this order: Medication, Dose, Frequency, Comment, Control.
        /// Build reads the cells by index 0 to 4, so reordering the columns breaks it.
        /// </summary>
        private DataGridView meds = new DataGridView { Width = 560, Height = 260, RowHeadersWidth = 24 };
        private DataGridViewComboBoxColumn name = new DataGridViewComboBoxColumn { HeaderText = "Medication", Width = 170 };
        private DataGridViewComboBoxColumn dose = new DataGridViewComboBoxColumn { HeaderText = "Dose", Width = 90 };
        private DataGridViewComboBoxColumn freq = new DataGridViewComboBoxColumn { HeaderText = "Frequency", Width = 100 };

        public MedProfileForm(Client client)
            : base("Medication profile: " + client.FullName)
        {
            client_ = client;
            ClientSize = new System.Drawing.Size(900, 420);
            // The pick lists fill the combo columns before the columns join the grid. A cell value
            // missing from its column's Items is not accepted by a DataGridViewComboBoxColumn.
            pick(name, MedicationRecord.Medications);
            pick(dose, MedicationRecord.DrugDose);
            pick(freq, MedicationRecord.Frequency);
            meds.Columns.Add(name);
            meds.Columns.Add(dose);
            meds.Columns.Add(freq);
            meds.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Comment", Width = 120 });
            meds.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "Control", Width = 50 });
            Add("Medications", meds);
        }

        private static void pick(DataGridViewComboBoxColumn c, IEnumerable<string> values)
        {
            // An empty first entry lets a cell be blank, and Contains skips duplicates. For
            // example, values "10 mg", "10 mg", "5 mg" give the items "", "10 mg", "5 mg".
            c.Items.Add("");
            foreach (string v in values) if (!c.Items.Contains(v)) c.Items.Add(v);
        }

        protected override IEnumerable Items()
        {
            // Profiles are the client's Profile items of type Client.MedProfile.
            return client_.Profile.GetItems(typeof(Client.MedProfile));
        }

        protected override string ItemText(object item)
        {
            Client.MedProfile p = (Client.MedProfile)item;
            // The list text is the profile date, two spaces, then the count of medication lines,
            // such as "2 medication(s)".
            return DTime.ToMMddyyyy(p.Date, "/") + "  " + p.Records.Count + " medication(s)";
        }

        protected override void ShowItem(object item)
        {
            Client.MedProfile p = item as Client.MedProfile;
            // p.Date is passed as it is, and a null profile clears the date. Rows are cleared
            // before the null check, so an empty selection shows an empty grid.
            ShowDate(p == null ? null : p.Date);
            meds.Rows.Clear();
            if (p == null) return;
            foreach (MedicationRecord r in p.Records)
            {
                // values stored before the pick lists changed stay choosable
                pick(name, new[] { r.Name });
                pick(dose, new[] { r.Dose });
                pick(freq, new[] { r.Route });
                // The record's Route fills the Frequency column, and Build writes that column back
                // as the third MedicationRecord value.
                meds.Rows.Add(r.Name, r.Dose, r.Route, r.Comment, r.Control);
            }
        }

        protected override object Build(object item, DTime date, ref string err)
        {
            // EndEdit commits a cell still being edited, so its value is read below.
            meds.EndEdit();
            Client.MedProfile p = new Client.MedProfile();
            if (item != null)
            {
                // The copy starts from the edited profile's stored values and Id, then takes the
                // new owner, date and medications.
                Sql.Record.copy(((Client.MedProfile)item).DbValues, p.DbValues);
                p.Id = ((Client.MedProfile)item).Id;
            }
            p.Owner = client_.Id;
            p.Date = date;
            foreach (DataGridViewRow r in meds.Rows)
            {
                if (r.IsNewRow) continue;
                // Convert.ToString turns a null cell into "", so an unpicked or blank medication
                // cell fails the check below.
                string n = Convert.ToString(r.Cells[0].Value);
                if (n.Length == 0)
                {
                    // A single line without a medication rejects the whole profile. Build returns
                    // null with the message in err.
                    err = "Choose the medication of every line.";
                    return null;
                }
                p.Records.Add(new MedicationRecord(n, Convert.ToString(r.Cells[1].Value), Convert.ToString(r.Cells[2].Value),
                    Convert.ToString(r.Cells[3].Value), true.Equals(r.Cells[4].Value)));
            }
            return p;
        }

        protected override bool Save(object copy, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            return SaveRecord((Client.MedProfile)copy, conn, tran, ref err);
        }

        /// <summary>
        /// Saves the profile with its medications.
        /// </summary>
        public static bool SaveRecord(Client.MedProfile p, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            // The profile is saved first, so p.Id is set before it is used as the medications'
            // owner. All stored medications of that owner are then deleted and the current list
            // recreated, which replaces them as a whole. The first failure stops the steps and
            // returns false with err set. Every step runs on the caller's connection and
            // transaction.
            if (!p.DBSave(conn, tran, ref err) || !MedicationRecord.DeleteByOwner(p.Id, conn, tran, ref err))
                return false;
            return CreateRows(p.Records, p.Id, null, conn, tran, ref err);
        }

        protected override bool Delete(object item, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            return DeleteRecord((Client.MedProfile)item, conn, tran, ref err);
        }

        /// <summary>
        /// Deletes the profile with its medications.
        /// </summary>
        public static bool DeleteRecord(Client.MedProfile p, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            // Medications are deleted before the profile. If that fails, && skips deleting the
            // profile.
            return MedicationRecord.DeleteByOwner(p.Id, conn, tran, ref err) && p.DBDelete(conn, tran, ref err);
        }

        protected override void Keep(object old, object copy)
        {
            // Replace works on client_.Profile, the collection Items reads.
            Replace(client_.Profile, old, copy);
        }
    }
}
