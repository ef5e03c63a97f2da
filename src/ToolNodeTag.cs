using System;
using Bentley.Ustn;
using Bentley.Ustn.Relationship;
using System.Xml;
using System.Windows.Forms;
using Bentley.Internal.MicroStation;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// A tool entry in the settings tree, holding a name, a version and ItemNodeTag children.
    /// </summary>
    internal unsafe class ToolNodeTag : SettingNodeTag
    {
        private TreeNode m_node;
        private uint m_version;

        public TreeNode Node
        {
            get { return m_node; }
            set { m_node = value; }
        }
        public uint Version
        {
            get { return m_version; }
            set { m_version = value; }
        }

        /// <summary>
        /// Indicate weather this tool object only contains inactive items.
        /// </summary>
        /// <returns>True if the tool doesn't contain actived item nodes or it doesn't contain item nodes at all,else false.</returns>
        /// <since>Connect Edition</since>
        public bool OnlyContainInActive()
        {
            // A tool with no children returns false. Only a tool with at least one child, all of
            // them disabled, returns true.
            if (0 == Children.Count) return false;

            foreach (ItemNodeTag node in Children)
            {
                if ((bool)node.Enabled)
                    return false;
            }

            return true;
        }

        /// <summary>
        ///  Validate the version information
        /// </summary>
        /// <param name="version">version</param>
        /// <returns>
        ///  True, yes or yes to all. False, no, no to all.
        /// </returns>
        /// <remarks>
        ///  This method maybe create a new dialog.
        /// </remarks>
        /// <since>CONNECT Edition</since>
        public bool ValidateVersion(uint version)
        {
            if (version == this.m_version) return true;
            // YesToAll is checked before NoToAll, so if both are set the version is accepted.
            if (ImportMethodFactory.Instance.YesToAll) return true;
            if (ImportMethodFactory.Instance.NoToAll) return false;

            using (VersionConflictDlg dlg = new VersionConflictDlg())
            {
                DialogResult dr = dlg.ShowDialog(SettingDlg.Instance);

                if (DialogResult.Yes == dr)
                {
                    // This stores the dialog's YesToAll choice, so later mismatches can be
                    // accepted without asking again.
                    ImportMethodFactory.Instance.YesToAll = dlg.YesToAll;
                    return true;
                }
                else if (DialogResult.Cancel == dr)
                {
                    // Cancel rejects this tool and every later mismatch, without showing the
                    // dialog again.
                    ImportMethodFactory.Instance.NoToAll = true;
                    return false;
                }
            }
            // Any other result rejects only this tool and leaves both flags unchanged.
            return false;
        }

        /// <summary>
        /// Initialize the current object with an input user tag name and a NodeParameter object.
        /// </summary>
        /// <param name="toolName">the user data tag name</param>
        /// <param name="input">the NodeParameter object to be loaded into the tool.</param>
        /// <returns>True if successfully initialize the current object,else false.</returns>
        /// <since>CONNECT Edition</since>
        public bool Init(WString* toolName, NodeParameter* input)
        {
            Name = new string(ECCWrapper.GetStringWrapper(toolName));

            m_version = input->GetUserDataVersion();
            // Clearing the children keeps a re-initialised tool from keeping items from its
            // earlier contents.
            this.Children.Clear();
            return true;
        }

        /// <summary>
        ///  Merge the new data to the old tool
        /// </summary>
        /// <param name="tool">new data</param>
        /// <returns>
        ///  merged data
        /// </returns>
        /// <since>CONNECT Edition</since>
        public ToolNodeTag MergeItems(ToolNodeTag tool)
        {
            // don't merge between same objects.
            if (this == tool) return this;

            int index = 0;
            bool add = true;

            // The loop walks backwards so that inserting at index keeps the source order. For
            // this=[A] and tool=[A,B,C], C is appended to give [A,C] with index 1. B is then
            // inserted at 1 to give [A,B,C], and A is found and skipped.
            for (int i = tool.Children.Count - 1; i >= 0; --i)
            {
                ItemNodeTag newItem = (ItemNodeTag)tool.Children[i];

                // ContainItemTag receives index by ref. After a match, add stays false, so later
                // missing items are inserted at index rather than appended.
                if (ToolSettingDoc.Instance.ContainItemTag(ref index, this, newItem.Name)) 
                {
                    add = false;
                }
                else if (add)
                {
                    // The same ItemNodeTag objects now sit in both tools' child lists.
                    this.Children.Add(newItem);
                    index = this.Children.Count - 1;
                    add = false;
                }
                else
                {
                    this.Children.Insert(index, newItem);
                }
            }
            return this;
        }

        /// <summary>
        /// Provide an additional information about current object for Debug.
        /// </summary>
        /// <returns>The user tag name of current object.</returns>
        /// <since>Connect Edition</since>
        public override string ToString()
        {
            return Name;
        }

        #region override methods
        
        /// <summary>
        ///  Load node tag
        /// </summary>
        /// <param name="xe">xml element</param>
        /// <seealso cref="SettingNodeTag.Load"/>
        /// <since>CONNECT Edition</since>
        public override bool Load(XmlElement xe)
        {
            // Other element names are rejected before any field is changed.
            if ("SettingTag" != xe.Name)
            {
                return false;
            }

            this.Name = xe.GetAttribute("ToolName");

            // The text is parsed as an int and then cast, so "-1" becomes 4294967295. A missing or
            // non-numeric attribute throws.
            uint temp = (uint)int.Parse(xe.GetAttribute("Version"));
            this.m_version = temp;

            // The foreach casts every child node to XmlElement, so text or comment children throw
            // InvalidCastException.
            foreach (XmlElement node in xe.ChildNodes)
            {
                ItemNodeTag nodeTag = new ItemNodeTag();
                nodeTag.Parent = this;
                nodeTag.Load(node);
                this.Children.Add(nodeTag);
            }

            return true;
        }
        /// <summary>
        ///  Save node tag
        /// </summary>
        /// <param name="doc">xml doc</param>
        /// <returns>
        ///  xml element
        /// </returns>
        /// <seealso cref="SettingNodeTag.Save"/>
        /// <since>CONNECT Edition</since>
        public override XmlElement Save(XmlDocument doc)
        {
            // The element and attribute names must match the ones Load reads.
            XmlElement parent = doc.CreateElement("SettingTag");
            parent.SetAttribute("ToolName", Name);

            foreach (SettingNodeTag node in Children)
            {
                parent.AppendChild(node.Save(doc));
            }

            uint temp = this.m_version;
            parent.SetAttribute("Version", temp.ToString()); 

            return parent;
        }
        #endregion
    }
}
