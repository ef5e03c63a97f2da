/*
 * Builds a fixed-size modal dialog that asks for a file to import and one of three import modes,
 * and reports them through the FileName and ImportMode properties. The caller passes an open-file
 * filter to the constructor, and the Browse button uses it to show a file picker whose chosen path
 * goes into a read-only text box. OK and Cancel only set DialogResult, so the caller reads
 * FileName and ImportMode after ShowDialog returns. Every caption comes from
 * APModelingInfoApp.Instance.GetLocalizedString, so those strings must be available before the
 * dialog is constructed.
 */
using System;
using System.Windows.Forms;

using Bentley.MicroStation.WinForms;
using Bentley.Ustn.APM;
using MSD = Bentley.Interop.MicroStationDGN;

namespace Bentley.APModeling.Info
{
	/// <summary>
	/// Summary description for ImportDlg.
	/// </summary>
	internal class ImportDlg : Adapter
	{
		// Setting controls
		RadioButton m_rbtnAppend;
		RadioButton m_rbtnCover;
		RadioButton m_rbtnKeep;

		// Common controls
		Button m_btnCancel;
		Button m_btnOK;
		Button m_btnBrowse;
		Label m_labSavePath;
		/// <summary>
		/// Read-only, so a path only gets in through the Browse button or the FileName setter.
		/// </summary>
		TextBox m_txtFilePath;

		# region Private Methods: buttons event handler
		/// <summary>
		/// Assigning DialogResult ends a modal ShowDialog call with OK; FileName may still be empty
		/// at this point if nothing was browsed or set.
		/// </summary>
		private void OnOKClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		private void OnCancelClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Assigned at the end of the constructor from its filter argument and read only when
		/// Browse opens the picker.
		/// </summary>
		string m_fileFilter;
		private void OnBrowseClick(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = m_fileFilter;
			// Puts the process's current directory back after the picker closes, so browsing does
			// not change it for the rest of the application.
			dlg.RestoreDirectory = true;

			// Only an OK result replaces the path; cancelling the picker keeps whatever path was
			// shown before.
			if(DialogResult.OK == dlg.ShowDialog(this))
			{
				m_txtFilePath.Text = dlg.FileName;
			}
			// A new picker is created on every click, so each one is released here after use.
			dlg.Dispose();
		}
		#endregion

