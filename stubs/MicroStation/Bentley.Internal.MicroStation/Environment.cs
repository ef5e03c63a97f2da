// Stand-in for Bentley.Internal.MicroStation.Environment: MicroStation's configuration variables, which
// come from the process environment here.
namespace Bentley.Internal.MicroStation
{
    public static class Environment
    {
        public static string ExpandVariable(string name)
        {
            return System.Environment.GetEnvironmentVariable(name) ?? string.Empty;
        }
    }
}
