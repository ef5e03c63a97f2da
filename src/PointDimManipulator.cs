using System.Runtime.InteropServices;

namespace Bentley.APModeling.Info
{
    // native: the handle of a point dimension: its colours at +104 and +108, the data item node at +112
    [StructLayout(LayoutKind.Explicit, Size = 116)]
    internal struct PointDimManipulator
    {
        /// <summary>
        /// The base part fills bytes 0 to 103. Every offset and the 116-byte size must match the
        /// native layout exactly.
        /// </summary>
        [FieldOffset(0)] private BaseDimManipulator m_base;
        [FieldOffset(104)] private int m_color;
        [FieldOffset(108)] private int m_selectedColor;
        [FieldOffset(112)] private DataItemRoot m_item;
    }
}
