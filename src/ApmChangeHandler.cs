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

		// a changed element may be one the explorer shows as an APM node
		public void ElementChanged(Bentley.Internal.MicroStation.Elements.Element element)
		{
			// Skipped while there is no ElementInfo instance; the reload itself is left to
			// ElementInfo.
			if (null != ElementInfo.Instance)
				ElementInfo.Instance.ScheduleReload();
		}
		
	}
}
