/*
 * Drives the APModelingInfo tools through key-ins on a TestHost session: a tool is started,
 * elements are picked by id, and the result is read back from the design file. Feature goes
 * through a freshly built info node, and Parameter reads the element's stored parameters. The
 * application has to be loaded before any tool key-in.
 */
using System.Linq;
using System.Windows.Forms;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Xunit;

namespace Bentley.APModeling.Info.Tests
{
    public class ToolTests
    {
        /// <summary>
        /// A new node is built on each call, so it reflects the element after any change.
        /// </summary>
        static FeatureNode Feature(long id, string name)
        {
            return TestHost.ApmNode(id).Children.OfType<FeatureNode>().First(f => f.Name == name);
        }

        /// <summary>
        /// Feature and parameter are zero-based positions in the element's stored data.
        /// </summary>
        static Ustation.DgnParameter Parameter(TestHost host, long id, int feature, int index)
        {
            return host.Session.File.FindElement(id).Apm.Features[feature].Parameters[index];
        }

        [Fact]
        public void ClearAndFixMonikerChangeThePickedElement()
        {
            using (TestHost host = new TestHost())
            {
                host.Keyin("mdl load APModelingInfo");
                // The clear tool refuses 1007 with a message, removes the APM data of 1001 and
                // stays active for further picks.
                host.Keyin("APModelingInfo apm clear");
                host.Keyin("point 1007");
                Assert.Contains("Element 1007 not accepted ", host.Session.Messages);
                host.Keyin("point 1001");
                Assert.Null(host.Session.File.FindElement(1001).Apm);
                Assert.True(host.Session.HasActiveTool);

                host.Keyin("APModelingInfo apm fixmoniker");
                host.Keyin("point 1005");
                // 1005 gives nothing to change, while 1002's Pattern feature starts unresolved and
                // its third parameter is set to an element moniker pointing at 1003.
                Assert.Contains("Element 1005 not modified", host.Session.Messages);
                Assert.False(Feature(1002, "Pattern").IsResolved);
                host.Keyin("point 1002");
                Assert.Equal("Element", Parameter(host, 1002, 1, 2).Moniker);
                Assert.Equal("1003", Parameter(host, 1002, 1, 2).Value);
                Assert.True(Feature(1002, "Pattern").IsResolved);
            }
        }

        [Fact]
        public void SelectApmInTheBaseCSRowMakesTheSelectedElementTheBaseCS()
        {
            using (TestHost host = new TestHost())
            using (Form form = new Form())
            {
                host.Keyin("mdl load APModelingInfo");
                ECPropertyPane pane = new ECPropertyPane();
                pane.Instances = Bentley.Properties.PropertyManager.Instance.GetElementProperties(Element.FromId(1005, ModelReference.Active), (ECPropertyPane.PropertyCategory)(-1), false);
                form.Controls.Add(pane);
                form.Show();
                GridItem baseCS = Ui.Row(pane, "Locator", "Base CS");
                // Choosing the Select APM entry in the Base CS row starts a pick that needs a
                // selection.
                baseCS.PropertyDescriptor.SetValue(null, new BaseCS(BaseCS.CSType.Apm, "Select APM...", null));

                host.Keyin("point");
                // A point with nothing selected only reports; after 1001 is selected, the point
                // writes APM:1001 as 1005's base CS and ends the tool.
                Assert.Contains("Select elements first", host.Session.Messages);
                host.Keyin("select 1001");
                host.Keyin("point");
                Assert.Equal("APM:1001", host.Session.File.FindElement(1005).Apm.Locator.BaseCS);
                Assert.False(host.Session.HasActiveTool);
            }
        }
    }
}
