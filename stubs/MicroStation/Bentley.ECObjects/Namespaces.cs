// Stand-in for namespaces of MicroStation's EC and property-pane libraries that the add-in imports and
// does not use.
namespace Bentley.ECObjects.XML
{
    /// <summary>
    /// Each of these namespaces holds only an empty internal class, which is enough for imports to
    /// compile; MicroStation's own assemblies put their real types in them.
    /// </summary>
    internal static class Placeholder
    {
    }
}

namespace Bentley.MicroStation.ECPropertyPane
{
    internal static class Placeholder
    {
    }
}

namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    internal static class Placeholder
    {
    }
}

namespace Bentley.UI.Controls.ECPropertyPane
{
    internal static class Placeholder
    {
    }
}

namespace Bentley.MicroStation.PropertyManager
{
    internal static class Placeholder
    {
    }
}

namespace Bentley.Internal.MicroStation.ECObjects.Schema
{
    internal static class Placeholder
    {
    }
}

namespace Bentley.Internal.MicroStation.ECObjects.Instance.Filter
{
    internal static class Placeholder
    {
    }
}

namespace Bentley.Internal.MicroStation.ECObjects.Instance.Query
{
    internal static class Placeholder
    {
    }
}

namespace Bentley.Internal.MicroStation.Collections
{
    internal static class Placeholder
    {
    }
}

namespace Bentley.Collections.Generic
{
    internal static class Placeholder
    {
    }
}
