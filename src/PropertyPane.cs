/*
 * Shows in an ECPropertyPane the properties of the tree node last passed to OnSelectionChanged,
 * taking them from the node's Tag when that is an IDataNode. m_node is the shared state: Reload
 * re-reads it, and Clear drops both it and the shown instances. Double-clicking a row whose
 * property data is a DataItemNode tagged with a TreeNode raises RowDoubleClick for that tree node.
 * Opening the context menu adds an Edit entry when EditorFactory has a method for the row. Dispose
 * removes the handlers that the constructor added.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.APModeling.Info
{
  /// <summary>
  /// The properties of the node selected in the info tree, in MicroStation's property pane.
  /// </summary>
  internal class PropertyPane : Control
  {
    private readonly ECPropertyPane m_pane = new ECPropertyPane();
    private TreeNode m_node;

    // a row of a data item was double-clicked: the event's node is the item's tree node
    public event EventHandler<InfoNodeEventArgs> RowDoubleClick;

    public PropertyPane()
    {
      this.Dock = DockStyle.Fill;
      m_pane.Dock = DockStyle.Fill;
      // Only the child controls that exist at this point get the double-click handler.
      m_pane.ContextMenuStrip.Opening += this.OnContextMenuOpening;
      foreach (Control control in m_pane.Controls)
        control.DoubleClick += this.OnRowDoubleClick;
      this.Controls.Add(m_pane);
    }

    public void OnSelectionChanged(object sender, InfoNodeEventArgs e)
    {
      // Null event arguments clear the node, so the reload below empties the pane.
      m_node = null == e ? null : e.Node;
      this.Reload();
    }

    public void Reload()
    {
      // When the Tag is not an IDataNode, the pane is emptied rather than left showing stale rows.
      IDataNode node = null == m_node ? null : m_node.Tag as IDataNode;
      m_pane.Instances = null == node ? null : node.Properties;
    }

    public void Clear()
    {
      m_node = null;
      m_pane.Instances = null;
    }

    // the element of the node drawn highlighted in place of the last one; no node: none
    public static unsafe void HiliteNodeElement(ref TransElemDescr* descr, IDataNode node)
    {
      // Pinning the ref lets the host free the old descriptor and rewrite the caller's pointer in
      // place. The free always runs, so a null node, or one without an element, leaves nothing
      // highlighted.
      fixed (TransElemDescr** slot = &descr)
      {
        Module1.mdlTransient_free(slot, 1);
        Bentley.Ustn.Element.ElemHandle eh;
        if (null != node && null != node.Element && node.Element.GetElemHandle(&eh))
          Module1.mdlTransient_addElement(slot, Bentley.Ustn.Element.ElemHandle.GetElementRef(&eh));
      }
    }

    private IECPropertyValue SelectedPropertyValue
    {
      get
      {
        GridItem row = m_pane.SelectedGridItem;
        // With no selected row the result is null, and both handlers below then do nothing.
        return null == row ? null : ECMultiInstancePropertyAdapter.GetPropertyValueFromPropertyDescriptor(row.PropertyDescriptor);
      }
    }

    private void OnRowDoubleClick(object sender, EventArgs e)
    {
      DataItemNode item = PropertyUtil.GetPropertyData(this.SelectedPropertyValue) as DataItemNode;
      EventHandler<InfoNodeEventArgs> handler = this.RowDoubleClick;
      // The event fires only when the row's data is a DataItemNode whose Tag is a TreeNode and at
      // least one handler is subscribed.
      if (null != item && item.Tag is TreeNode && null != handler)
        handler(this, new InfoNodeEventArgs((TreeNode)item.Tag, InfoNodeAction.Selected));
    }

    // the "Edit" entry opens the expression editor on the row
    private void OnContextMenuOpening(object sender, CancelEventArgs e)
    {
      IECPropertyValue propValue = this.SelectedPropertyValue;
      // When the row has no editor method, no entry is added.
      if (null == EditorFactory.GetMethod(propValue))
        return;
      ContextMenuEntry entry = new ContextMenuEntry(ContextMenuEntry.STRING_Edit,
        APModelingInfoApp.Instance.GetLocalizedString("CMENU_Edit"), 0, true, false, false, null,
        this.Name, null, null, propValue, m_pane.SelectedGridItem.PropertyDescriptor as ECEnumerablePropertyDescriptor);
      m_pane.ContextMenuStrip.Items.Add(entry.DisplayLabel, null, (s, a) => entry.Activated());
      // Setting Cancel to false lets the menu open with the new entry.
      e.Cancel = false;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        m_pane.ContextMenuStrip.Opening -= this.OnContextMenuOpening;
        foreach (Control control in m_pane.Controls)
          control.DoubleClick -= this.OnRowDoubleClick;
      }
      base.Dispose(disposing);
    }
  }
}
