/*
 * Exercises the add-in's own dialogs through key-ins and toolbars: the information dialog with its
 * element tree, property pane and buttons, the relationships dialog, and the lock tool. Each test
 * starts a fresh TestHost, opens what it needs by key-in, and then checks the stored APM data
 * through Apm, so every change made in the UI is looked for on the element itself. The helpers
 * find tree nodes by a path of texts, buttons by their tool tip, and the pane as the first control
 * of the property panel.
 */
using System.Linq;
using System.Windows.Forms;
using Bentley.ECObjects.UI;
using Ustation;
using Xunit;

namespace Bentley.APModeling.Info.Tests
{
    public class InfoDialogTests
    {
        static InfoTreeView Open(TestHost host)
        {
            host.Keyin("mdl load APModelingInfo");
            host.Keyin("APModelingInfo dialog open");
            return InfoDialog.Instance.TreeView;
        }

        /// <summary>
        /// Walks the path one level at a time, taking the first node whose text matches. A missing
        /// name throws from First, and an empty path gives null.
        /// </summary>
        static TreeNode Node(InfoTreeView tree, params string[] path)
        {
            TreeNodeCollection nodes = tree.Nodes;
            TreeNode node = null;
            foreach (string name in path)
            {
                node = nodes.Cast<TreeNode>().First(n => n.Text == name);
                nodes = node.Nodes;
            }
            return node;
        }

        static ToolStripItem Button(string toolTip)
        {
            return InfoDialog.Instance.ToolStrip.Items.Cast<ToolStripItem>().First(i => i.ToolTipText == toolTip);
        }

        static ECPropertyPane Pane()
        {
            return (ECPropertyPane)InfoDialog.Instance.PropPane.Controls[0];
        }

        static DgnApm Apm(TestHost host, long id)
        {
            return host.Session.File.FindElement(id).Apm;
        }

