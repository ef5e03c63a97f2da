namespace Bentley.APModeling.Info
{
    public class CellNode : ElementNode
    {
        public CellNode(ElementEx element)
               : base(element)
        {
        }
    }
}
