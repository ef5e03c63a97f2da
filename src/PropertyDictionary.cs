using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// 适配于PropertyPane的Dictionary
    /// </summary>
    internal class PropertyDictionary : DictionaryBase, ICustomTypeDescriptor
    {
        #region DataMember
        /// <summary>
        /// 属性面板的标题
        /// </summary>
        String m_category;
        #endregion

        #region Method
        /// <summary>
        /// Add a set of properties to the dictionary
        /// </summary>
        /// <param name="key">Properties of ADs</param>
        /// <param name="value">Properties of Elements</param>
        public void Add(string key, object value)
        {
            // A repeated key appends to that key's list instead of throwing. One key can therefore
            // hold several values, and each value becomes its own grid row.
            if (Dictionary.Contains(key))
            {
                (Dictionary[key] as List<object>).Add(value);
                return;
            }
            // Every value stored under a key is a List<object>. GetProperties, RemoveAt and
            // PropertyItem all cast to that type.
            List<object> l = new List<object>();
            l.Add(value);
            Dictionary.Add(key, l);
        }
        /// <summary>
        /// Remove a set of properties from the dictionary
        /// </summary>
        /// <param name="key">Properties of ADs</param>
        public void Remove(string key)
        {
            // Removing an absent key does nothing. Removing a present key drops every value stored
            // under it.
            if (Dictionary.Contains(key))
            {
                Dictionary.Remove(key);
            }
        }
        /// <summary>
        /// Remove one element of a set of properties from the dictionary
        /// </summary>
        /// <param name="key">Properties of ADs</param>
        /// <param name="item">Properties of Elements</param>
        public void RemoveAt(string key, object item)
        {
            // Only the first equal item is removed. When the list becomes empty the key stays, but
            // it produces no rows.
            if (Dictionary.Contains(key))
            {
                (Dictionary[key] as List<object>).Remove(item);
            }
        }
        /// <summary>
        /// Test if the dictionary contains the key
        /// </summary>
        /// <param name="key">Properties of ADs</param>
        /// <returns>true if the key exists</returns>
        public bool Contains(string key)
        {
            // This checks keys only. A key whose list is empty still counts as present.
            return Dictionary.Contains(key);
        }
        #endregion
        #region Overridecode
        /// <summary>
        /// Returns the name of this instance of a component.
        /// </summary>
        /// <returns>将返回该实例的名称；如果此对象不支持名称，则为空。</returns>
        public virtual string GetComponentName()
        {
            // Passing true bypasses custom type descriptors. Otherwise TypeDescriptor would call
            // back into this class and recurse.
            return TypeDescriptor.GetComponentName(this, true);
        }
        /// <summary>
        /// Returns the fully qualified name of the class that represents this object.
        /// </summary>
        /// <returns>此类型的对象的完整合格类名。</returns>
        public virtual string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }
        /// <summary>
        /// Returns the object that represents the properties of this object.
        /// </summary>
        /// <param name="pd">表示需返回有所有者的属性的 System.ComponentModel.PropertyDescriptor。该项用于复杂属性。如果属性不是复杂属性，则此参数可能为空。</param>
        /// <returns>表示该对象上属性的对象，该对象是一个单独的对象。</returns>
        public virtual object GetPropertyOwner(PropertyDescriptor pd)
        {
            // The dictionary itself owns every row. PropertyItem gets it as the component argument
            // but reads through its own stored reference.
            return this;
        }
        /// <summary>
        /// Returns an editor of the specified type.
        /// </summary>
        /// <param name="editorBaseType">一个表示编辑器基类型的 System.Type，该基类型用作特定编辑器类型的键。</param>
        /// <returns>一个类，它提供了 editorBaseType 类型的编辑器。</returns>
        public virtual object GetEditor(Type editorBaseType)
        {
            // The remaining descriptor members use TypeDescriptor's defaults for this type. Only
            // GetProperties is custom.
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }
        /// <summary>
        /// Returns a type converter for this object.
        /// </summary>
        /// <returns>表示此对象类型的转换器；否则，后者为空。</returns>
        public virtual TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }
        /// <summary>
        /// Returns the default event for this object.
        /// </summary>
        /// <returns>表示此对象的默认事件；如果此对象上无事件，则为空。</returns>
        public virtual EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }
        /// <summary>
        /// Returns a collection of custom attributes for this instance of a component.
        /// </summary>
        /// <returns>System.ComponentModel.AttributeCollection，表示此对象的视觉属性。如果此对象上无任何视觉属性，则此属性将返回 System.ComponentModel.AttributeCollection.Empty。</returns>
        public virtual AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }
        /// <summary>
        /// Returns the default property for this object.
        /// </summary>
        /// <returns>一个表示该对象的默认属性的 System.ComponentModel.PropertyDescriptor；如果此对象无任何属性，则为空。</returns>
        public virtual PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }
        /// <summary>
        /// Returns the events for this instance of a component using the specified attribute array as a filter.
        /// </summary>
        /// <param name="attributes">一个 System.Attribute 类型的数组，用作过滤器。</param>
        /// <returns>一个 System.ComponentModel.EventDescriptorCollection，表示该对象上匹配指定属性数组的事件。</returns>
        public virtual EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }
        /// <summary>
        /// Returns the events for this instance of a component.
        /// </summary>
        /// <returns>一个 System.ComponentModel.EventDescriptorCollection，表示此对象的事件。</returns>
        public virtual EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }
        /// <summary>
        /// Returns the properties for this instance of a component.
        /// </summary>
        /// <returns>一个 System.ComponentModel.PropertyDescriptorCollection，表示此对象的属性。</returns>
        public virtual PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection pdc = new PropertyDescriptorCollection(null);
            // Each (key, index) pair becomes one row. For {"A":[1,2],"B":[3]} that gives three
            // rows: "#A" index 0, "#A" index 1 and "#B" index 0. Key order follows the underlying
            // hashtable, not insertion order.
            foreach (String s in Keys)
            {
                // This requires every value to be a List<object>. The indexer setter below does
                // not check this.
                List<object> l = Dictionary[s] as List<object>;
                for (int i = 0; i < l.Count; i++)
                {
                    PropertyItem pi = new PropertyItem(this, s, i);
                    // Category is read at this point, so set it before the grid asks for
                    // properties. Changing it later does not touch rows that were already built.
                    pi.SetCategory(Category);
                    pdc.Add(pi);
                }
            }
            return pdc;
        }
        /// <summary>
        /// Returns the properties for this instance of a component using the attribute array as a filter.
        /// </summary>
        /// <param name="attributes">System.Attribute 实体的数组，该数组用作过滤器。</param>
        /// <returns>一个 System.ComponentModel.PropertyDescriptorCollection，表示此对象的指定属性。</returns>
        public virtual PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attribute filter is ignored, and every row is returned.
            return GetProperties();
        }
        #endregion
        #region Property
        /// <summary>
        /// Get the CategoryAttribute 
        /// </summary>
        public String Category
        {
            get
            {
                return m_category;
            }
            set
            {
                m_category = value;
            }
        }
        /// <summary>
        /// Access the Dictionary according to the key
        /// </summary>
        public object this[string key]
        {
            get
            {
                // This returns the whole list for the key, not a single value. A missing key gives
                // null.
                return Dictionary[key];
            }
            set
            {
                // This replaces the whole list. Rows built earlier read the new list by index, so
                // a shorter list leaves them showing null.
                Dictionary[key] = value;
            }
        }
        /// <summary>
        /// Get the All Key of the Dictionary
        /// </summary>
        public System.Collections.ICollection Keys
        {
            get
            {
                // These are the live hashtable keys. Adding or removing a key while enumerating
                // them throws.
                return Dictionary.Keys;
            }
        }
        /// <summary>
        /// Get the All Values of the Dictionary
        /// </summary>
        public System.Collections.ICollection Values
        {
            get
            {
                return Dictionary.Values;
            }
        }
        #endregion
    }
}
