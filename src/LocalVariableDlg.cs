/*
 * A modal dialog that shows and edits the local variables of one APM element node. BuildAndShowDlg
 * builds the single instance for the node. InitAndShow sizes it from the user preferences, centres
 * it on the first showing since load, loads the variables and shows it modally, then disposes it
 * so the next call builds a new one. OK saves the variables when the view reports changes and
 * keeps the dialog open if saving fails. Closing stores the size back into the user preferences.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Bentley.Internal.MicroStation.Interop;
using Bentley.MicroStation.WinForms;
using Bentley.Windowing;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// Define LocalVariableDlg class.
    /// </summary>
    internal sealed class LocalVariableDlg : Bentley.MicroStation.WinForms.Adapter
    {
        #region NestedClasses

        #endregion NestedClasses

        #region Fields

        #region Statics

        /// <summary>
        /// Static, so only the first dialog shown since load is centred by InitAndShow; later
        /// dialogs are not moved there.
        /// </summary>
        private static bool s_isFirstStart = true;

        #endregion Statics

        /// <summary>
        /// Declare an instance of the dialog for the singleton technique.
        /// </summary>
        private static LocalVariableDlg s_instance = null;

        /// <summary>
        /// Created through the LocVarView getter in the constructor. LoadData and ClickBtnOk use
        /// the field directly and rely on that.
        /// </summary>
        private LocalVariableView m_locVarView = null;//Local variable view

        private LocalVariableStrip m_locaVarToolStrip = null;//Local variable strip

        private Button m_btnOk;//Ok
        private Button m_btnCancel;//Cancel
        private Panel m_panel;//Panel

        #endregion Fields

        #region Constructors
        /// <summary>
        /// Construct new Local-Variable dialog.
        /// </summary>
        /// <param name="node"></param>
        private LocalVariableDlg(ApmElemNode node)
        {
            // If any step throws, success stays false and the finally disposes the partly built
            // form before the exception leaves the constructor.
            bool success = false;
            try
            {
                this.m_panel = new System.Windows.Forms.Panel();
                this.m_btnOk = new System.Windows.Forms.Button();
                this.m_btnCancel = new System.Windows.Forms.Button();
                this.SuspendLayout();

                this.Text = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_LV_Manager");
                this.AttachAsTopLevelForm(APModelingInfoApp.Instance, true);
                //
                // this
                // 
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                ApmUserPref.Setting userPref = APModelingInfoApp.Instance.UserPref.setting;
                // The stored size is the outer window size written by SaveUserPrefs, so the
                // caption height is taken off the height to get a client height. For example, a
                // stored 400 with a 23-pixel caption gives 377. The width is used as it is.
                this.ClientSize = new System.Drawing.Size(APModelingInfoApp.Instance.UserPref.setting.lvDlgWidth, userPref.lvDlgHeight - SystemInformation.CaptionHeight);
                this.AutoOpen = false;
                this.MaximizeBox = false;
                this.NETDockable = false;
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.AcceptButton = this.m_btnOk;
                this.CancelButton = this.m_btnCancel;
                this.SetHelpInfo(MdlConfigVar.GetExpandedConfigVar("_USTN_HELPNAMESPACE"), MdlConfigVar.GetExpandedConfigVar("_USTN_HELPTAG_APMODELING"));
                //
                //panel
                //
                this.m_panel.SuspendLayout();
                this.m_panel.Dock = System.Windows.Forms.DockStyle.Bottom;
                // A 40-pixel band docked to the bottom that holds the two buttons.
                this.m_panel.Size = new System.Drawing.Size(this.ClientSize.Width, 40);
                this.m_panel.Location = new System.Drawing.Point(0, this.ClientSize.Height - this.m_panel.Size.Height);
                this.m_panel.Name = "";
                this.m_panel.TabStop = false;
                #region Controls

                #region m_btnOk
                this.m_btnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
                this.m_btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.m_btnOk.Size = new System.Drawing.Size(75, 23);
                // With the 75 by 23 button, OK spans from 200 to 125 pixels left of the right edge
                // and is centred vertically at (40 - 23) / 2 = 8.
                this.m_btnOk.Location = new Point(
                    this.ClientSize.Width - 200,
                    (this.m_panel.Size.Height - this.m_btnOk.Size.Height) / 2);
                this.m_btnOk.TabIndex = 0;
                this.m_btnOk.Text = APModelingInfoApp.Instance.GetLocalizedString("BUTTON_OK");
                this.m_btnOk.UseVisualStyleBackColor = true;
                this.m_btnOk.Click += new System.EventHandler(this.ClickBtnOk);
                #endregion
                #region m_btnCancel
                this.m_btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
                this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.m_btnCancel.Size = this.m_btnOk.Size;
                // Cancel starts 85 pixels from the right edge, leaving 40 pixels between the
                // buttons and 10 at the edge. Both anchors keep the buttons at the bottom right
                // when the dialog is resized.
                this.m_btnCancel.Location = new Point(this.ClientSize.Width - 85, this.m_btnOk.Location.Y);
                this.m_btnCancel.TabIndex = 1;
                this.m_btnCancel.Text = APModelingInfoApp.Instance.GetLocalizedString("BUTTON_Cancel");
                this.m_btnCancel.UseVisualStyleBackColor = true;
                #endregion

                #endregion

                //
                //add Controls
                //
                this.m_panel.Controls.Add(this.m_btnOk); 
                this.m_panel.Controls.Add(this.m_btnCancel);
                // The node must reach the view here, before LoadData runs in InitAndShow.
                LocVarView.DataNode = node;
                this.Controls.Add(LocVarView);
                this.Controls.Add(this.m_panel);
                this.Controls.Add(LocaVarToolStrip);
                m_panel.ResumeLayout(false);
                this.ResumeLayout(false);
                this.PerformLayout(); 
                success = true;
            }
            finally
            {
                if (!success)
                    base.Dispose(true);
            }
            return;
        }

        #endregion Constructors

        #region Methods

        #region Private Methods

        /// <summary>
        /// Dialog initialize, to
        /// 1- center the dialog on the screen when first started
        /// 2- load data to dialog
        /// 3- show the dialog
        /// </summary>
        private void InitAndShow()
        {
            Size wsize = new Size(APModelingInfoApp.Instance.UserPref.setting.lvDlgWidth, APModelingInfoApp.Instance.UserPref.setting.lvDlgHeight);
            // Restores the outer size from preferences, the same values that SaveUserPrefs stores.
            this.Size = wsize;
            // only center the dialog when first start
            if (s_isFirstStart)
            {
                s_isFirstStart = false;
                // Falls back to the primary screen when no screen is found for the main window.
                Screen currScreen = Screen.FromHandle(Process.GetCurrentProcess().MainWindowHandle);
                Rectangle area;
                if (currScreen != null)
                    area = currScreen.WorkingArea;
                else
                    area = Screen.PrimaryScreen.WorkingArea;
                Point newPoint = new Point();
                // Centres the dialog in the working area. For a 1920-wide area at left 0 and a
                // 600-wide dialog, X = 0 + (1920 - 600) / 2 = 660.
                int codeWidth = ((area.Width - this.Width) / 2);
                newPoint.X = area.Left + codeWidth;
                int codeHeight = ((area.Height - this.Height) / 2);
                newPoint.Y = area.Top + codeHeight;
                this.SetLocation(newPoint);
            }
            // Load data to dialog
            LoadData();
            // initializing complete. Show dialog
            ShowDialog();

            // Reached after the modal dialog closes. Disposing and clearing the instance means the
            // next BuildAndShowDlg builds a new dialog for its node.
            if(null != LocalVariableDlg.s_instance)
            {
                LocalVariableDlg.s_instance.Dispose();
                LocalVariableDlg.s_instance = null;
            }
        }
        private void LoadData()
        {
             m_locVarView.LoadLocalVariables();
        }

        #endregion Private Methods

        #region Protected Methods

        #region MessageHandling
        private void ClickBtnOk(object sender, EventArgs e)
        {

            var view = this.m_locVarView;
            // Saves only when the view reports changes. If saving fails, DialogResult None keeps
            // the modal dialog open instead of closing it with OK.
            if (view.NeedToSave && !view.SaveVariables())
            {
                DialogResult = DialogResult.None;
            }

        }

        #endregion MessageHandling

        /// <summary>
        /// Handles the Closing event of the dialog.
        /// PRE: None
        /// POST: Save the last user preferences.
        /// </summary>
        /// <param name="e"></param>
        protected override sealed void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every close, whether through OK or Cancel, so the size is kept either way.
            SaveUserPrefs();
            base.OnClosing(e);
        }

        /// <summary>
        /// Save last used dialog size.
        /// PRE: None
        /// POST: Last used dialog size is saved in user preferences.
        /// </summary>
        private void SaveUserPrefs()
        {
            // Stores the outer Height and Width, which the constructor and InitAndShow read back.
            APModelingInfoApp.Instance.UserPref.setting.lvDlgHeight = this.Height;
            APModelingInfoApp.Instance.UserPref.setting.lvDlgWidth = this.Width;
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Create and show local variable manager
        /// PRE: Element should be apm element, and it have local variables
        /// POST: Local variable manager is showed
        /// </summary>
        /// <param name="node">Seclected node</param>
        
        public static void BuildAndShowDlg(bool closeIfOpenIn, ApmElemNode node)
        {
            // The node is used only when a new dialog is built; an existing instance is shown as
            // it is.
            if (null == s_instance)
                s_instance = new LocalVariableDlg(node);
            s_instance.InitAndShow();

        }
        public static LocalVariableDlg Instance { get { return s_instance; } }
        #endregion Public Methods

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets LocaVarToolStrip property.
        /// PRE: None
        /// POST: Local-Variable segment drop down ToolStrip control is returned.
        /// </summary>
        public LocalVariableStrip LocaVarToolStrip
        {
            get
            {
                // Created on first access and reused afterwards.
                return m_locaVarToolStrip ?? (m_locaVarToolStrip = new LocalVariableStrip());
            }
        }

        /// <summary>
        /// Gets current variable information control.
        /// PRE: None
        /// POST: Current variable information control is returned.
        /// </summary>
        public LocalVariableView LocVarView
        {
            get
            {
                return m_locVarView ?? (m_locVarView = new LocalVariableView());
            }
        }

        #endregion Properties

        protected override sealed void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
    
}
