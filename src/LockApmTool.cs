using System.Runtime.InteropServices;

namespace Bentley.APModeling.Info
{
    // native: the view tool that locks or unlocks APM elements; the element set tool's modify part is at +108,
    // the lock flag at +256, the handle of its LockApmForm at +260
    [StructLayout(LayoutKind.Explicit, Size = 264)]
    internal struct LockApmTool
    {
        [FieldOffset(0)] private Bentley.Ustn.MstnElementSetTool m_tool;
        /// <summary>
        /// The size 264 must match what Keyins allocates before constructing the tool.
        /// </summary>
        [FieldOffset(256)] private byte m_lock;
        [FieldOffset(260)] private int m_form;
    }
}
