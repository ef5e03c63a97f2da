using System.Runtime.InteropServices;

namespace Bentley.APModeling.Info
{
    // native: a variant (40 bytes) and, at +40, the property data it belongs to
    [StructLayout(LayoutKind.Sequential)]
    public struct MSVariantEx
    {
        /// <summary>
        /// Sequential with the variant first, so an MSVariantEx* casts to an MSVariant*.
        /// </summary>
        private Bentley.Ustn.Relationship.MSVariant m_variant;
        private PropertyDataRoot m_data;
    }
}
