using Bentley.Ustn.Element;
using Bentley.Ustn.Relationship;
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Bentley.APModeling.Info
{
    public class FeatureNode : BaseDataNode
    {
        private unsafe DimensionsEx* m_pDimensions;

        private unsafe EditElemHandle* m_pElEvaluate;

        private string m_toolName;

        private bool m_toolLoaded;

        private int m_currentId;

        private unsafe void InitIcons(HistoryNode* history)
        {
            ApmImageList imageList = APModelingInfoApp.Instance.ImageList;
            if (imageList != null && !imageList.Images.ContainsKey(Name))
            {
                checked
                {
                    HICON__* icon = Module1.GetFeatureBitmap(Module1.HistoryNode_GetFeature(history));
                    int index;
                    if (icon != null)
                    {
                        System.Drawing.Icon icon1 = System.Drawing.Icon.FromHandle((IntPtr)icon);
                        if (0 <= imageList.Add(icon1, Name))
                        {
                            return;
                        }
                    }
                    if (0 > imageList.AddFromUstation(Name, Name))
                    {
                        index = imageList.Images.IndexOfKey("History");
                        if (index >= 0)
                        {
                            imageList.Images.Add(Name, imageList.Images[index]);
                        }
                    }
                }
            }
        }

        private unsafe void FreeNativeData()
        {
            if (m_pDimensions != null)
            {
                Module1.DeleteDimensions(m_pDimensions, 1u);
                m_pDimensions = null;
            }
            if (m_pElEvaluate != null)
            {
                Module1.DeleteEditElemHandle(m_pElEvaluate, 1u);
                m_pElEvaluate = null;
            }
        }

        private void ReleaseNativeData()
        {
            this.FreeNativeData();
        }

        public string ToolName
        {
            get
            {
                return m_toolName;
            }
        }

        public int CurrentId
        {
            get
            {
                return m_currentId;
            }
        }

        public ApmElemNode ElementNode
        {
            get
            {
                return Parent as ApmElemNode;
            }
        }

        public bool IsToolLoaded
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_toolLoaded;
            }
        }

        public override ElementEx Element
        {
            get
            {
                ElementEx element;
                if (Parent != null)
                {
                    element = Parent.Element;
                }
                else
                {
                    element = new ElementEx();
                }
                return element;
            }
        }

        public override bool IsLocked
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool isLocked;
                if (Parent != null)
                {
                    isLocked = Parent.IsLocked;
                }
                else
                {
                    isLocked = true;
                }
                return isLocked;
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
