/*
 * Lists the host's expression interpreters in a read-only grid, one row per prefix character, and
 * lets the user pick each prefix's default library with the "..." button. LoadInterpreteres sets
 * the XML path once. GetAllDefaultLibForMagicFromFile then fills m_magicDefLibMap with the
 * prefixes the host reports and pushes libraries stored in the file to the host, after which the
 * rows are rebuilt from the host's answers. A button click updates the host, the map and the grid
 * together and rewrites the whole file through SaveDefaultLibrary. Rows reload when an application
 * is unloaded other than from a key-in.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Runtime.InteropServices;
using Bentley.Interop.MicroStationDGN;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// 解释器列表
    /// </summary>
    internal class GvInterpreterView : DataGridView
    {
        /// <summary>
        /// Written into the XML declaration by SaveDefaultLibrary; with the N1 format under the
        /// invariant culture, the value 1 becomes version="1.0".
        /// </summary>
        private static uint s_version = 1;
        #region DataMember
        /// <summary>
        /// 名称列
        /// </summary>
        DataGridViewTextBoxColumn m_nameColumn;
        /// <summary>
        /// 前缀列
        /// </summary>
        DataGridViewTextBoxColumn m_magicColumn;
        /// <summary>
        /// 路径列
        /// </summary>
        DataGridViewTextBoxColumn m_dllPathColumn;
        /// <summary>
        /// 默认库列
        /// </summary>
        DataGridViewTextBoxColumn m_defLibColumn;
        /// <summary>
        /// 默认库按钮列
        /// </summary>
        DataGridViewButtonColumn m_btnColumn;
        /// <summary>
        /// 解释器与默认库的映射
        /// </summary>
        Dictionary<Char, String> m_magicDefLibMap;
        /// <summary>
        /// 解释器配置文件所在的文件路径
        /// </summary>
        String m_savePath;
        #endregion
        #region Constructor
        /// <summary>
        /// 构造函数
        /// </summary>
        public GvInterpreterView()
        {
            // These handlers are removed again in Destructor, which Dispose calls; until then the
            // subscription to the application singleton's event keeps a reference to this grid.
            CellContentClick += new DataGridViewCellEventHandler(OnBtnBeClicked);
            UserDeletingRow += new DataGridViewRowCancelEventHandler(UserDeletingRows);
            APModelingInfoApp.Instance.UnloadAnyAppEvent += new Bentley.MicroStation.AddIn.UnloadAnyAppEventHandler(OnAppDomainUnLoaded);
            InitView();
        }
        #endregion

        #region Destructor
        /// <summary>
        /// Runs only from Dispose(true); removal works with new delegate instances because
        /// delegates to the same method on the same target compare equal.
        /// </summary>
        private void Destructor()
        {
            CellContentClick -= new DataGridViewCellEventHandler(OnBtnBeClicked);
            UserDeletingRow -= new DataGridViewRowCancelEventHandler(UserDeletingRows);
            APModelingInfoApp.Instance.UnloadAnyAppEvent -= new Bentley.MicroStation.AddIn.UnloadAnyAppEventHandler(OnAppDomainUnLoaded);
            if (m_magicDefLibMap != null)
            {
                if (m_magicDefLibMap as IDisposable != null)
                {
                    (m_magicDefLibMap as IDisposable).Dispose();
                }
                m_magicDefLibMap = null;
            }
            if (m_savePath != null)
            {
                m_savePath = null;
            }
        }
        #endregion

        #region EventSolvers
        /// <summary>
        /// Reloading rebuilds the map and the rows from the host; an unload requested through a
        /// key-in leaves the current rows as they are.
        /// </summary>
        private void OnAppDomainUnLoaded(Bentley.MicroStation.AddIn addIn, Bentley.MicroStation.AddIn.UnloadAnyAppEventArgs e)
        {
            if (Bentley.MicroStation.UnloadKind.UnloadedMDLFromKeyin != e.UnloadKind)
            {
                LoadInterpreteres();
            }
        }

        /// <summary>
        /// Acts only on clicks in the button column and only while the settings dialog and its
        /// variable view exist, because the file filter for the chooser comes from that view's
        /// FilterInterpretersMap.
        /// </summary>
        private void OnBtnBeClicked(object sender, DataGridViewCellEventArgs e)
        {
            if (null != SettingDlg.Instance && null != SettingDlg.Instance.VariableView &&
                CurrentCell.OwningColumn.Name.Equals(m_btnColumn.Name))
            {//如果点的列为默认库添加按钮所在列
                Dictionary<char, String> filterWords = SettingDlg.Instance.VariableView.FilterInterpretersMap;
                if (null != CurrentRow.Cells[m_magicColumn.Name].Value)
                {//当前项的前缀不为空
                    // Only the first character of the prefix cell is used; LoadInterpreteres fills
                    // that cell with magic.ToString().
                    char magic = CurrentRow.Cells[m_magicColumn.Name].Value.ToString()[0];
                    // A prefix without a filter entry gets no dialog, so its default library
                    // cannot be changed here.
                    if (filterWords.ContainsKey(magic))
                    {  //前缀与变量名文件过滤字符串匹配
                        String informalFilter = filterWords[magic];
                        OpenFileDialog theDialog = new OpenFileDialog();
                        theDialog.RestoreDirectory = true;
                        theDialog.FilterIndex = 1;
                        theDialog.Title = String.Format(APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_InterpDefLibDlgTitle"), magic);
                        theDialog.Filter = informalFilter;
                        if (DialogResult.OK == theDialog.ShowDialog(this))
                        {
                            String libPath = theDialog.FileName;
                            CurrentRow.Cells[m_defLibColumn.Name].Value = libPath;
                            // StringToHGlobalUni copies the path into unmanaged memory as a
                            // null-terminated UTF-16 string for the native call, and the block is
                            // freed as soon as that call returns.
                            IntPtr intptr = Marshal.StringToHGlobalUni(libPath);
                            unsafe
                            {
                                APModelingInfoApp.APModelingInfoApp_setDefaultLibForMagnic(Convert.ToUInt32(magic), (char*)intptr.ToPointer());
                            }
                            Marshal.FreeHGlobal(intptr);
                            // The map is updated before saving because SaveDefaultLibrary writes
                            // every entry of the map, not just the one that changed.
                            m_magicDefLibMap[magic] = libPath;
                            SaveDefaultLibrary();
                        }
                        theDialog.Dispose();
                    }
                }
            }
        }
        private void UserDeletingRows(object sender, DataGridViewRowCancelEventArgs e)
        {
            // Every user deletion is cancelled, so rows change only when LoadInterpreteres
            // rebuilds them.
            e.Cancel = true;
        }
        #endregion
        #region overload Functions
        #region Initialization
        private void InitView()
        {
            SuspendLayout();

            Name = "";
            TabIndex = 0;
            MultiSelect = false;
            AllowUserToAddRows = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            RowHeadersVisible = false;
            this.Dock = DockStyle.Fill;
            this.BackgroundColor = DefaultCellStyle.BackColor;
            this.RowTemplate.Height = DefaultFont.Height + 5;
            // Rows built from this template are read-only; button cells still raise
            // CellContentClick, which is how library selection reaches OnBtnBeClicked.
            this.RowTemplate.ReadOnly = true;
            this.RowTemplate.Resizable = DataGridViewTriState.False;
            this.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.BorderStyle = BorderStyle.None;
            this.CellBorderStyle = DataGridViewCellBorderStyle.None;
            this.ShowCellToolTips = false;

            //初始化每一列
            m_nameColumn = new DataGridViewTextBoxColumn();
            // Column names come from localized strings and serve as keys in the Cells[...]
            // lookups, so the localized texts for these columns must differ from each other and
            // from the empty button column name.
            m_nameColumn.Name = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_Name");
            m_nameColumn.HeaderText = m_nameColumn.Name;
            m_nameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            m_nameColumn.Width = 150;

            m_magicColumn = new DataGridViewTextBoxColumn();
            m_magicColumn.Name = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_InterpreterPreFix");
            m_magicColumn.HeaderText = m_magicColumn.Name;
            m_magicColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            m_magicColumn.Width = 40;
            m_magicColumn.Resizable = DataGridViewTriState.False;
            DataGridViewCellStyle styleCentered = new DataGridViewCellStyle();
            styleCentered.Alignment = DataGridViewContentAlignment.MiddleCenter;
            m_magicColumn.DefaultCellStyle = styleCentered;

            m_dllPathColumn = new DataGridViewTextBoxColumn();
            m_dllPathColumn.Name = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_InterpreterModulePath");
            m_dllPathColumn.HeaderText = m_dllPathColumn.Name;
            m_dllPathColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            m_dllPathColumn.Width = 350;
            m_dllPathColumn.Visible = true;

            m_defLibColumn = new DataGridViewTextBoxColumn();
            m_defLibColumn.Name = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_InterpreterDefLib");
            m_defLibColumn.HeaderText = m_defLibColumn.Name;
            m_defLibColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            m_defLibColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            m_btnColumn = new DataGridViewButtonColumn();
            m_btnColumn.Name = "";
            m_btnColumn.Resizable = DataGridViewTriState.False;
            m_btnColumn.Text = "...";
            m_btnColumn.UseColumnTextForButtonValue = true;

            SizeF strSize;
            using (Graphics graphics = CreateGraphics())
                strSize = graphics.MeasureString(m_btnColumn.Text, DefaultFont);
            // The width fits the measured "..." text plus 5 pixels of margin; the Graphics object
            // is disposed right after measuring.
            m_btnColumn.Width = (int)strSize.Width + 5;
            //初始化完成后加入至GvInterpreterView中
            DataGridViewColumn[] columns = new DataGridViewColumn[] {
                m_nameColumn, m_magicColumn, m_dllPathColumn, m_defLibColumn, m_btnColumn
            };
            Columns.AddRange(columns);
            ResumeLayout(false);
        }
        #endregion
        #region Method
        /// <summary>
        /// the expression interpreters of the host, each with the default library it loads; the libraries
        /// kept in the user's file go to the host first
        /// </summary>
        public void LoadInterpreteres()
        {
            if (null == m_savePath)
            {
                String userPref = Bentley.Internal.MicroStation.Environment.ExpandVariable("MS_USERPREF");
                if (!String.IsNullOrEmpty(userPref))
                {
                    SavePath = Path.Combine(Path.GetDirectoryName(userPref), "ApmInterpreters.xml");
                }
            }
            // This must run before the rows are built, because it refills the map's keys from the
            // host and sends stored libraries to the host, whose answers the loop below reads.
            GetAllDefaultLibForMagicFromFile();
            Rows.Clear();
            // Iterating over a copy of the keys lets the loop overwrite map values without
            // disturbing enumeration of the dictionary's own key collection.
            foreach (Char magic in new List<Char>(m_magicDefLibMap.Keys))
            {
                // The host's current library replaces the map value, so the map mirrors the host
                // even for prefixes that had no file entry.
                String defLib = Bentley.Ustn.Relationship.ExpressionInterpreter.GetDefaultLibrary(magic);
                m_magicDefLibMap[magic] = defLib;
                Rows.Add(Bentley.Ustn.Relationship.ExpressionInterpreter.GetName(magic), magic.ToString(),
                    Bentley.Ustn.Relationship.ExpressionInterpreter.GetModule(magic), defLib);
            }
        }

        void SaveDefaultLibrary()
        {
            // The output has a root element named by TXT_GV_XmlMagicTitle and one child per map
            // entry, named from the TXT_GV_XmlMagicElement format with a running index 0, 1, 2,
            // each carrying the prefix and the library as attributes.
            // GetAllDefaultLibForMagicFromFile reads the same localized names back.
            XmlDocument doc = new XmlDocument();
            //1生成xml头声明
            string head = String.Format(System.Globalization.CultureInfo.InvariantCulture, "version=\"{0:N1}\" encoding=\"UTF-8\"", s_version);
            doc.AppendChild(doc.CreateProcessingInstruction("xml", head));
            //2添加根节点
            XmlElement rootElem = doc.CreateElement(APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_XmlMagicTitle"));
            //3创建和填充Element 节点
            String xmlMagicElemFormat = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_XmlMagicElement");
            String xmlMagicNameTag = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_XmlMagicName");
            String xmlMagicDefLibTag = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_XmlMagicDefaultLib");
            Int32 tempInt = 0;
            foreach (Char s in m_magicDefLibMap.Keys)
            {
                XmlElement aMagicNode = doc.CreateElement(String.Format(xmlMagicElemFormat, tempInt++));
                aMagicNode.SetAttribute(xmlMagicNameTag, s.ToString());
                aMagicNode.SetAttribute(xmlMagicDefLibTag, m_magicDefLibMap[s]);
                rootElem.AppendChild(aMagicNode);
            }
            doc.AppendChild(rootElem);
            //create successfull,then save xmlDocument
            try
            {
                // Save errors are shown to the user and not rethrown, so the host and the grid
                // keep the new library even when the file was not written.
                doc.Save(m_savePath);
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_InterpreterDefLib"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        unsafe void GetAllDefaultLibForMagicFromFile()
        {
            // The map is reused and cleared, so prefixes the host no longer reports drop out.
            if (null == m_magicDefLibMap)
            {
                m_magicDefLibMap = new Dictionary<char, string>();
            }
            else
            {
                m_magicDefLibMap.Clear();
            }
            // The first call, with a null buffer and zero capacity, returns the prefix count; the
            // second call fills a native buffer of that many uint values.
            int size = (int)APModelingInfoApp.APModelingInfoApp_getMagCnt((uint*)0, 0);
            uint* temp = (uint*)APModelingInfoApp.APModelingInfoApp_malloc((uint)size * sizeof(uint));
            try
            {
                APModelingInfoApp.APModelingInfoApp_getMagCnt(temp, (uint)size);
                for (int i = 0; i < size; i++)
                {
                    Char magic = (Char)temp[i];
                    // An empty string marks a prefix with no stored library; LoadInterpreteres
                    // later overwrites it with the host's value.
                    m_magicDefLibMap[magic] = "";
                }
                // The file is read only for an absolute path ending in ".xml", and that suffix
                // comparison is case-sensitive.
                if (System.IO.Path.IsPathRooted(m_savePath) &&
                         m_savePath.EndsWith(".xml"))
                {//如果有该配置文件，从文件中读取
                    XmlDocument doc = new XmlDocument();
                    // With a null resolver, no external resources such as DTDs are fetched while
                    // loading.
                    doc.XmlResolver = null;
                    try
                    {
                        doc.Load(m_savePath);
                        XmlNodeList nodelist = doc.SelectSingleNode(APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_XmlMagicTitle")).ChildNodes;//读取Variable节点
                        String xmlMagicNameTag = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_XmlMagicName");
                        String xmlMagicDefLibTag = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_XmlMagicDefaultLib");
                        foreach (XmlNode xn in nodelist)
                        {
                            XmlElement curElem = xn as XmlElement;
                            //加入MagicVar
                            String curVar = curElem.GetAttribute(xmlMagicNameTag);
                            String curLib = curElem.GetAttribute(xmlMagicDefLibTag);
                            // Entries that lack either attribute, or whose prefix the host did not
                            // report, are skipped; only the first character of the name attribute
                            // counts.
                            if (!String.IsNullOrEmpty(curVar) && !String.IsNullOrEmpty(curLib))
                            {
                                if (m_magicDefLibMap.ContainsKey(curVar[0]))
                                {
                                    m_magicDefLibMap[curVar[0]] = curLib;
                                    IntPtr intptr = Marshal.StringToHGlobalUni(curLib);
                                    APModelingInfoApp.APModelingInfoApp_setDefaultLibForMagnic(Convert.ToUInt32(curVar[0]), (char*)intptr.ToPointer());
                                    Marshal.FreeHGlobal(intptr);
                                }
                            }
                        }
                        return;
                    }
                    catch (Exception)
                    {
                        // Any load or parse error ends reading quietly; entries applied before the
                        // error remain in the map and in the host.
                        return;
                    }
                }
            }
            finally
            {
                // Runs on every exit path, including the early returns above, so the native buffer
                // is released once.
                if (null != temp)
                {
                    APModelingInfoApp.APModelingInfoApp_free(temp);
                }
            }
        }
        #endregion
        #region Property
        /// <summary>
        /// Write-only; LoadInterpreteres assigns the path itself only while it is still null.
        /// </summary>
        public String SavePath
        { set { m_savePath = value; } }
        #endregion

        protected override void Dispose(bool disposing)
        {
            try
            {
                // This class's own cleanup runs only on explicit disposal, and the base call sits
                // in finally so it still runs if Destructor throws.
                if (disposing)
                {
                    Destructor();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion
    }
}
