// Stand-in for MicroStation's ECPropertyPane (Bentley.ECObjects.UI): a WinForms PropertyGrid over EC
// instances, and the settings of a property it shows by: extended type (TypeConverter, UITypeEditor,
// value-UI handler), category, priority, boolean strings, file picker. The settings are kept as custom
// attributes of the property. The value-UI items of a row (PropertyValueUIHandler) are its context menu.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.UI
{
    public class PropertySelectedChangedEventArgs : EventArgs
    {
        public PropertySelectedChangedEventArgs(IECPropertyValue propertyValue)
        {
            PropertyValue = propertyValue;
        }

        // null when the selected row shows no EC property
        public IECPropertyValue PropertyValue { get; private set; }
    }

    public class ECPropertyPane : PropertyGrid
    {
        // kinds of element properties (flags; all: (PropertyCategory)(-1))
        public enum PropertyCategory { }

        // names of the custom-attribute classes of the settings; their values are kept as given
        internal const string ExtendedTypeClass = "ExtendedType";
        internal const string PriorityClass = "Priority";
        internal const string CategoryClass = "Category";
        internal const string BooleanDisplayClass = "BooleanDisplay";
        internal const string FilePickerClass = "FilePicker";

        static readonly ECClass s_extendedType = AttributeClass(ExtendedTypeClass, "TypeConverter", "WinFormUIEditor", "PropertyValueUIHandler");
        static readonly ECClass s_priority = AttributeClass(PriorityClass, "Priority");
        static readonly ECClass s_category = AttributeClass(CategoryClass, "DisplayLabel", "Expand");
        static readonly ECClass s_booleanDisplay = AttributeClass(BooleanDisplayClass, "True", "False", "UseInExpressions");
        static readonly ECClass s_filePicker = AttributeClass(FilePickerClass, "Title", "Filters", "FilterIndex", "InitialDirectory");

        ECInstanceList m_instances;

        public ECPropertyPane()
        {
            PropertySort = PropertySort.Categorized;
            // Mono's grid has its own menu (Reset, Description), which would hide this one
            ContextMenu = null;
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Opening += OnContextMenuOpening;
        }

        public event EventHandler<PropertySelectedChangedEventArgs> PropertySelectedChanged;

        // the instances shown: one row per property, by category, higher priority first
        public ECInstanceList Instances
        {
            get { return m_instances; }
            set
            {
                m_instances = value;
                SelectedObject = null == value || 0 == value.Count ? null : new ECMultiInstancePropertyAdapter(value);
                CollapseCategories();
            }
        }

        void CollapseCategories()
        {
            GridItem root = SelectedGridItem;
            while (null != root && null != root.Parent)
                root = root.Parent;
            if (null == root)
                return;
            foreach (GridItem item in root.GridItems)
            {
                ECEnumerablePropertyDescriptor row = item.GridItems.Count > 0 ? item.GridItems[0].PropertyDescriptor as ECEnumerablePropertyDescriptor : null;
                if (GridItemType.Category == item.GridItemType && null != row && false.Equals(row.GetCategoryValue("Expand")))
                    item.Expanded = false;
            }
        }

        protected override void OnSelectedGridItemChanged(SelectedGridItemChangedEventArgs e)
        {
            base.OnSelectedGridItemChanged(e);
            PropertyDescriptor descriptor = null == e.NewSelection ? null : e.NewSelection.PropertyDescriptor;
            PropertySelectedChanged?.Invoke(this, new PropertySelectedChangedEventArgs(ECMultiInstancePropertyAdapter.GetPropertyValueFromPropertyDescriptor(descriptor)));
        }

        // the value-UI items the row's extended type gives, as menu items
        void OnContextMenuOpening(object sender, CancelEventArgs e)
        {
            ContextMenuStrip.Items.Clear();
            GridItem row = SelectedGridItem;
            ECEnumerablePropertyDescriptor descriptor = null == row ? null : row.PropertyDescriptor as ECEnumerablePropertyDescriptor;
            PropertyValueUIHandler handler = null == descriptor ? null : descriptor.GetExtendedTypeValue("PropertyValueUIHandler") as PropertyValueUIHandler;
            ArrayList items = new ArrayList();
            if (null != handler)
                handler(row as ITypeDescriptorContext, descriptor, items);
            foreach (PropertyValueUIItem item in items)
            {
                PropertyValueUIItem invoked = item;
                ContextMenuStrip.Items.Add(item.ToolTip, item.Image, (s, a) => invoked.InvokeHandler(row as ITypeDescriptorContext, descriptor, invoked));
            }
            e.Cancel = 0 == ContextMenuStrip.Items.Count;
        }

        static ECClass AttributeClass(string name, params string[] propertyNames)
        {
            ECClass attributeClass = new ECClass(name, false);
            foreach (string propertyName in propertyNames)
                attributeClass.Add(new ECProperty(propertyName, ECObjects.BinaryType));
            return attributeClass;
        }

        static IECInstance NewAttribute(ECClass attributeClass, params object[] values)
        {
            IECInstance attribute = attributeClass.CreateInstance();
            int i = 0;
            foreach (IECPropertyValue value in attribute)
                value.NativeValue = i < values.Length ? values[i++] : null;
            return attribute;
        }

        // a value of the property's custom attribute of that class, or null
        internal static object GetAttributeValue(IECCustomAttributeContainer container, string className, string propertyName)
        {
            IECInstance attribute = null == container ? null : container.GetCustomAttributes(className);
            IECPropertyValue value = null == attribute ? null : attribute[propertyName];
            return null == value ? null : value.NativeValue;
        }

        public static IECInstance CreateExtendedType(string name)
        {
            return NewAttribute(s_extendedType);
        }

        public static void SetExtendedTypeTypeConverter(IECInstance extendedType, Type typeConverter)
        {
            extendedType["TypeConverter"].NativeValue = typeConverter;
        }

        public static void SetExtendedTypeWinFormUIEditor(IECInstance extendedType, Type uiTypeEditor)
        {
            extendedType["WinFormUIEditor"].NativeValue = uiTypeEditor;
        }

        public static void SetExtendedTypePropertyValueUIHandler(IECInstance extendedType, PropertyValueUIHandler handler)
        {
            extendedType["PropertyValueUIHandler"].NativeValue = handler;
        }

        public static void SetExtendedType(IECProperty property, IECInstance extendedType)
        {
            property.SetCustomAttribute(extendedType);
        }

        // the extended type of the items of an array property: the pane shows no array items, so it is not kept
        public static void SetMemberExtendedType(IECProperty property, IECInstance extendedType)
        {
        }

        public static void SetPriority(IECProperty property, int priority)
        {
            property.SetCustomAttribute(NewAttribute(s_priority, priority));
        }

        public static IECInstance CreateCategory(string name, string displayLabel, string description, int priority, bool expand)
        {
            return NewAttribute(s_category, displayLabel, expand);
        }

        public static void SetCategory(IECProperty property, IECInstance category)
        {
            if (null != category)
                property.SetCustomAttribute(category);
        }

        // the boolean row also takes typed text, not only its two strings
        public static void SetUseBooleanInExpressions(IECProperty property)
        {
            SetBooleanDisplay(property, "UseInExpressions", true);
        }

        public static void SetBooleanDisplayStrings(IECProperty property, string trueString, string falseString)
        {
            SetBooleanDisplay(property, "True", trueString);
            SetBooleanDisplay(property, "False", falseString);
        }

        static void SetBooleanDisplay(IECProperty property, string name, object value)
        {
            IECInstance attribute = property.GetCustomAttributes(BooleanDisplayClass);
            if (null == attribute)
                property.SetCustomAttribute(attribute = NewAttribute(s_booleanDisplay));
            attribute[name].NativeValue = value;
        }

        // filters: "label|pattern" each; filterIndex: the first one shown (0-based)
        public static void SetFilePickerInfo(IECProperty property, string title, string[] filters, int filterIndex, string initialDirectory)
        {
            property.SetCustomAttribute(NewAttribute(s_filePicker, title, filters, filterIndex, initialDirectory));
        }
    }
}
