/*
 * Prints a one-page supervisory visit form for one client from a single visit record. PrintPage
 * builds one outer RepTable.Table row by row and prints it once at the end. The rows run from a
 * heading and the client's identity, appearance and vital signs, through a grid of observation
 * items, the diet, hygiene, activity and mental status options, and the health monitoring
 * questions, down to comments and a signature block. Option answers come from the visit's DFields,
 * where a value of 1 marks a checked box, and free text comes from SFields or named getters.
 * HasMorePages is never set, so the form is always one page.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Drawing.Printing;


namespace Reports
{
	public class SVVisitReport : PrintReport
    {
        private Client client_ = null;
        private SVVisit svisit_ = null;

        private string style = "fontSize:8";
        private string styleSmall = "fontSize:8";
        private string styleBold = "fontSize:8;fontStyle:bold";
        private string styleData = "fontSize:8;fontStyle:bold";
        private string styleCheck = "fontSize:8;fontStyle:bold;align:right";
        
        private System.Drawing.Pen pen = new System.Drawing.Pen(Brushes.Black, 0.01f);

	    /// <summary>
	    /// Both objects are kept as given and read only when PrintPage runs.
	    /// </summary>
	    public SVVisitReport(Client c, SVVisit svisit)
	    {
		    this.client_ = c;
            this.svisit_ = svisit;
        }

        public override void PrintPage(PrintPageEventArgs e)
        {
            float currentRowTop_ = page.Top / 8.0f;

            string[] header_styles = new string[]
                {"fontName:Arial;fontSize:10;fontStyle:bold,italic" ,
                "fontName:Arial;fontSize:9;fontStyle:bold,italic"};
            // currentRowTop_ is passed by reference so the data table can start just below where
            // the header leaves it.
            PrintPlainHeader(e, ref currentRowTop_, header_styles);

            //	print data
            RepTable.Table table = new RepTable.Table();
            table.Location = new System.Drawing.PointF(0.5F, currentRowTop_ + 0.1F);
            table.Width = this.page.Width * 0.95F;
            table.margin = 0F;

            RectangleF rt = new RectangleF();


            table.AddObjectRow(0, 0, new object[] {"SUPERVISORY VISIT", "fontFamily:Arial;fontSize:9;fontStyle:bold;align:center" }, e.Graphics);
            // Codes 1, 2 and 3 tick Good, Fair and Poor; any other value leaves all three boxes
            // empty.
            uint general = svisit_.getUInt("general");
            string n1 = "";
            string n2 = "";
            // Entries in these arrays come in value and style pairs, one pair per cell; bool
            // values carry the checked state of an option.
            table.AddObjectRow(0, 1, new object[] { "CLIENT'S NAME: ", style, client_.LastName + " " + client_.FirstMidName, styleData, "", "", "", "", "MEDICAID # ", style, client_.Medicaid, styleData }, e.Graphics, true);
            table.AddObjectRow(0, 2, new object[] { "CLIENT'S GENERAL APPEARANCE: ", style, 
                general == 1, "align:right", " Good", style, 
                general == 2, "align:right", " Fair", style, 
                general == 3, "align:right", " Poor", style, "", "", n1, style,  "", "", "Level of Care", style, n2, styleData }, e.Graphics, true);

            string[] vital_titles = new string[] { "T", "BP", "HR", "RR", "BG", "PsOx", "Weight" };
            List<Object> objs = new List<Object>();
            objs.AddRange(new object[]{"Vital signs:  ",style});

            // Fields vital1 to vital7 are matched by position to the titles T to Weight, each as a
            // right-aligned label followed by its value.
            for (int i = 1; i <= 7; i++)
            {
                objs.Add(vital_titles[i - 1] + ":");
                objs.Add(style+";align:right");
                objs.Add(svisit_.getString("vital" + i.ToString()));
                objs.Add(styleData);
            }

            // The last visit date is read from the dateSV field.
            objs.Add("Last Visit:"); objs.Add(style + ";align:right");
            objs.Add(DTime.ToMMddyyyy(svisit_.getDate("dateSV"), "/")); objs.Add(styleData);

            RepTable.Table row = table.AddObjectRow(0, 3, objs.ToArray(), e.Graphics);
            // Each column of the vital signs row is sized to its content so that all pairs fit on
            // one line.
            foreach (RepTable.Table.Column column in row.Columns)
            {
                column.AdjustWidthByCell(0, e.Graphics);
            }


            table.AddObjectRow(0, 4, new object[] { "OBSERVATION / ASSESSMENT:     (*) New problem     (+) Continuous problem     (±) Periodic problem", styleBold }, e.Graphics);

            // The observation grid has four pairs of columns, each a label column followed by a
            // narrow check column.
            RepTable.Table t2 = table.AddTable(0, 5, 8, 22);
            t2.Width = table.Width * 95.0F / 100.0F;
            t2.outerBorderWidth = 0.01f;
            t2.innerBorderWidth = 0.01f;

            // Check columns are as wide as a "+" drawn in the data style.
            float checkWidth = GetSize(e, "+", styleData).Width;
            for (int c = 0; c < 4; c++)
            {
                t2.Columns[c * 2 + 1].Width = checkWidth;
                // Each label column gets a quarter of the grid width less the four check widths;
                // for example, a 7.6 inch grid with a 0.1 inch check gives 1.8 inch labels.
                t2.Columns[c * 2].Width = (t2.Width-4*checkWidth) / 4f;
            }

            // Every grid row is one line of the data style high.
            float rowHeight = RepTable.Text.OneLineSize(e.Graphics, "C", styleData).Height;

            foreach (RepTable.Table.Row r in t2.Rows) r.Height = rowHeight;

            int currentRow = 0;
            int currentCol = 0;
            // Titles fill the grid column by column: 22 rows go down the first pair, then the next
            // pair two columns to the right. The 23rd title therefore lands in column 2, row 0,
            // and the grid holds 88 titles.
            foreach (SVVisit.Title title in SVVisit.Titles)
            {
                RepTable.Table rr = null;
                // A title with more than one item gets a nested one-row table inside its label
                // cell, with one cell per item.
                if (title.Items.Count > 1)
                {
                    rr = t2.AddTable(currentCol, currentRow, title.Items.Count, 1);
                    rr.Width = t2.Columns[currentCol].Width;
                }

                for (int i = 0; i < title.Items.Count; i++)
                {
                    string str = title.Items[i];
                    if (i > 0) str = str.Trim();
                    // checkbox DValue
                    if (str.StartsWith("[b") && str.EndsWith("]"))
                    {
                        // An item written as [bKey] shows V when DFields holds bKey with value 1;
                        // Substring drops the two brackets, as it also does for [sKey] items
                        // below.
                        string s = str.Substring(1, str.Length - 2);
                        if (rr == null)
                        {
                            // A single-item title writes straight into the grid cell; a multi-item
                            // one writes into cell i of its nested table.
                            t2.Add(currentCol, currentRow, (svisit_.DFields.ContainsKey(s) && svisit_.DFields[s].Value == 1) ? "V" : " ", styleData+";align:center");
                        }
                        else
                        {
                            if (svisit_.DFields.ContainsKey(s) && svisit_.DFields[s].Value == 1)
                            {
                                rr.Add(i, 0, "V", styleBold + ";align:center");
                            }
                            else
                            {
                                rr.Add(i, 0, " ", styleBold);
                            }
                        }
                    }
                    else if (str.StartsWith("[s") && str.EndsWith("]"))
                    {
                        string s = str.Substring(1, str.Length - 2);
                        // An [sKey] item prints the SFields text for that key, or nothing when the
                        // key is absent.
                        string val = svisit_.SFields.ContainsKey(s) ? svisit_.SFields[s].Value : "";
                        
                        // A 10-character s214 value keeps characters 0–5 and 8–9, so AB/CD/EFGH
                        // becomes AB/CD/GH.
                        if (s == "s214" && val.Length == 10)
                        {
                            val = val.Substring(0, 6) + val.Substring(8, 2);
                        }
                        if (rr == null)
                        {
                            t2.Add(currentCol, currentRow, val, styleData);
                        }
                        else
                        {
                            rr.Add(i, 0, val, styleData);
                            rr.Columns[i].AdjustWidthByCell(0, e.Graphics);
                        }
                    }
                    else
                    {
                        // text
                        if (rr == null)
                        {
                            // Text containing a period followed by a space prints bold; other text
                            // uses the plain style.
                            t2.Add(currentCol, currentRow, str, str.Contains(". ") ? styleBold : style);
                        }
                        else
                        {
                            rr.Add(i, 0, str, str.Contains(". ") ? styleBold : style);
                            rr.Columns[i].AdjustWidthByCell(0, e.Graphics);
                        }
                    }
                }

                // check the rest

                if (title.Key != null && title.Key.Length > 0)
                {
                    // The title's key fills its check column. A b key shows V when set to 1. A d
                    // key shows problem codes 1, 2 and 3 as *, + and ±, the marks listed in the
                    // legend row above; other codes show nothing.
                    if (title.Key.StartsWith("b"))
                    {
                        // checkbox DValue
                        string s = title.Key;
                        t2.Add(currentCol + 1, currentRow, 
                            (svisit_.DFields.ContainsKey(s) && svisit_.DFields[s].Value == 1 ? "V" : " "), styleData + ";align:center");
                    }
                    else if (title.Key.StartsWith("d"))
                    {
                        // DValue
                        string s = title.Key;
                        uint val = svisit_.DFields.ContainsKey(s) ? svisit_.DFields[s].Value : 0;
                        string ss = "";
                        switch (val)
                        {
                            case 1: ss = "*"; break;
                            case 2: ss = "+"; break;
                            case 3: ss = "±"; break;
                            default: ss = ""; break;
                        }
                        t2.Add(currentCol + 1, currentRow, ss, styleData);
                    }

                }
                else
                {
                    // Titles without a key get a gray check cell.
                    t2.Add(currentCol + 1, currentRow, "", "cellBackColor:lightgray");
                }
                currentRow++;
                if (currentRow >= t2.Rows.Count)
                {
                    currentRow = 0;
                    currentCol += 2;
                }
            }

            // Allergies are taken from the client record, not from the visit.
            table.AddObjectRow(0, 6, new object[]{"Allergies:", style, 
                client_.getString("allergies"), styleData
            }, e.Graphics).Columns[0].AdjustWidthByCell(0, e.Graphics);

            // 10
            objs.Clear();
            objs.AddRange(new object[] { "10. DIET:        ", styleBold });

            // The diet, hygiene and mental status rows each turn every key of their SVVisit
            // dictionary into a checkbox, ticked when the visit's DFields value for that key is 1,
            // followed by the option's label.
            foreach (string key in SVVisit.Diets.Keys)
            {
                objs.Add(svisit_.DFields.ContainsKey(key) && svisit_.DFields[key].Value == 1);
                objs.Add(styleBold + ";align:right");
                objs.Add(" " + SVVisit.Diets[key]);
                objs.Add(style);
            }

            table.AddObjectRow(0, 7, objs.ToArray(), e.Graphics, true);

            // 11
            objs.Clear();
            objs.AddRange(new object[] { "11. HYGIENE:        ", styleBold });

            foreach (string key in SVVisit.Hygienes.Keys)
            {
                objs.Add(svisit_.DFields.ContainsKey(key) && svisit_.DFields[key].Value == 1);
                objs.Add(styleBold + ";align:right");
                objs.Add(" " + SVVisit.Hygienes[key]);
                objs.Add(style);
            }

            table.AddObjectRow(0, 8, objs.ToArray(), e.Graphics, true);

            // 12
            objs.Clear();
            objs.AddRange(new object[] { "12. ACTIVITY LEVEL: ", styleBold });
            uint act_level = svisit_.getUInt("activityLevel");
            uint assist_level = svisit_.getUInt("assistanceNeeded");
            objs.AddRange(new object[] { 
                act_level == 1, styleCheck, "Independent", style,
                act_level == 2, styleCheck, "Assistance Needed", style });
            // Level 1 is Independent and level 2 is Assistance Needed. The Total, Moderate and
            // Minimum choices appear only for level 2. Otherwise twelve empty entries, as many as
            // those three options' value, style, label and style entries, keep the row's cell
            // count.
            if (act_level != 2)
            {
                objs.AddRange(new object[] {
                    "", "", "", "", "", "", "", "", "", "", "", "" });


            }
            else
            {
                objs.AddRange(new object[] {
                    assist_level == 1, styleCheck, "Total", style,
                    assist_level == 2, styleCheck, "Moderate", style,
                    assist_level == 3, styleCheck, "Minimum", style
                });
            }
            table.AddObjectRow(0, 9, objs.ToArray(), e.Graphics, true);

            // 13
            objs.Clear();
            objs.AddRange(new object[] { "13. MENTAL STATUS:  ", styleBold });

            foreach (string key in SVVisit.MentalStatus.Keys)
            {
                objs.Add(svisit_.DFields.ContainsKey(key) && svisit_.DFields[key].Value == 1);
                objs.Add(styleBold + ";align:right");
                objs.Add(" " + SVVisit.MentalStatus[key]);
                objs.Add(style);
            }

            table.AddObjectRow(0, 10, objs.ToArray(), e.Graphics, true);

            // 14
            table.AddObjectRow(0, 11, new object[] { "14. HEALTH MONITORING (check if any changes from previous SV):", styleBold }, e.Graphics, true);
            //14. Any Recent changes?
            string[] q_14 = new string[]{
            "- mental status?","- functional status", "- medical condition?","- treatment regimen?", "- medication regimen?", "- skin integrity?", "- level of mobility?"
            };

            string[] q_14_titles = new string[] { "mental", "func", "med", "t_reg", "m_reg", "skin", "lmob" };

            RepTable.Table q_14_table = table.AddTable(0, 12, 6, 5);
            q_14_table.Width = table.Width;
            // Each of the seven changes reads a Yes/No code from c13_ plus its suffix, where 1
            // ticks Yes and 2 ticks No, and a comment from c13_c_ plus the suffix. The comment
            // column is then set to 60% of the width.
            for (int i = 0; i < 7; i++)
            {
                string sq = "c13_" + q_14_titles[i];
                string cq = "c13_c_" + q_14_titles[i];
                uint vl = svisit_.DValue(sq);
                string str = svisit_.SValue(cq);
                q_14_table.Add(0, i, "         " + q_14[i], style);
                q_14_table.Add(1, i, vl == 1, styleCheck);
                q_14_table.Add(2, i, " Yes", style);
                q_14_table.Add(3, i, vl == 2, styleCheck);
                q_14_table.Add(4, i, " No", style);
                q_14_table.Add(5, i, str, style);
                q_14_table.Columns[0].AdjustWidthByCell(i, e.Graphics);
            }
            q_14_table.Columns[5].Width = q_14_table.Width * 60 / 100;

            q_14 = new string[]{ 
                "15. Any  recent  falls?", "16. Any  recent  hospitalizations  or  ER  visits?",
                "17. Any teachings / instructions provided?","18. Last Doctor's appointment?", "19. Is client satisfied with provided services?"};

            List<RepTable.Table> ts = new List<RepTable.Table>();
            // Questions 15 to 19 use field numbers 14 to 18 and go into outer rows 13 to 17, so
            // q_14[i - 14] picks the matching label. Field 17, the doctor's appointment, shows a
            // date and a reason instead of Yes/No boxes.
            for (int i = 14; i <= 18; i++)
            {
                string sq = "c" + i.ToString() + "_ask";
                uint vl = svisit_.DValue(sq);
                string str = svisit_.SValue("c" + i.ToString() + "_c");

                if (i != 17)
                {
                    q_14_table = table.AddObjectRow(0, i - 1, new object[] { q_14[i - 14], styleBold, 
                    vl == 1, styleCheck, " Yes", style,
                    vl == 2, styleCheck, " No", style,
                    str, style}, e.Graphics);
                    q_14_table.Columns[0].AdjustWidthByCell(0, e.Graphics);
                    q_14_table.Columns[5].Width = q_14_table.Width * 40 / 100;
                    ts.Add(q_14_table);
                }
                else
                {
                    // The date comes from datePCP. This row fits its first three columns to their
                    // text and gives the reason column 40% of the width.
                    string dt = DTime.ToMMddyyyy(svisit_.get("datePCP") as DTime, "/");
                    q_14_table = table.AddObjectRow(0, i - 1, new object[] { q_14[i - 14], styleBold, 
                    "Date:", style,
                    dt, styleData,
                    "      Reason:", style,
                    str, style}, e.Graphics);

                    q_14_table.Columns[0].AdjustWidthByCell(0, e.Graphics);
                    q_14_table.Columns[1].AdjustWidthByCell(0, e.Graphics);
                    q_14_table.Columns[2].AdjustWidthByCell(0, e.Graphics);
                    q_14_table.Columns[4].Width = q_14_table.Width * 40 / 100;
                }
            }

            // Every Yes/No row takes the label width of question 16's row, so their boxes line up.
            foreach(RepTable.Table t in ts) 
                t.Columns[0].Width = ts[1].Columns[0].Width;

            // Comments
            string cm = svisit_.getString("comments");
            // Comments go into the next free outer row and span its full width.
            q_14_table = table.AddObjectRow(0, table.Rows.Count, new object[] { "COMMENTS: " + cm, styleSmall}, e.Graphics);
            q_14_table.Width = table.Width;
            q_14_table.Columns[0].Width = q_14_table.Width;
       
            RepTable.Text txt = q_14_table.GetCell(0, 0).Element as RepTable.Text;
            // When the cell holds text, its row gets a fixed height whatever the comment's length.
            if (txt != null)
            {
                q_14_table.Rows[0].Height = 1.2f;
            }

            // signature

            string nurse_name = Nurse.FindName(svisit_.NurseId);
            // The nurse line shows the visit's date field; the client line below shows the
            // separate signDate text as stored.
            string nurse_dt = DTime.ToMMddyyyy(svisit_.get("date") as DTime, "/");

            // A new row at the bottom takes a table of 6 columns for the two signature lines.
            RepTable.Table sigT = table.AddTable(0, 6, 3);
            sigT.Width = table.Width;
            sigT.Add(0, 0, "Nurse's Name:", style);
            sigT.Add(1, 0, nurse_name, styleData);
            sigT.Add(2, 0, "Nurse's signature:", style);
            sigT.Add(3, 0, "____________", style);
            sigT.Add(4, 0, "Date:", style);
            sigT.Add(5, 0, nurse_dt, styleData);

            sigT.Add(0, 1, "Client's Name:", style);
            sigT.Add(1, 1, this.client_.LastName + " " + this.client_.FirstMidName, styleData);
            sigT.Add(2, 1, "Client's signature:", style);
            string cl_signature = svisit_.getString("signature");
            // The client signature is stored as base64 image data and is placed as an image of 1
            // by 0.5; without it a blank line is printed instead.
            if (!string.IsNullOrEmpty(cl_signature))
            {
                byte[] data = System.Convert.FromBase64String(cl_signature);
                System.IO.MemoryStream stream = new System.IO.MemoryStream(data);
                // The image is copied, so that it no longer needs the stream once that is closed.
                System.Drawing.Image img = new System.Drawing.Bitmap(System.Drawing.Image.FromStream(stream));
                stream.Close();
                sigT.Add(3, 1, img, 1f, 0.5f);
            }
            else
            {
                sigT.Add(3, 1, "____________", style);
            }

            string cl_signDate = svisit_.getString("signDate");
            sigT.Add(4, 1, "Date:", style);
            if (!string.IsNullOrEmpty(cl_signDate))
            {
                sigT.Add(5, 1, cl_signDate, style);
            }
            else
            {
                sigT.Add(5, 1, "____________", style);
            }

            // All rows laid out above are drawn in this single call.
            table.Print(e.Graphics, ref rt);
        }
    }
}
