// Stand-in for small MicroStation native types: the status of a call, points and vectors, the opaque display
// and hit paths, fence parameters and viewports that the dimension handles are given, element descriptors
// and transient element descriptors.
using System.Runtime.InteropServices;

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

public struct _dPoint3d
{
    public double x, y, z;
}

public struct _dVec3d
{
    public double x, y, z;
}

// an element descriptor as a scan hands it over: the model ref at +16 and the element ref at +20 (host handles)
[StructLayout(LayoutKind.Explicit, Size = 24)]
public struct msElementDescr
{
    [FieldOffset(16)] internal int m_modelRef;
    [FieldOffset(20)] internal int m_elementRef;
}

// transient graphics: the host has no view, so it makes none
public struct TransElemDescr
{
}

public enum SelectionMode
{
    New,
    Add,
}

namespace Bentley.Ustn
{
    public struct HitPath
    {
    }

    public struct FenceParams
    {
    }

    // a view: the host has none of its own (there is no renderer)
    public struct Viewport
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
