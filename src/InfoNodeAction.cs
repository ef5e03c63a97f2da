namespace Bentley.APModeling.Info
{
    // what happened to a node of the info tree
    internal enum InfoNodeAction
    {
        None,
        /// <summary>
        /// Raised through InfoNodeEventArgs when a tree node becomes selected.
        /// </summary>
        Selected,
    }
}
