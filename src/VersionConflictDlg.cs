/*
 * Builds a small modal warning dialog that shows the localized TXT_DifferentToolVersion message
 * beside a system warning icon and answers Yes, Yes to All, No or Cancel. Each button only sets
 * DialogResult. Yes to All also sets a flag and then returns Yes, so callers can tell the two Yes
 * answers apart only by reading YesToAll after ShowDialog returns. The window title reuses the
 * FORM_Import string of the import dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Bentley.MicroStation.WinForms;

namespace Bentley.APModeling.Info
{
	/// <summary>
	/// Summary description for VersionConflictDlg.
	/// </summary>
	internal class VersionConflictDlg : Adapter
	{
		/// <summary>
		/// Starts false in the constructor and is set only by Yes to All; nothing clears it, so
		/// once set it stays true for the life of the instance.
		/// </summary>
		bool m_yesToAll;

		// Common controls
		Button m_btnCancel;
		Button m_btnYes;
        Button m_btnYesToAll;
        Button m_btnNo;
        Label m_labWarning;
		PictureBox m_pboxWarning;

		# region Private Methods: buttons event handler
		private void OnYesClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Yes;
		}

        /// <summary>
        /// Returns the same DialogResult.Yes as the Yes button; only m_yesToAll differs.
        /// </summary>
        private void OnYesToAllClick(object sender, EventArgs e)
        {
            m_yesToAll = true;
            DialogResult = DialogResult.Yes;
        }

		private void OnCancelClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

        private void OnNoClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.No;
        }

		#endregion

		public VersionConflictDlg()
		{
			m_yesToAll = false;

			// Controls creating...
            m_btnYes = new System.Windows.Forms.Button();
            m_btnYesToAll = new System.Windows.Forms.Button();
            m_btnCancel = new System.Windows.Forms.Button();
            m_btnNo = new System.Windows.Forms.Button();
			m_pboxWarning = new System.Windows.Forms.PictureBox();
            m_labWarning = new System.Windows.Forms.Label();	

			// 
			// m_btnYes
			// 
			m_btnYes.Location = new System.Drawing.Point(12, 50);
			m_btnYes.Name = "button_Yes";
			m_btnYes.Size = new System.Drawing.Size(75, 23);
			m_btnYes.TabIndex = 1;
			m_btnYes.Text = APModelingInfoApp.Instance.GetLocalizedString("BUTTON_Yes");
			m_btnYes.UseVisualStyleBackColor = true;
			m_btnYes.Click +=new EventHandler(OnYesClick);
            
			// 
			// m_btnCancel
			// 
			m_btnCancel.Location = new System.Drawing.Point(255, 50);
			m_btnCancel.Name = "button_Cancel";
			m_btnCancel.Size = new System.Drawing.Size(75, 23);
			m_btnCancel.TabIndex = 4;
			m_btnCancel.Text = APModelingInfoApp.Instance.GetLocalizedString("BUTTON_Cancel");
			m_btnCancel.UseVisualStyleBackColor = true;
			m_btnCancel.Click +=new EventHandler(OnCancelClick);

			// 
			// m_btnYesToAll
			// 
			m_btnYesToAll.Location = new System.Drawing.Point(93, 50);
			m_btnYesToAll.Name = "button_YesToAll";
			m_btnYesToAll.Size = new System.Drawing.Size(75, 23);
			m_btnYesToAll.TabIndex = 2;
			m_btnYesToAll.Text = APModelingInfoApp.Instance.GetLocalizedString("BUTTON_YesToAll");
			m_btnYesToAll.UseVisualStyleBackColor = true;
			m_btnYesToAll.Click +=new EventHandler(OnYesToAllClick);

			// 
			// m_btnNo
			// 
			m_btnNo.Location = new System.Drawing.Point(174, 50);
			m_btnNo.Name = "button_No";
			m_btnNo.Size = new System.Drawing.Size(75, 23);
			m_btnNo.TabIndex = 3;
			m_btnNo.Text = APModelingInfoApp.Instance.GetLocalizedString("BUTTON_No");
			m_btnNo.UseVisualStyleBackColor = true;
			m_btnNo.Click +=new EventHandler(OnNoClick);

            // 
            // m_pboxWarning
            // 
            m_pboxWarning.Image = (System.Drawing.Image)SystemIcons.Warning.ToBitmap();
            m_pboxWarning.Location = new System.Drawing.Point(12, 12);
            m_pboxWarning.Name = "WarningPic";
            m_pboxWarning.Size = new System.Drawing.Size(32, 32);
            m_pboxWarning.TabIndex = 5;
            m_pboxWarning.TabStop = false;

			// 
			// m_labWarning
			// 
			m_labWarning.Location = new System.Drawing.Point(50, 12);
			m_labWarning.Name = "SavePath";
			m_labWarning.Size = new System.Drawing.Size(280, 32);
			m_labWarning.TabIndex = 6;
			m_labWarning.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_DifferentToolVersion");
            
			// 
			// VersionConflictDlg
			// 
			ClientSize = new System.Drawing.Size(343, 82);
			Controls.Add(m_btnCancel);
            Controls.Add(m_btnYes);
            Controls.Add(m_btnYesToAll);
            Controls.Add(m_btnNo);
			Controls.Add(m_labWarning);
			Controls.Add(m_pboxWarning);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "VersionConflictDlg";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Text = APModelingInfoApp.Instance.GetLocalizedString("FORM_Import");
			// Enter answers Yes, not Yes to All, and Escape answers Cancel.
			AcceptButton = m_btnYes;
			CancelButton = m_btnCancel;
			ResumeLayout(false);
			PerformLayout();
		}

		#region Public Properties
        /// <summary>
        /// Read-only, and meaningful once ShowDialog has returned Yes.
        /// </summary>
        public bool YesToAll
		{
			get 
            { 
				return m_yesToAll; 
			} 
		}

		#endregion
    }
}
