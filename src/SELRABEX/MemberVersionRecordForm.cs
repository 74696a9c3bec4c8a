/*
 * MemberVersionRecordForm: the dialog of one member-version record (a client, a year and a code):
 * its date and text. OK puts them into Record (the loaded record, or a new one) and closes with
 * OK; Delete closes with Abort and the loaded record, if any.
 */
using System;
using System.Windows.Forms;

namespace SELRABEX
{
    /// <summary>
    /// The caller reads DialogResult (OK, Abort or Cancel) and then acts on Record itself; the form
    /// stores nothing.
    /// </summary>
    public class MemberVersionRecordForm : Form
    {
        private DateTimePicker dtpDate = new DateTimePicker();
        private TextBox teText = new TextBox();
        private MemberVersion record_;
        private uint client_, year_;
        private string code_;

        public MemberVersionRecordForm(uint clientId, uint year, string code)
        {
            client_ = clientId;
            year_ = year;
            code_ = code;
            // The record is looked up once by client, year and code; the result is null when none
            // is stored.
            record_ = MemberVersion.Get(clientId, year, code);
            InitializeComponent();
            Text = year + " : " + code;
            // The date comes from the record when it has one, else today.
            dtpDate.Value = record_ != null && record_.Date != null ? record_.Date.Value.Date : DateTime.Today;
            teText.Text = record_ == null ? "" : record_.Text;
        }

        /// <summary>
        /// The record the caller saves (after OK) or deletes (after Abort; null when there was none).
        /// </summary>
        public MemberVersion Record { get { return record_; } }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // A new record is built only on OK, keyed by the constructor's client, year and code.
            // After Delete (Abort), Record is therefore still null when nothing was stored.
            if (record_ == null)
            {
                record_ = new MemberVersion();
                record_.set("client", client_);
                record_.set("year", year_);
                record_.set("code", code_);
            }
            // Only the day is kept; the picker's time of day is dropped.
            record_.set("date", new DTime(dtpDate.Value.Date));
            record_.set("text", teText.Text);
            // Setting DialogResult closes the modal dialog with OK.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Builds the layout in code: date and text rows, then a button row that spans both
        /// columns. The button panel flows right to left, so Cancel, added first, ends up
        /// rightmost.
        /// </summary>
        private void InitializeComponent()
        {
            Button btnOk = new Button();
            Button btnDelete = new Button();
            Button btnCancel = new Button();
            TableLayoutPanel tbl = new TableLayoutPanel();
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            this.SuspendLayout();
            dtpDate.Format = DateTimePickerFormat.Short;
            teText.Dock = DockStyle.Fill;
            btnOk.Text = "OK";
            btnOk.Click += btnOk_Click;
            btnDelete.Text = "Delete";
            btnDelete.DialogResult = DialogResult.Abort;
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            buttons.Dock = DockStyle.Fill;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Controls.AddRange(new Control[] { btnCancel, btnDelete, btnOk });
            tbl.Dock = DockStyle.Fill;
            tbl.ColumnCount = 2;
            tbl.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tbl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            tbl.Controls.Add(new Label { Text = "Date:", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            tbl.Controls.Add(dtpDate, 1, 0);
            tbl.Controls.Add(new Label { Text = "Text:", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            tbl.Controls.Add(teText, 1, 1);
            tbl.Controls.Add(buttons, 0, 2);
            tbl.SetColumnSpan(buttons, 2);
            this.Controls.Add(tbl);
            this.AcceptButton = btnOk;
            this.CancelButton = btnCancel;
            this.ClientSize = new System.Drawing.Size(320, 100);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
