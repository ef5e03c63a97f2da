// Stand-in for MicroStation namespaces that the add-in imports and does not use: an imported namespace
// exists only if it holds a type.
namespace Bentley.UI.Attributes
{
    internal static class Placeholder
    {
    }
}

namespace Bentley.UI.Threading
{
    internal static class Placeholder
    {
    }
}

namespace Bentley.ResourceManagement
{
    internal static class Placeholder
    {
    }
}

namespace Bentley.MicroStation.Admin
{
    internal static class Placeholder
    {
    }
}

namespace Bentley.MicroStation.WinForms.Core
{
    internal static class Placeholder
    {
    }
}
