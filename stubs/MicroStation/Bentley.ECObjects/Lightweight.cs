// Stand-in for MicroStation's lightweight EC classes (Bentley.ECObjects.Lightweight): classes whose
// instances keep no values. An instance is made for an object (instance data); each property carries its
// own property data, and its type reads and writes the value through the get/set delegates given to it.
using System;
using System.Globalization;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Lightweight
{
    public delegate T LightweightGetter<T>(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propertyValue);
    public delegate void LightweightSetter<T>(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propertyValue, T value);

    // the type of a lightweight property: values are read and written through it
    public interface IECLightweightType : IECType
    {
        bool IsReadOnly { get; }
        object GetValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propertyValue);
        void SetValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propertyValue, object value);
    }

    // a primitive lightweight type over a typed getter and setter (no setter: read-only); nativeCLRType is
    // the primitive the type stands for, which T may wrap
    public abstract class LightweightPrimitiveType<T> : IECLightweightType, IECPrimitiveType
    {
        readonly LightweightGetter<T> m_get;
        readonly LightweightSetter<T> m_set;

        protected LightweightPrimitiveType(string name, Type nativeCLRType, LightweightGetter<T> get, LightweightSetter<T> set)
        {
            Name = name;
            NativeCLRType = nativeCLRType;
            m_get = get;
            m_set = set;
        }

        public string Name { get; private set; }
        public Type NativeCLRType { get; private set; }
        public bool IsReadOnly { get { return null == m_set; } }

        public object GetValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propertyValue)
        {
            return null == m_get ? null : (object)m_get(instanceData, propertyData, arrayIndex, propertyValue);
        }

        public void SetValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propertyValue, object value)
        {
            if (null == m_set)
                throw new InvalidOperationException(propertyValue.Property.Name + " is read-only");
            m_set(instanceData, propertyData, arrayIndex, propertyValue, FromObject(value));
        }

        // the T of a value given to SetValue (e.g. a standard value of the NativeCLRType); override to wrap
        protected virtual T FromObject(object value)
        {
            if (null != value && !(value is T) && value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            return (T)value;
        }
    }

    public class LightweightStringType : LightweightPrimitiveType<string>
    {
        public LightweightStringType(LightweightGetter<string> get, LightweightSetter<string> set)
            : base("string", typeof(string), get, set)
        {
        }
    }

    public class LightweightBooleanType : LightweightPrimitiveType<bool>
    {
        public LightweightBooleanType(LightweightGetter<bool> get, LightweightSetter<bool> set)
            : base("boolean", typeof(bool), get, set)
        {
        }
    }

    public class LightweightClass : ECClass, IECLightweightType
    {
        public LightweightClass(string name)
            : this(name, false)
        {
        }

        public LightweightClass(string name, bool isStruct)
            : base(name, isStruct)
        {
        }

        // removes the properties; instances made before keep theirs
        public void Clear()
        {
            RemoveProperties();
        }

        public IECInstance CreateInstance(object instanceData)
        {
            return new ECInstance(this, instanceData);
        }

        // as the type of a struct property: the value is the struct value, written through its members
        bool IECLightweightType.IsReadOnly { get { return false; } }

        object IECLightweightType.GetValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propertyValue)
        {
            return propertyValue;
        }

        void IECLightweightType.SetValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propertyValue, object value)
        {
            throw new NotSupportedException("The struct " + propertyValue.Property.Name + " is set through its members");
        }
    }

    public class LightweightProperty : ECProperty
    {
        public LightweightProperty(string name, IECLightweightType type, object propertyData)
            : base(name, type)
        {
            PropertyData = propertyData;
        }

        // the object the type's delegates get for this property
        public object PropertyData { get; private set; }
        // the bounds the add-in gives; it checks new values against them itself
        public object MinimumValue { get; set; }
        public object MaximumValue { get; set; }
    }

    internal sealed class LightweightPropertyValue : ECPropertyValue
    {
        internal LightweightPropertyValue(IECInstance instance, IECProperty property)
            : base(instance, property)
        {
        }

        IECLightweightType Type { get { return (IECLightweightType)Property.Type; } }
        object InstanceData { get { return ((ECInstance)Instance).InstanceData; } }
        object PropertyData { get { LightweightProperty property = Property as LightweightProperty; return null == property ? null : property.PropertyData; } }

        public override object NativeValue
        {
            get { return Type.GetValue(InstanceData, PropertyData, -1, this); }
            set { Type.SetValue(InstanceData, PropertyData, -1, this, value); }
        }
    }
}
