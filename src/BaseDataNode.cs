/*
 * Base for the nodes of the info tree. It keeps the name, tag, parent and a lazily created child
 * list, and gives default answers for element, lock, modification and synchronization that
 * subclasses override. Lock changes travel down the tree: OnLockChanged calls each child first and
 * then raises this node's LockChanged event. Disposing a node disposes its children that implement
 * IDisposable, so disposing a parent reaches the native data held further down.
 */
using Bentley.Internal.MicroStation;
using Bentley.Properties;
using System;
using System.Collections.Generic;

namespace Bentley.APModeling.Info
{
    public abstract partial class BaseDataNode : IDataNode, IDisposable
    {
        private List<IDataNode> m_children;

        private bool m_isResolved;

        private object tag;

        private string name;

        private IDataNode nodeParent;

        public abstract bool IsLocked
        {
            get;
        }

        /// <summary>
        /// Disposes each child that implements IDisposable; the list itself is left as is.
        /// </summary>
        private void FreeChildren()
        {
            if (this.m_children != null)
            {
                foreach (IDataNode current in this.m_children)
                {
                    IDisposable disposable = current as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
        }

        protected void SetPropertyAttribute(Bentley.ECObjects.Instance.ECInstanceList properties)
        {
            if (properties != null)
            {
                // Has2DData is set to the opposite of Has3DData, so a list is marked either 2D or
                // 3D, never both.
                properties.Has3DData = Has3DData;
                properties.Has2DData = !properties.Has3DData;
            }
        }

        /// <summary>
        /// Does nothing by default; nodes with children override it.
        /// </summary>
        public virtual void FillChildren()
        {
        }

        /// <summary>
        /// Returns false by default, so a node that does not override it reports a failed
        /// synchronization.
        /// </summary>
        public virtual bool SynchrToElement()
        {
            return false;
        }

        public virtual void OnLockChanged()
        {
            // Children are notified before this node's own event, depth first through the tree;
            // null entries are skipped.
            foreach (IDataNode current in Children)
            {
                if (current != null)
                {
                    current.OnLockChanged();
                }
            }
            RaiseLockChanged(this, new EventArgs());
        }

        public bool IsResolved
        {
            get
            {
                return m_isResolved;
            }
            set
            {
                m_isResolved = value;
                // Every assignment notifies children and listeners, even when the value does not
                // change.
                OnLockChanged();
            }
        }

        public Bentley.Internal.MicroStation.ModelReference ModelRef
        {
            get
            {
                ModelReference activeModel;
                // Uses the element's model reference when Element is not null, else the active
                // model. The base Element returns a fresh default ElementEx on each call.
                if (Element != null)
                {
                    activeModel = Element.ModelRef;
                }
                else
                {
                    activeModel = ModelReference.Active;
                }
                return activeModel;
            }
        }

        public virtual bool Has3DData
        {
            get
            {
                // False when no model reference is available.
                return ModelRef != null && ModelRef.Is3D;
            }
        }

        public virtual object Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }

        public virtual string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public virtual IDataNode Parent
        {
            get
            {
                return nodeParent;
            }
            set
            {
                nodeParent = value;
            }
        }

        public virtual List<IDataNode> Children
        {
            get
            {
                // Created on first access, so this getter does not return null and callers can add
                // to the list directly.
                if (m_children == null)
                {
                    m_children = new List<IDataNode>();
                }
                return m_children;
            }
        }

        public virtual ElementEx Element
        {
            get
            {
                // A new default ElementEx on each call; nodes tied to an element override this.
                return new ElementEx();
            }
        }

        public virtual bool IsModified
        {
            get
            {
                // True when any child reports a change, which recurses through the children's own
                // IsModified.
                foreach (IDataNode current in Children)
                {
                    if (current != null && current.IsModified)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public virtual Bentley.ECObjects.Instance.ECInstanceList Properties
        {
            get
            {
                // Properties come from the property manager and are then marked 2D or 3D.
                Bentley.ECObjects.Instance.ECInstanceList objectProperties = PropertyManager.Instance.GetObjectProperties(this);
                SetPropertyAttribute(objectProperties);
                return objectProperties;
            }
        }

        public virtual event EventHandler<EventArgs> LockChanged;

        protected virtual void RaiseLockChanged(object sender, EventArgs e)
        {
            // Copied to a local before the null check, so a handler removed in between cannot turn
            // the call into a null invocation.
            EventHandler<EventArgs> eventHandler = LockChanged;
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            this.FreeChildren();
        }

        public void Dispose()
        {
            // Finalization is suppressed because Dispose(true) has already freed the children and,
            // in subclasses, their native data.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
