// Stand-in for MicroStation's Design Explorer actions (Bentley.DesignExplorer.Action): the items of a
// node's context menu, with a label localized through the action's IStringLocalizer, an image of its image
// list, an enabled state and the function run on the selected nodes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.DesignExplorer
{
    public enum ActionType
    {
        None,
        Invalid,
    }

    // both kinds are context-menu items here
    public enum ActionItemType
    {
        MenuItem,
        ContextMenu,
    }

    [Flags]
    public enum ActionSubSet : uint
    {
        Extension = 1,
        ModelIndependent = 2,
        MonikerIndependent = 4,
        MultiSelect = 8,
    }

    public class Action
    {
        readonly string m_labelKey;
        readonly string m_imageKey;
        readonly Func<List<NavigatorNode>, int> m_function;
        readonly IStringLocalizer m_localizer;
        readonly ImageList m_images;

        // type, itemType, subSet (ActionSubSet flags or a DesignExplorerOrigin), priority, parameter and owner are
        // not used by the stand-in
        public Action(string name, string labelKey, string imageKey, ActionType type, ActionItemType itemType,
                      Func<List<NavigatorNode>, int> function, uint subSet, int priority, object parameter,
                      IStringLocalizer localizer, ImageList images, object owner)
        {
            Name = name;
            m_labelKey = labelKey;
            m_imageKey = imageKey;
            m_function = function;
            m_localizer = localizer;
            m_images = images;
            IsEnabled = true;
        }

        public string Name { get; private set; }
        public bool IsEnabled { get; set; }

        public string Label
        {
            get
            {
                string label = null == m_localizer ? null : m_localizer.GetLocalizedString(m_labelKey);
                return string.IsNullOrEmpty(label) ? m_labelKey : label;
            }
        }

        internal Image Image
        {
            get { return null == m_images || string.IsNullOrEmpty(m_imageKey) || !m_images.Images.ContainsKey(m_imageKey) ? null : m_images.Images[m_imageKey]; }
        }

        // the function's status (0: success)
        public int Invoke(List<NavigatorNode> nodes)
        {
            return null == m_function ? 0 : m_function(nodes);
        }
    }
}
