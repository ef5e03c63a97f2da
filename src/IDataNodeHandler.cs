namespace Bentley.APModeling.Info
{
    /// <summary>
    /// A navigator node that shows a data node.
    /// </summary>
    internal interface IDataNodeHandler
    {
        /// <summary>
        /// The data node this navigator node shows.
        /// </summary>
        IDataNode DataNode { get; }
    }
}
