namespace Bentley.APModeling.Info
{
    // native: the view tool that clears the APM data of the elements it is given
    internal struct ClearApmTool
    {
        private Bentley.Ustn.MstnElementSetTool m_tool;
    }
}
