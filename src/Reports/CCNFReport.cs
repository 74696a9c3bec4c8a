/*
 * Reports.CCNFReport: the printed notice letter of a client, its CCNF or MIF body: the heading,
 * the member, the flags, the dates and texts and the cancelled visits linked to it, laid out in a
 * RepTable table and shown in a print preview.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Reports
{
    /// <summary>
    /// Builds one letter's printout from its CCNF or MIF body in three steps: Lines gathers the
    /// text rows, Build lays them out as a table, and PrintPage draws that table in the preview.
    /// </summary>
    public class CCNFReport
    {
        private Letter let_;

        public CCNFReport(Letter let)
        {
            let_ = let;
        }

        /// <summary>
        /// The lines of the letter: a title line first, then label/value pairs.
        /// </summary>
        public List<string[]> Lines()
        {
            List<string[]> l = new List<string[]>();
            // The client may be null; the CCNF branch then prints empty member and Medicaid
            // values, while the MIF branch takes those from the form's own fields and does not use
            // the client.
            Client c = Client.Get(let_.ClientId);
            l.Add(new string[] { Company.Name });
            // When the type and body do not match, or the body is null, neither branch runs and
            // the letter holds only the company name and the context lines.
            if (let_.Type == Letter.Types.CCNF && let_.CCNF != null)
            {
                CCNF b = let_.CCNF;
                l.Add(new string[] { "CCNF " + b.Type });
                l.Add(new string[] { "Date:", DTime.ToMMddyyyy(let_.Date, "/") });
                l.Add(new string[] { "Member:", c == null ? "" : c.FullName });
                l.Add(new string[] { "Medicaid:", c == null ? "" : c.Medicaid });
                l.Add(new string[] { "Flags:", b.getString("c_checks") });
                l.Add(new string[] { "Change date:", DTime.ToMMddyyyy(b.getDate("c_date"), "/") });
                l.Add(new string[] { "Comment:", b.getString("comment") });
                l.Add(new string[] { "Explanation:", b.getString("e_text") });
                l.Add(new string[] { "Discharge date:", DTime.ToMMddyyyy(b.getDate("d_date"), "/") });
                l.Add(new string[] { "Discharge:", b.getString("d_text") });
            }
            else if (let_.Type == Letter.Types.MIF && let_.MIF != null)
            {
                MIF m = let_.MIF;
                l.Add(new string[] { "MEMBER INFORMATION FORM (" + m.Type + ")" });
                l.Add(new string[] { "Date:", DTime.ToMMddyyyy(let_.Date, "/") });
                l.Add(new string[] { "Member:", m.getString("member") });
                l.Add(new string[] { "Medicaid:", m.getString("medicaid") });
                l.Add(new string[] { "Case manager:", m.getString("cmname") });
                l.Add(new string[] { "Provider:", m.getString("provider") });
                // Adds one row per entry of MIF.CheckTitles; the two-space "[  ]" must match the
                // string Build tests, or the row would print as plain bold text instead of a check
                // box.
                for (int i = 0; i < MIF.CheckTitles.Length; i++)
                    l.Add(new string[] { m.CCheck(i) ? "[X]" : "[  ]", MIF.CheckTitles[i] });
                l.Add(new string[] { "Change date:", DTime.ToMMddyyyy(m.getDate("c_date"), "/") });
                l.Add(new string[] { "Change:", m.getString("c_text") });
                l.Add(new string[] { "Discharge date:", DTime.ToMMddyyyy(m.getDate("d_date"), "/") });
                l.Add(new string[] { "Discharge:", m.getString("d_text") });
                l.Add(new string[] { "Comment:", m.getString("comment") });
            }
            // Context rows have an empty label, so Build puts their text in the value column next
            // to an empty bold label cell.
            foreach (Letter.Context ctx in let_.ContextList) l.Add(new string[] { "", ctx.Text });
            return l;
        }

        public void Preview()
        {
            // A new document is wired to PrintPage on each call; PrintPage never sets
            // HasMorePages, so the preview shows a single page.
            PrintDocument doc = new PrintDocument();
            doc.PrintPage += PrintPage;
            PrintPreviewDialog dlg = new PrintPreviewDialog { Document = doc, Width = 800, Height = 900 };
            dlg.ShowDialog();
        }

        /// <summary>
        /// The letter as a RepTable table 7.5 inches wide: titles centred, then label and value.
        /// Flag lines ("[X]" / "[  ]") print as check boxes.
        /// </summary>
        public RepTable.Table Build()
        {
            RepTable.Table t = new RepTable.Table();
            t.Location = new PointF(0.5f, 0.5f);
            t.Width = 7.5f;
            int row = 0;
            foreach (string[] line in Lines())
            {
                // A one-element row is a title and spans both columns, as with the company name
                // and the form heading.
                if (line.Length == 1)
                {
                    t.Add(0, row, line[0], "fontSize:14;fontStyle:bold;align:center");
                    t.GetCell(0, row).ColSpan = 2;
                }
                else
                {
                    // Flag rows pass a bool rather than the label text, true only for "[X]".
                    if (line[0] == "[X]" || line[0] == "[  ]") t.Add(0, row, line[0] == "[X]", "fontSize:11;align:right");
                    else t.Add(0, row, line[0], "fontSize:11;fontStyle:bold");
                    t.Add(1, row, line[1], "fontSize:11");
                }
                row++;
            }
            // With the 7.5 inch table width, 1.8 inches for labels leaves 5.7 inches for values.
            t.Columns[0].Width = 1.8f;
            return t;
        }

        void PrintPage(object sender, PrintPageEventArgs e)
        {
            // Inch units make the table's location and widths (0.5, 7.5, 1.8) measure in inches.
            e.Graphics.PageUnit = GraphicsUnit.Inch;
            RectangleF bounds = new RectangleF();
            // The table, and with it Lines and the client lookup, is built again each time a page
            // is printed.
            Build().Print(e.Graphics, ref bounds);
        }
    }
}
