/*
 * Writes all active clients, ordered by name, to a new visible Excel workbook. Each client gets
 * one row holding a number, name, Medicaid number, enrollment date, phone and real address.
 * PreloadData prepares clients_, and Export writes one sheet row per entry, below a header row.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using RepTable;
using System.Data;
using Sql;

namespace Reports
{
  public class ClientsExcel : PrintReport
  {
    BaseObject<Client>.List_t clients_ = new BaseObject<Client>.List_t();

    string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
    string style = "fontFamily:Arial;fontSize:10";
    string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
    string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
    string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
    string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
    System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Brushes.Black, 0.01f);

    //state
    int currentClient = 0;
    float rowHeight = 0.2f;
    float sepWidth = 0.3f;

    public ClientsExcel() : base("Clients in Excel")
    {
      ExternalExport = true;
    }

    public override bool PreloadData(IDbConnection conn)
    {
      BaseObject<Client>.List_t clients = Client.ActiveClients();
      // clients_ is replaced rather than appended to, so repeated preloads do not build up.
      clients_ = Client.NameOrdered (clients.ToArray());
      return true;
    }

    public override void PrintPage(System.Drawing.Printing.PrintPageEventArgs e)
    {
    }

    public override void Export()
    {
      //Export to EXCEL
      Microsoft.Office.Interop.Excel.Application excelApp = null;
      Microsoft.Office.Interop.Excel.Workbook excelWorkBook = null;
      Microsoft.Office.Interop.Excel.Worksheet excelWorkSheet = null;
      Microsoft.Office.Interop.Excel.Range excelCell = null;

      excelApp = new Microsoft.Office.Interop.Excel.Application();
      excelApp.Visible = true;
      excelWorkBook = excelApp.Workbooks.Add(System.Reflection.Missing.Value);
      excelWorkSheet = (Microsoft.Office.Interop.Excel.Worksheet)excelWorkBook.ActiveSheet;

      excelWorkSheet.get_Range("A1", "K1").Font.Bold = true;
      // Columns A through K are set to the text format before any values are written, so entries
      // such as Medicaid numbers and dates stay as written rather than being converted.
      excelWorkSheet.get_Range("A1", "K1").EntireColumn.NumberFormat = "@";
      excelWorkSheet.Cells[1, 1] = "";
      excelWorkSheet.Cells[1, 2] = "Name";
      excelWorkSheet.Cells[1, 3] = "Medicaid\nNumber";
      excelWorkSheet.Cells[1, 4] = "Enrolled";
      excelWorkSheet.Cells[1, 5] = "Phone";
      excelWorkSheet.Cells[1, 6] = "Real Address";

      for (int i = 0; i < clients_.Count; ++i )
      {
        Client cl = clients_[i];
        // Sheet row i + 2 holds client i, since row 1 is the header; the first column numbers
        // clients from 1.
        excelWorkSheet.Cells[i + 2, 1] = " " + (i + 1) + " ";
        excelWorkSheet.Cells[i + 2, 2] = " " + cl.FullName + " ";
        excelWorkSheet.Cells[i + 2, 3] = " " + cl.Medicaid + " ";
        // The enrollment date is taken as of the current time, not a filter date.
        DTime d = cl.EnrollDate(DateTime.Now, true);
        excelWorkSheet.Cells[i + 2, 4] = " " + DTime.ToMMddyyyy(d, "/") + " ";
        // Trimming strips separators and dashes from the ends, so an empty
        // phone leaves no stray ", ".
        string phone = (cl.getString("Phone1") + ", " + cl.getString("Phone2")).Trim( new char[]{',',' ','-'});
        excelWorkSheet.Cells[i + 2, 5] = " " + phone + " ";
        excelWorkSheet.Cells[i + 2, 6] = " " + cl.FullRealAddress + " ";
      }

      // Column widths are fitted once all rows are in place.
      excelWorkSheet.get_Range("A1", "K1").EntireColumn.AutoFit();

    }


  }
}
