/*
 * UI.ReportNotes: a client's notes on the monthly attendance report, edited in ReportNoteForm:
 * OK saves the note for its dates in place of the notes it overlaps, Delete removes the notes
 * that overlap the dates.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace UI
{
    public static class ReportNotes
    {
        public static void Edit()
        {
            ClientsForm cf = new ClientsForm();
            cf.SelectMode = true;
            if (cf.ShowDialog() != DialogResult.OK || cf.ClientId == 0) return;

            IDbConnection conn = DBUtils.OpenConnection;
            ReportNote.List_t notes = new ReportNote.List_t();
            if (!ReportNote.Load(new DateTime(1900, 1, 1), new DateTime(2100, 1, 1), cf.ClientId, conn, notes)) return;
            ReportNoteForm f = new ReportNoteForm();
            f.From = f.To = DateTime.Today;
            foreach (ReportNote n in notes) f.Intervals.Add(new DateTime[] { n.Date, n.DateTo });
            DialogResult res = f.ShowDialog();
            if (res != DialogResult.OK && res != DialogResult.Abort) return;

            IDbTransaction tran = DBUtils.BeginTransaction(conn);
            string err = "";
            bool ok = true;
            foreach (ReportNote n in notes)
                if (ok && DTime.HasIntersection(f.From, f.To, n.Date, n.DateTo)) ok = n.DBDelete(conn, tran, ref err);
            if (ok && res == DialogResult.OK)
            {
                ReportNote note = new ReportNote(cf.ClientId, f.From);
                note.set("dateto", new DTime(f.To));
                note.set("text", f.Text);
                ok = note.DBSave(conn, tran, ref err);
            }
            if (ok) tran.Commit();
            else
            {
                tran.Rollback();
                MessageBox.Show(err);
            }
        }
    }
}
