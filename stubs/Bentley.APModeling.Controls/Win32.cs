// Replacement of Bentley.APModeling.Controls.Win32: the screen position of the mouse cursor.
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.APModeling.Controls
{
    public static class Win32
    {
        public static bool GetCursorPos(ref Point point)
        {
            point = Cursor.Position;
            return true;
        }
    }
}
