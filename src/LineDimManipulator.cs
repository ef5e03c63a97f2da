using System.Runtime.InteropServices;

namespace Bentley.APModeling.Info
{
    // native: the handles of a line dimension: its direction at +104, its start at +128, the point where the line
    // itself was hit at +152 and whether it was at +176, the data item node at +180
    [StructLayout(LayoutKind.Explicit, Size = 184)]
    internal struct LineDimManipulator
    {
        /// <summary>
        /// The offsets and the size must match the native layout. Each point or vector takes 24
        /// bytes, so 128 + 24 = 152.
        /// </summary>
        [FieldOffset(0)] private BaseDimManipulator m_base;
        [FieldOffset(104)] private _dVec3d m_direction;
        [FieldOffset(128)] private _dPoint3d m_start;
        [FieldOffset(152)] private _dPoint3d m_hitPoint;
        [FieldOffset(176)] private byte m_hit;
        [FieldOffset(180)] private DataItemRoot m_item;
    }
}
