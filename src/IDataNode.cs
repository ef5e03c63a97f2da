using System;
using System.Collections.Generic;

namespace Bentley.APModeling.Info
{
    // a node of the element tree: an element, a feature of its history, or a data item of a feature
    public interface IDataNode
    {
        string Name { get; set; }
        object Tag { get; set; }
        IDataNode Parent { get; set; }
        /// <summary>
        /// Children has no setter, so callers change the list itself rather than replacing it.
        /// </summary>
        List<IDataNode> Children { get; }
        ElementEx Element { get; }
        bool IsLocked { get; }
        bool IsModified { get; }
        /// <summary>
        /// Of the state flags, only IsResolved can be set from outside.
        /// </summary>
        bool IsResolved { get; set; }
        Bentley.ECObjects.Instance.ECInstanceList Properties { get; }
        event EventHandler<EventArgs> LockChanged;
        void FillChildren();
        bool SynchrToElement();
        void OnLockChanged();
    }
}
