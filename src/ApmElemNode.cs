/*
 * Wraps an APM element as a tree node. It reads the element's enabled flag, locator and local
 * variables, builds one feature child per history entry, and writes changes back. Reads go through
 * ReadElement. Writes go through EditElement, which copies the element into an edit handle, runs
 * one change, and replaces the element in its model only when that change returned 0. The locator
 * and variables are native objects allocated on first use and kept until Dispose, so edits made to
 * them stay pending until SynchrToElement writes them along with any modified children.
 */
using System.Collections.Generic;
using Bentley.Ustn.Element;
using Bentley.Ustn.Relationship;

namespace Bentley.APModeling.Info
{
    public partial class ApmElemNode : ElementNode
    {
        /// <summary>
        /// Read once in the constructor. The IsEnabled setter changes only this cached value, while
        /// EnableElement writes the element.
        /// </summary>
        private bool m_isEnabled;

        private unsafe LocatorEx* m_pLocator;

        private unsafe VariableVector* m_pVariable;

        /// <summary>
        /// Frees both native objects and nulls the pointers, so a second call frees nothing. The
        /// variable vector has its contents destroyed before its raw memory is deleted.
        /// </summary>
        private unsafe void FreeNativeData()
        {
            if (m_pLocator != null)
            {
                Module1.LocatorExDeletingDestructor(m_pLocator, 1u);
                m_pLocator = null;
            }
            if (m_pVariable != null)
            {
                Module1.DestroyVariableVector(m_pVariable);
                Module1.delete((void*)m_pVariable);
                m_pVariable = null;
            }
        }

        public unsafe ApmElemNode(ElementEx element)
               : base(element)
        {
            // If the element handle cannot be had, ReadElement skips the read and m_isEnabled
            // stays false, which makes IsLocked report locked unless the node is editable.
            ReadElement((APModelingWrapper* wrapper) => m_isEnabled = APModelingWrapper.IsEnabled(wrapper));
        }

        // the locator of the element, read once
        public unsafe LocatorEx* Locator
        {
            get
            {
                if (m_pLocator == null)
                {
                    // Raw memory of the native size is filled by LocatorExLoad and cached, so
                    // later edits to this same object are what IsModified and SynchrToElement see.
                    LocatorEx* locator = (LocatorEx*)Module1.@new((uint)sizeof(LocatorEx));
                    ReadElement((APModelingWrapper* wrapper) => Module1.LocatorExLoad(locator, (ApmWrapper*)wrapper));
                    m_pLocator = locator;
                }
                return m_pLocator;
            }
        }

        // the local variables of the element, read once
        public unsafe VariableVector* Variables
        {
            get
            {
                if (m_pVariable == null)
                {
                    // Filled by GetVariables and cached like the locator; HasValueChanged on this
                    // vector decides IsModified and whether SynchrToElement writes.
                    VariableVector* variables = (VariableVector*)Module1.@new((uint)sizeof(VariableVector));
                    ReadElement((APModelingWrapper* wrapper) => APModelingWrapper.GetVariables(wrapper, variables));
                    m_pVariable = variables;
                }
                return m_pVariable;
            }
        }

        // a feature node for each feature of the history
        public override unsafe void FillChildren()
        {
            // Children are built once; a non-empty list is returned as is, even after history
            // entries are removed.
            if (Children.Count > 0)
            {
                return;
            }
            int count = 0;
            ReadElement((APModelingWrapper* wrapper) => count = APModelingWrapper.GetHistoryCount(wrapper));
            // Feature nodes take the Tag variant when this node is an ApmElemNodeTag, so a tree
            // holds one kind of node; each FeatureNode sets this node as its own Parent.
            ApmElemNodeTag tag = this as ApmElemNodeTag;
            for (int i = 0; i < count; i++)
            {
                Children.Add(tag != null ? new FeatureNodeTag(tag, i) : new FeatureNode(this, i));
            }
        }

        // the changed locator, variables and features go to the element
        public override unsafe bool SynchrToElement()
        {
            bool done = true;
            // The byte at offset 4 of the locator serves as its changed flag here and in
            // IsModified. When neither it nor the variables changed, the element is not edited at
            // all.
            if (*((byte*)Locator + 4) != 0 || Module1.HasValueChanged(Variables))
            {
                // Locator and variables go in one edit, and SetVariables runs only when SetLocator
                // returned 0, so a failed locator leaves the variables unwritten. Done needs
                // EditElement to return 0.
                done = 0 == EditElement((APModelingWrapper* wrapper) =>
                {
                    int status = APModelingWrapper.SetLocator(wrapper, (Bentley.Ustn.Relationship.Locator*)Locator);
                    return 0 == status ? APModelingWrapper.SetVariables(wrapper, Variables) : status;
                });
                // The flag is reset only after a successful write, so a failure leaves the node
                // reported as modified.
                if (done)
                {
                    *((byte*)Locator + 4) = 0;
                }
            }
            foreach (IDataNode child in Children)
            {
                if (child.IsModified)
                {
                    // The child is called before && done, so every modified child is synchronized
                    // even after an earlier failure, and any failure makes the result false.
                    done = child.SynchrToElement() && done;
                }
            }
            return done;
        }

