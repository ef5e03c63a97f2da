/*
 * Shows each relationship element of the active model as a row of an owner-drawn details list, and
 * applies delete, lock and re-evaluate actions to the selected rows. UpdateRelations rebuilds
 * every row from RelationElements.Collect, which is given the native m_toolElemRefData buffer that
 * DisposeLocalData frees on explicit disposal. Each row keeps its ElementEx in Tag, and every
 * other action reads the element back from there. Delete, lock and reset all end by calling
 * UpdateRelations, which then refreshes the toolbar buttons through OnSelectedChanged.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

using Bentley.MicroStation;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// List View of relationships used to create relationships
    /// </summary>
    internal partial class GvRelationsListView : ListView
    {
        #region Private
        /// <summary>
        /// Initialize adds the four headers in this order, which matches the four subitem strings
        /// UpdateRelations builds for each row.
        /// </summary>
        private ColumnHeader m_colName; // Name of a member in a relationship;
        private ColumnHeader m_colDescription; // Description of a member or relationship;
        private ColumnHeader m_colMembers; // Counting of members in a relationship
        private ColumnHeader m_colDetail; // Detail information

        /// <summary>
        /// Native buffer passed by reference to RelationElements.Collect on each refresh; it stays
        /// with this control until DisposeLocalData clears and frees it.
        /// </summary>
        private unsafe ToolElemRefData* m_toolElemRefData;                
        #endregion Private
       
        #region Constructor and Dispose
        public GvRelationsListView()
        {
            // If Initialize or the first UpdateRelations throws, success stays false and the
            // finally disposes the control through the base class before the exception leaves the
            // constructor.
            bool success = false;
            try
            {
                Initialize();
                UpdateRelations();
                success = true;
            }
            finally
            {
                if (!success)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Draw the column header
        /// </summary>
        private void OnDrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            // OwnerDraw raises this event as well as DrawSubItem; headers keep the default look
            // and only cells are custom painted.
            e.DrawDefault = true;     
        }
        #endregion Constructor and Dispose

        #region Methods
        /// <summary>
        /// Select all relationship items when invoked
        /// </summary>
        public void SelectAllRelations()
        {
        }

        /// <summary>
        /// Unselect all relationship items when invoked
        /// </summary>
        public void UnselectAllRelations()
        {
            // Clearing the selection raises SelectedIndexChanged, so OnSelectedChanged disables
            // the toolbar buttons that need a selection.
            SelectedItems.Clear();
        }

        /// <summary>
        /// Open modeling info of the selected tool (relationship)
        /// </summary>
        public void OpenAPMInfoDialog()
        {
            // Create and show the dialog
            InfoDialog.Instance.BuildAndShowDlg(false);
            
            // Select the corresponding element if any
            if (0 < SelectedItems.Count && null != SelectedItems[0].Tag)
            {
                // Only the first selected row is used, and its Tag holds the ElementEx stored by
                // UpdateRelations.
                ElementEx selectedElem = (ElementEx)SelectedItems[0].Tag;
                if (null != selectedElem)
                    InfoDialog.Instance.TreeView.ChangeSelectedElement(selectedElem);
            }
        }

        /// <summary>
        /// List the relationship elements of the active model
        /// </summary>
        public unsafe void UpdateRelations()
        {
            // Repainting is suspended while every row is cleared and re-added, and EndUpdate
            // repaints once at the end.
            BeginUpdate();
            Items.Clear();
            // The field is passed by reference so Collect can fill or replace the buffer this
            // control later frees.
            foreach (ElementEx element in RelationElements.Collect(ref m_toolElemRefData))
            {
                List<string> names = new List<string>();
                string tool = string.Empty;
                // Only items whose MonikerType is Element are counted. For example, three items of
                // which two are elements give "2" in the members column, and all three appear as
                // "name = value" joined by ", ".
                int members = 0;
                // The node is disposed right after its items are read, so later steps use only the
                // collected strings.
                using (ApmElemNode node = new ApmElemNode(element))
                {
                    foreach (DataItemNode item in RelationElements.Items(node))
                    {
                        // Each item overwrites tool, so the description column shows the tool name
                        // of the last item; with no items it stays empty.
                        tool = item.FeatureNode.ToolName;
                        if (MonikerType.Element == item.MonikerType)
                            ++members;
                        names.Add(item.Name + " = " + item.ValueString);
                    }
                }
                // Subitem order (name, tool, member count, detail) matches the column order in
                // Initialize.
                ListViewItem listItem = new ListViewItem(new string[] { element.ApmName, tool, members.ToString(), string.Join(", ", names) });
                listItem.Tag = element;
                // OnDrawSubItem looks up this same key in SmallImageList to paint the icon in the
                // first column.
                listItem.ImageKey = RelationElements.ImageKey(element);
                Items.Add(listItem);
            }
            EndUpdate();
            // Called directly so the toolbar matches the rebuilt list, whose new rows start
            // unselected.
            OnSelectedChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Delete the selected relationship elements
        /// </summary>
        public unsafe void DeleteRelations()
        {
            // Each selected element is deleted through a native edit handle; rows whose plain
            // handle cannot be obtained are skipped.
            foreach (ListViewItem item in SelectedItems)
            {
                Bentley.Ustn.Element.ElemHandle eh;
                if (!((ElementEx)item.Tag).GetElemHandle(&eh))
                    continue;
                Bentley.Ustn.Element.EditElemHandle eeh;
                // The edit handle is built from the plain handle filled by GetElemHandle, and
                // Construct, DeleteFromModel and Destruct must run in this order on that stack
                // value.
                Bentley.Ustn.Element.EditElemHandle.Construct(&eeh, &eh);
                Bentley.Ustn.Element.EditElemHandle.DeleteFromModel(&eeh);
                Bentley.Ustn.Element.EditElemHandle.Destruct(&eeh);
            }
            // Deleted rows stay in the list until this rebuild.
            UpdateRelations();
        }

        /// <summary>
        /// Lock the selected relationships
        /// </summary>
        public void LockRelation()
        {
            // EnableElement(false) locks each selected relationship; ChangeSelected ignores the
            // returned status.
            ChangeSelected(node => node.EnableElement(false));
        }

        /// <summary>
        /// Lock the unlocked and unlock the locked of the selected relationships
        /// </summary>
        public void ReverseLockRelations()
        {
            // Each relationship is flipped from its own state, so a mixed selection stays mixed
            // but inverted.
            ChangeSelected(node => node.EnableElement(!node.IsEnabled));
        }

        /// <summary>
        /// Unlock the selected relationships and evaluate them again
        /// </summary>
        public unsafe void ResetAll()
        {
            ChangeSelected(node =>
            {
                // Evaluation runs only when unlocking returns 0; any other status is returned
                // unchanged and no evaluation happens.
                int status = node.EnableElement(true);
                return 0 != status ? status : node.EditElement((Bentley.Ustn.Relationship.APModelingWrapper* wrapper) => Bentley.Ustn.Relationship.APModelingWrapper.Evaluate(wrapper));
            });
        }

        /// <summary>
        /// Wraps each selected row's element in an ApmElemNode, applies change, disposes the node,
        /// then rebuilds the list; the status from change is discarded.
        /// </summary>
        private void ChangeSelected(Func<ApmElemNode, int> change)
        {
            foreach (ListViewItem item in SelectedItems)
            {
                using (ApmElemNode node = new ApmElemNode((ElementEx)item.Tag))
                    change(node);
            }
            UpdateRelations();
        }

        /// <summary>
        /// Reset and open need a selection
        /// </summary>
        private void OnSelectedChanged(object sender, EventArgs e)
        {
            // This check lets the handler run when no dialog instance exists, for example on the
            // first refresh from the constructor.
            if (null != NonGraphicsDlg.Instance)
            {
                // Reset works on any non-empty selection, but the info dialog button needs exactly
                // one row because OpenAPMInfoDialog reads only the first selected item.
                NonGraphicsDlg.Instance.RelPageToolBar.ResetAll.Enabled = 0 < SelectedItems.Count;
                NonGraphicsDlg.Instance.RelPageToolBar.PMDialog.Enabled = 1 == SelectedItems.Count;
            }
        }

        /// <summary>
        /// Draw a cell: the item's image before the name, the selection highlighted
        /// </summary>
        private void OnDrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            // The whole cell is painted here. In column 0 the icon is drawn at the left edge and
            // the text bounds shift by the image width; for example, a 16-pixel image in a cell at
            // X 0 and width 150 leaves text at X 16 and width 134.
            Rectangle bounds = e.Bounds;
            e.Graphics.FillRectangle(e.Item.Selected ? SystemBrushes.Highlight : SystemBrushes.Window, bounds);
            if (0 == e.ColumnIndex && null != SmallImageList && SmallImageList.Images.ContainsKey(e.Item.ImageKey))
            {
                e.Graphics.DrawImage(SmallImageList.Images[e.Item.ImageKey], bounds.X, bounds.Y);
                bounds.X += SmallImageList.ImageSize.Width;
                bounds.Width -= SmallImageList.ImageSize.Width;
            }
            // Text is vertically centered and ends in an ellipsis when it does not fit the
            // remaining bounds.
            TextRenderer.DrawText(e.Graphics, e.SubItem.Text, Font, bounds,
                e.Item.Selected ? SystemColors.HighlightText : SystemColors.WindowText,
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        #endregion Methods
             
        #region Initialize
        /// <summary>
        /// Must run before UpdateRelations, which fills rows for these columns and uses the image
        /// list set here.
        /// </summary>
        private void Initialize()
        {         
            // Initialize 4 columns
            m_colName = new ColumnHeader();   
            m_colName.Width = 150;                         
            m_colDescription = new ColumnHeader();  
            m_colDescription.Width = 120;
            m_colMembers = new ColumnHeader();

            m_colDetail = new ColumnHeader();
            m_colDetail.Width = 300;

            // Header captions come from localized resource keys.
            m_colName.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_Name");
            m_colDescription.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_ToolDesc");
            m_colMembers.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_Members");
            m_colDetail.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_Detail");
           
            // Add header
            this.Columns.AddRange(new ColumnHeader[] { m_colName, m_colDescription, m_colMembers, m_colDetail});

            // listView
            this.Location = new System.Drawing.Point(12, 12);
            this.Name = "listView";
            this.Size = new System.Drawing.Size(260, 238);
            this.FullRowSelect = true;
            this.TabIndex = 0;
            this.UseCompatibleStateImageBehavior = false;
            this.View = System.Windows.Forms.View.Details;
            this.Dock = DockStyle.Fill;
            // Details view shows the columns, and OwnerDraw hands all painting to the handlers
            // attached below.
            this.OwnerDraw = true;        
            
            // Both small and large image lists come from the shared application image list.
            ApmImageList imageList = APModelingInfoApp.Instance.ImageList;
            SmallImageList = imageList.ImageList;
            imageList = APModelingInfoApp.Instance.ImageList;
            LargeImageList = imageList.ImageList;

            // Add events
            this.SelectedIndexChanged += new System.EventHandler(OnSelectedChanged);
            this.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(OnDrawColumnHeader);
            this.DrawSubItem += new DrawListViewSubItemEventHandler(OnDrawSubItem);
        }      
        #endregion Initialize

        #region Dispose
        /// <summary>
        /// Explicit disposal frees the native buffer and detaches the handlers, and the finally
        /// still disposes the base if either step throws; finalization only disposes the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeLocalData();

                    // Events
                    this.SelectedIndexChanged -= new System.EventHandler(OnSelectedChanged);
                    this.DrawColumnHeader -= new DrawListViewColumnHeaderEventHandler(OnDrawColumnHeader);
                    this.DrawSubItem -= new DrawListViewSubItemEventHandler(OnDrawSubItem);
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// "dispose" method to release local memory
        /// </summary>
        private unsafe void DisposeLocalData()
        {
            // toolClear empties the buffer, then ung_free releases the memory itself; a null field
            // does nothing.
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
