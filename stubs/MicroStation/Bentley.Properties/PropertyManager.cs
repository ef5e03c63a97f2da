// Stand-in for MicroStation's property manager (Bentley.Properties): property enablers register with it,
// and a request for the properties of an object or an element goes to each registered enabler in turn.
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.Properties
{
    public enum PropertyStatus
    {
        Success,
        UnsupportedObject,
    }

    public interface IPropertyEnabler
    {
        string Name { get; }
    }

    // gives the properties of objects (tree nodes and the like)
    public interface IObjectPropertyEnabler : IPropertyEnabler
    {
        PropertyStatus GetProperties(ECInstanceList instances, object obj);
    }

    // gives the properties of design file elements
    public interface IElementPropertyEnabler : IPropertyEnabler
    {
        PropertyStatus GetProperties(ECInstanceList instances, Element element, ECPropertyPane.PropertyCategory category);
    }

    // what the two base enablers share: a name and the schema of their classes
    public abstract class BasePropertyEnabler : IPropertyEnabler
    {
        protected BasePropertyEnabler(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public abstract IECSchema Schema { get; }
    }

    public abstract class BaseObjectPropertyEnabler : BasePropertyEnabler, IObjectPropertyEnabler
    {
        protected BaseObjectPropertyEnabler(string name, string displayLabel)
            : base(name)
        {
        }

        public abstract PropertyStatus GetProperties(ECInstanceList instances, object obj);
    }

    public abstract class BaseElementPropertyEnabler : BasePropertyEnabler, IElementPropertyEnabler
    {
        protected BaseElementPropertyEnabler(string name, string displayLabel)
            : base(name)
        {
        }

        public abstract PropertyStatus GetProperties(ECInstanceList instances, Element element, ECPropertyPane.PropertyCategory category);
    }

    public sealed class PropertyManager
    {
        static readonly PropertyManager s_instance = new PropertyManager();
        readonly List<IObjectPropertyEnabler> m_objectEnablers = new List<IObjectPropertyEnabler>();
        readonly List<IElementPropertyEnabler> m_elementEnablers = new List<IElementPropertyEnabler>();

        PropertyManager()
        {
        }

        public static PropertyManager Instance { get { return s_instance; } }

        public IList<IElementPropertyEnabler> ElementPropertyEnablers { get { return m_elementEnablers.AsReadOnly(); } }

        public void AddObjectPropertyEnabler(IObjectPropertyEnabler enabler)
        {
            if (!m_objectEnablers.Contains(enabler))
                m_objectEnablers.Add(enabler);
        }

        public void AddElementPropertyEnabler(IElementPropertyEnabler enabler)
        {
            if (!m_elementEnablers.Contains(enabler))
                m_elementEnablers.Add(enabler);
        }

        // null when no object enabler has that name
        public IObjectPropertyEnabler GetObjectPropertyEnabler(string name)
        {
            return m_objectEnablers.Find(e => e.Name == name);
        }

        // the instances every object enabler gives for obj (none: an empty list)
        public ECInstanceList GetObjectProperties(object obj)
        {
            ECInstanceList instances = new ECInstanceList();
            foreach (IObjectPropertyEnabler enabler in m_objectEnablers.ToArray())
            {
                int first = instances.Count;
                enabler.GetProperties(instances, obj);
                MarkEnabler(instances, first, enabler);
            }
            return instances;
        }

        // the instances every element enabler gives for the element; reserved is not used by the stand-in
        public ECInstanceList GetElementProperties(Element element, ECPropertyPane.PropertyCategory category, bool reserved)
        {
            ECInstanceList instances = new ECInstanceList();
            foreach (IElementPropertyEnabler enabler in m_elementEnablers.ToArray())
            {
                int first = instances.Count;
                enabler.GetProperties(instances, element, category);
                MarkEnabler(instances, first, enabler);
            }
            return instances;
        }

        // an instance an enabler added without saying who made it is the enabler's
        static void MarkEnabler(ECInstanceList instances, int first, IPropertyEnabler enabler)
        {
            for (int i = first; i < instances.Count; ++i)
                if (null != instances[i] && null == instances[i].Enabler)
                    instances[i].Enabler = enabler;
        }
    }
}
