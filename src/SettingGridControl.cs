using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Bentley.APModeling.Controls;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// 設定項目表示コントロール
    /// </summary>
    internal class SettingGridControl : UserControl
    {
        /// <summary>
        /// コントロールの初期化
        /// </summary>
        private void InitializeComponent()
        {
            this.m_dataGridView = new System.Windows.Forms.DataGridView();
            this.m_itemNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_item = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_type = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_increment = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_separator = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_minimum = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_maximum = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_list = new Bentley.APModeling.Controls.DataGridViewCollectionEditColumn();
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // m_dataGridView
            // 
            this.m_dataGridView.AllowUserToAddRows = false;
            this.m_dataGridView.AllowUserToResizeRows = false;
            this.m_dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.m_itemNo,
            this.m_item,
            this.m_type,
            this.m_minimum,
            this.m_maximum,
            this.m_increment,
            this.m_separator,
            this.m_list});
            this.m_dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_dataGridView.Location = new System.Drawing.Point(0, 0);
            this.m_dataGridView.MultiSelect = false;
            this.m_dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.m_dataGridView.Name = "DataGridView";
            this.m_dataGridView.RowHeadersVisible = false;
            this.m_dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.m_dataGridView.Size = new System.Drawing.Size(400, 240);
            this.m_dataGridView.TabIndex = 1;
            // 
            // m_itemNo
            // 
            this.m_itemNo.HeaderText = APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_No");
            this.m_itemNo.Name = "No";
            this.m_itemNo.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.m_itemNo.Width = 30;
            // 
            // m_item
            // 
            this.m_item.HeaderText = APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Item");
            this.m_item.Name = "Item";
            this.m_item.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.m_item.Width = 100;
            // 
            // m_type
            // 
            this.m_type.HeaderText = APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Type");
            this.m_type.Name = "Type";
            this.m_type.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.m_type.Width = 80;
            // 
            // m_increment
            // 
            this.m_increment.HeaderText = APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Increment");
            this.m_increment.Name = "Increment";
            this.m_increment.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.m_increment.Width = 80;
            // 
            // m_minimum
            // 
            this.m_minimum.HeaderText = APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Minimum");
            this.m_minimum.Name = "Minimum";
            this.m_minimum.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.m_minimum.Width = 80;
            // 
            // m_maximum
            // 
            this.m_maximum.HeaderText = APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Maximum");
            this.m_maximum.Name = "Maximum";
            this.m_maximum.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.m_maximum.Width = 80;
            // 
            // m_separator
            // 
            this.m_separator.HeaderText = "";
            this.m_separator.Name = "Separator";
            this.m_separator.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.m_separator.MinimumWidth = 2;
            this.m_separator.Width = 2;
            this.m_separator.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // m_list
            // 
            this.m_list.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.m_list.HeaderText = APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_List");
            this.m_list.MinimumWidth = 50;
            this.m_list.Name = "List";
            this.m_list.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // SettingGridControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_dataGridView);
            this.Name = "SettingGridControl";
            this.Size = new System.Drawing.Size(400, 240);
            this.Dock = DockStyle.Fill;
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SettingGridControl()
        {
            // Set only once InitializeComponent has returned.
            bool created = false;
            try
            {
                InitializeComponent();
                created = true;
            }
            finally
            {
                // コンストラクタ例外時、Disposeを呼び出さないとハンドル解放が行われないため
                if (!created)
                    Dispose(true);
            }
        }

        #region プロパティ

        /// <summary>
        /// DataGridViewを取得する。
        /// </summary>
        public DataGridView DataGridView
        {
            // Created by InitializeComponent, so it exists once the constructor returns.
            get { return m_dataGridView; }
        }

        #endregion

        #region 内部メンバ

        private System.Windows.Forms.DataGridView m_dataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn m_itemNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn m_item;
        private System.Windows.Forms.DataGridViewTextBoxColumn m_type;
        private System.Windows.Forms.DataGridViewTextBoxColumn m_increment;
        /// <summary>
        /// Column order on screen is No, Item, Type, Minimum, Maximum, Increment, separator, List,
        /// as AddRange sets it, not the order of these fields.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn m_minimum;
        private System.Windows.Forms.DataGridViewTextBoxColumn m_maximum;
        /// <summary>
        /// A 2-pixel, non-resizable column between the fixed-width columns and List, which fills
        /// the rest.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn m_separator;
        private DataGridViewCollectionEditColumn m_list;
        #endregion
    }
}
