/*
 * Prints, one client per page, a form asking a client's primary care physician for TB test
 * results. PreloadData takes the clients chosen in the filter. Each PrintPage call puts the plain
 * header into a RepTable.Table and adds spacer rows, the client's name and Medicaid number, an
 * explanatory paragraph, blank lines for skin tests and chest X-rays, and the physician's name,
 * signature and date lines, then prints it. currentClient, kept in a field, picks the client and
 * advances by one while more clients remain.
 */
using Sql;
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using Common;
using TELBELIA;
using TELBELIA.DomainModel;
using RepTable;

namespace Reports {
    /// <summary>
    /// Request for the Result of TB Tests
    /// </summary>
    public class TbTest : PrintReport {

        /// <summary>
        /// Set by PreloadData to the filter's selection and read by index in PrintPage.
        /// </summary>
        Client.List_t clients_ = new Client.List_t();   // client list
        string styleBold = "fontFamily:Times New Roman;fontSize:14;fontStyle:bold";
        string style = "fontFamily:Times New Roman;fontSize:14";
        /// <summary>
        /// Filled-in client data prints in bold Arial, apart from the Times New Roman of the form
        /// text.
        /// </summary>
        string styleData = "fontFamily:Arial;fontSize:12;fontStyle:bold";
        System.Drawing.Pen pen = new Pen(Brushes.Black, 0.01f);
        /// <summary>
        /// Index of the client on the current page, kept between PrintPage calls.
        /// </summary>
        int currentClient = 0;

        public TbTest()
            : base("Request for the Result of TB Tests") {
        }

        /// <summary>
        /// Always succeeds; conn is not used because the clients come from the filter.
        /// </summary>
        public override bool PreloadData(IDbConnection conn) {
            // get selected clients

            clients_ = Filter.SelectedClients;

            return true;
        }//PreloadData


