using System.Runtime.InteropServices;

namespace Bentley.APModeling.Info
{
    // native: the handle of an element moniker, which picks a face of a solid: a vector at +104, the face list at
    // +124, the element id at +160, two transforms at +168 and +264, the transients at +376 and +380, the last
    // cursor and tentative points at +384 and +408, its colours at +432 and +436
    [StructLayout(LayoutKind.Explicit, Size = 440)]
    internal struct MonikerDimManipulator
    {
        /// <summary>
        /// The base fills bytes 0 to 103. Every offset here and the size of 440 must match the
        /// native handle exactly.
        /// </summary>
        [FieldOffset(0)] private BaseDimManipulator m_base;
        [FieldOffset(104)] private std.PickVector m_picks;
        [FieldOffset(124)] private int m_faces;
        [FieldOffset(160)] private long m_elementId;
        [FieldOffset(168)] private transform m_transform;
        [FieldOffset(264)] private transform m_inverse;
        [FieldOffset(376)] private int m_transient;
        [FieldOffset(380)] private int m_faceTransient;
        /// <summary>
        /// Points take 24 bytes each: the cursor spans 384 to 407, and the tentative point spans
        /// 408 to 431.
        /// </summary>
        [FieldOffset(384)] private _dPoint3d m_cursor;
        [FieldOffset(408)] private _dPoint3d m_tentative;
        [FieldOffset(432)] private int m_color;
        [FieldOffset(436)] private int m_selectedColor;
    }
}
