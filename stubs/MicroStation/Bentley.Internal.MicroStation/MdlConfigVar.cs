// Stand-in for Bentley.Internal.MicroStation.Interop.MdlConfigVar: MicroStation's configuration variables,
// which come from the process environment here (see Environment).
namespace Bentley.Internal.MicroStation.Interop
{
    public static class MdlConfigVar
    {
        public static string GetExpandedConfigVar(string name)
        {
            return Environment.ExpandVariable(name);
        }
    }
}
