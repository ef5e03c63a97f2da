using System.Runtime.InteropServices;

namespace Bentley.APModeling.Info
{
    // native: the base of the dimension handles in a view: its points at +8, their flags at +24, the selected
    // count at +40, the shift byte at +97, the active index at +100
    [StructLayout(LayoutKind.Sequential, Size = 104)]
    internal struct BaseDimManipulator
    {
        private int m_manipulator;
    }
}
