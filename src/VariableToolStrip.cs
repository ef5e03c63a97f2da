/*
 * Builds a toolbar of five image-only buttons for global variables and routes each click to the
 * matching method of SettingDlg.Instance.VariableView. Clicks are ignored while no SettingDlg
 * instance exists. Button images come from the application's shared image list, which is detached
 * again on dispose. ValidVarTypeDesc pairs a type description string with a supported flag.
 */
using System.Windows.Forms;
using System.Drawing;

using Bentley.UI.Controls.WinForms;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// The constructor creates and orders the buttons. OnItemClicked identifies the clicked button
    /// by reference, so each button field must be the same object that was added to Items.
    /// </summary>
    internal class VariableToolStrip : ToolBoxToolStrip
    {

        private ToolStripButton m_btnCopyTable;
        private ToolStripButton m_btnSave;
        private ToolStripButton m_btnDel;
        private ToolStripButton m_btnRefresh;
        private ToolStripButton m_btnAdd;


        /// <summary>
        /// Runs the base click handling first, then dispatches; a click on the separator, or on any
        /// item not matched below, does nothing.
        /// </summary>
        protected override void OnItemClicked(ToolStripItemClickedEventArgs e)
        {
            base.OnItemClicked(e);
            if ((SettingDlg.Instance != null) && (e != null) && (e.ClickedItem != null))
            {
                if (e.ClickedItem == this.m_btnSave)
                {
                    SettingDlg.Instance.VariableView.SaveGlobalVariables();
                }
                else if (e.ClickedItem == this.m_btnDel)
                {
                    SettingDlg.Instance.VariableView.DeleteSelectedGlobalVariable();
                }
                else if (e.ClickedItem == this.m_btnRefresh)
                {
                    SettingDlg.Instance.VariableView.UpdateGlobalVariables();
                }
                else if (e.ClickedItem == this.m_btnAdd)
                {
                    SettingDlg.Instance.VariableView.AddGlobalVariable();
                }
                else if (e.ClickedItem == this.m_btnCopyTable)
                {
                    SettingDlg.Instance.VariableView.VariableCopyTable();
                }
            }
        }

        public VariableToolStrip()
        {
            bool isOk = false;
            try
            {
                // Layout is suspended while the image list and buttons are added, and resumed
                // without an immediate layout pass.
                this.SuspendLayout();
                this.ShowItemToolTips = true;
                // The ImageKey values below, such as CopyTable and New, are looked up in this
                // shared list.
                ApmImageList imageList=APModelingInfoApp.Instance.ImageList;
                this.ImageList=imageList.ImageList;

                #region btnCopyTable ...

                this.m_btnCopyTable = new ToolStripButton();
                this.m_btnCopyTable.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_GV_CopyTable");
                this.m_btnCopyTable.Enabled = true;
                this.m_btnCopyTable.DisplayStyle = ToolStripItemDisplayStyle.Image;
                this.m_btnCopyTable.ImageKey = "CopyTable";

                #endregion

                #region btnSave ...

                this.m_btnSave = new ToolStripButton();
                this.m_btnSave.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_GV_Save");
                this.m_btnSave.Enabled = true;
                this.m_btnSave.DisplayStyle = ToolStripItemDisplayStyle.Image;
                this.m_btnSave.ImageKey = "Save";

                #endregion

                #region btnRefresh ...

                this.m_btnRefresh = new ToolStripButton();
                this.m_btnRefresh.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_GV_Refresh");
                this.m_btnRefresh.Enabled = true;
                this.m_btnRefresh.DisplayStyle = ToolStripItemDisplayStyle.Image;
                this.m_btnRefresh.ImageKey = "Refresh";

                #endregion

                #region btnDel ...

                this.m_btnDel = new ToolStripButton();
                this.m_btnDel.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_GV_Delete");
                this.m_btnDel.Enabled = true;
                this.m_btnDel.DisplayStyle = ToolStripItemDisplayStyle.Image;
                this.m_btnDel.ImageKey = "Delete";

                #endregion

                #region btnAdd ...

                this.m_btnAdd = new ToolStripButton();
                this.m_btnAdd.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_GV_Add");
                this.m_btnAdd.Enabled = true;
                this.m_btnAdd.DisplayStyle = ToolStripItemDisplayStyle.Image;
                this.m_btnAdd.ImageKey = "New";

                #endregion

                // Display order differs from creation order: Add, Delete, a separator, then
                // Refresh, Copy table and Save.
                this.Items.Add(this.m_btnAdd);
                this.Items.Add(this.m_btnDel);
                ToolStripSeparator   separator1 = new ToolStripSeparator();
                this.Items.Add(separator1);
                this.Items.Add(this.m_btnRefresh);
                this.Items.Add(this.m_btnCopyTable);
                this.Items.Add(this.m_btnSave);
                this.ResumeLayout(false);
                isOk = true;
            }
            finally
            {
                // If any step throws, the partly built strip is disposed before the exception
                // propagates.
                if (!isOk)
                    base.Dispose(true);
            }
        }

        private void ReleaseResources()
        {
            // Detaches the shared image list before the base disposal.
            this.ImageList = null;
        }

        #region Property BtnAdd ...

        /// <summary>
        /// Only the Add, Save and Delete buttons have accessors; Refresh and Copy table stay
        /// private.
        /// </summary>
        public ToolStripButton BtnAdd
        {
            get
            {
                return this.m_btnAdd;
            }
        }

        #endregion

        #region Property BtnSave ...

        public ToolStripButton BtnSave
        {
            get
            {
                return this.m_btnSave;
            }
        }

        #endregion

        #region Property BtnDel ...

        public ToolStripButton BtnDel
        {
            get
            {
                return this.m_btnDel;
            }
        }

        #endregion


        protected override void Dispose(bool disposing)
        {
            // ReleaseResources runs only when disposing, and base.Dispose(true) follows even if it
            // throws.
            if (disposing)
                try
                {
                    this.ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            else
                base.Dispose(false);
        }
    }




    /// <summary>
    /// Plain holder with public fields: TypeDesc is a description string and Supported a flag. The
    /// parameterless constructor leaves them null and false.
    /// </summary>
    internal class ValidVarTypeDesc
    {
        public string TypeDesc;
        public bool Supported;

        public ValidVarTypeDesc(string desc, bool supported)
        {
            TypeDesc = desc;
            Supported = supported;
        }

        public ValidVarTypeDesc()
        {
        }
    }
}
