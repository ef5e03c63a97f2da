/*
 * Runs one settings dialog for the add-in, attached to it as a top-level form, and a small toolbar
 * used by a local-variable dialog. BuildAndShowDlg creates the single instance kept in s_instance,
 * or restores or closes an existing one. InitAndShow sizes the dialog from user preferences,
 * centers it on the first open of the session, shows it, then loads preferences and data into the
 * tab pages. Closing asks about unsaved global variables unless the design file is closing, then
 * writes preferences and may save tool settings. Dispose unhooks the add-in events and clears
 * s_instance, so the next call builds a fresh dialog.
 */
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;


using MCDebug = System.Diagnostics.Debug;

using Bentley.Interop.MicroStationDGN;
using Bentley.Internal.MicroStation.Interop;
using Bentley.MicroStation;
using Bentley.UI;
using Bentley.UI.Controls;
using Bentley.UI.Controls.ECPropertyPane;
using Bentley.UI.Controls.WinForms;
using Bentley.UI.Threading;
using Bentley.MicroStation.WinForms;
using Bentley.Windowing;
using Bentley.APModeling.Info;


namespace Bentley.APModeling.Info
{
	internal sealed partial class SettingDlg : Bentley.MicroStation.WinForms.Adapter
	{
		/// <summary>
		/// Created lazily by TabControl, so every view accessor below reaches the same tab control;
		/// the constructor adds it to the form.
		/// </summary>
		private SettingTab m_tabControl = null;
		/// <summary>
		/// Set only when the design file is about to close; OnFormClosing then skips the
		/// unsaved-variable prompt.
		/// </summary>
		private bool m_isMSClosing;
		internal SettingTab TabControl
		{
			get
			{
				if(null == m_tabControl)
				{
					m_tabControl = new SettingTab();
				}
				return m_tabControl;
			}
		}
		internal VariableToolStrip VarPageToolBar
		{
			get { return TabControl.VariablePage.VarToolStrip; }
		}
		internal GvInterpreterView InterpreterView
		{
			get { return TabControl.InterpreterPage.InterpreterView; }
		}
		internal GvVariableView VariableView
		{
			get { return TabControl.VariablePage.VariableView; }
		}
		internal ToolSettingView ToolSetView
		{
			get { return TabControl.ToolSetPage.ToolSetView; }
		}
		internal OthersView OtherSettingView
		{
			get { return TabControl.OtherSettingPage.OtherSettingView; }
		}
		// Instance property
		private static SettingDlg s_instance = null;
		/// <summary>
		/// Null until BuildAndShowDlg creates the dialog, and null again once disposal clears it.
		/// </summary>
		public static SettingDlg Instance
		{
			get { return s_instance; }
		}
		#region creator static method
		//  When using ReparentControl, leaving out this attribute caused it to crash,
		//  because p/invoke can have some critical issue when passing boolean between
		//  C++ and C#
		public static void BuildAndShowDlg(
			bool closeIfOpenIn)
		{
			// There are three outcomes: with no dialog, one is built and shown; a minimized dialog
			// is restored; an open dialog is closed only when closeIfOpenIn is true and is
			// otherwise left as it is.
			if(null == s_instance) // construct and show
			{
				s_instance = new SettingDlg();
				s_instance.InitAndShow();
			}
			else if(s_instance.WindowState == FormWindowState.Minimized)
			{
				s_instance.Restore();
			}
			else if(closeIfOpenIn)
			{
				s_instance.Close();
			}
		}
		#endregion // creator static method
		#region create and close
		private SettingDlg()
		{
			// Becomes true only after every step succeeds; if a step throws, the finally block
			// disposes the partly built form, which also unhooks any events already subscribed.
			bool releaseOnException = false;
			try
			{
				m_isMSClosing = false;
				// These subscriptions are removed in ReleaseUnmanageResource, which Dispose calls.
				APModelingInfoApp.Instance.ModelChangedEvent += OnModelChanged;
			    APModelingInfoApp.Instance.NewDesignFileEvent += OnDesignFileClosing;
				this.FormClosing += OnFormClosing;
				// form properties
				this.SuspendLayout();
				Text = APModelingInfoApp.Instance.GetLocalizedString("FORM_ApmSetting");
				AttachAsTopLevelForm(APModelingInfoApp.Instance, true);
				StartPosition = FormStartPosition.CenterScreen;
				AutoOpen = false;
				this.MaximizeBox = false;
				NETDockable = false;
				this.SetHelpInfo(MdlConfigVar.GetExpandedConfigVar("_USTN_HELPNAMESPACE"),
								 MdlConfigVar.GetExpandedConfigVar("_USTN_HELPTAG_APMODELING"));
				
				this.Controls.Add(this.TabControl);
				this.ResumeLayout(false);
				this.PerformLayout();
				releaseOnException = true;
			}
			finally
			{
				if(false == releaseOnException)
				{
					Dispose(true);
				}
			}
		}
		private void ReleaseUnmanageResource()
		{
			APModelingInfoApp.Instance.ModelChangedEvent -= OnModelChanged;
            APModelingInfoApp.Instance.NewDesignFileEvent -= OnDesignFileClosing;
			this.FormClosing -= OnFormClosing;
			// Only the current shared instance clears s_instance, so disposing any other instance
			// leaves the live one in place.
			if(this == s_instance)
			{
				s_instance = null;
			}
		}
		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			// A close driven by the design file closing skips the prompt entirely.
			if(false == m_isMSClosing)
			{
				// The prompt appears only while the variable toolbar's Save button is enabled.
				if(true == VarPageToolBar.BtnSave.Enabled)
				{
					// activate variable page
					TabControl.SelectedTab = TabControl.VariablePage;  // the index number is not always 0
					// show dialog
					string msg = APModelingInfoApp.Instance.GetLocalizedString("MSG_GV_Save");
					string title = APModelingInfoApp.Instance.GetLocalizedString("FORM_ApmSetting");
					DialogResult result = System.Windows.Forms.MessageBox.Show(this, msg, title,
						MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk);
					// Cancel keeps the form open; Yes keeps it open only if saving fails; No
					// closes without saving.
					if(DialogResult.Cancel == result)
					{
						e.Cancel = true;
					}
					else if(DialogResult.Yes == result)
					{
						if(false == VariableView.SaveGlobalVariables())
						{
							e.Cancel = true;
						}
					}
				}
			}
			// Preferences and tool settings are written only when no branch above cancelled the
			// close, including host-driven closes.
			if(!e.Cancel)
			{
				// save user pref
				SaveUserPrefs();
				
				// save unsaved APMTFD files
				if (ToolSettingDoc.Instance.AutoSave && ToolSettingDoc.Instance.ValidateSavePath())
				{
                    ToolSettingDoc.Instance.Save(ToolSettingDoc.Instance.SavePath);
				}
			}
		}
		private void OnModelChanged(AddIn sender, AddIn.ModelChangedEventArgs e)
		{
			// the values of the tool settings show in the units of the active model
			ToolSetView.GridView.Refresh(Bentley.Internal.MicroStation.ModelReference.Active);
		}
		private void OnDesignFileClosing(AddIn sender, AddIn.NewDesignFileEventArgs e)
		{
			// Only the before-close phase acts; other phases of the design-file event are ignored.
			if(AddIn.NewDesignFileEventArgs.When.BeforeDesignFileClose == e.WhenCode)
			{
				// the design file of the global variables goes: no question about them
				m_isMSClosing = true;
				Close();
			}
		}
		#endregion // create and close
		#region data accessing
		private void LoadData()
		{
			VariableView.LoadVariables();
			InterpreterView.LoadInterpreteres();
			ToolSetView.Reload();
		}
		private void LoadUserPrefs()
		{
			// Does nothing when no preference object exists.
			if(null != APModelingInfoApp.Instance.UserPref)
			{
				ToolSetView.LoadUserPrefs();
				OtherSettingView.LoadUserPrefs();
			}
		}
		private void SaveUserPrefs()
		{
			if(null != APModelingInfoApp.Instance.UserPref)
			{
				// Save dialog information
				APModelingInfoApp.Instance.UserPref.setting.dlgWidth = Width;
				APModelingInfoApp.Instance.UserPref.setting.dlgHeight = Height;
				// The stored size and tab index are read back by InitAndShow the next time the
				// dialog opens.
				APModelingInfoApp.Instance.UserPref.setting.dlgPageIndx = TabControl.SelectedIndex;
				// save ToolSetView
				ToolSetView.SaveUserPrefs();
			}
		}
		#endregion // data accessing
		#region show dialog
		//	static bool	whether it's the first time that the settings dialog is invoked in current session
		private static bool s_isFirstStart = true;
		private void InitAndShow()
		{
			// Size and the selected tab come from the preferences that SaveUserPrefs wrote on the
			// last close.
			Size defSize = new Size(APModelingInfoApp.Instance.UserPref.setting.dlgWidth, APModelingInfoApp.Instance.UserPref.setting.dlgHeight);
			this.Size = defSize;
			TabControl.SelectedIndex = APModelingInfoApp.Instance.UserPref.setting.dlgPageIndx;
			// Centering runs only on the first open in the session, because s_isFirstStart is
			// static and shared by all instances.
			if(s_isFirstStart)
			{
				s_isFirstStart = false;
				// get the working area
				System.Windows.Forms.Screen msScreen = System.Windows.Forms.Screen.FromHandle(Process.GetCurrentProcess().MainWindowHandle);
				Rectangle workingArea = new Rectangle(); // empty rect
				if(null != msScreen)
				{
					workingArea = msScreen.WorkingArea;
				}
				else
				{
					workingArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
				}
				// calculate position(good looking)
				Point pt = new Point();
				int left, top;
				// Example: a working area 1920 wide starting at X 0 and a dialog 600 wide give
				// left = 660, so X = 660; a dialog wider than the area gives a negative offset.
				left = (workingArea.Width - this.Width) / 2;
				pt.X = workingArea.Left + left;
				top = (workingArea.Height - this.Height) / 2;
				pt.Y = workingArea.Top + top;
				this.SetLocation(pt);
			}
			// The form is shown first; preferences and then data are loaded into the views
			// afterwards.
			base.Show();
			LoadUserPrefs(); // user pref
			LoadData();
			this.Update();
		}
		#endregion // show dialog
		#region override
		/// <summary>
		/// The cleanup in ReleaseUnmanageResource (event unhooks, clearing the shared instance)
		/// runs only for explicit disposal. Base disposal runs in both paths, and the finally block
		/// ensures it still runs if the cleanup throws.
		/// </summary>
		protected sealed override void Dispose(
			bool disposing)
		{
			if(disposing)
			{
				try
				{
					// the normal tasks: dispose managed resource
					ReleaseUnmanageResource();
				}
				finally
				{
					// release unmanaged resource
					base.Dispose(disposing);
				}
			}
			else // if it's not called by Dispose(), there isn't any handle need releasing
			{
				base.Dispose(false);
			}
		}
		#endregion // override
	}	// end of class SettingDlg
	//////////////////////////////////////////////////////////////////////////
	// variable ToolStrip
	internal class LocalVariableStrip : Bentley.UI.Controls.WinForms.ToolBoxToolStrip
	{
		private ToolStripButton m_btnDelSelected;
		private ToolStripButton m_btnAdd;
		protected override void
		OnItemClicked(ToolStripItemClickedEventArgs e)
		{
			base.OnItemClicked(e);
			// Clicks act only while a local-variable dialog exists; otherwise only the base
			// handling runs.
			if(null != LocalVariableDlg.Instance && null != e && null != e.ClickedItem)
			{
				if(e.ClickedItem == m_btnDelSelected)
				{
					LocalVariableDlg.Instance.LocVarView.DeleteSelectedGlobalVariable();
				}
				else if(e.ClickedItem == m_btnAdd)
				{
					LocalVariableDlg.Instance.LocVarView.AddGlobalVariable();
				}
			}
		}
		public LocalVariableStrip()
		{
			// Same pattern as the dialog constructor: an exception before completion disposes the
			// partly built strip.
			bool releaseOnException = false;
			try
			{
				this.SuspendLayout();
                this.ShowItemToolTips = true;
				// ImageList container
				ApmImageList imageContainer = APModelingInfoApp.Instance.ImageList;
				this.ImageList = imageContainer.ImageList;
				// Construct all the items added into the Strip
				m_btnDelSelected = new ToolStripButton();
				m_btnDelSelected.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_GV_Delete");
				m_btnDelSelected.Enabled = true;
				m_btnDelSelected.DisplayStyle = ToolStripItemDisplayStyle.Image;
				m_btnDelSelected.ImageKey = "Delete";
				m_btnAdd = new ToolStripButton();
				m_btnAdd.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_GV_Add");
				m_btnAdd.Enabled = true;
				m_btnAdd.DisplayStyle = ToolStripItemDisplayStyle.Image;
				m_btnAdd.ImageKey = "New";
				
				// Add is inserted before Delete, so it appears first on the strip.
				this.Items.Add(m_btnAdd);
				this.Items.Add(m_btnDelSelected);
				
				this.ResumeLayout(false);
				releaseOnException = true;
			}
			finally
			{
				if(false == releaseOnException)
				{
					base.Dispose(true);
				}
			}
		}
		private void ReleaseUnmanageResource()
		{
			// Detaches the add-in's shared image list from the strip before base disposal runs.
			this.ImageList = null;
		}
		public ToolStripButton DelSelected
		{
			get { return m_btnDelSelected; }
		}
		protected override void Dispose(
			bool disposing)
		{
			if(disposing) // if it is called by Dispose(), the managed resource can be released
			{
				try
				{
					// the normal tasks: dispose managed resource
					ReleaseUnmanageResource();
				}
				finally
				{
					// release unmanaged resource
					base.Dispose(disposing);
				}
			}
			else // if it's not called by Dispose(), there isn't any handle need releasing
			{
				base.Dispose(false);
			}
		}
	} // end of LocalVariableStrip
}
