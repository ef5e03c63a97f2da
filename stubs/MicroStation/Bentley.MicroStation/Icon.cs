// Stand-in for Bentley.MicroStation.WinForms.Icon: MicroStation's icons by name. Its art is not here:
// every icon is a blank 16x16 bitmap.
using System.Drawing;

namespace Bentley.MicroStation.WinForms
{
    public enum IconType { }
    public enum IconStyle { }
    public enum ColorIndex { }

    public sealed class Icon
    {
        public Icon(string name, IconType type, IconStyle style, ColorIndex color, ref Size size)
        {
        }

        public Icon(string name, IconStyle style)
        {
        }

        // no icon resource of that name
        public System.Drawing.Icon GetIcon()
        {
            return null;
        }

        public Bitmap GetBitmap()
        {
            return new Bitmap(16, 16);
        }
    }
}
