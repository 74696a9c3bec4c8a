/*
 * Prints a two-sheet client emergency form from one PrintPage override that branches on
 * currentPage_. Both pages first build the same agency header into a new outer table. Page 1 then
 * adds identity, physician, pharmacy, nurses, hospitals, allergies, directives and emergency
 * contacts, prints, and asks for another page. Page 2 adds diagnoses and care-plan notes and
 * prints without asking for more. Values come from the Client given to the constructor, and
 * diagnoses and notes are chosen by the stored report date. Column widths are fitted to measured
 * text, so each fit follows the cells it measures.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections.Generic;
using System.Linq;

using Sql;
using Reports;
using RepTable;
using Common;

namespace Reports
{
	/// <summary>
	/// Summary description for ClientEmergencyInformation.
	/// </summary>
	public class ClientEmergencyInformation : PrintReport
	{
		/// <summary>
		/// Report date used to pick the diagnoses and the active care-plan record on page 2.
		/// </summary>
		private DateTime dt_;
		private Client client_ = null;

		private string styleTitle = "fontName:Arial;fontSize:12;fontStyle:bold,italic";
		private string styleTitle1 = "fontName:Arial;fontSize:14;fontStyle:bold";
		private string styleAddress = "fontName:Arial;fontSize:10;fontStyle:bold,italic";
		private string styleSimple = "fontName:Arial;fontSize:11";
		private string styleData = "fontName:Arial;fontSize:12;fontStyle:bold,italic";

		/// <summary>
		/// Vertical position that Rec builds on; nothing in this class changes it.
		/// </summary>
		private float y = 0;
		private Pen pen = new Pen(Brushes.Black, 0.01f);
		private float dy = 0.1f;


		public ClientEmergencyInformation(Client c, DateTime date)
		{
			dt_=date;
			client_ = c;
			// Duplex is turned off, so the two pages print on separate sheets rather than back to
			// back.
			doc_.PrinterSettings.Duplex = Duplex.Simplex;
		}

		/// <summary>
		/// Builds a box that starts x in from the page's left edge at the current y and is as tall
		/// as the page, so text in it is bounded only by width.
		/// </summary>
		private RectangleF Rec(float x, float width)
		{
			return new RectangleF(page.Left + x,y,width, page.Height);
		}

		private RectangleF Rec(float x)
		{
			return Rec(x, page.Width);
		}

		/// <summary>
		/// Called once per page. The outer table is new on every call, so the header is rebuilt for
		/// each page.
		/// </summary>
		public override void PrintPage(PrintPageEventArgs e)
		{
			RepTable.Table table = new RepTable.Table();
			table.Location = new PointF(page.Left, page.Top);
			table.Width = page.Width;
			table.margin = 0;
			RectangleF bounds = new RectangleF();

			RepTable.Table tb;
			string[] cells;

			// Header block: the agency name sits in column 0 and spans four rows, with the
			// address, city line, phone and fax stacked in column 1 at a fixed row height of 0.25.
			tb = table.AddTable(0, 2, 4);
			tb.Width = table.Width;
			tb.Add(0, 0, Company.Name.ToUpper(), styleTitle);
			tb.Add(1, 0, Company.Address, styleAddress);
			tb.Add(1, 1, Company.City + ", " + Company.State + " " + Company.Zip, styleAddress);
			tb.Add(1, 2, "Phone: " + Company.Phone, styleAddress);
			tb.Add(1, 3, "Fax: " + Company.Fax, styleAddress);

			for (int r = 0; r < tb.Rows.Count; r++)
			{
				tb.Columns[1].AdjustWidthByCell(r, e.Graphics);
				tb.Rows[r].Height = 0.25f;
			}
			tb.GetCell(0, 0).RowSpan = 4;

            // Page 1 ends by setting e.HasMorePages to true, so a second call follows. The page-2
            // branch leaves it unset, which ends the job.
            if (currentPage_ == 1)
            {
                //-----------------------------------------
                table.Add(0, "CLIENT EMERGENCY INFORMATION", styleTitle1);
                table.Add(0, " ", "");
                table.Add(0, " ", "");


                //-------------------------------------

                tb = table.AddObjectRow(0, table.Rows.Count,
                    new object[]{"CLIENT'S NAME:", styleSimple,
								     client_.FullName, styleData,
								     " ", "" },
                                     e.Graphics);

                // A blank bordered row draws a divider under the name.
                tb = table.AddObjectRow(0, table.Rows.Count,
                    new object[]{" ", ""},
                    e.Graphics);
                tb.bottomBorderWidth = 0.01f;

                //--------------------------------------------------
                tb = table.AddObjectRow(0, table.Rows.Count,
                    new object[]{"CLIENT'S ADDRESS:", styleSimple,
								    client_.getString("r_address"), styleData,
								    " ", "", 
								    "Room#", styleSimple,
								    client_.getString("r_room"), styleData},
                                    e.Graphics);
                // Column 2, the spacer before Room#, stays unfitted.
                for (int i = 0; i < tb.Columns.Count; i++)
                    if (i != 2) tb.Columns[i].AdjustWidthByCell(0, e.Graphics);
				
                tb = table.AddObjectRow(0, table.Rows.Count, 
                    new object[]{"CITY:", styleSimple,
								    client_.getString("r_city"), styleData,
								    " ", "", 
								    "STATE:", styleSimple,
								    client_.getString("r_state"), styleData,
								    "  ZIP:", styleSimple,
								    client_.getString("r_zip"), styleData,
								    " ", "", 
								    "COUNTY:", styleSimple,
								    client_.RealCountyName, styleData,
								    " ", ""}, 
                    e.Graphics);
                // Columns 2, 6 and 9 (the spacer after the city, the ZIP value and the county
                // value) keep their unfitted width.
                for (int i = 0; i < tb.Columns.Count; i++)
                {
                    switch (i)
                    {
                        case 2:
                        case 6:
                        case 9:
                            break;

                        default:
                            tb.Columns[i].AdjustWidthByCell(0, e.Graphics);
                            break;
                    }
                }
                //--------------------------------------------------
                tb = table.AddObjectRow(0, table.Rows.Count,
                    new object[]{"PHONE#:", styleSimple,
								    client_.getString("Phone1"), styleData,
								    " ", "",
								    client_.getString("Phone2"), styleData, 
								    " ", ""},
                                    e.Graphics);

                //--------------------------------------------------

                cells = new string[]{"DATE OF BIRTH:", DTime.ToMMddyyyy(client_.getDate("DBirth"), "/"), " ", 
								      "SSN:", client_.SSNReport, 
								      "MEDICAID #", client_.Medicaid, " ", 
								      "MEDICARE #", client_.getString("Medicare")};

                // Ten entries fill a 5-column grid in two rows: DOB and SSN in row 0, Medicaid and
                // Medicare in row 1. Example: entry 8 lands at column 8 % 5 = 3, row 8 / 5 = 1,
                // which is the MEDICARE # label.
                tb = table.AddTable(0, 5, 2);
                tb.Width = table.Width;
                for (int i=0; i<cells.Length; i++)
                {
                    int col = i % tb.Columns.Count;
                    int row = i / tb.Columns.Count;

                    // With five columns only columns 1 and 4 carry values, so those two get the
                    // data style and the col 7 test never matches.
                    tb.Add(col, row, cells[i], ((col==1) || (col==4) || (col==7)) ? styleData : styleSimple);
                    tb.Columns[col].AdjustWidthByCell(row, e.Graphics);
                }

                // Spacer column 2 gets a fixed width after fitting, which overrides its fitted
                // size.
                tb.Columns[2].Width = 1;

                tb = table.AddObjectRow(0, table.Rows.Count,
                    new object[]{" ", ""},
                    e.Graphics);
                tb.bottomBorderWidth = 0.01f;

                //--------------------------------------------------

                tb = table.AddObjectRow(0, table.Rows.Count,
                    new object[]{"PHYSICIAN'S  NAME:", styleSimple,
								    client_.getValue("Doctor.Name"), styleData,
								    " ", "",
								    "UPIN #", styleSimple,
								    client_.getValue("Doctor.Upin"), styleData,
								    " ", ""},
                                    e.Graphics);

                // Physician values are read through dotted paths on the client. Spacer columns 2
                // and 5 stay unfitted.
                for (int i = 0; i < tb.Columns.Count; i++)
                    if ((i != 2) && (i != 5)) tb.Columns[i].AdjustWidthByCell(0, e.Graphics);

                tb = table.AddObjectRow(0, table.Rows.Count,
                    new object[]{"ADDRESS:", styleSimple,
								    client_.getValue("Doctor.Address"), styleData,
								    " ", ""}, 
                                    e.Graphics);

                tb.Columns[0].AdjustWidthByCell(0, e.Graphics);
                tb.Columns[1].AdjustWidthByCell(0, e.Graphics);

                // Number and extension are joined with a space, so an empty extension leaves a
                // trailing space.
                tb = table.AddObjectRow(0, table.Rows.Count,
                    new object[]{"PHONE:", styleSimple,
								    client_.getValue("Doctor.Phone") + " " + client_.getValue("Doctor.PhoneExt"), styleData,
								    " ", "",
								    "FAX:", styleSimple,
								    client_.getValue("Doctor.Fax") + " " + client_.getValue("Doctor.FaxExt"), styleData,
								    " ", ""},
                                    e.Graphics);
                // Columns 2 and 5, the blank spacers, stay unfitted.
                for (int i = 0; i < tb.Columns.Count; i++)
                    if ((i != 2) && (i != 5)) tb.Columns[i].AdjustWidthByCell(0, e.Graphics);

                tb = table.AddObjectRow(0, table.Rows.Count, 
                    new object[]{" ", ""},
                    e.Graphics);
                tb.bottomBorderWidth = 0.01f;

                //--------------------------------------------------
                PharmacyOld pharmacy = PharmacyOld.Find(client_.getUInt("Pharmacy"));
                // The pharmacy is looked up by the client's stored id. When none is found, all
                // three strings are empty; otherwise phone and fax are the number, a space and the
                // extension.
                string pharmacyName = pharmacy == null ? "" : pharmacy.getString("Name");
                string pharmacyPhone = pharmacy == null ? "" : pharmacy.getString("Phone") + " " + pharmacy.getString("PhoneExt");
                string pharmacyFax = pharmacy == null ? "" : pharmacy.getString("Fax") + " " + pharmacy.getString("FaxExt");

                tb = table.AddObjectRow(0, table.Rows.Count,
                    new object[]{"PHARMACY'S NAME:", styleSimple,
								    pharmacyName, styleData,
								    " ", ""},
                                    e.Graphics);

                tb.Columns[0].AdjustWidthByCell(0, e.Graphics);
                tb.Columns[1].AdjustWidthByCell(0, e.Graphics);

                tb = table.AddObjectRow(0, table.Rows.Count,
                    new object[]{"PHONE:", styleSimple,
								    pharmacyPhone, styleData,
								    " ", "",
								    "FAX:", styleSimple,
								    pharmacyFax, styleData,
								    " ", ""},
                                    e.Graphics);
                for (int i = 0; i < tb.Columns.Count; i++)
                    if ((i != 2) && (i != 5)) tb.Columns[i].AdjustWidthByCell(0, e.Graphics);

                //--------------------------------------------------
                List<string> arr = new List<string>();

                // An id of 0 marks an unassigned nurse and is skipped. Assigned names are joined
                // with ", ", which gives an empty value when neither nurse is set.
                uint nurse0 = client_.getUInt("Nurse", 0);
                uint nurse1 = client_.getUInt("Nurse1", 0);

                if (nurse0 != 0) arr.Add(Nurse.FindName(nurse0));
                if (nurse1 != 0) arr.Add(Nurse.FindName(nurse1));

                tb = table.AddObjectRow(0, table.Rows.Count,
                    new object[]{"SUPERVISING RN'S NAME:", styleSimple,
								    string.Join(", ", arr.ToArray()), styleData,
								    " ", ""},
                                    e.Graphics);

                tb.Columns[0].AdjustWidthByCell(0, e.Graphics);
                tb.Columns[1].AdjustWidthByCell(0, e.Graphics);
                //--------------------------------------------------
                string hosp1 = DataModel.DictItem.FindName(client_.getUInt("Hospital1"), Hospital.Items);
                string hosp2 = DataModel.DictItem.FindName(client_.getUInt("Hospital2"), Hospital.Items);
                string hospitals = hosp1 + ", " + hosp2;
                // Joining and then trimming commas and spaces drops an empty name. "A" and "" give
                // "A, " and then "A"; "" and "B" give ", B" and then "B"; two empty names give "".
                // A null name also joins as empty.
                hospitals = hospitals.Trim(new char[] { ',', ' ' });

                tb = table.AddObjectRow(0, table.Rows.Count,
                    new object[]{"HOSPITAL PREFERENCE:", styleSimple,
								    hospitals, styleData,
								    " ", ""},
                                    e.Graphics);

                tb.Columns[0].AdjustWidthByCell(0, e.Graphics);
                tb.Columns[1].AdjustWidthByCell(0, e.Graphics);
                table.Add(0, " ", "");
                //--------------------------------------------------
                tb = table.AddObjectRow(0, table.Rows.Count,
                    new object[]{"ALLERGIES:", styleSimple,
								    client_.getString("allergies"), styleData,
								    " ", ""},
                                    e.Graphics);

                tb.Columns[0].AdjustWidthByCell(0, e.Graphics);
                tb.Columns[1].AdjustWidthByCell(0, e.Graphics);

                table.Add(0, " ", "");
                //--------------------------------------------------
                tb = table.AddObjectRow(0, table.Rows.Count,
                    new object[]{"ADVANCE DIRECTIVES:     ", styleSimple,
								    "     ", "",
								      client_.getUInt("AdvanceDirectives") == 1,
								      styleSimple, "  Yes    ", styleSimple,
								      client_.getUInt("AdvanceDirectives") == 2,
								      styleSimple, "  No    ", styleSimple,
								      " ", "",
								    "LIVING WILL:       ", styleSimple,
								    "     ", "",
								    client_.getUInt("LivingWill") == 1,
								    styleSimple, "  Yes   ", styleSimple,
								    client_.getUInt("LivingWill") == 2,
								    styleSimple, "  No   ", styleSimple,
								    " ", ""},
                e.Graphics);
                // The bool entries mark Yes for a stored value of 1 and No for 2; any other value
                // leaves both false. Columns 6 and 13, the trailing blank separators, stay
                // unfitted.
                for (int i = 0; i < tb.Columns.Count; i++)
                    if ((i != 6) && (i != 13)) tb.Columns[i].AdjustWidthByCell(0, e.Graphics);

                //----------------------------------------------

                table.Add(0, " ", "");
                //------------------------------------------

                table.Add(0, " ", "");
                //-----------------------------------------
                table.Add(0, "CLIENT EMERGENCY CONTACTS", styleTitle1);
                table.Add(0, " ", "");

                //-------------------------------------

                cells = new string[]{"NAME:", client_.getString("EmName1"), " ",
					                  "RELATIONSHIP:", client_.getString("EmRel1"), 
					                  "PHONE# (H)    ", client_.getString("EmPhone1H"), " ", 
					                  "(W)", client_.getString("EmPhone1W"), 

					                  "NAME:",client_.getString("EmName2"), " ", 
					                  "RELATIONSHIP:", client_.getString("EmRel2"), 
					                  "PHONE# (H)    " , client_.getString("EmPhone2H"), " ", 
					                  "(W)", client_.getString("EmPhone2W"), " ", 
					                  "" };

                // Twenty-two entries fill a 5-column grid row by row. Each contact takes a
                // NAME/RELATIONSHIP row and a home/work phone row, and the last two entries spill
                // into a fifth row.
                tb = table.AddTable(0, 5, 4);
                tb.Width = table.Width;
                for (int i=0; i<cells.Length; i++)
                {
                    int col = i % tb.Columns.Count;
                    int row = i / tb.Columns.Count;
                    string s = ((col==1) || (col==4) || (col==7)) ? styleData : styleSimple;
                    // Odd rows are the phone rows, where column 3 holds the "(W)" label, so that
                    // label is centered. Example: entry 8 lands at column 3, row 1.
                    if (col == 3 && row % 2 == 1) s += ";align:center";
                    tb.Add(col, row,	cells[i],	s);
                    tb.Columns[col].AdjustWidthByCell(row, e.Graphics);
                }

                // Spacer column 2 gets a fixed width after fitting.
                tb.Columns[2].Width = 1;

                table.Add(0, " ", "");

                table.AddObjectRow(0, table.Rows.Count,
                    new object[]{"INFORMATION UPDATES/REVIEWS:", styleData + ";align:center"}, e.Graphics);
                table.AddObjectRow(0, table.Rows.Count,
                    new object[]{"_______________", styleData,
								    "_______________", styleData,
								    "_______________", styleData,
								    "_______________", styleData},
                                    e.Graphics);

                table.Print(e.Graphics, ref bounds);
                // Requests another call, which takes the page-2 branch.
                e.HasMorePages = true;
            }
            else if (currentPage_ == 2)
            {
                table.Add(0, "CLIENT'S DIAGNOSES", styleTitle1);
                table.Add(0, " ", "");
                table.Add(0, " ", "");

                // Each diagnosis pair prints its key in the data style and its value uppercased.
                List<KeyValuePair<string, string>> arrICD = client_.ICDCodes(dt_, true);

                foreach (KeyValuePair<string, string> d in arrICD)
                {
                    table.AddObjectRow(0, table.Rows.Count,
                        new object[]{
								        d.Key, styleData,
								        d.Value.ToUpper(), styleSimple},
                                        e.Graphics, true);
                }

                // Notes come from the CCP record active on the report date. When none is active,
                // the last CCP item in the profile is used instead, and when there are none at all
                // both notes print empty.
                Client.CCP ccp = client_.Profile.FirstActiveOnDate(dt_, typeof(Client.CCP)) as Client.CCP;
                if (ccp == null)
                {
                    List<DataItem> items = client_.Profile.GetItems(typeof(Client.CCP));
                    // items.Last() is reached only for a non-empty list. If that item is not a
                    // Client.CCP, the cast gives null.
                    ccp = items.Count == 0 ? null : items.Last() as Client.CCP;
                }

                string smi = ccp != null ? ccp.getString("smi") : "";
                string symp = ccp != null ? ccp.getString("symp") : "";

                table.Add(0, " ", "");
                table.Add(0, " ", "");

                tb = table.AddObjectRow(0, table.Rows.Count,
                    new object[] {"SPECIFIC MEDICAL INFORMATION:", styleTitle1}, e.Graphics);

                table.Add(0, " ", "");

                // Free-text block: the row is stretched to full table width before its height is
                // fitted to the text, so long notes get the height they need within the page
                // width. The bottom border underlines the block.
                tb = table.AddObjectRow(0, table.Rows.Count, new object[] { smi, styleSimple }, e.Graphics);
                tb.Width = table.Width;
                tb.Columns[0].Width = table.Width;
                tb.Rows[0].AdjustHeightByCell(0, e.Graphics);
                tb.GetCell(0, 0).bottomBorderWidth = 0.01f;

                table.Add(0, " ", "");

                tb = table.AddObjectRow(0, table.Rows.Count,
                    new object[] {"SYMPTOMS from SOURCE/CCSP assessment:", styleTitle1}, e.Graphics);

                table.Add(0, " ", "");

                // Same full-width, height-fitted block, here for the symptoms text.
                tb = table.AddObjectRow(0, table.Rows.Count,
                    new object[] { symp, styleSimple }, e.Graphics);
                tb.Width = table.Width;
                tb.Columns[0].Width = table.Width;
                tb.Rows[0].AdjustHeightByCell(0, e.Graphics);
                tb.GetCell(0, 0).bottomBorderWidth = 0.01f;

                // Spacer lines push the review row lower on the page.
                table.Add(0, " ", "");
                table.Add(0, " ", "");
                table.Add(0, " ", "");
                table.Add(0, " ", "");
                table.Add(0, " ", "");
                table.Add(0, " ", "");
                table.Add(0, " ", "");

                RepTable.Table tb1 = table.AddObjectRow(0, table.Rows.Count,
                    new object[]{"INFORMATION UPDATES/REVIEWS:", styleData + ";align:center"}, e.Graphics);
                RepTable.Table tb2 = table.AddObjectRow(0, table.Rows.Count,
                    new object[]{"_______________", styleData,
								    "_______________", styleData,
								    "_______________", styleData,
								    "_______________", styleData},
                e.Graphics);

                // The two review rows have their row sizes adjusted against the page graphics
                // before the single Print call.
                tb1.AdjustRows(e.Graphics);
                tb2.AdjustRows(e.Graphics);
                // Nothing here sets HasMorePages, so printing stops after this page.
                table.Print(e.Graphics, ref bounds);
            }
        }
    }
}
