/*
 * Reports.CCNFReport: the printed notice letter of a client, its CCNF or MIF body: the heading,
 * the member, the flags, the dates and texts and the cancelled visits linked to it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Reports
{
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
            Client c = Client.Get(let_.ClientId);
            l.Add(new string[] { Company.Name });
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
                for (int i = 0; i < MIF.CheckTitles.Length; i++)
                    l.Add(new string[] { m.CCheck(i) ? "[X]" : "[  ]", MIF.CheckTitles[i] });
                l.Add(new string[] { "Change date:", DTime.ToMMddyyyy(m.getDate("c_date"), "/") });
                l.Add(new string[] { "Change:", m.getString("c_text") });
                l.Add(new string[] { "Discharge date:", DTime.ToMMddyyyy(m.getDate("d_date"), "/") });
                l.Add(new string[] { "Discharge:", m.getString("d_text") });
                l.Add(new string[] { "Comment:", m.getString("comment") });
            }
            foreach (Letter.Context ctx in let_.ContextList) l.Add(new string[] { "", ctx.Text });
            return l;
        }

        public void Preview()
        {
            PrintDocument doc = new PrintDocument();
            doc.PrintPage += PrintPage;
            PrintPreviewDialog dlg = new PrintPreviewDialog { Document = doc, Width = 800, Height = 900 };
            dlg.ShowDialog();
        }

        void PrintPage(object sender, PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;
            RectangleF page = e.MarginBounds;
            float y = page.Top;
            using (Font title = new Font("Arial", 14, FontStyle.Bold))
            using (Font bold = new Font("Arial", 11, FontStyle.Bold))
            using (Font text = new Font("Arial", 11))
            {
                foreach (string[] line in Lines())
                {
                    if (line.Length == 1)
                    {
                        StringFormat center = new StringFormat { Alignment = StringAlignment.Center };
                        g.DrawString(line[0], title, Brushes.Black, new RectangleF(page.Left, y, page.Width, 30), center);
                        y += 32;
                        continue;
                    }
                    g.DrawString(line[0], bold, Brushes.Black, page.Left, y);
                    SizeF sz = g.MeasureString(line[1], text, (int)(page.Width - 150));
                    g.DrawString(line[1], text, Brushes.Black, new RectangleF(page.Left + 150, y, page.Width - 150, sz.Height + 2));
                    y += Math.Max(sz.Height, 20) + 4;
                }
            }
        }
    }
}
