/*
 * AskLongText: a modal dialog to edit a text of several lines; OK returns it in Value.
 */
using System;
using System.Windows.Forms;

namespace Utils.Dialog
{
    public class AskLongText : Form
    {
        private TextBox te;

        public AskLongText(string text)
        {
            InitializeComponent();
            te.Text = text ?? "";
        }

        public string Value
        {
            get { return te.Text; }
        }

        private void InitializeComponent()
        {
            this.te = new TextBox();
            Button btnOk = new Button();
            Button btnCancel = new Button();
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            this.SuspendLayout();

            this.te.Multiline = true;
            this.te.AcceptsReturn = true;
            this.te.ScrollBars = ScrollBars.Vertical;
            this.te.Dock = DockStyle.Fill;

            btnOk.Text = "OK";
            btnOk.DialogResult = DialogResult.OK;
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;

            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.AutoSize = true;
            buttons.Controls.Add(btnCancel);
            buttons.Controls.Add(btnOk);

            this.Controls.Add(this.te);
            this.Controls.Add(buttons);
            this.CancelButton = btnCancel;
            this.ClientSize = new System.Drawing.Size(420, 260);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Text";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
