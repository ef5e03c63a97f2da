/*
 * A toolbar for the info dialog, built in the constructor. Each click handler forwards to the tree
 * view of the shared InfoDialog instance, or opens the settings or local variable dialog. Most
 * buttons start disabled, so their state depends on later calls. RefreshState sets them from the
 * currently selected tree node, and SetPreviousNextState sets the navigation buttons from a
 * position and a count. The dimension toggle is kept in step with the user preference
 * infoDlg.isDimensionOn in both directions: the constructor reads it and each click writes it.
 */
namespace Bentley.APModeling.Info
    {
    using System;
    using System.Windows.Forms;
    using Bentley.MicroStation;
    using Bentley.MicroStation.WinForms.Controls;
    using Bentley.Interop.MicroStationDGN;
    using Microsoft.Win32;

    using Bentley.APModeling;

    /// <summary> InfoToolStrip </summary>
    /// <remarks>
    /// </remarks>
    internal class InfoToolStrip : Bentley.UI.Controls.WinForms.ToolBoxToolStrip
        {
        /// <summary>
        /// Buttons are kept as fields so that RefreshState, SetPreviousNextState and IsDimensionOn
        /// can read or change their Enabled, Checked and tooltip state after construction.
        /// </summary>
        private ToolStripButton     m_btnApply;
        private ToolStripSplitButton m_btnLock;
        private ToolStripSplitButton m_btnUnLock;
        private ToolStripButton     m_btnRemove;
        private ToolStripButton     m_btnSetting;
        private ToolStripButton     m_btnDimension;
        private ToolStripButton     m_btnLocalVar;
        private ToolStripButton     m_btnPrevious;
        private ToolStripButton     m_btnNext;
        private ToolStripButton     m_btnVisibleState;
        /// <summary>
        /// Drop-down entries of the lock split button; each entry calls exactly one lock or unlock
        /// routine on the tree view.
        /// </summary>
        private ToolStripMenuItem   m_tmiLockWithEditable;
        private ToolStripMenuItem   m_tmiLock;
        private ToolStripMenuItem   m_tmiUnLockWithReevaluate;
        private ToolStripMenuItem   m_tmiUnLockWithoutReevaluate;

        #region Events
        /// <summary> OnLockClick </summary>
        /// <remarks>lock root element</remarks>
        protected void OnLockClick(object sender, EventArgs e)
            {
                //lock with non editable
            InfoDialog.Instance.Container.TreeView.LockWithoutEditable();
            }

        /// <summary> OnLockWithEditableClick </summary>
        /// <remarks>lock root element</remarks>
        protected void OnLockWithEditableClick(object sender, EventArgs e)
            {
                //lock with editable
            InfoDialog.Instance.Container.TreeView.LockWithEditable();
            }

        /// <summary> OnUnLockWithReevaluate</summary>
        /// <remarks>unLock root element</remarks>
        protected void OnUnLockWithReevaluate(object sender, EventArgs e)
            {
                //unLock with reevaluation
            InfoDialog.Instance.Container.TreeView.UnLockWithReevaluate();
            }

        /// <summary> OnUnLockWithoutReevaluate</summary>
        /// <remarks>unLock root element</remarks>
        protected void OnUnLockWithoutReevaluate(object sender, EventArgs e)
            {
                //unLock without reevaluation
            InfoDialog.Instance.Container.TreeView.UnLockWithoutReevaluate();
            }

        /// <summary> OnApplyClick </summary>
        /// <remarks>apply modified nodes</remarks>
        protected void OnApplyClick(object sender, EventArgs e)
            {
                //apply to element
            InfoDialog.Instance.Container.TreeView.ApplyModifiedNodes();
            }

        /// <summary> OnRemoveClick </summary>
        /// <remarks>remove
        /// </remarks>
        protected void OnRemoveClick(object sender, EventArgs e)
            {
                //remove selected node
            InfoDialog.Instance.Container.TreeView.RemoveSelectedNode();
            }

        /// <summary> OnSettingClick</summary>
        /// <remarks>
        /// </remarks>
        protected void OnSettingClick(object sender, EventArgs e)
            {
            SettingDlg.BuildAndShowDlg(true);
            }

        /// <summary> OnDimensionClick</summary>
        /// <remarks>event for displaying dimensions of the selected feature
        /// </remarks>
        protected void OnDimensionClick(object sender, EventArgs e)
            {
            // CheckOnClick has already flipped Checked before Click is raised, so this stores the
            // new toggle state in the user preference, which the constructor reads back for the
            // next toolbar.
            APModelingInfoApp.Instance.UserPref.infoDlg.isDimensionOn = m_btnDimension.Checked;

            //now calling dimension
            InfoTreeView treeView = InfoDialog.Instance.Container.TreeView;

            // Without a tree view or a selection there is nothing to measure, so only the
            // preference change takes effect.
            if (null != treeView && null != treeView.SelectedNode)
                {
                // When an element node with children is selected, the selection moves to its last
                // child so the dimension tool can act on a feature. Changing SelectedNode here can
                // raise the tree view's own selection handling.
                if (null != treeView.SelectedNode.Tag as ApmElemNode && null != treeView.SelectedNode.LastNode)
                    treeView.SelectedNode = treeView.SelectedNode.LastNode;

                // This tests the selection that may just have moved. For example, if the element's
                // last child is not a FeatureNode, the selection still moves but no dimension tool
                // runs.
                if (null != treeView.SelectedNode.Tag as FeatureNode)
                    treeView.ProcessDimensionTool(new InfoNodeEventArgs(treeView.SelectedNode, InfoNodeAction.Selected));
                }
            }

        /// <summary> OnLocalVarClick</summary>
        /// <remarks>event to invoke local variable manager dlg
        /// </remarks>
        protected void OnLocalVarClick(object sender, EventArgs e)
            {
            // The local variable dialog needs an element node, so the selection is resolved
            // through InfoUtil.GetApmElemNode. If that returns null, no dialog opens.
            TreeNode treeNode = InfoDialog.Instance.Container.TreeView.SelectedNode;

            if (null != treeNode)
                {
                ApmElemNode apmNode = InfoUtil.GetApmElemNode(treeNode.Tag as IDataNode);

                if (null != apmNode)
                    LocalVariableDlg.BuildAndShowDlg(true, apmNode);
                }
            }

        /// <summary> OnPreviousClick</summary>
        /// <remarks>get previous element in tree view
        /// </remarks>
        protected void OnPreviousClick(object sender, EventArgs e)
            {
            // Moves to the previous element in the tree view; SetPreviousNextState governs whether
            // this button is enabled.
            InfoDialog.Instance.Container.TreeView.PreviousElement();
            }

        /// <summary> OnNextClick</summary>
        /// <remarks>get next element in tree view
        /// </remarks>
        protected void OnNextClick(object sender, EventArgs e)
            {
            InfoDialog.Instance.Container.TreeView.NextElement();
            }

        /// <summary> OnVisibleStateClick</summary>
        /// <remarks>change visible state of element
        /// </remarks>
        protected void OnVisibleStateClick(object sender, EventArgs e)
            {
            // Toggles visibility of the selected element; RefreshState updates this button's
            // tooltip to name the action it will take.
            InfoDialog.Instance.Container.TreeView.ChangeVisibleState();
            }
        #endregion Events

        #region Create
        /// <summary> InfoToolStrip </summary>
        /// <remarks>Constructor. Creates the toolstrip buttons.
        /// </remarks>
        public InfoToolStrip()
            {
            // ok becomes true only after every item is built and added. If any step throws, the
            // finally block disposes the partly built strip and the exception still propagates.
            bool ok = false;
            try
                {
                ShowItemToolTips = true;

                // The image list must be assigned before the buttons are set up: the ImageKey
                // values resolve against it, and the lock image is read directly from it below.
                ApmImageList imgLst     = APModelingInfoApp.Instance.ImageList;
                ImageList = imgLst.ImageList;

                m_btnApply  = new ToolStripButton();
                m_btnApply.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_ApplyChanges");
                // The apply button is created disabled and hidden.
                m_btnApply.Enabled = false;
                m_btnApply.ImageKey = "Apply";
                m_btnApply.Click += new EventHandler(OnApplyClick);
                m_btnApply.Visible = false;

                m_tmiLockWithEditable = new ToolStripMenuItem();
                m_tmiLockWithEditable.Name = "LockWithEditable";
                m_tmiLockWithEditable.Text = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_LockWithEditable");
                m_tmiLockWithEditable.Click += new EventHandler(OnLockWithEditableClick);

                m_tmiLock = new ToolStripMenuItem();
                m_tmiLock.Name = "Lock";
                m_tmiLock.Text = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_LockWithoutEditable");
                m_tmiLock.Click += new EventHandler(OnLockClick);

                m_tmiUnLockWithReevaluate = new ToolStripMenuItem();
                m_tmiUnLockWithReevaluate.Name = "UnLockWithReevaluate";
                m_tmiUnLockWithReevaluate.Text = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_UnLockWithReevaluate");
                m_tmiUnLockWithReevaluate.Click += new EventHandler(OnUnLockWithReevaluate);

                m_tmiUnLockWithoutReevaluate = new ToolStripMenuItem();
                m_tmiUnLockWithoutReevaluate.Name = "UnLockWithoutReevaluate";
                m_tmiUnLockWithoutReevaluate.Text = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_UnLockWithoutReevaluate");
                m_tmiUnLockWithoutReevaluate.Click += new EventHandler(OnUnLockWithoutReevaluate);

                // The split button shows lock, lock-with-editable, unlock-without-reevaluate and
                // unlock-with-reevaluate, in that order. Its image is taken directly from the
                // image list rather than set by key.
                m_btnLock = new ToolStripSplitButton();
                m_btnLock.DropDownItems.AddRange(new ToolStripItem[] { m_tmiLock,
                                                            m_tmiLockWithEditable,
                                                            m_tmiUnLockWithoutReevaluate,
                                                            m_tmiUnLockWithReevaluate});
                m_btnLock.DisplayStyle = ToolStripItemDisplayStyle.Image; 
                m_btnLock.Image = ImageList.Images["Lock"];
                // Magenta pixels in the lock image are drawn as transparent.
                System.Drawing.Color transparent = System.Drawing.Color.Magenta;
                m_btnLock.ImageTransparentColor = transparent;
                m_btnLock.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_ElementLock");
                
                m_btnRemove = new ToolStripButton();
                m_btnRemove.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_HistoryRemove");
                m_btnRemove.Enabled = false;
                m_btnRemove.ImageKey = "Remove";
                m_btnRemove.Click += new EventHandler(OnRemoveClick);

                m_btnSetting = new ToolStripButton();
                m_btnSetting.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_SettingDialog");
                m_btnSetting.Enabled = true;
                m_btnSetting.ImageKey = "Setting";
                m_btnSetting.Click += new EventHandler(OnSettingClick);

                m_btnDimension = new ToolStripButton();
                m_btnDimension.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_OpenDimension");
                m_btnDimension.Enabled = false;
                // CheckOnClick makes this a toggle, and its starting state comes from the saved
                // user preference, so IsDimensionOn reports that preference until the user clicks.
                m_btnDimension.CheckOnClick = true;
                m_btnDimension.Checked = APModelingInfoApp.Instance.UserPref.infoDlg.isDimensionOn;
                m_btnDimension.ImageKey = "Dimension";
                m_btnDimension.Click += new EventHandler(OnDimensionClick);

                m_btnLocalVar = new ToolStripButton();
                m_btnLocalVar.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_LV_Manager");
                m_btnLocalVar.Enabled = false;
                m_btnLocalVar.ImageKey = "Variable";
                m_btnLocalVar.Click += new EventHandler(OnLocalVarClick);

                m_btnPrevious = new ToolStripButton();
                m_btnPrevious.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_Previous");
                m_btnPrevious.Enabled = false;
                m_btnPrevious.ImageKey = "Previous";
                m_btnPrevious.Click += new EventHandler(OnPreviousClick);

                m_btnNext = new ToolStripButton();
                m_btnNext.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_Next");
                m_btnNext.Enabled = false;
                m_btnNext.ImageKey = "Next";
                m_btnNext.Click += new EventHandler(OnNextClick);

                m_btnVisibleState = new ToolStripButton();
                m_btnVisibleState.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_MakeVisible");
                m_btnVisibleState.Enabled = false;
                m_btnVisibleState.ImageKey = "ViewMode";
                m_btnVisibleState.Click += new EventHandler(OnVisibleStateClick);                                

                // The order of this array sets the left-to-right layout. Separators split the
                // toolbar into four groups: apply and dimension; element actions; settings;
                // navigation.
                Items.AddRange(new ToolStripItem[]
                {
                m_btnApply,m_btnDimension,
                new ToolStripSeparator(),
                m_btnLock,m_btnRemove,m_btnVisibleState,m_btnLocalVar,
                new ToolStripSeparator(),
                m_btnSetting, 
                new ToolStripSeparator(),	                
                m_btnPrevious,m_btnNext
                });

                ok = true;
                }
            finally
                {
                if (!ok)
                    Dispose (true);
                }
            }
        #endregion Create

        #region Destory
        /// <summary>
        /// This only drops the toolbar's reference to the image list. The list itself belongs to
        /// the application's shared ApmImageList and is not disposed here.
        /// </summary>
        private void FreeResources()
            {
            // free resources here
            ImageList = null;
            }

        /// <summary>Dispose</summary> 
        /// <remarks></remarks> 
        protected override void Dispose(bool disposing)
            {
            // In the disposing path, base.Dispose runs in finally, so base cleanup still happens
            // if FreeResources throws. The finalizer path skips managed cleanup.
            if (disposing)
                {
                try
                    {
                    FreeResources();
                    }
                finally
                    {
                    base.Dispose(true);
                    }
                }
            else
                base.Dispose(false);
            }
        #endregion Destory
        #region public methods

        /// <summary>Refresh State buttons</summary> 
        /// <remarks></remarks> 
        public void RefreshState()
            {
            //selection of particular node is is initated in other routines
            TreeNode treeNode   = InfoDialog.Instance.Container.TreeView.SelectedNode;

            // With no selection, every button keeps whatever state it already had.
            if (null != treeNode)
                {
                IDataNode dataNode          = treeNode.Tag as IDataNode;
                // apmNode is whatever element node GetApmElemNode returns for the data, while node
                // is set only when the selected data itself is an ApmElemNode. Only apmNode drives
                // the local variable button.
                ApmElemNode apmNode         = InfoUtil.GetApmElemNode(dataNode);

                ApmElemNode node            = dataNode as ApmElemNode;
                FeatureNode fNode           = dataNode as FeatureNode;
                bool removeButtonEnable     = false;

                 //removal is only sensible with user data
                if ((null != node && node.IsEnabled) || (null != fNode && !fNode.IsLocked))
                    removeButtonEnable = true;

                m_btnRemove.Enabled         = removeButtonEnable;

                bool dimensionButtonEnable = false;

                // For example, a selected unlocked element node or unlocked feature node enables
                // dimensions, while a locked one disables the button.
                if ((null != node && !node.IsLocked) || (null != fNode && !fNode.IsLocked))
                    dimensionButtonEnable = true;

                m_btnDimension.Enabled = dimensionButtonEnable;

                bool editLocalVarButtonEnable = false;

                if (null != apmNode)
                    editLocalVarButtonEnable = true;

                m_btnLocalVar.Enabled = editLocalVarButtonEnable;

                // Show/hide is available exactly when remove is, so it follows the same node-type
                // and lock rules.
                m_btnVisibleState.Enabled = m_btnRemove.Enabled;

                // The tooltip names the action a click would perform: hide when the element is
                // visible, show otherwise. If any link in the element chain is null, the previous
                // tooltip stays.
                if (null != dataNode && null != dataNode.Element && null != dataNode.Element.Element)
                    {
                    var element = dataNode.Element.Element;

                    if (element.IsVisible == true)
                        m_btnVisibleState.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_MakeInVisible");
                    else
                        m_btnVisibleState.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_MakeVisible");
                    }
                }
            }

        /// <summary>Set Previous Next State</summary> 
        /// <remarks></remarks> 
        public void SetPreviousNextState(int cur, int count)
            {
            // cur is a 1-based position among count elements. For example, cur=1 with count=3
            // disables Previous and enables Next. cur=3 with count=3 enables Previous and disables
            // Next. cur=0 with count=0, or cur=4 with count=3, disables both.
            if (cur <= 1)
                {
                m_btnPrevious.Enabled = false;
                }
            else if (cur <= count)
                {
                m_btnPrevious.Enabled = true;
                }
            else
                m_btnPrevious.Enabled = false;


            // Next is enabled only when 0 < cur < count, so an out-of-range position turns it off
            // as well.
            if (cur >= count)
                {
                m_btnNext.Enabled = false;
                }
            else if (cur > 0)
                {
                m_btnNext.Enabled = true;
                }
            else
                m_btnNext.Enabled = false;
            }

        /// <summary>IsDimensionOn</summary> 
        /// <remarks></remarks> 
        public bool IsDimensionOn ()
            {
            // Checked reflects the saved preference from construction plus any later clicks,
            // because CheckOnClick flips it on each click.
            return m_btnDimension.Checked;
            }
        #endregion // public methods
        }
    }
