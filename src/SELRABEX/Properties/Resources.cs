/*
 * The images of the SELRABEX forms: blank placeholders for the arrow buttons.
 */
using System.Drawing;

namespace SELRABEX.Properties
{
    internal static class Resources
    {
        internal static Bitmap arrowup { get { return new Bitmap(16, 16); } }
        internal static Bitmap arrowdown { get { return new Bitmap(16, 16); } }
    }
}
