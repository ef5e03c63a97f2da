using Bentley.Interop.DesignExplorerNet;
using Bentley.DesignExplorer.ElementExplorer;
using Bentley.DesignExplorer;

namespace Bentley.APModeling.Info
{
	/// <summary>
	/// Description of ApmChangeHandler.
	/// </summary>
	internal class ApmChangeHandler : IChangeHandler
	{
		public ApmChangeHandler()
		{
		}
		
	}
}
