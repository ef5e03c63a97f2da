// Stand-in for MicroStation's EC schema model (Bentley.ECObjects.Schema): schemas, classes, properties,
// primitive and struct-array types, custom attributes and the EC name rule.
using System;
using System.Collections.Generic;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Schema
{
    public interface IECType
    {
        string Name { get; }
    }

    public interface IECPrimitiveType : IECType
    {
        Type NativeCLRType { get; }
    }

    // keeps custom attributes: instances of custom-attribute classes, one per class name
    public interface IECCustomAttributeContainer
    {
        IECInstance GetCustomAttributes(string className);
        void SetCustomAttribute(IECInstance customAttribute);
    }

    public interface IECProperty : IECCustomAttributeContainer
    {
        string Name { get; }
        IECType Type { get; }
        string DisplayLabel { get; }
        bool IsReadOnly { get; }
    }

    // a class; as the type of a property it is a struct
    public interface IECClass : IECType
    {
        IECSchema Schema { get; }
        IEnumerable<IECProperty> Properties { get; }
    }

    public interface IECSchema
    {
        IECClass this[string className] { get; }
        void AddClass(IECClass ecClass);
    }

    public class ECSchema : IECSchema
    {
        readonly Dictionary<string, IECClass> m_classes = new Dictionary<string, IECClass>();

        public ECSchema(string name, int versionMajor, int versionMinor, string namespacePrefix)
        {
            Name = name;
        }

        public string Name { get; private set; }

        // null when the schema has no such class
        public IECClass this[string className]
        {
            get
            {
                IECClass ecClass;
                return null != className && m_classes.TryGetValue(className, out ecClass) ? ecClass : null;
            }
        }

        public void AddClass(IECClass ecClass)
        {
            if (m_classes.ContainsKey(ecClass.Name))
                throw new ArgumentException("Schema " + Name + " already has a class " + ecClass.Name);
            m_classes.Add(ecClass.Name, ecClass);
            ECClass own = ecClass as ECClass;
            if (null != own)
                own.Schema = this;
        }
    }

    public class ECClass : IECClass
    {
        readonly List<IECProperty> m_properties = new List<IECProperty>();

        public ECClass(string name, bool isStruct)
        {
            Name = name;
        }

        public string Name { get; private set; }
        // the add-in sets them; nothing here reads them
        public bool IsDomainClass { get; set; }
        public bool IsCustomAttribute { get; set; }
        public IECSchema Schema { get; internal set; }
        public IEnumerable<IECProperty> Properties { get { return m_properties; } }

        public void Add(IECProperty property)
        {
            if (m_properties.Exists(p => p.Name == property.Name))
                throw new ArgumentException("Class " + Name + " already has a property " + property.Name);
            m_properties.Add(property);
        }

        internal void RemoveProperties()
        {
            m_properties.Clear();
        }

        // an instance that stores its values
        public IECInstance CreateInstance()
        {
            return new ECInstance(this, null);
        }
    }

    public class ECProperty : IECProperty
    {
        readonly Dictionary<string, IECInstance> m_customAttributes = new Dictionary<string, IECInstance>();
        string m_displayLabel;

        public ECProperty(string name, IECType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; private set; }
        public IECType Type { get; private set; }
        public bool IsReadOnly { get; set; }

        public string DisplayLabel
        {
            get { return m_displayLabel ?? Name; }
            set { m_displayLabel = value; }
        }

        // null when the property has no custom attribute of that class
        public IECInstance GetCustomAttributes(string className)
        {
            IECInstance customAttribute;
            return null != className && m_customAttributes.TryGetValue(className, out customAttribute) ? customAttribute : null;
        }

        // replaces the custom attribute of the same class
        public void SetCustomAttribute(IECInstance customAttribute)
        {
            m_customAttributes[customAttribute.ClassDefinition.Name] = customAttribute;
        }
    }

    // an array of structs of one class
    public class ECArrayType : IECType
    {
        public ECArrayType(IECClass structClass)
        {
            StructClass = structClass;
        }

        public string Name { get { return StructClass.Name + "[]"; } }
        public IECClass StructClass { get; private set; }
    }

    public static class ECNameValidation
    {
        // an EC name: a letter or '_', then letters, digits or '_'
        public static bool IsValid(string name)
        {
            if (string.IsNullOrEmpty(name) || char.IsDigit(name[0]))
                return false;
            foreach (char c in name)
                if (!(c == '_' || (c < 128 && char.IsLetterOrDigit(c))))
                    return false;
            return true;
        }
    }
}
