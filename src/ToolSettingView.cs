/*
 * Hosts a two-pane tool-settings editor: the left pane has a toolbar above a tree of setting
 * nodes, and the right pane has a grid bound to the tree selection. The toolbar handlers route
 * search, import, export, delete and check actions to the shared ToolSettingDoc.Instance and the
 * search/import factory singletons, then call Reload and RenewToolEnable to resync both panes and
 * the buttons. User preferences move between those singletons and
 * APModelingInfoApp.Instance.UserPref through LoadUserPrefs and SaveUserPrefs. SearchDlg is the
 * modal dialog whose choices OnSearchClick copies back into SearchMethodFactory before running a
 * search.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

using Bentley.MicroStation.WinForms;


namespace Bentley.APModeling.Info
{
	/// <summary>
	/// Split container whose left panel holds the toolbar and tree and whose right panel holds the
	/// grid; it is marked unsafe because the user-preference code dereferences the epsilon pointer
	/// in Module1.
	/// </summary>
	internal unsafe class ToolSettingView : SplitContainer
	{
		//file filter for import & export
		private string m_fileFilter;

		/// <summary>
		/// Builds the toolbar and places the tree and grid; the constructor calls it before any
		/// event is wired, so the handlers named here can only fire after construction.
		/// </summary>
		private void InitComponent()
		{
			// Layout is suspended on the container and both panels so the many property changes
			// below cause one layout pass when ResumeLayout runs at the end.
			SuspendLayout();

			Panel1.SuspendLayout();
			Panel2.SuspendLayout();
			
			//this
			this.Dock = DockStyle.Fill;
			this.Name = "ToolSettingCtrl";
			this.Orientation = Orientation.Vertical;
			// Starts the splitter at 30% of the usable width, rounded to the nearest pixel; for
			// Width 1000 and SplitterWidth 4 that is (996 * 0.3 + 0.5) = 299.3, truncated to 299.
			// LoadUserPrefs may later replace this with the saved ratio.
			this.SplitterDistance = (int)((Width - this.SplitterWidth) * 0.3 + 0.5);
			
			//tool bar
			ToolStripSeparator toolStripSeparator1 = new ToolStripSeparator();
			ToolStripSeparator toolStripSeparator2 = new ToolStripSeparator();
			m_toolStrip = new Bentley.UI.Controls.WinForms.ToolBoxToolStrip();
			// Every ImageKey set below is looked up in this shared image list, so each key must
			// exist there for its button to show an icon.
			m_toolStrip.ImageList = APModelingInfoApp.Instance.ImageList.ImageList;
			//search file or directory
			m_btnSearch = new ToolStripButton();
			m_btnSearch.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_Search");
			m_btnSearch.ImageKey = "Search";
			m_btnSearch.Click += new EventHandler(OnSearchClick);
			//import
			m_btnImport = new ToolStripButton();
			m_btnImport.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_Import");
			m_btnImport.ImageKey = "Import";
			m_btnImport.Click += new EventHandler(OnImportClick);
			//export
			m_btnExport = new ToolStripButton();
			m_btnExport.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_Export");
			//disable until a node is selected and checked
			m_btnExport.Enabled = false;
			m_btnExport.ImageKey = "Export";
			m_btnExport.Click += new EventHandler(OnExportClick);
			//check all
			m_btnCheckAll = new ToolStripButton();
			m_btnCheckAll.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_CheckAll");
			m_btnCheckAll.Enabled = true;
			m_btnCheckAll.ImageKey = "CheckAll";
			m_btnCheckAll.Click += new EventHandler(OnCheckClick);
			//uncheck all
			m_btnUnCheckAll = new ToolStripButton();
			m_btnUnCheckAll.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_UnCheckAll");
			//disable until a node is selected or checked
			m_btnUnCheckAll.Enabled = false;
			m_btnUnCheckAll.ImageKey = "UnCheckAll";
			m_btnUnCheckAll.Click += new EventHandler(OnUnCheckClick);
			//delete
			m_btnDelete = new ToolStripButton();
			m_btnDelete.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_Delete");
			//disable until a node is checked
			m_btnDelete.Enabled = false;
			m_btnDelete.ImageKey = "Delete";
			m_btnDelete.Click += new EventHandler(OnDeleteClick);
			//display inactive or not
			m_btnDispInActive = new ToolStripButton();
			m_btnDispInActive.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TOOLTIP_DisplayInactive");
			m_btnDispInActive.CheckOnClick = true;
			// The toggle starts in the document's current state, so the pressed look matches what
			// the grid is already filtering.
			m_btnDispInActive.Checked = ToolSettingDoc.Instance.DisplayInActiveItems;
			m_btnDispInActive.ImageKey = "ViewMode";
			m_btnDispInActive.Click += new EventHandler(OnDispInActiveClick);
			// The array order fixes the left-to-right order on the toolbar, with the two
			// separators grouping delete, the inactive toggle and the check and transfer buttons.
			m_toolStrip.Items.AddRange(new ToolStripItem[] 
                {m_btnSearch, m_btnDelete, toolStripSeparator1, m_btnDispInActive,
				 toolStripSeparator2, m_btnCheckAll, m_btnUnCheckAll, m_btnImport, m_btnExport});
			//add tool bar
			Panel1.Controls.Add(m_toolStrip);
			// The tree sits 2 pixels below the toolbar and fills the rest of Panel1; OnResize
			// repeats this same calculation whenever the panel changes.
			Point toolPnt = new Point(0, m_toolStrip.Size.Height + 2);
			this.TreeView.Location = toolPnt;
			Size tvSz = new Size(Panel1.Width, Panel1.Height - (2 + m_toolStrip.Size.Height));
			this.TreeView.Size = tvSz;

			//panel 1
			Panel1.Controls.Add(this.TreeView);
			//panel 2
			Panel2.Controls.Add(this.GridView);

			Panel1.ResumeLayout(false);
			Panel2.ResumeLayout(false);
			ResumeLayout(false);
		}


		/// <summary>
		/// Re-runs the tree placement from InitComponent; it is hooked to both Resize and
		/// VisibleChanged of Panel1 so the tree keeps filling the space under the toolbar.
		/// </summary>
		private void OnResize(Object sender, EventArgs e)
		{
			Point toolPnt = new Point(0, m_toolStrip.Size.Height + 2);
			this.TreeView.Location = toolPnt;
			Size tvSz = new Size(Panel1.Width, Panel1.Height - (2 + m_toolStrip.Size.Height));
			this.TreeView.Size = tvSz;
		}

		/// <summary>
		/// The dialog is prefilled from SearchMethodFactory, and only on OK are its choices written
		/// back before a search method is requested, so Cancel leaves the factory settings
		/// unchanged.
		/// </summary>
		private void OnSearchClick(Object sender, EventArgs e)
		{
			SearchDlg dlg = new SearchDlg();
			dlg.SearchMode = SearchMethodFactory.Instance.Mode;
			dlg.Recursive = SearchMethodFactory.Instance.Recursive;
			dlg.Append = SearchMethodFactory.Instance.Append;
			dlg.FolderPath = SearchMethodFactory.Instance.Folder;
			DialogResult dr = dlg.ShowDialog(this);
			if (DialogResult.OK == dr)
			{
				SearchMethodFactory.Instance.Mode = dlg.SearchMode;
				SearchMethodFactory.Instance.Recursive = dlg.Recursive;
				SearchMethodFactory.Instance.Append = dlg.Append;
				SearchMethodFactory.Instance.Folder = dlg.FolderPath;

				// A null method means the factory has nothing to run for the chosen settings, and
				// the handler returns without touching the tree.
				ISearchMethod search = SearchMethodFactory.Instance.GetSearchMethod();
				if (null == search)
				{
					return;
				}

				try
				{
					//Call search method to search
					List<SettingNodeTag> input = ToolSettingDoc.Instance.Children;
                    // Run receives the document's own list by reference and may either edit it in
                    // place or hand back a different list.
                    search.Run(ref input);
                    // When Run returned a different list, its contents are copied into the
                    // existing Children list, so the document keeps the same list instance.
                    if (!ReferenceEquals(input, ToolSettingDoc.Instance.Children)) { ToolSettingDoc.Instance.Children.Clear(); ToolSettingDoc.Instance.Children.AddRange(input); }
                    //reload to display
                    Reload();
					//enable tool button
					RenewToolEnable();
				}
				catch (System.Exception ex)
				{
					// On any exception the message is shown under the localized search title, and
					// Reload and RenewToolEnable are skipped, so the panes keep their previous
					// display.
					MessageBox.Show(this, ex.Message, APModelingInfoApp.Instance.GetLocalizedString("FORM_Search"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			if (null != dlg)
			{
				dlg.Dispose();
			}
		}

		/// <summary>
		/// The import mode round-trips through ImportMethodFactory the same way the search settings
		/// do; the chosen file is handed to ToolSettingDoc.Import and the views are refreshed
		/// afterwards.
		/// </summary>
		private void OnImportClick(Object sender, EventArgs e)
		{
			ImportDlg dlg = new ImportDlg(m_fileFilter);
			dlg.ImportMode = ImportMethodFactory.Instance.Mode;
			DialogResult dr = dlg.ShowDialog(this);
			if (DialogResult.OK == dr)
			{
				ImportMethodFactory.Instance.Mode = dlg.ImportMode;

				ToolSettingDoc.Instance.Import(dlg.FileName);
				//reload to display
				Reload();
				//enable tool button
				RenewToolEnable();
			}
			if (null != dlg)
			{
				dlg.Dispose();
			}
		}

		/// <summary>
		/// RestoreDirectory puts the process working directory back after the dialog closes, so
		/// browsing here does not move it.
		/// </summary>
		private void OnExportClick(Object sender, EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Title = APModelingInfoApp.Instance.GetLocalizedString("FORM_Export");
			dlg.Filter = m_fileFilter;
			dlg.RestoreDirectory = true;
			DialogResult dr = dlg.ShowDialog(this);
			if (DialogResult.OK == dr)
			{
				//collect shall-be-exported checked nodes tag
				List<SettingNodeTag> inputList = new List<SettingNodeTag>();
				// Only top-level tree nodes are visited, and of those only checked ones that carry
				// a non-null SettingNodeTag are passed to Export.
				foreach (TreeNode node in TreeView.Nodes)
				{
					//if checked, add to list
					if (node.Checked)
					{
						SettingNodeTag tag = (SettingNodeTag)node.Tag;
						if (null != tag)
						{
							inputList.Add(tag);
						}
					}
				}
				//export
				ToolSettingDoc.Instance.Export(dlg.FileName, inputList);
			}
			dlg.Dispose();
		}

		/// <summary>
		/// Sets Checked on each top-level node; the tree's AfterCheck event runs RenewToolEnable
		/// for each change, which updates the button states.
		/// </summary>
		private void OnCheckClick(Object sender, EventArgs e)
		{
			foreach (TreeNode node in TreeView.Nodes)
			{
				node.Checked = true;
			}
		}

		private void OnUnCheckClick(Object sender, EventArgs e)
		{
			foreach (TreeNode node in TreeView.Nodes)
			{
				node.Checked = false;
			}
		}

		/// <summary>
		/// Walking from the last index down means removing a node only shifts nodes already
		/// visited; for nodes A, B, C with A and C checked, C at index 2 goes first and A at index
		/// 0 next, and B stays at index 1.
		/// </summary>
		private void OnDeleteClick(Object sender, EventArgs e)
		{
			//delete from end to head to avoid cross index
			for(int i = TreeView.Nodes.Count - 1; i >= 0; i --)
            {
                TreeNode node = TreeView.Nodes[i];
                if (node.Checked)
                {
                    //remove in doc
                    ToolSettingDoc.Instance.Children.Remove((SettingNodeTag)node.Tag);
                    //remove in tree
                    TreeView.Nodes.RemoveAt(node.Index);
                }
			}
			//update button enabled status
			RenewToolEnable();
			//if no nodes, clear grid
			if (0 == TreeView.Nodes.Count)
			{
				// Once the tree is empty the grid is cleared, because no node remains whose
				// settings it could show.
				GridView.Clear();
			}
		}

		/// <summary>
		/// Only the grid is reloaded, since the inactive-items switch affects what the grid shows
		/// for the selected node and not the tree.
		/// </summary>
		private void OnDispInActiveClick(Object sender, EventArgs e)
		{
			//record the switch
			ToolSettingDoc.Instance.DisplayInActiveItems = m_btnDispInActive.Checked;
			//update grid display
			GridView.Reload();
		}

		/// <summary>
		/// Export, Delete and UnCheckAll need at least one checked node, while CheckAll needs at
		/// least one unchecked node; with an empty tree this gives whatever the tree's two queries
		/// report for no nodes.
		/// </summary>
		private void RenewToolEnable()
		{
			//export
			bool existNodeChecked = TreeView.QueryNodesChecked();
			m_btnExport.Enabled = existNodeChecked;
			//check all
			bool existNodeUnChecked = TreeView.QueryNodesUnChecked();
			m_btnCheckAll.Enabled = existNodeUnChecked;
			//delete
			m_btnDelete.Enabled = existNodeChecked;
			//uncheck all
			m_btnUnCheckAll.Enabled = existNodeChecked;
		}

		/// <summary>
		/// After a grid cell edit the tree refreshes its nodes so they match the edited values.
		/// </summary>
		private void OnDGVEndEdit(Object sender, DataGridViewCellEventArgs e)
		{
			TreeView.RefreshNode();
		}

		private void AfterTVNodeChecked(Object sender, TreeViewEventArgs e)
		{
			RenewToolEnable();
		}

		#region Public Methods

		/// <summary>
		/// Wires the panels together: selecting a tree node drives the grid, checking a node
		/// refreshes the buttons, and grid edits refresh the tree.
		/// </summary>
		public ToolSettingView()
		{
			bool bFinished = false;
			try
			{
				InitComponent();

				Panel1.Resize += new EventHandler(OnResize);
				Panel1.VisibleChanged += new EventHandler(OnResize);
				TreeView.AfterSelect += new TreeViewEventHandler(GridView.AfterTreeViewSelect);
				TreeView.AfterCheck += new TreeViewEventHandler(AfterTVNodeChecked);
				GridView.DataGridView.CellEndEdit += new DataGridViewCellEventHandler(OnDGVEndEdit);

				//init file filter
				string xmlFilter = string.Format(APModelingInfoApp.Instance.GetLocalizedString("TEMPLATE_Filter"), "Xml");
				m_fileFilter = xmlFilter;
				m_fileFilter += "|All files (*.*)|*.*";
				bFinished = true;
			}
			finally
			{
				// If anything in the try block threw, the partly built container is disposed
				// before the exception propagates, so no half-built control is left behind.
				if (!bFinished)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Detaches the handlers added in the constructor and empties both views; Dispose calls it
		/// only on the disposing path.
		/// </summary>
		private void UnInitComponent()
		{
			Panel1.Resize -= new EventHandler(OnResize);
			TreeView.AfterSelect -= new TreeViewEventHandler(GridView.AfterTreeViewSelect);
			TreeView.AfterCheck -= new TreeViewEventHandler(AfterTVNodeChecked);
			GridView.DataGridView.CellEndEdit -= new DataGridViewCellEventHandler(OnDGVEndEdit);
			Clear();
		}

		/// <summary>
		/// clear all
		/// </summary>
		public virtual void Clear()
		{
			if (null != TreeView)
			{
				TreeView.Clear();
			}
			if (null != GridView)
			{
				GridView.Clear();
			}
		}

		/// <summary>
		/// reload
		/// </summary>
		public virtual void Reload()
		{
			if (null != TreeView)
			{
				TreeView.Reload();
			}
			if (null != GridView)
			{
				GridView.Reload();
			}
		}

		/// <summary>
		/// Load user preference
		/// </summary>
		public void LoadUserPrefs()
		{
			// A saved ratio at or outside the range from epsilon to 1 minus epsilon falls back to
			// 0.3, the same default InitComponent uses.
			double scale = APModelingInfoApp.Instance.UserPref.setting.toolPageSplitScale;
			if (scale < *Module1.fc_epsilonP || scale > 1.0 - *Module1.fc_epsilonP)
			{
				scale = 0.3;
			}
			int pos = (int)((Width - this.SplitterWidth) * scale + 0.5);
			// The pixel position is clamped to Panel1MinSize, then to Width minus Panel2MinSize;
			// if the two minimums overlap, the second clamp can drop it below Panel1MinSize again.
			if (pos < Panel1MinSize)
			{
				pos = Panel1MinSize;
			}
			if (pos > (Width - Panel2MinSize))
			{
				pos = Width - Panel2MinSize;
			}
			// The final range test applies SplitterDistance only when the clamped value satisfies
			// both minimums, so a window too narrow for both leaves the current distance
			// unchanged.
			if (Panel1MinSize <= pos && pos <= Width - Panel2MinSize)
			{
				SplitterDistance = pos;
			}
			//mode
			SearchMethodFactory.Instance.Mode = (DataSearchMode)APModelingInfoApp.Instance.UserPref.setting.searchMode;
			ImportMethodFactory.Instance.Mode = (DataImportMode)APModelingInfoApp.Instance.UserPref.setting.importMode;
			//recursive
			SearchMethodFactory.Instance.Recursive = APModelingInfoApp.Instance.UserPref.setting.searchRecursive;
			//append
			SearchMethodFactory.Instance.Append = APModelingInfoApp.Instance.UserPref.setting.searchAppendTools;
			//display inactive items
			m_btnDispInActive.Checked = APModelingInfoApp.Instance.UserPref.setting.displayInActive;
			// The toggle and the document flag are set to the same preference so the button and
			// the grid filter agree from the start.
			ToolSettingDoc.Instance.DisplayInActiveItems = APModelingInfoApp.Instance.UserPref.setting.displayInActive;
			//node expand state
			m_treeView.LoadUserPrefs();
		}

		/// <summary>
		/// Save user preference
		/// </summary>
		public void SaveUserPrefs()
		{
			// Without a preference object nothing is saved, including the tree's own expand-state
			// preferences.
			if (null == APModelingInfoApp.Instance.UserPref)
			{
				return;
			}
			//mode
			APModelingInfoApp.Instance.UserPref.setting.searchMode = (int)SearchMethodFactory.Instance.Mode;
			APModelingInfoApp.Instance.UserPref.setting.importMode = (int)ImportMethodFactory.Instance.Mode;
			//recursive
			APModelingInfoApp.Instance.UserPref.setting.searchRecursive = SearchMethodFactory.Instance.Recursive;
			//append
			APModelingInfoApp.Instance.UserPref.setting.searchAppendTools = SearchMethodFactory.Instance.Append;
			//display inactive items
			APModelingInfoApp.Instance.UserPref.setting.displayInActive = m_btnDispInActive.Checked;
			//setting page splitter distance
			double total = Width - SplitterWidth;
			// Dividing by a double gives a fraction rather than integer division; for
			// SplitterDistance 299 and total 996 it stores about 0.300. A total of zero gives
			// Infinity or NaN, which fails the range test, so nothing is stored.
			double scale = SplitterDistance / total;
			// Saving only ratios strictly inside the epsilon range keeps values that LoadUserPrefs
			// would reject out of the preferences.
			if (scale > *Module1.fc_epsilonP && scale < 1.0f - *Module1.fc_epsilonP)
			{
				APModelingInfoApp.Instance.UserPref.setting.toolPageSplitScale = scale;
			}
			//node expand state
			m_treeView.SaveUserPrefs();
		}

		#endregion


		#region Properties

		/// <summary>
		/// Tree view
		/// </summary>
		public ToolSettingTree TreeView
		{
			// Created on first access and then reused, so InitComponent, the event wiring and
			// every later caller share one tree instance.
			get
			{
				if (null == m_treeView)
				{
					m_treeView = new ToolSettingTree();
				}
				return m_treeView;
			}
		}
		private ToolSettingTree	m_treeView;

		/// <summary>
		/// Grid view
		/// </summary>
		public ToolSettingGrid GridView
		{
			// Same lazy creation as TreeView; the constructor's wiring of AfterTreeViewSelect
			// creates the grid if InitComponent has not already done so.
			get
			{
				if (null == m_gridView)
				{
					m_gridView = new ToolSettingGrid();
				}
				return m_gridView;
			}
		}
		private ToolSettingGrid	m_gridView;

		#endregion


		#region Tool Bar

		/// <summary>
		/// The toolbar and buttons are created in InitComponent; the button fields are kept so
		/// RenewToolEnable, OnDispInActiveClick and the preference methods can read or change their
		/// state.
		/// </summary>
		private Bentley.UI.Controls.WinForms.ToolBoxToolStrip	m_toolStrip;
		private ToolStripButton	m_btnSearch;
		private ToolStripButton	m_btnImport;
		private ToolStripButton	m_btnExport;
		private ToolStripButton m_btnCheckAll;
		private ToolStripButton m_btnUnCheckAll;
		private ToolStripButton m_btnDelete;
		private ToolStripButton m_btnDispInActive;
		#endregion
		/// <summary>
		/// On the disposing path the handlers are detached and the views cleared, and
		/// base.Dispose(true) runs in a finally block even if that cleanup throws; the finalizer
		/// path only calls the base with false and leaves managed controls alone.
		/// </summary>
		protected override void Dispose(bool bDisposing)
		{
			if (bDisposing)
			{
				try
				{
					UnInitComponent();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}


	/// <summary>
	/// Modal dialog for picking the search source (the current design file or a folder) along with
	/// the recursive and append options; OnSearchClick reads its properties after ShowDialog
	/// returns OK.
	/// </summary>
	internal class SearchDlg : Bentley.MicroStation.WinForms.Adapter
	{

		private void OnOKClick(Object sender, EventArgs e)
		{
			// Setting DialogResult on a modally shown form closes it, and ShowDialog returns this
			// value to OnSearchClick.
			this.DialogResult = DialogResult.OK;
		}

		private void OnCancelClick(Object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// The browser opens at the current path and hides its new-folder button; the text box,
		/// which is read-only, changes only when the user confirms with OK.
		/// </summary>
		private void OnBrowseClick(Object sender, EventArgs e)
		{
            FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.ShowNewFolderButton = false;
			dlg.SelectedPath = m_txtFolderPath.Text;
			DialogResult dr = dlg.ShowDialog(this);
			if (DialogResult.OK == dr)
			{
				m_txtFolderPath.Text = dlg.SelectedPath;
			}
			dlg.Dispose();
		}

		/// <summary>
		/// Folder browsing and the recursive option are enabled only in directory mode; the sender
		/// and event arguments are ignored, which lets the constructor call this directly with
		/// nulls.
		/// </summary>
		private void OnDirectoryChanged(Object sender, EventArgs e)
		{
			if (m_rbtnDirectory.Checked)
			{
				m_chbRecursive.Enabled = true;
				m_btnBrowse.Enabled = true;
			}
			else
			{
				m_chbRecursive.Enabled = false;
				m_btnBrowse.Enabled = false;
			}
		}

		public SearchDlg()
		{
			bool bFinished = false;
			try
			{
				this.m_chbRecursive = new System.Windows.Forms.CheckBox();
				this.m_rbtnDirectory = new System.Windows.Forms.RadioButton();
				this.m_rbtnDgnFile = new System.Windows.Forms.RadioButton();
				this.m_txtFolderPath = new TextBox();
				this.m_chbAppend = new System.Windows.Forms.CheckBox();
				this.m_btnBrowse = new Button();
				this.m_btnOK = new System.Windows.Forms.Button();
				this.m_btnCancel = new System.Windows.Forms.Button();
				this.SuspendLayout();
				//m_rbtnDgnFile
				this.m_rbtnDgnFile.AutoSize = true;
				this.m_rbtnDgnFile.Location = new System.Drawing.Point(12, 12);
				this.m_rbtnDgnFile.Name = "FromDgnFile";
				this.m_rbtnDgnFile.Size = new System.Drawing.Size(141, 17);
				this.m_rbtnDgnFile.TabIndex = 3;
				this.m_rbtnDgnFile.TabStop = true;
				this.m_rbtnDgnFile.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_Search_FromDgnFile");
				this.m_rbtnDgnFile.UseVisualStyleBackColor = true;
				//m_rbtnDirectory
				this.m_rbtnDirectory.AutoSize = true;
				this.m_rbtnDirectory.Location = new System.Drawing.Point(12, 35);
				this.m_rbtnDirectory.Name = "FromDirectory";
				this.m_rbtnDirectory.Size = new System.Drawing.Size(145, 17);
				this.m_rbtnDirectory.TabIndex = 4;
				this.m_rbtnDirectory.TabStop = true;
				this.m_rbtnDirectory.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_Search_FromDirectory");
				this.m_rbtnDirectory.UseVisualStyleBackColor = true;
				// Only the directory button is hooked; because both radio buttons share one
				// container, selecting either one changes this button's Checked state and raises
				// the event.
				this.m_rbtnDirectory.CheckedChanged += new System.EventHandler(this.OnDirectoryChanged);
				//m_txtFolderPath
				this.m_txtFolderPath.Location = new System.Drawing.Point(12, 58);
				this.m_txtFolderPath.Name = "FolderPath";
				this.m_txtFolderPath.ReadOnly = true;
				this.m_txtFolderPath.Size = new System.Drawing.Size(223, 20);
				this.m_txtFolderPath.TabIndex = 5;
				//m_btnBrowse
				this.m_btnBrowse.Location = new System.Drawing.Point(241, 56);
				this.m_btnBrowse.Name = "button_Browse";
				this.m_btnBrowse.Size = new System.Drawing.Size(62, 23);
				this.m_btnBrowse.TabIndex = 6;
				this.m_btnBrowse.Text = APModelingInfoApp.Instance.GetLocalizedString("BUTTON_Browse");
				this.m_btnBrowse.UseVisualStyleBackColor = true;
				this.m_btnBrowse.Click += new System.EventHandler(this.OnBrowseClick);
				//m_chbRecursive
				this.m_chbRecursive.AutoSize = true;
				this.m_chbRecursive.Location = new System.Drawing.Point(12, 84);
				this.m_chbRecursive.Name = "Recursive";
				this.m_chbRecursive.Size = new System.Drawing.Size(74, 17);
				this.m_chbRecursive.TabIndex = 7;
				this.m_chbRecursive.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_Search_Recursive");
				this.m_chbRecursive.UseVisualStyleBackColor = true;
				// The recursive checkbox is hidden, but its Checked value still round-trips
				// through the Recursive property to SearchMethodFactory.
				this.m_chbRecursive.Visible = false;
				//m_chbAppend
				this.m_chbAppend.AutoSize = true;
				this.m_chbAppend.Location = new System.Drawing.Point(12, 107);
				this.m_chbAppend.Name = "Append";
				this.m_chbAppend.Size = new System.Drawing.Size(159, 17);
				this.m_chbAppend.TabIndex = 8;
				this.m_chbAppend.TabStop = true;
				this.m_chbAppend.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_Search_AppendRegTools");
				this.m_chbAppend.UseVisualStyleBackColor = true;
				//m_btnOK
				this.m_btnOK.Location = new System.Drawing.Point(12, 130);
				this.m_btnOK.Name = "button_OK";
				this.m_btnOK.Size = new System.Drawing.Size(75, 23);
				this.m_btnOK.TabIndex = 1;
				this.m_btnOK.Text = APModelingInfoApp.Instance.GetLocalizedString("BUTTON_OK");
				this.m_btnOK.UseVisualStyleBackColor = true;
				this.m_btnOK.Click += new System.EventHandler(this.OnOKClick);
				//m_btnCancel
				this.m_btnCancel.Location = new System.Drawing.Point(228, 130);
				this.m_btnCancel.Name = "button_Cancel";
				this.m_btnCancel.Size = new System.Drawing.Size(75, 23);
				this.m_btnCancel.TabIndex = 2;
				this.m_btnCancel.Text = APModelingInfoApp.Instance.GetLocalizedString("BUTTON_Cancel");
				this.m_btnCancel.UseVisualStyleBackColor = true;
				this.m_btnCancel.Click += new System.EventHandler(this.OnCancelClick);
				//this
				this.ClientSize = new System.Drawing.Size(318, 164);
				this.Controls.Add(this.m_rbtnDgnFile);
				this.Controls.Add(this.m_rbtnDirectory);
				this.Controls.Add(this.m_txtFolderPath);
				this.Controls.Add(this.m_btnBrowse);
				this.Controls.Add(this.m_chbRecursive);
				this.Controls.Add(this.m_chbAppend);
				this.Controls.Add(this.m_btnOK);
				this.Controls.Add(this.m_btnCancel);
				this.MaximizeBox = false;
				this.MinimizeBox = false;
				this.Name = "SearchDlg";
				this.ShowIcon = false;
				this.ShowInTaskbar = false;
				this.StartPosition = FormStartPosition.CenterParent;
				this.FormBorderStyle = FormBorderStyle.FixedDialog;
				this.Text = APModelingInfoApp.Instance.GetLocalizedString("FORM_Search");
				this.AcceptButton = this.m_btnOK;
				this.CancelButton = this.m_btnCancel;
				this.ResumeLayout(false);
				this.PerformLayout();
				// Applies the enable rule once for the initial radio state, since no
				// CheckedChanged event has fired yet.
				OnDirectoryChanged(null, null);
				bFinished = true;
			}
			finally
			{
				// Same guard as in ToolSettingView: a failure partway through construction
				// disposes the partly built dialog before the exception propagates.
				if (!bFinished)
				{
					base.Dispose(true);
				}
			}
		}


		#region Properties

		public DataSearchMode SearchMode
		{
			get
			{
				// The mode is derived from the directory radio button, so any state other than
				// directory reports CurrentFile.
				return m_rbtnDirectory.Checked ? DataSearchMode.SpecialDirectory : DataSearchMode.CurrentFile;
			}
			set
			{
				// Any value other than CurrentFile selects directory mode; checking a radio button
				// raises OnDirectoryChanged, which updates the browse and recursive controls.
				if (DataSearchMode.CurrentFile == value)
				{
					m_rbtnDgnFile.Checked = true;
				}
				else
				{
					m_rbtnDirectory.Checked = true;
				}
			}
		}

		public bool Recursive
		{
			set
			{
				m_chbRecursive.Checked = value;
			}
			get
			{
				return m_chbRecursive.Checked;
			}
		}

		public bool Append
		{
			get
			{
				return m_chbAppend.Checked;
			}
			set
			{
				m_chbAppend.Checked = value;
			}
		}

		public string FolderPath
		{
			get
			{
				return m_txtFolderPath.Text;
			}
			set
			{
				m_txtFolderPath.Text = value;
			}
		}

		#endregion


		#region Control
		private System.Windows.Forms.RadioButton m_rbtnDgnFile;
		private System.Windows.Forms.RadioButton m_rbtnDirectory;
		private System.Windows.Forms.CheckBox m_chbRecursive;
		private TextBox m_txtFolderPath;
		private Button m_btnBrowse;
		private System.Windows.Forms.CheckBox m_chbAppend;
		private System.Windows.Forms.Button m_btnCancel;
		private System.Windows.Forms.Button m_btnOK;
		#endregion
	}

}
