/*
 * The employee search filter dialog of the employees' phone list: it adds the chosen cultures to
 * the Employee.SearchFilter it edits (Reset clears them); Ok accepts, Cancel drops the report.
 */
using System.Drawing;
using System.Windows.Forms;
using CMN;
using DataModel;

namespace SELRABEX
{
    /// <summary>
    /// A modal dialog with Ok/Cancel results. It edits the cultures of the Employee.SearchFilter it
    /// is given.
    /// </summary>
    public class EmployeeSearchFilterForm : Form
    {
        private ComboBox cobCultures = new ComboBox();
        private ListBox lstCultures = new ListBox();
        /// <summary>
        /// The filter is edited in place. Every pick and every Reset changes filter_.Cultures at
        /// once, whichever button then closes the dialog.
        /// </summary>
        private Employee.SearchFilter filter_;

        public EmployeeSearchFilterForm(Employee.SearchFilter filter)
        {
            filter_ = filter;
            Text = "Employee Search Filter";
            ClientSize = new Size(300, 230);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Label label = new Label { Text = "Culture:", Location = new Point(10, 12), AutoSize = true };
            cobCultures.SetBounds(70, 8, 220, 21);
            cobCultures.DropDownStyle = ComboBoxStyle.DropDownList;
            cobCultures.DisplayMember = "Name";
            // The "<Choose Culture>" entry has Id 0 and is selected first, so opening the dialog
            // adds nothing. The change handler skips any Id of 0.
            cobCultures.Items.Add(DictItem.Special(0, "<Choose Culture>"));
            foreach (DictItem ci in Culture.Items) cobCultures.Items.Add(ci);
            cobCultures.SelectedIndex = 0;
            cobCultures.SelectedIndexChanged += delegate
            {
                DictItem di = cobCultures.SelectedItem as DictItem;
                // A culture already in the filter is ignored, so picking it twice lists it once.
                // The list box and filter_.Cultures grow together, one entry per id.
                if (di != null && di.Id > 0 && !filter_.Cultures.Contains(di.Id))
                {
                    filter_.Cultures.Add(di.Id);
                    lstCultures.Items.Add(di);
                }
            };
            lstCultures.SetBounds(70, 36, 220, 140);
            lstCultures.DisplayMember = "Name";
            Button reset = new Button { Text = "Reset", Location = new Point(10, 195) };
            // Reset empties both the filter and the list box, so the two stay in step.
            reset.Click += delegate { filter_.Cultures.Clear(); lstCultures.Items.Clear(); };
            Button ok = new Button { Text = "Ok", Location = new Point(130, 195), DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", Location = new Point(215, 195), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { label, cobCultures, lstCultures, reset, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
