using Bentley.Internal.MicroStation;
using Bentley.Properties;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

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
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }

        private void FreeChildren()
        {
            checked
            {
                if (this.m_children != null)
                {
                    IEnumerator<IDataNode> enumerator = this.m_children.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        IDataNode current = enumerator.Current;
                        IDisposable disposable = current as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            }
        }

        private void ReleaseChildren()
        {
            this.FreeChildren();
        }

        protected void SetPropetyAttribute(Bentley.ECObjects.Instance.ECInstanceList properties)
        {
            if (properties != null)
            {
                properties.Has3DData = Has3DData;
                properties.Has2DData = !properties.Has3DData;
            }
        }

        public virtual void FillChildren()
        {
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SynchrToElement()
        {
            return false;
        }

        public virtual void OnLockChanged()
        {
            checked
            {
                List<IDataNode>.Enumerator enumerator = Children.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    IDataNode current = enumerator.Current;
                    if (current != null)
                    {
                        current.OnLockChanged();
                    }
                }
                raise_LockChanged(this, new EventArgs());
            }
        }

        public bool IsResolved
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_isResolved;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_isResolved = value;
                OnLockChanged();
            }
        }

        public Bentley.Internal.MicroStation.ModelReference ModelRef
        {
            get
            {
                ModelReference activeModel;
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
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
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
                return new ElementEx();
            }
        }

        public virtual bool IsModified
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                checked
                {
                    List<IDataNode>.Enumerator enumerator = Children.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        IDataNode current = enumerator.Current;
                        if (current != null && current.IsModified)
                        {
                            bool result = true;
                            return result;
                        }
                    }
                    return false;
                }
            }
        }

        public virtual Bentley.ECObjects.Instance.ECInstanceList Properties
        {
            get
            {
                Bentley.ECObjects.Instance.ECInstanceList objectProperties = PropertyManager.Instance.GetObjectProperties(this);
                SetPropetyAttribute(objectProperties);
                return objectProperties;
            }
        }

        private EventHandler<EventArgs> lockChanged;
        public virtual event EventHandler<EventArgs> LockChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                lockChanged = (EventHandler<EventArgs>)Delegate.Combine(lockChanged, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                lockChanged = (EventHandler<EventArgs>)Delegate.Remove(lockChanged, value);
            }
        }

        [SpecialName]
        protected virtual void raise_LockChanged(object value0, EventArgs value1)
        {
            EventHandler<EventArgs> eventHandler = lockChanged;
            if (eventHandler != null)
            {
                eventHandler(value0, value1);
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool b)
        {
            if (b)
            {
                this.FreeChildren();
            }
            else
            {
                this.FreeChildren();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
