using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ustation;
using Xunit;

namespace Bentley.APModeling.Info.Tests
{
    // the MicroStation stand-in on a copy of the sample design, with the user preferences in a folder of the test's own
    public sealed class TestHost : IDisposable
    {
        public readonly string Folder;
        public readonly Session Session;

        public TestHost(string prefsFolder = null)
        {
            // a new folder for each host, so tests never share a design or preferences; Dispose
            // deletes it
            Folder = Path.Combine(Path.GetTempPath(), "apm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            string sample = Path.Combine(Folder, "sample.dgn");
            // the edits of a test go to this copy, not to the sample beside the test binaries
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.dgn"), sample);
            // set before the session opens; passing another host's folder lets a test see the
            // preferences that host left; the variable is process-wide, so hosts in one process
            // share the last value
            System.Environment.SetEnvironmentVariable("MS_USERPREF", Path.Combine(prefsFolder ?? Folder, "personal.upf"));
            Session = new Session(sample);
        }

        // the node of an APM element of the active model, its features filled
        public static ApmElemNode ApmNode(long id)
        {
            // the cast throws when the element's node is not an APM node
            ApmElemNode node = (ApmElemNode)ElementNode.CreateNode(new ElementEx(Bentley.Internal.MicroStation.Elements.Element.FromId(id, Bentley.Internal.MicroStation.ModelReference.Active)));
            node.FillChildren();
            return node;
        }

        // a data item of a feature of that node
        public static DataItemNode Item(ApmElemNode node, string feature, string item)
        {
            // First throws when no feature or item has the name; children are filled before they
            // are searched
            FeatureNode featureNode = node.Children.OfType<FeatureNode>().First(f => f.Name == feature);
            featureNode.FillChildren();
            return featureNode.Children.OfType<DataItemNode>().First(d => d.Name == item);
        }

        public void Keyin(string text)
        {
            bool done = Session.Keyin(text);
            // a keyin fails on a false return or on a recorded error, and the session's messages
            // become the failure text
            Assert.True(done && null == Session.LastError, string.Join("\n", Session.Messages));
        }

        public void Dispose()
        {
            // the session exits before the folder holding its open design is deleted
            Session.Exit();
            Directory.Delete(Folder, true);
        }
    }

    // the windows as a user drives them
    public static class Ui
    {
        // a click on a tool strip button, as the strip hears it (Mono's PerformClick does not tell the strip)
        public static void Click(ToolStripItem item)
        {
            typeof(ToolStrip).GetMethod("OnItemClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(item.Owner, new object[] { new ToolStripItemClickedEventArgs(item) });
        }

        // acts on the dialog of the type once it shows (a modal dialog blocks the test until it closes)
        public static void WhenOpen<T>(Action<T> act) where T : Form
        {
            // a Windows Forms timer ticks on the message loop, so it still fires while a modal
            // dialog runs its own loop
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (null != form)
                {
                    // stopped before acting, so the action runs once even if it opens another
                    // modal dialog
                    timer.Dispose();
                    act(form);
                }
            };
            timer.Start();
        }

        // a row of a property grid, under its category
        public static GridItem Row(PropertyGrid pane, string category, string label)
        {
            // climbs from the selected item to the root, so the grid must already have a selected
            // item
            GridItem root = pane.SelectedGridItem;
            while (null != root.Parent)
                root = root.Parent;
            // depth-first under the category; the first row with the label wins
            return Rows(root.GridItems.Cast<GridItem>().First(c => c.Label == category)).First(item => item.Label == label);
        }

        static System.Collections.Generic.IEnumerable<GridItem> Rows(GridItem item)
        {
            foreach (GridItem child in item.GridItems)
            {
                yield return child;
                foreach (GridItem grandChild in Rows(child))
                    yield return grandChild;
            }
        }

        public static string Text(GridItem row)
        {
            // converted with the row as context, as the grid shows it
            return row.PropertyDescriptor.Converter.ConvertToString((ITypeDescriptorContext)row, row.Value);
        }

        // text typed into the row
        public static void Type(GridItem row, string text)
        {
            ITypeDescriptorContext context = (ITypeDescriptorContext)row;
            // the text goes through the row's own converter, as if typed into the grid
            row.PropertyDescriptor.SetValue(null, row.PropertyDescriptor.Converter.ConvertFromString(context, text));
        }
    }
}
