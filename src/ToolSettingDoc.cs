using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Bentley.Ustn.Relationship;

namespace Bentley.APModeling.Info
{
    /// <summary>
    ///  Tool Setting document
    /// </summary>
    /// <since>CONNECT Edition</since>
    internal sealed partial class ToolSettingDoc : IDisposable
    {
        /// <summary>
        ///  The only instance of ToolSettingDoc.
        /// </summary>
        /// <since>CONNECT Edition</since>
        static private ToolSettingDoc s_instance;

        /// <summary>
        ///  whether document has been modified.
        /// </summary>
        /// <since>CONNECT Edition</since>
        private bool m_modified;
        
        /// <summary>
        ///  Whether auto to save the modified document
        /// </summary>
        /// <since>CONNECT Edition</since>
        private bool m_autoSave;

        /// <summary>
        ///  The save path of setting document
        /// </summary>
        /// <since>CONNECT Edition</since>
        private string m_savePath;

        /// <summary>
        ///  The version of the user setting document.
        /// </summary>
        /// <since>CONNECT Edition</since>
        private string m_version;

        /// <summary>
        ///  Store the user setting data
        /// </summary>
        /// <since>CONNECT Edition</since>
        private List<SettingNodeTag> m_children;

        /// <summary>
        /// The constructor never sets this, so it starts false.
        /// </summary>
        private bool m_displayInActiveToolsAndItems;

        /// <summary>
        ///  Initialize member
        /// </summary>
        /// <since>CONNECT Edition</since>
        private ToolSettingDoc()
        {
            m_modified = false;
            m_children = new List<SettingNodeTag>();
            // Auto save is on until a caller turns it off.
            m_autoSave = true;
            
            // The settings file goes in the folder of the MS_USERPREF path, as APMSettings.xml.
            string localTemp = Bentley.Internal.MicroStation.Environment.ExpandVariable("MS_USERPREF");
            if (!string.IsNullOrEmpty(localTemp))
            {
                m_savePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(localTemp), "APMSettings.xml");
            }
            else
            {
                // With no save path, the first Load fails and ValidateSavePath returns false.
                m_savePath = null;
            }

            // Save and Export write this version into the declaration; a loaded file's declaration
            // replaces it.
            m_version = "1.0";
        }

        /// <summary>
        ///  Load user setting data.
        /// </summary>
        /// <param name="filename">The file name of user setting file</param>
        /// <returns>
        ///  True: success. False: failure.
        /// </returns>
        /// <since>CONNECT Edition</since>
        public bool Load(string filename)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, the parser does not fetch DTDs or entities that the file refers
            // to.
            doc.XmlResolver = null;

            try
            {
                doc.Load(filename);
            }
            catch (System.Exception)
            {
                // A missing or malformed file leaves the current children as they were.
                return false;
            }

            // The list is cleared only once the file has parsed, but a failure below leaves it
            // partly filled.
            m_children.Clear();

