/*
 * Event data holding a native IAPModeling pointer, a tool name and a ToolAction, set once in the
 * constructor and read through getters.
 */
using System;

using Bentley.Ustn.Relationship;

namespace Bentley.APModeling.Info
{
    internal class ToolEventArgs : EventArgs
    {
        /// <summary>
        /// Stored exactly as given; this class neither copies nor frees what it points to, so it is
        /// usable only while that tool object lives.
        /// </summary>
        unsafe private IAPModeling* m_toolPtr;
        private string m_toolName;
        private ToolAction m_action;

        unsafe public IAPModeling* ToolPtr
        {
            get { return m_toolPtr; }
        }

        public string ToolName
        {
            get { return m_toolName; }
        }

        public ToolAction Action
        {
            get { return m_action; }
        }

        unsafe public ToolEventArgs(IAPModeling* toolPtr, string toolName, ToolAction action)
        {
            m_toolPtr = toolPtr;
            m_toolName = toolName;
            m_action = action;
        }
    }// End of ToolEventArgs

}  // End of namespace Bentley.APModeling.Info
