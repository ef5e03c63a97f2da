using System;
using System.Collections.Generic;

namespace Bentley.APModeling.Info
{
    /// <summary>
    ///  Data import mode
    /// </summary>
    /// <since>CONNECT Edition</since>
    internal enum DataImportMode
    {
        /// <summary>
        ///  Not change the old setting data
        /// </summary>
        /// <since>CONNECT Edition</since>
        Keep,

        /// <summary>
        ///  Overwrite the old setting data if setting name is same
        /// </summary>
        /// <since>CONNECT Edition</since>
        Cover,

        /// <summary>
        ///  Merge the old setting data and the new setting data
        /// </summary>
        /// <since>CONNECT Edition</since>
        Merge,
    }

    /// <summary>
    ///  Interface for data import mode
    /// </summary>
    /// <since>CONNECT Edition</since>
    internal interface IImportMethod
    {
        /// <summary>
        ///  Import data
        /// </summary>
        /// <param name="nodes">old data</param>
        /// <param name="tag">new data</param>
        /// <returns>
        ///  true: success flase: failure
        /// </returns>
        /// <since>CONNECT Edition</since>
        bool Run(List<SettingNodeTag> nodes, ToolNodeTag tag);
    }

    /// <summary>
    ///  Base data import mode class
    /// </summary>
    /// <since>CONNECT Edition</since>
    internal abstract class BaseImportMethod : IImportMethod
    {
        /// <summary>
        ///  See a member named m_nodeTags in class BaseSearchMethod
        /// </summary>
        /// <since>CONNECT Edition</since>
        protected List<SettingNodeTag> m_nodeTags;
        
        /// <summary>
        ///  Actual operate code for data import
        /// </summary>
        /// <param name="nodes">old data</param>
        /// <param name="tag">new data</param>
        /// <returns>
        ///  true: success flase: failure
        /// </returns>
        /// <since>CONNECT Edition</since>
        public abstract bool Run(List<SettingNodeTag> nodes, ToolNodeTag tag);

        /// <summary>
        ///  Validate version information 
        /// </summary>
        /// <param name="tag">new data</param>
        /// <returns>
        ///  True: old version == new version.
        ///  False: user selects not to overwrite
        /// </returns>
        /// <since>CONNECT Edition</since>
        protected bool ValidateTagVersion(ToolNodeTag tag)
        {
            // ContainToolTag returns an index that is used as a position in m_nodeTags. Run must
            // assign m_nodeTags to the searched list before this call.
            int index = 0;

            if (ToolSettingDoc.Instance.ContainToolTag(ref index, tag))
            {
                uint oldVersion = ((ToolNodeTag)m_nodeTags[index]).Version;
                // When this returns false, Cover and Merge stop before changing the list.
                return tag.ValidateVersion(oldVersion);
            }

            // No tag with the same identity exists, so there is nothing to overwrite and the
            // import goes ahead.
            return true;
        }
    }

    /// <summary>
    ///  Specialized data import class
    /// </summary>
    /// <seealso cref="DataImportMode.Keep"/>
    /// <since>CONNECT Edition</since>
    internal class KeepMethod : BaseImportMethod
    {
        /// <summary>
        ///  Implement method of BaseSearchMethod.Run
        /// </summary>
        /// <since>CONNECT Edition</since>
        public override bool Run(List<SettingNodeTag> nodes, ToolNodeTag tag)
        {
            m_nodeTags = nodes;
            tag.IsModified = true;

            int index = 0;

            // An existing tag with the same identity wins. The imported tag is dropped, no version
            // is checked, and Run still returns true.
            if (!ToolSettingDoc.Instance.ContainToolTag(ref index, tag))
            {
                m_nodeTags.Add(tag);
            }

            return true;
        }
    }

    /// <summary>
    ///  Specialized data import class
    /// </summary>
    /// <seealso cref="DataImportMode.Cover"/>
    /// <since>CONNECT Edition</since>
    internal class CoverMethod : BaseImportMethod
    {
        /// <summary>
        ///  Implement method of BaseSearchMethod.Run
        /// </summary>
        /// <since>CONNECT Edition</since>
        public override bool Run(List<SettingNodeTag> nodes, ToolNodeTag tag)
        {
            m_nodeTags = nodes;

            // The version check runs before any change, so a refusal leaves the list and the tree
            // untouched.
            if (!ValidateTagVersion(tag))
            {
                return false;
            }

            tag.IsModified = true;

            int index = 0;

            if (ToolSettingDoc.Instance.ContainToolTag(ref index, tag))
            {
                ToolNodeTag oldTag = (ToolNodeTag)m_nodeTags[index];
                // The old tag's tree node is reused. Pointing node.Tag at the new entry makes the
                // tree show the imported data without rebuilding the node.
                System.Windows.Forms.TreeNode node = oldTag.Node;

                m_nodeTags[index] = tag;

                // node is null when the old tag has no tree node; then only the list entry is
                // replaced.
                tag.Node = node; if (null != node) node.Tag = m_nodeTags[index];
            }
            else
            {
                m_nodeTags.Add(tag);
            }

            return true;
        }
    }

