/*
 * AskDate: a modal dialog to pick a date from a calendar; OK returns it in Date. With UseEmpty an
 * Empty button closes the dialog with OK and no date (Date is null).
 */
using System;
using System.Windows.Forms;

namespace Utils.Dialog
{
    public class AskDate : Form
    {
        private MonthCalendar calendar;
        private Button btnEmpty;
        private bool empty_ = false;
        private bool useEmpty_ = false;

        public AskDate()
        {
            InitializeComponent();
            calendar.SetDate(DateTime.Today);
        }

        /// <summary>
        /// The picked date, today until one is set or picked; null after Empty. Setting null shows
        /// today.
        /// </summary>
        public global::DTime Date
        {
            get { return empty_ ? null : new global::DTime(calendar.SelectionStart.Date); }
            set
            {
                empty_ = false;
                calendar.SetDate(value == null ? DateTime.Today : value.Date.Date);
            }
        }

        public bool UseEmpty
        {
            get { return useEmpty_; }
            set
            {
                useEmpty_ = value;
                btnEmpty.Visible = value;
            }
        }

        private void btnEmpty_Click(object sender, EventArgs e)
        {
            empty_ = true;
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.calendar = new MonthCalendar();
            this.calendar.MaxSelectionCount = 1;
            this.calendar.Location = new System.Drawing.Point(8, 8);
            this.btnEmpty = new Button();
            this.btnEmpty.Text = "Empty";
            this.btnEmpty.Visible = false;
            this.btnEmpty.Click += new EventHandler(btnEmpty_Click);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            Frame.Lay(this, this.calendar, "Date", 260, 230, true, this.btnEmpty);
        }
    }
}