        // the element locked (disabled) or unlocked, written; a BentleyStatus
        public unsafe int EnableElement(bool enable)
        {
            return EditElement((APModelingWrapper* wrapper) => APModelingWrapper.SetEnabled(wrapper, enable));
        }

        // the whole history removed from the element; a BentleyStatus
        public unsafe int RemoveHistory()
        {
            return EditElement((APModelingWrapper* wrapper) =>
            {
                // Removes the first entry until the count reaches zero. The lambda then returns 0,
                // so EditElement goes on to replace the element in the model.
                while (APModelingWrapper.GetHistoryCount(wrapper) > 0)
                {
                    APModelingWrapper.RemoveHistory(wrapper, 0);
                }
                return 0;
            });
        }

        internal unsafe delegate void WrapperRead(APModelingWrapper* wrapper);

        // a look at the element's APM data
        private unsafe void ReadElement(WrapperRead read)
        {
            // When the handle is unavailable the delegate is not run at all, so callers keep the
            // defaults of their captured variables, such as a count of 0 in FillChildren.
            ElemHandle eh;
            if (!Element.GetElemHandle(&eh))
            {
                return;
            }
            ApmWrapper wrapper;
            // The wrapper lives on the stack only for the call of read and is destructed right
            // after, so read must not keep the pointer.
            Module1.ApmWrapperConstruct(&wrapper, &eh);
            read((APModelingWrapper*)&wrapper);
            Module1.ApmWrapperDestruct(&wrapper);
        }

        internal unsafe delegate int WrapperEdit(APModelingWrapper* wrapper);

        // one change of the element's APM data, written back; a BentleyStatus
        internal unsafe int EditElement(WrapperEdit edit)
        {
            ElemHandle eh;
            if (!Element.GetElemHandle(&eh))
            {
                return (int)BentleyStatus.ERROR;
            }
            EditElemHandle eeh;
            // Changes are made on an edit copy of the element and reach the model only through
            // ReplaceInModel below.
            EditElemHandle.Construct(&eeh, &eh);
            ApmWrapper wrapper;
            Module1.ApmWrapperConstruct(&wrapper, &eeh, false);
            int status = edit((APModelingWrapper*)&wrapper);
            Module1.ApmWrapperDestruct(&wrapper);
            // Only a status of 0 from the edit leads to replacing the element. Any nonzero status
            // from the edit or the replace becomes BentleyStatus.ERROR, and the edit handle is
            // destructed on both paths.
            if (status == 0)
            {
                status = EditElemHandle.ReplaceInModel(&eeh);
            }
            EditElemHandle.Destruct(&eeh);
            return status == 0 ? (int)BentleyStatus.SUCCESS : (int)BentleyStatus.ERROR;
        }

        public bool IsEnabled
        {
            get
            {
                return m_isEnabled;
            }
            set
            {
                m_isEnabled = value;
                // Children and LockChanged listeners are notified because IsLocked depends on this
                // flag.
                OnLockChanged();
            }
        }

        public override bool IsLocked
        {
            get
            {
                bool isLocked;
                // Checked in order: an editable node is not locked. Otherwise a disabled element,
                // a locked parent or element through the base, or a filled feature child whose
                // tool is not loaded locks it. Children not yet filled are not checked.
                if (IsEditable)
                {
                    isLocked = false;
                }
                else if (!m_isEnabled)
                {
                    isLocked = true;
                }
                else if (base.IsLocked)
                {
                    isLocked = true;
                }
                else
                {
                    foreach (IDataNode child in Children)
                    {
                        FeatureNode current = child as FeatureNode;
                        if (current != null && !current.IsToolLoaded)
                        {
                            return true;
                        }
                    }
                    isLocked = false;
                }
                return isLocked;
            }
        }

        public override unsafe bool IsModified
        {
            get
            {
                bool isModified;
                // Reading Locator and Variables here loads them from the element on first use.
                if (*((byte*)Locator + 4) != 0)
                {
                    isModified = true;
                }
                else if (Module1.HasValueChanged(Variables))
                {
                    isModified = true;
                }
                else
                {
                    isModified = base.IsModified;
                }
                return isModified;
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Native data is freed before the base disposes the children, and the finally
                // makes the base run even if freeing throws.
                this.FreeNativeData();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
