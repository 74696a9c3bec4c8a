/*
 * Prints a paged table of clients active on the filter day, with their eligibility status, check
 * date and provider name. PreloadData loads the clients through the main connection and then every
 * eligibility record through a separate billing connection into eligibilities_. PrintPage matches
 * each client to a record by Medicaid number. Clients without a matching record still print,
 * marked unknown.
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
  public class ClientsEligibility : PrintReport
  {
    //parameters
    DateTime dt_;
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
    /// <summary>
    /// Eligibility records looked up by the client's Medicaid value in PrintPage; cleared on every
    /// preload.
    /// </summary>
    Dictionary<string, GHP.Eligibility> eligibilities_ = new Dictionary<string, GHP.Eligibility>();

    public ClientsEligibility() : base("Clients eligibility")
    {
    }

    public override bool PreloadData(IDbConnection conn)
    {
      dt_ = Filter.Day.Date;
      // Eligibilities are loaded only when the client load succeeds, and the method returns false
      // if either load fails.
      bool bRes = Client.LoadActiveClients(dt_, conn, clients_);
      eligibilities_.Clear();
      if (bRes)
      {
        // The billing connection is opened here and closed right after the load, separately from
        // conn.
        IDbConnection conn2 = BillingDBUtils.OpenBillingConnection;

        bRes = GHP.Eligibility.LoadList(conn2, null, eligibilities_);         

        BillingDBUtils.CloseBillingConnection(conn2);
      }
  
      return bRes;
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
      t.AddObjectRow(0, t.Rows.Count, new object[]{"Client's Eligibility", styleBold, " on ", styleBold, DTime.ToMMddyyyy(dt_, "/"), styleBold}, e.Graphics);
      t.Print(e.Graphics, ref rr);

      y += rr.Height + rr.Location.Y;
      // Rows may use 90% of the page height minus the title height.
      float height = page.Height*0.9f - rr.Height;


      if (currentPage_ == 1)
        currentClient = 0;
     
      float rowHeight = 0.2f;
      // One row is reserved for the header. For example, a usable height of 6.0 gives (6.0 - 0.2)
      // / 0.2 = 29 client rows, clamped to the clients still unprinted.
      int count = (int)((height - rowHeight) / rowHeight);
      if (count > clients_.Count - currentClient)
        count = clients_.Count - currentClient;
      Table ot = t.AddTable(0, 6, count);
      ot.Width = t.Width;
      {
        ot.Add(0, 0, "", styleBold);
        ot.Add(1, 0, "Last Name", styleBold);
        ot.Add(2, 0, "First Name", styleBold);
        ot.Add(3, 0, "Medicaid", styleBold);
        ot.Add(4, 0, "Eligible", styleBold);
        ot.Add(5, 0, "Check Date", styleBold);
        ot.Add(6, 0, "Provider Name", styleBold);
        ot.Rows[0].Height = rowHeight;
        for (int j = 0; j < ot.Columns.Count; j++)
        {
          ot.GetCell(j, 0).outerBorderWidth = 0.01f;
          ot.Columns[j].AdjustWidthByCell(0, e.Graphics);
        }

        for (int i = 0; i < count; ++i)
        {
          Client cl = clients_[currentClient + i];
          ot.Add(0, i + 1, (currentClient + i + 1).ToString(), style + ";align:center");
          ot.Add(1, i + 1, cl.LastName, style+";align:center");
          ot.Add(2, i + 1, cl.FirstName, style + ";align:center");
          ot.Add(3, i + 1, cl.Medicaid, style + ";align:center");
          GHP.Eligibility el = eligibilities_.ContainsKey( cl.Medicaid) ? eligibilities_[cl.Medicaid] : null;
          // A missing record shows " unknown ". Missing and not-eligible rows use the bold style
          // without centering so they stand out, while eligible rows are plain and centered.
          ot.Add(4, i + 1, el == null ? " unknown " : (el.IsEligible ? "yes" : "no"), (el == null || el.IsEligible == false) ? styleBold : style + ";align:center");
          // The check date comes from the record's date field; a single space fills the cell when
          // there is no record.
          ot.Add(5, i + 1, el == null ? " " : DTime.ToMMddyyyy(el.getDate("date"), "/"), style + ";align:center");
          ot.Add(6, i + 1, el == null ? "" : el.getString("provider_name"), style);
          ot.Rows[i + 1].Height = rowHeight;
          for (int j = 0; j < ot.Columns.Count; j++)
          {
            ot.GetCell(j, i + 1).outerBorderWidth = 0.01f;
            ot.Columns[j].AdjustWidthByCell(i + 1, e.Graphics);
          }

        }
      }
      t.Print(e.Graphics, ref rr);


      // When clients remain, the next page resumes at the first unprinted client.
      if (clients_.Count - currentClient > count)
      {
        currentClient += count;
        e.HasMorePages = true;
      }
    }
  }
}
