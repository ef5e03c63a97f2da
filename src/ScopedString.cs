using System.Runtime.InteropServices;

namespace Bentley.Interop
{
    // native: a string for native calls: null flag at +4, the string at +8, its ANSI and wide copies at +12 and +16
    [StructLayout(LayoutKind.Explicit, Size = 20)]
    internal struct ScopedString
    {
        /// <summary>
        /// Offsets follow the native layout: bytes 0 to 3 hold no field here, and the size stays
        /// 20.
        /// </summary>
        [FieldOffset(4)] private byte m_isNull;
        [FieldOffset(8)] private StringRoot m_string;
        [FieldOffset(12)] private int m_ansi;
        [FieldOffset(16)] private int m_wide;
    }
}
