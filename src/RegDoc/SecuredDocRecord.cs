/*
 * RegDoc.SecuredDocRecord: the header of a secured document of a client (table secured_docs: the
 * client's Medicaid number, title, kind, received date, and the RN visit it is assigned to, if any),
 * and SecuredDoc, which shows or edits one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using CMN;

namespace RegDoc
{
    /// <summary>
    /// The static constructor sets the table name that the loaders below also set again before each
    /// query.
    /// </summary>
    public class SecuredDocRecord : DBItem<SecuredDocRecord>
    {
        static SecuredDocRecord()
        {
            DBTable = "secured_docs";
        }

        public string Title { get { return getString("title"); } }
        public global::DTime Received { get { return getDate("received"); } }

        /// <summary>
        /// Medicaid number -> kind -> the documents.
        /// </summary>
        public class ClientDict_t : Dictionary<string, Dictionary<string, IEnumerable<SecuredDocRecord>>>
        {
        }

        /// <summary>
        /// Appends to list the headers assigned to one RN visit, oldest received first.
        /// </summary>
        public static bool LoadForRNVisitHeaders(IDbConnection conn, uint rnVisitId, List_t list)
        {
            DBTable = "secured_docs";
            return LoadList(SqlMacros.QueryCommand("select * from secured_docs where rnvisit = @v order by received", conn).With("@v", rnVisitId), list);
        }

        public static bool LoadRNVisitFreeHeaders(IDbConnection conn, ClientDict_t dict, string medicaid)
        {
            DBTable = "secured_docs";
            List_t list = new List_t();
            // Only rows with no RN visit and this Medicaid number are read, in received order.
            if (!LoadList(SqlMacros.QueryCommand("select * from secured_docs where rnvisit is null and medicaid = @m order by received", conn).With("@m", medicaid), list))
                return false;
            foreach (SecuredDocRecord d in list)
            {
                // The Medicaid key is created only when at least one document is found, so callers
                // should not expect an entry for clients with none.
                if (!dict.ContainsKey(medicaid)) dict[medicaid] = new Dictionary<string, IEnumerable<SecuredDocRecord>>();
                string kind = d.getString("kind");
                // Each kind's group is created as a List, which is what lets the cast on the next
                // line append to it.
                if (!dict[medicaid].ContainsKey(kind)) dict[medicaid][kind] = new List<SecuredDocRecord>();
                ((List<SecuredDocRecord>)dict[medicaid][kind]).Add(d);
            }
            return true;
        }

        /// <summary>
        /// Overwrites whatever visit the document was assigned to before.
        /// </summary>
        public static bool AssignToRNVisit(IDbConnection conn, uint docId, uint rnVisitId, ref string err)
        {
            return Sql.Record.ExecuteOnRow(SqlMacros.QueryCommand("update secured_docs set rnvisit = @v where id = @id", conn).With("@v", rnVisitId).With("@id", docId), ref err);
        }

        public static bool UnAssignRNVisit(IDbConnection conn, uint docId, uint rnVisitId, ref string err)
        {
            // The rnvisit condition clears the link only while the document is still assigned to
            // the given visit.
            return Sql.Record.ExecuteOnRow(SqlMacros.QueryCommand("update secured_docs set rnvisit = null where id = @id and rnvisit = @v", conn).With("@v", rnVisitId).With("@id", docId), ref err);
        }
    }

    public static class SecuredDoc
    {
        public static void View(SecuredDocRecord doc)
        {
            // Shows the received date and time, the title and the body text in a message box
            // captioned with the title.
            MessageBox.Show(global::DTime.ToMMddyyyyHHmmSS(doc.Received, "/") + "\n" + doc.Title + "\n\n" + doc.getString("text"), doc.Title);
        }

        /// <summary>
        /// Edits the document's text and saves it.
        /// </summary>
        public static void Edit(SecuredDocRecord doc)
        {
            // The dialog opens pre-filled with the document's current text.
            Utils.Dialog.AskLongText dlg = new Utils.Dialog.AskLongText(doc.getString("text"));
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                string err = "";
                // Only the text column is updated, through CMN.Adapt.Open and without a
                // transaction; a failure shows the error text.
                if (!doc.DBUpdate(CMN.Adapt.Open, null, "text", dlg.Value, ref err))
                    MessageBox.Show(err);
            }
        }
    }
}
