using static Bentley.ECObjects.UI.ECPropertyPane;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Properties;
using Bentley.Ustn.Element;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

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
            if (element != null && element.IsValid)
            {
                Name = element.Element.Name;
            }
        }

        // the node of an APM element, or null
        public static ElementNode CreateNode(ElementEx element)
        {
            if (element == null || !element.IsApm)
            {
                return null;
            }
            return new ApmElemNode(element);
        }

        private void AddOtherProperties(Bentley.ECObjects.Instance.ECInstanceList instances)
        {
            checked
            {
                if (Element != null && instances != null)
                {
                    Bentley.Internal.MicroStation.Elements.Element element = Element.Element;
                    Bentley.ECObjects.Instance.ECInstanceList elementProperties = PropertyManager.Instance.GetElementProperties(element, AllPropertyCategories, false);
                    if (elementProperties != null)
                    {
                        List<Bentley.ECObjects.Instance.IECInstance>.Enumerator enumerator = ((List<Bentley.ECObjects.Instance.IECInstance>)elementProperties).GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            Bentley.ECObjects.Instance.IECInstance current = enumerator.Current;
                            if (current != null && current.Enabler != null)
                            {
                                if (current.Enabler as ApmElementEnabler == null && (current.Enabler as NavPropertyEnabler == null))
                                {
                                    ((List<Bentley.ECObjects.Instance.IECInstance>)instances).Add(current);
                                }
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
                if (m_element == null)
                {
                    m_element = new ElementEx();
                }
                return m_element;
            }
        }

        public override bool IsLocked
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool isLocked;
                if (Parent != null)
                {
                    isLocked = Parent.IsLocked;
                }
                else if (Element != null)
                {
                    isLocked = Element.IsLocked;
                }
                else
                {
                    isLocked = false;
                }
                return isLocked;
            }
        }

        public virtual bool IsEditable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_isEditable;
            }
            [param: MarshalAs(UnmanagedType.U1)]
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
                SetPropetyAttribute(objectProperties);
                Bentley.ECObjects.Instance.ECInstanceList result;
                if (((List<Bentley.ECObjects.Instance.IECInstance>)objectProperties).Count > 0)
                {
                    result = objectProperties;
                }
                else
                {
                    result = null;
                }
                return result;
            }
        }
    }
}
