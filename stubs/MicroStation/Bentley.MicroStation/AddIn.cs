// Stand-in for MicroStation's Bentley.MicroStation.AddIn: the base of a managed add-in, its attribute
// and the host events it raises. The host (Ustation.Session) loads add-ins and raises the events.
using System;

namespace Bentley.MicroStation
{
    public enum UnloadKind
    {
        UnloadedMDLFromKeyin,
        UnloadedByExit,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddInAttribute : Attribute
    {
        public string MdlTaskID { get; set; }
        public string KeyinTree { get; set; }
        public string Password { get; set; }
    }

    public abstract class AddIn : Bentley.Windowing.IMatchLifetime
    {
        public sealed class UnloadedEventArgs : EventArgs
        {
        }

        public sealed class UnloadingEventArgs : EventArgs
        {
        }

        public sealed class UnloadAnyAppEventArgs : EventArgs
        {
            internal UnloadAnyAppEventArgs(UnloadKind kind) { UnloadKind = kind; }
            public UnloadKind UnloadKind { get; private set; }
        }

        // there is no undo in the stand-in: the event is never raised, its handlers are not kept
        public sealed class ElementUndoRedoEventArgs : EventArgs
        {
        }

        public sealed class NewDesignFileEventArgs : EventArgs
        {
            public enum When
            {
                BeforeDesignFileClose,
                AfterDesignFileOpen,
            }

            internal NewDesignFileEventArgs(When when) { WhenCode = when; }
            public When WhenCode { get; private set; }
        }

        public sealed class ModelChangedEventArgs : EventArgs
        {
            /// <summary>
            /// MicroStation's ChangeType has more kinds of model change, such as a model being
            /// created or deleted; this stub has only Active, and RaiseModelChanged always sends
            /// it.
            /// </summary>
            public enum ChangeType
            {
                Active,
            }

            internal ModelChangedEventArgs(ChangeType change) { Change = change; }
            public ChangeType Change { get; private set; }
        }

        /// <summary>
        /// In this stub the selection and element change arguments carry no data, while
        /// MicroStation's tell the handler what kind of change happened.
        /// </summary>
        public sealed class SelectionChangedEventArgs : EventArgs
        {
        }

        public sealed class ElementChangedEventArgs : EventArgs
        {
        }

        public delegate void NewDesignFileEventHandler(AddIn sender, NewDesignFileEventArgs eventArgs);
        public delegate void ModelChangedEventHandler(AddIn sender, ModelChangedEventArgs eventArgs);
        public delegate void SelectionChangedEventHandler(AddIn sender, SelectionChangedEventArgs eventArgs);
        public delegate void ElementChangedEventHandler(AddIn sender, ElementChangedEventArgs eventArgs);
        public delegate void UnloadingEventHandler(AddIn sender, UnloadingEventArgs eventArgs);
        public delegate void UnloadAnyAppEventHandler(AddIn sender, UnloadAnyAppEventArgs eventArgs);
        public delegate void ElementUndoRedoEventHandler(AddIn sender, ElementUndoRedoEventArgs eventArgs);

        public event NewDesignFileEventHandler NewDesignFileEvent;
        public event ModelChangedEventHandler ModelChangedEvent;
        public event SelectionChangedEventHandler SelectionChangedEvent;
        public event ElementChangedEventHandler ElementChangedEvent;
        public event UnloadingEventHandler UnloadingEvent;
        public event UnloadAnyAppEventHandler UnloadAnyAppEvent;
        public event ElementUndoRedoEventHandler ElementUndoRedoEvent { add { } remove { } }

        protected AddIn(IntPtr mdlDesc)
        {
        }

        protected abstract int Run(string[] commandLine);

        protected virtual void OnUnloaded(UnloadedEventArgs eventArgs)
        {
        }

        public virtual void Dispose()
        {
        }

        // loads the add-in of that library, unless it is loaded; the loaded add-in is returned
        public static AddIn LoadLibraryAddIn(string libraryName, string mdlTaskId, object commandLine)
        {
            Ustation.Session session = Ustation.Session.Current;
            return null == session ? null : session.LoadAddIn(libraryName, new string[0], true);
        }

        internal int InvokeRun(string[] commandLine) { return Run(commandLine); }
        internal void InvokeOnUnloaded() { OnUnloaded(new UnloadedEventArgs()); }
        internal void RaiseNewDesignFile(NewDesignFileEventArgs.When when) { NewDesignFileEvent?.Invoke(this, new NewDesignFileEventArgs(when)); }
        internal void RaiseModelChanged() { ModelChangedEvent?.Invoke(this, new ModelChangedEventArgs(ModelChangedEventArgs.ChangeType.Active)); }
        internal void RaiseSelectionChanged() { SelectionChangedEvent?.Invoke(this, new SelectionChangedEventArgs()); }
        internal void RaiseElementChanged() { ElementChangedEvent?.Invoke(this, new ElementChangedEventArgs()); }
        internal void RaiseUnloading() { UnloadingEvent?.Invoke(this, new UnloadingEventArgs()); }
        internal void RaiseUnloadAnyApp(UnloadKind kind) { UnloadAnyAppEvent?.Invoke(this, new UnloadAnyAppEventArgs(kind)); }
    }
}

namespace Bentley
{
    // the host creates an instance of each class so marked when it loads the add-in
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InstanceOnLoadAttribute : Attribute
    {
    }
}
