/*
 * EmployeeChartForm: the chart of an employee, one row per chart type, shown by EmployeeChartWidget.
 */
using System.Windows.Forms;

namespace UI
{
    public class EmployeeChartForm : Form
    {
        public EmployeeChartForm(Employee employee)
        {
            Text = "Chart - " + employee.FullName;
            ClientSize = new System.Drawing.Size(640, 400);
            DataGridView gv = new DataGridView();
            gv.Dock = DockStyle.Fill;
            gv.ReadOnly = true;
            gv.AllowUserToAddRows = false;
            gv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            // The five columns are created before the widget is constructed over the grid and
            // fills its rows in SetEmployee. The internal names are kept as they stand.
            foreach (string[] c in new string[][] { new[] { "ccTitle", "Title" }, new[] { "ccDate", "Date" },
                new[] { "ccValue", "Value" }, new[] { "ccExpired", "Expires" }, new[] { "cRequired", "Required" } })
                gv.Columns.Add(c[0], c[1]);
            Controls.Add(gv);
            new NEW_EMP.EmployeeChartWidget(gv).SetEmployee(employee);
            // AutoResizeColumns runs after SetEmployee has filled the rows, so the widths are
            // fitted to the loaded values.
            gv.AutoResizeColumns();
        }
    }
}
