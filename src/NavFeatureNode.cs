/*
 * Presents a FeatureNode as a leaf entry in the DesignExplorer navigator tree. Name, colour, icon
 * and properties are read from the feature. A null feature gives an empty name, gray text, an
 * image index of -1 and no properties. The one action offered is a context-menu Remove that calls
 * RemoveHistory on the feature and is disabled while the feature is locked. Delete reports ERROR,
 * and Hilite and Dehilite do nothing. Disposing the wrapper disposes the feature node.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Bentley.Internal.MicroStation;

namespace Bentley.APModeling.Info
    {
    /*__PUBLISH_SECTION_START__*/
    /*==============================================================================================================*
    * @class NavFeatureNode
    * @brief wrapper for interplay with NavigatorTree
    * @nosubgrouping
    * @bsiclass
    +===============+===============+===============+===============+===============+====================*/
    class NavFeatureNode : Bentley.DesignExplorer.IChildHandler, Bentley.DesignExplorer.IGetNameHandler, Bentley.DesignExplorer.IDisplayForeColorHandler,
                        Bentley.DesignExplorer.IDisplayImageHandler, Bentley.DesignExplorer.IPropertyGenerator, Bentley.DesignExplorer.IDeleteHandler,
                        Bentley.DesignExplorer.IActionGenerator, Bentley.DesignExplorer.IDomainObjectHandler, Bentley.DesignExplorer.IDomainObjectHiliteHandler,
                        IActionGenerator, IDataNodeHandler, IDisposable
        {
        #region PROTECTED
        /// <summary>
        /// Feature behind this entry. GetDomainObject and DataNode return it as it is, and
        /// ReleaseData disposes it.
        /// </summary>
        private FeatureNode m_data;
        #endregion

        #region PRIVATE
        /// <summary>
        /// Callback of the Remove action. The passed nodes are not examined; only this entry's
        /// feature is used, and its RemoveHistory status is returned.
        /// </summary>
        int RemoveAction (List<Bentley.DesignExplorer.NavigatorNode> nodesIn)
            {
            FeatureNode      data = m_data;

            return (null != data) ? data.RemoveHistory() : (int) BentleyStatus.ERROR;
            }


        int FillChildren (List<Bentley.DesignExplorer.NavigatorNode> childrenOut, Bentley.DesignExplorer.NavigatorNode parentIn)
            {
            // Features have no children here: this returns ERROR, and CanHaveChildren returns
            // false.
            return (int) BentleyStatus.ERROR;
            }
        #endregion

        /*----------------------------------------------------------------------------------*
        * @nodoc
        +---------------+---------------+---------------+---------------+---------------+------*/
        public NavFeatureNode (FeatureNode dataIn)
            {
            m_data = dataIn;
            }


        private void ReleaseData ()
        {
            FeatureNode      data = m_data;

            if (null != data)
                data.Dispose();
        }


        private void DisposeData ()
        {
            ReleaseData ();
        }


        public virtual bool CanHaveChildren (Bentley.DesignExplorer.NavigatorNode nodeIn)
        {
            return false;
        }


        public virtual List<Bentley.DesignExplorer.NavigatorNode> GetChildren (Bentley.DesignExplorer.NavigatorNode nodeIn, Bentley.DesignExplorer.ChildrenType typeIn)
        {
            return null;
        }

        public virtual string GetName (Bentley.DesignExplorer.NavigatorNode nodeIn)
        {
            FeatureNode      data = m_data;
            // A missing feature and an empty name both give string.Empty.
            return (null != data && false == string.IsNullOrEmpty (data.Name)) ? m_data.Name : string.Empty;
        }

        public virtual Color GetForegroundColor (Bentley.DesignExplorer.NavigatorNode nodeIn)
        {
            FeatureNode      data = m_data;

            if (null == data)
                return SystemColors.GrayText;

            // A missing feature and a locked one are both gray; only an unlocked feature uses the
            // normal control text colour.
            return data.IsLocked ? SystemColors.GrayText : SystemColors.ControlText;
            }

        public virtual int GetImageIndex (Bentley.DesignExplorer.NavigatorNode nodeIn, Bentley.DesignExplorer.ImageType imageTypeIn)
        {
            if (null != nodeIn && null != nodeIn.NavigatorTree)
                {
                FeatureNode      data = m_data;
                if (null != data)
                    {
                    string           category;

                    // The feature's own name is used as the image category only when its tool is
                    // loaded and it is resolved. Otherwise the "Question" image is used, for
                    // example for an unresolved feature.
                    if (data.IsToolLoaded && data.IsResolved)
                        category = data.Name;
                    else
                        category = "Question";

                    // The named image is added to the tree's image list and its index is returned.
                    // The result is -1 when the node, the tree or the feature is missing.
                    return APModelingInfoApp.Instance.ImageList.AddNamedImage (nodeIn.NavigatorTree.NamedImageList, category);
                    }
                }

            return -1;
            }


        public virtual Bentley.ECObjects.Instance.ECInstanceList GetPropertyList (Bentley.DesignExplorer.NavigatorNode nodeIn)
        {
            FeatureNode      data = m_data;
            return (null != data) ? data.Properties : null;
        }


        public virtual bool PassesThruChildrenProperties (Bentley.DesignExplorer.NavigatorNode nodeIn)
        {
            // Properties of child nodes are not passed up to this entry.
            return false;
        }


        public virtual int GetActionList (Bentley.DesignExplorer.NavigatorNode nodeIn, List<Bentley.DesignExplorer.Action> actionsOut)
        {
            return GetApmActionList (nodeIn, actionsOut);
        }


        public virtual int GetApmActionList (Bentley.DesignExplorer.NavigatorNode nodeIn, List<Bentley.DesignExplorer.Action> actionsOut)
        {
            // Remove is offered only when the node, the feature, the app and its image list all
            // exist. Status 0 is returned either way.
            if (null != nodeIn && null != m_data && null != APModelingInfoApp.Instance && null != APModelingInfoApp.Instance.ImageList)
                {
                string name = "Remove";
                // Context-menu action bound to RemoveAction and flagged for multiple selection and
                // as independent of model and moniker.
                Bentley.DesignExplorer.Action removeAction = new Bentley.DesignExplorer.Action (name, "ACTION_Remove", name, Bentley.DesignExplorer.ActionType.None,
                                            Bentley.DesignExplorer.ActionItemType.ContextMenu, RemoveAction, (uint) (Bentley.DesignExplorer.ActionSubSet.Extension | Bentley.DesignExplorer.ActionSubSet.ModelIndependent |
                                            Bentley.DesignExplorer.ActionSubSet.MonikerIndependent | Bentley.DesignExplorer.ActionSubSet.MultiSelect ),
                                            0, null, APModelingInfoApp.Instance, APModelingInfoApp.Instance.ImageList, this);
                // A locked feature still lists Remove, but disabled, which matches CanBeDeleted.
                removeAction.IsEnabled = m_data.IsLocked ? false : true;
                actionsOut.Add (removeAction);
                }
            return 0;
            }


        /*---------------------------------------------------------------------------------**//**
        * @nodoc
        +---------------+---------------+---------------+---------------+---------------+------*/
        public virtual bool CanBeDeleted (Bentley.DesignExplorer.NavigatorNode nodeIn)
        {
            FeatureNode      data = m_data;
            // Deletion is allowed only for a present, unlocked feature. Delete itself returns
            // ERROR, so history removal goes through the Remove action.
            return (null != data && false == data.IsLocked);
        }

        public virtual int Delete (Bentley.DesignExplorer.NavigatorNode nodeIn)
        {
            return (int) BentleyStatus.ERROR;
        }


        public virtual object GetDomainObject (Bentley.DesignExplorer.NavigatorNode nodeIn)
        {
            // Returns the FeatureNode itself, which may be null.
            return m_data;
        }


        /*---------------------------------------------------------------------------------**//**
        * Highlight mean drawing HLINE around element -- Not done for Feats
        +---------------+---------------+---------------+---------------+---------------+------*/
        public virtual void Hilite()
            {
            }
        /*---------------------------------------------------------------------------------**//**
        * Dehilite -- not done for feats
        +---------------+---------------+---------------+---------------+---------------+------*/
        public virtual void Dehilite()
            {
            }


        public virtual IDataNode DataNode
            {
            get {return m_data;}
            }

        /// <summary>
        /// The disposing flag is ignored: both paths dispose the feature node.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            ReleaseData ();
        }

        public void Dispose()
        {
            Dispose (true);
            GC.SuppressFinalize (this);
        }
        }
    }
