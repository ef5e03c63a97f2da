// Stand-in for namespaces of MicroStation's internal libraries that the add-in imports and does not use.
namespace Bentley.Internal.MicroStation.ElementSelection
{
    /// <summary>
    /// Placeholder is no MicroStation class; it only makes the namespace exist.
    /// </summary>
    internal static class Placeholder
    {
    }
}
