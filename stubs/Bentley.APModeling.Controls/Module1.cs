// Replacement of Bentley.APModeling.Controls.Module1: the session's APM state, held by the open design
// file of the MicroStation stand-in.
namespace Bentley.APModeling.Controls
{
    public static class Module1
    {
        public static bool isApmEnabled()
        {
            Ustation.Session session = Ustation.Session.Current;
            return null != session && session.File.ApmEnabled;
        }
    }
}
