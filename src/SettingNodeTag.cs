/*
 * Defines the data behind a settings tree: a named node with a parent, lazily created children and
 * a modified flag that propagates upward when read, plus a contract to load from and save to XML.
 * ItemNodeTag adds one numeric setting: its variant type, an optional modulus and bounds, a list
 * of fixed values and an enable flag, all kept in an ItemTag element. From a current variant value
 * it builds seven multiples of the modulus around that value, filtered by
 * DataOptionUtil.IsValidValue. StandardValues returns the fixed values followed by that list.
 * Equality compares values and limits, with a tolerance for doubles.
 */
using System;

using System.Xml;
using System.Collections.Generic;
using Bentley.Ustn.Relationship;

namespace Bentley.APModeling.Info
{
  /// <summary>
  /// Base class of all treeview item, contains data to build items.
  /// used to configure a model
  /// </summary>
  internal abstract class SettingNodeTag : object
  {
    #region member
    string m_name;
    bool m_modified;
    SettingNodeTag m_parent;
    /// <summary>
    /// Created on first read of Children, so Children never returns null.
    /// </summary>
    List<SettingNodeTag> m_children;
    #endregion

    public string Name
    {
      set { m_name = value; }
      get { return m_name; }
    }

    public virtual SettingNodeTag Parent
    {
      set { m_parent = value; }
      get { return m_parent; }
    }

    public virtual List<SettingNodeTag> Children
    {
      get
      {
        if(null == m_children)
          m_children = new List<SettingNodeTag>();
        return m_children;
      }
    }

    /// <summary>
    /// Setting false clears this node and, recursively, every descendant; setting true marks only
    /// this node. Reading returns true if this node or any descendant is marked.
    /// </summary>
    public virtual bool IsModified
    {
      set
      {
        m_modified = value;
        if(!value)
        {
          foreach(SettingNodeTag child in this.Children)
          {
            child.IsModified = m_modified;
          }
        }
      }
      get
      {
        if(m_modified)
          return true;
        foreach(SettingNodeTag child in this.Children)
        {
          if(child.IsModified)
            return true;
        }
        return false;
      }
    }

    public SettingNodeTag(): base()
    {
      m_modified = false;
      m_children = null;
    }

    public override string ToString()
    {
      return m_name;
    }

    public abstract bool Load(XmlElement xe);
    public abstract XmlElement Save(XmlDocument doc);
  }

  /// <summary>
  /// current setting, maybe linked with IST model
  /// </summary>
  internal class ItemNodeTag : SettingNodeTag, IDataOption, System.ICloneable
  {
    #region member

    List<object> m_values;
    MSVariant.VARTYPE m_type;
    object m_modulus;
    object m_minValue;
    object m_maxValue;
    string[] m_standardStrings;
    bool m_enabled;
    /// <summary>
    /// Rebuilt by GenerateModulusList; holds the candidate multiples of the modulus near the last
    /// variant value.
    /// </summary>
    List<object> m_modulusList;   // combination of modulus and value
    #endregion

    public ItemNodeTag(): base()
    {
      m_values = new List<object>();
      m_modulusList = new List<object>();

      // the followings are MUST bes
      VarType = MSVariant.VARTYPE.VAR_TYPE_INVALID;
      Enabled = true;
    }

