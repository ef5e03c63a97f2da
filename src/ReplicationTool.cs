namespace Bentley.APModeling.Info
{
    // native: the view tool that replicates the selected APM elements
    internal struct ReplicationTool
    {
        /// <summary>
        /// The only field, so the struct stands for the native element set tool as a whole.
        /// </summary>
        private Bentley.Ustn.MstnElementSetTool m_tool;
    }
}
