using System.Collections.Generic;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// A navigator node that offers the APM actions of its data.
    /// </summary>
    internal interface IActionGenerator
    {
        /// <summary>
        /// Fills actionsOut, a list the caller owns, with the actions for nodeIn.
        /// </summary>
        int GetApmActionList(Bentley.DesignExplorer.NavigatorNode nodeIn, List<Bentley.DesignExplorer.Action> actionsOut);
    }
}
