namespace Bentley.APModeling.Info
{
    /// <summary>Tree node related utilities.</summary>
    internal sealed class InfoUtil
    {
        private InfoUtil() { }

        /// <summary>
        /// GetFeatureNode  get featurenode by node can be FeatureNode/DataItemNode/ApmEleNode.
        /// </summary>
        public static FeatureNode GetFeatureNode(IDataNode node)
        {
            if (null == node)
                return null;

            if (null != node as FeatureNode)
                return node as FeatureNode;
            // A data item's feature is its parent; any other parent type gives null.
            if (null != node as DataItemNode)
                return node.Parent as FeatureNode;
            if (null != node as ApmElemNode)
            {
                // The feature node is taken to be the last child; with no children the count is -1
                // and null is returned instead of indexing.
                int count = node.Children.Count - 1;
                return (count < 0) ? null : node.Children[count] as FeatureNode;
            }
            return null;
        }

        /// <summary>
        /// GetApmElemNode  get apmelemnode by node can be ApmEleNode/FeatureNode/DataItemNode.
        /// </summary>
        public static ApmElemNode GetApmElemNode(IDataNode node)
        {
            if (null == node)
                return null;

            if (null != node as ApmElemNode)
                return node as ApmElemNode;
            if (null != node as FeatureNode)
                return node.Parent as ApmElemNode;
            if (null != node as DataItemNode)
                return (node as DataItemNode).ElementNode;
            return null;
        }

        /// <summary>
        /// GetElementNode Get element node by node in datatreeview.
        /// </summary>
        public static ElementNode GetElementNode(IDataNode node)
        {
            if (null == node)
                return null;

            // A plain ElementNode is returned as is; otherwise this falls back to the ApmElemNode
            // lookup, which gives null for other types.
            if (null != node as ElementNode)
                return node as ElementNode;
            return GetApmElemNode(node);  // ApmElemNode : ElementNode.
        }
    }
}
