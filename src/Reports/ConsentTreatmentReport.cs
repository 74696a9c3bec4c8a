/*
 * Prints a consent-to-treatment form for each selected client, one client per page. The company
 * name is filled into fixed paragraphs, and the client's name, Medicaid number and assigned nurse
 * go into underlined fields. PreloadData takes the client list from the filter. PrintPage lays out
 * one page table from top to bottom: title, paragraphs with a bold lead word, a payor line, more
 * paragraphs, and a signature grid. The currentClient cursor carries across PrintPage calls and,
 * through HasMorePages, decides whether another page is asked for.
 */
using RepTable;
using Sql;
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;

namespace Reports
{
    public class ConsentTreatmentReport : PrintReport
    {
        /// <summary>
        /// The clients to print, in page order; PreloadData replaces this with the filter's
        /// selection.
        /// </summary>
        BaseObject<Client>.List_t clients_ = new BaseObject<Client>.List_t();
        String styleTitle = "fontSize:12;fontStyle:bold;align:center";
        String style = "fontSize:9";
        String styleBold = "fontSize:9;fontStyle:bold";
        String styleData = "fontSize:10;fontStyle:bold";
        String styleCheck = "fontSize:9;fontStyle:bold;align:right";
        Pen   pen = new Pen(Brushes.Black, 0.01f);
        /// <summary>
        /// Index of the client printed on the current page; kept between calls and reset when page
        /// 1 begins.
        /// </summary>
        int   currentClient = 0;

        public ConsentTreatmentReport()
            : base("Consent Treatment ")
        {
        }

        public override bool PreloadData(IDbConnection conn)
        {
            // No database read happens here; the run prints whatever clients the filter holds. An
            // empty selection yields a single page with only the header.
            clients_ = Filter.SelectedClients;
            return true;
        }