    /// <summary>
    ///  Specialized data import class
    /// </summary>
    /// <seealso cref="DataImportMode.Merge"/>
    /// <since>CONNECT Edition</since>
    internal class MergeMethod : BaseImportMethod
    {
        /// <summary>
        ///  Implement method of BaseSearchMethod.Run
        /// </summary>
        /// <since>CONNECT Edition</since>
        public override bool Run(List<SettingNodeTag> nodes, ToolNodeTag tag)
        {
            m_nodeTags = nodes;

            if (!ValidateTagVersion(tag))
            {
                return false;
            }

            // A tag that merges into an existing one starts unmodified; only a newly added tag is
            // marked modified at once.
            tag.IsModified = false;

            int index = 0;
            int childIndex = 0;

            if (!ToolSettingDoc.Instance.ContainToolTag(ref index, tag))
            {
                tag.IsModified = true;
                m_nodeTags.Add(tag);
                return true;
            }

            ToolNodeTag oldTag = (ToolNodeTag)m_nodeTags[index];
            uint oldVersion = oldTag.Version;

            // compare the item from oldTag to tag
            foreach(ItemNodeTag item in tag.Children )
            {
                // not exist in oldTag
                if (!ToolSettingDoc.Instance.ContainItemTag(ref childIndex, oldTag, item.Name))
                {
                    // One imported item name missing from the old tag is enough to merge, so the
                    // search stops there.
                    oldTag.IsModified = true;
                    break;
                }
            }

            // oldTag may already be modified from earlier edits. In that case the merge runs even
            // when every item name matches.
            if (oldTag.IsModified)
            {
                // The newer version becomes the base. For example, with old 2 and new 3, the
                // imported tag takes in the old items and replaces the old tag. With old 3 and new
                // 3, the old tag takes in the imported items and stays.
                if (oldVersion < tag.Version)
                {
                    tag.MergeItems(oldTag);
                    System.Windows.Forms.TreeNode node = oldTag.Node;

                    m_nodeTags[index] = tag;
                    // Rebinds the existing tree node to the replacing tag, as Cover does.
                    tag.Node = node; if (null != node) node.Tag = tag;
                }
                else
                {
                    oldTag.MergeItems(tag);
                }

                // m_nodeTags[index] is whichever tag now holds the merged items.
                m_nodeTags[index].IsModified = true;            
            }
            
            // Also returns true when nothing was merged.
            return true;
        }

    }

    /// <summary>
    ///  Data import method factory
    /// </summary>
    /// <since>CONNECT Edition</since>
    internal sealed class ImportMethodFactory
    {
        /// <summary>
        ///  The only instance of ImportMethodFactory.
        /// </summary>
        /// <since>CONNECT Edition</since>
        static private ImportMethodFactory s_instance;

        /// <summary>
        ///  Data import mode
        /// </summary>
        /// <since>CONNECT Edition</since>
        private DataImportMode m_mode;
        
        /// <summary>
        ///  If the attribute values are true, overwrite the other same name items
        /// </summary>
        /// <since>CONNECT Edition</since>
        private bool m_yesToAll;
        /// <summary>
        /// Defaults to false, like m_yesToAll.
        /// </summary>
        private bool m_noToAll;

        /// <summary>
        ///  Private constructor
        /// </summary>
        /// <since>CONNECT Edition</since>
        private ImportMethodFactory() {}
        
        /// <summary>
        ///  Get IImportMethod object according to DataImportMode.
        /// </summary>
        /// <returns>
        ///  The IImportMethod instance
        /// </returns>
        /// <since>CONNECT Edition</since>
        public IImportMethod GetImportMethod()
        {
            // Each call creates a new method object, so the m_nodeTags of one Run is never shared
            // with another.
            IImportMethod importMethod = null;

            DataImportMode mode = Mode;

            switch (mode)
            {
                case DataImportMode.Keep:
                    {
                        importMethod = new KeepMethod();
                        break;
                    }
                case DataImportMode.Cover:
                    {
                        importMethod = new CoverMethod();
                        break;
                    }
                case DataImportMode.Merge:
                    {
                        importMethod = new MergeMethod();
                        break;
                    }
            }

            // The result is null only for a mode outside the three enum members.
            return importMethod;
        }

        /// <summary>
        ///  The instance of ImportMethodFactory
        /// </summary>
        /// <since>CONNECT Edition</since>
        public static ImportMethodFactory Instance
        {
            get
            {
                // The instance is created on first access. Mode, YesToAll and NoToAll then last
                // across imports in this single instance.
                if (null == s_instance)
                {
                    s_instance = new ImportMethodFactory();
                }

                return s_instance;
            }
        }

        /// <summary>
        ///  Data import mode
        /// </summary>
        /// <since>CONNECT Edition</since>
        public DataImportMode Mode
        {
            // Defaults to Keep, the first enum member.
            get { return m_mode; }
            set { m_mode = value; }
        }

        /// <summary>
        ///  If the attribute values are true, overwrite the other items, else show a message every time
        /// </summary>
        /// <since>CONNECT Edition</since>
        public bool YesToAll
        {
            get { return m_yesToAll; }
            set { m_yesToAll = value; }
        }
        public bool NoToAll
        {
            get { return m_noToAll; }
            set { m_noToAll = value; }
        }
    }
}
