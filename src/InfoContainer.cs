/*
 * Splits a docked panel horizontally into a tree view on top and a property pane below, and links
 * the two: selection changes in the tree feed the pane, and double-clicks on pane rows go back to
 * the tree. Both children are created lazily by their properties, which InitComponent touches
 * first. The constructor makes the links, and Dispose(true) removes them before it clears the
 * children and disposes the base container. Clear and Reload forward to both children.
 */
using System.Windows.Forms;

namespace Bentley.APModeling.Info
{
  internal class InfoContainer : System.Windows.Forms.SplitContainer
  {
    #region member

    InfoTreeView m_treeView;
    PropertyPane m_property;

    #endregion

    private void InitComponent()
    {
      this.SuspendLayout();
      Panel1.SuspendLayout();
      Panel2.SuspendLayout();
      // 
      // this
      // 
      this.Dock = DockStyle.Fill;
      this.Orientation = Orientation.Horizontal;
      // Gives the top panel about 30% of the usable height, rounded to the nearest pixel; e.g.
      // Height 150 and SplitterWidth 4 give 146*0.3+0.5 = 44.3, so 44.
      this.SplitterDistance = (int)((this.Height - this.SplitterWidth) * 0.3 + 0.5);
      // 
      // Panel1
      // 
      this.Panel1.Controls.Add(this.TreeView);
      // 
      // Panel2
      // 
      this.Panel2.Controls.Add(this.PropPane);
      this.Panel1.ResumeLayout(false);
      this.Panel2.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    public InfoContainer()
      : base()
    {
      bool succeeded = false;
      try
      {
        InitComponent();

        // connect treeview to propertypane
        InfoTreeView tv = this.TreeView;
        PropertyPane pp = this.PropPane;
        tv.SelectionChanged += pp.OnSelectionChanged;
        pp.RowDoubleClick += tv.OnPropertyDoubleClick;
        succeeded = true;
      }
      finally
      {
        // If InitComponent or the wiring throws, the half-built control is disposed before the
        // exception leaves the constructor.
        if(!succeeded)
          base.Dispose(true);
      }
    }

    private void DoFinalize()
    {
      // disconnect treeview from propertypane
      InfoTreeView tv = this.TreeView;
      PropertyPane pp = this.PropPane;
      tv.SelectionChanged -= pp.OnSelectionChanged;
      pp.RowDoubleClick -= tv.OnPropertyDoubleClick;

      this.Clear();
    }

    public virtual void Clear()
    {
      if(null != this.TreeView)
        this.TreeView.Clear();
      if(null != PropPane)
        this.PropPane.Clear();
    }

    public virtual void Reload()
    {
      if(null != this.TreeView)
        TreeView.Reload();
      if(null != PropPane)
        PropPane.Reload();
    }

    public InfoTreeView TreeView
    {
      get
      {
        if(null == m_treeView)
          m_treeView = new InfoTreeView();
        return m_treeView;
      }
    }

    public PropertyPane PropPane
    {
      get
      {
        if(null == m_property)
          m_property = new PropertyPane();
        return m_property;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if(disposing)
      {
        // dispose all managed resources
        try
        {
          // The handlers are unhooked before the children are cleared, and base disposal still
          // runs if this throws.
          DoFinalize();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        // dispose all unmanaged resources
        base.Dispose(false);
      }
    }
  }
}
