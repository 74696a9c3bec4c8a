/*
 * Builds a printable, landscape list of clients whose birthday falls in a chosen month and who are
 * active for that whole month, then prints it page by page as a numbered table. The list
 * constructor and PreloadData each set dt_ to the month first and then call MonthBirthdayFilter,
 * which fills clients_. PrintPage only reads clients_ and dt_. The paging position is kept in
 * currentClient; PrintPage resets it on page 1 and advances it after each page that leaves clients
 * unprinted.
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
  public class ClientsBirthdays : PrintReport
  {
    //parameters
    DateTime dt_;
    /// <summary>
    /// Clients that passed the month filter, in print order: input order when sorting by name,
    /// ascending day of month when sorting by date.
    /// </summary>
    BaseObject<Client>.List_t clients_ = new BaseObject<Client>.List_t();
    bool DateSort = false;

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

    public ClientsBirthdays(bool dsort) : base( dsort ? "Client birthdays (sort by date)" : "Client birthdays (sort by name)")
    {
      // MonthBirthdayFilter reads DateSort, so the constructor that takes a client list depends on
      // the chained call setting this before it filters.
      DateSort = dsort;
      doc_.DefaultPageSettings.Landscape = true;
    }

    /// <summary>
    /// Rebuilds clients_ from the given list using dt_, which must already hold the target month.
    /// With DateSort on, matches are grouped by birth day in d, and keys records each day once. The
    /// sorted keys then join the groups in day order, while clients sharing a day keep their input
    /// order.
    /// </summary>
    private void MonthBirthdayFilter(BaseObject<Client>.List_t clients)
    {
      clients_.Clear();
      Dictionary<int, BaseObject<Client>.List_t> d = new Dictionary<int, BaseObject<Client>.List_t>();
      List<int> keys = new List<int>();
      foreach (Client cl in clients)
      {
        DTime dt = cl.get("DBirth") as DTime;
        // A RealBirthday value, when present, takes precedence over DBirth; a client with neither
        // is skipped.
        DTime rdt = cl.getDate("RealBirthday");
        if (rdt != null)
          dt = rdt;
        if (dt != null && dt.Date.Month == dt_.Month)
        {
          // The activity check spans dt_ to the last day of its month. For example, dt_ of March 1
          // gives March 1 to March 31, because AddMonths(1) is April 1 and AddDays(-1) steps back
          // one day.
          if(cl.IsActive(dt_, dt_.AddMonths(1).AddDays(-1)))
          {
            if (DateSort)
            {
              if (!d.ContainsKey(dt.Date.Day))
                d[dt.Date.Day] = new BaseObject<Client>.List_t();
              d[dt.Date.Day].Add(cl);
              if (!keys.Contains(dt.Date.Day))
                keys.Add(dt.Date.Day);
            }
            else
              clients_.Add(cl);
          }
        }
      }
      if (DateSort)
      {
        // Sorting the distinct days, so that 17, 3, 25 become 3, 17, 25, puts the date-sorted list
        // in calendar order within the month.
        keys.Sort();
        foreach (int day in keys)
        {
          if (d.ContainsKey(day))
          {
            foreach (Client c in d[day])
            {
              clients_.Add(c);
            }
          }
        }
      }
    }

    /// <summary>
    /// Takes the month from the shared Filter and passes all clients, not only active ones, because
    /// MonthBirthdayFilter does its own activity check for that month.
    /// </summary>
    public override bool PreloadData(IDbConnection conn)
    {
      //parameters
      dt_ = Filter.Month.Date;
      BaseObject<Client>.List_t clients = Client.AllClients();
      MonthBirthdayFilter(clients);
      return true;
    }

    public ClientsBirthdays(BaseObject<Client>.List_t clients, DateTime dt, bool dsort)
      : this(dsort)
    {
      // Moves any date to the first day of its month. For example, the 17th becomes AddDays(-16),
      // which is the 1st, so the filter's month range and the age date start from day 1.
      dt_ = dt.AddDays(1 - dt.Day);
      MonthBirthdayFilter(clients);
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
      t.AddObjectRow(0, t.Rows.Count, new object[]{"Client's Birthday", styleBold, DTime.Months[dt_.Month - 1], styleBold, (dt_.Year).ToString(), styleBold}, e.Graphics);
      t.Print(e.Graphics, ref rr);

      y += rr.Height + rr.Location.Y;
      float height = page.Height*0.9f - rr.Height;


      // The position is reset on page 1, so each new print run starts from the first client
      // instead of continuing from an earlier run.
      if (currentPage_ == 1)
        currentClient = 0;
     
      float rowHeight = 0.2f;
      // Counts the rows that fit after reserving one row for the header. For example, a usable
      // height of 6.8 gives (6.8 - 0.2) / 0.2 = 33 client rows. The count is then clamped to the
      // clients still unprinted, so the last page may be shorter.
      int count = (int)((height - rowHeight) / rowHeight);
      if (count > clients_.Count - currentClient)
        count = clients_.Count - currentClient;
      Table ot = t.AddTable(0, 11, count);
      ot.Width = t.Width;
      {
        ot.Add(0, 0, "", styleBold);
        ot.Add(1, 0, "Last Name", styleBold);
        ot.Add(2, 0, "First Name", styleBold);
        ot.Add(3, 0, "DOB", styleBold);
        ot.Add(4, 0, "Age", styleBold);
        ot.Add(5, 0, "Phone", styleBold);
        ot.Add(6, 0, "Address", styleBold);
        ot.Add(7, 0, "Room", styleBold);
        ot.Add(8, 0, "City", styleBold);
        ot.Add(9, 0, "State", styleBold);
        ot.Add(10, 0, "ZIP", styleBold);
        ot.Rows[0].Height = rowHeight;
        for (int j = 0; j < ot.Columns.Count; j++)
        {
          ot.GetCell(j, 0).outerBorderWidth = 0.01f;
          // Each column grows to fit the header text; the same call for every data row below lets
          // the widest cell set the column width.
          ot.Columns[j].AdjustWidthByCell(0, e.Graphics);
        }

        for (int i = 0; i < count; ++i)
        {
          Client cl = clients_[currentClient + i];
          // Uses the same precedence as the filter: RealBirthday, else DBirth.
          DTime dt = cl.getDate("RealBirthday");
          if (dt == null)
             dt = cl.getDate("DBirth");
          ot.Add(0, i + 1, (currentClient + i + 1).ToString(), style + ";align:center");
          ot.Add(1, i + 1, cl.LastName, style + ";align:center");
          ot.Add(2, i + 1, cl.FirstName, style + ";align:center");
          ot.Add(3, i + 1, DTime.ToMMddyyyy(dt, "/"), style + ";align:center");
          // Age is taken on the last day of the report month, so anyone turning a year older
          // during that month already shows the new age.
          ot.Add(4, i + 1, cl.AgeOnDate(dt_.AddMonths(1).AddDays(-1)).ToString(), style + ";align:center");
          // Trimming commas and spaces from both ends drops the separator when one or both phones
          // are empty.
          ot.Add(5, i + 1, (cl.getString("Phone1") + ", " + cl.getString("Phone2")).Trim(new char[] { ',',' '}), style + ";align:center");
          ot.Add(6, i + 1, cl.getString("r_address"), style + ";align:center");
          ot.Add(7, i + 1, cl.getString("r_room"), style + ";align:center");
          ot.Add(8, i + 1, cl.getString("r_city"), style + ";align:center");
          ot.Add(9, i + 1, cl.getString("r_state"), style + ";align:center");
          ot.Add(10, i + 1, cl.getString("r_zip"), style + ";align:center");
          ot.Rows[i + 1].Height = rowHeight;
          for (int j = 0; j < ot.Columns.Count; j++)
          {
            ot.GetCell(j, i + 1).outerBorderWidth = 0.01f;
            ot.Columns[j].AdjustWidthByCell(i + 1, e.Graphics);
          }

        }
      }
      t.Print(e.Graphics, ref rr);


      // When clients remain, the next page starts where this one stopped and another page is
      // requested; otherwise HasMorePages stays false and printing ends.
      if (clients_.Count - currentClient > count)
      {
        currentClient += count;
        e.HasMorePages = true;
      }
    }
  }
}
