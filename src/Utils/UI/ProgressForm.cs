/*
 * ProgressForm: a small window that says a long job is running; Show opens it, Stop closes it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Utils.UI
{
    public class ProgressForm : Form
    {
        Label label = new Label();

        public ProgressForm()
        {
            Text = "Please wait";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ClientSize = new Size(280, 70);
            ProgressBar bar = new ProgressBar { Style = ProgressBarStyle.Marquee, Dock = DockStyle.Bottom };
            label.Dock = DockStyle.Fill;
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Text = "Working...";
            Controls.Add(label);
            Controls.Add(bar);
        }

        /// <summary>
        /// Shows the step the job is at.
        /// </summary>
        public void SetText(string text)
        {
            label.Text = text;
            Application.DoEvents();
        }

        public void Stop()
        {
            Dispose();
        }
    }
}
