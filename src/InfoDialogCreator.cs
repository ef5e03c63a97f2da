/*
 * Supplies the top-level WinForms Adapter that FormManager uses when InfoDialog creates its form.
 * The adapter is sized 300 by 800, tied to the application's lifetime, dockable and reopened
 * automatically by the stored keyin, with help looked up from two expanded configuration
 * variables. No toolbar or main menu is provided; both getters return null.
 */
using System.Drawing;
using System.Windows.Forms;
using Bentley.Interop.MicroStationDGN;
using Bentley.MicroStation.WinForms;
using Bentley.ResourceManagement;
using Bentley.UI.Controls.WinForms;
using Bentley.Windowing;
using Bentley.Internal.MicroStation.Interop;

namespace Bentley.APModeling.Info
{
  internal class InfoDialogCreator : ITopLevelFormCreator
	{
    #region ITopLevelFormCreator Members

    public Form CreateTopLevelForm(GuiForm guiForm)
    {
      Adapter adapter = new Adapter();
      adapter.AttachAsTopLevelForm(APModelingInfoApp.Instance as IMatchLifetime, true);

      adapter.Size = new Size(300, 800);

      adapter.AutoOpen = true;
      adapter.AutoOpenKeyin = "mdl silentload APModelingInfo,,DEFAULTDOMAIN; APModelingInfo dialog init";
      adapter.NETDockable = true;
      adapter.SetHelpInfo(MdlConfigVar.GetExpandedConfigVar("_USTN_HELPNAMESPACE"), MdlConfigVar.GetExpandedConfigVar("_USTN_HELPTAG_APMODELINGINFO"));
      return adapter;
    }

    public ToolBar GetToolBarForTopLevelForm(GuiForm guiForm)
    {

      return null;
    }

    public MainMenu GetMainMenuForTopLevelForm(GuiForm guiForm)
    {
      return null;
    }

    #endregion
	}
}
