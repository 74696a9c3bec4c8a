/*
 * Signs a user in by name: the name is looked up among the loaded users and, when found, becomes
 * CMN.User.Current. An unknown name is refused.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UI
{
    /// <summary>
    /// Modal dialog that closes with OK only after a known user name is entered.
    /// </summary>
    public class SignInForm : Form
    {
        private TextBox txtName = new TextBox();

        public SignInForm()
        {
            Text = "Sign in";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(300, 90);
            Label lbl = new Label { Text = "User name:", Location = new Point(10, 15), AutoSize = true };
            txtName.Location = new Point(90, 12);
            txtName.Width = 195;
            // With DialogResult None, OK does not close the dialog by itself; ok_Click sets OK
            // only when the user is found, so an unknown name keeps the dialog open.
            Button ok = new Button { Text = "OK", Location = new Point(129, 50), DialogResult = DialogResult.None };
            Button cancel = new Button { Text = "Cancel", Location = new Point(210, 50), DialogResult = DialogResult.Cancel };
            ok.Click += ok_Click;
            Controls.AddRange(new Control[] { lbl, txtName, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void ok_Click(object sender, EventArgs e)
        {
            // The typed text is passed untrimmed.
            CMN.User u = CMN.User.Find(txtName.Text);
            if (u == null)
            {
                MessageBox.Show("Unknown user: " + txtName.Text, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Current is set before the dialog result, so the caller sees the user once ShowDialog
            // returns OK.
            CMN.User.Current = u;
            DialogResult = DialogResult.OK;
        }
    }
}
