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
            this.te.Multiline = true;
            this.te.AcceptsReturn = true;
            this.te.ScrollBars = ScrollBars.Vertical;
            this.te.Dock = DockStyle.Fill;
            Frame.Lay(this, this.te, "Text", 420, 260, false);
        }
    }
}
