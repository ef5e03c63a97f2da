/*
 * Describes one value of a PropertyDictionary to a property grid: each item is bound to a key and
 * a position in the list stored under that key, and it reads that list entry whenever its value or
 * type is requested. PropertyDictionary.GetProperties makes one item per list entry and stamps the
 * dictionary's category on it with SetCategory. Writing and resetting leave the value unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// 属性面板的组件结构
    /// </summary>
    internal class PropertyItem : PropertyDescriptor
    {
        #region DataMember
        /// <summary>
        /// Wrapper of Properties
        /// </summary>
        PropertyDictionary m_propWrapper;
        /// <summary>
        /// Key to item
        /// </summary>
        String m_key;
        /// <summary>
        /// the index of the category
        /// </summary>
        int m_index;
        /// <summary>
        /// Category
        /// </summary>
        String m_category;
        #endregion
        #region Constructor
        /// <summary>
        /// The descriptor name is "#" plus the key, so several items can share it. For example, a
        /// key "Length" holding two values yields items (Length, 0) and (Length, 1), both named
        /// "#Length" and both displayed as "Length".
        /// </summary>
        public PropertyItem(PropertyDictionary propWrper, string key, int index)
            : base("#" + key, null)
        {
            m_propWrapper = propWrper;
            m_key = key;
            m_index = index;
            m_category = null;
        }
        #endregion
        #region Overridecode
        public override bool CanResetValue(object component)
        {
            return true;
        }
        /// <summary>
        /// Looks up the list afresh on each call, so changes to the dictionary show up. A missing
        /// key, a non-list value or an index outside the list gives null.
        /// </summary>
        public override object GetValue(object component)
        {
            if (null != m_propWrapper && null != m_key)
            {
                List<object> lo = m_propWrapper[m_key] as List<object>;
                if (null != lo && m_index >= 0)
                {
                    int index = m_index;
                    if (index < lo.Count)
                    {
                        return lo[index];
                    }
                }
                return null;
            }
            return null;
        }
        public override void ResetValue(object component)
        {
        }
        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }
        /// <summary>
        /// Leaves the stored list unchanged, although IsReadOnly reports false.
        /// </summary>
        public override void SetValue(object component, object value)
        {
        }
        #endregion
        #region Property
        public override string Category
        {
            get
            {
                return m_category;
            }
        }
        /// <summary>
        /// Set after construction, because the constructor always starts with a null category.
        /// </summary>
        internal void SetCategory(string category)
        {
            m_category = category;
        }
        public override Type ComponentType
        {
            get
            {
                PropertyDictionary propWrapper = m_propWrapper;
                if (null != propWrapper)
                {
                    return propWrapper.GetType();
                }
                return null;
            }
        }
        public override string DisplayName
        {
            get
            {
                return m_key;
            }
        }
        public override string Description
        {
            get
            {
                return null;
            }
        }
        public override bool IsReadOnly
        {
            get
            {
                return false;
            }
        }
        public override string Name
        {
            get
            {
                return "#" + m_key;
            }
        }
        public override Type PropertyType
        {
            get
            {
                if (null != m_propWrapper && null != m_key)
                {
                    List<object> lo = m_propWrapper[m_key] as List<object>;
                    // The index is checked against the list's current count, and the runtime type
                    // of the value is returned, so entries under one key can report different
                    // types.
                    if (m_index >= 0 && m_index < lo.Count)
                    {
                        return lo[m_index].GetType();
                    }
                    return null;
                }
                return null;
            }
        }
        public override AttributeCollection Attributes
        {
            get
            {
                // Rebuilt on each read with only the category attribute, so the null attribute
                // array passed to the base constructor plays no part.
                Attribute[] attrArray = new Attribute[]
                {
                   new CategoryAttribute(m_category)
                };
                return new AttributeCollection(attrArray);
            }
        }
        #endregion
    }
}
