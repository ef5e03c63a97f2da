/*
 * Wraps one MSVariant pointer as a disposable object whose Type, StringValue and Value properties
 * read and write it. StringValue reads format a lazily allocated MSVariantEx copy, and Value reads
 * unpack the variant by its type. Writes go through SetValue, which tries a typed setter for the
 * variant's current type and otherwise stores the text as an expression and evaluates it. The
 * model active at construction is kept and used whenever text has to be parsed. Dispose(true)
 * releases both native blocks, while Dispose(false) frees only the variant.
 */
using System;
using Bentley.Ustn.Relationship;
using Bentley.Internal.MicroStation;

namespace Bentley.APModeling.Info
    {
    //=======================================================================================
    // @bsiclass                                                    Mar.2017
    //=======================================================================================
    /*---------------------------------------------------------------------------------**//**
    *  MSVariantWrapper - This class is functionally similar to the MSVariant.
    *  This has been added to deal with Marshalling issues while editing the 
    *  MSVariant Value for cell Macros.   
    +---------------+---------------+---------------+---------------+---------------+------*/
    partial class MSVariantWrapper : IDisposable
        {
        /// <summary>
        /// Native variant held by this wrapper. Every property reads or writes it, and it is freed
        /// on dispose or when replaced through MSVar.
        /// </summary>
        unsafe private MSVariant* m_var;
        /// <summary>
        /// Display copy, null until the Variant property is first read and refreshed from m_var on
        /// each read after that.
        /// </summary>
        unsafe private MSVariantEx* m_display;
        /// <summary>
        /// Model that was active at construction. It is passed to StringFormatter so that text is
        /// parsed against this model even if another one becomes active later.
        /// </summary>
        ModelReference m_modelRef;
        public unsafe MSVariantWrapper (MSVariant* var)
            {
            // Keeps what MSVariant.Duplicate returns, not the argument. That stored pointer is the
            // one DisposeVariant and the MSVar setter free.
            m_var = MSVariant.Duplicate (var);
            m_modelRef = ModelReference.Active;
            }

        public unsafe MSVariantWrapper()
            {
            // The pointer from MSVariant.Create is held and freed in the same way as a duplicated
            // one.
            m_var = MSVariant.Create();
            m_modelRef = ModelReference.Active;
            }

        unsafe private void DisposeVariant ()
        {
            MSVariant*      var = m_var;

            if (null != var)
                MSVariant.Free(var);
            // m_var is nulled after freeing, so a second DisposeVariant call finds nothing to
            // free.
            m_var = null;
            if (null != m_display)
                {
                // The display block is first passed to its destructor call and only then has its
                // memory released. Nulling it afterwards makes the Variant getter allocate a new
                // block if it is read again.
                Module1.MSVariantExDestruct (m_display);
                Module1.delete (m_display);
                m_display = null;
                }
        }

        /// <summary>
        /// Release path for Dispose(false): only the variant is freed here.
        /// </summary>
        unsafe private void FinalizeVariant ()
        {
            MSVariant*      var = m_var;

            if (null != var)
                MSVariant.Free(var);
        }

        public unsafe string Type
            {
            get 
            {
            string sType = string.Empty;
            // Each variant type maps to a localized resource key. A type outside the listed cases
            // leaves the result as string.Empty.
            switch (MSVariant.GetType (m_var)) 
                {
                case MSVariant.VARTYPE.Boolean:
                    sType = APModelingInfoApp.Instance.GetLocalizedString ("TXT_VarType_Boolean");
                    break;
                case MSVariant.VARTYPE.Int32:
                    sType = APModelingInfoApp.Instance.GetLocalizedString ("TXT_VarType_Int32");
                    break;
                case MSVariant.VARTYPE.Double:
                    sType = APModelingInfoApp.Instance.GetLocalizedString ("TXT_VarType_Double");
                    break;
                case MSVariant.VARTYPE.Distance:
                    sType = APModelingInfoApp.Instance.GetLocalizedString ("TXT_VarType_Distance");
                    break;
                case MSVariant.VARTYPE.Angle:
                    sType = APModelingInfoApp.Instance.GetLocalizedString ("TXT_VarType_Angle");
                    break;
                case MSVariant.VARTYPE.String:
                    sType = APModelingInfoApp.Instance.GetLocalizedString ("TXT_VarType_String");
                    break;
                case MSVariant.VARTYPE.Vector:
                    sType = APModelingInfoApp.Instance.GetLocalizedString ("TXT_VarType_Vector");
                    break;
                case MSVariant.VARTYPE.RotMatrix:
                    sType = APModelingInfoApp.Instance.GetLocalizedString ("TXT_VarType_RotMatrix");
                    break;
                case MSVariant.VARTYPE.Element:
                    sType = APModelingInfoApp.Instance.GetLocalizedString ("TXT_VarType_Element");
                    break;
                case MSVariant.VARTYPE.FileName:
                    sType = APModelingInfoApp.Instance.GetLocalizedString ("TXT_VarType_FileName");
                    break;
                case MSVariant.VARTYPE.ArraySize:
                    sType = APModelingInfoApp.Instance.GetLocalizedString ("TXT_VarType_ArraySize");
                    break;
                case MSVariant.VARTYPE.Point:
                    sType = APModelingInfoApp.Instance.GetLocalizedString ("TXT_VarType_Point");
                    break;
                case MSVariant.VARTYPE.ParameterId:
                    sType = APModelingInfoApp.Instance.GetLocalizedString ("TXT_VarType_ParameterId");
                    break;
                case MSVariant.VARTYPE.Script:
                    sType = APModelingInfoApp.Instance.GetLocalizedString ("TXT_VarType_Script");
                    break;
                case MSVariant.VARTYPE.Binary:
                    sType = APModelingInfoApp.Instance.GetLocalizedString ("TXT_VarType_Binary");
                    break;
                }
            return sType;
            }
            }

        public unsafe string StringValue
            {
            // Formats the display copy, which the Variant getter has just refreshed from m_var, so
            // the text reflects the latest value.
            get {return Module1.MSVariantExGetStringValue (Variant, false, false);}
            // Both setters pass the variant's current type, so incoming text or values are
            // interpreted as that type (see SetValue).
            set {SetValue (value, MSVariant.GetType (m_var));}
            }

        public unsafe object Value
            {
            get {return GetValue ();}
            set {SetValue (value, MSVariant.GetType (m_var));}
            }


        // a variant to format, as the property pane does
        unsafe private MSVariantEx* Variant
            {
            get
                {
                // Allocated once with the size of MSVariantEx and reused by later reads until
                // DisposeVariant releases it.
                if (null == m_display)
                    m_display = (MSVariantEx*)Module1.@new ((uint)sizeof (MSVariantEx));
                // Copied on every read so the formatted copy matches m_var after any SetValue.
                MSVariant.Copy ((MSVariant*)m_display, m_var);
                return m_display;
                }
            }

        // an expression as its text, a point, vector or rotation as three components, else the value
        unsafe private object GetValue ()
            {
            // An expression takes priority over the stored type: its text is returned whatever
            // type the variant reports.
            if (m_var->IsExpression ())
                return new string (m_var->GetExpression ());
            switch (MSVariant.GetType (m_var))
                {
                case MSVariant.VARTYPE.Boolean:
                    return m_var->GetBoolean ();
                case MSVariant.VARTYPE.Int32:
                case MSVariant.VARTYPE.ArraySize:
                    return m_var->GetInt ();
                case MSVariant.VARTYPE.Point:
                case MSVariant.VARTYPE.Vector:
                case MSVariant.VARTYPE.RotMatrix:
                    // For example, a Point yields an object[] of components 0, 1 and 2. SetValue
                    // joins that same shape back into comma-separated text.
                    return new object[] { m_var->GetComponent (0), m_var->GetComponent (1), m_var->GetComponent (2) };
                case MSVariant.VARTYPE.String:
                case MSVariant.VARTYPE.FileName:
                case MSVariant.VARTYPE.Script:
                    return m_var->GetString ();
                // Double, Distance, Angle and every other type not listed above are read back
                // through GetDouble.
                default:
                    return m_var->GetDouble ();
                }
            }

        // a value of the variant's type (text, number, bool, or three components), or else an expression
        unsafe private void SetValue (object value, MSVariant.VARTYPE type)
            {
            object[] components = value as object[];
            // One text form is built for the parsers below. An object[] such as {1.5, 2, 3}
            // becomes "1.5,2,3", and any other value goes through the invariant culture, so 2.5
            // becomes "2.5" whatever the user's locale.
            string text = null != components ? string.Join (",", components) : Convert.ToString (value, System.Globalization.CultureInfo.InvariantCulture);
            switch (type)
                {
                case MSVariant.VARTYPE.String:
                case MSVariant.VARTYPE.FileName:
                case MSVariant.VARTYPE.Script:
                    m_var->SetString (text);
                    return;
                case MSVariant.VARTYPE.Boolean:
                    // A bool is stored as it is. Other input is stored only if StringFormatter
                    // recognises the text as a boolean; otherwise it falls through to the
                    // expression path.
                    if (value is bool)
                        {
                        m_var->SetBoolean ((bool)value);
                        return;
                        }
                    if (StringFormatter.IsBooleanString (text))
                        {
                        m_var->SetBoolean (StringFormatter.BooleanFromString (text));
                        return;
                        }
                    break;
                case MSVariant.VARTYPE.Point:
                case MSVariant.VARTYPE.Vector:
                case MSVariant.VARTYPE.RotMatrix:
                    // Accepts a Double3d directly, or text StringFormatter can parse for this
                    // type, such as the "1,2,3" built from a three-element array.
                    if (value is Double3d || StringFormatter.IsDoubleString (text, type, m_modelRef))
                        {
                        Double3d point = value as Double3d ?? (Double3d)StringFormatter.ValueFromString (text, type, m_modelRef);
                        m_var->SetPoint (point.NativeValue[0], point.NativeValue[1], point.NativeValue[2]);
                        return;
                        }
                    break;
                default:
                    // Only a boxed double or int takes this shortcut. A long such as 3L goes
                    // through its text "3" and the parsers below instead.
                    if (value is double || value is int)
                        {
                        m_var->SetDouble (Convert.ToDouble (value));
                        return;
                        }
                    // Int32 variants also accept text that IsInt32String recognises. The stored
                    // number comes from ValueFromString, or from DoubleFromString when
                    // ValueFromString returns null.
                    if (StringFormatter.IsDoubleString (text, type, m_modelRef) || (MSVariant.VARTYPE.Int32 == type && StringFormatter.IsInt32String (text)))
                        {
                        m_var->SetDouble (Convert.ToDouble (StringFormatter.ValueFromString (text, type, m_modelRef) ?? StringFormatter.DoubleFromString (text)));
                        return;
                        }
                    break;
                }
            // Reached when no typed setter matched, for example "width*2" for a Distance. The text
            // is kept as an expression and evaluated at once, with a null second argument.
            m_var->SetExpression (text);
            MSVariant.Evaluate (m_var, null);
            }

        public unsafe MSVariant* MSVar
            {
            get {return m_var;}
            set 
                {
                MSVariant*      current = m_var;
                // Assigning the pointer already held does nothing, which keeps the setter from
                // freeing the variant it would then duplicate.
                if (current != value)
                    {
                    if (IntPtr.Zero != (IntPtr)current)
                        MSVariant.Free (current);

                    // The wrapper keeps the Duplicate result, not the assigned pointer; the
                    // caller's pointer is never freed here.
                    m_var= MSVariant.Duplicate (value);
                    }
                }
            }

        #region IDisposable Members
        protected virtual void Dispose (bool disposing)
        {
            // The disposing path releases both the variant and the display copy and nulls them.
            // The non-disposing path frees only the variant, through FinalizeVariant.
            if (disposing)
                {
                DisposeVariant ();
                }
            else
                {
                FinalizeVariant ();
                }
        }

    public void Dispose()
        {
        Dispose (true);
        GC.SuppressFinalize (this);
        }
        #endregion
    }
    }
