using System.Collections.Generic;
using Bentley.Ustn;
using Bentley.Ustn.Relationship;

namespace Bentley.APModeling.Info
{
    /// <summary>
    ///  Search the active design file: the tools its APM features use, with the parameter items they
    ///  have there; with Append also the tools registered with it
    /// </summary>
    /// <since>CONNECT Edition</since>
    internal class SearchFileMethod : BaseSearchMethod
    {
        /// <summary>
        ///  Implement method of BaseSearchMethod.Run: a tool not yet in the nodes joins them, a tool
        ///  already there gets the items it lacks
        /// </summary>
        /// <since>CONNECT Edition</since>
        public override unsafe bool Run(ref List<SettingNodeTag> nodes)
        {
            // The caller's list is kept and filled in place, so new and merged tools reach the
            // caller through nodes.
            m_nodeTags = nodes;
            return Search(DgnFileObj.GetActive());
        }

        /// <summary>
        ///  The tools found in a design file join m_nodeTags
        /// </summary>
        /// <param name="file">the design file</param>
        /// <returns>
        ///  true: the file has been searched. false: no file.
        /// </returns>
        /// <since>CONNECT Edition</since>
        protected unsafe bool Search(DgnFileObj* file)
        {
            if (null == file)
            {
                return false;
            }

            // One WString serves every call; it is destructed after each tool so the next call
            // fills it afresh.
            WString toolName;
            int count = DgnFileObj.GetFeatureCount(file);
            for (int i = 0; i < count; ++i)
            {
                NodeParameter* parameters = DgnFileObj.GetFeature(file, i, &toolName);
                AddTool(&toolName, parameters);
                // Destructed only after AddTool has used the name.
                WString.Destruct(&toolName);
            }

            // Registered tools come after the feature tools, so a tool found in both merges its
            // items into the entry built from the features.
            if (SearchMethodFactory.Instance.Append)
            {
                count = DgnFileObj.GetToolCount(file);
                for (int i = 0; i < count; ++i)
                {
                    NodeParameter* parameters = DgnFileObj.GetTool(file, i, &toolName);
                    AddTool(&toolName, parameters);
                    WString.Destruct(&toolName);
                }
            }
            return true;
        }

        private unsafe void AddTool(WString* toolName, NodeParameter* parameters)
        {
            ToolNodeTag found = new ToolNodeTag();
            found.Init(toolName, parameters);

            int count = NodeParameter.GetCount(parameters);
            for (int i = 0; i < count; ++i)
            {
                ItemNodeTag item = new ItemNodeTag();
                item.Name = NodeParameter.GetName(parameters, i);
                item.VarType = NodeParameter.GetVarType(parameters, i);
                item.Parent = found;
                found.Children.Add(item);
            }

            // Tools match by exact, case-sensitive name; a matching tag that is not a ToolNodeTag
            // makes the cast throw.
            ToolNodeTag tool = (ToolNodeTag)m_nodeTags.Find(delegate(SettingNodeTag tag) { return tag.Name == found.Name; });
            if (null == tool)
            {
                // A tool new to the list is always marked modified.
                found.IsModified = true;
                m_nodeTags.Add(found);
            }
            else
            {
                // An existing tool is marked modified only when the merge changed its child count.
                int itemCount = tool.Children.Count;
                tool.MergeItems(found);
                if (itemCount != tool.Children.Count)
                {
                    tool.IsModified = true;
                }
            }
        }
    }
}
