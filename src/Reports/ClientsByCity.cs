/*
 * Prints active clients grouped by city as a numbered table of name, city and phone. Rows are
 * double height so that long names can wrap onto two lines. PreloadData fills clients_ once, and
 * PrintPage lays out as many clients as fit on each page, tracking its position in currentClient
 * across calls.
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
  public class ClientsByCity : PrintReport
  {
    //parameters
    BaseObject<Client>.List_t clients_ = new BaseObject<Client>.List_t();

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

    public ClientsByCity() : base("Clients by City")
    {
    }

    public override bool PreloadData(IDbConnection conn)
    {
      clients_.Clear();
      // Clients are grouped by City, and the groups are appended in the dictionary's enumeration
      // order. Clients of one city stay together in their original relative order, but cities are
      // not sorted by name.
      Dictionary<string, BaseObject<Client>.List_t> d = new Dictionary<string, BaseObject<Client>.List_t>();
      BaseObject<Client>.List_t clients = Client.ActiveClients();
      foreach (Client cl in clients)
      {
        if (!d.ContainsKey(cl.City))
          d[cl.City] = new BaseObject<Client>.List_t();
        d[cl.City].Add(cl);
      }
      foreach (string key in d.Keys)
      {
        clients_.AddRange(d[key]);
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
      t.AddObjectRow(0, t.Rows.Count, new object[]{"Clients by City:", styleBold, "page " + currentPage_.ToString(), style}, e.Graphics);
      t.Print(e.Graphics, ref rr);

      // Rows start directly below the title and may use the rest of the page.
      y = rr.Bottom;
      float height = page.Height - y;
      if (currentPage_ == 1)
        currentClient = 0;
     
      float rowHeight = 0.2f;
      // For example height 7.2 gives (7.2 - 0.4) / 0.2 / 2 = 17 rows, with two rows' height set
      // aside for the header.
      int count = (int)((height  - 2 * rowHeight)/ rowHeight/2);// there are 2 lines per row, so divide by 2
      if (count > clients_.Count - currentClient)
        count = clients_.Count - currentClient;
      Table ot = t.AddTable(0, 2, count);
      ot.Width = t.Width;
      {
        ot.Add(0, 0, "", styleBold);
        ot.Add(1, 0, "Name", styleBold);
        ot.Add(2, 0, "City", styleBold);
        ot.Add(3, 0, "Phone", styleBold);
        // The header row gets the same double height as the data rows, which is why the row budget
        // above reserves two row heights for it.
        ot.Rows[0].Height = 2 * rowHeight;
        for (int j = 0; j < ot.Columns.Count; j++)
        {
          ot.GetCell(j, 0).outerBorderWidth = 0.01f;
          // The Name column is skipped when fitting widths, so its width is left to the table
          // rather than set by the widest name.
          if(j == 1)
            continue;
          ot.Columns[j].AdjustWidthByCell(0, e.Graphics);
        }

        for (int i = 0; i < count; ++i)
        {
          Client cl = clients_[currentClient + i];
          ot.Add(0, i + 1, (currentClient + i + 1).ToString(), style + ";align:center");
          string name = cl.FullName;
          // Names longer than 26 characters are split at ", " onto separate lines, so "Last,
          // First" becomes two lines, which the double row height has room for.
          if (name.Length > 26)
            name = name.Replace(", ", "\n");
          ot.Add(1, i + 1, name, styleTitle + ";align:center");
          ot.Add(2, i + 1, cl.City, styleTitle + ";align:center");
          // The trim removes commas, spaces and dashes at both ends, so an empty second phone
          // leaves no trailing separator.
          string phone = (cl.getString("Phone1") + ", " + cl.getString("Phone2")).Trim(new char[] { ',',' ','-' });
          ot.Add(3, i + 1, phone, styleTitle + ";align:center");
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


      // When clients remain, the next page resumes at the first unprinted client; otherwise
      // printing stops after this page.
      if (clients_.Count - currentClient > count)
      {
        currentClient += count;
        e.HasMorePages = true;
      }
    }
  }
}