		public ImportDlg(string filter)
		{

			// Controls creating...
			m_labSavePath = new System.Windows.Forms.Label();
			m_txtFilePath = new System.Windows.Forms.TextBox();
			m_rbtnKeep = new System.Windows.Forms.RadioButton();
			m_rbtnCover = new System.Windows.Forms.RadioButton();
			m_rbtnAppend = new System.Windows.Forms.RadioButton();
			m_btnOK = new System.Windows.Forms.Button();
			m_btnCancel = new System.Windows.Forms.Button();
			m_btnBrowse = new System.Windows.Forms.Button();	

			// Layout is suspended while the controls are configured and resumed once all are
			// added, so the form lays out a single time.
			SuspendLayout();
			//
			// m_labSavePath
			// 
			m_labSavePath.AutoSize = true;
			m_labSavePath.Location = new System.Drawing.Point(12, 16);
			m_labSavePath.Name = "SavePath";
			m_labSavePath.Size = new System.Drawing.Size(54, 13);
			m_labSavePath.TabIndex = 5;
			m_labSavePath.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_SavePath_label");
			
			//
			// m_txtFilePath
			// 
			m_txtFilePath.Location = new System.Drawing.Point(72, 12);
			m_txtFilePath.Name = "FolderPath";
			m_txtFilePath.ReadOnly = true;
			m_txtFilePath.Size = new System.Drawing.Size(165, 20);
			m_txtFilePath.TabIndex = 3;
			
			//
			// m_btnBrowse
			// 
			m_btnBrowse.Location = new System.Drawing.Point(243, 10);
			m_btnBrowse.Name = "button_Browse";
			m_btnBrowse.Size = new System.Drawing.Size(62, 23);
			m_btnBrowse.TabIndex = 4;
			m_btnBrowse.Text = APModelingInfoApp.Instance.GetLocalizedString("BUTTON_Browse");
			m_btnBrowse.UseVisualStyleBackColor = true;
			m_btnBrowse.Click +=new EventHandler(OnBrowseClick);

			//
			// m_rbtnKeep
			// 
			m_rbtnKeep.AutoSize = true;
			// The three mode buttons stack at y 38, 61 and 84, 23 pixels apart, and share the form
			// as parent, which makes them one radio group.
			m_rbtnKeep.Location = new System.Drawing.Point(12, 38);
			m_rbtnKeep.Name = "ImportKeep";
			m_rbtnKeep.Size = new System.Drawing.Size(110, 17);
			m_rbtnKeep.TabIndex = 3;
			m_rbtnKeep.TabStop = true;
			m_rbtnKeep.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_Import_Keep");
			m_rbtnKeep.UseVisualStyleBackColor = true;

			//
			// m_rbtnCover
			// 
			m_rbtnCover.AutoSize = true;
			m_rbtnCover.Location = new System.Drawing.Point(12, 61);
			m_rbtnCover.Name = "ImportKeep";
			m_rbtnCover.Size = new System.Drawing.Size(122, 17);
			m_rbtnCover.TabIndex = 4;
			m_rbtnCover.TabStop = true;
			m_rbtnCover.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_Import_Overwrite");
			m_rbtnCover.UseVisualStyleBackColor = true;

			//
			// m_rbtnAppend
			// 
			m_rbtnAppend.AutoSize = true;
			m_rbtnAppend.Location = new System.Drawing.Point(12, 84);
			m_rbtnAppend.Name = "ImportAppend";
			m_rbtnAppend.Size = new System.Drawing.Size(174, 17);
			m_rbtnAppend.TabIndex = 5;
			m_rbtnAppend.TabStop = true;
			m_rbtnAppend.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_Import_Merge");
			m_rbtnAppend.UseVisualStyleBackColor = true;

			//
			// m_btnOK
			// 
			m_btnOK.Location = new System.Drawing.Point(12, 107);
			m_btnOK.Name = "button_OK";
			m_btnOK.Size = new System.Drawing.Size(75, 23);
			m_btnOK.TabIndex = 1;
			m_btnOK.Text = APModelingInfoApp.Instance.GetLocalizedString("BUTTON_OK");
			m_btnOK.UseVisualStyleBackColor = true;
			m_btnOK.Click +=new EventHandler(OnOKClick);

			//
			// m_btnCancel
			// 
			m_btnCancel.Location = new System.Drawing.Point(230, 107);
			m_btnCancel.Name = "button_Cancel";
			m_btnCancel.Size = new System.Drawing.Size(75, 23);
			m_btnCancel.TabIndex = 2;
			m_btnCancel.Text = APModelingInfoApp.Instance.GetLocalizedString("BUTTON_Cancel");
			m_btnCancel.UseVisualStyleBackColor = true;
			m_btnCancel.Click +=new EventHandler(OnCancelClick);
            
			//
			// ImportDlg
			// 
			ClientSize = new System.Drawing.Size(318, 139);
			Controls.Add(m_labSavePath);
			Controls.Add(m_txtFilePath);
			Controls.Add(m_rbtnAppend);
			Controls.Add(m_rbtnCover);
			Controls.Add(m_rbtnKeep);
			Controls.Add(m_btnOK);
			Controls.Add(m_btnCancel);
			Controls.Add(m_btnBrowse);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ImportDlg";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Text = APModelingInfoApp.Instance.GetLocalizedString("FORM_Import");
			// Enter triggers OK and Escape triggers Cancel through these two properties.
			AcceptButton = m_btnOK;
			CancelButton = m_btnCancel;
			ResumeLayout(false);
			PerformLayout();
			
			m_fileFilter = filter;
		}

		#region Public Properties
		/// <summary>
		/// The getter tests Keep first, then Cover, and otherwise answers Merge, so Merge is also
		/// returned when no button is checked.
		/// </summary>
		public DataImportMode ImportMode
		{
			get 
            {
                return m_rbtnKeep.Checked
                    ? DataImportMode.Keep
                    : (m_rbtnCover.Checked
                    ? DataImportMode.Cover
                    : DataImportMode.Merge);
            } 
			set 
			{ 
				// Any value other than Keep or Cover selects the Append button, which the getter
				// reports as Merge; all three states are set explicitly rather than left to
				// radio-button auto-unchecking.
				if(DataImportMode.Keep == value)
				{
					m_rbtnKeep.Checked = true;
					m_rbtnCover.Checked = false;
					m_rbtnAppend.Checked = false;
				}
				else if(DataImportMode.Cover == value)
				{
					m_rbtnKeep.Checked = false;
					m_rbtnCover.Checked = true;
					m_rbtnAppend.Checked = false;
				}
				else
				{
					m_rbtnKeep.Checked = false;
					m_rbtnCover.Checked = false;
					m_rbtnAppend.Checked = true;
				}
			}
		}

		/// <summary>
		/// Backed directly by the read-only text box, so setting it pre-fills the path the user
		/// sees, and Browse can later overwrite it.
		/// </summary>
		public string FileName
		{
			get { return m_txtFilePath.Text; }
			set { m_txtFilePath.Text = value; }
		}
		#endregion

		#region IDispose
		
		/// <summary>
		/// Adds no cleanup of its own; disposal is left entirely to the base class.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose ( disposing );
		}
		#endregion
    }
}
