namespace Bentley.APModeling.Info
{
    // native: the view tool that picks an APM element as the base CS of a locator
    internal struct BaseCSSelectTool
    {
        private Bentley.Ustn.MstnElementSetTool m_tool;
    }
}
