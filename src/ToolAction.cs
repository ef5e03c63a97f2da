namespace Bentley.APModeling.Info
{
    // what happened to an APM tool
    internal enum ToolAction
    {
        /// <summary>
        /// Loaded is zero, so a default ToolAction value reads as Loaded.
        /// </summary>
        Loaded,
        Unloaded,
    }
}
