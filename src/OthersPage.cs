/*
 * Wraps an OthersView in a tab page that fills its parent with no padding or border. The page's
 * Name and Text are both the localized TXT_Others string. The view is created on first access of
 * OtherSettingView, which the constructor triggers when it adds the view to Controls.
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
    /// Summary description for OthersPage.
    /// </summary>
    internal class OthersPage : TabPage
    {
        OthersView m_otherSettingView;
        
        public OthersPage()
        {
            SuspendLayout();

            Dock = DockStyle.Fill;
            DockPadding.All = 0;
            TabIndex = 4;
            Padding = new System.Windows.Forms.Padding(0);
            BorderStyle = BorderStyle.None;

            Name = APModelingInfoApp.Instance.GetLocalizedString("TXT_Others");
            Text = Name;

            Controls.Add(OtherSettingView);

            ResumeLayout(false);
        }

        #region Public Properties
        /// <summary>
        /// Created lazily and then cached, so every caller gets the same view instance that the
        /// page hosts.
        /// </summary>
        public OthersView OtherSettingView
        {
            get 
            { 
                if (null == m_otherSettingView)
                {
                    m_otherSettingView = new OthersView();
                }

                return m_otherSettingView;
            }
        }
        #endregion
    }
}
