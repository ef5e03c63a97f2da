// Stand-in for MicroStation's Design Explorer navigator (Bentley.DesignExplorer): the tree of navigator
// nodes a provider loads, each node with a domain adapter whose handler interfaces give its children,
// name, colour, image, properties and actions.
using System;
using System.Collections.Generic;
using System.Drawing;
using Bentley.ECObjects.Instance;

namespace Bentley.DesignExplorer
{
    public enum ChildrenType
    {
        All,
    }

    public enum ImageType
    {
        Normal,
        Selected,
    }

    public interface IChildHandler
    {
        bool CanHaveChildren(NavigatorNode nodeIn);
        // null: no children
        List<NavigatorNode> GetChildren(NavigatorNode nodeIn, ChildrenType typeIn);
    }

    public interface IGetNameHandler
    {
        string GetName(NavigatorNode nodeIn);
    }

    // the explorer has no rename here; a handler only says whether the node could be renamed
    public interface ISetNameHandler
    {
        bool CanBeRenamed(NavigatorNode nodeIn);
    }

    public interface IDisplayForeColorHandler
    {
        Color GetForegroundColor(NavigatorNode nodeIn);
    }

    public interface IDisplayImageHandler
    {
        // an index in the tree's NamedImageList, or -1
        int GetImageIndex(NavigatorNode nodeIn, ImageType imageTypeIn);
    }

    public interface IPropertyGenerator
    {
        ECInstanceList GetPropertyList(NavigatorNode nodeIn);
        // the node shows its children's properties after its own
        bool PassesThruChildrenProperties(NavigatorNode nodeIn);
    }

    public interface IDeleteHandler
    {
        bool CanBeDeleted(NavigatorNode nodeIn);
        int Delete(NavigatorNode nodeIn);
    }

    public interface IActionGenerator
    {
        // adds the node's actions; 0 on success
        int GetActionList(NavigatorNode nodeIn, List<Action> actionsOut);
    }

    // the object behind the node; the property manager's object enablers give its properties
    public interface IDomainObjectHandler
    {
        object GetDomainObject(NavigatorNode nodeIn);
    }

    // called when the node is selected in the tree, and when it is no longer
    public interface IDomainObjectHiliteHandler
    {
        void Hilite();
        void Dehilite();
    }

    public class NavigatorNode
    {
        public NavigatorNode(IProvider provider, object domainAdapter)
        {
            Provider = provider;
            DomainAdapter = domainAdapter;
            Children = new List<NavigatorNode>();
        }

        public IProvider Provider { get; private set; }
        // the object whose handler interfaces describe the node
        public object DomainAdapter { get; private set; }
        // set when the node is loaded into a tree
        public NavigatorTree NavigatorTree { get; internal set; }
        // loaded with the tree
        public List<NavigatorNode> Children { get; private set; }

        internal string Name
        {
            get
            {
                IGetNameHandler handler = DomainAdapter as IGetNameHandler;
                return null != handler ? handler.GetName(this) : Convert.ToString(DomainAdapter);
            }
        }
    }

    public class NavigatorTree
    {
        public NavigatorTree()
        {
            NamedImageList = new Bentley.UI.NamedImageList();
        }

        // its children are the tree's top nodes
        public NavigatorNode RootNavigatorNode { get; internal set; }
        public Bentley.UI.NamedImageList NamedImageList { get; private set; }
    }

    public interface IProvider
    {
        void ScheduleReload();
    }

    // a provider whose nodes form a tree; a reload disposes the old nodes and loads them again
    public abstract class AbstractTreeProvider : IProvider
    {
        protected AbstractTreeProvider()
        {
            NavigatorTree = new NavigatorTree();
        }

        public NavigatorTree NavigatorTree { get; private set; }
        internal bool IsReloadScheduled { get; private set; }

        // the explorer dialog reloads when its message loop gets to it (or before it is next asked for nodes)
        internal event EventHandler ReloadScheduled;

        public void ScheduleReload()
        {
            if (IsReloadScheduled)
                return;
            IsReloadScheduled = true;
            ReloadScheduled?.Invoke(this, EventArgs.Empty);
        }

        protected abstract IEnumerable<NavigatorNode> CreateTopNodes();

        internal void Reload()
        {
            IsReloadScheduled = false;
            Clear();
            NavigatorNode root = new NavigatorNode(this, null) { NavigatorTree = NavigatorTree };
            foreach (NavigatorNode node in CreateTopNodes())
                Load(root, node);
            NavigatorTree.RootNavigatorNode = root;
        }

        internal void Clear()
        {
            Dispose(NavigatorTree.RootNavigatorNode);
            NavigatorTree.RootNavigatorNode = null;
        }

        void Load(NavigatorNode parent, NavigatorNode node)
        {
            node.NavigatorTree = NavigatorTree;
            parent.Children.Add(node);
            IChildHandler handler = node.DomainAdapter as IChildHandler;
            List<NavigatorNode> children = null != handler && handler.CanHaveChildren(node) ? handler.GetChildren(node, ChildrenType.All) : null;
            if (null != children)
                foreach (NavigatorNode child in children)
                    Load(node, child);
        }

        static void Dispose(NavigatorNode node)
        {
            if (null == node)
                return;
            foreach (NavigatorNode child in node.Children)
                Dispose(child);
            IDisposable adapter = node.DomainAdapter as IDisposable;
            if (null != adapter)
                adapter.Dispose();
        }
    }

    public class ProviderManager
    {
        readonly List<IProvider> m_providers = new List<IProvider>();

        internal IEnumerable<IProvider> Providers { get { return m_providers; } }

        internal void AddProvider(IProvider provider)
        {
            m_providers.Add(provider);
        }

        public int GetProviderCount()
        {
            return m_providers.Count;
        }

        public IProvider GetProvider(int index)
        {
            return m_providers[index];
        }
    }
}
