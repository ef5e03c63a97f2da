using System.Runtime.InteropServices;

namespace Bentley.APModeling.Info
{
    // native: the handles of a locator: its origin and three axes; the picked part at +104 (0 none, 1 origin,
    // 2-4 an axis)
    [StructLayout(LayoutKind.Explicit, Size = 108)]
    internal struct LocatorManipulator
    {
        [FieldOffset(0)] private BaseDimManipulator m_base;
        [FieldOffset(104)] private int m_part;
    }
}
