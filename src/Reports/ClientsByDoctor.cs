/*
 * Prints the active clients assigned to the doctor chosen in the shared Filter on the chosen day,
 * as a numbered, paged list of names. PreloadData copies the day, doctor id and doctor text from
 * Filter and keeps only matching clients in clients_. PrintPage uses the same fields for its title
 * and advances currentClient across pages.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using RepTable;
using System.Data;
using Sql;

namespace Reports
{
  public class ClientsByDoctor : PrintReport
  {
    //parameters
    DateTime dt_;
    BaseObject<Client>.List_t clients_ = new BaseObject<Client>.List_t();
    uint doctor_ = 0;
    string doctorText = "";
    BaseObject<DataModel.DictItem>.List_t doctors = new BaseObject<DataModel.DictItem>.List_t();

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

    public ClientsByDoctor() : base("Clients by doctor")
    {
    }

    public override bool PreloadData(IDbConnection conn)
    {
  
      // clients_ is cleared first so that running the report again does not append to an earlier
      // result.
      clients_.Clear();
      dt_ = Filter.Day.Date;
      doctor_ = Filter.Doctor;
      doctorText = Filter.DoctorText;
      // Activity is judged on the filter day. A client is kept only when its Doctor value equals
      // the selected id exactly, so an id of 0 selects clients whose Doctor reads as 0.
      BaseObject<Client>.List_t clients = Client.ActiveClients(dt_);
      foreach (Client cl in clients)
      {
        if (cl.getUInt("Doctor") == doctor_)
        {
          clients_.Add(cl);
        }
      }
      return true;
    }

    public override void PrintPage(System.Drawing.Printing.PrintPageEventArgs e)
    {
      float y = page.Top;

      //title
      Table t = new Table();
      t.Location = new System.Drawing.PointF(page.Left, y + 0.1f);
      t.Width = page.Width;
      t.margin = 0.0f;
      System.Drawing.RectangleF rr = new System.Drawing.RectangleF();
      t.AddObjectRow(0, t.Rows.Count, new object[]{"Clients for PCP: " + doctorText + " on " + DTime.ToMMddyyyy(dt_, "/"), styleBold, "page " + currentPage_.ToString(), style}, e.Graphics);
      t.Print(e.Graphics, ref rr);

      y = rr.Bottom;
      float height = page.Height - y;
      if (currentPage_ == 1)
        currentClient = 0;
     
      float rowHeight = 0.2f;
      // One row is reserved for the header and each client takes two row heights. For example, a
      // usable height of 7.0 gives (7.0 - 0.2) / 0.2 / 2 = 17 clients per page.
      int count = (int)((height  - rowHeight) / rowHeight / 2);// divide by 2 because of one additional line
      if (count > clients_.Count - currentClient)
        count = clients_.Count - currentClient;
      Table ot = t.AddTable(0, 2, count);
      ot.Width = t.Width;
      {
        ot.Add(0, 0, "", styleBold);
        ot.Add(1, 0, "Client's Name", styleBold);
        // The header row is double height to match the two-line client rows.
        ot.Rows[0].Height = 2 * rowHeight;
        for (int j = 0; j < ot.Columns.Count; j++)
        {
          ot.GetCell(j, 0).outerBorderWidth = 0.01f;
          // The Name column is left out of width fitting, so long names do not widen it.
          if (j == 1)
            continue;
          ot.Columns[j].AdjustWidthByCell(0, e.Graphics);
        }

        for (int i = 0; i < count; ++i)
        {
          Client cl = clients_[currentClient + i];
          ot.Add(0, i + 1, (currentClient + i + 1).ToString(), style + ";align:center");
          string name = cl.FullName;
          // Names longer than 26 characters break at ", " into two lines that fit the double row
          // height.
          if (name.Length > 26)
            name = name.Replace(", ", "\n");
          ot.Add(1, i + 1, name, styleTitle + ";align:center");
          string phone = (cl.getString("Phone1") + ", " + cl.getString("Phone2")).Trim(new char[] { ',', ' ', '-', '(', ')' });
          ot.Rows[i + 1].Height = rowHeight * 2;
          for (int j = 0; j < ot.Columns.Count; j++)
          {
            ot.GetCell(j, i + 1).outerBorderWidth = 0.01f;
            if (j == 1)
              continue;
            ot.Columns[j].AdjustWidthByCell(i + 1, e.Graphics);
          }

        }
      }
      t.Print(e.Graphics, ref rr);


      // When clients remain, currentClient moves past this page's rows and another page is
      // requested.
      if (clients_.Count - currentClient > count)
      {
        currentClient += count;
        e.HasMorePages = true;
      }
    }
  }
}
