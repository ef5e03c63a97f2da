using System.Runtime.InteropServices;

namespace Bentley.APModeling.Info
{
    // native: the handle of an arc dimension: the direction from its centre to where it starts at +104, its centre
    // at +128, its radius at +152, the point where the arc itself was hit at +160 and whether it was at +184, the
    // data item node at +188
    [StructLayout(LayoutKind.Explicit, Size = 192)]
    internal struct ArcDimManipulator
    {
        /// <summary>
        /// The base must fit before +104. The offsets and the 192-byte size mirror the native
        /// layout, so the fields cannot be moved or resized.
        /// </summary>
        [FieldOffset(0)] private BaseDimManipulator m_base;
        [FieldOffset(104)] private _dVec3d m_direction;
        [FieldOffset(128)] private _dPoint3d m_centre;
        [FieldOffset(152)] private double m_radius;
        [FieldOffset(160)] private _dPoint3d m_hitPoint;
        [FieldOffset(184)] private byte m_hit;
        [FieldOffset(188)] private DataItemRoot m_item;
    }
}
