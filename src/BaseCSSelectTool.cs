using System.Runtime.InteropServices;

namespace Bentley.APModeling.Info
{
    // native: the view tool that picks an APM element as the base CS of a locator: the handle of its locator
    // component at +256
    [StructLayout(LayoutKind.Explicit, Size = 264)]
    internal struct BaseCSSelectTool
    {
        /// <summary>
        /// The base tool fills the first 256 bytes; the offsets and size must match the native
        /// layout.
        /// </summary>
        [FieldOffset(0)] private Bentley.Ustn.MstnElementSetTool m_tool;
        [FieldOffset(256)] private int m_locator;
    }
}
