/*
 * Keeps the Element Information dialog of the design explorer in step with APM elements. On load
 * the single instance subscribes to add-in events, to the dialog's property pane and to the first
 * selection provider's action generators, and it undoes all three when the add-in unloads or the
 * pane is disposed. Tool changes, tool-setting changes and ApmChangeHandler (through Instance)
 * call ScheduleReload, which reloads only those current providers whose tree holds an APM node.
 * Picking a property row highlights the element behind it through a transient descriptor, and a
 * selection change clears it. NavApmNode is the tree node for an APM element and supplies its
 * name, colour, properties, feature children and context-menu actions.
 */
using System;
using System.Windows.Forms;

using Bentley.Windowing;
using DSE = Bentley.Interop.DesignExplorerNet;
using DE = Bentley.DesignExplorer;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.Interop.MicroStationDGN;
using System.Collections.Generic;
using Bentley.Collections;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// Hooks APM element handling into the design explorer dialog.
    /// </summary>
    [InstanceOnLoad]
    internal partial class ElementInfo : DE.IActionGenerator, IDisposable
    {
        #region Fields

        /// <summary>
        /// instance
        /// </summary>
        private static ElementInfo s_instance;

        /// <summary>
        /// timer which is used to execute reloading
        /// </summary>
        private readonly AutoHandle<Timer> m_refreshTimer = new AutoHandle<Timer>();

        /// <summary>
        /// transient graphics data
        /// </summary>
        unsafe private TransElemDescr* m_pPaneDescr;

        /// <summary>
        /// Element Information dialog captured in the constructor. The property pane, the provider
        /// lookup and ScheduleReload all go through it, and once it is set to null they all do
        /// nothing.
        /// </summary>
        private DE.DesignExplorerDialog m_dialog; // Fired events

        #endregion Fields

        /// <summary>
        /// Hooks into MicroStation's Element Information dialog when the add-in loads
        /// </summary>
        public ElementInfo()
        {
            // Published first so Instance is usable by the time any handler registered below can
            // fire; ClearTransientGraphics sets it back to null.
            s_instance = this;
            // Must be set before the three registrations, because the pane and tree registrations
            // read m_dialog and would otherwise register nothing.
            this.m_dialog = DE.DesignExplorerDialog.ElementInformation;
            RegistryAppHandler(true);
            RegistryPaneHandler(true);
            RegistryTreeHandler(true);
        }

        #region Private Methods
        /// <summary>
        /// The node or one below it holds an APM element
        /// </summary>
        private bool HaveApmElement(DE.NavigatorNode node)
        {
            // Depth-first search that stops at the first hit. A node counts as APM when its domain
            // adapter is an IDataNodeHandler whose data is an ApmElemNode.
            if (null == node)
                return false;
            IDataNodeHandler handler = node.DomainAdapter as IDataNodeHandler;
            if (null != handler && handler.DataNode is ApmElemNode)
                return true;
            // Walks the whole subtree, so a tree whose only APM element sits deep below the root
            // still counts.
            foreach (DE.NavigatorNode child in node.Children)
            {
                if (this.HaveApmElement(child))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The highlighted element of a property row is no longer the selection's
        /// </summary>
        unsafe private void OnSelectionChanged(Bentley.MicroStation.AddIn addIn, Bentley.MicroStation.AddIn.SelectionChangedEventArgs e)
        {
            // Passing null clears whatever element a property row highlighted, so the highlight
            // does not outlive the selection it came from.
            PropertyPane.HiliteNodeElement(ref m_pPaneDescr, null);
        }

        private bool HaveApmElement(DE.IProvider provider)
        {
            // Only tree providers can be checked. Any other provider, or a tree not yet built, is
            // treated as having no APM element and is not reloaded.
            var tree = provider as DE.AbstractTreeProvider;
            if (null == tree || null == tree.NavigatorTree)
                return false;
            return this.HaveApmElement(tree.NavigatorTree.RootNavigatorNode);
        }
        /// <summary>
        /// Registry Element events
        /// </summary>
        /// <param name="registry"></param>
        private void RegistryAppHandler(bool registry)
        {
            // Both branches list the same seven events, so each subscription made on load is
            // removed on cleanup. A new event has to be added to both branches.
            if (registry)
            {
                APModelingInfoApp.Instance.UnloadingEvent += OnAddInUnloading;
                APModelingInfoApp.Instance.SelectionChangedEvent += OnSelectionChanged;
                APModelingInfoApp.Instance.ElementChangedEvent += OnElementChanged;
                APModelingInfoApp.Instance.ElementUndoRedoEvent += OnElementUndoRedo;
                APModelingInfoApp.Instance.FileDataChanged += OnFileDataChanged;
                APModelingInfoApp.Instance.ToolSettingChanged += OnToolSettingChanged;
                APModelingInfoApp.Instance.ToolChanged += OnToolChanged; ;
            }
            else
            {
                APModelingInfoApp.Instance.UnloadingEvent -= OnAddInUnloading;
                APModelingInfoApp.Instance.SelectionChangedEvent -= OnSelectionChanged;
                APModelingInfoApp.Instance.ElementChangedEvent -= OnElementChanged;
                APModelingInfoApp.Instance.ElementUndoRedoEvent -= OnElementUndoRedo;
                APModelingInfoApp.Instance.FileDataChanged -= OnFileDataChanged;
                APModelingInfoApp.Instance.ToolSettingChanged -= OnToolSettingChanged;
                APModelingInfoApp.Instance.ToolChanged -= OnToolChanged; ;
            }
        }

        private void RegistryPaneHandler(bool registry)
        {
            // With no dialog, or no ECPropertyPane behind its grid, nothing is registered, and on
            // cleanup nothing is removed.
            if (null != this.PropPane)
            {
                if (registry)
                {
                    PropPane.PropertySelectedChanged += OnPropertySelectedChanged;
                    // Disposal of the pane tears this object down, just as unloading the add-in
                    // does.
                    PropPane.Disposed += OnPropertyDisposed;
                }
                else
                {
                    PropPane.PropertySelectedChanged -= OnPropertySelectedChanged;
                    PropPane.Disposed -= OnPropertyDisposed;
                }
            }
        }

        private void RegistryTreeHandler(bool registry)
        {
            // Only the first SelectionProvider found in the dialog's provider list is used. The
            // same search runs on cleanup to find the provider to remove the generator from.
            DE.ProviderManager providerManager = (null != m_dialog) ? m_dialog.ProviderManager : null;
            if (null != providerManager)
            {
                DE.ElementExplorer.SelectionProvider selProvider = null;
                for (int iProv = 0; iProv < providerManager.GetProviderCount(); ++iProv)
                {
                    selProvider = providerManager.GetProvider(iProv) as DE.ElementExplorer.SelectionProvider;
                    if (null != selProvider)
                        break;
                }
                if (null != selProvider && null != selProvider.ActionGeneratorManager)
                {
                    // Adding this object as an action generator makes the selection provider call
                    // GetActionList for its nodes.
                    if (registry)
                        selProvider.ActionGeneratorManager.AddActionGenerator(this);
                    else
                        selProvider.ActionGeneratorManager.RemoveActionGenerator(this);

                }
            }
        }

        #region Events
        /// <summary>
        /// The tick only stops the timer again. The reload itself is requested in ScheduleReload,
        /// not here.
        /// </summary>
        private void OnRefreshTimeout(object sender, EventArgs e)
        {
            if (!this.m_refreshTimer.IsNull)
            {
                this.m_refreshTimer.Value.Stop();
            }
        }

        /// <summary>
        /// property selected changed events method, only editro selected event included
        /// </summary>
        /// <param name="sender">Parameter does not to be used, this parameter is only for registry event.</param>
        /// <param name="e">Event parameters</param>
        unsafe private void OnPropertySelectedChanged(object sender, Bentley.ECObjects.UI.PropertySelectedChangedEventArgs e)
        {
            IDataNode highlight = null;
            // A null event or a row without a value leaves highlight null, which clears the
            // current highlight.
            if (null != e && null != e.PropertyValue)
            {
                // Only property data that is an IDataNode is highlighted. Any other data becomes
                // null through the as cast and clears the highlight.
                highlight = PropertyUtil.GetPropertyData(e.PropertyValue) as IDataNode;
            }
            PropertyPane.HiliteNodeElement(ref m_pPaneDescr, highlight);
        }
        private void OnElementChanged(Bentley.MicroStation.AddIn addIn, Bentley.MicroStation.AddIn.ElementChangedEventArgs e)
        {
        }

        private void OnElementUndoRedo(Bentley.MicroStation.AddIn addIn, Bentley.MicroStation.AddIn.ElementUndoRedoEventArgs e)
        {
        }
        private void OnToolChanged(object sender, ToolEventArgs e)
        {
            if (null != e)
            {
                // Only loading or unloading a tool triggers a reload; other tool actions are
                // ignored.
                if (e.Action == ToolAction.Loaded || e.Action == ToolAction.Unloaded)
                {
                    this.ScheduleReload();
                }
            }
        }
        private void OnToolSettingChanged(object sender, EventArgs e)
        {
            this.ScheduleReload();
        }
        private void OnFileDataChanged(object sender, FileDataEventArgs e)
        {
        }
        private void OnAddInUnloading(Bentley.MicroStation.AddIn addIn, Bentley.MicroStation.AddIn.UnloadingEventArgs e)
        {
            // Unloading runs the full Dispose, which removes every handler this object added.
            if (null != this)
                this.Dispose();
        }

        /// <summary>
        /// property dispose evnts method
        /// </summary>
        /// <param name="sender">Parameter does not to be used, this parameter is only for registry event.</param>
        /// <param name="e">Event parameters</param>
        private void OnPropertyDisposed(object sender, EventArgs e)
        {
            // Disposal of the property pane ends this object too; its handlers are removed in
            // ClearTransientGraphics.
            if (null != this)
                this.Dispose();
        }
        #endregion Events
        /// <summary>
        /// Undoes the constructor in order. It stops the timer, clears the highlight, removes the
        /// app, pane and tree registrations, then drops the dialog and the instance.
        /// </summary>
        unsafe private void ClearTransientGraphics()
        {
            if (!this.m_refreshTimer.IsNull)
                this.m_refreshTimer.Value.Stop();
            // clear hilite of node mapped element
            PropertyPane.HiliteNodeElement(ref this.m_pPaneDescr, null);
            // Registry
            RegistryAppHandler(false);
            // Pane and tree unregistering read m_dialog, so they must run before it is set to null
            // below.
            RegistryPaneHandler(false);
            RegistryTreeHandler(false);
            // Deconstruct
            this.m_dialog = null;
            // After this, Instance returns null and ApmChangeHandler no longer schedules reloads.
            s_instance = null;
        }

        #endregion Prvate Methods
        /// <summary>
        /// Creates the timer only once, so its tick handler is attached a single time, then starts
        /// it unless it is already running. Repeated calls therefore do not stack handlers.
        /// </summary>
        public void ScheduleReload()
        {
            if (this.m_refreshTimer.IsNull)
            {
                this.m_refreshTimer.Assign(new Timer());
                this.m_refreshTimer.Value.Interval = TimerInterval;
                this.m_refreshTimer.Value.Tick += new EventHandler(this.OnRefreshTimeout);
            }
            if (!this.m_refreshTimer.Value.Enabled)
            {
                this.m_refreshTimer.Value.Start();
            }
            // Each current provider is reloaded at once, but only if its tree holds an APM node.
            // For example, with two providers where only the second tree contains an ApmElemNode,
            // only the second is reloaded.
            var providers = (null != this.m_dialog) ? this.m_dialog.CurrentProviders : null;
            if (null != providers)
            {
                foreach (DE.IProvider provider in providers)
                {
                    if (!this.HaveApmElement(provider))
                    {
                        continue;
                    }
                    provider.ScheduleReload();
                }
            }

        }

        #region EventHandler
        /// <summary>
        /// Called by the selection provider for a node. The work passes to the node's domain
        /// adapter when it implements this add-in's own IActionGenerator, as NavApmNode does.
        /// Otherwise no action is added and 0 is returned.
        /// </summary>
        public virtual int GetActionList(DE.NavigatorNode nodeIn, List<DE.Action> actionsOut)
        {
            if (null != nodeIn && null != actionsOut)
            {
                IActionGenerator generater = nodeIn.DomainAdapter as IActionGenerator;
                if (null == generater)
                {
                    return 0;
                }
                return generater.GetApmActionList(nodeIn, actionsOut);
            }
            return 0;
        }
        #endregion EventHandler

        #region Properties
        /// <summary>
        /// Gets the design explorer dialog.
        /// </summary>
        public DE.DesignExplorerDialog Dialog
        {
            get
            {
                return this.m_dialog;
            }
        }
        /// <summary>
        /// Null when there is no dialog, no property grid, or the grid's WinForms control is not an
        /// ECPropertyPane. Callers check for null.
        /// </summary>
        public Bentley.ECObjects.UI.ECPropertyPane PropPane
        {
            get
            {
                if (null != this.m_dialog && null != this.m_dialog.PropertyGrid)
                    return this.m_dialog.PropertyGrid.WinformsPropertyGrid as Bentley.ECObjects.UI.ECPropertyPane;
                return null;
            }
        }
        /// <summary>
        /// Set by the constructor and cleared in ClearTransientGraphics, so it is null before load
        /// and after cleanup.
        /// </summary>
        public static ElementInfo Instance
        {
            get
            {
                return ElementInfo.s_instance;
            }
        }

        #endregion Properties

        #region IDisposable Members

        /// <summary>
        /// Interval of the refresh timer, in milliseconds as Windows Forms timers use.
        /// </summary>
        private static int TimerInterval = 10;
        /// <summary>
        /// With disposing true the timer is disposed in finally, so it is released even if clearing
        /// the highlight or unregistering throws.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.ClearTransientGraphics();
                }
                finally
                {
                    this.m_refreshTimer.Dispose();
                }
            }
            else
            {
                this.ClearTransientGraphics();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
    #region Explorer

    /// <summary>
    /// Tree node for one APM element. It wraps an ApmElemNode built on that element and answers the
    /// explorer's questions about name, colour, children, properties, renaming and context-menu
    /// actions from it.
    /// </summary>
    internal class NavApmNode : DE.ElementExplorer.NavElement, DE.IChildHandler, DE.IGetNameHandler, DE.IDisplayForeColorHandler, DE.IPropertyGenerator, DE.IActionGenerator, DE.ISetNameHandler, IActionGenerator, IDataNodeHandler
    {
        #region Fields

        private ApmElemNode m_data;

        #endregion Fields

        /// <summary>
        /// The base is built from the data's underlying element, so a null data throws here; the
        /// later null checks on m_data guard only against data cleared afterwards.
        /// </summary>
        public NavApmNode(ApmElemNode data)
            : base(data.Element.Element)
        {
            this.m_data = data;
        }

        #region ActionFunctions
        private int LockAction(List<DE.NavigatorNode> nodesIn)
        {
            ApmElemNode enode = this.m_data;
            if (null == enode)
                return (int)(global::BentleyStatus.ERROR);

            // Flips the enabled state and returns the status of EnableElement for the new value.
            // GetApmActionList picks the menu label from the same flag.
            enode.IsEnabled = !enode.IsEnabled;
            return enode.EnableElement(enode.IsEnabled);

        }
        private int RemoveAction(List<DE.NavigatorNode> nodesIn)
        {
            ApmElemNode apm = this.m_data;
            // Returns ERROR when there is no data; otherwise returns the status of RemoveHistory.
            return (null == apm) ? (int)global::BentleyStatus.ERROR : apm.RemoveHistory();
        }
        private int SettingAction(List<DE.NavigatorNode> nodesIn)
        {
            // Opens the settings dialog. It does not use this node and always returns SUCCESS.
            SettingDlg.BuildAndShowDlg(true);
            return (int)global::BentleyStatus.SUCCESS;
        }

        private int VariableAction(List<DE.NavigatorNode> nodesIn)
        {
            ApmElemNode node = this.m_data;
            if (null == node)
                return (int)global::BentleyStatus.ERROR;

            // Shows the local variable dialog for this node's data.
            LocalVariableDlg.BuildAndShowDlg(true, node);
            return (int)global::BentleyStatus.SUCCESS;
        }
        #endregion ActionFunctions
        private int FillChildren(List<DE.NavigatorNode> childrenOut, DE.NavigatorNode parentIn)
        {
            ApmElemNode data = this.m_data;
            if (null == data || null == childrenOut || null == parentIn)
            {
                return (int)BentleyStatus.ERROR;
            }
            // The data fills its children first. Only children that are FeatureNode get a
            // navigator node; any other child is skipped.
            data.FillChildren();
            foreach (IDataNode child in this.m_data.Children)
            {
                FeatureNode featureNode = child as FeatureNode;
                if (null != featureNode)
                {
                    NavFeatureNode nav = new NavFeatureNode(featureNode);
                    childrenOut.Add(new DE.NavigatorNode(parentIn.Provider, nav));
                }
                
            }
            
            // No feature children yields ERROR, which GetChildren turns into null, so a node whose
            // data has no features shows no children.
            return (int)(childrenOut.Count > 0 ? global::BentleyStatus.SUCCESS : global::BentleyStatus.ERROR);
        }
        private void ClearData()
        {
            ApmElemNode data = m_data;

            if (null != data)
            {
                data.Dispose();
            }
        }
        #region NavElement Override

        public override bool CanHaveChildren(DE.NavigatorNode nodeIn)
        {
            // Always true, so the explorer offers to expand the node; whether children exist is
            // known only once GetChildren runs.
            return true;
        }
        public override List<DE.NavigatorNode> GetChildren(DE.NavigatorNode nodeIn, DE.ChildrenType typeIn)
        {
            List<DE.NavigatorNode> children = new List<DE.NavigatorNode>();
            if ((int)BentleyStatus.SUCCESS != this.FillChildren(children, nodeIn))
            {
                return null;
            }
            return children.Count > 0 ? children : null;
        }
        public override string GetName(DE.NavigatorNode nodeIn)
        {
            ApmElemNode data = this.m_data;
            if (null != data && !string.IsNullOrEmpty(data.Name))
            {
                // A non-empty name from the data wins; otherwise the element's name from the base
                // is used.
                return m_data.Name;
            }
            return base.GetName(nodeIn);
        }

        public override System.Drawing.Color GetForegroundColor(DE.NavigatorNode nodeIn)
        {
            ApmElemNode data = this.m_data;
            // Locked data is drawn in the system grey-text colour.
            if (null != data && data.IsLocked)
                return System.Drawing.SystemColors.GrayText;
            return base.GetForegroundColor(nodeIn);
        }
        public override ECObjects.Instance.ECInstanceList GetPropertyList(DE.NavigatorNode nodeIn)
        {
            ApmElemNode data = this.m_data;
            // Properties come from the data, not from the base element.
            return null != data ? data.Properties : null;
        }

        public override bool PassesThruChildrenProperties(DE.NavigatorNode nodeIn)
        {
            return base.PassesThruChildrenProperties(nodeIn);
        }

        #region IActionGenerator
        public override int GetActionList(DE.NavigatorNode nodeIn, List<DE.Action> actionsOut)
        {
            // Base actions come first. If the base fails, its status is returned and no APM action
            // is added.
            int result = base.GetActionList(nodeIn, actionsOut);
            if ((int)BentleyStatus.SUCCESS != result)
                return result;
            return this.GetApmActionList(nodeIn, actionsOut);
        }
        public virtual int GetApmActionList(DE.NavigatorNode nodeIn, List<DE.Action> actionsOut)
        {
            // Without a node, data, add-in instance or image list, no action is added, but SUCCESS
            // is still returned.
            if (null != nodeIn && null != this.m_data
                && null != APModelingInfoApp.Instance && null != APModelingInfoApp.Instance.ImageList)
            {
                DE.Action variableAction = new DE.Action(
                    "Variable",
                    "ACTION_Variable",
                    "Variable",
                    DE.ActionType.Invalid,
                    DE.ActionItemType.MenuItem,
                    VariableAction,
                    (uint)DE.DesignExplorerDialog.DesignExplorerOrigin.NodeContextMenu,
                    0,
                    null,
                    APModelingInfoApp.Instance,
                    APModelingInfoApp.Instance.ImageList,
                    this);
                // Label and icon follow the current enabled state: an enabled element offers Lock
                // and a disabled one UnLock, and LockAction flips that state.
                DE.Action lockAction = new DE.Action(
                    "Lock",
                    (this.m_data.IsEnabled) ? "ACTION_Lock" : "ACTION_Unlock",
                    (this.m_data.IsEnabled) ? "Lock" : "UnLock",
                    DE.ActionType.Invalid,
                    DE.ActionItemType.MenuItem,
                    LockAction,
                    (uint)DE.DesignExplorerDialog.DesignExplorerOrigin.NodeContextMenu,
                    0,
                    null,
                    APModelingInfoApp.Instance,
                    APModelingInfoApp.Instance.ImageList,
                    this);

                DE.Action removeAction = new DE.Action(
                    "Remove",
                    "ACTION_Clear",
                    "Remove",
                    DE.ActionType.Invalid,
                    DE.ActionItemType.MenuItem,
                    RemoveAction,
                    (uint)DE.DesignExplorerDialog.DesignExplorerOrigin.NodeContextMenu,
                    0,
                    null,
                    APModelingInfoApp.Instance,
                    APModelingInfoApp.Instance.ImageList,
                    this);

                DE.Action settingAction = new DE.Action(
                    "Setting",
                    "ACTION_Setting",
                    "Setting",
                    DE.ActionType.Invalid,
                    DE.ActionItemType.MenuItem,
                    SettingAction,
                    (uint)DE.DesignExplorerDialog.DesignExplorerOrigin.NodeContextMenu,
                    0,
                    null,
                    APModelingInfoApp.Instance,
                    APModelingInfoApp.Instance.ImageList,
                    this);
                // Remove is greyed out while the element is not enabled.
                removeAction.IsEnabled = m_data.IsEnabled;
                // The actions are added in the order Remove, Lock, Variable, Setting.
                actionsOut.Add(removeAction);
                actionsOut.Add(lockAction);
                actionsOut.Add(variableAction);
                actionsOut.Add(settingAction);
                return (int)global::BentleyStatus.SUCCESS;
            }
            return (int)global::BentleyStatus.SUCCESS;
        }
        #endregion IActionGenerator

        #endregion NavElement override
        #region IProvider NavElement override
        #region ISetNameHandler override
        //SetName
        public virtual bool CanBeRenamed(DE.NavigatorNode nodeIn)
        {
            // Renaming is refused when there is no data or while the data is locked.
            return this.m_data != null && !this.m_data.IsLocked;
        }
        #endregion ISetNameHandler override
        #endregion IProvider NavElement override
        #region IDataNodeHandler

        public virtual IDataNode DataNode
        {
            get
            {
                return this.m_data;
            }
        }

        #endregion IDataNodeHandler
        #region IDisposable Members
        /// <summary>
        /// The data is disposed before the base, and the base is disposed even if that throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                this.ClearData();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion
    }

    #endregion Element Explorer
}
