using Bentley.DesignExplorer.ElementExplorer;
using Bentley.DesignExplorer;
using Bentley.UI.Controls.WinForms;
using Bentley.DesignExplorer.PowerPlatformIntegration;
using System.Windows.Forms;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// Registers the node creator and the change handler with the element explorer on load.
    /// </summary>
    [InstanceOnLoad]
    public class ApmExplorer 
    {
        public ApmExplorer()
        {
            MicroStation.AddIn addIn = APModelingInfoApp.Instance;
            //register my node creator with DgnNavigatorNodeCreatorManager

            DgnNavigatorNodeCreatorManager creatorManager = DgnNavigatorNodeCreatorManager.Get();
            // Reuse the existing manager so creators land in one instance; create it only when
            // none exists yet.
            if (null == creatorManager)
            {
                creatorManager = DgnNavigatorNodeCreatorManager.Create();
            }
            // If Create also returns null, the node creator is silently not registered.
            if (null != creatorManager)
                creatorManager.AddNavigatorNodeCreator(new NavNodeCreator());

            //register change handler with change manager
            ChangeHandlerManager changeHandlerManager = ChangeHandlerManager.Get();
            if (null == changeHandlerManager)
            {
                changeHandlerManager = ChangeHandlerManager.Create();
            }
            // Same get-or-create rule; a null manager leaves the change handler unregistered.
            if (null != changeHandlerManager)
                changeHandlerManager.AddChangeHandler(new ApmChangeHandler());
        }
    }
}
