/*
 * Lays out a one-page client information sheet. Each PrintPage call builds one outer
 * RepTable.Table and prints it in a single pass. Sections are added top to bottom: agency header,
 * dates and name grid, address, phones and identifiers, demographics, program and case manager,
 * payor sources, and a review sign-off row. Values come from the Client given to the constructor,
 * and the admission, discharge and program entries are resolved on the stored report date. Column
 * widths are fitted to measured text through e.Graphics, so each fit must follow the cells it
 * measures.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;

using Sql;
using Reports;
using RepTable;
using Common;

namespace Reports
{
	/// <summary>
	/// Summary description for ClientInformation.
	/// </summary>
	public class ClientInformation : PrintReport
	{
		/// <summary>
		/// Report date used for the admission date, discharge date and program name. Age is taken
		/// on the current clock instead.
		/// </summary>
		private DateTime dt_;
		private Client client_ = null;

		private string style10    = "fontSize:10"; 
		private string style10Bold = "fontSize:10;fontStyle:bold,italic";
		private string styleTitle = "fontName:Arial;fontSize:12;fontStyle:bold,italic";
        private string styleTitle1 = "fontName:Arial;fontSize:14;fontStyle:bold";
		private string styleAddress = "fontName:Arial;fontSize:10;fontStyle:bold,italic";
		private string styleSimple = "fontName:Arial;fontSize:10";
		private string styleData = "fontName:Arial;fontSize:12;fontStyle:bold,italic";

		/// <summary>
		/// Vertical position that Rec builds on; nothing in this class changes it.
		/// </summary>
		private float y = 0;
		/// <summary>
		/// Thin black outline for the check box that PrintBool draws.
		/// </summary>
		private Pen pen = new Pen(Brushes.Black, 0.01f);
		private float dy = 0.1f;


		public ClientInformation(Client c, DateTime date)
		{
			dt_=date;
			client_ = c;
		}

		/// <summary>
		/// Builds a box that starts x in from the page's left edge at the current y and is as tall
		/// as the whole page, so text placed in it is bounded only by width.
		/// </summary>
		private RectangleF Rec(float x, float width)
		{
			return new RectangleF(page.Left + x,y,width, page.Height);
		}

		/// <summary>
		/// Same box, with the full page width as its width.
		/// </summary>
		private RectangleF Rec(float x)
		{
			return Rec(x, page.Width);
		}

		/// <summary>
		/// Adds every section to one outer table anchored at the page's top-left with no margin,
		/// then draws it once at the end. This method never sets e.HasMorePages.
		/// </summary>
		public override void PrintPage(PrintPageEventArgs e)
		{
			RepTable.Table table = new RepTable.Table();
			table.Location = new PointF(page.Left, page.Top);
			table.Width = page.Width;
			table.margin = 0;
			RectangleF bounds = new RectangleF();

			RepTable.Table tb;
			RepTable.Table t;
			string[] cells;

			// Header block of 2 columns and 4 rows: the agency name sits in column 0 and spans all
			// four rows, while the address, city line, phone and fax stack in column 1.
			tb = table.AddTable(0, 2, 4);
			tb.Width = table.Width;
			tb.Add(0, 0, Company.Name.ToUpper(), styleTitle);
			tb.Add(1, 0, Company.Address, styleAddress);
			tb.Add(1, 1, Company.City + ", " + Company.State + " " + Company.Zip, styleAddress);
			tb.Add(1, 2, "Phone: " + Company.Phone, styleAddress);
			tb.Add(1, 3, "Fax: " + Company.Fax, styleAddress);

			// Column 1 is fitted to each header row in turn, so it ends as wide as the widest of
			// the four lines. Every header row gets a fixed height of 0.25.
			for (int r = 0; r < tb.Rows.Count; r++)
			{
				tb.Columns[1].AdjustWidthByCell(r, e.Graphics);
				tb.Rows[r].Height = 0.25f;
			}
			tb.GetCell(0, 0).RowSpan = 4;

			//-----------------------------------------
			table.Add(0, "CLIENT INFORMATION", styleTitle1);
			table.Add(0, " ", "");
			
			// Twenty-four entries fill an 8-column grid row by row, giving three rows of labels,
			// values and blank spacers. Example: entry 17 lands at column 17 % 8 = 1, row 17 / 8 =
			// 2, which is the last name.
			cells = new string[]{"REFERRAL DATE:", DTime.ToMMddyyyy(client_.getDate("DReferral"), "/"), " ", 
								  "CONTACT DATE:", DTime.ToMMddyyyy(client_.getDate("DContact"), "/"), " ",
								  " ", " ", 
								  "ADMISSION DATE:", DTime.ToMMddyyyy(client_.EnrollDate(dt_, true), "/"), " ", 
								  "DISCHARGE DATE:", DTime.ToMMddyyyy(client_.DischargeDate(dt_, true), "/"), " ", 
								  " ", " ", 
								  "LAST NAME:", client_.LastName, " ", 
								  "FIRST NAME", client_.FirstName, " ",
								  "MI:", client_.getString("MidName")};

			tb = table.AddTable(0, 8, 4);
			tb.Width = table.Width;
			for (int i=0; i<cells.Length; i++)
			{
				int col = i % tb.Columns.Count;
				int row = i / tb.Columns.Count;

				// Columns 1, 4 and 7 hold values and get the bold italic data style. Fitting after
				// every cell leaves each column as wide as its widest entry so far.
				tb.Add(col, row, cells[i], ((col==1) || (col==4) || (col==7)) ? styleData : styleSimple);
				tb.Columns[col].AdjustWidthByCell(row, e.Graphics);
			}
			// Row 3 is one cell spanning all eight columns, shrunk to 0.03 high with a bottom
			// border, which draws a thin rule under the name line.
			tb.Add(0, 3, " ", "");
			tb.GetCell(0, 3).ColSpan = tb.Columns.Count;

			// The spacer columns get fixed widths after the fit loop, which overrides the widths
			// fitted to their blanks.
			tb.Columns[2].Width = 1;
			tb.Columns[5].Width = 0.5f;

			tb.Rows[3].Height = 0.03f;
			tb.GetCell(0, 3).bottomBorderWidth = 0.01f;

			//--------------------------------------------------
			table.Add(0, " ", "");
			// Entries alternate value and style, and each pair becomes one column of a one-row
			// table appended below the existing rows.
			tb = table.AddObjectRow(0, table.Rows.Count, 
				new object[]{"ADDRESS:", styleSimple,
								client_.getString("r_address"), styleData,
								" ", "", 
								"APT#", styleSimple,
								client_.getString("r_room"), styleData}, 
								e.Graphics);
			// Column 2, the blank spacer between the street and APT#, is left unfitted.
			for (int i=0; i<tb.Columns.Count; i++)
				if (i!=2) tb.Columns[i].AdjustWidthByCell(0, e.Graphics);
			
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
			// Columns 2, 6 and 9 (the spacer after the city, the ZIP value and the county value)
			// keep their unfitted width; every other column is fitted to its text.
			for (int i=0; i<tb.Columns.Count; i++)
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
			t = table.AddTable(0, 6, 2);
			t.Width = table.Width;
			t.Add(0, 0, "PHONE:", styleSimple);
			t.Add(0, 1, "PHONE:", styleSimple);
			t.Add(3, 0, "DOB:", styleSimple);
			t.Add(3, 1, "SSN:", styleSimple);
			
			t.Add(1, 0, client_.getString("Phone1"), styleData);
			t.Add(1, 1, client_.getString("Phone2"), styleData);
			t.Add(4, 0, DTime.ToMMddyyyy(client_.getDate("DBirth"), "/"), styleData);
			t.Add(4, 1, client_.SSNReport, styleData);
			
			// Value columns are fitted to both rows because the two phones, and the DOB and SSN,
			// can differ in length. Label columns are fitted on row 0 only.
			t.Columns[0].AdjustWidthByCell(0, e.Graphics);
			t.Columns[3].AdjustWidthByCell(0, e.Graphics);
			t.Columns[1].AdjustWidthByCell(0, e.Graphics);
			t.Columns[1].AdjustWidthByCell(1, e.Graphics);
			t.Columns[4].AdjustWidthByCell(0, e.Graphics);
			t.Columns[4].AdjustWidthByCell(1, e.Graphics);

			//-----------------------------------------
			tb = table.AddObjectRow(0, table.Rows.Count, new object[]{" ", ""}, e.Graphics);
			tb.bottomBorderWidth = 0.01f;
			table.Add(0, " ", "");	
			
			// The two bool entries are the Male and Female boxes: Sex 1 sets the first, 2 sets the
			// second, and any other value leaves both false.
			tb = table.AddObjectRow(0, table.Rows.Count, 
				new object[]{
								"AGE: ", styleSimple,
								client_.AgeOnDate(DateTime.Now).ToString(), styleData,
								"  ", "",
								"   MARITAL STATUS: ", styleSimple,
								client_.MaritalName, styleData,
								" ", "",
								"   SEX: ", styleSimple,
								client_.getUInt("Sex") == 1, styleSimple, " Male", styleSimple, " ", "",
								client_.getUInt("Sex") == 2, styleSimple, " Female", styleSimple, " ", "",
								"  RACE: ", styleSimple,
								client_.RaceName, styleData},
								e.Graphics);
			for (int i=0; i<tb.Columns.Count; i++)
				tb.Columns[i].AdjustWidthByCell(0, e.Graphics);

			//-----------------------------------------
			tb = table.AddObjectRow(0, table.Rows.Count, new object[]{" ", ""},e.Graphics);
			tb.bottomBorderWidth = 0.01f;
			table.Add(0, " ", "");

			// Columns 1 and 2 of this 3-by-3 block hold the PROGRAM label and value. Column 0
			// receives the case manager rows below.
			t = table.AddTable(0, 3, 3);
			t.Width = table.Width;
			t.Add(1, 0, "PROGRAM:", styleSimple);
			t.Add(2, 0, client_.ProgramName(dt_), styleData);
			t.Add(1, 1, " ", styleSimple);
			t.Add(2, 1, " ", styleSimple);
			t.Add(1, 2, " ", styleSimple);
			t.Add(2, 2, " ", styleSimple);

			t.Columns[1].AdjustWidthByCell(0, e.Graphics);
			t.Columns[2].AdjustWidthByCell(0, e.Graphics);

			CaseManager caseManager = client_.CaseManager;
			// The case manager name row and the phone/fax row nest into column 0, rows 0 and 1, of
			// this block. With no case manager, every value is a single space.
			tb = t.AddObjectRow(0, 0,
				new object[]{"CASE MANAGER NAME:", styleSimple, caseManager != null ? caseManager.getString("Name") : " ", styleData, " ", ""}, e.Graphics);
			for (int i=0; i<tb.Columns.Count; i++)
			{
				if (i!=2) tb.Columns[i].AdjustWidthByCell(0, e.Graphics);
			}	

			// The extension is appended only when it is non-empty. Example: phone 555-0100 with
			// extension 12 prints as "555-0100 (ext. 12)".
			string x = (caseManager != null ? caseManager.Phone : " ");
			if (caseManager != null && caseManager.PhoneExt.Length > 0) x += " (ext. " + caseManager.PhoneExt + ")";

			tb = t.AddObjectRow(0, 1,
				new object[] {"PHONE:", styleSimple, x, styleData, " ", "", "         FAX: ", styleSimple, caseManager != null ? caseManager.Fax: " ", styleData},
				e.Graphics);
			for (int i=0; i<tb.Columns.Count; i++)
			{
				tb.Columns[i].AdjustWidthByCell(0, e.Graphics);
			}

			table.Add(0, " ", "");
			table.Add(0, " ", "");
			
			table.Add(0, "PRIMARY PAYOR SOURCE", styleTitle1);
			table.Add(0, " ", "");

			// Payor grid: row 0 holds the Medicare number plus Part A–D boxes in columns 4, 6, 8
			// and 10; row 1 holds the Medicaid number plus Private Pay and Indigent boxes in
			// columns 4 and 8.
			t = table.AddTable(0, 9, 2);
			t.Width = table.Width;
			t.Add(0, 0, "MEDICARE #", styleSimple);
			t.Add(3, 0, "PART \"A\"", styleSimple);
			t.Add(5, 0, "    PART \"B\"", styleSimple);
			t.Add(7, 0, "    PART \"C\"   ", styleSimple);
			t.Add(9, 0, "    PART \"D\"   ", styleSimple);
			
			t.Add(0, 1, "MEDICAID #", styleSimple);
			t.Add(3, 1, "PRIVATE PAY        ", styleSimple);
			t.Add(5, 1, " ", styleSimple);
			t.Add(7, 1, "    INDIGENT", styleSimple);
			
			t.Add(1, 0, client_.getString("Medicare"), styleData);
			t.Add(4, 0, client_.getBool("MedicaidA"), styleSimple);
			t.Add(6, 0, client_.getBool("MedicaidB"), styleSimple);
			t.Add(8, 0, client_.getBool("MedicaidC"), styleSimple);
			t.Add(10, 0, client_.getBool("MedicaidD"), styleSimple);

			t.Add(1, 1, client_.Medicaid, styleData);
			t.Add(4, 1, client_.getBool("PrivatePay"), styleSimple);
			t.Add(8, 1, client_.getBool("Indigent"), styleSimple);


			// Every column except spacer column 2 is fitted to both rows.
			for (int i=0; i<t.Columns.Count; i++)
			{
				if (i!=2) t.Columns[i].AdjustWidthByCell (0, e.Graphics);
				if (i!=2) t.Columns[i].AdjustWidthByCell (1, e.Graphics);
			}

			tb = table.AddObjectRow(0, table.Rows.Count, 
				new object[]{"PRIVATE INSURANCE:", styleSimple,
								client_.getString("PrivateInsurance"), styleData,
								" ", ""}, 
								e.Graphics);
			for (int i=0; i<tb.Columns.Count; i++)
				tb.Columns[i].AdjustWidthByCell(0, e.Graphics);

			// Blank lines push the review row down the page.
			table.Add(0, " ", "");
			table.Add(0, " ", "");
			table.Add(0, " ", "");
			table.Add(0, " ", "");
			table.Add(0, " ", "");
			table.Add(0, " ", "");

			table.AddObjectRow(0, table.Rows.Count, 
				new object[]{"INFORMATION UPDATES/REVIEWS:", styleData + ";align:center"}, e.Graphics);
			// Four underscore blanks leave room for review sign-offs.
			table.AddObjectRow(0, table.Rows.Count, 
				new object[]{"_______________", styleData,
								"_______________", styleData,
								"_______________", styleData,
								"_______________", styleData}, 
				e.Graphics);

			// Nothing is drawn until this call renders the complete table.
			table.Print(e.Graphics, ref bounds);
		}


		/// <summary>
		/// Writes a client field at rec in bold italic; string.Format turns a null value into an
		/// empty string.
		/// </summary>
		private void PrintStringMember(PrintPageEventArgs e, string member, RectangleF rec, ref SizeF size)
		{
			string s = string.Format("{0}", client_.get(member));
			PrintString (e, s, style10Bold, rec, ref size);
		}

		/// <summary>
		/// Writes a client date field as MM/dd/yyyy. A value that is not a DTime reaches the
		/// formatter as null.
		/// </summary>
		private void PrintDateMember(PrintPageEventArgs e, string member, RectangleF rec, ref SizeF size)
		{
			DTime d = client_.get(member) as DTime;
			string s = DTime.ToMMddyyyy(d, "/");
			PrintString (e, s, style10Bold, rec,ref size);
		}		

		/// <summary>
		/// Draws a check box at rec's top-left: a square whose side equals the height of a bold
		/// "V", with the "V" inside when check is true. The square is reported back as the printed
		/// size through size.
		/// </summary>
		private void PrintBool(PrintPageEventArgs e, bool check, RectangleF rec, ref SizeF size)
		{
			string s = check ? "V" : " ";
			SizeF size1 = GetSize(e, "V", style10Bold);
			PrintString (e, s, check ? style10Bold : style10 , rec, ref size);
			e.Graphics.DrawRectangle (pen, rec.X, rec.Y, size1.Height, size1.Height);
			size.Height = size1.Height;
			size.Width  = size1.Height;
		}
	}
}
