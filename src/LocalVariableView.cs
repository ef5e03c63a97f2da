using System;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// The local variables of one APM element: the table of the global variables' view, over the
    /// variables of the element's node. Save writes them to the element.
    /// </summary>
    internal class LocalVariableView : GvVariableView
    {
        #region Fields

        private ApmElemNode m_node = null;//the APM element

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Construct the view. Local variables are used by their element only: no status column, and
        /// no export or import.
        /// </summary>
        public LocalVariableView()
        {
            this.Status.Visible = false;
            // Disposed before being set to null, so the menu's resources are released.
            this.ContextMenuStrip.Dispose();
            this.ContextMenuStrip = null;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Load the local variables of the element into the table.
        /// PRE: DataNode is set
        /// POST: the table holds the variables of the node
        /// </summary>
        public unsafe void LoadLocalVariables()
        {
            // Does nothing when no node has been set.
            if (null != m_node)
                FillTable(m_node.Variables);
        }

        /// <summary>
        /// Write the table to the element's local variables.
        /// PRE: DataNode is set
        /// POST: the element holds the variables of the table
        /// </summary>
        /// <returns>false when the element could not be written</returns>
        public unsafe bool SaveVariables()
        {
            // EndEdit commits the cell being edited. If it fails, nothing is stored and the edits
            // stay pending.
            if (null == m_node || !EndEdit())
                return false;
            StoreTable(m_node.Variables);
            // StoreTable only fills the node's variables; this step writes them to the element.
            if (!m_node.SynchrToElement())
                return false;
            // Modified is cleared only after a successful write, so a failed save keeps NeedToSave
            // true.
            Modified = false;
            return true;
        }

        #endregion Public Methods

        #region Properties

        /// <summary>
        /// Sets the node of the APM element whose variables the view edits.
        /// </summary>
        public ApmElemNode DataNode
        {
            set { m_node = value; }
        }

        /// <summary>
        /// Gets whether edits wait to be saved.
        /// </summary>
        public bool NeedToSave
        {
            get { return Modified; }
        }

        /// <summary>
        /// An expression may use the other local variables of the element.
        /// </summary>
        protected override Element EvaluationElement
        {
            // null when there is no node or element, so expressions then evaluate without local
            // variables.
            get { return null == m_node || null == m_node.Element ? null : m_node.Element.Element; }
        }

        #endregion Properties
    }
}
