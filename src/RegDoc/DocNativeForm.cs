/*
 * RegDoc.DocNativeForm: edits the values of a document type's fields in a record, one tab per page
 * of its native form (one tab with every field when it has no pages). Dates are typed MM/dd/yyyy.
 * OK writes the values into the record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace RegDoc
{
    public class DocNativeForm : Form
    {
        private CMN.Record record_;
        /// <summary>
        /// Each shown field's text box, filled by the constructor and read by ok_Click; because it
        /// is keyed by the field object, a field mapped to several pages keeps only the box on its
        /// last tab.
        /// </summary>
        private Dictionary<DocTypeField, TextBox> boxes_ = new Dictionary<DocTypeField, TextBox>();

        public object ContextFactory { get; set; }

        public DocNativeForm(DocTypeField.Dict_t fields, PageForm[] pages, PageMapping[] maps, CMN.Record record, CMN.Record defaults)
        {
            record_ = record;
            Text = "Document";
            Width = 520; Height = 480;
            StartPosition = FormStartPosition.CenterParent;
            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            // A single null page stands for "no pages", so the loop builds one "Fields" tab and
            // the mapping filter below never applies.
            if (pages == null || pages.Length == 0) pages = new PageForm[] { null };
            foreach (PageForm p in pages)
            {
                TabPage tab = new TabPage(p == null ? "Fields" : p.Title) { AutoScroll = true };
                TableLayoutPanel t = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2 };
                t.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                t.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
                foreach (DocTypeField f in fields.Values)
                {
                    // With pages and mappings given, a field appears only on the pages whose
                    // mapping names it; with no mappings every page shows every field.
                    if (p != null && maps != null && maps.Length > 0 && !maps.Any(m => m.Page == p.Page && m.Field == f.Name)) continue;
                    // The record's value takes precedence over the default; a key present in the
                    // record with a null value stays blank rather than falling back to the
                    // default.
                    object v = record.ContainsKey(f.Name) ? record[f.Name] : (defaults != null && defaults.ContainsKey(f.Name) ? defaults[f.Name] : null);
                    TextBox tb = new TextBox { Dock = DockStyle.Fill, Name = f.Name };
                    // DTime and DateTime values are shown as MM/dd/yyyy with "/" so that ok_Click
                    // can read date fields back through DTime.fromMMddyyyy.
                    tb.Text = v == null ? "" : (v is DTime ? DTime.ToMMddyyyy((DTime)v, "/") : v is DateTime ? DTime.ToMMddyyyy((DateTime)v, "/") : v.ToString());
                    // A required date field gets a label such as "Received (MM/dd/yyyy) *".
                    t.Controls.Add(new Label { Text = f.Title + (f.Type == "date" ? " (MM/dd/yyyy)" : "") + (f.Required ? " *" : ""), AutoSize = true, Anchor = AnchorStyles.Left });
                    t.Controls.Add(tb);
                    boxes_[f] = tb;
                }
                tab.Controls.Add(t);
                tabs.TabPages.Add(tab);
            }
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK" };
            ok.Click += ok_Click;
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(tabs);
            Controls.Add(buttons);
            // Enter runs ok_Click; Escape or Cancel closes with DialogResult.Cancel and leaves the
            // record untouched.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        void ok_Click(object sender, EventArgs e)
        {
            // Values are gathered here first and copied into the record only after every date has
            // parsed, so one bad date leaves the record unchanged.
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (KeyValuePair<DocTypeField, TextBox> p in boxes_)
            {
                string s = p.Value.Text.Trim();
                // A blank date skips parsing and goes to the else branch, which stores null.
                if (p.Key.Type == "date" && s.Length > 0)
                {
                    DTime d = DTime.fromMMddyyyy(s, "/");
                    if (d == null)
                    {
                        MessageBox.Show("'" + p.Key.Title + "' is not a date (MM/dd/yyyy)");
                        p.Value.Focus();
                        // Returning without setting DialogResult keeps the dialog open, with focus
                        // on the box that failed to parse.
                        return;
                    }
                    values[p.Key.Name] = d;
                }
                else values[p.Key.Name] = s.Length == 0 ? null : s;
            }
            // Every shown field's key is written, blank ones as null; keys in the record that had
            // no box keep their values.
            foreach (KeyValuePair<string, object> v in values) record_[v.Key] = v.Value;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
