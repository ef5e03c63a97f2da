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
	}
}
