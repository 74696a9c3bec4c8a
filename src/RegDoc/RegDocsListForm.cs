/*
 * RegDoc.RegDocsListForm: a client's documents in the given packages (with the package's state), one line per document type
 * (or per document, when the client has several of a type) with its received date, its values and
 * whether it is complete. Lines that a checker (SELRABEX.RegDocLocal.Checkers) flags are red, with
 * the checker's words. Add, Edit (or double-click) and Delete change the client's documents.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RegDoc
{
    /// <summary>
    /// The constructor calls Fill, and every Save (and so every Add, Edit and Delete) calls Fill
    /// again to rebuild the list from the database.
    /// </summary>
    public class RegDocsListForm : Form
    {
        private uint client_;
        private DocType[] packages_;
        /// <summary>
        /// MultiSelect is off, so Selected looks only at the first selected item.
        /// </summary>
        private ListView list_ = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };

        public RegDocsListForm(uint client, string clientName, DocType[] packages, DocType.SubGroup subgroup)
        {
            client_ = client;
            packages_ = packages;
            Text = (subgroup == DocType.SubGroup.Registration ? "Registration" : "Outcoming Packages") + ": " + clientName;
            Width = 1000; Height = 500;
            StartPosition = FormStartPosition.CenterParent;
            // The Values and Check columns are 240 wide and the others 110.
            foreach (string c in new string[] { "Package", "Document", "Received", "Values", "State", "Check" }) list_.Columns.Add(c, c == "Values" || c == "Check" ? 240 : 110);
            list_.DoubleClick += (s, e) => Edit();
            FlowLayoutPanel buttons = Utils.Dialog.Frame.Buttons(new Dictionary<string, Action> { { "Add", Add }, { "Edit", Edit }, { "Delete", Delete }, { "Close", Close } });
            Controls.Add(list_);
            Controls.Add(buttons);
            Fill();
        }

        /// <summary>
        /// One pass runs per package and member type: a type with no documents gives a "missing"
        /// row tagged with its DocType, and each document gives a row tagged with the Document
        /// itself.
        /// </summary>
        private void Fill()
        {
            IDbConnection conn = DBUtils.OpenConnection;
            Document.ClientDict_t dict = new Document.ClientDict_t();
            Document.LoadDocuments(conn, dict, null, null, client_);
            List<Document> docs = dict.ContainsKey(client_) ? dict[client_].Values.SelectMany(l => l).ToList() : new List<Document>();
            // Flags are keyed by document id; when several checkers flag one document, their texts
            // are joined with "; ".
            Dictionary<uint, string> flags = Searcher.Run(conn, SELRABEX.RegDocLocal.Checkers(), client_);
            list_.Items.Clear();
            foreach (DocType p in packages_)
            {
                // The package state is repeated on every row of that package, e.g. "Title
                // (uncompleted)" while any member type lacks a complete document.
                string g = p.Title + (Document.IsPackageComplete(p, docs) ? " (complete)" : " (uncompleted)");
                foreach (DocType t in p.Members)
                {
                    // Documents of a type come out oldest first, because the client's dictionary
                    // is sorted by received date.
                    List<Document> ofType = docs.Where(d => d.getUInt("type") == t.Id).ToList();
                    if (ofType.Count == 0)
                    {
                        ListViewItem it = new ListViewItem(new string[] { g, t.Title, "", "", "missing", "" }) { Tag = t };
                        list_.Items.Add(it);
                    }
                    foreach (Document d in ofType)
                    {
                        string values = string.Join(", ", t.FieldTypes.Values.Select(f => f.Title + ": " + show(d.Data.get(f.Name))).ToArray());
                        string flag = flags.ContainsKey(d.Id) ? flags[d.Id] : "";
                        ListViewItem it = new ListViewItem(new string[] { g, t.Title, show(d.get("received")), values, d.IsComplete ? "complete" : "incomplete", flag }) { Tag = d };
                        // Only flagged rows turn red; the state column alone does not change the
                        // color.
                        if (flag.Length > 0) it.ForeColor = Color.Red;
                        list_.Items.Add(it);
                    }
                }
            }
        }

        /// <summary>
        /// A null value shows as empty text, a DTime as MM/dd/yyyy, and anything else through
        /// ToString.
        /// </summary>
        private static string show(object v)
        {
            if (v == null) return "";
            return v is DTime ? DTime.ToMMddyyyy((DTime)v, "/") : v.ToString();
        }

        private object Selected
        {
            // Holds a Document for document rows, a DocType for "missing" rows, or null when
            // nothing is selected.
            get { return list_.SelectedItems.Count > 0 ? list_.SelectedItems[0].Tag : null; }
        }

        private void Add()
        {
            object s = Selected;
            // Add works from either kind of row and always creates a new document of that type
            // dated today, so a client can end up with several documents of one type.
            DocType t = s is Document ? ((Document)s).DocumentType : s as DocType;
            if (t == null) return;
            Open(new Document(client_, t, DateTime.Today));
        }

        private void Edit()
        {
            object s = Selected;
            // On a "missing" row, Edit also starts a new document rather than doing nothing.
            if (s is Document) Open((Document)s);
            else if (s is DocType) Open(new Document(client_, (DocType)s, DateTime.Today));
        }

        /// <summary>
        /// Edits the received date and the values of a document in the native form and saves it.
        /// </summary>
        private void Open(Document doc)
        {
            // The field list for the form puts a required "received" date field under key 0, ahead
            // of the type's stored fields, which keep their own ids as keys.
            DocTypeField.Dict_t fields = new DocTypeField.Dict_t();
            DocTypeField received = new DocTypeField("received", "Received", "date");
            received.set("required", 1);
            fields[0] = received;
            foreach (DocTypeField f in DocTypeField.Load(doc.DocumentType.Code).Values) fields[f.Id] = f;
            CMN.Record record = new CMN.Record();
            // Values are copied into a separate record, so cancelling the dialog leaves the
            // document's own data untouched.
            foreach (KeyValuePair<string, object> v in doc.Data.DbValues) record[v.Key] = v.Value;
            record["received"] = doc.get("received");
            // With null pages and mappings, the form shows every field on a single "Fields" tab.
            DocNativeForm frm = new DocNativeForm(fields, null, null, record, null);
            frm.Text = doc.DocumentType.Title;
            if (frm.ShowDialog(this) != DialogResult.OK) return;
            // The form stores a cleared date as null, so emptying Received ends up here, and the
            // document is not saved.
            DTime r = record["received"] as DTime;
            if (r == null)
            {
                MessageBox.Show("The received date is required");
                return;
            }
            doc.Received = r.Date;
            // Blanked fields are copied as null values, so they overwrite the earlier data.
            foreach (KeyValuePair<string, object> v in record) if (v.Key != "received") doc.Data.set(v.Key, v.Value);
            Save(doc, false);
        }

        private void Delete()
        {
            Document doc = Selected as Document;
            // Only document rows can be deleted; a "missing" row or no selection returns before
            // the prompt.
            if (doc == null || MessageBox.Show("Delete this document?", "", MessageBoxButtons.YesNo) != DialogResult.Yes) return;
            Save(doc, true);
        }

        private void Save(Document doc, bool delete)
        {
            IDbConnection conn = DBUtils.OpenConnection;
            string err = "";
            IDbTransaction tran = DBUtils.BeginTransaction(conn);
            // Save or delete runs in a single transaction that is committed on success; on failure
            // it is rolled back and the error text is shown.
            if (delete ? doc.DBDelete(conn, tran, ref err) : doc.Save(conn, tran, ref err)) tran.Commit();
            else
            {
                tran.Rollback();
                MessageBox.Show(err);
            }
            // The list is refilled whether or not the change succeeded.
            Fill();
        }
    }
}
