/*
 * Prints a bordered phone list of active employees, one row each with name, phones and a formatted
 * address, over as many pages as needed. PreloadData loads the employees active on the filter day
 * and keeps those that pass a search filter the user sets in a dialog; cancelling the dialog stops
 * the report. PrintPage fills each page with a fixed number of rows, sized from the page height.
 * It advances currentEmployee until every row is printed.
 */
using RepTable;
using Sql;
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;

namespace Reports
{
    public class EmployeesPhoneList : PrintReport
    {
        BaseObject<Employee>.List_t employees_ = new BaseObject<Employee>.List_t();
        DateTime dt_;
        String styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        String style = "fontFamily:Arial;fontSize:10";
        String styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        String styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        String styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        String styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        Pen  pen = new Pen(Brushes.Black, 0.01f);
        int  currentEmployee = 0;
        /// <summary>
        /// Fixed height of every data row; it also decides how many rows fit on a page.
        /// </summary>
        float rowHeight = 0.4f;
        float sepWidth = 0.3f;

        /// <summary>
        /// Loads the employees active on day directly. PreloadData clears this list, so a later
        /// call replaces it with the filtered set.
        /// </summary>
        public EmployeesPhoneList(BaseObject<Client>.List_t clients, DateTime day)
            : this()
        {
            dt_ = day;
            employees_ = Employee.ActiveEmployees(dt_);
        }

        public EmployeesPhoneList()
            : base("Employee's phones")
        {
        }

        public override bool PreloadData(IDbConnection conn)
        {
            dt_ = Filter.Day.Date;
            Employee.List_t employees = new Employee.List_t();
            employees_.Clear();
            // The unfiltered set goes into a local list; only employees accepted by spec.Check
            // reach employees_.
            bool res = Employee.LoadActiveEmployees(dt_, conn, employees);
            if (res == true) {
                Employee.SearchFilter spec = new Employee.SearchFilter();
                SELRABEX.EmployeeSearchFilterForm frm = new SELRABEX.EmployeeSearchFilterForm(spec);
                // Cancelling the dialog returns false. A failed load skips the dialog and returns
                // that false result with an empty list.
                if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    foreach (Employee employee in employees) {
                        if (spec.Check (employee)) {
                            employees_.Add(employee);
                        }
                    }
                } else
                    return false;
            }
            return res;
        }

        public override void PrintPage(PrintPageEventArgs e)
        {
            if (currentPage_ == 1)
            {
                currentEmployee = 0;
            }
            Table main = new Table();
            main.Location = new PointF(page.Left, page.Top);
            main.Width = page.Width;
            main.margin = 0;
            RectangleF rc = new RectangleF();
            
            // Rows per page use 90% of the page height: a height of 10 gives 9 / 0.4 = 22.5,
            // truncated to 22.
            int rowsCount = (int)(page.Height*9/10/rowHeight);
            int firstEmployee = currentEmployee;
            // Stops at the page quota or the end of the list; currentEmployee stays where it
            // stopped, ready for the next page.
            for (; currentEmployee < firstEmployee + rowsCount && currentEmployee < employees_.Count; currentEmployee++)
            {
                Employee employee = employees_[currentEmployee];
                String phone1 = employee.getString("phone1");
                String phone2 = employee.getString("phone2");
                // Builds "address, APT: room, city state, zip", leaving out the APT part when room
                // is empty.
                String address = employee.getString("address")+", ";
                if (employee.getString("room").Length > 0)
                    address += "APT: "+employee.getString("room")+", ";
                address += employee.getString("city") + " " + employee.getString("state") + ", " + employee.getString("zip");
                // Joining with ", " and then trimming spaces and commas from both ends drops the
                // separator when one phone is empty. "555" and "" give "555"; "" and "777" give
                // "777".
                Table t = main.AddObjectRow(0, main.Rows.Count, new object[] {
                    employee.FullName, style,
                    (phone1+", "+phone2).Trim(new char[] {' ', ','}), style,
                    address, style }, e.Graphics);
                t.Rows[0].Height = rowHeight;
                t.outerBorderWidth = 0.01f;
                t.innerBorderWidth = 0.01f;
            }
            main.outerBorderWidth = 0.01f;
            main.innerBorderWidth = 0.01f;
            main.Print(e.Graphics, ref rc);
            // Another page is requested while employees remain past the last row printed.
            if (currentEmployee < employees_.Count)
            {
                e.HasMorePages = true;
            }
        }
    }
}