        [Fact]
        public void TheDialogShowsTheElementsAndTheRowsOfASelectedFeature()
        {
            using (TestHost host = new TestHost())
            {
                InfoTreeView tree = Open(host);
                // Top-level nodes come in this order, with relationships after the elements, and
                // Cell D holds its own elements as children.
                Assert.Equal(new[] { "Block A", "Cylinder B", "Fillet C", "Cell D", "Line", "Circle", "Align A B", "Spacing E A" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(new[] { "Block E", "Cell line" }, Node(tree, "Cell D").Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.NotEqual(System.Drawing.SystemColors.ControlText, Node(tree, "Fillet C").ForeColor);

                // Selecting a feature node fills the pane with that feature's rows. Next Element
                // moves the selection to the following top-level node.
                tree.SelectedNode = Node(tree, "Block A", "Block");
                Assert.Equal("10.0000", Ui.Text(Ui.Row(Pane(), "Input", "Length")));
                Assert.True(Button("Next Element").Enabled);
                Button("Next Element").PerformClick();
                Assert.Equal("Cylinder B", tree.SelectedNode.Text);

                // Close disposes the dialog, so HasInstance turns false. Toggle opens the dialog
                // when there is none and closes it when there is one.
                host.Keyin("APModelingInfo dialog close");
                Assert.False(InfoDialog.HasInstance);
                host.Keyin("APModelingInfo dialog toggle");
                Assert.True(InfoDialog.Instance.Adapter.Visible);
                host.Keyin("APModelingInfo dialog toggle");
                Assert.False(InfoDialog.HasInstance);
            }
        }

        [Fact]
        public void AValueEditedInThePaneReachesTheElement()
        {
            using (TestHost host = new TestHost())
            {
                InfoTreeView tree = Open(host);
                tree.SelectedNode = Node(tree, "Cylinder B", "Pattern");
                // The typed expression is on the element at once, and ApplyModifiedNodes
                // afterwards leaves it unchanged.
                Ui.Type(Ui.Row(Pane(), "Input", "Spacing"), "G_Height/2");
                Assert.Equal("G_Height/2", Apm(host, 1002).Features[1].Parameters[1].Expression);
                InfoDialog.Instance.TreeView.ApplyModifiedNodes();
                Assert.Equal("G_Height/2", Apm(host, 1002).Features[1].Parameters[1].Expression);
            }
        }

        [Fact]
        public void LockAndUnlockFromTheToolbarAndRemoveAFeature()
        {
            using (TestHost host = new TestHost())
            {
                InfoTreeView tree = Open(host);
                tree.SelectedNode = Node(tree, "Block A");
                ToolStripSplitButton lockButton = (ToolStripSplitButton)Button("Lock");
                // LockWithEditable disables the element's APM while the node still reads as not
                // locked.
                lockButton.DropDownItems["LockWithEditable"].PerformClick();
                Assert.False(Apm(host, 1001).Enabled);
                Assert.False(((ApmElemNode)tree.SelectedNode.Tag).IsLocked);

                // W is changed on the stored data, then UnLockWithReevaluate enables the APM again
                // and reevaluates. Height becomes 12, twice the new W of 6, just as its earlier
                // 10.0000 was twice 5.
                Apm(host, 1001).Variables[0].Value = "6";
                lockButton.DropDownItems["UnLockWithReevaluate"].PerformClick();
                Assert.True(Apm(host, 1001).Enabled);
                Assert.Equal("12", Apm(host, 1001).Features[0].Parameters[2].Value);

                tree.SelectedNode = Node(tree, "Block A", "Rotate");
                Button("Remove").PerformClick();
                Assert.Single(Apm(host, 1001).Features);
                Assert.Single(Node(tree, "Block A").Nodes);
            }
        }

        [Fact]
        public void TheDimensionsButtonGivesHandlesThatDragAValue()
        {
            using (TestHost host = new TestHost())
            {
                InfoTreeView tree = Open(host);
                tree.SelectedNode = Node(tree, "Block A", "Block");
                Button("Dimensions").PerformClick();
                Assert.True(host.Session.HasActiveTool);
                // The first point on the Length handle is at 10,0,0 and the second at 13,0.3,0,
                // which sets Length to 13. The stored end drops the 0.3 off the axis and reads
                // 13,0,0.
                host.Keyin("point 1001 10 0 0");
                host.Keyin("point 1001 13 0.3 0");
                Assert.Equal("13", Apm(host, 1001).Features[0].Parameters[0].Value);
                Assert.Equal("13,0,0", Apm(host, 1001).Features[0].Parameters[0].End);

                // A reset between the Width handle's two points leaves its expression W in place,
                // and a second click on Dimensions ends the tool.
                host.Keyin("point 1001 0 5 0");
                host.Keyin("reset");
                host.Keyin("point 1001 0 7 0");
                Assert.Equal("W", Apm(host, 1001).Features[0].Parameters[1].Expression);
                Button("Dimensions").PerformClick();
                Assert.False(host.Session.HasActiveTool);
            }
        }

        [Fact]
        public void TheRelationshipsDialogListsAndLocksTheRelationships()
        {
            using (TestHost host = new TestHost())
            {
                host.Keyin("mdl load APModelingInfo");
                host.Keyin("APModelingInfo nongraphic open");
                GvRelationsListView list = NonGraphicsDlg.Instance.ListView;
                // Each row joins the name, the tool, a count and the parameter text. The second
                // relationship already shows the Lock image.
                Assert.Equal(new[] { "Align A B|Align|2|Source = 1001, Target = 1002, Offset = 2.0000", "Spacing E A|Align|2|Source = 1005, Target = 1001, Offset = 4.0000" },
                    list.Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))));
                Assert.Equal("Lock", list.Items[1].ImageKey);

                list.Items[0].Selected = true;
                // Locking the selected first row disables the APM of element 2001 and swaps its
                // image. PMDialog then opens the information dialog with the selected relationship
                // chosen.
                Ui.Click(NonGraphicsDlg.Instance.RelPageToolBar.Lock);
                Assert.False(Apm(host, 2001).Enabled);
                Assert.Equal("Lock", list.Items[0].ImageKey);

                list.Items[1].Selected = true;
                Ui.Click(NonGraphicsDlg.Instance.RelPageToolBar.PMDialog);
                Assert.Equal("Spacing E A", InfoDialog.Instance.TreeView.SelectedNode.Text);
            }
        }

        [Fact]
        public void TheLockToolLocksAsItsOptionsSay()
        {
            using (TestHost host = new TestHost())
            {
                host.Keyin("mdl load APModelingInfo");
                // With the default options, a point on 1001 leaves 1001 enabled and locks 1005.
                // Checking Selected makes the tool lock the picked element itself.
                host.Keyin("APModelingInfo apm lock");
                host.Keyin("point 1001");
                Assert.True(Apm(host, 1001).Enabled);
                Assert.False(Apm(host, 1005).Enabled);

                LockApmForm options = Application.OpenForms.OfType<LockApmForm>().Single();
                options.Controls.OfType<CheckBox>().First(c => c.Text == "Selected").Checked = true;
                host.Keyin("point 1002");
                Assert.False(Apm(host, 1002).Enabled);
                // A point on element 1007 is refused with a message. Unlocking from 1001 later
                // enables 1005 again.
                host.Keyin("point 1007");
                Assert.Contains("Element 1007 not accepted ", host.Session.Messages);

                host.Keyin("APModelingInfo apm unlock");
                host.Keyin("point 1001");
                Assert.True(Apm(host, 1005).Enabled);
            }
        }

        [Fact]
        public void RefreshReloadsTheTree()
        {
            using (TestHost host = new TestHost())
            {
                InfoTreeView tree = Open(host);
                // The rename shows only after the refresh key-in reloads the tree; node 4 is the
                // one shown as Line before.
                host.Session.File.FindElement(1007).Name = "Axis line";
                host.Keyin("APModelingInfo refresh");
                Assert.Equal("Axis line", tree.Nodes[4].Text);
            }
        }
    }
}
