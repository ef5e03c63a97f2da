// Stand-in for MicroStation's property-grid adapters of ECPropertyPane (Bentley.ECObjects.UI): the object a
// PropertyGrid shows for a list of EC instances, and the PropertyDescriptor of one row (an EC property
// value). A row takes its TypeConverter and UITypeEditor from the property's extended type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.UI
{
    public class ECMultiInstancePropertyAdapter : ICustomTypeDescriptor
    {
        readonly PropertyDescriptorCollection m_rows;

        public ECMultiInstancePropertyAdapter(IEnumerable<IECInstance> instances)
        {
            m_rows = ECEnumerablePropertyDescriptor.CreateRows(instances.Where(i => null != i).SelectMany(i => i), false, null);
        }

        // the EC property value a row shows, or null
        public static IECPropertyValue GetPropertyValueFromPropertyDescriptor(PropertyDescriptor descriptor)
        {
            ECEnumerablePropertyDescriptor row = descriptor as ECEnumerablePropertyDescriptor;
            return null == row ? null : row.PropertyValue;
        }

        public PropertyDescriptorCollection GetProperties() { return m_rows; }
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes) { return m_rows; }
        public object GetPropertyOwner(PropertyDescriptor pd) { return this; }
        public AttributeCollection GetAttributes() { return AttributeCollection.Empty; }
        public string GetClassName() { return null; }
        public string GetComponentName() { return null; }
        public TypeConverter GetConverter() { return new TypeConverter(); }
        public EventDescriptor GetDefaultEvent() { return null; }
        public PropertyDescriptor GetDefaultProperty() { return null; }
        public object GetEditor(Type editorBaseType) { return null; }
        public EventDescriptorCollection GetEvents() { return EventDescriptorCollection.Empty; }
        public EventDescriptorCollection GetEvents(Attribute[] attributes) { return EventDescriptorCollection.Empty; }
    }

    // a row: one EC property value (of an instance, or a member of a struct row)
    public class ECEnumerablePropertyDescriptor : PropertyDescriptor
    {
        readonly bool m_parentReadOnly;
        TypeConverter m_converter;
        object m_editor;

        // the name is the row's path (class, struct rows, member), as the grid keeps its rows by name
        internal ECEnumerablePropertyDescriptor(IECPropertyValue propertyValue, bool parentReadOnly, string path)
            : base(path + propertyValue.Property.Name, null)
        {
            PropertyValue = propertyValue;
            m_parentReadOnly = parentReadOnly;
        }

        // rows of the values, higher priority first, equal ones in their order
        internal static PropertyDescriptorCollection CreateRows(IEnumerable<IECPropertyValue> values, bool readOnly, string path)
        {
            return new PropertyDescriptorCollection(values.Select(v => new ECEnumerablePropertyDescriptor(v, readOnly, path ?? v.Instance.ClassDefinition.Name + "."))
                .OrderByDescending(r => r.Priority).ToArray(), true);
        }

        public IECPropertyValue PropertyValue { get; private set; }
        IECProperty Property { get { return PropertyValue.Property; } }

        int Priority
        {
            get
            {
                object priority = ECPropertyPane.GetAttributeValue(Property, ECPropertyPane.PriorityClass, "Priority");
                return priority is int ? (int)priority : 0;
            }
        }

        internal object GetExtendedTypeValue(string name)
        {
            return ECPropertyPane.GetAttributeValue(Property, ECPropertyPane.ExtendedTypeClass, name);
        }

        internal object GetCategoryValue(string name)
        {
            return ECPropertyPane.GetAttributeValue(Property, ECPropertyPane.CategoryClass, name);
        }

        public override string DisplayName { get { return Property.DisplayLabel; } }
        public override string Category { get { return GetCategoryValue("DisplayLabel") as string ?? PropertyValue.Instance.ClassDefinition.Name; } }
        public override Type ComponentType { get { return typeof(object); } }

        // a string the grid gets is converted by the row's converter unless it is of this type
        public override Type PropertyType
        {
            get
            {
                if (PropertyValue is IECStructValue)
                    return typeof(IECStructValue);
                if (PropertyValue is IECArrayValue)
                    return typeof(IECArrayValue);
                IECPrimitiveType primitive = Property.Type as IECPrimitiveType;
                return null == primitive ? typeof(object) : primitive.NativeCLRType;
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                IECLightweightType lightweight = Property.Type as IECLightweightType;
                return m_parentReadOnly || Property.IsReadOnly || (null != lightweight && lightweight.IsReadOnly);
            }
        }

        public override TypeConverter Converter
        {
            get
            {
                if (null == m_converter)
                {
                    Type converterType = GetExtendedTypeValue("TypeConverter") as Type;
                    if (null != converterType)
                        m_converter = (TypeConverter)Activator.CreateInstance(converterType, true);
                    else if (typeof(bool) == PropertyType)
                        m_converter = new ECBooleanTypeConverter();
                    else
                        m_converter = new ECCustomFormatTypeConverter();
                }
                return m_converter;
            }
        }

        public override object GetEditor(Type editorBaseType)
        {
            Type editorType = GetExtendedTypeValue("WinFormUIEditor") as Type;
            if (null == editorType || !editorBaseType.IsAssignableFrom(editorType))
                return base.GetEditor(editorBaseType);
            return m_editor ?? (m_editor = Activator.CreateInstance(editorType, true));
        }

        public override object GetValue(object component)
        {
            return PropertyValue.NativeValue;
        }

        // null: nothing to set (a converter that wrote the members of a struct itself returns null)
        public override void SetValue(object component, object value)
        {
            if (null == value || ReferenceEquals(value, PropertyValue))
                return;
            PropertyValue.NativeValue = value;
            OnValueChanged(component, EventArgs.Empty);
        }

        public override bool CanResetValue(object component) { return false; }
        public override void ResetValue(object component) { }
        public override bool ShouldSerializeValue(object component) { return false; }
    }
}
