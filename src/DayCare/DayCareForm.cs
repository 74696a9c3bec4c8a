/*
 * DayCareForm: the base of the program's entry forms (a plain form).
 */
using System.Windows.Forms;

namespace DayCare
{
    public class DayCareForm : Form
    {
    }
}
