/*
 * The frame the small dialogs of Utils.Dialog share: their control over the window and OK and
 * Cancel (and any other buttons) at the bottom right; and the bar of buttons that the list windows
 * keep at their bottom.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Utils.Dialog
{
    internal static class Frame
    {
        /// <summary>
        /// acceptOnEnter: Enter presses OK (not in a text of several lines).
        /// </summary>
        internal static void Lay(Form form, Control body, string title, int width, int height, bool acceptOnEnter, params Button[] more)
        {
            Button btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            form.SuspendLayout();
            buttons.Controls.Add(btnCancel);
            buttons.Controls.Add(btnOk);
            buttons.Controls.AddRange(more);
            form.Controls.Add(body);
            form.Controls.Add(buttons);
            if (acceptOnEnter) form.AcceptButton = btnOk;
            form.CancelButton = btnCancel;
            form.ClientSize = new Size(width, height);
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
            form.Text = title;
            form.ResumeLayout(false);
            form.PerformLayout();
        }

        /// <summary>
        /// A bar at the bottom with a button for each title, in order, that runs its action.
        /// </summary>
        internal static FlowLayoutPanel Buttons(Dictionary<string, Action> actions)
        {
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            foreach (KeyValuePair<string, Action> b in actions)
            {
                Button btn = new Button { Text = b.Key };
                Action a = b.Value;
                btn.Click += (s, e) => a();
                buttons.Controls.Add(btn);
            }
            return buttons;
        }
    }
}
