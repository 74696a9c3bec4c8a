/*
 * AskTexts: a modal dialog with a line of text for each of its labels; OK returns them in Values.
 */
using System;
using System.Windows.Forms;

namespace Utils.Dialog
{
    public class AskTexts : Form
    {
        private TableLayoutPanel table;
        private TextBox[] tes;

        public AskTexts(string title, params string[] labels)
        {
            InitializeComponent(title, labels);
        }

        /// <summary>
        /// The texts in the order of the labels.
        /// </summary>
        public string[] Values
        {
            get { return Array.ConvertAll(tes, te => te.Text); }
        }

        private void InitializeComponent(string title, string[] labels)
        {
            this.table = new TableLayoutPanel();
            this.table.Dock = DockStyle.Top;
            this.table.AutoSize = true;
            this.table.ColumnCount = 2;
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tes = new TextBox[labels.Length];
            for (int i = 0; i < labels.Length; i++)
            {
                this.tes[i] = new TextBox { Dock = DockStyle.Fill };
                this.table.Controls.Add(new Label { Text = labels[i], AutoSize = true, Anchor = AnchorStyles.Left }, 0, i);
                this.table.Controls.Add(this.tes[i], 1, i);
            }
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            Frame.Lay(this, this.table, title, 320, 44 + 28 * labels.Length, true);
        }
    }
}
