// Stand-in for MicroStation's EC instances (Bentley.ECObjects.Instance): instances of EC classes and the
// values of their properties, structs and struct arrays. A value is stored in its object, or, for a
// lightweight type, read and written through that type (Bentley.ECObjects.Lightweight).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Instance
{
    public interface IECPropertyValue
    {
        IECInstance Instance { get; }
        IECProperty Property { get; }
        object NativeValue { get; set; }
        string StringValue { get; set; }
        bool IsNull { get; }
    }

    // a struct value; its NativeValue is the struct value itself, it is written through its members
    public interface IECStructValue : IECPropertyValue, IEnumerable<IECPropertyValue>
    {
        IECPropertyValue this[string accessString] { get; }
        IECPropertyValue FindPropertyValue(string accessString, bool nested, bool ignoreCase, bool reserved);
    }

    // an array of struct values; reading an index beyond the end grows the array
    public interface IECArrayValue : IECPropertyValue, IEnumerable<IECPropertyValue>
    {
        IECStructValue this[int index] { get; }
    }

    public interface IECInstance : IEnumerable<IECPropertyValue>
    {
        IECClass ClassDefinition { get; }
        // the enabler that made the instance (set by it, or by the property manager)
        object Enabler { get; set; }
        IECPropertyValue this[string accessString] { get; }
    }

    public class ECInstanceList : List<IECInstance>
    {
        public bool Has3DData { get; set; }
        public bool Has2DData { get; set; }
    }

    internal sealed class ECInstance : IECInstance
    {
        readonly List<IECPropertyValue> m_values = new List<IECPropertyValue>();

        // the values follow the class's properties as they are now
        internal ECInstance(IECClass ecClass, object instanceData)
        {
            ClassDefinition = ecClass;
            InstanceData = instanceData;
            foreach (IECProperty property in ecClass.Properties)
                m_values.Add(ECPropertyValue.Create(this, property));
        }

        public IECClass ClassDefinition { get; private set; }
        public object Enabler { get; set; }
        // the object a lightweight instance was made for
        internal object InstanceData { get; private set; }

        public IECPropertyValue this[string accessString]
        {
            get { return ECPropertyValue.Find(m_values, accessString, false, false); }
        }

        public IEnumerator<IECPropertyValue> GetEnumerator() { return m_values.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    internal class ECPropertyValue : IECPropertyValue
    {
        object m_value;

        internal ECPropertyValue(IECInstance instance, IECProperty property)
        {
            Instance = instance;
            Property = property;
        }

        internal static ECPropertyValue Create(IECInstance instance, IECProperty property)
        {
            IECClass structClass = property.Type as IECClass;
            if (null != structClass)
                return new ECStructValue(instance, property, structClass);
            ECArrayType arrayType = property.Type as ECArrayType;
            if (null != arrayType)
                return new ECArrayValue(instance, property, arrayType.StructClass);
            if (property.Type is IECLightweightType)
                return new LightweightPropertyValue(instance, property);
            return new ECPropertyValue(instance, property);
        }

        // the value of that access string ("Name" or "Struct.Member"); nested: also look in member structs
        internal static IECPropertyValue Find(IEnumerable<IECPropertyValue> values, string accessString, bool nested, bool ignoreCase)
        {
            if (string.IsNullOrEmpty(accessString))
                return null;
            int dot = accessString.IndexOf('.');
            string name = dot < 0 ? accessString : accessString.Substring(0, dot);
            foreach (IECPropertyValue value in values)
            {
                if (string.Equals(value.Property.Name, name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
                {
                    if (dot < 0)
                        return value;
                    IECStructValue structValue = value as IECStructValue;
                    return null == structValue ? null : structValue.FindPropertyValue(accessString.Substring(dot + 1), false, ignoreCase, false);
                }
            }
            if (nested)
            {
                foreach (IECPropertyValue value in values)
                {
                    IECStructValue structValue = value as IECStructValue;
                    IECPropertyValue found = null == structValue ? null : structValue.FindPropertyValue(accessString, true, ignoreCase, false);
                    if (null != found)
                        return found;
                }
            }
            return null;
        }

        public IECInstance Instance { get; private set; }
        public IECProperty Property { get; private set; }
        public bool IsNull { get { return null == NativeValue; } }

        // a stored primitive is kept as its CLR type
        public virtual object NativeValue
        {
            get { return m_value; }
            set
            {
                IECPrimitiveType primitive = Property.Type as IECPrimitiveType;
                if (null != value && null != primitive && !primitive.NativeCLRType.IsInstanceOfType(value)
                    && value is IConvertible && typeof(IConvertible).IsAssignableFrom(primitive.NativeCLRType))
                    value = Convert.ChangeType(value, primitive.NativeCLRType, CultureInfo.InvariantCulture);
                m_value = value;
            }
        }

        public string StringValue
        {
            get { return Convert.ToString(NativeValue, CultureInfo.InvariantCulture); }
            set { NativeValue = value; }
        }
    }

    internal sealed class ECStructValue : ECPropertyValue, IECStructValue
    {
        readonly List<IECPropertyValue> m_members = new List<IECPropertyValue>();

        internal ECStructValue(IECInstance instance, IECProperty property, IECClass structClass)
            : base(instance, property)
        {
            foreach (IECProperty member in structClass.Properties)
                m_members.Add(Create(instance, member));
        }

        public override object NativeValue
        {
            get { return this; }
            set { throw new NotSupportedException("The struct " + Property.Name + " is set through its members"); }
        }

        public IECPropertyValue this[string accessString]
        {
            get { return FindPropertyValue(accessString, false, false, false); }
        }

        // reserved: not used by the stand-in
        public IECPropertyValue FindPropertyValue(string accessString, bool nested, bool ignoreCase, bool reserved)
        {
            return Find(m_members, accessString, nested, ignoreCase);
        }

        public IEnumerator<IECPropertyValue> GetEnumerator() { return m_members.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    internal sealed class ECArrayValue : ECPropertyValue, IECArrayValue
    {
        readonly List<IECPropertyValue> m_items = new List<IECPropertyValue>();
        readonly IECClass m_structClass;

        internal ECArrayValue(IECInstance instance, IECProperty property, IECClass structClass)
            : base(instance, property)
        {
            m_structClass = structClass;
        }

        public override object NativeValue
        {
            get { return this; }
            set { throw new NotSupportedException("The array " + Property.Name + " is set through its items"); }
        }

        public IECStructValue this[int index]
        {
            get
            {
                while (m_items.Count <= index)
                    m_items.Add(new ECStructValue(Instance, Property, m_structClass));
                return (IECStructValue)m_items[index];
            }
        }

        public IEnumerator<IECPropertyValue> GetEnumerator() { return m_items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
