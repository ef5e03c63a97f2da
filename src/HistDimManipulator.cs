using System.Runtime.InteropServices;

namespace Bentley.APModeling.Info
{
    // native: the handle of a history feature that hands each call to an inner manipulator, whose host handle is
    // at +124
    [StructLayout(LayoutKind.Explicit, Size = 128)]
    internal struct HistDimManipulator
    {
        [FieldOffset(0)] private BaseDimManipulator m_base;
        [FieldOffset(124)] private int m_inner;
    }
}
