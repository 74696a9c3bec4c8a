/*
 * Prints a participant consent form for each selected client, one client per page, in one of two
 * text versions chosen when the report is created. PrintPage draws the plain header and builds a
 * page table below it. It asks PrintVersion1 or PrintVersion2 to append the body text, then
 * appends a signature grid with the names of the client and the assigned nurse. Clients come from
 * the filter in PreloadData. currentClient carries the position across PrintPage calls, and
 * HasMorePages is set while clients remain.
 */
using RepTable;
using Sql;
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;

namespace Reports
{
    public class ParticipantConsentForm : PrintReport
    {
        BaseObject<Client>.List_t clients_ = new BaseObject<Client>.List_t();
        /// <summary>
        /// Selects the body text: 1 and 2 have bodies, and any other value prints only the header
        /// and the signature grid.
        /// </summary>
        int version_ = 1;
        String styleData = "fontSize:10;";
        String styleBold = "fontSize:9;fontStyle:bold";
        Pen   pen = new Pen(Brushes.Black, 0.01f);
        int   currentClient = 0;

        /// <summary>
        /// The version number also appears in the report's title.
        /// </summary>
        public ParticipantConsentForm(int version)
            : base("Participant Consent Form (version "+version+")")
        {
            version_ = version;
        }

        public override bool PreloadData(IDbConnection conn)
        {
            clients_ = Filter.SelectedClients;
            return true;
        }

        /// <summary>
        /// Appends blank spacer rows, the centered title and three privacy-consent paragraphs to
        /// main. Each goes in as a new row at the current row count, so rows stack in call order.
        /// </summary>
        public void PrintVersion1(Table main, PrintPageEventArgs e)
        {
            main.Add(0, main.Rows.Count, " ", styleData);
            main.Add(0, main.Rows.Count, " ", styleData);
            main.Add(0, main.Rows.Count, " ", styleData);
            main.Add(0, main.Rows.Count, " ", styleData);
            main.Add(0, main.Rows.Count, " ", styleData);
            main.Add(0, main.Rows.Count, " ", styleData);
            main.Add(0, main.Rows.Count, " ", styleData);
            main.Add(0, main.Rows.Count, " ", styleData);
            main.AddObjectRow(0, main.Rows.Count, new object[] {
                "PARTICIPANT CONSENT FORM",
                "fontFamily:Arial;fontSize:14;fontStyle:bold;align:center" }, e.Graphics);
            main.Add(0, main.Rows.Count, " ", styleData);
            main.Add(0, main.Rows.Count, " ", styleData);
            main.Add(0, main.Rows.Count, " ", styleData);
            main.Add(0, main.Rows.Count, " ", styleData);
            main.Add(0, main.Rows.Count, "   Our Notice of Privacy Practices provides information about how we may use and disclose protected health information about you. You have the right to review our Notice before signing this consent. As provided in our notice, the terms of our Notice may change. If we change our Notice, you may obtain a revised copy by asking the Administrator for one.", styleData);
            main.Add(0, main.Rows.Count, " ", styleData);
            main.Add(0, main.Rows.Count, "    You have the right to request that we restrict how protected health information about you is used or disclosed for treatment, payment or health care operations. We are not required to agree to this restrictions, but if we do so, we are bound by our agreement.", styleData);
            main.Add(0, main.Rows.Count, " ", styleData);
            main.Add(0, main.Rows.Count, "    By signing this form, you consent to our use and disclosure of protected health information about you for treatment, payment and health care operations. You have the right to revoke this consent, in writing, except where we have already made disclosures in reliance on your prior consent.", styleData);
            // Spacers with an empty style string close the body before the signature grid is
            // added.
            main.Add(0, main.Rows.Count, " ", "");
            main.Add(0, main.Rows.Count, " ", "");
        }
        /// <summary>
        /// Appends the title, an opening paragraph naming the company, three numbered rules and the
        /// certification line. The company name is inserted into each paragraph before it is added.
        /// </summary>
        public void PrintVersion2(Table main, PrintPageEventArgs e)
        {
            main.Add(0, main.Rows.Count, " ", styleData);
            main.Add(0, main.Rows.Count, " ", styleData);
            main.Add(0, main.Rows.Count, " ", styleData);
            main.Add(0, main.Rows.Count, " ", styleData);
            main.Add(0, main.Rows.Count, " ", styleData);
            main.Add(0, main.Rows.Count, " ", styleData);
            main.Add(0, main.Rows.Count, " ", styleData);
            main.Add(0, main.Rows.Count, " ", styleData);
            main.AddObjectRow(0, main.Rows.Count, new object[] {
                              "PARTICIPANT CONSENT FORM",
                              "fontFamily:Arial;fontSize:14;fontStyle:bold;align:center" }, e.Graphics);
            main.Add(0, main.Rows.Count, " ", styleData);
            String paragraph1 = Company.Name + " provides health and social services to cognitively aware adults who may have physical limitations or suffer from depression. ADH services are being provided in a safe and comfortable environment. ADH program offers activities, field trips, nursing services, care management services, and personal care. All types of activities are designed and approved by the ADHC management specifically for the Clients to be stimulating and improve or maintain the Clients’ functional abilities. ";
            main.Add(0, main.Rows.Count, paragraph1, styleData);
            main.Add(0, main.Rows.Count, " ", styleData);
            String paragraph2 = "During the ADH hours Clients are not allowed to receive any other services, such as doctor’s appointments, PT, ST, OT, SELRABEX or HDM. However, the ADHC can provide Therapy Services prescribed by the PCP and indicated in the Comprehensive Care Plan. All Therapy Services should be performed by or under the supervision of the appropriate therapist licensed to practice in the State of Georgia. Therapy Services are coordinated by the RN and a copy of the therapist’s evaluation, reevaluations and progress notes are retained in the Client’s chart.";            
            // Pairs of text and style make an indent cell, the number and the paragraph. Column 0
            // gets 0.3 and column 2 gets the table width minus 0.5, leaving 0.2 for the number if
            // the row spans the table: on a 7.5 width, 0.3 + 0.2 + 7.0.
            Table t = main.AddObjectRow (0, main.Rows.Count, new object[] {
                " ", "-", "1.", styleData, paragraph2, styleData }, e.Graphics);
            t.Columns[0].Width = 0.3f;
            t.Columns[2].Width = main.Width-0.5f;
            main.Add(0, main.Rows.Count, " ", styleData);
            // Both placeholders receive the company name, so it appears twice in the sentence.
            String paragraph3 = String.Format("“{0}” is liable for the Clients only during the ADH hours. If the Client receives any mentioned above services before or after ADH services “{1}” is not responsible for the Client.",
                Company.Name, Company.Name);
            t = main.AddObjectRow (0, main.Rows.Count, new object[] {
                " ", "-", "2.", styleData, paragraph3, styleData }, e.Graphics);
            t.Columns[0].Width = 0.3f;
            t.Columns[2].Width = main.Width-0.5f;
            main.Add(0, main.Rows.Count, " ", styleData);
            // Declared as a format string and filled on the next line. Any literal brace added to
            // it would have to be doubled, or String.Format throws.
            String paragraph4 = "The Clients are not allowed to leave the premises without an approval of the ADHC management and proper check-out procedure. “{0}” shall not be liable for loss or damage or injury of the Client if he/she vacates the Center during ADH hours without an approval.";
            paragraph4 = String.Format (paragraph4, Company.Name);
            t = main.AddObjectRow (0, main.Rows.Count, new object[] {
                " ", "-", "3.", styleData, paragraph4, styleData }, e.Graphics);
            t.Columns[0].Width = 0.3f;
            t.Columns[2].Width = main.Width-0.5f;
            main.Add(0, main.Rows.Count, " ", "");
            main.Add(0, main.Rows.Count, "This form has been fully explained to me and I certify that I understand its contents.", styleData);
            main.Add(0, main.Rows.Count, " ", "");
        }

