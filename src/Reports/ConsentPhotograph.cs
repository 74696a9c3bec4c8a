/*
 * Prints a one-page photograph consent form for each client chosen in the filter, one client per
 * page. PreloadData takes the selected client list, and PrintPage then runs once per page, with
 * currentClient, kept in a field between calls, picking the client the page shows. Each page
 * builds one RepTable.Table of blank spacer rows, text rows and nested grids, fills it with the
 * client's name and assigned nurse, and prints it below the plain header.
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
    /// Consent to Photograph
    /// </summary>
    public class ConsentPhotograph : PrintReport {

        /// <summary>
        /// Replaced in PreloadData by the filter's selection and read by index in PrintPage.
        /// </summary>
        Client.List_t clients_ = new Client.List_t();   // client list
        string styleTitle = "fontFamily:Arial;fontSize:13;fontStyle:bold";
        string style = "fontFamily:Arial;fontSize:11";
        string styleSmall = "fontFamily:Arial;fontSize:9;align:center";
        string styleBold = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        string styleData = "fontFamily:Arial;fontSize:11;fontStyle:bold";
        string styleCheck = "fontFamily:Arial;fontSize:10;fontStyle:bold;align:right";
        System.Drawing.Pen pen = new System.Drawing.Pen(Brushes.Black, 0.01f);
        /// <summary>
        /// Index into clients_ of the client on the current page; it lives on between PrintPage
        /// calls and goes back to 0 when page 1 starts.
        /// </summary>
        int currentClient = 0;


        public ConsentPhotograph()
            : base("CONSENT TO PHOTOGRAPH") {
        }

        /// <summary>
        /// Always reports success, since the clients come from the filter; conn is not used.
        /// </summary>
        public override bool PreloadData(IDbConnection conn) {
            // get selected clients

            clients_ = Filter.SelectedClients;

            return true;
        }//PreloadData


        public override void PrintPage(System.Drawing.Printing.PrintPageEventArgs e) {

            float nextY = page.Top;
            // nextY goes by ref, so the table is placed from the position left after the header.
            this.PrintPlainHeader(e, ref nextY);

            RepTable.Table table = new RepTable.Table();
            table.Location = new PointF(page.Left + 0.5f, nextY + 0.1f);
            table.Width = page.Width * 0.9f;
            table.margin = 0;

            RectangleF bounds = new RectangleF();

            // calculations

            if(currentPage_ == 1) {
                // A run that starts again at page 1 begins with the first client, whatever an
                // earlier run left here.
                currentClient = 0;
            }

            int onClient = 1;  // number of client to output on one page

            // With an empty list only the header prints and no further page is asked for.
            if(currentClient < clients_.Count) {

                Client cl = clients_[currentClient];    // client to output


                // Six blank rows push the title down; Add takes the column first and the row
                // second, and table.Rows.Count as the row appends a new one.
                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");

                table.AddObjectRow(0, table.Rows.Count, new object[] {"CONSENT TO PHOTOGRAPH", "fontFamily:Arial;fontSize:14;fontStyle:bold;align:center"}, e.Graphics);
                
                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");

                RepTable.Table tname = table.AddObjectRow(0, table.Rows.Count, new object[] { "I,",                                        styleBold,
                                                                       cl.FullName,                      styleTitle + ";align:center",
                                                                       " ,   a current Client ",                            style,
                                                                       "",                  ""}, e.Graphics);
                // Column 0 is fitted to the "I," text so the underlined name cell starts right
                // after it.
                tname.Columns[0].AdjustWidthByCell(0, e.Graphics);
                tname.GetCell(1, 0).bottomBorderWidth = 0.01f;

                table.Add(0, table.Rows.Count, " ", "");

                tname = table.AddObjectRow(0, table.Rows.Count, new object[] {"of Maple Grove Adult Care LLC hereby authorize " +
                                                          "the Maple Grove Adult Care LLC staff or other designated person(s) to take:",
                                                          style}, e.Graphics);
                // The paragraph gets the full table width, and its row grows to the height of the
                // wrapped text.
                tname.Columns[0].Width = table.Width;
                tname.Rows[0].AdjustHeightByCell(0, e.Graphics);

                table.Add(0, table.Rows.Count, " ", "");

                // The two numbered choices sit in rows 0 and 2, with row 1 a thin 0.2 gap; column
                // 0 is a 0.5 indent, column 1 the number, column 2 the wording and column 3 the
                // Yes/No boxes.
                tname = table.AddTable(0, 4, 3);
                tname.Width = table.Width;
                tname.Columns[0].Width = 0.5f;
                tname.Add(1, 0, "1.", style);
                tname.Add(1, 2, "2.", style);
                tname.Columns[1].AdjustWidthByCell(2, e.Graphics);
                tname.Add(2, 0, "Photographs of me for identification purposes", style);
                tname.Add(2, 2, "Photographs of appropriate parts of my body in order to provide supporting documentation of my medical condition", style);
                tname.Add(3, 0, "Yes   (   )     No   (   )", style);
                tname.Add(3, 2, "Yes   (   )     No   (   )", style);
                tname.Columns[3].AdjustWidthByCell(0, e.Graphics);
                // Column 2 takes what is left after the other columns and a 0.5 margin: with a
                // width of 7, indent 0.5, number 0.2 and Yes/No 2, it gets 7 - 0.5 - 0.2 - 2 - 0.5
                // = 3.8.
                tname.Columns[2].Width = tname.Width - tname.Columns[0].Width - tname.Columns[1].Width - tname.Columns[3].Width - 0.5f;
                tname.Rows[1].Height = 0.2f;

                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");

                tname = table.AddObjectRow(0, table.Rows.Count, new object[] {"I understand that any photographs taken will be placed in and remain part of my medical record.", style}, e.Graphics);
                tname.Columns[0].Width = table.Width;
                tname.Rows[0].AdjustHeightByCell(0, e.Graphics);

                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");


                // Row 0 holds the client's name and two blank signature lines in columns 0, 2 and
                // 4, each underlined with its label in row 1; rows 2 and 3 do the same for the
                // nurse's name, nurse's signature and date, with columns 1 and 3 as gaps of one
                // twentieth of the width.
                tname = table.AddTable(0, table.Rows.Count, 5, 4);
                tname.Width = table.Width;
                tname.Columns[1].Width = table.Width / 20;
                tname.Columns[3].Width = table.Width / 20;
                tname.Add(0, 0, cl.FullName, styleData); tname.GetCell(0, 0).bottomBorderWidth = 0.01f;
                tname.Add(0, 1, "Client’s name:", styleBold);
                tname.Add(2, 0, " ", styleData); tname.GetCell(2, 0).bottomBorderWidth = 0.01f;
                tname.Add(2, 1, "Client’s signature:", styleBold);
                tname.Add(4, 0, " ", styleData); tname.GetCell(4, 0).bottomBorderWidth = 0.01f;
                tname.Add(4, 1, "Authorized Representative’s signature:", styleBold);
                // Column 4 is fitted to its label in row 1, the representative's signature text.
                tname.Columns[4].AdjustWidthByCell(1, e.Graphics);

                string nurse = Nurse.FindName(cl.getUInt("Nurse"));
                tname.Add(0, 2, nurse, styleData); tname.GetCell(0, 2).bottomBorderWidth = 0.01f;
                tname.Add(0, 3, "Nurse’s name:", styleBold);
                tname.Add(2, 2, " ", styleData); tname.GetCell(2, 2).bottomBorderWidth = 0.01f;
                tname.Add(2, 3, "Nurse’s signature:", styleBold);
                tname.Add(4, 2, " ", styleData); tname.GetCell(4, 2).bottomBorderWidth = 0.01f;
                tname.Add(4, 3, "Date:", styleBold);

                table.Print(e.Graphics, ref bounds);

            }//if(currentClient < clients_.Count)

            // Next Page?
            if(clients_.Count - currentClient > onClient) {
                // One client per page, so another page follows while at least two clients remain
                // from currentClient: with 3 clients, pages 1 and 2 move the index to 1 and 2, and
                // page 3 sees 3 - 2 = 1 and stops.
                currentClient += onClient;
                e.HasMorePages = true;
            }

        }//PrintPage

    }//class ConsentPhotograph

}//namespace Reports
