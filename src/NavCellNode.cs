/*
 * Presents a CellNode in the DesignExplorer navigator tree as an expandable cell entry. On
 * expansion, FillChildren asks the CellNode to fill its children and turns each one into a
 * navigator node. APM element nodes and nested cell nodes get their own wrappers, and plain
 * element nodes are built by the DGN node-creator manager. Locked cells are drawn in gray,
 * properties come from the CellNode, and actions are the base list followed by GetApmActionList.
 * Disposing the wrapper also disposes the CellNode it holds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Bentley.APModeling.Info;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.APModeling.Info
    {
    /*==============================================================================================================*
    * @class NavCellNode
    * @brief wrapper for interplay with NavigatorTree
    * @nosubgrouping
    * @bsiclass
    +===============+===============+===============+===============+===============+====================*/
    partial class NavCellNode : Bentley.DesignExplorer.ElementExplorer.NavCell, Bentley.DesignExplorer.IChildHandler, Bentley.DesignExplorer.IDisplayForeColorHandler,
                                Bentley.DesignExplorer.IPropertyGenerator, Bentley.DesignExplorer.IActionGenerator, IActionGenerator, IDataNodeHandler
        {
        #region PROTECTED
        /// <summary>
        /// Data node behind this tree entry; this wrapper disposes it on Dispose.
        /// </summary>
        private CellNode m_data;
        #endregion

        #region PRIVATE
        int FillChildren (List<Bentley.DesignExplorer.NavigatorNode> childrenOut, Bentley.DesignExplorer.NavigatorNode parentIn)
            {
            CellNode      data = m_data;

            // Any null input reports ERROR, which GetChildren turns into no children.
            if (null == data || null == childrenOut || null == parentIn)
                return (int) BentleyStatus.ERROR;

            // Children are refreshed from the data node on every expansion before they are read.
            data.FillChildren();

            // The types are tested in order and the first match wins: ApmElemNode, then CellNode,
            // then ElementNode. A child matching none of them adds nothing.
            foreach (IDataNode iData in m_data.Children)
                {
                if (null != (iData as ApmElemNode))
                    {
                    NavApmNode navNode = new NavApmNode (iData as ApmElemNode);
                    childrenOut.Add (new Bentley.DesignExplorer.NavigatorNode (parentIn.Provider, navNode));
                    continue;
                    }

                if (null != (iData as CellNode))
                    {
                    NavCellNode navNode = new NavCellNode (iData as CellNode);
                    childrenOut.Add (new Bentley.DesignExplorer.NavigatorNode (parentIn.Provider, navNode));
                    continue;
                    }

                ElementNode elementNode = (iData as ElementNode);
                if (elementNode != null)
                    {
                    Bentley.DesignExplorer.ElementExplorer.DgnNavigatorNodeCreatorManager manager = Bentley.DesignExplorer.ElementExplorer.DgnNavigatorNodeCreatorManager.Get();
                    // An element node whose element is missing or invalid is skipped. So is one
                    // for which the manager returns no node.
                    if (null != manager && null != elementNode.Element && true == elementNode.Element.IsValid)
                        {
                        Element element = elementNode.Element.Element;

                        Bentley.DesignExplorer.NavigatorNode newNode = manager.CreateNavigatorNodeForElement (parentIn.Provider, element);
                        if (newNode != null)
                            childrenOut.Add (newNode);
                        }

                    continue;
                    }
                }

            // An empty result is reported as ERROR rather than success. For example, a cell whose
            // children are all invalid elements shows no children.
            return (childrenOut.Count > 0) ? 0 : (int) BentleyStatus.ERROR;
            }
        #endregion

        public NavCellNode (CellNode dataIn)
            : base (dataIn.Element.Element)
            {
            m_data = dataIn;
            }

        private void ReleaseData ()
        {
            CellNode      data = m_data;

            if (null != data)
                data.Dispose();
        }


        private void DisposeData ()
        {
            ReleaseData ();
        }


        public override bool CanHaveChildren (Bentley.DesignExplorer.NavigatorNode nodeIn)
        {
            // Always true, so the tree offers expansion even when FillChildren later finds
            // nothing.
            return true;
        }


        public override List<Bentley.DesignExplorer.NavigatorNode> GetChildren (Bentley.DesignExplorer.NavigatorNode nodeIn, Bentley.DesignExplorer.ChildrenType typeIn)
        {
            List<Bentley.DesignExplorer.NavigatorNode> children = new List<Bentley.DesignExplorer.NavigatorNode>();

            // Any nonzero status from FillChildren, including the empty case, gives null rather
            // than an empty list.
            if (0 != FillChildren (children, nodeIn))
                return null;

            return (children.Count > 0) ? children : null;
        }


        public override Color GetForegroundColor (Bentley.DesignExplorer.NavigatorNode nodeIn)
        {
            CellNode      data = m_data;
            // Locked cells use the system gray text colour; all others keep the base colour.
            return (null != data && true == data.IsLocked) ? SystemColors.GrayText : base.GetForegroundColor (nodeIn);
        }


        /*---------------------------------------------------------------------------------**//**
        * @nodoc
        +---------------+---------------+---------------+---------------+---------------+------*/
        public override Bentley.ECObjects.Instance.ECInstanceList GetPropertyList (Bentley.DesignExplorer.NavigatorNode nodeIn)
        {
            CellNode      data = m_data;
            return (null != data) ? data.Properties : null;
        }


        public override bool PassesThruChildrenProperties (Bentley.DesignExplorer.NavigatorNode nodeIn)
        {
            return base.PassesThruChildrenProperties (nodeIn);
        }


        public override int GetActionList (Bentley.DesignExplorer.NavigatorNode nodeIn, List<Bentley.DesignExplorer.Action> actionsOut)
        {
            int status = base.GetActionList (nodeIn, actionsOut);

            if (0 != status)
                return status;

            // APM actions are added only when the base list returned 0. A failing base status is
            // passed back unchanged.
            return GetApmActionList (nodeIn, actionsOut);
        }

        public virtual int GetApmActionList (Bentley.DesignExplorer.NavigatorNode nodeIn, List<Bentley.DesignExplorer.Action> actionsOut)
        {
            // Adds nothing and returns 0; a subclass can override it to append actions after the
            // base list.
            return 0;
        }


        public virtual IDataNode DataNode
            {
            get {return m_data;}
            }

        protected override void Dispose (bool b)
        {
            // Both paths release the data node. The try/finally keeps the base dispose running
            // even if disposing the data throws.
            if (b)
                {
                try
                    {
                    DisposeData ();
                    }
                finally
                    {
                    base.Dispose (true);
                    }
                }
            else
                {
                try
                    {
                    ReleaseData ();
                    }
                finally
                    {
                    base.Dispose (false);
                    }
                }
        }
        }
    }