        public override void PrintPage(System.Drawing.Printing.PrintPageEventArgs e) {

            float nextY = page.Top;
            RepTable.Table table = new RepTable.Table();
            table.Location = new PointF(page.Left + 0.5f, nextY + 0.1f);
            table.Width = page.Width * 0.8f;
            table.margin = 0;

            RectangleF bounds = new RectangleF();
            // The header goes into the same table as its first rows, so one Print call draws
            // header and form together.
            this.PlainHeader(table);

            // calculations

            if(currentPage_ == 1) {
                // A run starting again at page 1 begins with the first client.
                currentClient = 0;
            }

            int onClient = 1;  // number of client to output on one page

            if(currentClient < clients_.Count) {

                Client cl = clients_[currentClient];    // client to output


                // Six blank rows space the title below the header; Add takes the column first and
                // the row second, and table.Rows.Count as the row appends a new one.
                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");

                table.AddObjectRow(0, table.Rows.Count, new object[] {"REQUEST FOR THE RESULT OF TB TESTS", styleBold + ";align:center"}, e.Graphics);

                table.Add(0, table.Rows.Count, " ", "");

                // Three cells: the label, fitted to its text, the client's name and a blank cell;
                // both the name and the blank cell are underlined so the line runs on past the
                // name.
                RepTable.Table tname = table.AddObjectRow(0, table.Rows.Count, new object[] {"Client’s name: ",               styleBold,
                                                                       cl.FullName,                       styleData,
                                                                       " "                  , ""}, e.Graphics);
                tname.Columns[0].AdjustWidthByCell(0, e.Graphics);
                tname.Columns[1].AdjustWidthByCell(0, e.Graphics);
                tname.GetCell(1, 0).bottomBorderWidth = 0.01f;
                tname.GetCell(2, 0).bottomBorderWidth = 0.01f;

                table.Add(0, table.Rows.Count, " ", "");

                // Same layout for the Medicaid number, but only the number cell is underlined.
                tname = table.AddObjectRow(0, table.Rows.Count, new object[] {"Medicaid # ",                   styleBold,
                                                          cl.Medicaid,                        styleData,
                                                          " "                  , ""}, e.Graphics);
                tname.Columns[0].AdjustWidthByCell(0, e.Graphics);
                tname.Columns[1].AdjustWidthByCell(0, e.Graphics);
                tname.GetCell(1, 0).bottomBorderWidth = 0.01f;

                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");

                // The two trailing newlines add two empty lines to the height the row takes once
                // it is fitted to the wrapped text.
                tname = table.AddObjectRow(0, table.Rows.Count, new object[] {"According to the “Rules of Department of Human Resources for Adult Day Centers” " +
                                                          "Maple Grove Adult Care LLC shall obtain evidence that the Client of ADH center is free of " +
                                                          "active Tuberculosis based upon the results of a negative tuberculin skin test or chest X-ray.\n" +
                                                          "\n",
                                                          style}, e.Graphics);
                tname.Columns[0].Width = table.Width;
                tname.Rows[0].AdjustHeightByCell(0, e.Graphics);

                table.Add(0, table.Rows.Count, " ", "");

                table.AddObjectRow(0, table.Rows.Count, new object[] { "Tests given:", styleBold}, e.Graphics);
                // Each kind of test gets a second Date and Result row whose first cell holds only
                // spaces in place of the check blank and test name.
                table.AddObjectRow(0, table.Rows.Count, new object[] { "_____ Skin test", style,
                                                                       "Date ____________", style,
                                                                       "Result ____________", style }, e.Graphics);
                table.Add(0, table.Rows.Count, " ", "");
                table.AddObjectRow(0, table.Rows.Count, new object[] { "               ", style,
                                                                       "Date ____________", style,
                                                                       "Result ____________", style }, e.Graphics);
                table.Add(0, table.Rows.Count, " ", "");
                table.AddObjectRow(0, table.Rows.Count, new object[] { "_____ Chest X-Ray", style,
                                                                       "Date ____________", style,
                                                                       "Result ____________", style }, e.Graphics);
                table.Add(0, table.Rows.Count, " ", "");
                table.AddObjectRow(0, table.Rows.Count, new object[] { "               ", style,
                                                                       "Date ____________", style,
                                                                       "Result ____________", style }, e.Graphics);
                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");
                // When Doctor.Find returns null for the client's Doctor id, the name cell below is
                // left empty.
                Doctor doctor = Doctor.Find(cl.getUInt("Doctor"));

                tname = table.AddObjectRow(0, table.Rows.Count, new object[] {"Client’s PCP’s name: ",               styleBold,
                                                                       doctor == null ? "" : doctor.getString("Name"), styleData,
                                                                       ""                          , ""}, e.Graphics);
                tname.Columns[0].AdjustWidthByCell(0, e.Graphics);
                // The trailing blank column is set to a width of 1 here and in the two rows below,
                // while column 0 is fitted to each row's own label.
                tname.Columns[2].Width = 1;
                tname.GetCell(1, 0).bottomBorderWidth = 0.01f;

                table.Add(0, table.Rows.Count, " ", "");

                tname = table.AddObjectRow(0, table.Rows.Count, new object[] {"Client’s PCP’s signature: ",         styleBold,
                                                                       " ", styleBold,
                                                                       " "                  , ""}, e.Graphics);
                tname.Columns[0].AdjustWidthByCell(0, e.Graphics);
                tname.Columns[2].Width = 1;
                tname.GetCell(1, 0).bottomBorderWidth = 0.01f;

                table.Add(0, table.Rows.Count, " ", "");

                tname = table.AddObjectRow(0, table.Rows.Count, new object[] {"Date",                              styleBold,
                                                                       " ", styleBold,
                                                                       ""                   , ""}, e.Graphics);
                tname.Columns[0].AdjustWidthByCell(0, e.Graphics);
                tname.Columns[2].Width = 1;
                tname.GetCell(1, 0).bottomBorderWidth = 0.01f;

            }//if(currentClient < clients_.Count)

            // Printing sits outside the client check, so with no clients the page still shows the
            // rows PlainHeader added.
            table.Print(e.Graphics, ref bounds);

            // Next Page?
            if(clients_.Count - currentClient > onClient) {
                // A further page is asked for while at least two clients remain from
                // currentClient: with 2 clients, page 1 sees 2 - 0 = 2 > 1 and moves to index 1,
                // and page 2 sees 2 - 1 = 1 and stops.
                currentClient += onClient;
                e.HasMorePages = true;
            }

        }//PrintPage

    }//TbTest class

}//Reports namespace
