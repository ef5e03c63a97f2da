/*
 * Shows a group box of three locator-option radio buttons, each paired with a description label in
 * a right-hand column, and passes the user's choice straight to MainModule.SetLocatorOption.
 * InitComponent builds the controls and then sizes the layout from the measured widths of the
 * buttons and labels. The constructor attaches the CheckedChanged handlers only after that.
 * LoadUserPrefs copies MainModule.GetLocatorOption into the buttons through the LocatorOption
 * property, and because the handlers are attached by then, a change of selection there also passes
 * the value back through SetLocatorOption.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.Interop.MicroStationDGN;
using Bentley.Ustn;
using Bentley.MicroStation;

using Bentley.APModeling.Info;
using Bentley.Ustn.APM;
// 点定位方式
namespace Bentley.APModeling.Info
{
    /// <summary>
    /// Summary description for OthersView.
    /// </summary>
    internal class OthersView : System.Windows.Forms.Control
    {
        #region Private Fields
        /// <summary>
        /// Holds all three buttons and labels, which makes the buttons a single radio group.
        /// </summary>
        GroupBox m_gboxLocator;
        RadioButton m_rbtnDefault;
        RadioButton m_rbtnAlways;
        RadioButton m_rbtnNever;
        Label m_labelDefault;
        Label m_labelAlways;
        Label m_labelNever;

        #endregion

        #region Private Methods
        private void InitComponent()
        {            
            this.m_gboxLocator = new System.Windows.Forms.GroupBox();
            this.m_rbtnDefault = new System.Windows.Forms.RadioButton();
            this.m_rbtnAlways = new System.Windows.Forms.RadioButton();
            this.m_rbtnNever = new System.Windows.Forms.RadioButton();
            this.m_labelDefault = new System.Windows.Forms.Label();
            this.m_labelAlways = new System.Windows.Forms.Label();
            this.m_labelNever = new System.Windows.Forms.Label();	
            // Layout is suspended on both the group box and the view while their children are
            // configured.
            this.m_gboxLocator.SuspendLayout();
            this.SuspendLayout();
            
            // 
            // m_gboxLocator
            // 
            this.m_gboxLocator.Controls.Add(this.m_rbtnDefault);
            this.m_gboxLocator.Controls.Add(this.m_labelDefault);
            this.m_gboxLocator.Controls.Add(this.m_rbtnAlways);
            this.m_gboxLocator.Controls.Add(this.m_labelAlways);
            this.m_gboxLocator.Controls.Add(this.m_rbtnNever);
            this.m_gboxLocator.Controls.Add(this.m_labelNever);
            // This size is provisional; the width is recomputed at the end of InitComponent.
            this.m_gboxLocator.Location = new System.Drawing.Point(13, 13);
            this.m_gboxLocator.Name = "GroupBoxLocatorOption";
            this.m_gboxLocator.Size = new System.Drawing.Size(440, 128);
            this.m_gboxLocator.TabIndex = 0;
            this.m_gboxLocator.TabStop = false;
            this.m_gboxLocator.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_LOCATOR_Option");
            // 
            // m_rbtnDefault
            // 
            this.m_rbtnDefault.AutoSize = true;
            // Buttons sit at y 33, 63 and 92, and each description label starts 4 pixels above its
            // button.
            this.m_rbtnDefault.Location = new System.Drawing.Point(7, 33);
            this.m_rbtnDefault.Name = "RadioButtonDefault";
            this.m_rbtnDefault.Size = new System.Drawing.Size(85, 17);
            this.m_rbtnDefault.TabIndex = 0;
            this.m_rbtnDefault.TabStop = true;
            this.m_rbtnDefault.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_LOCATOR_Default");
            this.m_rbtnDefault.UseVisualStyleBackColor = true;
            // 
            // m_rbtnAlways
            // 
            this.m_rbtnAlways.AutoSize = true;
            this.m_rbtnAlways.Location = new System.Drawing.Point(7, 63);
            this.m_rbtnAlways.Name = "RadioButtonAlways";
            this.m_rbtnAlways.Size = new System.Drawing.Size(85, 17);
            this.m_rbtnAlways.TabIndex = 2;
            this.m_rbtnAlways.TabStop = true;
            this.m_rbtnAlways.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_LOCATOR_Always");
            this.m_rbtnAlways.UseVisualStyleBackColor = true;
            // 
            // m_rbtnNever
            // 
            this.m_rbtnNever.AutoSize = true;
            this.m_rbtnNever.Location = new System.Drawing.Point(7, 92);
            this.m_rbtnNever.Name = "RadioButtonNever";
            this.m_rbtnNever.Size = new System.Drawing.Size(85, 17);
            this.m_rbtnNever.TabIndex = 4;
            this.m_rbtnNever.TabStop = true;
            this.m_rbtnNever.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_LOCATOR_Never");
            this.m_rbtnNever.UseVisualStyleBackColor = true;
            // 
            // m_labelDefault
            // 
            this.m_labelDefault.AutoSize = false;
            // Labels keep a fixed 233 x 28 size because AutoSize is off, so long descriptions wrap
            // inside that box; the x of 200 is replaced once the button widths are known.
            this.m_labelDefault.Location = new System.Drawing.Point(200, 29);
            this.m_labelDefault.Name = "m_labelDefault";
            this.m_labelDefault.Size = new System.Drawing.Size(233, 28);
            this.m_labelDefault.TabIndex = 1;
            this.m_labelDefault.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_LOCATOR_Default_Desc");
            // 
            // m_labelAlways
            // 
            this.m_labelAlways.AutoSize = false;
            this.m_labelAlways.Location = new System.Drawing.Point(200, 59);
            this.m_labelAlways.Name = "m_labelAlways";
            this.m_labelAlways.Size = new System.Drawing.Size(233, 28);
            this.m_labelAlways.TabIndex = 3;
            this.m_labelAlways.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_LOCATOR_Always_Desc");
            // 
            // m_labelNever
            // 
            this.m_labelNever.AutoSize = false;
            this.m_labelNever.Location = new System.Drawing.Point(200, 88);
            this.m_labelNever.Name = "m_labelNever";
            this.m_labelNever.Size = new System.Drawing.Size(233, 28);
            this.m_labelNever.TabIndex = 5;
            this.m_labelNever.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_LOCATOR_Never_Desc");

            //
            // OthersView
            //            
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Name = "m_gboxLocator";
            this.Controls.Add(m_gboxLocator);
            this.m_gboxLocator.ResumeLayout(false);
            this.m_gboxLocator.PerformLayout();
            this.ResumeLayout(false);

            // 计算GroupBox的宽度
            int nMaxWidthL = 0, nMaxWidthR = 0, nLRPadding = 0;
            
            // Caculate with of m_rbtnLocatorDefault
            if (m_rbtnDefault.Width > 0)
            {
                nMaxWidthL = m_rbtnDefault.Width;
            }

            // Caculate with of m_rbtnLocatorAlways
            if (m_rbtnAlways.Width > nMaxWidthL)
            {
                nMaxWidthL = m_rbtnAlways.Width;
            }
            
            // Caculate with of m_rbtnLocatorNever
            if (m_rbtnNever.Width > nMaxWidthL)
            {
                nMaxWidthL = m_rbtnNever.Width;    
            }

            // Caculate with of right column
            nLRPadding = nMaxWidthL + 30;
            m_labelDefault.Location = new Point(nLRPadding, 29);
            m_labelAlways.Location = new Point(nLRPadding, 59);
            m_labelNever.Location = new Point(nLRPadding, 88);
            
            // Caculate with of m_labelDefault
            if (m_labelDefault.Width > 0)
            {
                nMaxWidthR = m_labelDefault.Width;
            }

            // Caculate with of m_labelAlways
            if (m_labelAlways.Width > nMaxWidthR)
            {
                nMaxWidthR = m_labelAlways.Width;
            }

            // Same comparison for the third label as for the first two.
            if (m_labelNever.Width > nMaxWidthR)
            {
                nMaxWidthR = m_labelNever.Width;    
            }          
            
            // The width covers both columns plus 34 pixels of margin: with buttons 85 wide and
            // labels 233 wide, the group box becomes 85 + 233 + 34 = 352 pixels, narrower than the
            // provisional 440.
            m_gboxLocator.Width = nMaxWidthL + nMaxWidthR + 34;
        }
        #endregion

        # region Private Methods: control event handlers
        /// <summary>
        /// CheckedChanged fires on both the button being cleared and the one being set, so the
        /// Checked test limits the call to the newly selected option; the other two handlers follow
        /// the same rule.
        /// </summary>
        private void OnLocatorDefaultChanged(object sender, EventArgs e)
        {
            if (m_rbtnDefault.Checked)
            {
                MainModule.SetLocatorOption(LocatorOption.Default);
            }
        }

        private void OnLocatorAlwaysChanged(object sender, EventArgs e)
        {
            if (m_rbtnAlways.Checked)
            {
                MainModule.SetLocatorOption(LocatorOption.Always);
            }                 
        }   

        private void OnLocatorNeverChanged(object sender, EventArgs e)
        {
            if (m_rbtnNever.Checked)
            {
                MainModule.SetLocatorOption(LocatorOption.Never);
            }        
        }
        #endregion

        /// <summary>
		/// ctor
		/// </summary>
        public OthersView()
        {
            // Handlers are attached only after InitComponent, so building the controls cannot
            // reach MainModule.SetLocatorOption.
            InitComponent();
            m_rbtnDefault.CheckedChanged += new EventHandler(this.OnLocatorDefaultChanged);
			m_rbtnAlways.CheckedChanged += new EventHandler(this.OnLocatorAlwaysChanged);
			m_rbtnNever.CheckedChanged += new EventHandler(this.OnLocatorNeverChanged);
        }
        
        #region Public Methods
        public void LoadUserPrefs()
        {
            // Setting the property checks the matching button; if that changes the selection, its
            // handler passes the same value back to MainModule.SetLocatorOption.
            LocatorOption = MainModule.GetLocatorOption();
        }

        public void SaveUserPrefs()
        {
            
        }
        #endregion

        #region Public Properties
        public LocatorOption LocatorOption
        {
            get
            {
                // Default is returned when no button is checked, as well as when the Default
                // button is.
                LocatorOption opt = LocatorOption.Default;

                if (m_rbtnDefault.Checked)
                    opt = LocatorOption.Default;
                else if (m_rbtnAlways.Checked)
                    opt = LocatorOption.Always;
                else if (m_rbtnNever.Checked)
                    opt = LocatorOption.Never;
                return opt;
            }

            set
            {
                // Only the chosen button is set, and sharing the group box makes the others
                // uncheck themselves; a value outside the three cases leaves the selection as it
                // was.
                switch( value )
                {
                    case LocatorOption.Default:
                        m_rbtnDefault.Checked = true;
                        break;
                    case LocatorOption.Always:
                        m_rbtnAlways.Checked = true;
                        break;
                    case LocatorOption.Never:
                        m_rbtnNever.Checked = true;
                        break;
                }
            }
        }

        #endregion
    }
}