        public override void PrintPage(PrintPageEventArgs e)
        {
            float top = page.Top;
            Table m = new Table();
            m.Location = new PointF(page.Left, top+0.1f);
            m.Width = page.Width;
            m.margin = 0;
            RectangleF rc = new RectangleF();
            PlainHeader(m);
            // Resetting on page 1 lets one report object be printed or previewed more than once.
            if (currentPage_ == 1)
            {
                currentClient = 0;
            }
            int clientsPerPage = 1;
            if (currentClient < clients_.Count)
            {
                Client client = clients_[currentClient];
                m.Add(0, " ", styleData);
                m.Add(0, " ", styleData);
                m.Add(0, " ", styleData);
                m.Add(0, " ", styleData);
                // A single text/style pair gives a one-cell row; the embedded newlines break the
                // centered title into three lines.
                m.AddObjectRow(0, m.Rows.Count, new object[] {
                    "CONSENT TO TREATMENT, EMERGENCY TREATMENT,\nRELEASE OF INFORMATION AND\nSTATEMENT TO PERMIT PAYMENT FOR PERSONAL CARE SERVICES.",
                    "fontFamily:Arial;fontSize:14;fontStyle:bold;align:center" }, e.Graphics);
                m.Add(0, " ", styleData);
                m.Add(0, " ", styleData);
                m.Add(0, " ", styleData);
                // Each of these paragraphs opens with a bold "I" and continues in regular weight.
                // The trailing blank lines inside the text leave space before the next paragraph.
                PrintBoldBeginText("I", 
                    ", knowing that I am suffering from condition requiring Personal Care Services encompassing routine medical and personal care services as may be ordered by my attending physician or by any other physician responsible for my medical care. I consent to treatment by authorized employees of %Company% and by those members of its Professional Staff who are assigned to my care.\n\n", m, e.Graphics);
                PrintBoldBeginText("I", 
                    " authorize %Company% to obtain emergency medical treatment that might be required for me while %Company% staff is rendering services. In authorizing such treatment I agree to pay all costs related to the medical care, including the cost associated with emergency transportation. I understand that in case of emergency the person I designed as “Emergency Contacts” will be notified immediately.\n\n", m, e.Graphics);
                PrintBoldBeginText ("I",
                    " hereby authorize %Company% the release of any medical records concerning my illness and/or treatment from hospitals, physicians, and other medical agencies or institutions.\n\n", m, e.Graphics);
                // Here the bold lead is the whole DO / DO NOT choice with its blanks, so the
                // regular text starts after that wider lead.
                PrintBoldBeginText ("I DO  _______   DO NOT   ______",
                    "  authorize %Company% the release of information, including, if applicable, to specific laboratory test of HIV Infection (Human Immunodeficiency Virus, the causative agent of AIDS) or the diagnosis of Acquired Immune Deficiency Syndrome (AIDS) or AIDS related conditions, all medical records or other information regarding my treatment, hospitalization, including psychosocial or psychiatric impairment, drug abuse and/or alcoholism or sickle cell anemia.\n\n", m, e.Graphics);
                // Four columns by two rows. Row 0 reads label, payor value, label, policy number;
                // row 1 holds a certification line spanning all four columns.
                Table t = m.AddTable (0, m.Rows.Count,
                    4, 2);
                t.Width = m.Width;
                t.Add (0, 0, "The payor source is   ", style);
                t.Add (2, 0, "   and the policy # is   ", style);
                t.Add (1, 0, "Medicaid", styleTitle+";align:center");
                t.Add (3, 0, client.Medicaid, styleTitle+";align:center");
                // Only the two value cells are underlined, so they read as filled-in fields.
                t.GetCell (1, 0).bottomBorderWidth = 0.01f;
                t.GetCell (3, 0).bottomBorderWidth = 0.01f;
                // Fits the two label columns to their row-0 text, so the value columns take the
                // remaining width.
                t.Columns[0].AdjustWidthByCell (0, e.Graphics);
                t.Columns[2].AdjustWidthByCell (0, e.Graphics);
                t.Add (0, 1, "I certify that the information given by me in applying for payment is correct.\n\n", style);
                t.GetCell (0, 1).ColSpan = 4;
                PrintBoldBeginText ("I",
                    " hereby authorize %Company% the release of all records required to act on this request and hereby request that payment of authorized medical benefits to be made on my behalf to %Company% I further agree to promptly pay %Company% any unpaid balance not covered by my insurance company or the third party payor. In the event that medical benefits are paid to myself for services rendered by %Company%, I agree to promptly forward all monies received to %Company%\n\n",
                    m, 
                    e.Graphics);
                // With an empty lead, no bold word precedes this paragraph.
                PrintBoldBeginText ("",
                    "This consent form expires on   ________________________   (If no date is stated, this consent form will expire five years from date of signature). Client may revoke this consent at any time by giving %Company% written notification.\n\n\n",
                    m, 
                    e.Graphics);
                m.AddObjectRow (0, m.Rows.Count, new object[] {
                    "This form has been fully explained to me and I certify that I understand its contents.\n\n\n", styleData }, e.Graphics);
                // Five columns by four rows. Columns 0, 2 and 4 hold fields, and columns 1 and 3
                // are gaps of one fifteenth of the width each (0.5 on a 7.5-wide table). Each row
                // of underlined fields is followed by its label row.
                t = m.AddTable (0, m.Rows.Count,
                    5, 4);
                t.Width = m.Width;
                t.Columns[1].Width = m.Width/15;
                t.Columns[3].Width = m.Width/15;
                t.Add (0, 0, client.FullName, styleData);
                t.GetCell (0, 0).bottomBorderWidth = 0.01f;
                t.Add (0, 1, "Client’s name:", styleBold);
                t.Add (2, 0, " ", styleData);
                t.GetCell (2, 0).bottomBorderWidth = 0.01f;
                t.Add (2, 1, "Client’s signature:", styleBold);
                t.Add (4, 0, " ", styleData);
                t.GetCell (4, 0).bottomBorderWidth = 0.01f;
                t.Add(4, 1, "Authorized Representative’s signature:", styleBold);
                // Widens the last column to fit its row-1 caption, the representative's signature
                // label.
                t.Columns[4].AdjustWidthByCell (1, e.Graphics);
                // The nurse's name is looked up from the client's "Nurse" id. Blank cells with
                // bottom borders are lines left for handwriting.
                String name = Nurse.FindName(client.getUInt ("Nurse"));
                t.Add (0, 2, name, styleData);
                t.GetCell (0, 2).bottomBorderWidth = 0.01f;
                t.Add (0, 3, "Nurse’s name:", styleBold);
                t.Add (2, 2, " ", styleData);
                t.GetCell (2, 2).bottomBorderWidth = 0.01f;
                t.Add (2, 3, "Nurse’s signature:", styleBold);
                t.Add (4, 2, " ", styleData);
                t.GetCell (4, 2).bottomBorderWidth = 0.01f;
                t.Add (4, 3, "Date:", styleBold);                
                m.Print(e.Graphics, ref rc);
            }
            // Another page is requested only while at least one client remains after the current
            // one. With 2 clients, page 1 sees 2 > 1 and page 2 sees 1 > 1 false.
            if (clients_.Count - currentClient > clientsPerPage)
            {
                currentClient+= clientsPerPage;
                e.HasMorePages = true;
            }
        }
        /// <summary>
        /// Adds two rows to main. The first holds the bold lead beside txt.Value, after Trim is
        /// given the width left over. The second holds the string Trim returns, across the full
        /// width with its height fitted. Every %Company% is replaced before measuring, so the split
        /// uses the final wording.
        /// </summary>
        void PrintBoldBeginText(String begin, String last, Table main, Graphics g)
        {
            last = last.Replace("%Company%", Company.Name);
            SizeF size = Text.OneLineSize (g, begin, styleBold);
            float beginWidth = size.Width;
            float lastWidth = main.Width - beginWidth;
            Text txt = new Text (last, style);
            // Leading spaces are dropped so the continuation row does not start indented.
            String rest = txt.Trim (lastWidth, g).TrimStart (new char[] {' '});
            Table t = main.AddObjectRow (0, main.Rows.Count, new object[] {
                begin, styleBold, txt.Value, style }, g);
            t.Columns[0].Width = beginWidth;
            t.Columns[1].Width = lastWidth;
            // Pins the first row to one line at the bold lead's height.
            t.Rows[0].Height = size.Height;
            t = main.AddObjectRow (0, main.Rows.Count, new object[] {
                rest, style }, g);
            t.Columns[0].Width = main.Width;
            t.Rows[0].AdjustHeightByCell(0, g);
        }
    }
}
