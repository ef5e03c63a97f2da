/*
 * Builds the children of a cell node on demand, choosing an APM, cell or plain element node for
 * each element of the cell, so nested cells expand in turn.
 */
namespace Bentley.APModeling.Info
{
    public class CellNode : ElementNode
    {
        public CellNode(ElementEx element)
               : base(element)
        {
        }

        // a node for each element of the cell: an APM element, a cell, or another element
        public override void FillChildren()
        {
            // Builds once, and builds nothing for an invalid element.
            if (Children.Count > 0 || !Element.IsValid)
            {
                return;
            }
            // Children take the Tag variants when this node is a CellNodeTag.
            bool tags = this is CellNodeTag;
            foreach (Bentley.Internal.MicroStation.Elements.Element child in Element.Element.GetChildren())
            {
                ElementEx element = new ElementEx(child);
                ElementNode node;
                if (element.IsApm)
                {
                    node = tags ? new ApmElemNodeTag(element) : new ApmElemNode(element);
                }
                else if ((int)Bentley.Interop.MicroStationDGN.MsdElementType.msdElementTypeCellHeader == child.ElementType)
                {
                    node = tags ? new CellNodeTag(element) : new CellNode(element);
                }
                else
                {
                    node = tags ? new ElementNodeTag(element) : new ElementNode(element);
                }
                // The ElementNode constructors do not set Parent, so it is set here;
                // ElementNode.IsLocked then defers to this cell.
                node.Parent = this;
                Children.Add(node);
            }
        }
    }
}
