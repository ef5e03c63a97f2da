// Stand-in for small MicroStation native types: the status of a call, and the opaque display and hit paths
// and fence parameters that the dimension handles are given.
public enum BentleyStatus
{
    SUCCESS = 0,
    ERROR = 0x8000,
}

// an icon handle
public struct HICON__
{
}

public struct DisplayPath
{
}

public enum SelectionMode
{
    New,
    Add,
    Subtract,
}

namespace Bentley.Ustn
{
    public struct HitPath
    {
    }

    public struct FenceParams
    {
    }
}

namespace Bentley.Ustn.Helpers
{
    // the add-in imports this namespace of MicroStation's and uses nothing of it
    internal static class Placeholder
    {
    }
}
