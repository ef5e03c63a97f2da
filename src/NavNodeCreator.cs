using Bentley.DesignExplorer;
using BMIUI = Bentley.Internal.MicroStation.ElementSelection;
using Bentley.DesignExplorer.ElementExplorer;
using Bentley.ECObjects.Instance;
namespace Bentley.APModeling.Info
{
	/// <summary>
	/// Shows NavNodeCreator used to create instances of ApmNavigatorNode
	/// </summary>
	internal class NavNodeCreator : IElementNavigatorNodeCreator
	{
		public NavNodeCreator()
		{
		}

		// a node for an APM element or a cell; null for the others, which the explorer makes itself
		public NavigatorNode CreateNavigatorNodeForElement(IProvider provider, Bentley.Internal.MicroStation.Elements.Element element)
		{
			// The element is wrapped once here, and that wrapper is what goes into either node
			// type.
			ElementEx elementEx = new ElementEx(element);
			// The APM test runs before the cell test, so an APM element that is also a cell header
			// gets an APM node.
			if (elementEx.IsApm)
				return new NavigatorNode(provider, new NavApmNode(new ApmElemNode(elementEx)));
			if ((int)Bentley.Interop.MicroStationDGN.MsdElementType.msdElementTypeCellHeader == element.ElementType)
				return new NavigatorNode(provider, new NavCellNode(new CellNode(elementEx)));
			return null;
		}
	}
}
