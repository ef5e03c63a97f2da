// Stand-in for MicroStation's Design Explorer element explorer (Bentley.DesignExplorer.ElementExplorer):
// navigator nodes of design file elements (NavElement, NavCell), the registered node creators that may
// make their own node for an element, and the provider of the selected elements with its registered
// action generators.
using System;
using System.Collections.Generic;
using System.Drawing;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Interop.MicroStationDGN;
using Bentley.Properties;
using Ustation;

namespace Bentley.DesignExplorer.ElementExplorer
{
    // the host's node of an element: named after it, its properties from the property manager
    public class NavElement : IChildHandler, IGetNameHandler, IDisplayForeColorHandler, IPropertyGenerator, IActionGenerator, IDisposable
    {
        public NavElement(Element element)
        {
            Element = element;
        }

        public Element Element { get; private set; }

        public virtual bool CanHaveChildren(NavigatorNode nodeIn)
        {
            return false;
        }

        public virtual List<NavigatorNode> GetChildren(NavigatorNode nodeIn, ChildrenType typeIn)
        {
            return null;
        }

        public virtual string GetName(NavigatorNode nodeIn)
        {
            return null == Element ? string.Empty : Element.Name;
        }

        public virtual Color GetForegroundColor(NavigatorNode nodeIn)
        {
            return SystemColors.ControlText;
        }

        public virtual ECInstanceList GetPropertyList(NavigatorNode nodeIn)
        {
            return null == Element ? null : PropertyManager.Instance.GetElementProperties(Element, (ECPropertyPane.PropertyCategory)(-1), false);
        }

        public virtual bool PassesThruChildrenProperties(NavigatorNode nodeIn)
        {
            return false;
        }

        public virtual int GetActionList(NavigatorNode nodeIn, List<Action> actionsOut)
        {
            return 0;
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    // the host's node of a cell: its children are the nodes of the cell's elements
    public class NavCell : NavElement
    {
        public NavCell(Element element)
            : base(element)
        {
        }

        public override bool CanHaveChildren(NavigatorNode nodeIn)
        {
            return true;
        }

        public override List<NavigatorNode> GetChildren(NavigatorNode nodeIn, ChildrenType typeIn)
        {
            if (null == Element)
                return null;
            List<NavigatorNode> children = new List<NavigatorNode>();
            DgnNavigatorNodeCreatorManager manager = DgnNavigatorNodeCreatorManager.Get() ?? DgnNavigatorNodeCreatorManager.Create();
            foreach (DgnElement child in Element.Dgn.Children)
            {
                NavigatorNode node = manager.CreateNavigatorNodeForElement(nodeIn.Provider, Element.Of(child));
                if (null != node)
                    children.Add(node);
            }
            return children.Count > 0 ? children : null;
        }
    }

    public interface IElementNavigatorNodeCreator
    {
        // the creator's node for the element, or null when it leaves the element to others
        NavigatorNode CreateNavigatorNodeForElement(IProvider provider, Element element);
    }

    // one for the running session, made by the first that asks for it
    public sealed class DgnNavigatorNodeCreatorManager
    {
        static DgnNavigatorNodeCreatorManager s_manager;
        readonly Session m_session = Session.Current;
        readonly List<IElementNavigatorNodeCreator> m_creators = new List<IElementNavigatorNodeCreator>();

        DgnNavigatorNodeCreatorManager()
        {
        }

        // null until created
        public static DgnNavigatorNodeCreatorManager Get()
        {
            return null != s_manager && ReferenceEquals(s_manager.m_session, Session.Current) ? s_manager : null;
        }

        public static DgnNavigatorNodeCreatorManager Create()
        {
            return Get() ?? (s_manager = new DgnNavigatorNodeCreatorManager());
        }

        public void AddNavigatorNodeCreator(IElementNavigatorNodeCreator creator)
        {
            if (!m_creators.Contains(creator))
                m_creators.Add(creator);
        }

        // the node of the first creator that makes one, else the host's own node
        public NavigatorNode CreateNavigatorNodeForElement(IProvider provider, Element element)
        {
            if (null == element || !element.IsValid)
                return null;
            foreach (IElementNavigatorNodeCreator creator in m_creators.ToArray())
            {
                NavigatorNode node = creator.CreateNavigatorNodeForElement(provider, element);
                if (null != node)
                    return node;
            }
            bool isCell = (int)MsdElementType.msdElementTypeCellHeader == element.Dgn.Type;
            return new NavigatorNode(provider, isCell ? new NavCell(element) : new NavElement(element));
        }
    }

    public sealed class ActionGeneratorManager
    {
        readonly List<IActionGenerator> m_generators = new List<IActionGenerator>();

        public void AddActionGenerator(IActionGenerator generator)
        {
            if (!m_generators.Contains(generator))
                m_generators.Add(generator);
        }

        public void RemoveActionGenerator(IActionGenerator generator)
        {
            m_generators.Remove(generator);
        }

        internal void GetActionList(NavigatorNode node, List<Action> actionsOut)
        {
            foreach (IActionGenerator generator in m_generators.ToArray())
                generator.GetActionList(node, actionsOut);
        }
    }

    // the provider of the selected elements: a top node for each
    public sealed class SelectionProvider : AbstractTreeProvider
    {
        public SelectionProvider()
        {
            ActionGeneratorManager = new ActionGeneratorManager();
        }

        public ActionGeneratorManager ActionGeneratorManager { get; private set; }

        protected override IEnumerable<NavigatorNode> CreateTopNodes()
        {
            Session session = Session.Current;
            List<NavigatorNode> nodes = new List<NavigatorNode>();
            if (null == session)
                return nodes;
            DgnNavigatorNodeCreatorManager manager = DgnNavigatorNodeCreatorManager.Get() ?? DgnNavigatorNodeCreatorManager.Create();
            foreach (long id in session.SelectionSet)
            {
                NavigatorNode node = manager.CreateNavigatorNodeForElement(this, Element.Of(session.File.FindElement(id)));
                if (null != node)
                    nodes.Add(node);
            }
            return nodes;
        }
    }
}
