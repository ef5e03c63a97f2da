using System.Runtime.InteropServices;

namespace Bentley.APModeling.Info
{
    // native: the base of the dimension handles in a view: the host's manipulator at 0, its points at +8, their flags
    // at +24, the selected count at +40, the shift byte at +97, the active index at +100
    [StructLayout(LayoutKind.Explicit, Size = 104)]
    internal struct BaseDimManipulator
    {
        /// <summary>
        /// Bytes 44 to 96 and 98 to 99 are left unmapped; the size of 104 keeps the native stride.
        /// </summary>
        [FieldOffset(0)] private Bentley.Ustn.Element.IDragManipulator m_manipulator;
        [FieldOffset(8)] private std.PointVector m_points;
        [FieldOffset(24)] private std.IntVector m_flags;
        [FieldOffset(40)] private int m_selected;
        [FieldOffset(97)] private byte m_shift;
        [FieldOffset(100)] private int m_active;
    }
}
