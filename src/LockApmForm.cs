/*
 * Shows a small tool window with three check boxes for what the lock tool affects: the selected
 * element, its children and its parents. The boxes start from the stored user preferences, and any
 * change writes all three back at once. The read-only properties report the boxes' current state.
 */
using System;
using System.Windows.Forms;

namespace Bentley.APModeling.Info
{
    // the settings of the lock tool: what it locks or unlocks besides the picked element
    internal sealed class LockApmForm : Form
    {
        private readonly CheckBox m_selected = new CheckBox();
        private readonly CheckBox m_children = new CheckBox();
        private readonly CheckBox m_parents = new CheckBox();

        public LockApmForm()
        {
            // The initial check states come from the stored lock preferences.
            ApmUserPref.LockApm userPref = APModelingInfoApp.Instance.UserPref.lockApm;
            Text = APModelingInfoApp.Instance.GetLocalizedString("FORM_LockApm");
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(200, 84);
            // Rows sit 26 pixels apart from y = 6, at 6, 32 and 58; at 22 pixels high, the last
            // ends at 80, inside the 84-pixel client height.
            AddCheckBox(m_selected, "TXT_LockApm_Selected", userPref.isSelectedChecked, 0);
            AddCheckBox(m_children, "TXT_LockApm_Children", userPref.isChildrenChecked, 1);
            AddCheckBox(m_parents, "TXT_LockApm_Parents", userPref.isParentsChecked, 2);
        }

        private void AddCheckBox(CheckBox box, string key, bool isChecked, int row)
        {
            box.Text = APModelingInfoApp.Instance.GetLocalizedString(key);
            // Checked is set before the handler is attached, so loading the initial state writes
            // nothing back.
            box.Checked = isChecked;
            box.SetBounds(12, 6 + row * 26, 180, 22);
            box.CheckedChanged += OnCheckedChanged;
            Controls.Add(box);
        }

        // the choice stays for the next use of the tool
        private void OnCheckedChanged(object sender, EventArgs e)
        {
            // Whichever box changed, all three states are copied into the preferences.
            ApmUserPref.LockApm userPref = APModelingInfoApp.Instance.UserPref.lockApm;
            userPref.isSelectedChecked = m_selected.Checked;
            userPref.isChildrenChecked = m_children.Checked;
            userPref.isParentsChecked = m_parents.Checked;
        }

        /// <summary>
        /// These read the live box state, not the stored preferences.
        /// </summary>
        public bool IsSelectedChecked { get { return m_selected.Checked; } }
        public bool IsChildrenChecked { get { return m_children.Checked; } }
        public bool IsParentsChecked { get { return m_parents.Checked; } }
    }
}
