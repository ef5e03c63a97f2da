/*
 * Shows the child items of one selected tool node as grid rows, one row per child, and writes user
 * edits of the increment, minimum, maximum and value-list columns back into each item's tag.
 * AfterTreeViewSelect stores the node's tag and calls Reload, which rebuilds all rows in child
 * order so that a row index matches the child index that deletion relies on. An edit flows from
 * OnCellBeginEdit, which records the old value, through OnCellEndEdit to UpdateValue and the Save
 * helpers, and then the cell text is rewritten from the tag. Values are parsed and formatted
 * against a shared model reference that Refresh can replace. A right click switches the grid into
 * full-row mode, which the context menu needs before it can delete a row.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


using Bentley.Ustn.Relationship;
using Bentley.APModeling.Controls;
using Bentley.Internal.MicroStation;

namespace Bentley.APModeling.Info
{
    #region Class : ToolSettingGrid
    internal partial class ToolSettingGrid : SettingGridControl
    {
        #region - Fields -
        //Other fields
        private bool m_fullRowSelecMode = false;			//若为真则右击对应行将被选中。
        /// <summary>
        /// Index of the row to select again after the next Reload; Clear sets it from the first
        /// selected row, and -1 means none.
        /// </summary>
        private int m_currentRow = -1;
        /// <summary>
        /// Cell value captured when an edit starts; UpdateValue compares the edited value against
        /// it to decide whether anything changed.
        /// </summary>
        private object m_beforeEditingValue;

        private ToolNodeTag m_workingToolTag = null;		//当前处于工作状态的工具节点

        //Displayed ModelReference
        private ModelReference m_currentModelRef = null;	//当前显示的 ModelReference

        //菜单相关fields
        private ContextMenuStrip m_contextMenuStrip;
        private ToolStripMenuItem m_menuItemDelete;

        /// <summary>
        /// Column positions found by header text in Localize. A column whose header is not found
        /// keeps its old value, which is 0 for a field never set, and once one lookup fails the
        /// later ones in the chain are not tried.
        /// </summary>
        private int m_noColumnNo;
        private int m_itemColumnNo;
        private int m_typeColumnNo;
        private int m_incrementColumnNo;
        private int m_minColumnNo;
        private int m_maxColumnNo;
        private int m_listColumnNo;

        #endregion

        #region - Constructor -

        public ToolSettingGrid()
        {
            // Values are parsed and formatted against the active model until Refresh passes
            // another one.
            m_currentModelRef = ModelReference.Active;
            // Must run before any row is loaded, because the Load and Save helpers and
            // OnCellEndEdit index cells through the column fields it fills.
            Localize();
            this.DataGridView.CellMouseDown += new DataGridViewCellMouseEventHandler(OnCellMouseDown);
            // Both CellBeginEdit handlers run in the order they were added, so the check that may
            // cancel the edit runs before the old value is recorded.
            this.DataGridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(OnCellBeginEditCheck);
            this.DataGridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(OnCellBeginEdit);
            this.DataGridView.CellEndEdit += new DataGridViewCellEventHandler(OnCellEndEdit);
            this.DataGridView.UserDeletingRow += new DataGridViewRowCancelEventHandler(OnUserDeletingRow);

            //the menu of a row that a right click selects
            m_contextMenuStrip = new ContextMenuStrip();
            m_menuItemDelete = new ToolStripMenuItem();
            m_menuItemDelete.Name = "toolStripMenuItemDelete";
            m_menuItemDelete.Text = APModelingInfoApp.Instance.GetLocalizedString("CMENU_Delete");
            m_menuItemDelete.Click += new EventHandler(OnMenuItemDeleteClick);
            m_contextMenuStrip.Items.Add(m_menuItemDelete);
            // Opening is checked so that the menu appears only after a right click has selected a
            // whole row.
            m_contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(OnContextMenuOpening);
            this.DataGridView.ContextMenuStrip = m_contextMenuStrip;
        }

        #endregion

        #region - Destructor -

        private void ReleaseResources()
        {
            // Each -= builds a new delegate, which still removes the handler because delegates
            // compare equal by target and method.
            this.DataGridView.CellMouseDown -= new DataGridViewCellMouseEventHandler(OnCellMouseDown);
            this.DataGridView.CellBeginEdit -= new DataGridViewCellCancelEventHandler(OnCellBeginEdit);
            this.DataGridView.CellEndEdit -= new DataGridViewCellEventHandler(OnCellEndEdit);
            this.DataGridView.UserDeletingRow -= new DataGridViewRowCancelEventHandler(OnUserDeletingRow);
            m_contextMenuStrip.Dispose();
        }

        protected override void Dispose(bool bb)
        {
            // Handlers are removed and the menu is disposed only on explicit disposal; the finally
            // makes the base disposal run even if that release throws.
            if (bb)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(bb);
                }
            }
            else
                base.Dispose(bb);
        }
        #endregion

        #region - Other private functions -

        /// <summary>
        /// Linear search on header text that returns the first matching column. It leaves colNo
        /// untouched when nothing matches, so callers pre-set it (LoadDoubleValue uses -1).
        /// </summary>
        private bool GetColumnIndex(string name, ref int colNo)
        {
            for (int i = 0; i < DataGridView.Columns.Count; i++)
            {
                if (name == DataGridView.Columns[i].HeaderText)
                {
                    colNo = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up every column by its localized header. The &amp;&amp; chain stops at the first
        /// header not found, and the headers are written back only when all seven are found.
        /// </summary>
        private void Localize()
        {
            if (GetColumnIndex(APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_No"), ref m_noColumnNo)
               && GetColumnIndex(APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Item"), ref m_itemColumnNo)
               && GetColumnIndex(APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Type"), ref m_typeColumnNo)
               && GetColumnIndex(APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Increment"), ref m_incrementColumnNo)
               && GetColumnIndex(APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Minimum"), ref m_minColumnNo)
               && GetColumnIndex(APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Maximum"), ref m_maxColumnNo)
               && GetColumnIndex(APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_List"), ref m_listColumnNo))
            {
                DataGridView.Columns[m_noColumnNo].HeaderText = APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_No");
                DataGridView.Columns[m_itemColumnNo].HeaderText = APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Item");
                DataGridView.Columns[m_typeColumnNo].HeaderText = APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Type");
                DataGridView.Columns[m_incrementColumnNo].HeaderText = APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Increment");
                DataGridView.Columns[m_minColumnNo].HeaderText = APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Minimum");
                DataGridView.Columns[m_maxColumnNo].HeaderText = APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Maximum");
                DataGridView.Columns[m_listColumnNo].HeaderText = APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_List");
            }
        }

        private void LoadNo(ItemNodeTag tag, DataGridViewRow row)
        {
            SetEnabled(row.Cells[m_noColumnNo], false);
            // Numbering is 1-based from the row's position, so the first row shows 1. The cell is
            // made read-only first.
            row.Cells[m_noColumnNo].Value = row.Cells[m_noColumnNo].RowIndex + 1;
        }

        private void LoadName(ItemNodeTag tag, DataGridViewRow row)
        {
            SetEnabled(row.Cells[m_itemColumnNo], false);
            row.Cells[m_itemColumnNo].Value = tag.Name;
        }

        private void LoadPropertyType(ItemNodeTag tag, DataGridViewRow row)
        {
            // The type column shows a localized label and, like the number and name columns,
            // cannot be edited.
            SetEnabled(row.Cells[m_typeColumnNo], false);
            row.Cells[m_typeColumnNo].Value = VarTypeToString(tag.VarType);
        }

        /// <summary>
        /// Parses the cell text with the item's type and the current model reference and stores the
        /// result in the field that matches the column: increment to Modulus, minimum to MinValue,
        /// maximum to MaxValue. An empty (null) cell clears that field instead. Any other column
        /// index changes nothing, and the result is always true.
        /// </summary>
        private bool SaveDoubleValue(ItemNodeTag tag, DataGridViewRow row, int columnIndex)
        {
            if(null != row.Cells[columnIndex].Value)
            {
                // The cast requires a string or null in the cell; a value of another type would
                // throw InvalidCastException.
                object val = StringFormatter.ValueFromString((string)row.Cells[columnIndex].Value, tag.VarType, m_currentModelRef);

                if(m_incrementColumnNo == columnIndex)
                {
                    tag.Modulus = val;
                }
                else if(m_minColumnNo == columnIndex)
                {
                    tag.MinValue = val;
                }
                else if(m_maxColumnNo == columnIndex)
                {
                    tag.MaxValue = val;
                }
            }
            else
            {
                //删除所设定的值。
                if(m_incrementColumnNo == columnIndex)
                {
                    tag.Modulus = null;
                }
                else if(m_minColumnNo == columnIndex)
                {
                    tag.MinValue = null;
                }
                else if(m_maxColumnNo == columnIndex)
                {
                    tag.MaxValue = null;
                }
            }

            return true;
        }

        /// <summary>
        /// Finds the column by its localized header, then picks the tag field by comparing the same
        /// name against the three localized headers. A name that matches neither a column nor one
        /// of the three leaves the row unchanged.
        /// </summary>
        private void LoadDoubleValue(ItemNodeTag tag, DataGridViewRow row, string name)
        {
            int column = -1;
            if (GetColumnIndex(name, ref column))
            {
                if (APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Increment") == name)
                {
                    row.Cells[column].Value = ValueToString(tag.Modulus, tag.VarType);
                }
                else if (APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Minimum") == name)
                {
                    row.Cells[column].Value = ValueToString(tag.MinValue, tag.VarType);
                }
                else if (APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Maximum") == name)
                {
                    row.Cells[column].Value = ValueToString(tag.MaxValue, tag.VarType);
                }
            }
        }


        /// <summary>
        /// Rebuilds the item's allowed values from the list cell. Values are cleared first, so a
        /// null cell leaves an empty list.
        /// </summary>
        private bool SaveValueList(ItemNodeTag tag, DataGridViewRow row)
        {
            tag.Values.Clear();

            string valuesStr = (string)row.Cells[m_listColumnNo].Value;
            if (null != valuesStr)
            {
                string[] strTable = ComboStringCollectionEditor.GetItemsFromValueList(valuesStr, ", ;");//逗号、空格和分号

                for (int i = 0; i < strTable.Length; i++)
                {
                    // Each piece is trimmed and parsed by the item's type. Pieces whose parse
                    // gives null are left out, so the list can hold fewer values than the text had
                    // pieces.
                    object tempVal = StringFormatter.ValueFromString(strTable[i].Trim(), tag.VarType, m_currentModelRef);
                    if (null != tempVal)
                    {
                        tag.Values.Add(tempVal);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Joins the item's values with ", " into the list cell. INT32 values are written with
        /// plain ToString; other types go through ValueToString, which uses the model reference and
        /// trims zeros for doubles and distances.
        /// </summary>
        private void LoadValueList(ItemNodeTag tag, DataGridViewRow row)
        {
            if (MSVariant.VARTYPE.MSVar_INT32 == tag.VarType)
            {
                string[] yestr = new string[tag.Values.Count];
                for (int i = 0; i < tag.Values.Count; i++)
                {
                    yestr[i] = tag.Values[i].ToString();
                }
                row.Cells[m_listColumnNo].Value = ComboStringCollectionEditor.SetItemsToValueList(yestr, ", ");
            }
            else
            {
                string[] strTable = new string[tag.Values.Count];
                for (int i = 0; i < tag.Values.Count; i++)
                {
                    strTable[i] = ValueToString(tag.Values[i], tag.VarType);
                }
                row.Cells[m_listColumnNo].Value = ComboStringCollectionEditor.SetItemsToValueList(strTable, ", ");
            }
        }

        /// <summary>
        /// Uses the same lookup and field choice as LoadDoubleValue; Refresh calls it to re-format
        /// existing cells after the model reference changes.
        /// </summary>
        private void RefreshDoubleValue(ItemNodeTag tag, DataGridViewRow row, string name)
        {
            int column = -1;
            if (GetColumnIndex(name, ref column))
            {
                if (APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Increment") == name)
                {
                    string str = ValueToString(tag.Modulus, tag.VarType);
                    row.Cells[column].Value = str;
                }
                else if (APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Minimum") == name)
                {
                    string str = ValueToString(tag.MinValue, tag.VarType);
                    row.Cells[column].Value = str;
                }
                else if (APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Maximum") == name)
                {
                    string str = ValueToString(tag.MaxValue, tag.VarType);
                    row.Cells[column].Value = str;
                }
            }
        }

        /// <summary>
        /// Re-formats the list cell for the current model reference. INT32 lists are skipped
        /// because LoadValueList wrote them without the model reference, and a null Values leaves
        /// the cell as it is.
        /// </summary>
        private void RefreshValueList(ItemNodeTag tag, DataGridViewRow row)
        {
            if (MSVariant.VARTYPE.MSVar_INT32 != tag.VarType && null != tag.Values)
            {
                string[] strTable = new string[tag.Values.Count];
                for (int i = 0; i < tag.Values.Count; i++)
                {
                    strTable[i] = ValueToString(tag.Values[i], tag.VarType);
                }
                row.Cells[m_listColumnNo].Value = ComboStringCollectionEditor.SetItemsToValueList(strTable, ", ");
            }
        }

        /// <summary>
        /// Maps the item type to a localized label for the type column; any type not listed gives
        /// an empty string.
        /// </summary>
        private string VarTypeToString(MSVariant.VARTYPE type)
        {
            switch (type)
            {
                case MSVariant.VARTYPE.MSVar_BOOLEAN:
                    return APModelingInfoApp.Instance.GetLocalizedString("TXT_VarType_Boolean");
                case MSVariant.VARTYPE.MSVar_INT32:
                    return APModelingInfoApp.Instance.GetLocalizedString("TXT_VarType_Int32");
                case MSVariant.VARTYPE.MSVar_DOUBLE:
                    return APModelingInfoApp.Instance.GetLocalizedString("TXT_VarType_Double");
                case MSVariant.VARTYPE.MSVar_DISTANCE:
                    return APModelingInfoApp.Instance.GetLocalizedString("TXT_VarType_Distance");
                case MSVariant.VARTYPE.MSVar_ANGLE:
                    return APModelingInfoApp.Instance.GetLocalizedString("TXT_VarType_Angle");
                case MSVariant.VARTYPE.MSVar_STRING:
                    return APModelingInfoApp.Instance.GetLocalizedString("TXT_VarType_String");
                case MSVariant.VARTYPE.MSVar_POINT:
                    return APModelingInfoApp.Instance.GetLocalizedString("TXT_VarType_Point");
                case MSVariant.VARTYPE.MSVar_VECTOR:
                    return APModelingInfoApp.Instance.GetLocalizedString("TXT_VarType_Vector");
                case MSVariant.VARTYPE.MSVar_RTMATRIX:
                    return APModelingInfoApp.Instance.GetLocalizedString("TXT_VarType_RotMatrix");
                case MSVariant.VARTYPE.MSVar_ELEMENTREF:
                    return APModelingInfoApp.Instance.GetLocalizedString("TXT_VarType_Element");
                case MSVariant.VARTYPE.MSVar_FILENAME:
                    return APModelingInfoApp.Instance.GetLocalizedString("TXT_VarType_FileName");
                case MSVariant.VARTYPE.MSVar_ARRAYSIZE:
                    return APModelingInfoApp.Instance.GetLocalizedString("TXT_VarType_ArraySize");
                case MSVariant.VARTYPE.MSVar_CELLDEF:
                    return APModelingInfoApp.Instance.GetLocalizedString("TXT_VarType_ParameterId");
                case MSVariant.VARTYPE.MSVar_SCRIPT:
                    return APModelingInfoApp.Instance.GetLocalizedString("TXT_VarType_Script");
                case MSVariant.VARTYPE.MSVar_BINARY:
                    return APModelingInfoApp.Instance.GetLocalizedString("TXT_VarType_Binary");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Formats through StringFormatter with the current model reference, then trims trailing
        /// zeros only for DOUBLE and DISTANCE, so other types keep the formatter's text.
        /// </summary>
        private string ValueToString(object value, MSVariant.VARTYPE type)
        {
            string tempStr = StringFormatter.ValueToString(value, type, m_currentModelRef);

            if ((MSVariant.VARTYPE.MSVar_DOUBLE == type) || (MSVariant.VARTYPE.MSVar_DISTANCE == type))
            {
                tempStr = RemoveRedundantZero(tempStr);
            }

            return tempStr;
        }

        /// <summary>
        /// Drops trailing zeros from the digit run after a decimal point, keeping the text before
        /// the point and any text after the digits. Example: "12.500m" gives intpart "12", decpart
        /// "500" and otherpart "m"; the last nonzero digit is at index 0, so decLen is 1 and the
        /// result is "12.5m". For "3.000" decLen stays 0 and the point is dropped too, giving "3".
        /// ".0" rebuilds as empty and becomes "0". Text without a point is returned unchanged.
        /// </summary>
        private string RemoveRedundantZero(string str)
        {
            int i, lendex, rightdex;
            lendex = 0;
            rightdex = str.Length - 1;
            string tempStr = string.Empty;
            string rebulidStr;

            string intpart, decpart, otherpart;

            bool isDouble = false;

            // lendex marks the point, and a later point moves lendex there. rightdex stays at the
            // last character when the digits run to the end of the text.
            for (i = 0; i < str.Length; i++)
            {
                if (str[i] == '.')
                {
                    lendex = i;
                    isDouble = true;
                    continue;
                }
                if (isDouble)
                {
                    // 0x30 to 0x39 are the characters '0' to '9'; the first other character after
                    // the point ends the fractional part.
                    if (str[i] < 0x30 || str[i] > 0x39)
                    {
                        rightdex = i - 1;
                        break;
                    }
                }
            }

            if (isDouble)
            {
                int decLen = 0;
                intpart = str.Substring(0, lendex);
                // decpart is the characters strictly between the point and rightdex+1, and
                // otherpart is everything after them, which may be empty.
                decpart = str.Substring(lendex + 1, rightdex - lendex);
                otherpart = str.Substring(rightdex + 1, str.Length - rightdex - 1);

                for (i = decpart.Length - 1; i >= 0; i--)
                {
                    if (decpart[i] != '0')
                    {
                        decLen = i + 1;
                        break;
                    }
                }
                tempStr = string.Empty;
                if (decLen != 0)
                {
                    tempStr = "." + decpart.Substring(0, decLen);
                }

                rebulidStr = intpart + tempStr + otherpart;
                if (0 == rebulidStr.Length)
                {
                    rebulidStr = "0";
                }

                return rebulidStr;
            }
            else
                return str;
        }
        #endregion

        #region - Event Handlers -

        /// <summary>
        /// Read-only cells get fixed gray selection colors so they do not light up like editable
        /// cells when selected; enabled cells take the row's default selection colors.
        /// </summary>
        private void SetSelectedCellColor(DataGridViewCell cell, bool enabled)
        {
            if (!enabled)
            {
                Color color = SystemColors.ControlLight;
                cell.Style.SelectionBackColor = color;
                color = SystemColors.ControlText;
                cell.Style.SelectionForeColor = color;
            }
            else
            {
                Color color = cell.OwningRow.DefaultCellStyle.SelectionBackColor;
                cell.Style.SelectionBackColor = color;
                color = cell.OwningRow.DefaultCellStyle.SelectionForeColor;
                cell.Style.SelectionForeColor = color;
            }
        }

        /// <summary>
        /// Switches the selection mode on each click on a data row; header clicks have RowIndex -1
        /// and are ignored.
        /// </summary>
        private void OnCellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                //处理选择模式时的特殊设定
                if (e.Button == MouseButtons.Right)
                {   //for row select mode
                    // A right click resets every cell to the row's selection colors so the whole
                    // row highlights evenly. It then moves to full-row mode and selects the
                    // clicked row, and this mode is what lets the context menu open.
                    DataGridView.Focus();
                    DataGridView.ClearSelection();
                    for (int i = 0; i < DataGridView.Rows.Count; i++)
                    {
                        for (int j = 0; j < DataGridView.Rows[i].Cells.Count; j++)
                        {
                            SetSelectedCellColor(DataGridView.Rows[i].Cells[j], true);
                        }
                    }
                    DataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                    m_fullRowSelecMode = true;
                    DataGridView.Rows[e.RowIndex].Selected = true;
                }
                else
                {   //for cell select mode
                    // Any other button returns to cell selection and gives read-only cells their
                    // gray selection colors again.
                    DataGridView.SelectionMode = DataGridViewSelectionMode.CellSelect;
                    m_fullRowSelecMode = false;
                    for (int i = 0; i < DataGridView.Rows.Count; i++)
                    {
                        for (int j = 0; j < DataGridView.Rows[i].Cells.Count; j++)
                        {
                            SetSelectedCellColor(DataGridView.Rows[i].Cells[j], !DataGridView.Rows[i].Cells[j].ReadOnly);
                        }
                    }
                }
            }
        }

        private void OnCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Reads from CurrentCell, the cell about to be edited. This runs after
            // OnCellBeginEditCheck and records the value even when that check has cancelled the
            // edit.
            m_beforeEditingValue = DataGridView.CurrentCell.Value;
        }

        /// <summary>
        /// Saves the edit through UpdateValue, then rewrites the cell from the tag so it shows the
        /// stored value in standard form. For example, "2.50" typed in a DOUBLE minimum cell shows
        /// as "2.5" if the parser reads it as 2.5, and list pieces that failed to parse disappear.
        /// When nothing was saved, because the value did not change or the model reference is not
        /// active, the text returns to what the tag holds.
        /// </summary>
        private void OnCellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            UpdateValue(DataGridView.Rows[e.RowIndex], e.ColumnIndex);
            // The row's Tag must be an ItemNodeTag; Reload sets one on every row it adds.
            ItemNodeTag tag = (ItemNodeTag)DataGridView.Rows[e.RowIndex].Tag;
            if (e.ColumnIndex == m_incrementColumnNo)
            {
                DataGridView.CurrentCell.Value = ValueToString(tag.Modulus, tag.VarType);
            }
            else if (e.ColumnIndex == m_minColumnNo)
            {
                DataGridView.CurrentCell.Value = ValueToString(tag.MinValue, tag.VarType);
            }
            else if (e.ColumnIndex == m_maxColumnNo)
            {
                DataGridView.CurrentCell.Value = ValueToString(tag.MaxValue, tag.VarType);
            }
            else if (e.ColumnIndex == m_listColumnNo)
            {
                string[] strTable = new string[tag.Values.Count];
                for (int i = 0; i < tag.Values.Count; i++)
                {
                    strTable[i] = ValueToString(tag.Values[i], tag.VarType);
                }
                DataGridView.CurrentCell.Value = ComboStringCollectionEditor.SetItemsToValueList(strTable, ", ");
            }
        }

        /// <summary>
        /// Asks for confirmation. On Yes the item is removed from the tool's children at the row's
        /// index, which matches because Reload adds one row per child in order, hidden rows
        /// included. On No the deletion is cancelled and the grid keeps the row.
        /// </summary>
        private void OnUserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            string MSG = APModelingInfoApp.Instance.GetLocalizedString("MSG_RowRemove");
            string CAPTION = APModelingInfoApp.Instance.GetLocalizedString("FORM_ConfirmDelete");

            if (DialogResult.Yes == MessageBox.Show(this, MSG, CAPTION, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
            {
                if (null != m_workingToolTag && null != e && null != e.Row)
                {
                    m_workingToolTag.Children.RemoveAt(e.Row.Index);
                }
            }
            else
            {
                e.Cancel = true;
            }
        }
        //no edit in a read-only cell, nor in a row still being loaded (EditOnEnter starts one as the row is added)
        private void OnCellBeginEditCheck(object sender, DataGridViewCellCancelEventArgs e)
        {
            e.Cancel = null == DataGridView.Rows[e.RowIndex].Tag || DataGridView[e.ColumnIndex, e.RowIndex].ReadOnly;
        }

        /// <summary>
        /// The menu opens only in full-row mode with at least one selected row, a state that only a
        /// right click on a data row sets up.
        /// </summary>
        private void OnContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = !m_fullRowSelecMode || 0 == DataGridView.SelectedRows.Count;
        }

        //Delete: the selected row goes as with the Del key, after the same question
        private void OnMenuItemDeleteClick(object sender, EventArgs e)
        {
            if (m_fullRowSelecMode && 0 < DataGridView.SelectedRows.Count)
            {
                // Only the first selected row is handled. It gets the same confirmation and child
                // removal as the Del key through OnUserDeletingRow, and then the grid row is
                // removed here. Rows.Remove does not raise UserDeletingRow, so the child is not
                // removed twice.
                DataGridViewRowCancelEventArgs args = new DataGridViewRowCancelEventArgs(DataGridView.SelectedRows[0]);
                OnUserDeletingRow(this, args);
                if (!args.Cancel)
                {
                    DataGridView.Rows.Remove(args.Row);
                }
            }
        }
        #endregion

        #region - Control (Tree & Grid) event handlers -

        /// <summary>
        /// Called with the tree node the user picked; the node's Tag must be a ToolNodeTag or the
        /// cast throws. Selection goes back to cell mode before the rows are rebuilt, so
        /// SetEnabled, called during Reload, gives disabled cells their gray selection colors. A
        /// null event or node leaves the grid as it is.
        /// </summary>
        public void AfterTreeViewSelect(object sender, TreeViewEventArgs e)
        {
            if (null != e)
            {
                if (null != e.Node)
                {
                    m_fullRowSelecMode = false;
                    DataGridView.SelectionMode = DataGridViewSelectionMode.CellSelect;
                    m_workingToolTag = (ToolNodeTag)e.Node.Tag;
                    Reload();
                }
            }
        }
        #endregion

        #region - Interface implementation (internal) -
        /// <summary>
        /// Makes a cell read-only or editable and colors it to match. A disabled cell gets a gray
        /// background, and gets gray selection colors only in cell mode, since in full-row mode the
        /// row should highlight evenly. Enabling copies the row's default colors back.
        /// </summary>
        public void SetEnabled(DataGridViewCell cell, bool enabled)
        {
            cell.ReadOnly = !enabled;
            if (!enabled)
            {
                Color gray = SystemColors.ControlLight;
                cell.Style.BackColor = gray;

                if (!m_fullRowSelecMode)
                {
                    gray = SystemColors.ControlLight;
                    cell.Style.SelectionBackColor = gray;
                    gray = SystemColors.ControlText;
                    cell.Style.SelectionForeColor = gray;
                }
            }
            else
            {
                Color color = cell.OwningRow.DefaultCellStyle.BackColor;
                cell.Style.BackColor = color;
                color = cell.OwningRow.DefaultCellStyle.SelectionBackColor;
                cell.Style.SelectionBackColor = color;
                color = cell.OwningRow.DefaultCellStyle.SelectionForeColor;
                cell.Style.SelectionForeColor = color;
            }
        }

        /// <summary>
        /// Decides whether the edited cell changed and, if so, stores it in the row's item. A
        /// change from null to a value or from a value to null counts, as does any value whose
        /// Equals differs, so text "1.50" after "1.5" counts even if both parse to the same number.
        /// A change from null to null does not count.
        /// </summary>
        public void UpdateValue(DataGridViewRow row, int columnIndex)
        {
            bool isModified = false;
            ItemNodeTag itemTag = (ItemNodeTag)row.Tag;
            object newValue = row.Cells[columnIndex].Value;

            if (null == m_beforeEditingValue && null != newValue)
            {
                isModified = true;
            }
            else if (null != m_beforeEditingValue && !m_beforeEditingValue.Equals(newValue))
            {
                isModified = true;
            }

            ToolNodeTag toolTag = m_workingToolTag;
            if (null != toolTag)
            {
                // |= keeps the tool marked modified once any edit changed it, so a later unchanged
                // edit cannot clear the flag. The flag is set even when the save below is skipped.
                toolTag.IsModified |= isModified;
            }

            // Values are written only while the displayed model reference is the active one;
            // otherwise the tag keeps its values and OnCellEndEdit shows them again.
            if (m_currentModelRef.IsActive)
            {
                if (isModified)
                {   //update userdata
                    // Only the increment, minimum, maximum and list columns are stored; edits to
                    // any other column are not saved.
                    if (m_incrementColumnNo == columnIndex || m_minColumnNo == columnIndex || m_maxColumnNo == columnIndex)
                    {
                        SaveDoubleValue(itemTag, row, columnIndex);
                    }
                    else if (m_listColumnNo == columnIndex)
                    {
                        SaveValueList(itemTag, row);
                    }
                }
            }
        }
        #endregion

        #region - Interface implementation (protected) -
        /// <summary>
        /// Drops the tool and empties the grid, but first remembers the first selected row's index
        /// so the next Reload can select that row again.
        /// </summary>
        public virtual void Clear()
        {
            m_workingToolTag = null;
            if (0 < DataGridView.SelectedRows.Count)
            {
                m_currentRow = DataGridView.SelectedRows[0].Index;
            }
            else
            {
                m_currentRow = -1;
            }
            DataGridView.Rows.Clear();
        }

        /// <summary>
        /// Rebuilds one row per child of the working tool, in child order, so that row i holds
        /// child i. Returns false, with the grid empty, when no tool is set.
        /// </summary>
        public virtual bool Reload()
        {
            DataGridView.Rows.Clear();

            if (null == m_workingToolTag)
            {
                return false;
            }

            for (int i = 0; i < m_workingToolTag.Children.Count; i++)
            {
                ItemNodeTag itemTag = (ItemNodeTag)m_workingToolTag.Children[i];
                // Rows were cleared above, so the new row lands at index i. The Tag is set right
                // after adding, and until then OnCellBeginEditCheck cancels any edit started on
                // the row.
                DataGridView.Rows.Add(new DataGridViewRow());
                DataGridView.Rows[i].Tag = itemTag;

                LoadNo(itemTag, DataGridView.Rows[i]);
                LoadName(itemTag, DataGridView.Rows[i]);
                LoadPropertyType(itemTag, DataGridView.Rows[i]);
                LoadDoubleValue(itemTag, DataGridView.Rows[i], APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Increment"));
                LoadDoubleValue(itemTag, DataGridView.Rows[i], APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Minimum"));
                LoadDoubleValue(itemTag, DataGridView.Rows[i], APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Maximum"));
                LoadValueList(itemTag, DataGridView.Rows[i]);

                // A disabled item has every cell made read-only and gray, so none of its values
                // can be edited.
                if (!itemTag.Enabled)
                {   //set the background color to gray.
                    foreach (DataGridViewCell cell in DataGridView.Rows[i].Cells)
                    {
                        SetEnabled(cell, false);
                    }
                }
                // When the document's option is off, disabled items are hidden rather than
                // skipped, so the row stays and indexes still match the children.
                if (!ToolSettingDoc.Instance.DisplayInActiveItems && !itemTag.Enabled)
                {
                    DataGridView.Rows[i].Visible = false;
                }
            }

            // Selects the remembered row again if it still exists. m_currentRow is not reset here,
            // so it keeps applying until the next Clear.
            if (0 <= m_currentRow)
            {
                int r = m_currentRow;
                if (r < DataGridView.Rows.Count)
                {
                    DataGridView.Rows[r].Selected = true;
                }
            }
            return true;
        }

        /// <summary>
        /// Switches the model reference used for parsing, formatting and the active check in
        /// UpdateValue. It re-formats the increment, minimum, maximum and list cells of the present
        /// rows, while names, types, enabled state and row count stay as loaded. Every row must
        /// carry an ItemNodeTag.
        /// </summary>
        public virtual bool Refresh(ModelReference modelRef)
        {
            m_currentModelRef = modelRef;

            for (int i = 0; i < DataGridView.Rows.Count; i++)
            {
                ItemNodeTag itemTag = (ItemNodeTag)DataGridView.Rows[i].Tag;

                RefreshDoubleValue(itemTag, DataGridView.Rows[i], APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Increment"));
                RefreshDoubleValue(itemTag, DataGridView.Rows[i], APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Minimum"));
                RefreshDoubleValue(itemTag, DataGridView.Rows[i], APModelingInfoApp.Instance.GetLocalizedString("SETTING_GridCol_Maximum"));
                RefreshValueList(itemTag, DataGridView.Rows[i]);
            }
            return true;
        }
        #endregion

    }
    #endregion

}
