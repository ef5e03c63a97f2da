// Stand-in for MicroStation's native APM API (Bentley.Ustn.Relationship) over the design file.
namespace Bentley.Ustn.Relationship
{
    // a registered APM tool: a handle of a DgnTool
    public struct IAPModeling
    {
    }
}
