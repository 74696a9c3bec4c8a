/*
 * SELRABEX.DiagnosisItemForm: a client's dated diagnoses, either ICD-9 entries (codes of the icd9
 * table) or ICD-10 text; one code a line, a leading '*' marks a billing code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using TELBELIA.DomainModel.Common;
using TELBELIA.Persistence.Common;

namespace SELRABEX
{
    /// <summary>
    /// Fills the hooks of UI.DatedRecordsForm for the client's Client.Diagnosis items. Items lists
    /// them and ItemText labels each one. ShowItem loads an item into the editors, and Build turns
    /// the editors into a new Diagnosis. Save and Delete work inside the connection and transaction
    /// they are given, and Keep puts the saved copy into the profile.
    /// </summary>
    public class DiagnosisItemForm : UI.DatedRecordsForm
    {
        private Client client_;
        /// <summary>
        /// ICD-9 starts checked, so a new, empty record opens in ICD-9 mode. Both radios sit in one
        /// FlowLayoutPanel, so checking one unchecks the other.
        /// </summary>
        private RadioButton icd9 = new RadioButton { Text = "ICD-9", AutoSize = true, Checked = true };
        private RadioButton icd10 = new RadioButton { Text = "ICD-10", AutoSize = true };
        private TextBox codes = new TextBox { Multiline = true, Width = 420, Height = 200, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true };

        public DiagnosisItemForm(Client client)
            : base("Diagnosis: " + client.FullName)
        {
            client_ = client;
            FlowLayoutPanel kind = new FlowLayoutPanel { Width = 200, Height = 26 };
            kind.Controls.Add(icd9);
            kind.Controls.Add(icd10);
            Add("Codes", kind);
            Add("One a line, * bills", codes);
        }

        protected override IEnumerable Items()
        {
            return client_.Profile.GetItems(typeof(Client.Diagnosis));
        }

        protected override string ItemText(object item)
        {
            Client.Diagnosis d = (Client.Diagnosis)item;
            // The list line is the date, two spaces, "ICD-10 " or "ICD-9 ", then PrimaryCodeName.
            return DTime.ToMMddyyyy(d.Date, "/") + "  " + (d.HasICD10 ? "ICD-10 " : "ICD-9 ") + d.PrimaryCodeName;
        }

        protected override void ShowItem(object item)
        {
            Client.Diagnosis d = item as Client.Diagnosis;
            ShowDate(d == null ? null : d.Date);
            // icd9 is set from icd10's state, so exactly one radio ends up checked. With no item
            // (d null), ICD-10 is off and ICD-9 is on.
            icd10.Checked = d != null && d.HasICD10;
            icd9.Checked = !icd10.Checked;
            if (d == null)
                codes.Text = "";
            else if (d.HasICD10)
                codes.Text = ClientICD10Facade.ToString(d.Codes10).Replace("\n", "\r\n");
            else
                codes.Text = string.Join("\r\n", d.Codes9.Select(r => (r.Billing ? "*" : "") + r.Code + " - " + r.Description).ToArray());
        }

        protected override object Build(object item, DTime date, ref string err)
        {
            // Build always makes a fresh Diagnosis. For an existing item it copies DbValues and
            // Id, so the save writes to the same row while the shown item stays untouched until
            // Keep swaps it.
            Client.Diagnosis d = new Client.Diagnosis();
            if (item != null)
            {
                Sql.Record.copy(((Client.Diagnosis)item).DbValues, d.DbValues);
                d.Id = ((Client.Diagnosis)item).Id;
            }
            d.Owner = client_.Id;
            d.Date = date;
            if (icd10.Checked)
            {
                // The ICD-10 text is run through FromString and back through ToString, so what is
                // stored is the parsed form of what was typed. No ICD-9 entries are added on this
                // path.
                d.ICD10 = ClientICD10Facade.ToString(ClientICD10Facade.FromString(codes.Text, true));
                return d;
            }
            // The copied DbValues may still hold the old item's ICD-10 text. Clearing it makes the
            // ICD-9 entries the only content of the record.
            d.set("icd10", null);
            // ICD-9 lines are split by the same parser as ICD-10. PointCode gives the code, and
            // Billing records whether the line had a leading '*'.
            foreach (ClientICD10 c in ClientICD10Facade.FromString(codes.Text, true))
            {
                // The first code missing from the icd9 table stops the build: err names that code
                // and null is returned, so no partial record is saved.
                if (ICDCode.Get(c.PointCode) == null)
                {
                    err = "Unknown ICD-9 code: " + c.PointCode;
                    return null;
                }
                d.Codes9.Add(new DiagnosisRecord(c.PointCode, c.Billing));
            }
            return d;
        }

        protected override bool Save(object copy, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            return SaveRecord((Client.Diagnosis)copy, conn, tran, ref err);
        }

        /// <summary>
        /// Saves the diagnosis with its ICD-9 entries.
        /// </summary>
        public static bool SaveRecord(Client.Diagnosis d, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            // ICD-10 text or ICD-9 entries, never both
            if (d.HasICD10) d.Codes9.Clear();
            // The diagnosis row is written first. Then its ICD-9 rows are replaced wholesale:
            // every row owned by d.Id is deleted and the rows are recreated from Codes9. The first
            // failure returns false with err set, and rolling back is left to the caller's
            // transaction.
            if (!d.DBSave(conn, tran, ref err) || !DiagnosisRecord.DeleteByOwner(d.Id, conn, tran, ref err))
                return false;
            return CreateRows(d.Codes9, d.Id, "sort", conn, tran, ref err);
        }

        protected override bool Delete(object item, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            return DeleteRecord((Client.Diagnosis)item, conn, tran, ref err);
        }

        /// <summary>
        /// Deletes the diagnosis with its ICD-9 entries.
        /// </summary>
        public static bool DeleteRecord(Client.Diagnosis d, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            // The owned ICD-9 rows go before the diagnosis itself. Because of &&, a failed delete
            // of those rows skips DBDelete.
            return DiagnosisRecord.DeleteByOwner(d.Id, conn, tran, ref err) && d.DBDelete(conn, tran, ref err);
        }

        protected override void Keep(object old, object copy)
        {
            // Runs after a save: the saved copy takes the old item's place in the client's
            // profile.
            Replace(client_.Profile, old, copy);
        }
    }
}
