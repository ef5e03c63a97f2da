/*
 * Node for one entry of an APM element's history, found by its index in that history. The
 * constructor reads the entry once through a temporary wrapper and keeps its name, tool name and
 * tool state. It also keeps a native copy of the entry's dimensions, loaded against the parent's
 * locator, and registers an icon. DataItemNode children edit those dimensions in place, and
 * SynchrToElement writes them back into the element in one edit, clearing their modified marks on
 * success. The native dimensions and the last evaluation handle are kept until Dispose.
 */
using Bentley.Ustn.Element;
using Bentley.Ustn.Relationship;
using System;
using System.Drawing;

namespace Bentley.APModeling.Info
{
    public class FeatureNode : BaseDataNode
    {
        private unsafe DimensionsEx* m_pDimensions;

        /// <summary>
        /// The edit handle of the last synchronization, kept after the write and replaced by the
        /// next one.
        /// </summary>
        private unsafe EditElemHandle* m_pElEvaluate;

        private string m_toolName;

        private bool m_toolLoaded;

        private int m_currentId;

        private unsafe void InitIcons(HistoryNode* history)
        {
            ApmImageList imageList = APModelingInfoApp.Instance.ImageList;
            // One icon per feature name: nothing happens when the list is missing or already holds
            // the name.
            if (imageList != null && !imageList.Images.ContainsKey(Name))
            {
                HICON__* icon = Module1.GetFeatureBitmap(Module1.HistoryNode_GetFeature(history));
                if (icon != null)
                {
                    // A non-negative index means the native icon was added, which ends the search.
                    if (0 <= imageList.Add(Icon.FromHandle((IntPtr)icon), Name))
                    {
                        return;
                    }
                }
                // Falls back to an image by name from the host. When that also fails, the History
                // image is copied under this name, if the list has one.
                if (0 > imageList.AddFromUstation(Name, Name))
                {
                    int index = imageList.Images.IndexOfKey("History");
                    if (index >= 0)
                    {
                        imageList.Images.Add(Name, imageList.Images[index]);
                    }
                }
            }
        }

        private unsafe void FreeNativeData()
        {
            if (m_pDimensions != null)
            {
                // Pointers are nulled after freeing, so a second call frees nothing.
                Module1.DimensionsExDeletingDestructor(m_pDimensions, 1u);
                m_pDimensions = null;
            }
            if (m_pElEvaluate != null)
            {
                Module1.DeleteEditElemHandle(m_pElEvaluate, 1u);
                m_pElEvaluate = null;
            }
        }

        public unsafe FeatureNode(ApmElemNode parent, int currentId)
        {
            // Parent is set first, since GetHistoryNode reaches the element through it.
            Parent = parent;
            m_currentId = currentId;
            HistoryNode history;
            // When the entry is not found, name and tool name stay null and m_pDimensions stays
            // null, so FillChildren and SynchrToElement do nothing.
            if (GetHistoryNode(&history))
            {
                Name = HistoryNode.GetName(&history);
                m_toolName = HistoryNode.GetToolName(&history);
                m_toolLoaded = IAPModeling.IsLoaded(HistoryNode.GetTool(&history));
                m_pDimensions = (DimensionsEx*)Module1.@new((uint)sizeof(DimensionsEx));
                // Reading parent.Locator loads the parent's locator if it was not yet read.
                Module1.DimensionsExLoad(m_pDimensions, &history, parent.Locator);
                // Setting IsResolved also notifies children and listeners through OnLockChanged.
                IsResolved = HistoryNode.IsResolved(&history);
                InitIcons(&history);
            }
        }

        // the feature in the element's history
        public unsafe bool GetHistoryNode(HistoryNode* history)
        {
            ElemHandle eh;
            if (!Element.GetElemHandle(&eh))
            {
                return false;
            }
            ApmWrapper wrapper;
            Module1.ApmWrapperConstruct(&wrapper, &eh);
            // False when either the element handle or the history entry at this index is missing.
            bool found = APModelingWrapper.GetHistoryNode((APModelingWrapper*)&wrapper, m_currentId, history);
            Module1.ApmWrapperDestruct(&wrapper);
            return found;
        }

        // the feature makes a new solid, rather than changing one
        public unsafe bool IsPrimitive
        {
            get
            {
                HistoryNode history;
                // Reads the history again on each call; false when the entry cannot be found.
                return GetHistoryNode(&history) && IAPModeling.IsPrimitive(HistoryNode.GetTool(&history));
            }
        }

        internal unsafe DimensionsEx* Dimensions
        {
            get
            {
                return m_pDimensions;
            }
        }

        // a data item node for each dimension
        public override unsafe void FillChildren()
        {
            if (Children.Count > 0 || m_pDimensions == null)
            {
                return;
            }
            // One child per dimension, by index, so each DataItemNode's id matches its position in
            // the vector.
            int count = DimensionVector.GetCount((DimensionVector*)m_pDimensions);
            for (int i = 0; i < count; i++)
            {
                Children.Add(new DataItemNode(this, i));
            }
        }

        // the dimension values go to the inputs of the feature, through an edit of the element
        public override unsafe bool SynchrToElement()
        {
            ElemHandle eh;
            if (m_pDimensions == null || !Element.GetElemHandle(&eh))
            {
                return false;
            }
            // The handle from a previous synchronization is deleted before a new one is made.
            if (m_pElEvaluate != null)
            {
                Module1.DeleteEditElemHandle(m_pElEvaluate, 1u);
            }
            m_pElEvaluate = (EditElemHandle*)Module1.@new((uint)sizeof(EditElemHandle));
            EditElemHandle.Construct(m_pElEvaluate, &eh);
            ApmWrapper wrapper;
            Module1.ApmWrapperConstruct(&wrapper, m_pElEvaluate, false);
            // All dimensions of the feature go in one call, keyed by this entry's index.
            bool done = APModelingWrapper.SetDimensions((APModelingWrapper*)&wrapper, m_currentId, (DimensionVector*)m_pDimensions) == 0;
            Module1.ApmWrapperDestruct(&wrapper);
            // Modified marks are cleared only when both setting the dimensions and replacing the
            // element succeeded.
            if (done && EditElemHandle.ReplaceInModel(m_pElEvaluate) == 0)
            {
                Module1.DimensionsExClearModified(m_pDimensions);
                return true;
            }
            return false;
        }

        // this feature removed from the element's history; a BentleyStatus
        public unsafe int RemoveHistory()
        {
            ApmElemNode elementNode = ElementNode;
            if (elementNode == null)
            {
                return (int)BentleyStatus.ERROR;
            }
            // The index is copied to a local for the lambda. EditElement gives SUCCESS only when
            // both the removal and the replace return 0.
            int currentId = m_currentId;
            return elementNode.EditElement((APModelingWrapper* wrapper) => APModelingWrapper.RemoveHistory(wrapper, currentId));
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
            get
            {
                bool isLocked;
                if (Parent != null)
                {
                    // Without a parent the feature counts as locked.
                    isLocked = Parent.IsLocked;
                }
                else
                {
                    isLocked = true;
                }
                return isLocked;
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // As in ApmElemNode, native data is freed first and the base disposal runs in
                // finally.
                this.FreeNativeData();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
