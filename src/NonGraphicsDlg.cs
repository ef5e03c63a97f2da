/*
 * Shows the relationships page in a modeless dialog, with at most one instance held in a static
 * field. BuildAndShowDlg creates and shows it, restores it when minimized, or closes it when
 * asked. Disposing clears the static field so the next call builds a new dialog. The size is read
 * from user preferences when shown and written back on closing. The relationship list reloads on
 * show and whenever the active model changes.
 */
using System;
using System.Windows.Forms;

using Bentley.Internal.MicroStation.Interop;
using Bentley.Internal.MicroStation;
using Bentley.Ustn.Relationship;
using Bentley.Geometry;

using Bentley.ECObjects.Instance;

namespace Bentley.APModeling.Info
    {
    //======================================================================================
    // @bsiclass                                                    Mar.2017
    //======================================================================================
    /*---------------------------------------------------------------------------------**//**
    *  NonGraphicsDlg - Modeless Dialog box to represent the Parametric Relationships
    *  the selected element	
    +---------------+---------------+---------------+---------------+---------------+------*/
    internal sealed class NonGraphicsDlg : Bentley.MicroStation.WinForms.Adapter
    {
        /// <summary>
        /// Relationship page created on first access through GvControl; the toolbar, view and list
        /// properties all reach their controls through it.
        /// </summary>
        GvRelationshipPage m_control;
        /// <summary>
        /// Static, so centring happens only on the first show in the process, not each time a new
        /// dialog is built.
        /// </summary>
        static bool s_isFirstStart = true;
        /// <summary>
        /// The open dialog, or null. BuildAndShowDlg sets it and DetachHandlers clears it.
        /// </summary>
        static NonGraphicsDlg s_instance = null;
        
        private NonGraphicsDlg()
        {
            bool succeeded = false;

            // If any setup step throws, the finally disposes the half-built dialog, which also
            // removes the handlers already attached.
            try
                {
                APModelingInfoApp.Instance.ModelChangedEvent += new Bentley.MicroStation.AddIn.ModelChangedEventHandler (this.OnModelChanged);
                FormClosing += new FormClosingEventHandler (this.OnFormClosing);

                SuspendLayout();
                Text = APModelingInfoApp.Instance.GetLocalizedString ("FORM_NonGraphics");
                
                AttachAsTopLevelForm (APModelingInfoApp.Instance, true);
                StartPosition = FormStartPosition.CenterScreen;
                AutoOpen = false;
                MaximizeBox  = false;
                NETDockable = false;
                SetHelpInfo (MdlConfigVar.GetExpandedConfigVar("_USTN_HELPNAMESPACE"), MdlConfigVar.GetExpandedConfigVar("_USTN_HELPTAG_APMODELING"));

                // Reading GvControl here creates the relationship page and adds it as the dialog's
                // content.
                Controls.Add (GvControl);

                ResumeLayout (false);
                PerformLayout();

                succeeded = true;
                }
            finally
                {
                if (false == succeeded)
                    Dispose (true);
                }
        }

        private void DetachHandlers ()
        {
            APModelingInfoApp.Instance.ModelChangedEvent -= new Bentley.MicroStation.AddIn.ModelChangedEventHandler (this.OnModelChanged);
            FormClosing -= new FormClosingEventHandler (this.OnFormClosing);

            // The static field is cleared only when this dialog is the registered one, so
            // disposing any other instance leaves it in place.
            if (this == s_instance)
                s_instance = null;
        }
    
        internal GvRelationshipPage GvControl
        {
            get 
            {
            if (null == m_control)
                m_control = new GvRelationshipPage();
            return m_control; 
            } 
        }

        internal GvRelationsToolStrip RelPageToolBar
        {
            get
            {
            return GvControl.RelToolStrip;
            }
        }

        internal GvRelationshipView RelationshipView
        {
            get
            {
            return GvControl.RelationshipView;
            }
        }

        internal GvRelationsListView ListView
        {
            get
            {
            return GvControl.ListView;
            }
        }

        public static NonGraphicsDlg Instance => s_instance;

        public static void BuildAndShowDlg (bool closeIfOpenIn)
            {
            // There are three outcomes. With no dialog, one is built and shown. A minimized dialog
            // is restored. An open one is closed only when closeIfOpenIn is true; otherwise
            // nothing happens.
            if (null == s_instance)
                {
                s_instance = new NonGraphicsDlg();
                s_instance.InitAndShow();
                }
            else if (FormWindowState.Minimized == s_instance.WindowState)
                s_instance.Restore();
            else if (true == closeIfOpenIn)
                s_instance.Close();
            }

        void InitAndShow()
            {
            // The size comes from stored preferences, so a dialog reopened later keeps the size
            // that SaveUserPrefs wrote.
            this.Size = new System.Drawing.Size (APModelingInfoApp.Instance.UserPref.setting.ngDlgWidth, APModelingInfoApp.Instance.UserPref.setting.ngDlgHeight);
        
            if (true == s_isFirstStart)
                {
                s_isFirstStart = false;
                Screen screen = Screen.FromHandle (System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
                System.Drawing.Rectangle rect = new System.Drawing.Rectangle();
                
                if (null != screen)
                    rect = screen.WorkingArea;
                else
                    rect = Screen.PrimaryScreen.WorkingArea;

                System.Drawing.Point myPoint = new System.Drawing.Point();
                // Centres on the screen holding the process's main window, falling back to the
                // primary screen. For example, a working area 1920 wide at left 0 and a dialog 800
                // wide give delta 560 and X 560.
                int delta = (int)((rect.Width - this.Width) / 2);
                myPoint.X = rect.Left + delta;
                delta = (int)((rect.Height - this.Height) / 2);
                myPoint.Y = rect.Top + delta;
                this.SetLocation (myPoint);
                }
            
            // The dialog is shown first; then the view's preferences and the relation data are
            // loaded, and the window is updated.
            Show();
            LoadUserPrefs();
            LoadData();
            Update();
            }

        void OnModelChanged (Bentley.MicroStation.AddIn addIn, Bentley.MicroStation.AddIn.ModelChangedEventArgs e)
            {
            // Only a change of the active model reloads the list; other change kinds are ignored.
            if (Bentley.MicroStation.AddIn.ModelChangedEventArgs.ChangeType.Active == e.Change)
                LoadData();
            }

        void OnFormClosing (Object sender, FormClosingEventArgs e)
            {
            // Preferences are saved only if the close has not been cancelled.
            if (false == e.Cancel)
                SaveUserPrefs();
            }

        void LoadUserPrefs()
        {
        if (null == APModelingInfoApp.Instance.UserPref)
            return;
        
        RelationshipView.LoadUserPrefs();
        }

        void SaveUserPrefs()
        {
        if (null == APModelingInfoApp.Instance.UserPref)
            return;
        
        // Width and height go into the same preference settings that InitAndShow reads on the next
        // show.
        APModelingInfoApp.Instance.UserPref.setting.ngDlgWidth = this.Width;
        APModelingInfoApp.Instance.UserPref.setting.ngDlgHeight = this.Height;
        RelationshipView.SaveUserPrefs();
        }


        void LoadData()
        {
        ListView.UpdateRelations();
        }

        protected override void Dispose (bool b)
        {
            // The disposing path removes the event handlers and clears s_instance before the base
            // dispose. The try/finally keeps the base dispose running even if detaching throws.
            if (b)
                {
                try
                    {
                    DetachHandlers ();
                    }
                finally
                    {
                    base.Dispose (true);
                    }
                }
            else
                {
                base.Dispose (false);
                }
        }
    }
    }
