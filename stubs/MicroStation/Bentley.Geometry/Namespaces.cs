// Stand-in for MicroStation's Bentley.GeometryNET namespace, which the add-in imports and does not use.
namespace Bentley.GeometryNET
{
    /// <summary>
    /// Placeholder is no MicroStation class; it only makes the namespace exist.
    /// </summary>
    internal static class Placeholder
    {
    }
}
