/*
 * Lists active clients grouped by program and, within each program, by case manager, and writes
 * the list to a new Excel workbook. PreloadData flattens the grouping into records_. There, a
 * one-item record is a program heading and a two-item record is a client name with its case
 * manager name. Export relies on that shape to lay out the rows and to number the clients within
 * each program.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RepTable;
using System.Data;
using Sql;

namespace Reports
{
  public class ClientsByCM : PrintReport
  {
    //parameters
    List<List<string>> records_ = new List<List<string>>();

    //style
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

    public ClientsByCM () : base("Clients by Case Managers")
    {
      ExternalExport = true;
    }

    public override bool PreloadData(IDbConnection conn)
    {
      records_.Clear();
      // The outer key is the program id and the inner key the case manager id. SortedDictionary
      // makes both levels enumerate in ascending id order, so program 0 and case manager 0 come
      // first.
      SortedDictionary<uint, SortedDictionary<uint, BaseObject<Client>.List_t>> d = 
        new SortedDictionary<uint, SortedDictionary<uint, BaseObject<Client>.List_t>>();
      BaseObject<Client>.List_t clients = Client.ActiveClients();
      foreach (Client cl in clients)
      {
        // Clients with no case manager are grouped under id 0.
        uint cm = (cl.CaseManager == null ? 0 : cl.CaseManager.Id);
        uint p = cl.Program();
        string pname = cl.ProgramName();
        if (!d.ContainsKey(p))
          d[p] = new SortedDictionary<uint, BaseObject<Client>.List_t>();
        if(!d[p].ContainsKey( cm))
          d[p][cm] = new BaseObject<Client>.List_t();
        d[p][cm].Add(cl);
      }
      foreach (uint p in d.Keys)
      {
        List<string> r = new List<string>();
        // Program id 0 gets the heading Unknown instead of an alias lookup.
        r.Add(p == 0 ? "Unknown" : Client.ProgramItem.GetAlias(p));
        records_.Add(r);
        foreach (uint cm in d[p].Keys)
        {
          string cmName = CaseManager.FindName(cm);
          // Within one case manager, clients appear in the order returned by NameOrdered.
          BaseObject<Client>.List_t cc = Client.NameOrdered(d[p][cm].ToArray());
          foreach (Client cl in cc)
          {
            r = new List<string>();
            r.Add(cl.FullName);
            r.Add(cmName);
            records_.Add(r);
          }
        }
      }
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

      excelWorkSheet.get_Range("A1", "C1").Font.Bold = true;
      // Setting columns A to C to the text format keeps Excel from converting values that look
      // like numbers or dates.
      excelWorkSheet.get_Range("A1", "C1").EntireColumn.NumberFormat = "@";
      excelWorkSheet.Cells[1, 1] = "";
      excelWorkSheet.Cells[1, 2] = "Provider\\Client";
      excelWorkSheet.Cells[1, 3] = "Case Manager";

      // Counts clients within the current program and resets at each heading. For example, records
      // Program A, two clients, Program B, one client give numbers 1 and 2 on sheet rows 3 and 4,
      // then 1 again on row 6.
      int childNumber = 0;
      for (int i = 0; i < records_.Count; ++i)
      {
        List<string> r = records_[i];
        if (r.Count == 1)
        {
          childNumber = 0;
          // Program headings go in column B, which is also the client name column, with column A
          // left empty.
          excelWorkSheet.Cells[i + 2, 2] = " " + r[0] + " ";
        }
        else
        { childNumber++;
          excelWorkSheet.Cells[i + 2, 1] = " " + childNumber + " ";
          excelWorkSheet.Cells[i + 2, 2] = " " + r[0] + " ";
          excelWorkSheet.Cells[i + 2, 3] = " " + r[1] + " ";
        }
      }

      // Column widths are fitted after all rows are written, so the longest entry sets each width.
      excelWorkSheet.get_Range("A1", "C1").EntireColumn.AutoFit();

    }


  }
}
