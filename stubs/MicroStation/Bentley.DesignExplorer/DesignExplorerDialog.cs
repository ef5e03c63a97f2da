// Stand-in for MicroStation's Design Explorer dialog (Bentley.DesignExplorer.DesignExplorerDialog) as its
// Element Information window, opened by the host key-in elementinfo: the navigator tree of the selected
// elements, the property pane of the selected node, and the node's actions as the tree's context menu.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Bentley.DesignExplorer.ElementExplorer;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using PropertyManager = Bentley.Properties.PropertyManager;
using Ustation;

namespace Bentley.DesignExplorer
{
    public sealed class DesignExplorerPropertyGrid
    {
        internal DesignExplorerPropertyGrid(PropertyGrid grid)
        {
            WinformsPropertyGrid = grid;
        }

        // an ECPropertyPane
        public PropertyGrid WinformsPropertyGrid { get; private set; }
    }

    public sealed class DesignExplorerDialog : Form
    {
        public enum DesignExplorerOrigin
        {
            NodeContextMenu = 1,
        }

        static DesignExplorerDialog s_elementInformation;
        readonly Session m_session = Session.Current;
        readonly SelectionProvider m_selection = new SelectionProvider();
        readonly TreeView m_tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        readonly ECPropertyPane m_pane = new ECPropertyPane { Dock = DockStyle.Fill };
        IDomainObjectHiliteHandler m_hilited;
        bool m_exiting;

        DesignExplorerDialog()
        {
            Text = "Element Information";
            Size = new Size(420, 560);
            ProviderManager = new ProviderManager();
            ProviderManager.AddProvider(m_selection);
            PropertyGrid = new DesignExplorerPropertyGrid(m_pane);
            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            split.Panel1.Controls.Add(m_tree);
            split.Panel2.Controls.Add(m_pane);
            Controls.Add(split);
            m_tree.ImageList = m_selection.NavigatorTree.NamedImageList.ImageList;
            m_tree.ContextMenuStrip = new ContextMenuStrip();
            m_tree.ContextMenuStrip.Opening += OnContextMenuOpening;
            m_tree.AfterSelect += (sender, e) => OnNodeSelected();
            m_selection.ReloadScheduled += (sender, e) => { if (IsHandleCreated) BeginInvoke((MethodInvoker)RunScheduledReloads); };
            if (null != m_session)
                m_session.Exited += OnSessionExited;
        }

        // the Element Information window of the running session, made on first use; elementinfo shows it
        public static DesignExplorerDialog ElementInformation
        {
            get
            {
                if (null == s_elementInformation || s_elementInformation.IsDisposed || !ReferenceEquals(s_elementInformation.m_session, Session.Current))
                    s_elementInformation = new DesignExplorerDialog();
                return s_elementInformation;
            }
        }

        public ProviderManager ProviderManager { get; private set; }
        public IEnumerable<IProvider> CurrentProviders { get { return ProviderManager.Providers; } }
        public DesignExplorerPropertyGrid PropertyGrid { get; private set; }

        // the navigator tree; each tree node's Tag is its NavigatorNode
        public TreeView Tree { get { return m_tree; } }

        public NavigatorNode SelectedNavigatorNode
        {
            get { return null == m_tree.SelectedNode ? null : m_tree.SelectedNode.Tag as NavigatorNode; }
        }

        // the key-in elementinfo: the tree of the selection set, shown
        public void Open()
        {
            Reload();
            Show();
            Activate();
        }

        // what the message loop does after a provider asked for a reload
        public void RunScheduledReloads()
        {
            if (m_selection.IsReloadScheduled && !IsDisposed)
                Reload();
        }

        // the first tree node of that name, after any scheduled reload
        public TreeNode FindNode(string name)
        {
            RunScheduledReloads();
            return FindNode(m_tree.Nodes, node => node.Text == name);
        }

        static TreeNode FindNode(TreeNodeCollection nodes, Predicate<TreeNode> match)
        {
            foreach (TreeNode node in nodes)
            {
                TreeNode found = match(node) ? node : FindNode(node.Nodes, match);
                if (null != found)
                    return found;
            }
            return null;
        }

        // the node's actions, as the selection's registered action generators give them
        public List<Action> GetActions(NavigatorNode node)
        {
            List<Action> actions = new List<Action>();
            m_selection.ActionGeneratorManager.GetActionList(node, actions);
            return actions;
        }

