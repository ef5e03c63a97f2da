/*
 * Manages a single dockable information window made of a toolstrip and an InfoContainer, created
 * on demand through Instance. BuildAndShowDlg finds or creates the named GuiForm, fills it, and
 * docks it when it is new. It then restores the saved splitter ratio and reloads the content; with
 * closeIfOpenIn it instead toggles a window that is already open. Application design-file and
 * model events make the dialog reload or clear its content. When the hosted form is disposed, the
 * ratio is saved and the dialog disposes itself: it unhooks those events, releases the form and
 * clears the singleton, so the next Instance builds a fresh dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Bentley.MicroStation.WinForms;
using Bentley.Windowing;
using Bentley.UI.Controls.WinForms;

namespace Bentley.APModeling.Info
{
  internal sealed partial class InfoDialog : IDisposable
  {
    #region member

    /// <summary>
    /// Backing field for Instance; DoDispose sets it back to null.
    /// </summary>
    static InfoDialog s_dialog;
    WindowContent m_windowContent;
    GuiForm m_guiForm;
    string m_formName;
    InfoContainer m_container;
    InfoToolStrip m_toolStrip;

    #endregion

    private InfoDialog()
    {
      m_formName = APModelingInfoApp.Instance.GetLocalizedString("FORM_APModelingInfo");

      APModelingInfoApp.Instance.NewDesignFileEvent += this.OnNewDesignFile;
      APModelingInfoApp.Instance.ModelChangedEvent += this.OnModelChanged;
    }

    private void DoFinalize()
    {
      this.DoDispose();
    }

    private void DoDispose()
    {
      APModelingInfoApp.Instance.NewDesignFileEvent -= this.OnNewDesignFile;
      APModelingInfoApp.Instance.ModelChangedEvent -= this.OnModelChanged;

      if (null != m_windowContent)
      {
        m_windowContent.Close();
        m_windowContent = null;
      }

      if (null != m_guiForm)
      {
        m_guiForm.RemoveAllControls();
        m_guiForm.Release();
        m_guiForm = null;
      }

      if (this == s_dialog)
        s_dialog = null;
    }

    /// <summary>
    /// Acts as a toggle for an existing window: a minimized window is restored, a tabbed window
    /// that is not active is brought forward, and only otherwise is the window closed.
    /// </summary>
    private void DoCloseIfOpen()
    {
      WindowContent wc = this.m_windowContent;

      if (null != wc)
      {
        if(wc.Minimized)
        {
          if(null != this.Adapter)
            this.Adapter.Restore();
        }
        else if (wc.Tabbed && !wc.Active)
          wc.Focus();
        else
        {
          wc.Close();
          m_windowContent = null;
        }
      }
    }

    unsafe private void LoadUserPrefs()
    {
      if (null != Container && null != APModelingInfoApp.Instance)
      {
        double splitScale = APModelingInfoApp.Instance.UserPref.infoDlg.splitScale;
        // A stored ratio outside the band set by the value behind Module1.fc_epsilonP falls back
        // to 0.3.
        if (*Module1.fc_epsilonP > splitScale || 1.0 - *Module1.fc_epsilonP < splitScale)
          splitScale = 0.3;
        int h = Container.Height - Container.SplitterWidth;
        // E.g. Height 500, SplitterWidth 4 and scale 0.3 give h = 496 and 496*0.3+0.5 = 149.3, so
        // 149.
        int splitDistance = (int)(h * splitScale + 0.5);
        if (Container.Panel1MinSize > splitDistance)
          splitDistance = Container.Panel1MinSize;
        if (h - Container.Panel2MinSize < splitDistance)
          splitDistance = h - Container.Panel2MinSize;
        // When the two minimum sizes overlap, the clamps above cannot both hold, and the splitter
        // is then left unchanged.
        if( Container.Panel1MinSize <= splitDistance && splitDistance <= h - Container.Panel2MinSize)
          Container.SplitterDistance = splitDistance;
      }
    }

    unsafe private void SaveUserPrefs()
    {
      if (null != Container && null != APModelingInfoApp.Instance)
      {
        int h = Container.Height - Container.SplitterWidth;
        double splitScale = (double)Container.SplitterDistance / (double)h;
        // Only a ratio strictly inside the epsilon band is stored, so a nearly collapsed panel
        // does not overwrite the saved preference.
        if (*Module1.fc_epsilonP < splitScale && 1.0 - *Module1.fc_epsilonP > splitScale)
          APModelingInfoApp.Instance.UserPref.infoDlg.splitScale = splitScale;
      }
    }

    private void OnFormClosing(object sender, FormClosingEventArgs e)
    {
      this.CloseOtherDialogs();
    }

    private void OnFormDisposed(object sender, EventArgs e)
    {
      if (null != this.Adapter)
      {
        // Handlers are removed before Dispose so the adapter cannot call back into a disposed
        // dialog.
        this.Adapter.Disposed -= this.OnFormDisposed;
        this.Adapter.FormClosing -= this.OnFormClosing;
      }

      this.SaveUserPrefs();
      if (this != null)
        this.Dispose();
    }

    private void OnNewDesignFile(Bentley.MicroStation.AddIn sender, Bentley.MicroStation.AddIn.NewDesignFileEventArgs e)
    {
      // Content reloads only after a file is opened; every other phase of this event clears it.
      if (Bentley.MicroStation.AddIn.NewDesignFileEventArgs.When.AfterDesignFileOpen == e.WhenCode)
        this.Reload();
      else
        this.Clear();
    }

    private void OnModelChanged(Bentley.MicroStation.AddIn sender, Bentley.MicroStation.AddIn.ModelChangedEventArgs e)
    {
      // Only a change of the active model triggers a reload; other kinds of model change are
      // ignored.
      if (Bentley.MicroStation.AddIn.ModelChangedEventArgs.ChangeType.Active == e.Change)
        this.Reload();
    }

    // the settings dialog and the dimension handles opened from this dialog go with it
    private void CloseOtherDialogs()
    {
      if (null != SettingDlg.Instance)
        SettingDlg.Instance.Close();
      // When the toolstrip reports dimensions on, the default command is started.
      if (this.ToolStrip.IsDimensionOn())
        Module1.mdlState_startDefaultCommand();
    }

    internal InfoContainer Container
    {
      get
      {
        if (null == m_container)
        {
          m_container = new InfoContainer();
        }

        return m_container;
      }
    }

    internal InfoToolStrip ToolStrip
    {
      get
      {
        if (null == m_toolStrip)
        {
          m_toolStrip = new InfoToolStrip();
        }

        return m_toolStrip;
      }
    }

    public InfoTreeView TreeView
    {
      get
      {
        return this.Container.TreeView;
      }
    }

    public PropertyPane PropPane
    {
      get
      {
        return this.Container.PropPane;
      }
    }

    public Adapter Adapter
    {
      get
      {
        GuiForm form = m_guiForm;
        if (null == form)
          return null;
        return form.WinformsControl as Adapter;
      }
    }

    #region static

    public static InfoDialog Instance
    {
      get
      {
        if (null == s_dialog)
        {
          s_dialog = new InfoDialog();
        }
        return s_dialog;
      }
    }

    public static bool HasInstance
    {
      get
      {
        return null != s_dialog;
      }
    }

    #endregion

    public void BuildAndShowDlg(bool closeIfOpenIn)
    {
      // GetForm returns the form already registered under this name, if any.
      m_guiForm = FormManager.Instance.GetForm(m_formName);
      if (null != m_guiForm && closeIfOpenIn)
      {
        this.DoCloseIfOpen();
      }
      else
      {
        bool createNew = false;
        if (null == m_guiForm)
        {
          m_guiForm = FormManager.Instance.CreateForm(m_formName, new InfoDialogCreator(), "");
          createNew = (null != m_guiForm);
        }

        // Controls are removed and added again each time, so a reused form holds exactly the
        // toolstrip above the container.
        m_guiForm.RemoveAllControls();
        m_guiForm.AddControl(this.ToolStrip);
        m_guiForm.AddControl(this.Container);

        if (createNew)
        {
          // Docking and the adapter event hookup happen only for a newly created form, so the
          // handlers are not added twice.
          m_windowContent = WindowManager.GetForMicroStation().DockPanel(m_guiForm.WinformsControl, "InfoDialog", m_formName, default(DockLocation), new Size(100, 100), new Size(100, 100));
          m_windowContent.CanDockHorizontally = false;

          if (null != this.Adapter)
          {
            // bind the dialog
            m_windowContent.Icon = this.Adapter.Icon;
            m_windowContent.IconName = this.Adapter.IconName;
            this.Adapter.Disposed += this.OnFormDisposed;
            this.Adapter.FormClosing += this.OnFormClosing;
          }
        }

        // Build
        m_guiForm.DoLayout();

        m_guiForm.Show();
        // Runs after layout and Show, so the split is computed from the displayed container
        // height.
        this.LoadUserPrefs();

        this.Reload();

        // A window that already existed is given focus after reloading.
        if (!createNew)
          if (null != m_windowContent)
            m_windowContent.Focus();
      }
    }

    public void Reload()
    {
      if (null != Container)
      {
        Container.Reload();
      }
    }

    public void Clear()
    {
      if (null != Container)
      {
        Container.Clear();
      }
    }

    ~InfoDialog()
    {
      // The finalizer path reaches DoDispose through DoFinalize, so it does the same cleanup as
      // Dispose().
      this.Dispose(false);
    }

    protected void Dispose(bool disposing)
    {
      if (disposing)
      {
        // dispose all managed resources
        this.DoDispose();
      }
      else
      {
        // dispose all unmanaged resources
        this.DoFinalize();
      }
    }

    #region IDisposable Members

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion
  }
}
