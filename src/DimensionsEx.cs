using System.Runtime.InteropServices;

namespace Bentley.APModeling.Info
{
    // native: the dimensions of a feature; the byte at +16 says they load from the tool
    [StructLayout(LayoutKind.Sequential)]
    public struct DimensionsEx
    {
        private Bentley.Ustn.Relationship.DimensionVector m_dimensions;
        /// <summary>
        /// One byte, so the struct keeps the native field layout after the dimensions.
        /// </summary>
        private byte m_fromTool;
    }
}
