/*
 * Builds a Windows Forms tree of the active model's elements: one root per element, whose children
 * are nested element nodes or feature nodes with their data items one level below. Reload throws
 * the tree away and rebuilds it, then reselects the previously selected element by its element ID.
 * The commands act on the selected node or its root, then reload the tree or refresh the tool
 * strip. A selection raises SelectionChanged and, for a feature with Dimensions on, starts the
 * dimension tool.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Ustn.Element;
using Bentley.Ustn.Relationship;

namespace Bentley.APModeling.Info
{
  /// <summary>
  /// The tree of the active model's elements: cells, APM elements, their features and data items.
  /// Each tree node's Tag is its data node, and the data node's Tag is the tree node.
  /// </summary>
  internal class InfoTreeView : TreeView
  {
    /// <summary>
    /// Raised on every AfterSelect with the new node and InfoNodeAction.Selected, after the tool
    /// strip is refreshed and before the dimension tool check.
    /// </summary>
    public event EventHandler<InfoNodeEventArgs> SelectionChanged;

    public InfoTreeView()
    {
      this.Dock = DockStyle.Fill;
      // Keeps the selected node highlighted while focus is in the property pane or tool strip.
      this.HideSelection = false;
      this.ImageList = APModelingInfoApp.Instance.ImageList.ImageList;
      this.AfterSelect += this.OnAfterSelect;
    }

    #region build

    public void Reload()
    {
      // Taken before Clear so the same element can be found again by ID in the rebuilt tree.
      ElementEx selected = SelectedElement;
      this.Clear();
      ModelReference modelRef = ModelReference.Active;
      // With no active model the tree stays empty and the tool strip is not refreshed.
      if (null == modelRef)
        return;

      // Repainting is held until every root has been added.
      this.BeginUpdate();
      foreach (Element element in modelRef.GetElements())
        this.Nodes.Add(this.CreateTreeNode(CreateNode(new ElementEx(element))));
      this.EndUpdate();

      // Only roots are searched, so an element that no longer exists leaves nothing selected.
      if (null != selected)
        this.ChangeSelectedElement(selected);
      this.RefreshToolStrip();
    }

    public void Clear()
    {
      // Only root tags that are IDisposable are disposed; child tree nodes are not visited here.
      foreach (TreeNode node in this.Nodes)
      {
        IDisposable data = node.Tag as IDisposable;
        if (null != data)
          data.Dispose();
      }
      this.Nodes.Clear();
    }

    // the node of an element of the model, styled in the tree
    private static ElementNode CreateNode(ElementEx element)
    {
      // The APM test comes first, so an APM element that is also a cell header gets the APM tag.
      if (element.IsApm)
        return new ApmElemNodeTag(element);
      if ((int)Bentley.Interop.MicroStationDGN.MsdElementType.msdElementTypeCellHeader == element.Element.ElementType)
        return new CellNodeTag(element);
      return new ElementNodeTag(element);
    }

    // the tree node of an element node with the nodes of its children: features and their items, or the
    // elements of a cell
    private unsafe TreeNode CreateTreeNode(ElementNode node)
    {
      // APM elements always show the "APM" image; others take a key from their element through the
      // image list.
      string imageKey = "APM";
      if (!(node is ApmElemNode))
      {
        ElemHandle eh;
        node.Element.GetElemHandle(&eh);
        imageKey = APModelingInfoApp.Instance.ImageList.GetImageKey(ElemHandle.GetElement(&eh));
      }
      // Children must be filled before they are read below.
      node.FillChildren();
      TreeNode treeNode = NewTreeNode(node, imageKey);
      foreach (IDataNode child in node.Children)
      {
        // Element children recurse to any depth; any other child is treated as a feature, and its
        // children become leaf items.
        if (child is ElementNode)
        {
          treeNode.Nodes.Add(this.CreateTreeNode((ElementNode)child));
          continue;
        }
        TreeNode featureNode = NewTreeNode(child, "History");
        child.FillChildren();
        foreach (IDataNode item in child.Children)
          featureNode.Nodes.Add(NewTreeNode(item, "Dimension"));
        treeNode.Nodes.Add(featureNode);
      }
      return treeNode;
    }

    // a tree node for the data node; the node tags style it on OnLockChanged
    private static TreeNode NewTreeNode(IDataNode node, string imageKey)
    {
      TreeNode treeNode = new TreeNode(node.Name);
      treeNode.Tag = node;
      treeNode.ImageKey = imageKey;
      treeNode.SelectedImageKey = imageKey;
      // Both links are set before OnLockChanged, so the node's handler can reach its tree node
      // through Tag.
      node.Tag = treeNode;
      node.OnLockChanged();
      // A locked data item is drawn in a much lighter text colour.
      if (node is DataItemNode)
        treeNode.ForeColor = node.IsLocked ? ControlPaint.LightLight(SystemColors.ControlText) : SystemColors.ControlText;
      return treeNode;
    }

    #endregion

    #region selection

    private ElementEx SelectedElement
    {
      get
      {
        // Null with no selection or a non-data tag; at any depth it returns the node's own
        // element.
        IDataNode node = null == this.SelectedNode ? null : this.SelectedNode.Tag as IDataNode;
        return null == node ? null : node.Element;
      }
    }

    private ApmElemNode SelectedApmNode
    {
      get { return null == this.SelectedNode ? null : InfoUtil.GetApmElemNode(this.SelectedNode.Tag as IDataNode); }
    }

    private TreeNode SelectedRoot
    {
      get
      {
        TreeNode node = this.SelectedNode;
        // Climbs to the top-level node, so previous, next and the tool strip position work the
        // same whether an element, feature or item is selected.
        while (null != node && null != node.Parent)
          node = node.Parent;
        return node;
      }
    }

    private void OnAfterSelect(object sender, TreeViewEventArgs e)
    {
      this.RefreshToolStrip();
      InfoNodeEventArgs args = new InfoNodeEventArgs(e.Node, InfoNodeAction.Selected);
      EventHandler<InfoNodeEventArgs> handler = this.SelectionChanged;
      if (null != handler)
        handler(this, args);
      // Only a feature selection can start the tool; other selections do not call
      // ProcessDimensionTool at all.
      if (e.Node.Tag is FeatureNode && InfoDialog.HasInstance && InfoDialog.Instance.ToolStrip.IsDimensionOn())
        this.ProcessDimensionTool(args);
    }

    private void RefreshToolStrip()
    {
      if (!InfoDialog.HasInstance)
        return;
      InfoToolStrip toolStrip = InfoDialog.Instance.ToolStrip;
      toolStrip.RefreshState();
      TreeNode root = this.SelectedRoot;
      // The position is 1-based, with 0 meaning nothing is selected; the second of 5 roots gives
      // (2, 5).
      toolStrip.SetPreviousNextState(null == root ? 0 : root.Index + 1, this.Nodes.Count);
    }

    public void ChangeSelectedElement(ElementEx element)
    {
      if (null == element || !element.IsValid)
        return;
      foreach (TreeNode node in this.Nodes)
      {
        IDataNode data = node.Tag as IDataNode;
        // Roots with a missing or invalid element are skipped; the match is by ElementID only.
        if (null != data && null != data.Element && data.Element.IsValid && data.Element.Element.ElementID == element.Element.ElementID)
        {
          this.SelectedNode = node;
          node.EnsureVisible();
          return;
        }
      }
    }

    public void PreviousElement()
    {
      TreeNode root = this.SelectedRoot;
      // At the first root, or with nothing selected, the selection stays.
      if (null != root && null != root.PrevNode)
        this.SelectedNode = root.PrevNode;
    }

    public void NextElement()
    {
      TreeNode root = this.SelectedRoot;
      // With nothing selected, Next goes to the first root; at the last root nothing changes.
      if (null == root && this.Nodes.Count > 0)
        this.SelectedNode = this.Nodes[0];
      else if (null != root && null != root.NextNode)
        this.SelectedNode = root.NextNode;
    }

    // a double-clicked property row selects its data item
    public void OnPropertyDoubleClick(object sender, InfoNodeEventArgs e)
    {
      if (null != e && null != e.Node)
        this.SelectedNode = e.Node;
    }

    #endregion

    #region changes to the element

    public void LockWithoutEditable()
    {
      this.SetLocked(true, false, false);
    }

    public void LockWithEditable()
    {
      this.SetLocked(true, true, false);
    }

    public void UnLockWithoutReevaluate()
    {
      this.SetLocked(false, false, false);
    }

    public void UnLockWithReevaluate()
    {
      this.SetLocked(false, false, true);
    }

    // locked: the APM data is disabled; editable: its values can still be edited here; re-evaluate: the
    // history is evaluated again with the values as they are
    private unsafe void SetLocked(bool locked, bool editable, bool reevaluate)
    {
      ApmElemNode node = this.SelectedApmNode;
      // Unless enabling or disabling the element succeeds, the node's flags are left as they were.
      if (null == node || (int)BentleyStatus.SUCCESS != node.EnableElement(!locked))
        return;
      node.IsEditable = editable;
      node.IsEnabled = !locked;
      // The tree reloads only when re-evaluation is asked for and succeeds; otherwise, including a
      // failed evaluation, only the property pane reloads.
      if (reevaluate && (int)BentleyStatus.SUCCESS == node.EditElement((APModelingWrapper* wrapper) => APModelingWrapper.Evaluate(wrapper)))
        this.Reload();
      else if (InfoDialog.HasInstance)
        InfoDialog.Instance.PropPane.Reload();
      this.RefreshToolStrip();
    }

    // writes what was changed in the nodes to the elements
    public void ApplyModifiedNodes()
    {
      // The call is placed before "|| some" so every modified root is written even after an
      // earlier one succeeded; the reverse order would short-circuit the later writes.
      bool some = false;
      foreach (TreeNode node in this.Nodes)
      {
        IDataNode data = node.Tag as IDataNode;
        if (null != data && data.IsModified)
          some = data.SynchrToElement() || some;
      }
      // The tree reloads only if at least one write returned true.
      if (some)
        this.Reload();
    }

    // removes the selected feature, or the whole history of the selected APM element
    public void RemoveSelectedNode()
    {
      IDataNode node = null == this.SelectedNode ? null : this.SelectedNode.Tag as IDataNode;
      FeatureNode feature = node as FeatureNode;
      ApmElemNode apm = node as ApmElemNode;
      int status = (int)BentleyStatus.ERROR;
      // A locked feature, a disabled APM element, or any other node leaves the status at ERROR, so
      // nothing is removed and nothing reloads.
      if (null != feature && !feature.IsLocked)
        status = feature.RemoveHistory();
      else if (null != apm && apm.IsEnabled)
        status = apm.RemoveHistory();
      if ((int)BentleyStatus.SUCCESS == status)
        this.Reload();
    }

    // shows or hides the selected element
    public unsafe void ChangeVisibleState()
    {
      ElementEx element = this.SelectedElement;
      ElemHandle eh;
      // Nothing happens with no selection or when no element handle can be obtained.
      if (null == element || !element.GetElemHandle(&eh))
        return;
      EditElemHandle eeh;
      // Construct and Destruct are paired around the edit. Visibility is flipped from the
      // element's current IsVisible, and the tree itself is not reloaded.
      EditElemHandle.Construct(&eeh, &eh);
      EditElemHandle.SetVisible(&eeh, !element.Element.IsVisible);
      EditElemHandle.ReplaceInModel(&eeh);
      EditElemHandle.Destruct(&eeh);
      this.RefreshToolStrip();
    }

    // with the Dimensions button on, the selected feature's dimensions get handles in the view; off, they go
    public void ProcessDimensionTool(InfoNodeEventArgs e)
    {
      FeatureNode feature = null == e || null == e.Node ? null : e.Node.Tag as FeatureNode;
      // Anything else, whether a non-feature, a locked feature, Dimensions off or no dialog,
      // starts the default command, which ends the dimension tool.
      if (null != feature && !feature.IsLocked && InfoDialog.HasInstance && InfoDialog.Instance.ToolStrip.IsDimensionOn())
        Module1.DimensionToolStart(feature);
      else
        Module1.mdlState_startDefaultCommand();
    }

    #endregion

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The handler is detached and root tags are disposed before the base control is disposed.
        this.AfterSelect -= this.OnAfterSelect;
        this.Clear();
      }
      base.Dispose(disposing);
    }
  }
}