            try
            {
                foreach (XmlNode node in doc.ChildNodes)
                {
                    if (typeof(XmlDeclaration) == node.GetType())
                    {
                        // Keeping the file's version means the next Save writes that same version
                        // back.
                        m_version = ((XmlDeclaration)node).Version;
                    }

                    // Each child of the root becomes a tool, whatever the root is named; a comment
                    // among them fails the cast and the whole load.
                    foreach (XmlElement toolElem in node)
                    {
                        ToolNodeTag nodeTag = new ToolNodeTag();
                        nodeTag.Load(toolElem);
                        m_children.Add(nodeTag);
                    }
                }
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///  Save user setting data.
        /// </summary>
        /// <param name="filename">The name of user setting file.</param>
        /// <returns>
        ///  True: success. False: failure.
        /// </returns>
        /// <since>CONNECT Edition</since>
        public bool Save(string filename)
        {
            XmlDocument doc = new XmlDocument();

            // Built as a processing instruction so the version comes from m_version; on reload it
            // parses as an XmlDeclaration.
            string attributes = string.Format("version=\"{0}\" encoding=\"UTF-8\"", m_version);
            doc.AppendChild(doc.CreateProcessingInstruction("xml", attributes));

            XmlElement parentElem = doc.CreateElement("Settings");

            foreach (SettingNodeTag node in m_children)
            {
                // Each node must build its element with this doc, because AppendChild rejects
                // nodes owned by another document.
                parentElem.AppendChild(node.Save(doc));
            }

            doc.AppendChild(parentElem);

            try
            {
                doc.Save(filename);
                // Child flags are cleared only after the write succeeds, so a failed save still
                // reports changes.
                foreach (SettingNodeTag node in m_children)
                    node.IsModified = false;
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///  Clear user setting data.
        /// </summary>
        /// <since>CONNECT Edition</since>
        public void Clear()
        {
            // The nodes' own child lists are emptied too, so any other holder of these nodes sees
            // them empty.
            foreach (SettingNodeTag node in m_children)
            {
                node.Children.Clear();
            }
            m_children.Clear();
        }
        
        /// <summary>
        ///  Sort node by local name
        /// </summary>
        /// <since>CONNECT Edition</since>
        public void SortByLocalName()
        {
            m_children.Sort(CompareByLocalName);
        }

        /// <summary>
        ///  Compare the names of two nodes as the current culture sorts them
        /// </summary>
        /// <since>CONNECT Edition</since>
        private static int CompareByLocalName(SettingNodeTag x, SettingNodeTag y)
        {
            // Order follows the user's culture and can differ between locales; List.Sort is not
            // stable, so equal names may swap.
            return string.Compare(x.Name, y.Name, StringComparison.CurrentCulture);
        }

        /// <summary>
        ///  Move node up
        /// </summary>
        /// <param name="index">node index</param>
        /// <since>CONNECT Edition</since>
        public void NodeMoveUp(int index)
        {
            // Index 0 has nowhere to go; out-of-range indexes are ignored.
            if (0 >= index || index >= m_children.Count)
            {
                return;
            }

            SettingNodeTag tag = m_children[index];

            m_children.Remove(tag);
            // For [A,B,C] and index 2, removing C and inserting at 1 gives [A,C,B].
            m_children.Insert(index - 1, tag);
        }

        /// <summary>
        ///  Move node down
        /// </summary>
        /// <param name="index">node index</param>
        /// <since>CONNECT Edition</since>
        public void NodeMoveDown(int index)
        {
            // The last index cannot move down; on an empty list Count - 1 is -1, so every index
            // returns here.
            if (0 > index || index >= (m_children.Count - 1))
            {
                return;
            }

            SettingNodeTag tag = m_children[index];

            m_children.Remove(tag);
            // After the removal, index + 1 is one past the old slot: for [A,B,C] and index 0 this
            // gives [B,A,C].
            m_children.Insert(index + 1, tag);
        }

        /// <summary>
        ///  Delete node
        /// </summary>
        /// <param name="index">node index</param>
        /// <since>CONNECT Edition</since>
        public void DeleteNode(int index)
        {
            if (0 > index || index >= m_children.Count)
            {
                return;
            }

            m_children.RemoveAt(index);
        }

        /// <summary>
        ///  Import file
        /// </summary>
        /// <param name="filename">the filename of imported file</param>
        /// <returns>
        ///  True: success. False: failure.
        /// </returns>
        /// <since>CONNECT Edition</since>
        public bool Import(string filename)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.Load(filename);
            }
            catch (System.Exception)
            {
                return false;
            }

            try
            {
                // If the user declines a version mismatch, nothing is merged.
                if (!ValidateXMLFileVersion(doc))
                {
                    return false;
                }

                // The answers are reset so each import asks the user again rather than reusing the
                // last import's choice.
                ImportMethodFactory.Instance.YesToAll = false;
                ImportMethodFactory.Instance.NoToAll = false;

                foreach (XmlNode parent in doc.ChildNodes)
                {
                    foreach (XmlElement child in parent)
                    {
                        ToolNodeTag node = new ToolNodeTag();
                        node.Load(child);

                        // A null method skips this node; an exception part way through keeps the
                        // nodes merged so far and returns false.
                        IImportMethod importMethod = ImportMethodFactory.Instance.GetImportMethod();

                        if (null != importMethod)
                        {
                            importMethod.Run(m_children, node);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                return false;
            }


            return true;
        }

        /// <summary>
        ///  Export file
        /// </summary>
        /// <param name="filename">the filename of exported file</param>
        /// <returns>
        ///  True: success. False: failure.
        /// </returns>
        /// <since>CONNECT Edition</since>
        public bool Export(string filename, List < SettingNodeTag > tags)
        {
            XmlDocument doc = new XmlDocument();

            string attributes = string.Format("version=\"{0}\" encoding=\"UTF-8\"", m_version);
            doc.AppendChild(doc.CreateProcessingInstruction("xml", attributes));

            XmlElement parentElem = doc.CreateElement("Settings");

            foreach (SettingNodeTag node in tags)
            {
                // Null entries in tags are skipped rather than written.
                if (null != node)
                {
                    parentElem.AppendChild(node.Save(doc));
                }
            }

            doc.AppendChild(parentElem);

            try
            {
                doc.Save(filename);
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Validate the attribute of version of XmlDocument object
        /// </summary>
        /// <param name="doc">The XmlDocument object to validate.</param>
        /// <returns>True if the specified XmlDocument has same version as this object's version,else
        /// ask the user to validate whether contiue to use the different version XmlDocument.
        /// </returns>
        /// <since>CONNECT Edition</since>
        public bool ValidateXMLFileVersion(XmlDocument doc)
        {
            // A file without a declaration passes without asking.
            if (typeof(XmlDeclaration) == doc.FirstChild.GetType())
            {
                XmlDeclaration dc = doc.FirstChild as XmlDeclaration;

                // This is an exact string match, so "1.0" and "1.00" count as different.
                if (false == m_version.Equals(dc.Version))
                {
                    // Only an explicit No rejects the file; Yes carries on with the import.
                    if (DialogResult.No == MessageBox.Show(APModelingInfoApp.Instance.GetLocalizedString("TXT_DifferentFileVersion"),
                        APModelingInfoApp.Instance.GetLocalizedString("FORM_ApmSetting"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        ///  Whether the document can be saved to its save path: the folder exists and a file there
        ///  is not read-only
        /// </summary>
        /// <since>CONNECT Edition</since>
        public bool ValidateSavePath()
        {
            // A root path has no parent directory, and Directory.Exists then returns false.
            if (string.IsNullOrEmpty(m_savePath) || !System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(m_savePath)))
            {
                return false;
            }
            // A file that does not exist yet counts as writable; only the read-only attribute is
            // checked.
            return !System.IO.File.Exists(m_savePath) || 0 == (System.IO.File.GetAttributes(m_savePath) & System.IO.FileAttributes.ReadOnly);
        }

        /// <summary>
        ///  Whether contain given tool node tag
        /// </summary>
        /// <param name="index">The index of the tool node</param>
        /// <param name="tag">Tool setting object</param>
        /// <returns>
        ///  true: found. false: not found.
        /// </returns>
        /// <since>CONNECT Edition</since>
        public bool ContainToolTag(ref int index, ToolNodeTag tag)
        {
            return ContainToolTag(ref index, tag.Name);
        }

        /// <summary>
        ///  Whether contain given tool node tag
        /// </summary>
        /// <param name="index">The index of the tool node</param>
        /// <param name="tagName">Tool setting name</param>
        /// <returns>
        ///  true: found. false: not found.
        /// </returns>
        /// <since>CONNECT Edition</since>
        public bool ContainToolTag(ref int index, string tagName)
        {
            // The first match wins, and the name match is case-sensitive; index is left unchanged
            // when nothing matches.
            for(int i = 0; i < m_children.Count; ++i)
            {
                if(m_children[i].Name == tagName)
                {
                    index = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///  Whether contain given item node tag
        /// </summary>
        /// <param name="tool">Tool tag</param>
        /// <param name="item">Item tag</param>
        /// <returns>
        ///  true: found false: not fouund
        /// </returns>
        /// <since>CONNECT Edition</since>
        public bool ContainItemTag(ToolNodeTag tool, ItemNodeTag item)
        {
            int index = 0;
            // Only the found flag matters here; the index is discarded.
            return ContainItemTag(ref index, tool, item.Name);
        }
        
        /// <summary>
        ///  Whether contain given item node tag
        /// </summary>
        /// <param name="index">The index of the item node</param>
        /// <param name="tool">Tool tag</param>
        /// <param name="itemName">Item name</param>
        /// <returns>
        ///  true: found false: not found
        /// </returns>
        /// <since>CONNECT Edition</since>
        public bool ContainItemTag(ref int index, ToolNodeTag tool, string itemName)
        {
            for (int i = 0; i < tool.Children.Count; ++i)
            {
                if (tool.Children[i].Name == itemName)
                {
                    index = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///  Get data option from user setting
        /// </summary>
        /// <param name="toolName">tool name</param>
        /// <param name="itemName">item name</param>
        /// <param name="curValue">current value</param>
        /// <param name="modelRef">active model reference</param>
        /// <returns>
        ///  A IDataOption object or null
        /// </returns>
        /// <seealso cref="IDataOption"/>
        /// <since>CONNECT Edition</since>
        public unsafe IDataOption GetDataOption(string toolName, string itemName, MSVariant* curValue, Bentley.Internal.MicroStation.ModelReference modelRef)
        {
            ItemNodeTag item = null;
            ToolNodeTag tool = null;
            int indexItem;
            int indexTool;

            // These start at -1 and are read only after a lookup has returned true.
            indexTool = -1;
            indexItem = -1;
            if (ContainToolTag(ref indexTool, toolName))
            {
                // The cast assumes every top-level child is a ToolNodeTag, which Load and Import
                // always add.
                tool = (ToolNodeTag)m_children[indexTool];

                if (ContainItemTag(ref indexItem, tool, itemName))
                {
                    item = (ItemNodeTag)tool.Children[indexItem];

                    if (null != item)
                    {
                        // A disabled item is reported the same way as a missing one.
                        if (!item.Enabled)
                        {
                            return null;
                        }

                        // This updates the stored item in place on each call; the caller gets the
                        // shared object, not a copy.
                        item.GenerateModulusList(curValue);
                        item.StandardStrings = DataOptionUtil.StringsFromValues(item, modelRef);
                    }
                    // A null entry in the list comes back as null.
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Indicate whether display active and inactive items in SettingDlg at the same time.
        /// </summary>
        /// <returns>True if need to display inactive and active items simultaneously,else false to
        /// display only active items in SettingDlg.
        /// </returns>
        /// <since>Connect</since>
        public bool DisplayInActiveItems
        {
            get { return m_displayInActiveToolsAndItems; }
            set { m_displayInActiveToolsAndItems = value; }
        }
        
        /// <summary>
        ///  whether this document has been modified
        /// </summary>
        /// <since>CONNECT Edition</since>
        public bool IsModified
        {
            get 
            {
                // The document's own flag is enough; otherwise any changed child marks it
                // modified.
                if (m_modified)
                {
                    return true;
                }

                foreach(SettingNodeTag node in m_children)
                {
                    if(node.IsModified)
                    {
                        return true;
                    }
                }
                return false;
            }
            set 
            { 
                m_modified = value;

                // Setting false also clears every child flag; setting true leaves the children
                // unchanged.
                if (!value)
                {
                    foreach (SettingNodeTag node in m_children)
                    {
                        node.IsModified = false;
                    }
                }
            }
        }

        /// <summary>
        ///  Whether auto save the settings when MicroStation exit
        /// </summary>
        /// <since>CONNECT Edition</since>
        public bool AutoSave
        {
            get { return m_autoSave; }
            set { m_autoSave = value; }
        }

        /// <summary>
        ///  The save path of user setting document
        /// </summary>
        /// <since>CONNECT Edition</since>
        public string SavePath
        {
            get { return m_savePath; }
            set { m_savePath = value; }
        }

        /// <summary>
        ///  Child nodes
        /// </summary>
        /// <since>CONNECT Edition</since>
        public List < SettingNodeTag > Children
        {
            get { return m_children; }
        }

        /// <summary>
        ///  The instance of ToolSettingDoc
        /// </summary>
        /// <since>CONNECT Edition</since>
        public static ToolSettingDoc Instance
        {
            get
            {
                // A failed load is ignored: the instance keeps an empty list and version 1.0, and
                // later calls do not retry.
                if (null == s_instance)
                {
                    s_instance = new ToolSettingDoc();

                    // Load xml file by save path
                    string filename = s_instance.m_savePath;

                    s_instance.Load(filename);
                }

                return s_instance;
            }
        }

        #region IDisposable Members

        /// <summary>
        ///  Dispose method
        /// </summary>
        /// <since>CONNECT Edition</since>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
