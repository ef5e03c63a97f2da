namespace Bentley.APModeling.Info
{
    // native: the passive view tool that hosts the dimension manipulators
    internal struct DimensionTool
    {
        private Bentley.Ustn.MstnElementSetTool m_tool;
    }
}
