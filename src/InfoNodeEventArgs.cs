/*
 * Carries a tree node and the action taken on it as event data. Both are set once in the
 * constructor and are read-only afterwards.
 */
using System;
using System.Resources;
using System.Windows.Forms;

namespace Bentley.APModeling.Info
    {
    internal class InfoNodeEventArgs : EventArgs
        {
        public InfoNodeEventArgs (TreeNode node, InfoNodeAction action)
            {
            m_node = node;
            m_action = action;
            }

        public TreeNode Node 
            { 
            get { return m_node; }
            }

        public InfoNodeAction Action
            {
            get { return m_action; }
            }

        private TreeNode m_node = null;
        private InfoNodeAction m_action = InfoNodeAction.None;
        }
    }
