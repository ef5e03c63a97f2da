/*
 * Drives the host's element information window with the add-in loaded. The APM node of a selected
 * element appears with its feature nodes, and picking a property row in the grid hilites the
 * element. The node's actions lock, unlock and remove features on the stored element, and the tree
 * and its colours follow.
 */
using System.Linq;
using System.Windows.Forms;
using Bentley.DesignExplorer;
using Bentley.ECObjects.UI;
using Xunit;

namespace Bentley.APModeling.Info.Tests
{
    public class ExplorerTests
    {
        [Fact]
        public void TheElementInformationWindowShowsTheApmNodesAndTheirActionsWork()
        {
            using (TestHost host = new TestHost())
            {
                host.Keyin("mdl load APModelingInfo");
                host.Keyin("select 1001");
                host.Keyin("elementinfo");
                DesignExplorerDialog window = DesignExplorerDialog.ElementInformation;
                Assert.Equal(new[] { "Block", "Rotate" }, window.FindNode("Block A").Nodes.Cast<TreeNode>().Select(n => n.Text));

                window.Tree.SelectedNode = window.FindNode("Block");
                ECPropertyPane pane = (ECPropertyPane)window.PropertyGrid.WinformsPropertyGrid;
                // Picking a row of a feature is enough to hilite its element, 1001, and no other.
                pane.SelectedGridItem = Ui.Row(pane, "Input", "Length");
                Assert.Equal(1001, host.Session.Hilited.Single().Id);

                window.Tree.SelectedNode = window.FindNode("Block A");
                Assert.Equal(new[] { "Remove", "Lock", "Variable", "Setting" }, window.GetActions(window.SelectedNavigatorNode).Select(a => a.Name));
                window.InvokeAction("Lock");
                Assert.False(host.Session.File.FindElement(1001).Apm.Enabled);
                // A locked node is drawn in GrayText; unloading the Block tool further down greys
                // it the same way.
                Assert.Equal(System.Drawing.SystemColors.GrayText, window.FindNode("Block A").ForeColor);
                window.InvokeAction("Unlock");

                window.Tree.SelectedNode = window.FindNode("Rotate");
                // Removing Rotate leaves a single feature on the element and drops the Rotate node
                // from the tree.
                window.InvokeAction("Remove");
                Assert.Single(host.Session.File.FindElement(1001).Apm.Features);
                Assert.Null(window.FindNode("Rotate"));

                host.Keyin("mdl unload Block");
                Assert.Equal(System.Drawing.SystemColors.GrayText, window.FindNode("Block A").ForeColor);
            }
        }
    }
}
