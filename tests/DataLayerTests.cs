/*
 * Checks the add-in's data layer without any window. After the add-in is loaded by key-in,
 * TestHost.ApmNode and TestHost.Item give an element's node tree and the evaluated items of its
 * features. The tests read values back as the four-decimal strings the nodes hold, write a changed
 * item through a native variant, and follow the tool-change event of the application instance.
 */
using System.Linq;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Ustn;
using Bentley.Ustn.Relationship;
using Ustation;
using Xunit;

namespace Bentley.APModeling.Info.Tests
{
    public class DataLayerTests
    {
        [Fact]
        public void TheNodeTreeHoldsTheFeaturesAndTheirEvaluatedItems()
        {
            using (TestHost host = new TestHost())
            {
                host.Keyin("mdl load APModelingInfo");
                ApmElemNode block = TestHost.ApmNode(1001);
                Assert.Equal(new[] { "Block", "Rotate" }, block.Children.Select(c => c.Name));
                // Length is a plain value, while Width below keeps its expression W and still
                // shows the evaluated 5.0000.
                Assert.Equal("10.0000", TestHost.Item(block, "Block", "Length").ValueString);
                DataItemNode width = TestHost.Item(block, "Block", "Width");
                Assert.True(width.IsExpression);
                Assert.Equal("W", width.Expression);
                Assert.Equal("5.0000", width.ValueString);
                Assert.Equal("10.0000", TestHost.Item(block, "Block", "Height").ValueString);
                Assert.Equal("30.0000", TestHost.Item(block, "Rotate", "Angle").ValueString);
                Assert.False(block.IsLocked);

                // A second element with the same Block feature gives its own Height, so items are
                // read per element and not per tool.
                Assert.Equal("2.0000", TestHost.Item(TestHost.ApmNode(1005), "Block", "Height").ValueString);
                Assert.True(TestHost.ApmNode(1003).IsLocked);
            }
        }

        [Fact]
        public unsafe void AChangedItemReachesTheElement()
        {
            using (TestHost host = new TestHost())
            {
                host.Keyin("mdl load APModelingInfo");
                DataItemNode length = TestHost.Item(TestHost.ApmNode(1001), "Block", "Length");
                MSVariantEx variant;
                // The variant is built from the item and filled from text, then handed to
                // SetVariant. It lives in this stack frame and is destructed only after SetVariant
                // has taken it.
                Module1.MSVariantExConstruct(&variant, length);
                Assert.True(Module1.MSVariantExSetFromString(&variant, "W*3", true));
                length.SetVariant((MSVariant*)&variant);
                Module1.MSVariantExDestruct(&variant);
                Assert.True(length.IsModified);

                // IsModified stays true until SynchrToElement writes the item back. After that the
                // stored expression is W*3 and the re-read value is 15.0000, three times W's 5.
                Assert.True(length.SynchrToElement());
                Assert.False(length.IsModified);
                DgnParameter stored = host.Session.File.FindElement(1001).Apm.Features[0].Parameters[0];
                Assert.Equal("W*3", stored.Expression);
                Assert.Equal("15.0000", TestHost.Item(TestHost.ApmNode(1001), "Block", "Length").ValueString);
            }
        }

        [Fact]
        public void LoadingAnApmToolReachesTheAddIn()
        {
            using (TestHost host = new TestHost())
            {
                host.Keyin("mdl load APModelingInfo");
                ToolEventArgs heard = null;
                // The handler keeps the last event so the assertions can check its tool name and
                // its Loaded action. Element 1003, locked in the first test, reads as unlocked
                // once Fillet is loaded.
                APModelingInfoApp.Instance.ToolChanged += (sender, e) => heard = e;
                host.Keyin("mdl load Fillet");
                Assert.Equal("Fillet", heard.ToolName);
                Assert.Equal(ToolAction.Loaded, heard.Action);
                Assert.False(TestHost.ApmNode(1003).IsLocked);
            }
        }
    }
}
