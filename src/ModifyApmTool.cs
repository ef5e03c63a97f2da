namespace Bentley.APModeling.Info
{
    // native: the view tool that modifies an APM element in dynamics
    internal struct ModifyApmTool
    {
        /// <summary>
        /// The only field, so a ModifyApmTool pointer is cast straight to this tool's pointer in
        /// the host calls.
        /// </summary>
        private Bentley.Ustn.MstnElementSetTool m_tool;
    }
}
