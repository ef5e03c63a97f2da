/*
 * Node for a single element. It caches the element it was made for, takes its name from it, and
 * builds its property list from the node's own properties plus the element's other properties.
 * Locking defers to the parent when there is one, so elements inside a cell follow the cell.
 * CreateNode makes a node only for APM elements.
 */
using static Bentley.ECObjects.UI.ECPropertyPane;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Properties;
using Bentley.Ustn.Element;

namespace Bentley.APModeling.Info
{
    public class ElementNode : BaseDataNode
    {
        private const PropertyCategory AllPropertyCategories = (PropertyCategory)(-1);

        private ElementEx m_element;

        protected bool m_isEditable;

        public ElementNode(ElementEx element)
        {
            m_element = element;
            // Name is set only for a valid element; otherwise it stays null.
            if (element != null && element.IsValid)
            {
                Name = element.Element.Name;
            }
        }

        // the node of an APM element, or null
        public static ElementNode CreateNode(ElementEx element)
        {
            // Null for a null or non-APM element; the result is a plain ApmElemNode, not a Tag
            // variant.
            if (element == null || !element.IsApm)
            {
                return null;
            }
            return new ApmElemNode(element);
        }

        private void AddOtherProperties(Bentley.ECObjects.Instance.ECInstanceList instances)
        {
            if (Element != null && instances != null)
            {
                Bentley.Internal.MicroStation.Elements.Element element = Element.Element;
                Bentley.ECObjects.Instance.ECInstanceList elementProperties = PropertyManager.Instance.GetElementProperties(element, AllPropertyCategories, false);
                if (elementProperties != null)
                {
                    foreach (Bentley.ECObjects.Instance.IECInstance current in elementProperties)
                    {
                        if (current != null && current.Enabler != null)
                        {
                            // Null instances and instances without an enabler are skipped, and
                            // those from the APM and navigation enablers are left out; all others
                            // are added.
                            if (current.Enabler as ApmElementEnabler == null && (current.Enabler as NavPropertyEnabler == null))
                            {
                                instances.Add(current);
                            }
                        }
                    }
                }
            }
        }

        public override ElementEx Element
        {
            get
            {
                // Created on first use when the node was made with null, so later reads get the
                // same default element.
                if (m_element == null)
                {
                    m_element = new ElementEx();
                }
                return m_element;
            }
        }

        public override bool IsLocked
        {
            get
            {
                // A parent's lock takes precedence over the element's own lock.
                if (Parent != null)
                {
                    return Parent.IsLocked;
                }
                return Element != null && Element.IsLocked;
            }
        }

        public virtual bool IsEditable
        {
            get
            {
                return m_isEditable;
            }
            set
            {
                m_isEditable = value;
            }
        }

        public override Bentley.ECObjects.Instance.ECInstanceList Properties
        {
            get
            {
                Bentley.ECObjects.Instance.ECInstanceList objectProperties = PropertyManager.Instance.GetObjectProperties(this);
                if (objectProperties == null)
                {
                    objectProperties = new Bentley.ECObjects.Instance.ECInstanceList();
                }
                AddOtherProperties(objectProperties);
                SetPropertyAttribute(objectProperties);
                // An empty list comes back as null, so callers see no property list rather than an
                // empty one.
                return objectProperties.Count > 0 ? objectProperties : null;
            }
        }
    }
}
