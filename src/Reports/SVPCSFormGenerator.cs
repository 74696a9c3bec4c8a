/*
 * Lays out and prints a blank supervisory-visit assessment form on a print page, using the
 * RepTable layout library. BlankReport.PrintPage builds one outer table row by row: a header,
 * client and vital-sign rows, a four-column observation grid, then the diet, activity,
 * mental-status and health-monitoring sections, the yes/no questions, a comments area and two
 * signature lines. It then prints the whole table in one call. The static Titles list drives the
 * observation grid, and Title splits each entry into text pieces plus a key that decides what goes
 * in the marker column beside it. Every answer value passed to the layout is empty text or false,
 * so the page comes out as a form to fill in by hand.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing;
using System.Linq;
using RepTable;
using Common;

namespace Reports
{
    public class SVPCSFormGenerator
    {
        public SVPCSFormGenerator() { }

        /// <summary>
        /// A print report whose only page is the blank form, drawn entirely by the PrintPage
        /// override.
        /// </summary>
        public class BlankReport : PrintReport
        {
            /// <summary>
            /// Cache for Titles, shared by every BlankReport instance and filled on first use.
            /// </summary>
            private static List<Title> titles = null;
            /// <summary>
            /// Built on the first read and returned unchanged afterwards, so one list feeds every
            /// printed page. Order matters because the grid fills it top to bottom, one column pair
            /// at a time.
            /// </summary>
            public static List<Title> Titles
            {
                get
                {
                    if (titles == null)
                    {
                        titles = new List<Title>();
                        titles.Add(new Title("1. CARDIOVASCULAR"));
                        titles.Add(new Title("Heart rhythm:"));
                        titles.Add(new Title("   Regular rhythm", "b103"));
                        titles.Add(new Title("   Irregular rhythm", "d104"));
                        titles.Add(new Title("Chest pain:", "d105"));
                        titles.Add(new Title("Edema:", "d106"));
                        titles.Add(new Title("   Type:"));
                        titles.Add(new Title("      Pitting", "d108"));
                        titles.Add(new Title("      Non-pitting", "d109"));
                        titles.Add(new Title("   Location and Size:"));
                        titles.Add(new Title("      Generalized", "d111"));
                        titles.Add(new Title("      Local:", "d112"));
                        titles.Add(new Title("     RUE(,[b113a],)  LUE(,[b113b],)", "d113"));
                        titles.Add(new Title("     RLE(,[b114a],)  LLE(,[b114b],)", "d114"));
                        titles.Add(new Title("Cap refill:   <  3 seconds", "b115"));
                        titles.Add(new Title("Cap refill:   >  3 seconds", "b116"));

                        titles.Add(new Title("2. RESPIRATORY"));
                        titles.Add(new Title("Lung sounds:,[s118]", "d118"));
                        titles.Add(new Title("[s119]"));
                        titles.Add(new Title("Dyspnea / SOB", "d120"));
                        titles.Add(new Title("   With exertion", "d121"));
                        titles.Add(new Title("   Without exertion", "d122"));
                        titles.Add(new Title("Oxygen:,[s201]", "d201"));
                        titles.Add(new Title("[s202]"));
                        titles.Add(new Title("Cough:"));
                        titles.Add(new Title("   Productive", "d204"));
                        titles.Add(new Title("   Non-productive", "d205"));

                        titles.Add(new Title(""));
                        titles.Add(new Title("3. GI"));
                        titles.Add(new Title("Indigestion ,[b208a], / Heartburn ,[b208b]", "d208"));
                        titles.Add(new Title("Nausea ,[b209a],/ Vomiting ,[b209b]", "d209"));
                        titles.Add(new Title("Appetite", "d210"));
                        titles.Add(new Title("Flatus", "d211"));
                        titles.Add(new Title("Diarrhea", "d212"));
                        titles.Add(new Title("Constipation", "d213"));
                        titles.Add(new Title("Date of last BM:,[s214]"));

                        titles.Add(new Title(""));
                        titles.Add(new Title("4. GU"));
                        titles.Add(new Title("Nocturia,[s221]", "d221"));
                        titles.Add(new Title("Incontinence", "d222"));
                        titles.Add(new Title("Bowel", "d223"));
                        titles.Add(new Title("Urine", "d224"));

                        titles.Add(new Title("5. MOBILITY"));
                        titles.Add(new Title("Poor balance", "d302"));
                        titles.Add(new Title("Unsteady gait", "d303"));
                        titles.Add(new Title("Chair bound", "d305"));
                        titles.Add(new Title("Paralysis,[s306]", "d306"));
                        titles.Add(new Title("Amputation,[s307]", "d307"));
                        titles.Add(new Title("Cast,[s308]", "d308"));
                        titles.Add(new Title("Supportive devices:,[s309]", "d309"));
                        titles.Add(new Title("[s310]"));

                        titles.Add(new Title("6. SKIN"));
                        titles.Add(new Title("Integrity"));
                        titles.Add(new Title("   Lesion,[s313]", "d313"));
                        titles.Add(new Title("   Bruises,[s314]", "d314"));
                        titles.Add(new Title("   Scars,[s315]", "d315"));
                        titles.Add(new Title("   Stasis Ulcer,[s316]", "d316"));
                        titles.Add(new Title("   Rash,[s317]", "d317"));
                        titles.Add(new Title("   Burn", "d318"));
                        titles.Add(new Title("   Other:,[s319]", "d319"));

                        titles.Add(new Title(""));
                        titles.Add(new Title("7. MUSCULOSCELETAL"));
                        titles.Add(new Title("Weakness", "d322"));
                        titles.Add(new Title("Joint Pain:,[s401]", "d401"));
                        titles.Add(new Title("Tenderness,[s402]", "d402"));
                        titles.Add(new Title("Swollen Joints:,[s403]", "d403"));
                        titles.Add(new Title("Stiffness,[s404]", "d404"));
                        titles.Add(new Title("Leg cramps", "d405"));
                        titles.Add(new Title("Numbness,[s406]", "d406"));
                        titles.Add(new Title("ROM:"));
                        titles.Add(new Title("      RUE(,[b408a],)  LUE(,[b408b],)", "d408"));
                        titles.Add(new Title("      RLE(,[b409a],)  LLE(,[b409b],)", "d409"));

                        titles.Add(new Title(""));
                        titles.Add(new Title("8. NERVOUS  SYSTEM"));
                        titles.Add(new Title("Headache", "d412"));
                        titles.Add(new Title("Vertigo(,[b413a],)  Dizziness(,[b413b],)", "d413"));
                        titles.Add(new Title("Tinnitus,[s414]", "d414"));
                        titles.Add(new Title("Tremors,[s415]", "d415"));
                        titles.Add(new Title("Unequal grasp:,[s416]", "d416"));
                        titles.Add(new Title("Aphasia ,[b417a],/ Inarticulate speech ,[b417b]", "d417"));

                        titles.Add(new Title(""));
                        titles.Add(new Title("9. PSYCHOSOCIAL"));
                        titles.Add(new Title("Coping ability", "d420"));
                        titles.Add(new Title("Delaved grieving reaction", "d421"));

                        titles.Add(new Title("", "d422"));
                    }
                    return titles;
                }
            }

            /// <summary>
            /// One entry of the observation grid: its text pieces and an optional marker key.
            /// </summary>
            public class Title
            {
                public List<string> Items { get { return items; } }
                private List<string> items = new List<string>();
                /// <summary>
                /// The first letter decides the marker column: "b" gives a blank centered box, "d"
                /// gives the observation symbol cell, and null or empty gives a gray cell.
                /// </summary>
                public string Key = null;
                

                public Title(string text, string key)
                {
                    // Commas only separate pieces and never appear in the output. For example,
                    // "Lung sounds:,[s118]" becomes "Lung sounds:" and "[s118]", and
                    // "RUE(,[b113a],)  LUE(,[b113b],)" becomes five pieces. Bracketed pieces
                    // starting with "[b" become inline boxes, and those starting with "[s" become
                    // inline fill-in fields. Text with no commas yields a single piece, and ""
                    // yields one empty piece.
                    items = new List<string>(text.Split(new char[] { ',' }));
                    Key = key;
                }
                /// <summary>
                /// A Title with no key always gets a gray marker cell in PrintPage.
                /// </summary>
                public Title(string text) : this(text, null) { }
            }

            /// <summary>
            /// Styles are semicolon-separated key:value strings that the table cells interpret. The
            /// data styles are bold so hand-filled areas match the marker widths measured below.
            /// </summary>
            string style = "fontSize:8", styleSmall = "fontSize:8", styleBold = "fontSize:8;fontStyle:bold",
                    styleData = "fontSize:8;fontStyle:bold", styleCheck = "fontSize:8;fontStyle:bold;align:right"; 
            System.Drawing.Pen pen = new Pen(Brushes.Black, 0.01f);
           
            public BlankReport()

            { }

            /// <summary>
            /// Builds the full form as one RepTable.Table, adding each section at a fixed row
            /// index, and draws it with a single Print call at the end.
            /// </summary>
            public override void PrintPage(PrintPageEventArgs e)
            {
                // titleY is passed by ref so the header call can move it below the printed
                // captions. The table is then placed just under the header.
                float titleY = page.Top / 8;

                string[] sTitleCaptions = new string[] { 
                    "fontName:Arial;fontSize:10;fontStyle:bold,italic",
                    "fontName:Arial;fontSize:9;fontStyle:bold,italic" 
                };
                PrintPlainHeader(e, ref titleY, sTitleCaptions);

                RepTable.Table tbl = new RepTable.Table();
                tbl.Location = new PointF(0.5f, titleY + 0.1f);
                tbl.Width = page.Width * .95f;
                tbl.margin = 0;
                RectangleF boundsF = new RectangleF();

                // Cell contents are given as value/style pairs, here one centered bold caption
                // spanning the row.
                tbl.AddObjectRow(0, 0, new object[] { "SUPERVISORY VISIT", "fontFamily:Arial;fontSize:9;fontStyle:bold;align:center" }, e.Graphics);

                string sSchedule = "Schedule:";

                // With sx at 0, none of the three appearance choices below is selected.
                uint sx = 0;
                
                //Vital signs
                string[] sVitalLabels = new string[] { "T", "BP", "HR", "RR", "BG", "PsOx", "Weight" };

                //1st
                tbl.AddObjectRow(0, 1, new object[] {
                "CLIENT'S NAME: ", style, "                       ", styleData,
                "", "", "", "","MEDICAID #                ", style,"            ", styleData,
                 }, e.Graphics, true);
                //2nd
                tbl.AddObjectRow(0, 2, new object[] {
                "CLIENT'S GENERAL APPEARANCE: ", style,   sx ==1 , "align:right", " Good", style,
                   sx ==2 , "align:right", " Fair", style,  sx ==3, "align:right", " Poor", style,
                "","",sSchedule, style,"","",
                 }, e.Graphics, true);
                
                //3rd
                List<object> objects = new List<object>(new object[] { "Vital signs:  ", style });
                // Each of the seven vital signs adds a right-aligned "label:" cell and an empty
                // bold data cell, which is four objects. The row totals 2 + 7*4 + 4 = 34 objects,
                // or 17 cells, once "Last Visit" is added.
                for (int i = 1; i <= 7; i++)
                {
                    objects.Add(sVitalLabels[i - 1] + ":");
                    objects.Add(style + ";align:right");
                    objects.Add("");
                    objects.Add(styleData);
                }
                objects.Add("Last Visit:");
                objects.Add(style + ";align:right");
                objects.Add("");
                objects.Add(styleData);
                RepTable.Table tVitals = tbl.AddObjectRow(0, 3, objects.ToArray(), e.Graphics);
                // Each vital-sign column is shrunk or grown to fit its own cell, so the labels sit
                // tightly next to their blanks.
                foreach (RepTable.Table.Column C in tVitals.Columns) C.AdjustWidthByCell(0, e.Graphics);


                // This legend matches the symbols that the "d" keys in the grid map to.
                tbl.AddObjectRow(0, 4, new object[] {
                    "OBSERVATION / ASSESSMENT:     (*) New problem     (+) Continuous problem     (±) Periodic problem",
                    styleBold }, e.Graphics);



                // The observation grid has 8 columns, which are 4 pairs of label column and marker
                // column, and 22 rows.
                RepTable.Table cm= tbl.AddTable(0, 5, 8, 22);
                cm.Width = tbl.Width;
                cm.outerBorderWidth = 0.01f;
                cm.innerBorderWidth= 0.01f;
                // Each marker column is exactly as wide as a bold "+". The leftover width is split
                // evenly among the four label columns. For example, a width of 7.6 with cW of 0.08
                // gives label columns of (7.6 - 4 * 0.08) / 4 = 1.82.
                var plusSize = GetSize(e, "+", styleData);
                // A marker column only needs to hold one symbol, so its width is measured from "+"
                // in the same bold data style.
                float cW = plusSize.Width;
                for(int c=0;c<4;c++)
                {
                    cm.Columns[c*2 + 1].Width = cW;
                    cm.Columns[c*2].Width = (cm.Width-4*cW)/4;
                }
                // Each grid row is exactly one text line tall, measured from a single character in
                // the data style.
                var fs = RepTable.Text.OneLineSize(e.Graphics, "C", styleData);

                float cH = fs.Height ;
                foreach (RepTable.Table.Row R in cm.Rows)
                    R.Height = cH;

                int col = 0;
                int row = 0;
                // Each Title takes one grid row at (col, row). Its pieces go into the label
                // column, and its key fills the marker cell at col + 1.
                foreach (Title t in Titles)
                {
                    Table tt = null;
                    // A multi-piece entry gets a nested one-row table with one column per piece,
                    // sized to the label column. Single-piece entries are written straight into
                    // the grid cell.
                    if (t.Items.Count > 1)
                    {
                        tt = cm.AddTable(col,row,t.Items.Count, 1);
                        tt.Width = cm.Columns[col].Width;
                    }
                    for (int i = 0; i < t.Items.Count; i++)
                    {
                        string sItem = t.Items[i];
                        // Only pieces after the first are trimmed, so leading spaces of the first
                        // piece remain as indentation, as in "   Regular rhythm".
                        if (i > 0) sItem = sItem.Trim();
                        // An inline box is a single bold space. It gets no width fitting in the
                        // nested table, unlike text and fill-in pieces.
                        if (sItem.StartsWith("[b") && sItem.EndsWith("]"))
                        {
                            string s = sItem.Substring(1, sItem.Length - 2);
                            if(tt == null)
                            {
                                // Reached only by a Title whose whole text is one "[b...]" token.
                                cm.Add(col, row, " ", styleData+";align:center");
                            } else
                            {
                                tt.Add(i, 0, " ", styleBold);
                            }
                        }
                        else if (sItem.StartsWith("[s") && sItem.EndsWith("]"))
                        {

                            string s = sItem.Substring(1, sItem.Length - 2);

                            string text = "";

                            if (s == "s214" && text.Length == 10) text = text.Substring(0, 6) + text.Substring(8, 2);
                            // Standalone tokens such as "[s119]", "[s202]" and "[s310]" have no
                            // nested table. They become an empty data cell spanning the label
                            // column, which gives a full-width writing line.
                            if (tt == null)
                            {
                                cm.Add(col, row, text, styleData);
                            }
                            else
                            {
                                tt.Add(i, 0, text, styleData);
                                // Fitting each text column to its content leaves the remaining
                                // nested-table width for the last piece.
                                tt.Columns[i].AdjustWidthByCell(0, e.Graphics);

                            }
                        }
                        else
                        {
                            if (tt == null)
                            {
                                // A piece containing ". " is printed bold, which is how numbered
                                // section headings such as "1. CARDIOVASCULAR" stand out. Any
                                // other text with ". " would also turn bold.
                                cm.Add(col, row, sItem, (sItem.Contains(". ") ? styleBold : style));
                            } else
                            {
                                tt.Add(i, 0, sItem, (sItem.Contains(". ") ? styleBold : style));
                                tt.Columns[i].AdjustWidthByCell(0, e.Graphics);
                            }
                        }
                        
                    }

                    if (t.Key != null && t.Key.Length > 0)
                    {
                        if (t.Key.StartsWith("b"))
                        {
                            string s = t.Key;
                            // Keys starting with "b" get a blank centered box for a mark, such as
                            // b115 for cap refill under 3 seconds.
                            cm.Add(col + 1, row, " ", styleData + ";align:center");
                        }
                        else if (t.Key.StartsWith("d"))
                        {
                            string s = t.Key;
                            
                            uint obs = 0;
                            string obstext ="";
                            // Observation codes 1, 2 and 3 map to the "*", "+" and "±" legend
                            // symbols, and any other value leaves the cell empty.
                            switch (obs)
                            {
                                case 1: obstext = "*"; break;
                                case 2: obstext = "+"; break;
                                case 3: obstext = "±"; break;
                                default:
                                    obstext = "";
                                    break;
                            }
                            cm.Add(col+1, row, obstext, styleData);
                        } else
                        {
                        }
                    }
                    else
                    {
                        // Headings, spacers and sub-labels have no key. Their marker cell is
                        // shaded gray so it reads as not to be filled.
                        cm.Add(col+1, row, "", "cellBackColor:lightgray");
                    }


                    // The grid fills column by column. After the last of the 22 rows it moves to
                    // the next label/marker pair, so the order of Titles decides which column each
                    // section lands in.
                    row++;
                    if (row >= cm.Rows.Count)
                    {
                        // The 85 Titles fill three full columns of 22 rows and 19 rows of the
                        // fourth. Entries beyond 88 would move col past the last label/marker
                        // pair.
                        row = 0;
                        col += 2;
                    }
                }

                // The "Allergies:" label column is fitted to its text, and the rest of the row is
                // left for writing.
                tbl.AddObjectRow(0, 6, new object[] {
                    "Allergies:", style, "", styleData
                }, e.Graphics).Columns[0].AdjustWidthByCell(0, e.Graphics);


                objects.Clear();
                objects.AddRange(new object[] {
                    "10. DIET:        ", styleBold
                });

                // One false value (an empty box) and a label are added for each entry of
                // SVVisit.Diets, using the dictionary values as labels.
                foreach(string k in SVVisit.Diets.Keys)
                {
                    objects.Add(false);
                    objects.Add(styleBold + ";align:right");
                    objects.Add(" " + SVVisit.Diets[k]);
                    objects.Add(style);
                }

                tbl.AddObjectRow(0, 7, objects.ToArray(), e.Graphics, true);


                objects.Clear();
                objects.AddRange(new object[] {
                    "11. ACTIVITY LEVEL: ", styleBold
                });
                // a1 and a2 are both 0, so no activity choice is marked and the sub-options below
                // are not shown.
                uint a1 = 0;
                uint a2 = 0;
                objects.AddRange(new object[] { a1 == 1 , styleCheck, "Independent", style,  a1 == 2, styleCheck, "Assistance Needed", style});
                if (a1 == 2)
                {
                    objects.AddRange(new object[] { a2 == 1 , styleCheck, "Total", style});
                    objects.AddRange(new object[] { a2 == 2 , styleCheck, "Moderate", style});
                    objects.AddRange(new object[] { a2 == 3 , styleCheck, "Minimum", style});
                }
                else
                {
                    // Twelve empty objects stand in for the three sub-options of four objects
                    // each, so the row has the same cell count as when they are shown.
                    objects.AddRange(new object[] { "","","","","","","","","","","",""});
                }
                tbl.AddObjectRow(0, 8, objects.ToArray(), e.Graphics, true);

                objects.Clear();
                objects.AddRange(new object[] {
                    "12. MENTAL STATUS:  ", styleBold
                });
                // Same layout as the diet row, with one empty box and label for each
                // SVVisit.MentalStatus entry.
                foreach (string k in SVVisit.MentalStatus.Keys)
                {
                    objects.Add(false);
                    objects.Add(styleBold + ";align:right");
                    objects.Add(" " + SVVisit.MentalStatus[k]);
                    objects.Add(style);
                }
                tbl.AddObjectRow(0, 9, objects.ToArray(), e.Graphics, true);


                tbl.AddObjectRow(0, 10, 
                    new object[] { "13. HEALTH MONITORING (check if any changes from previous SV):", styleBold }, 
                    e.Graphics, true);


                //Health monitoring
                string[] rx = new string[] { "- mental status?", "- functional status", "- medical condition?", "- treatment regimen?",
                                              "- medication regimen?", "- skin integrity?", "- level of mobility?" };
                string[] br = new string[] { "mental", "func", "med", "t_reg", "m_reg", "skin", "lmob" };
                // Health-monitoring grid columns: indented question, Yes box, "Yes", No box, "No",
                // and a wide comment cell. The loop writes seven rows into it.
                Table hm = tbl.AddTable(0, 11, 6, 5);
                hm.Width = tbl.Width;
                for (int i = 0; i < 7; i++)
                {
                    string s = "c13_" + br[i];
                    string s1 = "c13_c_" + br[i];

                    uint x = 0;
                    string c = "";

                    hm.Add(0, i, "         " + rx[i], style);
                    hm.Add(1, i, x == 1, styleCheck);
                    hm.Add(2, i, " Yes", style);
                    hm.Add(3, i, x == 2, styleCheck);
                    hm.Add(4, i, " No", style);
                    hm.Add(5, i, c, style);

                    // Column 0 is fitted against each row's question text in turn as the rows are
                    // added.
                    hm.Columns[0].AdjustWidthByCell(i, e.Graphics);
                }
                // The comment column takes 60% of the grid width, leaving the rest for the
                // question and answer boxes.
                hm.Columns[5].Width = hm.Width * 60 / 100;


                rx = new string[] {
                    "14. Any  recent  falls?",
                    "16. Any  recent  hospitalizations  or  ER  visits?",
                    "17. Any teachings / instructions provided?",
                    "18. Last Doctor's appointment?",
                    "19. Is client satisfied with provided services?"
                };

                List<Table> hd = new List<Table>();
                // i runs 14 to 18, and each question goes to outer row i - 2, so rows 12 to 16.
                // The text comes from rx[i - 14], so the printed numbers come from the strings and
                // not from i.
                for(int i=14;i<=18;i++)
                {
                    string s = "c"+i.ToString()+"_ask";
                    uint x = 0;
                    string c = "";
                    // i == 17 selects rx[3], the doctor's-appointment question, which gets Date
                    // and Reason blanks instead of Yes/No boxes.
                    if (i != 17)
                    {
                        // Only the Yes/No rows are collected in hd so their label columns can be
                        // aligned afterwards.
                        hd.Add(hm = tbl.AddObjectRow(0, i-2, new object[] { 
                            rx[i-14], styleBold, 
                            x == 1, styleCheck, " Yes", style, 
                            x == 2, styleCheck, " No", style,
                            c, style }, e.Graphics));
                        hm.Columns[0].AdjustWidthByCell(0, e.Graphics);
                        // In each Yes/No row, the trailing comment cell is 40% of the row width.
                        hm.Columns[5].Width = hm.Width * 40 / 100;
                    }
                    else
                    {
                        string c17 = "";
                        hm = tbl.AddObjectRow(0, i - 2, new object[] {
                            rx[i-14], styleBold, "Date:", style, c17, styleData, "      Reason:", style, c, style
                        }, e.Graphics);
                        hm.Columns[0].AdjustWidthByCell(0, e.Graphics);
                        hm.Columns[1].AdjustWidthByCell(0, e.Graphics);
                        hm.Columns[2].AdjustWidthByCell(0, e.Graphics);
                        // Here column 4 is the Reason blank, given the same 40% as the comment
                        // cells of the other rows.
                        hm.Columns[4].Width = hm.Width * 40 / 100;
                    }
                }
                // hd[1] is the row for "16. Any recent hospitalizations or ER visits?", the
                // longest Yes/No label. Copying its fitted width makes all four Yes/No rows line
                // up. This relies on at least two such rows existing.
                foreach (Table t in hd) t.Columns[0].Width = hd[1].Columns[0].Width;

                // Nine newlines make the comments cell several lines tall for handwriting.
                string sComments ="\n\n\n\n\n\n\n\n\n";
                // Using tbl.Rows.Count as the row index appends after the last row added so far.
                hm = tbl.AddObjectRow(0, tbl.Rows.Count, new object[] { 
                    "COMMENTS: ", styleBold, sComments, styleSmall
                    }, e.Graphics);
                hm.Columns[0].AdjustWidthByCell(0, e.Graphics);
                hm.AdjustColumns();

                string sDocName = "";
                string sNoteDate = "";

                // An empty row adds space between the comments and the signatures.
                tbl.AddObjectRow(0, tbl.Rows.Count, new object[] { "", style }, e.Graphics);

                // There are two identical name/signature/date lines, with the second separated by
                // a 0.5 row space. sDocName and sNoteDate are empty, so both print blank.
                tbl.AddObjectRow(0, tbl.Rows.Count, new object[] {
                    "Name:", style, sDocName, styleData, 
                    "        Signature:____________________", style,
                    "       Date:", style, sNoteDate, styleData,
                }, e.Graphics, true);



                tbl.AddRowSpace(0.5f);
                tbl.AddObjectRow(0, tbl.Rows.Count, new object[] {
                    "Name:", style, sDocName, styleData, 
                    "        Signature:____________________", style,
                    "       Date:", style, sNoteDate, styleData,
                }, e.Graphics, true);

                // Draws the whole assembled table onto the page graphics, with boundsF passed by
                // ref into the call.
                tbl.Print(e.Graphics, ref boundsF);
            }




        }


    }
}
