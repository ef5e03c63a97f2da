using System.Collections.Generic;

using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// The relationship elements of the active model (its non-graphic APM elements), as the relationship
    /// list and tree show them
    /// </summary>
    internal static class RelationElements
    {
        /// <summary>
        /// The relationship elements, through the native list the caller keeps
        /// </summary>
        public static unsafe List<ElementEx> Collect(ref ToolElemRefData* data)
        {
            List<ElementEx> elements = new List<ElementEx>();
            ModelReference modelRef = ModelReference.Active;
            // The native list is allocated on the first call and handed back through data, so
            // later calls reuse it; the caller owns it from then on.
            if (null == data)
                data = (ToolElemRefData*)Module1.@new((uint)sizeof(ToolElemRefData));
            // With no active model the native list is still allocated, but the result is empty and
            // data is left as it was.
            if (null == modelRef)
                return elements;
            ToolElemRefFunc.toolCollect(data, modelRef.DgnModelRefPtr);
            int count = ToolElemRefFunc.toolCount(data);
            for (int index = 0; index < count; ++index)
                elements.Add(new ElementEx(Element.FromElementRef(ToolElemRefFunc.toolAt(data, index))));
            return elements;
        }

        /// <summary>
        /// The data items of all features of the relationship
        /// </summary>
        public static List<DataItemNode> Items(ApmElemNode node)
        {
            List<DataItemNode> items = new List<DataItemNode>();
            // Children are filled on demand, so each level is filled before it is read.
            node.FillChildren();
            foreach (IDataNode feature in node.Children)
            {
                feature.FillChildren();
                foreach (IDataNode item in feature.Children)
                    items.Add((DataItemNode)item);
            }
            return items;
        }

        /// <summary>
        /// Locked, destroyed (a member is missing) or a plain relationship
        /// </summary>
        public static string ImageKey(ElementEx element)
        {
            using (ApmElemNode node = new ApmElemNode(element))
            {
                if (!node.IsEnabled)
                    return "Lock";
                node.FillChildren();
                foreach (IDataNode feature in node.Children)
                {
                    // One unresolved feature is enough to mark the relationship destroyed; a
                    // disabled node shows as locked before any feature is read.
                    if (!feature.IsResolved)
                        return "GVDestroyed";
                }
                return "GVKey";
            }
        }
    }
}
