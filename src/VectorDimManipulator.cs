using System.Runtime.InteropServices;

namespace Bentley.APModeling.Info
{
    // native: the handles of a vector dimension, an arrow for each pair of points: the picked arrow's first point
    // at +104 (-1: none), the data item node at +108
    [StructLayout(LayoutKind.Explicit, Size = 112)]
    internal struct VectorDimManipulator
    {
        /// <summary>
        /// m_base must fit in bytes 0 to 103, or it overlaps m_active.
        /// </summary>
        [FieldOffset(0)] private BaseDimManipulator m_base;
        [FieldOffset(104)] private int m_active;
        [FieldOffset(108)] private DataItemRoot m_item;
    }
}
