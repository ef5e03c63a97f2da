using System.Windows.Forms;

using Bentley.Ustn.Relationship;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.Internal.MicroStation;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// The LocatorComponent class.
    /// </summary>
    public partial class LocatorComponent : IPropertyData
    {
        private ApmElemNode m_element;
        private ComponentType m_component;

        /// <summary>
        /// The ComponentType enum.
        /// </summary>
        public enum ComponentType
        {
            Unknown = 0,
            BaseCS = 1,
            Origin = 2,
            Angle = 3,
            Scale = 4,
        };

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="component"></param>
        public LocatorComponent(ApmElemNode node, ComponentType component)
        {
            m_element = node;
            m_component = component;
            // -1 means the component has no place in the 3D name list.
            this.IndexOf3d = -1;
            // For Unknown, Name is left unset.
            switch (m_component)
            {
                case ComponentType.BaseCS:
                    this.Name = APModelingInfoApp.Instance.GetLocalizedString("PROP_Locator_BaseCS");
                    break;
                case ComponentType.Origin:
                    this.Name = APModelingInfoApp.Instance.GetLocalizedString("PROP_Locator_Origin");
                    break;
                case ComponentType.Angle:
                    this.Name = APModelingInfoApp.Instance.GetLocalizedString("PROP_Locator_Angle");
                    break;
                case ComponentType.Scale:
                    this.Name = APModelingInfoApp.Instance.GetLocalizedString("PROP_Locator_Scale");
                    break;
            }
        }

        /// <summary>
        /// Clone Create a copy of this LocatorComponent.
        /// </summary>
        /// <returns>A copy of the LocatorComponent that created.</returns>
        public virtual object Clone()
        {
            // Only the node and component are copied. Name is read again and IndexOf3d goes back
            // to -1.
            return new LocatorComponent(m_element, m_component);
        }

        /// <summary>
        /// ElementNode access to element type.
        /// </summary>
        public ApmElemNode ElementNode
        {
            get { return m_element; }
        }


        /// <summary>
        /// Component read component type.
        /// </summary>
        public ComponentType Component
        {
            get { return m_component; }
        }

        /// <summary>
        /// GetVariant Get the variant of the property this data represents.
        /// </summary>
        public unsafe bool GetVariant(MSVariant* var)
        {
            bool bReturn = true;
            // Each component fills only its own slot of the locator query; the other slots are
            // null.
            switch (Component)
            {
                case ComponentType.BaseCS:
                    // The base coordinate system has no variant; GetBaseCS supplies it instead.
                    bReturn = false;
                    break;
                case ComponentType.Origin:
                    Module1.Locator_QuickGetAndStoreData((Locator*)Locator, var, null, null);
                    break;
                case ComponentType.Angle:
                    Module1.Locator_QuickGetAndStoreData((Locator*)Locator, null, var, null);
                    break;
                case ComponentType.Scale:
                    Module1.Locator_QuickGetAndStoreData((Locator*)Locator, null, null, var);
                    break;
                default:
                    bReturn = false;
                    break;
            }
            return bReturn;
        }

        /// <summary>
        /// Name elementex access to component name.
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// IsLocked read lock state of the element.
        /// </summary>
        public virtual bool IsLocked
        {
            get 
            {
                // With no element the component counts as locked, so it cannot be edited.
                bool bReturn = true;
                if (null != m_element)
                    bReturn = m_element.IsLocked;
                return bReturn;
            }
        }

        /// <summary>
        /// Element read element.
        /// </summary>
        public virtual ElementEx Element
        {
            get 
            { 
                return ( null == m_element) ? null : m_element.Element;
            }
        }


        /// <summary>
        /// IsModified  Has the property been modified since it was last evaluated.
        /// </summary>
        /// <returns>true if the property has been modified, false otherwise.</returns>
        public virtual unsafe bool IsModified
        {
            get
            {
                Locator* loc = (Locator*)Locator;
                // A nonzero isDirty byte means the locator was changed.
                return 0 != loc->isDirty;
            }        
        }

        /// <summary>
        /// Has3DData does the property have 3D data.
        /// </summary>
        public virtual bool Has3DData
        {
            get 
            {
                bool bReturn = false;
                if (null == m_element)
                    bReturn = false;
                else
                    bReturn = m_element.Has3DData;
                return bReturn;
            }       
        }

        /// <summary>
        /// DataOption Get data option.
        /// </summary>
        public virtual IDataOption DataOption
        {
            get { return null; }
        }

        /// <summary>
        /// IndexOf3d Get the index of the name in the 3D name list.
        /// </summary>
        public virtual int IndexOf3d { get; set; }

        /// <summary>
        /// Locator the locator of the element.
        /// </summary>
        public unsafe LocatorEx* Locator
        {
            // Assumes a node; with no element this throws.
            get { return m_element.Locator; }
        }

        /// <summary>
        /// GetBaseCS the coordinate system the locator is based on.
        /// </summary>
        public unsafe BaseCS GetBaseCS()
        {
            string baseCS = Bentley.Ustn.Relationship.Locator.GetBaseCS((Locator*)Locator);
            // "ACS:Top" gives the local coordinate system named "Top"; 4 is the prefix length.
            if (baseCS.StartsWith("ACS:"))
                return new BaseCS(BaseCS.CSType.LocalCS, baseCS.Substring(4), null);
            long id;
            // "APM:123" names the element with id 123 in this node's model.
            if (baseCS.StartsWith("APM:") && long.TryParse(baseCS.Substring(4), out id))
            {
                Bentley.Internal.MicroStation.Elements.Element element = Bentley.Internal.MicroStation.Elements.Element.FromId(id, m_element.ModelRef);
                if (null != element)
                    return new BaseCS(BaseCS.CSType.Apm, new ElementEx(element).ApmName, element);
            }
            // Any other text, or an APM id that is not found in the model, falls back to the world
            // coordinate system.
            return new BaseCS(BaseCS.CSType.WorldCS, ElementUtil.GetWcsName(), null);
        }

        /// <summary>
        /// IsExpression is the value an expression.
        /// </summary>
        public virtual bool IsExpression
        {
            // Expression is empty when the value is a plain number.
            get { return 0 != Expression.Length; }
        }

        /// <summary>
        /// Expression the expression of the value, or empty.
        /// </summary>
        public virtual string Expression
        {
            get { return Module1.MSVariantExGetDataText(this, true); }
        }

        /// <summary>
        /// ValueString the text of the value.
        /// </summary>
        public virtual string ValueString
        {
            get { return Module1.MSVariantExGetDataText(this, false); }
        }
    }
}
