/*
 * Wraps a ToolSettingView in a borderless tab page that fills its parent, with Name and Text both
 * set to the localized TXT_Page_Tools string. The view is created on first access of ToolSetView,
 * which the constructor triggers when adding it.
 */
using System.Windows.Forms;

using Bentley.MicroStation.WinForms;
using Bentley.Ustn.APM;

using MSD = Bentley.Interop.MicroStationDGN;
using MS = Bentley.MicroStation;
using BMW = Bentley.MicroStation.WinForms;

namespace Bentley.APModeling.Info
{
	/// <summary>
	/// Summary description for ToolSettingPage.
	/// </summary>
	internal class ToolSettingPage : TabPage
	{
		ToolSettingView m_toolSettingView;
        
		public ToolSettingPage()
		{
			SuspendLayout();

			Dock = DockStyle.Fill;
			DockPadding.All = 0;
			TabIndex = 3;
			Padding = new System.Windows.Forms.Padding(0);
			BorderStyle = BorderStyle.None;

			Name = APModelingInfoApp.Instance.GetLocalizedString("TXT_Page_Tools");
			Text = Name;

			Controls.Add(ToolSetView);

			ResumeLayout(false);
		}

		#region Public Properties
		/// <summary>
		/// Cached after first creation, so the hosted view and the one callers get are the same
		/// instance.
		/// </summary>
		public ToolSettingView ToolSetView
		{
			get 
			{ 
				if (null == m_toolSettingView)
				{
					m_toolSettingView = new ToolSettingView();
				}

				return m_toolSettingView;
			}
		}
		#endregion
    }
}
