/*
 * Shows the relationship elements of the active model as a checkable flat tree beside two stacked
 * property grids that list a selected relationship's inputs and element members. LoadRelations
 * fills the tree from RelationElements.Collect into a native buffer that DisposeLocalData frees.
 * Selecting a node splits that relationship's data items by moniker type between the two grids.
 * m_chkCount tracks how many nodes are checked, and the check handler and the select and
 * unselect-all methods use it to enable or disable the relationship toolbar buttons. Splitter
 * positions are saved and restored as fractions of the available size.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// Tab Page of Relationships in Info Dialog in Modeling Info
    /// </summary>
    internal partial class GvRelationshipView : SplitContainer
    {
        #region Private       
        private TreeView m_treeView;
        private SplitContainer m_splitCntner;
        private PropertyGrid m_propGridInput;
        private PropertyGrid m_propGridOutput;

        /// <summary>
        /// Native buffer passed by reference to RelationElements.Collect in LoadRelations; both
        /// disposal paths release it through DisposeLocalData.
        /// </summary>
        private unsafe ToolElemRefData* m_toolElemRefData;
        /// <summary>
        /// Number of checked nodes. It is reset to 0 on every reload and by unselect-all, set to
        /// the node count by select-all, and stepped by OnTreeNodeChecked on user checks.
        /// </summary>
        private uint m_chkCount;

        #endregion Private
        #region Constructor and Dispose
        public GvRelationshipView()
        {
            bool success = false;
            try
            {
                // Handlers are attached to the lazily created TreeView before InitComponent places
                // it in Panel1.
                TreeView.AfterSelect += OnTreeNodeSelected;
                TreeView.AfterCheck += OnTreeNodeChecked;
                InitComponent();
                success = true;
            }
            finally
            {
                if (!success)
                    base.Dispose(true);
            }
        }
         
        #endregion Constructor and Dispose
           
        #region Public Methods
        /// <summary>
        /// Update the relationships when it is necessary 
        /// </summary>
        public void UpdateRelations()
        {
            // Update the cache used for searching  
            if (null != SettingDlg.Instance)
                SettingDlg.Instance.VariableView.ReloadRelGVCache();

            // Runs after the settings dialog's search cache is reloaded, when that dialog exists.
            LoadRelations();
        }

        /// <summary>
        /// Select all relationships
        /// </summary>
        public void SelectAllRelations()
        {
            // On an empty tree nothing happens, and the toolbar buttons keep their state.
            if (0 < TreeView.Nodes.Count)
            {
                TreeView.BeginUpdate();
                foreach (TreeNode node in TreeView.Nodes)
                {
                    // Setting Checked from code raises AfterCheck with TreeViewAction.Unknown,
                    // which OnTreeNodeChecked ignores, so the count is set directly afterwards.
                    if (!node.Checked)
                        node.Checked = true;
                }
                TreeView.EndUpdate();
                // Every node is now checked, so the count equals the node count.
                m_chkCount = (uint)TreeView.Nodes.Count;

                if (null != NonGraphicsDlg.Instance)
                {
                    // Each button is written only when its state differs: check-all is turned off,
                    // and uncheck-all, delete and lock toggle are turned on.
                    if (NonGraphicsDlg.Instance.RelPageToolBar.CheckAll.Enabled)
                        NonGraphicsDlg.Instance.RelPageToolBar.CheckAll.Enabled = false;
                    if (!NonGraphicsDlg.Instance.RelPageToolBar.UncheckAll.Enabled)
                        NonGraphicsDlg.Instance.RelPageToolBar.UncheckAll.Enabled = true;
                    if (!NonGraphicsDlg.Instance.RelPageToolBar.Delete.Enabled)
                        NonGraphicsDlg.Instance.RelPageToolBar.Delete.Enabled = true;
                    if (!NonGraphicsDlg.Instance.RelPageToolBar.LockReverse.Enabled)
                        NonGraphicsDlg.Instance.RelPageToolBar.LockReverse.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Unselect all relationships
        /// </summary>
        public void UnselectAllRelations()
        {
            if (0 < TreeView.Nodes.Count)
            {
                TreeView.BeginUpdate();
                foreach (TreeNode node in TreeView.Nodes)
                {
                    if (node.Checked)
                        node.Checked = false;
                }
                TreeView.EndUpdate();
                // No node is checked now; the buttons below take the reverse states of select-all.
                m_chkCount = 0;

                if (null != NonGraphicsDlg.Instance)
                {
                    if (!NonGraphicsDlg.Instance.RelPageToolBar.CheckAll.Enabled)
                        NonGraphicsDlg.Instance.RelPageToolBar.CheckAll.Enabled = true;
                    if (NonGraphicsDlg.Instance.RelPageToolBar.UncheckAll.Enabled)
                        NonGraphicsDlg.Instance.RelPageToolBar.UncheckAll.Enabled = false;
                    if (NonGraphicsDlg.Instance.RelPageToolBar.Delete.Enabled)
                        NonGraphicsDlg.Instance.RelPageToolBar.Delete.Enabled = false;
                    if (NonGraphicsDlg.Instance.RelPageToolBar.LockReverse.Enabled)
                        NonGraphicsDlg.Instance.RelPageToolBar.LockReverse.Enabled = false;
                }

            }
        }

        /// <summary>
        /// Load user preferences
        /// </summary>
        public void LoadUserPrefs()
        {
            double vSplitScale, hSplitScale;

            // Load the scale of vertical splitter
            vSplitScale = APModelingInfoApp.Instance.UserPref.setting.relPageVSplitScale;
            // The splitter goes at the saved fraction of the width left after the splitter bar,
            // rounded to the nearest pixel. For example, width 504, splitter 4 and scale 0.3 give
            // 500 * 0.3 + 0.5, truncated to 150.
            int clientWidth = Width - SplitterWidth;
            int splitterPos = (int)(clientWidth * vSplitScale + 0.5);

            // Set for vertical splitter
            if (splitterPos < Panel1MinSize)
                splitterPos = Panel1MinSize;
            // The position is clamped between Panel1MinSize and the width minus Panel2MinSize.
            if (splitterPos > clientWidth - Panel2MinSize)
                splitterPos = clientWidth - Panel2MinSize;
            // When the control is narrower than both minimum sizes together, no position meets
            // both limits and SplitterDistance is left unchanged, since assigning an out-of-range
            // value can throw.
            if (Panel1MinSize <= splitterPos && splitterPos <= clientWidth - Panel2MinSize)
                SplitterDistance = splitterPos;

            // Load the scale of horizontal splitter
            hSplitScale = APModelingInfoApp.Instance.UserPref.setting.relPageHSplitScale;
            // The same computation for the inner, horizontally oriented container, using its
            // height.
            int clientHeight = SplitCntner.Height - SplitCntner.SplitterWidth;
            int hSplitterPos = (int)(clientHeight * hSplitScale + 0.5);

            // Set for horizontal splitter
            if (hSplitterPos < SplitCntner.Panel1MinSize)
                hSplitterPos = SplitCntner.Panel1MinSize;
            if (hSplitterPos > clientHeight - SplitCntner.Panel2MinSize)
                hSplitterPos = clientHeight - SplitCntner.Panel2MinSize;
            if (SplitCntner.Panel1MinSize <= hSplitterPos && hSplitterPos <= clientHeight - SplitCntner.Panel2MinSize)
                SplitCntner.SplitterDistance = hSplitterPos;
        }

        /// <summary>
        /// Save user preferences
        /// </summary>
        public unsafe void SaveUserPrefs()
        {
            double vSplitScale, hSplitScale;

            // For vertical splitter
            int clientWidth = Width - SplitterWidth;
            // The stored fraction is distance over width minus the splitter bar; distance 150 with
            // width 504 and splitter 4 gives 0.3. A zero denominator yields infinity or NaN, which
            // fails the range check below and is not saved.
            vSplitScale = (double)SplitterDistance / clientWidth;
            // Only when the splitter is not on the borders
            if (vSplitScale > *Module1.fc_epsilonP && vSplitScale < 1.0 - *Module1.fc_epsilonP)
                APModelingInfoApp.Instance.UserPref.setting.relPageVSplitScale = vSplitScale;

            // For horizontal splitter
            int clientHeight = SplitCntner.Height - SplitCntner.SplitterWidth;
            // The same fraction for the inner container, taken over its height.
            hSplitScale = (double)SplitCntner.SplitterDistance / clientHeight;
            // Values within the epsilon of 0 or 1 are not stored, so a pane collapsed against a
            // border does not overwrite the saved fraction.
            if (hSplitScale > *Module1.fc_epsilonP && hSplitScale < 1.0 - *Module1.fc_epsilonP)
                APModelingInfoApp.Instance.UserPref.setting.relPageHSplitScale = hSplitScale;
        }

        /// <summary>
        /// Open modeling info of the selected relationship
        /// </summary>
        public void OpenAPMInfoDialog()
        {
            // Create and show the dialog
            InfoDialog.Instance.BuildAndShowDlg(false);

            // Select the relationship  
            if (null != TreeView.SelectedNode && null != TreeView.SelectedNode.Tag)
            {
                TreeNode infoNode;
                // Tag holds the ElementEx stored by LoadRelations.
                ElementEx selectedElem = (ElementEx)TreeView.SelectedNode.Tag;
                if (null != selectedElem)
                {
                    // Build the info node            
                    ApmElemNode apmNode = new ApmElemNode(selectedElem);
                    // Fill its children
                    apmNode.FillChildren();

                    // This detached TreeNode only carries the filled ApmElemNode into the event
                    // args; it is not added to any tree here.
                    infoNode = new TreeNode();
                    infoNode.Tag = apmNode;  
                
                    // Forced show the property pane invoked by double-clicking the Info dialog, when the 'Selection' node is selected
                    InfoNodeEventArgs eventArgs = new InfoNodeEventArgs(infoNode, InfoNodeAction.Selected);
                    // The property pane handler is called directly with a null sender, as if that
                    // node had been selected in the info dialog.
                    InfoDialog.Instance.PropPane.OnSelectionChanged(null, eventArgs);
                }
            } 
        }

        /// <summary>
        /// Load the relationship elements of the active model into the tree
        /// </summary>
        public unsafe void LoadRelations()
        {
            // The tree is rebuilt from scratch, so every check is lost and the count restarts at
            // 0; the toolbar buttons are not changed here.
            TreeView.BeginUpdate();
            TreeView.Nodes.Clear();
            m_chkCount = 0;
            foreach (ElementEx element in RelationElements.Collect(ref m_toolElemRefData))
            {
                TreeNode node = new TreeNode(element.ApmName);
                node.Tag = element;
                // The same key is used for the normal and selected image, so the icon does not
                // change on selection.
                node.ImageKey = node.SelectedImageKey = RelationElements.ImageKey(element);
                TreeView.Nodes.Add(node);
            }
            TreeView.EndUpdate();
        }

        /// <summary>
        /// Show the inputs and the members of the selected relationship
        /// </summary>
        private void OnTreeNodeSelected(object sender, TreeViewEventArgs e)
        {
            // A null node, or a Tag that is not an ElementEx, leaves both grids showing empty
            // dictionaries under their category titles.
            ElementEx element = null == e.Node ? null : e.Node.Tag as ElementEx;
            PropertyDictionary inputs = new PropertyDictionary();
            PropertyDictionary members = new PropertyDictionary();
            inputs.Category = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_Detail");
            members.Category = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_Members");
            if (null != element)
            {
                using (ApmElemNode node = new ApmElemNode(element))
                {
                    // Items whose MonikerType is Element go to the members grid and all others to
                    // the inputs grid, each keyed by item name with its value string.
                    foreach (DataItemNode item in RelationElements.Items(node))
                        (MonikerType.Element == item.MonikerType ? members : inputs).Add(item.Name, item.ValueString);
                }
            }
            PropGridInput.SelectedObject = inputs;
            PropGridOutput.SelectedObject = members;
        }
        #endregion Public Methods

        #region Private Methods
        private void InitComponent()
        {
            // Layout is suspended on every nested container so docking and child placement are
            // computed once; the containers resume in reverse order, then PerformLayout applies
            // the layout.
            SuspendLayout();
            Panel1.SuspendLayout();
            Panel2.SuspendLayout();
            SplitCntner.SuspendLayout();
            SplitCntner.Panel1.SuspendLayout();
            SplitCntner.Panel2.SuspendLayout();

            Dock = DockStyle.Fill;

            SplitCntner.Dock = DockStyle.Fill;
            // Horizontal orientation stacks the inputs grid above the members grid in the right
            // panel.
            SplitCntner.Orientation = Orientation.Horizontal;

            TreeView.Dock = DockStyle.Fill;
            TreeView.HideSelection = false;
            // Nodes have no children, so expand glyphs and root lines are hidden and the tree
            // reads as a checked list.
            TreeView.ShowPlusMinus = false;
            TreeView.ShowRootLines = false;  

            ImageList imageList = APModelingInfoApp.Instance.ImageList.ImageList;
            TreeView.ImageList = imageList;
            TreeView.CheckBoxes = true;
                      
            PropGridInput.HelpVisible = false;          
            PropGridInput.ToolbarVisible = false;       
            PropGridInput.Dock = DockStyle.Fill;

            PropGridOutput.HelpVisible = false;
            PropGridOutput.ToolbarVisible = false;
            PropGridOutput.Dock = DockStyle.Fill;
          
            Panel1.Controls.Add(TreeView);
            SplitCntner.Panel1.Controls.Add(PropGridInput);
            SplitCntner.Panel2.Controls.Add(PropGridOutput);           
            Panel2.Controls.Add(SplitCntner);

            SplitCntner.Panel2.ResumeLayout(false);
            SplitCntner.Panel1.ResumeLayout(false);
            SplitCntner.ResumeLayout(false);
            Panel2.ResumeLayout(false);
            Panel1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion Private Methods

        #region Event Handlers
        /// <summary>
        /// Only user actions change the count; select-all and unselect-all check nodes from code,
        /// which comes through as TreeViewAction.Unknown, and set m_chkCount themselves.
        /// </summary>
        private void OnTreeNodeChecked(object sender, TreeViewEventArgs e)
        {
            // When the node is checked or unchecked
            if (TreeViewAction.Unknown != e.Action)
            {
                // The count of checked node
                if (e.Node.Checked)               
                    ++m_chkCount;
                else 
                    --m_chkCount;

                if (null != NonGraphicsDlg.Instance)
                {
                    // With at least one node checked, delete, lock toggle and uncheck-all are
                    // enabled. Check-all stays on until every node is checked: for example, 3 of 5
                    // keeps it on and 5 of 5 turns it off.
                    if (0 < m_chkCount)
                    {
                        if (!NonGraphicsDlg.Instance.RelPageToolBar.Delete.Enabled)
                            NonGraphicsDlg.Instance.RelPageToolBar.Delete.Enabled = true;
                        if (!NonGraphicsDlg.Instance.RelPageToolBar.LockReverse.Enabled)
                            NonGraphicsDlg.Instance.RelPageToolBar.LockReverse.Enabled = true;
                        if (!NonGraphicsDlg.Instance.RelPageToolBar.UncheckAll.Enabled)
                            NonGraphicsDlg.Instance.RelPageToolBar.UncheckAll.Enabled = true;

                        if (m_chkCount >= (uint)TreeView.Nodes.Count)
                        {
                            if (NonGraphicsDlg.Instance.RelPageToolBar.CheckAll.Enabled)
                                NonGraphicsDlg.Instance.RelPageToolBar.CheckAll.Enabled = false;
                        }
                        else
                        {
                            if (!NonGraphicsDlg.Instance.RelPageToolBar.CheckAll.Enabled)
                                NonGraphicsDlg.Instance.RelPageToolBar.CheckAll.Enabled = true;
                        }
                    }
                    else
                    {
                        // Nothing is checked, so only check-all remains enabled.
                        if (NonGraphicsDlg.Instance.RelPageToolBar.Delete.Enabled)
                            NonGraphicsDlg.Instance.RelPageToolBar.Delete.Enabled = false;
                        if (NonGraphicsDlg.Instance.RelPageToolBar.LockReverse.Enabled)
                            NonGraphicsDlg.Instance.RelPageToolBar.LockReverse.Enabled = false;
                        if (NonGraphicsDlg.Instance.RelPageToolBar.UncheckAll.Enabled)
                            NonGraphicsDlg.Instance.RelPageToolBar.UncheckAll.Enabled = false;

                        if (!NonGraphicsDlg.Instance.RelPageToolBar.CheckAll.Enabled)
                            NonGraphicsDlg.Instance.RelPageToolBar.CheckAll.Enabled = true;
                    }
                }          
            }
        }

        #endregion Event Handlers

        #region Properties
        /// <summary>
        /// Created lazily so the constructor can attach handlers before InitComponent runs; the
        /// grids and inner container below work the same way.
        /// </summary>
        public TreeView TreeView
        {
            get 
            {
                if (null == m_treeView)
                    m_treeView = new TreeView();              
                return m_treeView; 
            }
        }

        public PropertyGrid PropGridInput
        {
            get
            {
                if (null == m_propGridInput)
                    m_propGridInput = new PropertyGrid();        
                return m_propGridInput;
            }
        }

        public PropertyGrid PropGridOutput
        {
            get
            {
                if (null == m_propGridOutput)
                    m_propGridOutput = new PropertyGrid();
                return m_propGridOutput;
            }
        }       

        public SplitContainer SplitCntner
        {
            get
            {
                if (null == m_splitCntner)
                    m_splitCntner = new SplitContainer();
                return m_splitCntner;
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Both paths free the native buffer. Only explicit disposal detaches the tree handlers and
        /// clears the tree's image list reference before the base dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // UI events
                    TreeView.AfterSelect -= OnTreeNodeSelected;
                    TreeView.AfterCheck -= OnTreeNodeChecked;

                    // Image List
                    TreeView.ImageList = null;

                    DisposeLocalData();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                try
                {
                    DisposeLocalData();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        /// <summary>
        /// "dispose" method to release local memory
        /// </summary>
        private unsafe void DisposeLocalData()
        {
            // toolClear empties the buffer, then ung_free releases the memory; a null field does
            // nothing.
            ToolElemRefData* tempPtr = m_toolElemRefData;
            if (null != tempPtr)
            {
                ToolElemRefFunc.toolClear(tempPtr);
                tempPtr = m_toolElemRefData;
                if (null != tempPtr)
                    DgnUtil.ung_free(tempPtr);
            }
        }

        #endregion Dispose
    }
}
