using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// Summary description for VariableContextMenuStrip.
    /// </summary>
	internal class VariableContextMenu : ContextMenuStrip
	{
        #region Private varaibles ...

        private ToolStripMenuItem m_xmlExport;
        private ToolStripMenuItem m_xmlImport;
      
        #endregion

        /// <summary>
        /// Context menu with XML export and import items. Its size is computed once here, from the
        /// item texts.
        /// </summary>
        public VariableContextMenu() : base()
        {
            bool isOk = false;      

            try
            {
                this.SuspendLayout();
                this.Name = "";
                this.ShowImageMargin = false;
                this.ShowCheckMargin = false;
                this.ShowItemToolTips = false;
                // AutoSize is off so the size set in SetPreferSize is not recalculated.
                this.AutoSize = false;

                m_xmlExport = new ToolStripMenuItem();
                m_xmlExport.Name = APModelingInfoApp.Instance.GetLocalizedString ("TXT_GV_MenuItem1");
                // The localized caption is used as both the item's name and its text.
                m_xmlExport.Text = m_xmlExport.Name;
                m_xmlExport.Click += new EventHandler(OnExportToXmlFile);

                m_xmlImport = new ToolStripMenuItem();
                m_xmlImport.Name = APModelingInfoApp.Instance.GetLocalizedString ("TXT_GV_MenuItem2");
                m_xmlImport.Text = m_xmlImport.Name;
                m_xmlImport.Click += new EventHandler(OnImportFromXmlFile);

                this.Items.Add(m_xmlExport);
                this.Items.Add(m_xmlImport);

                SetPreferSize();

                this.ResumeLayout(false);

                isOk = true;
            }
            finally
            {
                // If construction throws, the base strip is disposed so the partly built menu is
                // not leaked.
                if(isOk == false)
                {
                    base.Dispose(true);
                }
            }
        }


        /// <summary>
        /// set the prefer size
        /// </summary>
        private void SetPreferSize()
        {
            float          width   = 0;
            SizeF          size    = new SizeF();
            Graphics       g       = this.CreateGraphics();
            uint           height  = 0;
            uint           itemHeight = 0;

            // Every item must be a ToolStripMenuItem, because the foreach cast throws on any other
            // item type.
            foreach (ToolStripMenuItem item in this.Items)
            {
                size        = g.MeasureString (item.Text, this.Font);
                item.Width  = (int)size.Width;

                if (width < size.Width)
                {
                    width = size.Width;
                }
                // Each item adds its height plus its top and bottom margins and the menu's top and
                // bottom padding.
                itemHeight  = (uint)(item.Margin.Bottom + this.Padding.Top + item.Height + this.Padding.Bottom + item.Margin.Top);
                height      = itemHeight + height;
            }
            g.Dispose();

            // The width is the widest text plus the side padding plus 2. For example, texts of 80
            // and 95 px with padding of 2 on each side give 95 + 4 + 2 = 101.
            this.Width  = (int)width + (this.Padding.Right + this.Padding.Left) + 2 ;
            // 1(top space) + 1(bottom space) = 2
            this.Height = (int)height + 2; 
        }

        /// <summary>
        /// custom resourece release method
        /// </summary>
        private void OnDispose()
        {
            // Detaches the handlers attached in the constructor.
            this.m_xmlExport.Click -= new EventHandler(OnExportToXmlFile);
            this.m_xmlImport.Click -= new EventHandler(OnImportFromXmlFile);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                try
                {
                    this.OnDispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            else
                base.Dispose(false);
        }

        /// <summary>
        /// Menu Item : xml export
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">EventArgs</param>
        private void OnExportToXmlFile(object sender, EventArgs e)
        {
            // Does nothing when no settings dialog exists. Otherwise the export routine is chosen
            // by whether the variable view's status is visible.
            if (SettingDlg.Instance != null)
            {
                if (SettingDlg.Instance.VariableView.Status.Visible)
                {
                    SettingDlg.Instance.VariableView.ExportGvToXmlFile();
                }
                else
                {
                    SettingDlg.Instance.VariableView.ExportGvToXmlFileEx();
                }
            }
        }

        /// <summary>
        /// Menu Item : xml import
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">EventArgs</param>
        private void OnImportFromXmlFile(object sender, EventArgs e)
        {
            // Does nothing when no settings dialog exists.
            if( SettingDlg.Instance != null ) 
            {
                SettingDlg.Instance.VariableView.ImportGvFromXmlFile();
            }
        }
    }
}
