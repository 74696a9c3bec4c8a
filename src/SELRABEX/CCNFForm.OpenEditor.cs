/*
 * Opens a modal CCNF editor for a letter and returns its dialog result.
 */
using System.Windows.Forms;
using RegDoc;

namespace SELRABEX
{
    public partial class CCNFForm : Form
    {
        public static DialogResult OpenEditor(Letter let)
        {
            DocTypeField.Exists("ccnf");
            using (CCNFForm frm = new CCNFForm(let))
                return frm.ShowDialog();
        }
    }
}
