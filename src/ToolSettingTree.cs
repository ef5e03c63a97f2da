/*
 * Shows the children of the shared ToolSettingDoc as a flat, checkable list of top-level tree
 * nodes and keeps that list in step with the document. Reload rebuilds every node from the
 * document, links tool tags back to their nodes, greys some of them, and marks modified ones with
 * a trailing flag. RefreshNode updates only the flag of the last selected node. The context menu
 * either sorts the document and reloads, or moves the selected node and passes the moved index to
 * the document, so tree and document order change together. The last selected index is tracked on
 * selection and saved to and read from user preferences.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

// User defined namespaces
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.XML;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// Summary description for ToolSettingTree.
    /// </summary>
    internal partial class ToolSettingTree : TreeView
    {
        #region private variables ...

        /// <summary>
        /// Index among top-level nodes of the node selected last. It is -1 until a selection or
        /// LoadUserPrefs sets it, and it can point past the end after nodes are removed, so every
        /// reader checks the range.
        /// </summary>
        int    m_lastSelected;
        /// <summary>
        /// Suffix added after a node's Name to form its Text when the setting is modified; the
        /// constructor sets it to " *".
        /// </summary>
        string   m_modifiedFlag;

        /// <summary>
        /// Menu built in InitComponent and attached as this control's ContextMenuStrip; its three
        /// items call the sort and move handlers below.
        /// </summary>
        ContextMenuStrip  m_contextMenuStrip;
        ToolStripMenuItem  m_menuItemSort;
        ToolStripMenuItem  m_menuItemUp;
        ToolStripMenuItem  m_menuItemDown;

        #endregion

        //!------------------------------------------------------------------------
        //!------------------------------------------------------------------------
        #region Public Methods ...

        private void InitComponent()
        {
            // Called only from the constructor, before m_lastSelected and m_modifiedFlag get their
            // values. Nodes are only ever added at top level, so lines and plus/minus signs are
            // turned off while checkboxes stay on.
            this.Dock        = System.Windows.Forms.DockStyle.None;
            this.Name        = "ToolSettingTree";
            this.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.AllowDrop   = false;
            this.CheckBoxes  = true;
            this.ShowLines   = false;
            this.FullRowSelect = true;
            this.ShowPlusMinus = false;
            this.HideSelection = false;
            // Derives a bold font from the current one; SetNodeModified gives each node the same
            // bold style.
            this.Font = new Font(Font, FontStyle.Bold);
        
            // The tree and its context menu both use the application's shared image list, which
            // supplies the UpArrow and DownArrow keys used by the menu items.
            ApmImageList imageList=APModelingInfoApp.Instance.ImageList;
            this.ImageList=imageList.ImageList;

            this.m_contextMenuStrip	= new System.Windows.Forms.ContextMenuStrip();
            this.m_menuItemSort = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuItemUp = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuItemDown = new System.Windows.Forms.ToolStripMenuItem();
            this.m_contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[]{
                    this.m_menuItemSort,
                    this.m_menuItemUp,
                    this.m_menuItemDown});

            this.m_contextMenuStrip.Name	= "contextMenuStrip";
            this.m_contextMenuStrip.Size	= new System.Drawing.Size(100, 70);			
            this.m_contextMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;			
            ImageList imageList2=APModelingInfoApp.Instance.ImageList.ImageList;
            this.m_contextMenuStrip.ImageList=imageList2;
        
            // 
            // m_menuItemSort
            // 
            this.m_menuItemSort.Name = "toolStripMenuItemSort";
            this.m_menuItemSort.Size = new System.Drawing.Size(99, 22);
            this.m_menuItemSort.Text = APModelingInfoApp.Instance.GetLocalizedString("CMENU_Sort");
            this.m_menuItemSort.Click += new System.EventHandler(this.MenuItemSortClick);
            
            // 
            // m_menuItemUp
            // 
            this.m_menuItemUp.Name = "toolStripMenuItemUp";
            this.m_menuItemUp.Size = new System.Drawing.Size(99, 22);
            this.m_menuItemUp.Text = APModelingInfoApp.Instance.GetLocalizedString("CMENU_MoveUp");
            this.m_menuItemUp.ImageKey = "UpArrow";
            this.m_menuItemUp.Click += new System.EventHandler(this.MenuItemUpClick);
            
            // 
            // m_menuItemDown
            // 
            this.m_menuItemDown.Name = "toolStripMenuItemDown";
            this.m_menuItemDown.Size = new System.Drawing.Size(99, 22);
            this.m_menuItemDown.Text = APModelingInfoApp.Instance.GetLocalizedString("CMENU_MoveDown");
            this.m_menuItemDown.ImageKey = "DownArrow";
            this.m_menuItemDown.Click += new System.EventHandler(this.MenuItemDownClick);
            
            this.ContextMenuStrip = this.m_contextMenuStrip;
        }

        public virtual void Clear()
        {
            // Removes nodes only; m_lastSelected keeps its value, so a later Reload can select the
            // same index again.
            this.Nodes.Clear();
        }

        /// <summary>
        /// a node for each tool of the setting document; the node selected last is selected again
        /// </summary>
        public void     Reload()
        {
            // BeginUpdate and EndUpdate suspend repainting while all nodes are rebuilt from the
            // document's children, in the document's order.
            BeginUpdate();
            Nodes.Clear();
            foreach(SettingNodeTag tag in ToolSettingDoc.Instance.Children)
            {
                TreeNode node = new TreeNode(tag.Name);
                // Name holds the bare tag name, so SetNodeModified can rebuild Text with or
                // without the flag.
                node.Name = tag.Name;
                node.Tag = tag;
                // Only ToolNodeTag children get a back-reference to their node and the enabled or
                // grey colouring; other tags keep the default colour. A node is greyed when
                // OnlyContainInActive returns true.
                ToolNodeTag toolTag = tag as ToolNodeTag;
                if(null != toolTag)
                {
                    toolTag.Node = node;
                    SetNodeEnabled(node, !toolTag.OnlyContainInActive());
                }
                Nodes.Add(node);
                // Sets the bold font and adds m_modifiedFlag when the tag reports a change; for
                // example, a tag named Wall with IsModified true shows as "Wall *".
                SetNodeModified(node, tag.IsModified);
            }
            EndUpdate();
            // Re-selects by index, not by name, so after a sort the same position is selected even
            // if it now holds another tool. An index of -1 or one past the end selects nothing.
            if(0 <= m_lastSelected && m_lastSelected < Nodes.Count)
            {
                SelectedNode = Nodes[m_lastSelected];
            }
        }

        public void     RefreshNode()
        {
            // Updates only the node at m_lastSelected by re-reading its tag's IsModified. A
            // negative or out-of-range index, or a null Tag, leaves the tree untouched; the cast
            // throws if a Tag is some other type.
            if(m_lastSelected>=0)
            {
                int  i=m_lastSelected;
                if(i< Nodes.Count)
                {
                    SettingNodeTag  tag = (SettingNodeTag)Nodes[i].Tag;
                    if(null!=tag)
                    {
                        if(tag.IsModified)
                        {
                            SetNodeModified(Nodes[m_lastSelected], true);
                        }
                        else
                        {
                            SetNodeModified(Nodes[m_lastSelected], false);
                        }
                    }
                }
            }

        }

        public void     SaveUserPrefs()
        {
            // Persists only the index; LoadUserPrefs restores it, and the next Reload selects the
            // node at that position if it exists.
            APModelingInfoApp.Instance.UserPref.setting.lastSelectedIndex = m_lastSelected;
        }

        public void     LoadUserPrefs()
        {
            m_lastSelected=APModelingInfoApp.Instance.UserPref.setting.lastSelectedIndex;
        }

        public  void    SetNodeModified(TreeNode node, bool   modified)
        {
            // Replaces the node font with a new bold one on every call and disposes the previous
            // font. The bold style is applied whether or not the node is modified; only the Text
            // changes.
            Font previous = node.NodeFont;
            node.NodeFont = new Font(Font, FontStyle.Bold);
            if(null != previous)
                previous.Dispose();
            if(modified)
            {
                node.Text = node.Name + this.m_modifiedFlag;
            }
            else node.Text = node.Name;
        }

		public bool QueryNodesChecked()
        {
            // Returns true as soon as any top-level node is checked, and false on an empty tree.
            foreach(TreeNode node in Nodes)
            {
                if(node.Checked)
                {
                    return true;
                }
            }
            return false;
        }

		public bool QueryNodesUnChecked()
        {
            // Returns true when any top-level node is unchecked. On an empty tree it returns
            // false, so both queries are false when there are no nodes.
            foreach(TreeNode node in Nodes)
            {
                if(!node.Checked)
                {
                    return true;
                }
            }
            return false;
        }

        public  int     NodeMoveUp()
        {
            if(null!=SelectedNode)
            {
                // Moves the selected node one place up by removing and reinserting it, then
                // re-selects it, which sets m_lastSelected to the new index through OnAfterSelect.
                // It returns the index before the move (for example 3 when the node goes from 3 to
                // 2), or -1 if nothing is selected or the node is already first.
                int   index = SelectedNode.Index;
                if(index>0)
                {
                    TreeNode node=Nodes[index];
                    Nodes.RemoveAt(index);
                    Nodes.Insert(index-1, node);
                    SelectedNode=node;
                    return   index;
                }
            }
            return -1;

        }

        public  int NodeMoveDown()
        {
            if(null!=SelectedNode)
            {
                // Works like NodeMoveUp in the other direction: it returns the old index, or -1
                // when nothing is selected or the node is last. For example, with 5 nodes the node
                // at index 4 cannot move.
                int   index = SelectedNode.Index;
                if(index < (Nodes.Count-1))
                {
                    TreeNode node=Nodes[index];
                    Nodes.RemoveAt(index);
                    Nodes.Insert(index+1, node);
                    SelectedNode=node;
                    return   index;
                }
            }
            return -1;
        }

        public  int DeleteNode()
        {
            if(null!=SelectedNode)
            {
                // Removes the selected node from the tree only and returns its former index, or -1
                // with no selection; neither the document nor m_lastSelected is updated here.
                int   index = SelectedNode.Index;
                Nodes.RemoveAt(index);
                return   index;
            }
            return -1;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // When disposing, OnDispose raises the tool-setting-changed notification and drops the
            // image list. The finally block still calls base.Dispose(true) if that throws, and the
            // return skips the non-disposing call below.
            if(disposing)
            {
                try
                {
                    OnDispose();
                    return ;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }
//  --  high level private methods -------------

        private void ReleaseResources()
        {
            // Detaches the application's shared image list from this control before the base
            // disposal.
            ImageList=null;
        }

        /// <summary>
        /// Assigns a new font derived from the control's Font, bold or regular as requested.
        /// </summary>
        private void SetNodeFontBold(TreeNode node, bool bold)
        {
            if(bold)
            {
                node.NodeFont = new Font(Font, FontStyle.Bold);
            }
            else
            {
                node.NodeFont = new Font(Font, FontStyle.Regular);
            }
        }

        private void SetNodeEnabled(TreeNode node, bool enabled)
        {
            // Enabled nodes use the system window text colour. Disabled nodes use gray, unless the
            // window text colour itself equals gray, in which case black is used.
            if(enabled)
            {
                node.ForeColor = SystemColors.WindowText;
                return ;
            }
            if (Color.Gray != SystemColors.WindowText)
            {
                node.ForeColor = Color.Gray;
                return ;
            }
            node.ForeColor = Color.Black;
            return ;
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            // Records the selected index for RefreshNode, SaveUserPrefs and Reload. The base
            // handler, and so the AfterSelect event, runs only when the event carries a node.
            if((null!=e) && (null!=e.Node))
            {
                m_lastSelected=e.Node.Index;
                base.OnAfterSelect(e);
            }
        }

        private void MenuItemSortClick(Object Sender, EventArgs ex)
        {
            // Sorts the document and rebuilds the tree from it; Reload then re-selects the
            // previously selected index.
            ToolSettingDoc.Instance.SortByLocalName();
            Reload();
        }

        private void MenuItemUpClick(Object Sender, EventArgs ex)
        {
            // The tree moves first; its returned old index, or -1 when nothing moved, is passed to
            // the document so both orders stay aligned.
            int  index=NodeMoveUp();
            ToolSettingDoc.Instance.NodeMoveUp(index);
 
        }

        private void MenuItemDownClick(Object Sender, EventArgs ex)
        {
            // Uses the same order as MenuItemUpClick: the tree moves down first, then the document
            // receives the returned index.
            int  index=NodeMoveDown();
            ToolSettingDoc.Instance.NodeMoveDown(index);
        }

        public  ToolSettingTree(): base()
        {
            // If InitComponent throws, the finally block disposes the partly built control before
            // the exception propagates.
            bool   isOk=false;
            try
            {
                InitComponent();
                m_lastSelected=-1;
                m_modifiedFlag = " *";
                isOk=true;
            }
            finally
            {
                if(isOk==false)
                {
                    base.Dispose(true);
                }
            }
        }

        #region OnDispose ...

        private void OnDispose()
        {
            // Notifies the application that tool settings changed before resources are released;
            // this runs only from Dispose(true).
            APModelingInfoApp.Instance.OnToolSettingChanged(new EventArgs());
            this.ReleaseResources();
        }

        #endregion
    }
}
