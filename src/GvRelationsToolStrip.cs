/*
 * Toolbar for the relations list: OnItemClicked routes each button click to the matching operation
 * on the list view of the NonGraphicsDlg instance. The constructor builds eight image-only buttons
 * from the application's shared image list and places six of them, in groups split by two
 * separators. The getters hand out the button objects so other code can reach their state.
 * Disposal detaches the image list before the base cleanup runs.
 */
#region Namespaces
using System.Windows.Forms;

using Bentley.Interop.MicroStationDGN;
using Bentley.UI;
using Bentley.UI.Controls.WinForms;
#endregion 

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// 关联列表的工具栏
    /// </summary>
    internal class GvRelationsToolStrip : ToolBoxToolStrip
    {
        private ToolStripButton m_btnRefresh;
        private ToolStripButton m_btnDelete;
        private ToolStripButton m_btnLock;
        private ToolStripButton m_btnLockReverse;
        private ToolStripButton m_btnCheckAll;
        private ToolStripButton m_btnUncheckAll;
        private ToolStripButton m_btnResetAll;
        private ToolStripButton m_btnPMDialog;

        /// <summary>
        /// The base handler runs first, and a click does nothing while the dialog instance is null.
        /// Buttons are matched by reference, so each button maps to exactly one list view call.
        /// </summary>
        protected override void OnItemClicked(ToolStripItemClickedEventArgs e)
        {
            base.OnItemClicked(e);
            if (null != e && null != e.ClickedItem && null != NonGraphicsDlg.Instance)
            {
                if (e.ClickedItem == m_btnRefresh)
                {
                    NonGraphicsDlg.Instance.ListView.UpdateRelations();
                }
                else if (e.ClickedItem == m_btnDelete)
                {
                    NonGraphicsDlg.Instance.ListView.DeleteRelations();
                }
                else if (e.ClickedItem == m_btnLock)
                {
                    NonGraphicsDlg.Instance.ListView.LockRelation();
                }
                else if (e.ClickedItem == m_btnLockReverse)
                {
                    NonGraphicsDlg.Instance.ListView.ReverseLockRelations();
                }
                else if (e.ClickedItem == m_btnCheckAll)
                {
                    NonGraphicsDlg.Instance.ListView.SelectAllRelations();
                }
                else if (e.ClickedItem == m_btnUncheckAll)
                {
                    NonGraphicsDlg.Instance.ListView.UnselectAllRelations();
                }
                else if (e.ClickedItem == m_btnResetAll)
                {
                    NonGraphicsDlg.Instance.ListView.ResetAll();
                }
                else if (e.ClickedItem == m_btnPMDialog)
                {
                    NonGraphicsDlg.Instance.ListView.OpenAPMInfoDialog();
                }
            }
        }

        /// <summary>
        /// Tooltips come from localized strings, and every ImageKey must name an image in the
        /// shared list for the button to show a picture.
        /// </summary>
        public GvRelationsToolStrip()
        {
            this.SuspendLayout();
            this.ShowItemToolTips = true;
            ApmImageList imageList = APModelingInfoApp.Instance.ImageList;
            this.ImageList = imageList.ImageList;

            // 工具条
            m_btnRefresh = new ToolStripButton();
            m_btnRefresh.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_GV_Refresh");
            m_btnRefresh.Enabled = true;
            m_btnRefresh.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_btnRefresh.ImageKey = "Refresh";

            m_btnDelete = new ToolStripButton();
            m_btnDelete.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_GV_DelRel");
            m_btnDelete.Enabled = true;
            m_btnDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_btnDelete.ImageKey = "Delete";

            m_btnLock = new ToolStripButton();
            m_btnLock.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_GV_LockRel");
            m_btnLock.Enabled = true;
            m_btnLock.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_btnLock.ImageKey = "Lock";
            
            m_btnLockReverse = new ToolStripButton();
            m_btnLockReverse.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_GV_LockReverse");
            m_btnLockReverse.Enabled = true;
            m_btnLockReverse.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_btnLockReverse.ImageKey = "GVLockReverse";
            
            m_btnCheckAll = new ToolStripButton();
            m_btnCheckAll.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_GV_SelAllRel");
            m_btnCheckAll.Enabled = true;
            m_btnCheckAll.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_btnCheckAll.ImageKey = "CheckAll";

            m_btnUncheckAll = new ToolStripButton();
            m_btnUncheckAll.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_GV_UnselAllRel");
            m_btnUncheckAll.Enabled = true;
            m_btnUncheckAll.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_btnUncheckAll.ImageKey = "UnCheckAll";

            m_btnResetAll = new ToolStripButton();
            m_btnResetAll.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_GV_Reset");
            // The reset and property-dialog buttons start disabled and ignore clicks until
            // something enables them through ResetAll or PMDialog.
            m_btnResetAll.Enabled = false;
            m_btnResetAll.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_btnResetAll.ImageKey = "Reset";

            m_btnPMDialog = new ToolStripButton();
            m_btnPMDialog.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_GV_NonGraphic");
            m_btnPMDialog.Enabled = false;
            m_btnPMDialog.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_btnPMDialog.ImageKey = "ShowNamedGroup";

            ToolStripSeparator sep1 = new ToolStripSeparator();
            ToolStripSeparator sep2 = new ToolStripSeparator();

            // The display order differs from the field order, with lock-reverse placed before
            // lock. The check-all and uncheck-all buttons are not added, so they do not appear on
            // this strip, and their branches in OnItemClicked are not reached from here.
            this.Items.Add(m_btnRefresh);
            this.Items.Add(m_btnDelete);
            this.Items.Add(sep1);
            this.Items.Add(m_btnLockReverse);
            this.Items.Add(m_btnLock);
            this.Items.Add(m_btnResetAll);
            this.Items.Add(sep2);
            this.Items.Add(m_btnPMDialog);
            this.ResumeLayout(false);
        }
        
        /// <summary>
        /// Called only from Dispose(true); clears the strip's reference to the shared image list
        /// before base disposal runs.
        /// </summary>
        private void Destructor()
        {
            this.ImageList = null;
        }

        /// <summary>
        /// These getters return the button objects themselves, so callers can enable, disable or
        /// restyle them directly.
        /// </summary>
        public ToolStripButton Lock
        {
            get { return m_btnLock; }
        }

        public ToolStripButton Delete
        {
            get { return m_btnDelete; }
        }

        public ToolStripButton LockReverse
        {
            get { return m_btnLockReverse; }
        }

        public ToolStripButton CheckAll
        {
            get { return m_btnCheckAll; }
        }

        public ToolStripButton UncheckAll
        {
            get { return m_btnUncheckAll; }
        }

        public ToolStripButton ResetAll
        {
            get { return m_btnResetAll; }
        }

        public ToolStripButton PMDialog
        {
            get { return m_btnPMDialog; }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // This class's own cleanup runs only on explicit disposal; the base call in
                // finally always runs.
                if (disposing)
                {
                    Destructor();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }   
    }
}
