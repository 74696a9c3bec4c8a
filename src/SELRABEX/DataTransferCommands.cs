/*
 * DataTransferCommands: the main window's Export and Import. Export packs the active clients
 * (<Medicaid>.kdc), the code tables (db.db) and the current week's schedule (schedule.db) into a
 * chosen folder through DataTransfer; Import reads such a folder back and shows what it read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace SELRABEX
{
    /// <summary>
    /// Both commands first ask for a folder and stop quietly if none is chosen; Export writes
    /// packed files there and Import only reads and reports.
    /// </summary>
    public static class DataTransferCommands
    {
        /// <summary>
        /// Returns the chosen path, or null when the dialog is cancelled.
        /// </summary>
        static string askFolder(string text)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = text;
                return dlg.ShowDialog() == DialogResult.OK ? dlg.SelectedPath : null;
            }
        }

        public static void Export()
        {
            string folder = askFolder("Export to folder");
            if (folder == null) return;
            // The same list of clients active today feeds both the client files and the schedule
            // pack.
            Client.List_t clients = Client.ActiveClients(DateTime.Today);
            WeekAttendance week = new WeekAttendance();
            string err = "";
            List<string> files = new List<string>();
            // The chain stops at the first step that fails; PackClients and Schedule.Pack must
            // also leave err empty, so text placed in err ends the export even when they return
            // true. Each pack step appends to files, and SavePacked writes the whole list at the
            // end.
            bool ok = week.Load(DBUtils.OpenConnection)
                && DataTransfer.PackClients(clients, ref err, files) && err == ""
                && DataTransfer.PackDB(ref err, files)
                && DataTransfer.Schedule.Pack(clients, week, ref err, files) && err == ""
                && DataTransfer.SavePacked(files.ToArray(), ref err, folder);
            if (ok)
                MessageBox.Show("Written to " + folder + ":\n" + string.Join("\n", files.Where((f, i) => i % 2 == 0).ToArray()), "Export");
            else
                MessageBox.Show("Export failed: " + err + Sql.Record.LastError, "Export", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void Import()
        {
            string folder = askFolder("Import from folder");
            if (folder == null) return;
            string err = "";
            string text = "";
            string db = Path.Combine(folder, "db.db");
            // The counts are read from the shared code tables after unpacking, so they show what
            // those tables hold at that moment.
            if (File.Exists(db) && DataTransfer.UnpackDB(File.ReadAllText(db)))
                text += string.Format("Codes: {0} ICD, {1} providers, {2} medications, {3} doses, {4} frequencies\r\n",
                    ICDCode.Codes.Count, Billing.MedicaidProvider.All.Count, MedicationRecord.Medications.Count,
                    MedicationRecord.DrugDose.Count, MedicationRecord.Frequency.Count);
            else
                text += "Codes: none read\r\n";

            string[] kdc = Directory.GetFiles(folder, "*.kdc");
            // This counts the .kdc files found, including any that later fail to decode.
            text += "Clients: " + kdc.Length + "\r\n";
            foreach (string f in kdc)
            {
                Client cl;
                // A file that fails to decode adds its name and the error to the report and is
                // skipped; the remaining files are still read.
                if (!DataTransfer.DecodeClient(out cl, File.ReadAllText(f), ref err))
                {
                    text += Path.GetFileName(f) + ": " + err + "\r\n";
                    continue;
                }
                Client.Schedule sch = Client.Schedule.ItemOnDate(DateTime.Today, cl.Profile);
                // Diagnoses list ICD-9 codes first, then ICD-10 point codes, both as of today; the
                // schedule part stays empty when no schedule covers today.
                text += string.Format("  {0} ({1}); diagnoses: {2}; schedule: {3}\r\n", cl.FullName, cl.Medicaid,
                    string.Join(", ", cl.ICD9Codes(DateTime.Today, true).Select(r => r.Code)
                        .Concat(cl.ICD10Codes(DateTime.Today, true).Select(c => c.PointCode)).ToArray()),
                    sch == null ? "" : string.Join(", ", sch.Lines.Select(l => l.Text).ToArray()));
            }

            DataTransfer.Schedule week = new DataTransfer.Schedule();
            if (week.Load(new DirectoryInfo(folder), ref err))
                text += string.Format("Visits: {0} PCS, {1} RN, {2} employees\r\n", week.SELRABEXList.Count, week.RNList.Count, week.Employees.Count);
            else
                text += "Visits: none read " + err + "\r\n";
            // All results appear together in one long-text dialog titled with the folder.
            new Utils.Dialog.AskLongText(text) { Text = "Import from " + folder }.ShowDialog();
        }
    }
}
