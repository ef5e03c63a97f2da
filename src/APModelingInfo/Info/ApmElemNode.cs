using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Bentley.APModeling.Info
{
    public partial class ApmElemNode : ElementNode
    {
        private bool m_isEnabled;

        private unsafe LocatorEx* m_pLocator;

        private unsafe VariableVector* m_pVariable;

        private unsafe void FreeNativeData()
        {
            if (m_pLocator != null)
            {
                Module1.FreeLocatorMembers(m_pLocator, 1u);
                m_pLocator = null;
            }
            if (m_pVariable != null)
            {
                VariableVector* variableVectorPointer = m_pVariable;
                Module1.DestroyVariableVector(variableVectorPointer);
                Module1.delete((void*)variableVectorPointer);
                m_pVariable = null;
            }
        }

        private void ReleaseNativeData()
        {
            this.FreeNativeData();
        }

        public bool IsEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_isEnabled;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_isEnabled = value;
                OnLockChanged();
            }
        }

        public override bool IsLocked
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool isLocked;
                if (IsEditable)
                {
                    bool flag = false;
                    isLocked = flag;
                }
                else if (!m_isEnabled)
                {
                    bool flag1 = true;
                    isLocked = flag1;
                }
                else if (base.IsLocked)
                {
                    bool flag2 = true;
                    isLocked = flag2;
                }
                else
                {
                    checked
                    {
                        FeatureNode current;
                        List<IDataNode>.Enumerator enumerator = Children.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            current = enumerator.Current as FeatureNode;
                            if (current != null && !current.IsToolLoaded)
                            {
                                bool flag3 = true;
                                isLocked = flag3;
                                return isLocked;
                            }
                        }
                        isLocked = false;
                    }
                }
                return isLocked;
            }
         }

        public override unsafe bool IsModified
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool isModified;
                if (*((byte*)Locator + 4) != 0)
                {
                    bool flag = true;
                    isModified = flag;
                }
                else if (Module1.HasValueChanged(Variables))
                {
                    bool flag1 = true;
                    isModified = flag1;
                }
                else
                {
                    isModified = base.IsModified;
                }
                return isModified;
            }
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool b)
        {
            checked
            {
                if (b)
                {
                    try
                    {
                        this.FreeNativeData();
                    }
                    finally
                    {
                        base.Dispose(true);
                    }
                    return;
                }
                try
                {
                    this.FreeNativeData();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