    /// <summary>
    /// Integer case: truncating division finds the multiple at or below the value, and the
    /// candidates start half the count lower. E.g. value 23, modulus 5 and count 7 give half 3,
    /// first 23/5-3 = 1 and end 8, so the candidates are 5, 10, ... 35, each kept only if
    /// IsValidValue accepts it. A zero modulus adds nothing but still returns true; an empty or
    /// non-int variant returns false.
    /// </summary>
    unsafe private bool ComputeIntTypeList(MSVariant* variant, int modulusListNum)
    {
      if (!variant->IsEmpty() && MSVariant.VARTYPE.VAR_TYPE_INT == variant->GetVarType())
      {
        int value = variant->GetInt();
        // Unboxing cast, so Modulus must hold a boxed int here, as Load stores it for
        // VAR_TYPE_INT.
        int modulus = (int)this.Modulus;
        if (0 != modulus)
        {
          int half = (int)(modulusListNum / 2);
          int first = (int)(value / modulus - half);
          int i = first;
          int end = modulusListNum + first;
          // range: [first*modulus, end*modulus)
          int pi = i * modulus;

          if (i < end)
          {
            // Runs end-first times, one candidate per pass, stepping pi up by modulus.
            for(uint j = (uint)(end - first); j > 0; --j)
            {
              if (DataOptionUtil.IsValidValue(pi, this))
                m_modulusList.Add(pi);

              pi = modulus + pi;
            }
          }
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Double case: value/modulus is rounded to the nearest multiple before centring. E.g. value
    /// 2.3, modulus 0.5 and count 7 give 4.6+0.5, truncated to 5, so first 2 and end 9, giving 1.0,
    /// 1.5, ... 4.0 before filtering. A modulus whose magnitude is within the value behind fc_zeroP
    /// adds nothing but still returns true.
    /// </summary>
    unsafe private bool ComputeDoubleTypeList(MSVariant* variant, int modulusListNum)
    {
      if (!variant->IsEmpty() 
        && (MSVariant.VARTYPE.VAR_TYPE_DOUBLE == variant->GetVarType() 
        || MSVariant.VARTYPE.VAR_TYPE_LONG_DOUBLE == variant->GetVarType()
        || MSVariant.VARTYPE.VAR_TYPE_INT64 == variant->GetVarType() ))
      {
        double value = variant->GetDouble();

        // check if this can apply modulus
        double modulus = (double)this.Modulus;
        if (Math.Abs(modulus) > *Module1.fc_zeroP)
        {
          // create modulus list
          int half = (int)(modulusListNum / 2);
          int first = (int)(value / modulus + 0.5) - half;
          int i = first;
          int end = modulusListNum + first;
          // range: [first*modulus, end*modulus)
          while(i < end)
          {
            double d = i * modulus;
            if(DataOptionUtil.IsValidValue(d, this))
              m_modulusList.Add(d);
            ++i;
          }
        }
        return true;
      }
      return false;
    }

    public virtual MSVariant.VARTYPE VarType
    {
      set { m_type = value; }
      get { return m_type; }
    }

    public virtual object Modulus
    {
      set { m_modulus = value; }
      get { return m_modulus; }
    }

    public virtual object MinValue
    {
      set { m_minValue = value; }
      get { return m_minValue; }
    }

    public virtual object MaxValue
    {
      set { m_maxValue = value; }
      get { return m_maxValue; }
    }

    public virtual bool MinIncluded
    {
      get { return true; }
    }

    public virtual bool MaxIncluded
    {
      get { return true; }
    }

    public virtual bool MustBeStandard
    {
      get { return false; }
    }

    public virtual object[] StandardValues
    {
      get
      {
        // Fixed values come first, then the modulus candidates; e.g. 2 values and 5 candidates
        // give 7 entries, with the candidates at indices 2 to 6. Returns null, not an empty array,
        // when both lists are empty.
        int count = m_modulusList.Count + m_values.Count;
        object[] objs = null;
        if (0 < count)
        {
          objs = new object[count];
          int count1 = m_values.Count;
          int i;
          for(i = 0; i < count1; ++i)
            objs[i] = m_values[i];
          for(i = 0; i < m_modulusList.Count; ++i)
            objs[count1 + i] = m_modulusList[i];
        }
        return objs;
      }
    }

    public virtual string[] StandardStrings
    {
      set { m_standardStrings = value; }
      get { return m_standardStrings; }
    }

    public virtual bool Enabled
    {
      set { m_enabled = value; }
      get { return m_enabled; }
    }

    public List<object> Values
    {
      get { return m_values; }
    }

    /// <summary>
    /// Clears the previous candidates first, so the list reflects only this call. Returns false
    /// when there is no modulus or the type is not numeric; a variant of another type also returns
    /// false and leaves the list empty. The candidate count of seven is fixed here.
    /// </summary>
    unsafe public bool GenerateModulusList(MSVariant* variant)
    {
      m_modulusList.Clear();
      if (null == Modulus)
        return false;

      bool bRes = false;
      switch (VarType)
      {
      case MSVariant.VARTYPE.VAR_TYPE_INT:
        bRes = ComputeIntTypeList(variant, 7);
        break;
      case MSVariant.VARTYPE.VAR_TYPE_INT64:
      case MSVariant.VARTYPE.VAR_TYPE_DOUBLE:
      case MSVariant.VARTYPE.VAR_TYPE_LONG_DOUBLE:
        bRes = ComputeDoubleTypeList(variant, 7);
        break;
        default:
        break;
      }


      return bRes;
    }

    #region ICloneable Members

    /// <summary>
    /// The fixed values are copied into a new list, while Parent and the other settings are shared
    /// references. Children, the candidate list and the standard strings are not carried over, and
    /// the clone is marked modified if this node or any child is.
    /// </summary>
    public virtual object Clone()
    {
      ItemNodeTag tag = new ItemNodeTag();
      tag.m_values = new List<object>();
      for (int i = 0; i < m_values.Count; ++i)
        tag.m_values.Add(m_values[i]);
      tag.Name = this.Name;
      tag.Parent = this.Parent;
      tag.IsModified = this.IsModified;
      tag.VarType = this.VarType;
      tag.Modulus = this.Modulus;
      tag.MinValue = this.MinValue;
      tag.MaxValue = this.MaxValue;
      tag.Enabled = this.Enabled;
      return tag;
    }

    #endregion

    unsafe override public bool Equals(object obj)
    {
      if (obj == null)
        return false;

      System.Type tt = typeof(ItemNodeTag); 
      // Requires the exact runtime type ItemNodeTag, so a derived instance never equals one.
      if (!tt.Equals(obj.GetType()))
        return false;

      // null in one and not in the other: they differ
      if ((null == m_values) != (null == ((ItemNodeTag)obj).m_values) ||
        (null == Name) != (null == ((ItemNodeTag)obj).Name) ||
        (null == Modulus) != (null == ((ItemNodeTag)obj).Modulus) ||
        (null == MinValue) != (null == ((ItemNodeTag)obj).MinValue) ||
        (null == MaxValue) != (null == ((ItemNodeTag)obj).MaxValue))
        return false;

      if (null != m_values)
      {
        List<object> ovalues = ((ItemNodeTag)obj).m_values;

        if (null != ovalues)
        {
          if (m_values.Count != ovalues.Count)
            return false;

          for (int i = 0; i < m_values.Count; ++i)
          {
            if (typeof(double) == ((ItemNodeTag)obj).m_values[i].GetType() && 
              typeof(double) == m_values[i].GetType())
            {
              // Doubles match within the value behind fc_p0001P; other values use their own
              // Equals, so a boxed int and a boxed double never match.
              if (Math.Abs((double)((ItemNodeTag)obj).m_values[i] - (double)m_values[i]) > *Module1.fc_p0001P)
                return false;
            }
            else if (!((ItemNodeTag)obj).m_values[i].Equals(m_values[i]))
                return false;

          }
        }
      }
      // Names are compared after trimming surrounding spaces.
      if (null != Name)
        if (null != ((ItemNodeTag)obj).Name)
          if(!((ItemNodeTag)obj).Name.Trim().Equals(this.Name.Trim()))
            return false;
      if (((ItemNodeTag)obj).VarType != VarType)
        return false;
      // Modulus, minimum and maximum follow the same tolerance rule as the values; Enabled and the
      // standard strings are not compared.
      if (null != ((ItemNodeTag)obj).Modulus && null != Modulus)
      {
        if (typeof(double) == ((ItemNodeTag)obj).Modulus.GetType() && 
          typeof(double) == Modulus.GetType())
        {
          if(Math.Abs((double)((ItemNodeTag)obj).Modulus - (double)Modulus) > *Module1.fc_p0001P)
            return false;
        }
        else if (!((ItemNodeTag)obj).Modulus.Equals(Modulus))
            return false;

      }
      if (null != ((ItemNodeTag)obj).MinValue && null != MinValue)
      {
        if (typeof(double) == ((ItemNodeTag)obj).MinValue.GetType()
          && typeof(double) == MinValue.GetType())
        {
          if(Math.Abs((double)((ItemNodeTag)obj).MinValue - (double)MinValue) > *Module1.fc_p0001P)
            return false;
        }
        else if (!((ItemNodeTag)obj).MinValue.Equals(MinValue))
            return false;

      }
      if (null != ((ItemNodeTag)obj).MaxValue && null != MaxValue)
      {
        if (typeof(double) == ((ItemNodeTag)obj).MaxValue.GetType() 
          && typeof(double) == MaxValue.GetType())
        {
          if(Math.Abs((double)((ItemNodeTag)obj).MaxValue - (double)MaxValue) > *Module1.fc_p0001P)
            return false;
        }
        else if (!((ItemNodeTag)obj).MaxValue.Equals(MaxValue))
            return false;

      }

      return true;
    }

    #region SettingNodeTag Members

    public override bool Load(XmlElement xe)
    {
      bool bRes = false;
      // Any other element name leaves this node unchanged and returns false.
      if ("ItemTag" == xe.Name)
      {
        Name = xe.GetAttribute("DisplayName");

        string s = xe.GetAttribute("Enabled");
        // GetAttribute yields an empty string for a missing attribute, and Convert.ToBoolean
        // throws a FormatException on that or on any non-boolean text.
        Enabled = Convert.ToBoolean(s);

        VarType= (MSVariant.VARTYPE)Convert.ToInt32(xe.GetAttribute("VarType"));

        s = xe.GetAttribute("Modulus");
        // A blank attribute leaves Modulus as it was; a number is parsed as int for VAR_TYPE_INT
        // and as double otherwise.
        if(string.Empty != s.Trim())
        {
          if (MSVariant.VARTYPE.VAR_TYPE_INT == VarType)
            Modulus = Convert.ToInt32(s);
          else
            Modulus = Convert.ToDouble(s);
        }

        s = xe.GetAttribute("Minimum");
        if(string.Empty != s.Trim())
        {
          if (MSVariant.VARTYPE.VAR_TYPE_INT == VarType)
            MinValue = Convert.ToInt32(s);
          else
            MinValue= Convert.ToDouble(s);
        }

        s = xe.GetAttribute("Maximum");
        if(string.Empty != s.Trim())
        {
          if (MSVariant.VARTYPE.VAR_TYPE_INT == VarType)
            MaxValue= Convert.ToInt32(s);
          else
            MaxValue= Convert.ToDouble(s);
        }

        // Attributes after the six fixed ones written by Save, DisplayName to Maximum, are read as
        // values by position, not by name, so this depends on Save's attribute order. They are
        // appended to any values already held.
        int i = 6; //Values1
        while(i < xe.Attributes.Count)
        {
          s = xe.Attributes[i].Value;
          if(MSVariant.VARTYPE.VAR_TYPE_INT == VarType)
            m_values.Add(Convert.ToInt32(s));
          else
            m_values.Add(Convert.ToDouble(s));
          ++i;
        }

        bRes = true;
      }
      return bRes;
    }

    public override XmlElement Save(XmlDocument doc)
    {
      XmlElement xe = doc.CreateElement("ItemTag");
      xe.SetAttribute("DisplayName", Name);

      string sz;
      string s;

      xe.SetAttribute("Enabled", Enabled.ToString());
      xe.SetAttribute("VarType", ((int)VarType).ToString());

      // A missing limit is written as an empty attribute, so all six fixed attributes are always
      // present and the positional read in Load stays aligned.
      s = string.Empty;
      if (null != Modulus)
        s = Modulus.ToString();
      xe.SetAttribute("Modulus", s);

      s = string.Empty;
      if (null != MinValue)
        s = MinValue.ToString();
      xe.SetAttribute("Minimum", s);

      sz = string.Empty;
      if (null != MaxValue)
        sz = MaxValue.ToString();
      xe.SetAttribute("Maximum", sz);

      int i = 0;
      while( i< m_values.Count)
      {
        // Values are named Values1, Values2 and so on, in list order.
        sz = string.Format("Values{0}", i+1);
        xe.SetAttribute(sz, m_values[i].ToString());
        ++i;
      }
      return xe;
    }
    #endregion
  }
}
