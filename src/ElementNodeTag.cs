/*
 * Makes each lock change refresh the WinForms TreeNode stored in the Tag of element, cell, APM
 * element and feature tree nodes. Each override first lets the base handle the change. It then
 * sets the node text to the name and lightens the text colour while the node is locked. The
 * element, cell and APM variants share SetNodeState, and the feature variant also shows a
 * question-mark image unless its tool is loaded and resolved.
 */
using System.Windows.Forms;
using System.Drawing;
using Bentley.Internal.MicroStation.Elements;
using Bentley.MicroStation.WinForms.Controls;


namespace Bentley.APModeling.Info
    {
    internal partial class ElementNodeTag : ElementNode
        {
        public ElementNodeTag (ElementEx element) : base (element) { }

        public override void OnLockChanged ()
            {
            base.OnLockChanged ();
            // Tag must hold the TreeNode; anything else makes SetNodeState return without changes.
            SetNodeState (Tag as TreeNode, this);
            }

        // the tree node shows the element's name, grey when it is locked
        public static void SetNodeState (TreeNode node, ElementNode element)
            {
            if (null == node || null == element)
                return;
            node.Text = element.Name;
            Color myColor = SystemColors.ControlText;
            // LightLight turns the normal control text colour into a much paler tint for locked
            // nodes.
            node.ForeColor = element.IsLocked ? ControlPaint.LightLight (myColor) : myColor;
            }
        }

    internal class CellNodeTag : CellNode
        {
        public CellNodeTag (ElementEx element) : base (element) { }

        public override void OnLockChanged()
            {
            base.OnLockChanged();
            ElementNodeTag.SetNodeState (Tag as TreeNode, this);
            }
        }

    internal class ApmElemNodeTag : ApmElemNode
        {
        public ApmElemNodeTag (ElementEx element) : base (element) { }

        public override void OnLockChanged ()
            {
            base.OnLockChanged ();
            ElementNodeTag.SetNodeState (Tag as TreeNode, this);
            }
        }

    internal class FeatureNodeTag : FeatureNode
        {
        public FeatureNodeTag (ApmElemNodeTag parent, int currentId) : base (parent, currentId) { }

        public override void OnLockChanged ()
            {
            base.OnLockChanged ();
            TreeNode node = Tag as TreeNode;
            if (null != node)
                {
                Color newColor;
                node.Text = base.Name;
                Color myColor = SystemColors.ControlText;
                if (base.IsLocked)
                    newColor = ControlPaint.LightLight (myColor);
                else
                    newColor = myColor;
                node.ForeColor = newColor;
                // When the feature is usable, its name is the image key, so the tree's image list
                // is expected to have an entry under that name; otherwise the Question image is
                // shown.
                node.ImageKey = (IsToolLoaded && IsResolved) ? base.Name : "Question";
                node.SelectedImageKey = (IsToolLoaded && IsResolved) ? base.Name : "Question";
                }
            }
        }
    }
