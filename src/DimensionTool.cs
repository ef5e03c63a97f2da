using System.Runtime.InteropServices;

namespace Bentley.APModeling.Info
{
    // native: the passive view tool that hosts the dimension manipulators: the handle of its feature node at +256,
    // its manipulators (BaseDimManipulator*) at +264
    [StructLayout(LayoutKind.Explicit, Size = 280)]
    internal struct DimensionTool
    {
        [FieldOffset(0)] private Bentley.Ustn.MstnElementSetTool m_tool;
        [FieldOffset(256)] private int m_feature;
        /// <summary>
        /// The offsets and the total of 280 must match the native object; this vector fills bytes
        /// 264 to 279.
        /// </summary>
        [FieldOffset(264)] private std.PointerVector m_manipulators;
    }
}
