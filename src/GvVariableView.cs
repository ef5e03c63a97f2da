using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Ustn.Relationship;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// The global variables of the active design file: a table of name, type, value and status. Edits stay
    /// in the table until Save writes it to the design file; the Save button is enabled while they wait.
    /// </summary>
    internal class GvVariableView : DataGridView
    {
        #region DataMember
        /// <summary>
        /// the names of the types by their VARTYPE value (the keys TXT_VarType_*)
        /// </summary>
        static readonly string[] s_typeNames = { "", "Boolean", "Int32", "Double", "Distance", "Angle", "String", "Point",
            "Vector", "RotMatrix", "Element", "FileName", "ArraySize", "ParameterId", "Script", "Binary" };
        /// <summary>
        /// the types a variable can be given
        /// </summary>
        static readonly MSVariant.VARTYPE[] s_supportedTypes = { MSVariant.VARTYPE.Boolean, MSVariant.VARTYPE.Int32,
            MSVariant.VARTYPE.Double, MSVariant.VARTYPE.Distance, MSVariant.VARTYPE.Angle, MSVariant.VARTYPE.String,
            MSVariant.VARTYPE.Point, MSVariant.VARTYPE.Vector };

        /// <summary>
        /// the image of a variable with no status
        /// </summary>
        static readonly Bitmap s_noStatus = new Bitmap(1, 1);
        /// <summary>
        /// a name expressions can use
        /// </summary>
        static readonly Regex s_name = new Regex("^[A-Za-z_][A-Za-z_0-9]*$");

        DataGridViewTextBoxColumn m_nameColumn;
        DataGridViewComboBoxColumn m_typeColumn;
        DataGridViewTextBoxColumn m_valueColumn;
        DataGridViewImageColumn m_statusColumn;
        /// <summary>
        /// the description of each type, by VARTYPE value
        /// </summary>
        ValidVarTypeDesc[] m_typeDescs;
        /// <summary>
        /// global variable name -> the APM elements whose expressions use it
        /// </summary>
        Dictionary<string, List<string>> m_relGVCache;
        bool m_modified;
        /// <summary>
        /// the view writes the cells itself: no edit
        /// </summary>
        bool m_filling;
        #endregion

        /// <summary>
        /// a variable of the table: its name and value
        /// </summary>
        protected sealed unsafe class GvVariable : IDisposable
        {
            public string Name;
            public MSVariant* Value;

            public GvVariable(string name, MSVariant* value)
            {
                Name = name;
                // The row holds the variant that Duplicate returns and frees it in Dispose.
                // Callers free the one they passed in right after AddRow.
                Value = MSVariant.Duplicate(value);
            }

            public void Dispose()
            {
                if (null != Value)
                    MSVariant.Free(Value);
                // Set to null so that a second Dispose passes the null check and frees nothing.
                Value = null;
            }
        }

        #region Constructor
        public GvVariableView()
        {
            // a binding context of its own: the combo box of the type cell asks for one, and one made then
            // for the form would reset the current cell under the edit
            BindingContext = new BindingContext();
            InitView();
            CellValueChanged += new DataGridViewCellEventHandler(OnCellValueChanged);
            DataError += new DataGridViewDataErrorEventHandler(OnDataError);
        }
        #endregion

        #region Initialization
        private void InitView()
        {
            SuspendLayout();

            Name = "";
            TabIndex = 0;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            SelectionMode = DataGridViewSelectionMode.CellSelect;
            EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
            RowHeadersVisible = false;
            Dock = DockStyle.Fill;
            BackgroundColor = DefaultCellStyle.BackColor;
            RowTemplate.Height = DefaultFont.Height + 5;
            RowTemplate.Resizable = DataGridViewTriState.False;
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            BorderStyle = BorderStyle.None;

            // The descriptions are indexed by VARTYPE value, so s_typeNames must follow the order
            // of the enum. Entry 0 stays empty and unsupported.
            m_typeDescs = new ValidVarTypeDesc[s_typeNames.Length];
            for (int i = 0; i < s_typeNames.Length; i++)
            {
                string desc = 0 == i ? string.Empty : APModelingInfoApp.Instance.GetLocalizedString("TXT_VarType_" + s_typeNames[i]);
                m_typeDescs[i] = new ValidVarTypeDesc(desc, Array.IndexOf(s_supportedTypes, (MSVariant.VARTYPE)i) >= 0);
            }

            m_nameColumn = new DataGridViewTextBoxColumn();
            m_nameColumn.Name = "Name";
            m_nameColumn.HeaderText = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_Name");
            m_nameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            m_nameColumn.Width = 120;

            m_typeColumn = new DataGridViewComboBoxColumn();
            m_typeColumn.Name = "Type";
            m_typeColumn.HeaderText = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_Type");
            m_typeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            m_typeColumn.Width = 90;
            m_typeColumn.FlatStyle = FlatStyle.Flat;
            foreach (ValidVarTypeDesc desc in m_typeDescs)
            {
                m_typeColumn.Items.Add(desc.TypeDesc);
            }

            m_valueColumn = new DataGridViewTextBoxColumn();
            m_valueColumn.Name = "Value";
            m_valueColumn.HeaderText = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_Value");
            m_valueColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            m_valueColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            m_statusColumn = new DataGridViewImageColumn();
            m_statusColumn.Name = "Status";
            m_statusColumn.HeaderText = "";
            m_statusColumn.ReadOnly = true;
            m_statusColumn.Width = 24;
            m_statusColumn.Resizable = DataGridViewTriState.False;

            // The status column comes first on screen. Cells are always addressed by column index,
            // never by position.
            Columns.AddRange(new DataGridViewColumn[] { m_statusColumn, m_nameColumn, m_typeColumn, m_valueColumn });
            ContextMenuStrip = new VariableContextMenu();
            ResumeLayout(false);
        }
        #endregion

        #region EventSolvers
        /// <summary>
        /// an edit of a cell: the variable takes it, or the cell gets the variable back with the reason
        /// </summary>
        private unsafe void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // ShowRow sets m_filling while it writes the cells, so its own writes do not come back
            // here as edits. A negative row index is the header.
            if (m_filling || e.RowIndex < 0)
            {
                return;
            }
            DataGridViewRow row = Rows[e.RowIndex];
            DataGridViewCell cell = row.Cells[e.ColumnIndex];
            GvVariable variable = (GvVariable)row.Tag;
            string text = Convert.ToString(cell.Value).Trim();
            bool accepted = false;
            if (e.ColumnIndex == m_nameColumn.Index)
            {
                accepted = IsValidName(text, row);
                if (accepted)
                {
                    variable.Name = text;
                }
            }
            else if (e.ColumnIndex == m_typeColumn.Index)
            {
                // The lookup is by the shown description. Index 0 is the empty description and -1
                // means not found, so "type > 0" rejects both. Unsupported types are in the list
                // but are refused here.
                int type = Array.FindIndex(m_typeDescs, d => d.TypeDesc == text);
                accepted = type > 0 && m_typeDescs[type].Supported;
                if (accepted)
                {
                    // a number keeps its value; a text or an expression is read again as the new type
                    MSVariant.VARTYPE old = variable.Value->GetVarType();
                    // The text is taken before SetType, while it still shows the old type.
                    string valueText = ValueText(variable.Value);
                    variable.Value->SetType((MSVariant.VARTYPE)type);
                    if ((variable.Value->IsExpression() || IsTextType(old) || IsTextType((MSVariant.VARTYPE)type))
                        && !ParseValue(variable.Value, valueText))
                    {
                        // When the old text does not read as the new type, the value is set to
                        // zeros.
                        variable.Value->SetPoint(0.0, 0.0, 0.0);
                    }
                }
            }
            else if (e.ColumnIndex == m_valueColumn.Index)
            {
                accepted = ParseValue(variable.Value, text);
            }
            // A rejected edit keeps its reason in ErrorText, and ShowRow below writes the
            // variable's last accepted state back into the cell.
            cell.ErrorText = accepted ? string.Empty : APModelingInfoApp.Instance.GetLocalizedString(
                e.ColumnIndex == m_nameColumn.Index ? "TXT_GV_InvalidName" : "TXT_InvalidString");
            if (accepted)
            {
                Modified = true;
            }
            // This also refreshes the status, since a new name or value can change the users or
            // whether the expression evaluates.
            ShowRow(row);
        }

        /// <summary>
        /// a type cell that holds no type of the list shows empty
        /// </summary>
        private void OnDataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // With ThrowException off, the grid shows the cell empty and no exception dialog comes
            // up.
            e.ThrowException = false;
        }
        #endregion

        #region Method
        /// <summary>
        /// the global variables of the active design file into the table
        /// </summary>
        public unsafe void LoadVariables()
        {
            VariableVector variables = new VariableVector();
            // The rows keep their own copies, so the vector can be destroyed right after the fill.
            // The cache is dropped first so the users are found again for the new rows.
            VariableVector.LoadGlobals(&variables);
            m_relGVCache = null;
            FillTable(&variables);
            VariableVector.Destroy(&variables);
        }

        /// <summary>
        /// Refresh: the table again from the design file
        /// </summary>
        public void UpdateGlobalVariables()
        {
            LoadVariables();
        }

        /// <summary>
        /// the table becomes the global variables of the design file
        /// </summary>
        public unsafe bool SaveGlobalVariables()
        {
            // When the pending cell edit cannot be committed, nothing is written and the table
            // stays modified.
            if (!EndEdit())
            {
                return false;
            }
            VariableVector variables = new VariableVector();
            // The vector is loaded from the file and then emptied by StoreTable. Variables deleted
            // in the table are therefore gone from the file after the save.
            VariableVector.LoadGlobals(&variables);
            StoreTable(&variables);
            VariableVector.SaveGlobals(&variables);
            VariableVector.Destroy(&variables);
            Modified = false;
            // After the save, the users of each variable are found again.
            ReloadRelGVCache();
            return true;
        }

        /// <summary>
        /// a new variable, 0 of type Double, under a name no other variable has; its name cell is selected
        /// </summary>
        public unsafe void AddGlobalVariable()
        {
            EndEdit();
            string name;
            // The count starts at the number of rows, so with 3 rows the first try is "Var4".
            // Names compare ignoring case.
            int number = Rows.Count;
            do
            {
                name = "Var" + (++number).ToString(CultureInfo.InvariantCulture);
            } while (null != FindRow(name, null));

            MSVariant* value = MSVariant.Create();
            value->SetType(MSVariant.VARTYPE.Double);
            value->SetDouble(0.0);
            int index = AddRow(name, value);
            MSVariant.Free(value);
            Modified = true;
            CurrentCell = Rows[index].Cells[m_nameColumn.Index];
            Focus();
            // BeginEdit(true) selects the whole name so typing replaces it.
            BeginEdit(true);
        }

        /// <summary>
        /// the variables of the rows that hold a selected cell go
        /// </summary>
        public void DeleteSelectedGlobalVariable()
        {
            EndEdit();
            // Several selected cells can share a row. The list holds each row once, so each
            // variable is disposed once. It is built before any removal, so the removals do not
            // run while SelectedCells is being enumerated.
            List<DataGridViewRow> rows = new List<DataGridViewRow>();
            foreach (DataGridViewCell cell in SelectedCells)
            {
                if (!rows.Contains(cell.OwningRow))
                {
                    rows.Add(cell.OwningRow);
                }
            }
            foreach (DataGridViewRow row in rows)
            {
                ((GvVariable)row.Tag).Dispose();
                Rows.Remove(row);
            }
            if (rows.Count > 0)
            {
                Modified = true;
            }
        }

        /// <summary>
        /// the table as text onto the clipboard: a line a row, the cells separated by tabs
        /// </summary>
        public void VariableCopyTable()
        {
            EndEdit();
            StringBuilder text = new StringBuilder();
            text.Append(m_nameColumn.HeaderText).Append('\t').Append(m_typeColumn.HeaderText).Append('\t').Append(m_valueColumn.HeaderText);
            // AppendLine ends the line whether or not the status column is shown.
            text.AppendLine(Status.Visible ? "\t" + APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_Status") : string.Empty);
            foreach (DataGridViewRow row in Rows)
            {
                text.Append(row.Cells[m_nameColumn.Index].Value).Append('\t').Append(row.Cells[m_typeColumn.Index].Value).Append('\t').Append(row.Cells[m_valueColumn.Index].Value);
                text.AppendLine(Status.Visible ? "\t" + row.Cells[m_statusColumn.Index].ToolTipText : string.Empty);
            }
            Clipboard.SetText(text.ToString());
        }

        /// <summary>
        /// the table to an XML file, with the status of each variable
        /// </summary>
        public void ExportGvToXmlFile()
        {
            ExportToXmlFile(true);
        }

        /// <summary>
        /// the table to an XML file, the variables only
        /// </summary>
        public void ExportGvToXmlFileEx()
        {
            ExportToXmlFile(false);
        }

        /// <summary>
        /// the variables of an XML file into the table: a variable of the same name takes the type and value
        /// of the file, the others are added
        /// </summary>
        public void ImportGvFromXmlFile()
        {
            EndEdit();
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = XmlFilter;
            dialog.RestoreDirectory = true;
            if (DialogResult.OK == dialog.ShowDialog(this))
            {
                ImportXml(dialog.FileName);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// the APM elements that use each variable, found again
        /// </summary>
        public void ReloadRelGVCache()
        {
            m_relGVCache = null;
            foreach (DataGridViewRow row in Rows)
            {
                ShowRow(row);
            }
        }

        /// <summary>
        /// the page is shown again: the elements may have changed meanwhile
        /// </summary>
        public void TabPageChangeBack()
        {
            ReloadRelGVCache();
        }

        /// <summary>
        /// the table, replaced by the variables of the vector
        /// </summary>
        protected unsafe void FillTable(VariableVector* variables)
        {
            EndEdit();
            // Rows.Clear does not free the native variants, so each row's variable is disposed
            // first.
            foreach (DataGridViewRow row in Rows)
            {
                ((GvVariable)row.Tag).Dispose();
            }
            Rows.Clear();
            // One scratch variant serves every entry, since each row keeps its own copy.
            MSVariant* value = MSVariant.Create();
            for (int i = 0; i < VariableVector.GetCount(variables); i++)
            {
                VariableVector.GetValue(variables, i, value);
                AddRow(VariableVector.GetName(variables, i), value);
            }
            MSVariant.Free(value);
            Modified = false;
        }

        /// <summary>
        /// the variables of the vector, replaced by those of the table
        /// </summary>
        protected unsafe void StoreTable(VariableVector* variables)
        {
            // The entries are removed from the front until the vector is empty.
            while (VariableVector.GetCount(variables) > 0)
            {
                VariableVector.Remove(variables, 0);
            }
            foreach (DataGridViewRow row in Rows)
            {
                GvVariable variable = (GvVariable)row.Tag;
                VariableVector.Add(variables, variable.Name, variable.Value);
            }
        }

        /// <summary>
        /// the text of the value: an expression that evaluates, or a value of its type. The variant keeps
        /// its type; it changes only when the text is good.
        /// </summary>
        protected unsafe bool ParseValue(MSVariant* value, string text)
        {
            MSVariant.VARTYPE type = value->GetVarType();
            // A text type takes any text, including an empty one, so this never fails.
            if (IsTextType(type))
            {
                value->SetString(text);
                return true;
            }
            // An empty text is never a number or an expression.
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            MSVariantEx parsed;
            Module1.MSVariantExConstruct(&parsed, null);
            MSVariant* var = (MSVariant*)&parsed;
            var->SetType(type);
            bool ok = false;
            // a text with names or arithmetic is kept as an expression if it evaluates; else it is a value,
            // which may carry a unit label
            if (Regex.IsMatch(text.TrimStart('+', '-'), "[-+*/()A-Za-z_]") && !(MSVariant.VARTYPE.Boolean == type && StringFormatter.IsBooleanString(text)))
            {
                var->SetExpression(text);
                ok = 0 == MSVariant.Evaluate(var, EvaluationElement);
            }
            if (!ok && (MSVariant.VARTYPE.Boolean == type ? StringFormatter.IsBooleanString(text)
                : MSVariant.VARTYPE.Int32 == type ? StringFormatter.IsInt32String(text)
                : StringFormatter.IsDoubleString(text, type, ModelReference.Active)))
            {
                ok = Module1.MSVariantExSetFromString(&parsed, text, false);
            }
            if (ok)
            {
                // The variant is written only on success, so a rejected text leaves the type and
                // the old value as they were.
                MSVariant.Copy(value, var);
            }
            // The scratch variant is destructed on both the success and the failure path.
            Module1.MSVariantExDestruct(&parsed);
            return ok;
        }

        /// <summary>
        /// the element whose local variables an expression may also use: none for the global ones
        /// </summary>
        protected virtual Element EvaluationElement
        {
            get { return null; }
        }

        private unsafe int AddRow(string name, MSVariant* value)
        {
            int index = Rows.Add();
            Rows[index].Tag = new GvVariable(name, value);
            ShowRow(Rows[index]);
            return index;
        }

        /// <summary>
        /// the cells of the row from its variable
        /// </summary>
        private unsafe void ShowRow(DataGridViewRow row)
        {
            GvVariable variable = (GvVariable)row.Tag;
            // The old flag is restored rather than cleared, so a ShowRow called while the table is
            // already filling leaves the flag set.
            bool filling = m_filling;
            m_filling = true;
            row.Cells[m_nameColumn.Index].Value = variable.Name;
            // The type index is the VARTYPE value, which must be below the 16 entries of
            // s_typeNames.
            row.Cells[m_typeColumn.Index].Value = m_typeDescs[(int)variable.Value->GetVarType()].TypeDesc;
            row.Cells[m_valueColumn.Index].Value = ValueText(variable.Value);
            if (Status.Visible)
            {
                DataGridViewCell status = row.Cells[m_statusColumn.Index];
                List<string> users = Users(variable.Name);
                // Evaluate returns 0 on success, as in ParseValue. A failing expression shows the
                // invalid-status image instead of its users.
                if (variable.Value->IsExpression() && 0 != MSVariant.Evaluate(variable.Value, EvaluationElement))
                {
                    status.Value = APModelingInfoApp.Instance.ImageList.ImageList.Images["GVDestroyed"];
                    status.ToolTipText = APModelingInfoApp.Instance.GetLocalizedString("TXT_InvalidString");
                }
                else
                {
                    // A blank 1x1 bitmap is used rather than null, which the image column would
                    // draw as its missing-image picture.
                    status.Value = users.Count > 0 ? APModelingInfoApp.Instance.ImageList.ImageList.Images["GVKey"] : s_noStatus;
                    status.ToolTipText = string.Join(", ", users.ToArray());
                }
            }
            m_filling = filling;
        }

        /// <summary>
        /// the names of the APM elements that use the global variable, from the cache
        /// </summary>
        private List<string> Users(string name)
        {
            if (null == m_relGVCache)
            {
                // The cache ignores case, like FindRow. It lives until LoadVariables or
                // ReloadRelGVCache drops it, so users added meanwhile show only after a reload.
                m_relGVCache = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            }
            List<string> users;
            if (!m_relGVCache.TryGetValue(name, out users))
            {
                users = GlobalNamespace.GetDependents(name).ConvertAll(id => Element.FromId(id, ModelReference.Active).Name);
                m_relGVCache[name] = users;
            }
            return users;
        }

        /// <summary>
        /// the text a value shows: the expression, or the value formatted in the active model
        /// </summary>
        private static unsafe string ValueText(MSVariant* value)
        {
            MSVariantEx shown;
            Module1.MSVariantExConstruct(&shown, null);
            MSVariant.Copy((MSVariant*)&shown, value);
            string text = Module1.MSVariantExGetStringValue(&shown, false, false);
            Module1.MSVariantExDestruct(&shown);
            // The text is trimmed like an edited cell, so the values of the two compare alike.
            return text.Trim();
        }

        private static bool IsTextType(MSVariant.VARTYPE type)
        {
            return MSVariant.VARTYPE.String == type || MSVariant.VARTYPE.FileName == type || MSVariant.VARTYPE.Script == type;
        }

        /// <summary>
        /// a name expressions can use (a letter or _, then letters, digits or _) that no other row has
        /// </summary>
        private bool IsValidName(string name, DataGridViewRow row)
        {
            return s_name.IsMatch(name) && null == FindRow(name, row);
        }

        private DataGridViewRow FindRow(string name, DataGridViewRow except)
        {
            foreach (DataGridViewRow row in Rows)
            {
                // Case is ignored, so "Var1" and "VAR1" count as the same name.
                if (row != except && string.Equals(((GvVariable)row.Tag).Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return row;
                }
            }
            return null;
        }

        private string XmlFilter
        {
            get { return string.Format(APModelingInfoApp.Instance.GetLocalizedString("TEMPLATE_Filter"), "Xml") + "|All files (*.*)|*.*"; }
        }

        private void ExportToXmlFile(bool withStatus)
        {
            EndEdit();
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = XmlFilter;
            dialog.RestoreDirectory = true;
            if (DialogResult.OK == dialog.ShowDialog(this))
            {
                ExportXml(dialog.FileName, withStatus);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// GlobalVariables/Variable with Name, Type (the VARTYPE value), Value (in master units, invariant
        /// culture) or Expression, and Status
        /// </summary>
        private unsafe void ExportXml(string fileName, bool withStatus)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));
            XmlElement root = doc.CreateElement("GlobalVariables");
            foreach (DataGridViewRow row in Rows)
            {
                GvVariable variable = (GvVariable)row.Tag;
                MSVariant* value = variable.Value;
                XmlElement elem = doc.CreateElement("Variable");
                elem.SetAttribute("Name", variable.Name);
                // The type is written as its number, which ImportXml reads back with int.TryParse.
                elem.SetAttribute("Type", ((int)value->GetVarType()).ToString(CultureInfo.InvariantCulture));
                if (value->IsExpression())
                {
                    // An expression is written instead of a value. ImportXml checks for Expression
                    // first, so an expression is never read as a number.
                    elem.SetAttribute("Expression", new string(value->GetExpression()));
                }
                else if (IsTextType(value->GetVarType()))
                {
                    elem.SetAttribute("Value", value->GetString());
                }
                else
                {
                    // Point, Vector and RotMatrix write three components, and other numbers write
                    // one. "R" keeps each double exact, for example "1,2.5,0".
                    int count = IsPointType(value->GetVarType()) ? 3 : 1;
                    string[] parts = new string[count];
                    for (int i = 0; i < count; i++)
                    {
                        parts[i] = value->GetComponent(i).ToString("R", CultureInfo.InvariantCulture);
                    }
                    elem.SetAttribute("Value", string.Join(",", parts));
                }
                if (withStatus)
                {
                    elem.SetAttribute("Status", row.Cells[m_statusColumn.Index].ToolTipText);
                }
                root.AppendChild(elem);
            }
            doc.AppendChild(root);
            try
            {
                doc.Save(fileName);
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, APModelingInfoApp.Instance.GetLocalizedString("FORM_Export"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private unsafe void ImportXml(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            // Resources the file refers to, such as an external DTD, are not resolved while it
            // loads.
            doc.XmlResolver = null;
            try
            {
                doc.Load(fileName);
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, APModelingInfoApp.Instance.GetLocalizedString("FORM_Import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            MSVariant* value = MSVariant.Create();
            foreach (XmlNode node in doc.SelectNodes("/GlobalVariables/Variable"))
            {
                XmlElement elem = (XmlElement)node;
                string name = elem.GetAttribute("Name");
                int type;
                // An entry is skipped when its name is not usable in expressions, its Type is not
                // an integer, or the type is 0 or 16 and above. A name that appears twice in the
                // file ends with the later entry, since that entry finds the row the first one
                // added.
                if (!s_name.IsMatch(name) || !int.TryParse(elem.GetAttribute("Type"), out type)
                    || type <= 0 || type >= m_typeDescs.Length)
                {
                    continue;
                }
                // The variant is cleared so nothing of the previous entry carries over.
                MSVariant.Clear(value);
                value->SetType((MSVariant.VARTYPE)type);
                string text = elem.GetAttribute("Value");
                if (elem.HasAttribute("Expression"))
                {
                    value->SetExpression(elem.GetAttribute("Expression"));
                }
                else if (IsTextType((MSVariant.VARTYPE)type))
                {
                    value->SetString(text);
                }
                else
                {
                    // A component that does not parse reads as 0, so "1,x,3" gives 1,0,3, and a
                    // missing Value gives a single 0.
                    double[] numbers = Array.ConvertAll(text.Split(','), s => { double d; double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d); return d; });
                    // Missing components are 0, so "4" gives 4,0,0.
                    value->SetPoint(numbers[0], numbers.Length > 1 ? numbers[1] : 0.0, numbers.Length > 2 ? numbers[2] : 0.0);
                }
                DataGridViewRow row = FindRow(name, null);
                if (null == row)
                {
                    AddRow(name, value);
                }
                else
                {
                    // An existing row keeps its name as the table spells it and takes the file's
                    // type and value.
                    MSVariant.Copy(((GvVariable)row.Tag).Value, value);
                    ShowRow(row);
                }
                // The table counts as modified only when at least one entry was taken.
                Modified = true;
            }
            MSVariant.Free(value);
        }

        private static bool IsPointType(MSVariant.VARTYPE type)
        {
            return MSVariant.VARTYPE.Point == type || MSVariant.VARTYPE.Vector == type || MSVariant.VARTYPE.RotMatrix == type;
        }
        #endregion

        #region Property
        /// <summary>
        /// the prefix character of each expression interpreter -> the filter of its library files
        /// </summary>
        public Dictionary<char, string> FilterInterpretersMap
        {
            get
            {
                Dictionary<char, string> filters = new Dictionary<char, string>();
                for (int i = 0; i < ExpressionInterpreter.GetCount(); i++)
                {
                    uint magic = ExpressionInterpreter.GetMagic(i);
                    // The magic number is cast to a char. Two interpreters with the same char
                    // leave the later one in the map.
                    filters[(char)magic] = ExpressionInterpreter.GetName(magic) + "|*.*";
                }
                return filters;
            }
        }

        /// <summary>
        /// the column of the status of each variable: in use by APM elements, or an expression that fails
        /// </summary>
        public DataGridViewColumn Status
        {
            get { return m_statusColumn; }
        }

        /// <summary>
        /// edits wait to be saved; the Save button of the page shows it
        /// </summary>
        protected bool Modified
        {
            get { return m_modified; }
            set
            {
                m_modified = value;
                // Outside a GvVariablePage only the flag is kept.
                GvVariablePage page = Parent as GvVariablePage;
                if (null != page)
                {
                    page.VarToolStrip.BtnSave.Enabled = value;
                }
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    CellValueChanged -= new DataGridViewCellEventHandler(OnCellValueChanged);
                    DataError -= new DataGridViewDataErrorEventHandler(OnDataError);
                    // Each row frees its native variant. base.Dispose runs in the finally even if
                    // one of these throws.
                    foreach (DataGridViewRow row in Rows)
                    {
                        ((GvVariable)row.Tag).Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