        public override void PrintPage(PrintPageEventArgs e)
        {
            float top = page.Top;
            // PrintPlainHeader moves top down past the header, and the table starts 0.1 below it.
            PrintPlainHeader(e, ref top);
            Table m = new Table();
            m.Location = new PointF(page.Left, top+0.1f);
            m.Width = page.Width;
            m.margin = 0;
            RectangleF rc = new RectangleF();
            // Reset at page 1, so a repeated print starts from the first client.
            if (currentPage_ == 1)
            {
                currentClient = 0;
            }
            int clientsPerPage = 1;
            if (currentClient < clients_.Count)
            {
                Client client = clients_[currentClient];
                // Versions other than 1 and 2 add no body text.
                switch (version_)
                {
                    case 1:
                        PrintVersion1(m, e);
                        break;
                    case 2:
                        PrintVersion2(m, e);
                        break;
                }

                // Five columns by four rows. Fields sit in columns 0, 2 and 4, with gaps of a
                // fifteenth of the width in columns 1 and 3. Rows 0 and 2 hold underlined values
                // or blank lines to sign, and rows 1 and 3 hold their labels.
                Table t = m.AddTable (0, m.Rows.Count,
                    5, 4);
                t.Width = m.Width;
                t.Columns[1].Width = m.Width/15;
                t.Columns[3].Width = m.Width/15;
                // styleData already ends in ";", so appending "fontStyle:bold" makes the names
                // bold while the signature blanks stay regular.
                t.Add (0, 0, client.FullName, styleData+";fontStyle:bold");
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
                // The nurse's name is looked up from the client's "Nurse" id.
                String name = Nurse.FindName(client.getUInt ("Nurse"));
                t.Add (0, 2, name, styleData+";fontStyle:bold");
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
            // Advances only while clients remain after this one. With 2 clients, the first page
            // sees 2 > 1 and requests another; the second sees 1 > 1 false, and the run ends.
            if (clients_.Count - currentClient > clientsPerPage)
            {
                currentClient+= clientsPerPage;
                e.HasMorePages = true;
            }
        }
    }
}
