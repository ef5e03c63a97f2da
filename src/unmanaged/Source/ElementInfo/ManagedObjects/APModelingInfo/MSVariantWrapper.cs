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
        unsafe private MSVariant* m_var;
        ModelReference m_modelRef;
        public unsafe MSVariantWrapper (MSVariant* var)
            {
            m_var = MSVariant.Duplicate (var);
            m_modelRef = ModelReference.Active;
            }

        public unsafe MSVariantWrapper()
            {
            m_var = MSVariant.Create();
            m_modelRef = ModelReference.Active;
            }

        unsafe private void DisposeVariant ()
        {
            MSVariant*      var = m_var;

            if (null != var)
                MSVariant.Free(var);
        }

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
            set {SetValue (value, MSVariant.GetType (m_var));}
            }

        public unsafe object Value
            {
            set {SetValue (value, MSVariant.GetType (m_var));}
            }


        public unsafe MSVariant* MSVar
            {
            get {return m_var;}
            set 
                {
                MSVariant*      currnet = m_var;
                if (currnet != value)
                    {
                    if (IntPtr.Zero != (IntPtr)currnet)
                        MSVariant.Free (currnet);

                    m_var= MSVariant.Duplicate (value);
                    }
                }
            }

        #region IDisposable Members
        protected virtual void Dispose (bool disposing)
        {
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