        // runs the selected node's enabled action of that label, as its context-menu item does; the action's status
        public int InvokeAction(string label)
        {
            NavigatorNode node = SelectedNavigatorNode;
            Action action = null == node ? null : GetActions(node).Find(a => a.Label == label && a.IsEnabled);
            if (null == action)
                throw new InvalidOperationException("The selected node has no enabled action " + label);
            return action.Invoke(new List<NavigatorNode> { node });
        }

        void Reload()
        {
            string selected = null == m_tree.SelectedNode ? null : m_tree.SelectedNode.FullPath;
            Dehilite();
            m_pane.Instances = null;
            m_tree.BeginUpdate();
            m_tree.Nodes.Clear();
            m_selection.Reload();
            AddTreeNodes(m_tree.Nodes, m_selection.NavigatorTree.RootNavigatorNode);
            m_tree.ExpandAll();
            m_tree.EndUpdate();
            if (null != selected)
                m_tree.SelectedNode = FindNode(m_tree.Nodes, node => node.FullPath == selected);
        }

        void AddTreeNodes(TreeNodeCollection items, NavigatorNode parent)
        {
            foreach (NavigatorNode node in parent.Children)
            {
                TreeNode item = new TreeNode(node.Name) { Tag = node };
                IDisplayForeColorHandler color = node.DomainAdapter as IDisplayForeColorHandler;
                if (null != color)
                    item.ForeColor = color.GetForegroundColor(node);
                IDisplayImageHandler image = node.DomainAdapter as IDisplayImageHandler;
                item.ImageIndex = null == image ? -1 : image.GetImageIndex(node, ImageType.Normal);
                item.SelectedImageIndex = null == image ? -1 : image.GetImageIndex(node, ImageType.Selected);
                items.Add(item);
                AddTreeNodes(item.Nodes, node);
            }
        }

        void Dehilite()
        {
            if (null != m_hilited)
                m_hilited.Dehilite();
            m_hilited = null;
        }

        void OnNodeSelected()
        {
            NavigatorNode node = SelectedNavigatorNode;
            Dehilite();
            m_hilited = null == node ? null : node.DomainAdapter as IDomainObjectHiliteHandler;
            if (null != m_hilited)
                m_hilited.Hilite();
            m_pane.Instances = null == node ? null : GetProperties(node);
        }

        // the node's property list, or its domain object's properties; then its children's if it passes them through
        static ECInstanceList GetProperties(NavigatorNode node)
        {
            IPropertyGenerator generator = node.DomainAdapter as IPropertyGenerator;
            IDomainObjectHandler domain = node.DomainAdapter as IDomainObjectHandler;
            ECInstanceList instances = null == generator ? null : generator.GetPropertyList(node);
            if (null == instances && null != domain)
                instances = PropertyManager.Instance.GetObjectProperties(domain.GetDomainObject(node));
            if (null == generator || !generator.PassesThruChildrenProperties(node))
                return instances;
            ECInstanceList all = new ECInstanceList();
            if (null != instances)
                all.AddRange(instances);
            foreach (NavigatorNode child in node.Children)
                all.AddRange(GetProperties(child) ?? new ECInstanceList());
            return all;
        }

        void OnContextMenuOpening(object sender, CancelEventArgs e)
        {
            ContextMenuStrip menu = m_tree.ContextMenuStrip;
            menu.Items.Clear();
            // the node under the mouse (Mono opens the menu before the click would select it)
            TreeNode clicked = m_tree.GetNodeAt(m_tree.PointToClient(Cursor.Position));
            if (null != clicked)
                m_tree.SelectedNode = clicked;
            NavigatorNode node = SelectedNavigatorNode;
            foreach (Action action in null == node ? new List<Action>() : GetActions(node))
            {
                Action invoked = action;
                menu.Items.Add(action.Label, action.Image, (s, a) => invoked.Invoke(new List<NavigatorNode> { node })).Enabled = action.IsEnabled;
            }
            e.Cancel = 0 == menu.Items.Count;
        }

        // closing only hides the window; it goes with the session
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (!m_exiting && CloseReason.UserClosing == e.CloseReason)
            {
                e.Cancel = true;
                Hide();
            }
        }

        void OnSessionExited()
        {
            m_exiting = true;
            Dehilite();
            m_selection.Clear();
            Dispose();
        }
    }
}
