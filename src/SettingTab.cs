/*
 * Hosts four settings tab pages in the order variables, interpreter, tools and others. Each page
 * is created lazily by its property getter, and all four are created in the constructor when they
 * are added. When the selection moves to the page whose Name equals the localized
 * TXT_GV_TabPageName1 string, that variable page's view runs TabPageChangeBack. IsGvChanged is a
 * plain flag held for other code; this class sets it only to false in the constructor.
 */
using System;

using Bentley.APModeling.Controls;

namespace Bentley.APModeling.Info
{
	/// <summary>
	/// Summary description for SettingTab.
	/// </summary>
	internal class SettingTab : System.Windows.Forms.TabControl
	{
		GvVariablePage m_variablePage;
		GvInterpreterPage m_interpreterPage;
		ToolSettingPage m_toolSettingPage;
        OthersPage m_otherSettingPage;
        bool m_isGvChanged;

		public SettingTab()
		{
			m_isGvChanged = false;
			this.SuspendLayout();

			// 设置TabControl属性
			this.Alignment = System.Windows.Forms.TabAlignment.Top;
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Name = "";
			this.SelectedIndex = 0;
			this.TabIndex = 0;

            // The order of these calls fixes the order of the tabs; each getter builds its page on
            // first use.
            this.Controls.Add(this.VariablePage);
            this.Controls.Add(this.InterpreterPage);
            this.Controls.Add(this.ToolSetPage);
            this.Controls.Add(this.OtherSettingPage);

			this.ResumeLayout (false);
		}

		protected override void OnSelectedIndexChanged(EventArgs e)  
		{
			base.OnSelectedIndexChanged(e);

			// 是否切换到“GlobalVariable-参数列表”
			GvVariablePage varPage = m_variablePage;
			
			// Tabs are matched by their localized Name rather than by index, so this string must
			// equal the variable page's Name.
			if(this.SelectedTab.Name.Equals(APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_TabPageName1")))
			{// 是
				// The page is tested through the local copy, and the call is skipped if either the
				// page or its view is missing.
				if(varPage != null && varPage.VariableView != null)
				{
					m_variablePage.VariableView.TabPageChangeBack();
				}
			}
		}

		#region Public Properties

        /// <summary>
        /// This getter and the three that follow return the same cached page on every call.
        /// </summary>
        public OthersPage OtherSettingPage
        {
            get
            {
                if (null == m_otherSettingPage)
                {
                    m_otherSettingPage = new OthersPage();
                }
                return m_otherSettingPage;
            }
        }

		public ToolSettingPage ToolSetPage
		{ 
			get
			{
				if (null == m_toolSettingPage)
				{
					m_toolSettingPage = new ToolSettingPage();
				}

				return m_toolSettingPage;
			}
		}

		public GvVariablePage VariablePage
		{ 
			get
			{
				if (null == m_variablePage)
				{
					m_variablePage = new GvVariablePage();
				}

				return m_variablePage;
			}
		}

		public GvInterpreterPage InterpreterPage
		{
			get 
			{ 
				if (null == m_interpreterPage)
				{
					m_interpreterPage = new GvInterpreterPage();
				}

				return m_interpreterPage;
			}
		}

		public bool IsGvChanged
		{ 
			get 
            { 
				return m_isGvChanged; 
			} 
			set 
            { 
				m_isGvChanged = value; 
			} 
		}
		#endregion
    }
}
