namespace Bentley.APModeling.Info
{
    // native: the view tool that fixes the monikers that no longer resolve in the APM elements it is given
    internal struct FixMonikerTool
    {
        private Bentley.Ustn.MstnElementSetTool m_tool;
    }
}
