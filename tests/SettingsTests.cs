/*
 * Covers the settings dialog, the local variable dialog and the tool setting document behind them.
 * ToolSettingDoc is a process-wide instance, so it is cleared in Dispose after each test, and
 * OpenSettings points its save path into the test's folder before the dialog opens. Setting files
 * for import are built as XML text by Settings and Tool, imported under a chosen mode with the
 * tool tree reloaded, and compared as one line through Tools. The tests also edit grid cells as a
 * user would, search design files for their tools, and check how increment, minimum, maximum and
 * list bound the standard values of an item.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Ustn.APM;
using Ustation;
using Xunit;

namespace Bentley.APModeling.Info.Tests
{
    public class SettingsTests : System.IDisposable
    {
        // the setting document lives as long as the process: no tool settings for the other tests
        public void Dispose()
        {
            ToolSettingDoc.Instance.Clear();
        }

        // the settings dialog as the key-in opens it, its tool settings saved in the test's folder
        static SettingDlg OpenSettings(TestHost host)
        {
            host.Keyin("mdl load APModelingInfo");
            // The save path is set and the document cleared before the key-in, so the dialog opens
            // on an empty document and its saves go to this folder.
            ToolSettingDoc.Instance.SavePath = Path.Combine(host.Folder, "APMSettings.xml");
            ToolSettingDoc.Instance.Clear();
            host.Keyin("APModelingInfo setting open");
            return SettingDlg.Instance;
        }

        static void Edit(DataGridView grid, DataGridViewRow row, string column, string value)
        {
            // Goes through the grid's own edit cycle so that its validation and parsing run as
            // they would for typing; setting the cell value directly would skip them.
            grid.CurrentCell = row.Cells[column];
            grid.BeginEdit(false);
            grid.EditingControl.Text = value;
            grid.EndEdit();
        }

        static string Settings(params string[] tools)
        {
            // Each call writes a new temporary file holding the given tools inside one Settings
            // element.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Settings>" + string.Concat(tools) + "</Settings>");
            return file;
        }

        // a tool of version 1 or 2 with distance items, each "Name" or "Name=increment"
        static string Tool(string name, int version, params string[] items)
        {
            // Each item is split at '=': Length=1 gives Modulus 1, while a bare Radius gives an
            // empty Modulus. The version goes into the Version attribute that import compares
            // against.
            return "<SettingTag ToolName=\"" + name + "\" Version=\"" + version + "\">" + string.Concat(items.Select(i => i.Split('=')).Select(i =>
                "<ItemTag DisplayName=\"" + i[0] + "\" Enabled=\"True\" VarType=\"4\" Modulus=\"" + (i.Length > 1 ? i[1] : "") + "\" Minimum=\"\" Maximum=\"\" />")) + "</SettingTag>";
        }

        static void Import(DataImportMode mode, string file)
        {
            // The mode set on the shared factory applies to this import, and the reload makes the
            // dialog's tree show the resulting document.
            ImportMethodFactory.Instance.Mode = mode;
            Assert.True(ToolSettingDoc.Instance.Import(file));
            SettingDlg.Instance.ToolSetView.Reload();
        }

        // the tools of the setting document as "Name:item=increment,..."
        static string Tools()
        {
            // An item without an increment prints as Name= with nothing after it, for example
            // Fillet:Radius=.
            return string.Join(" ", ToolSettingDoc.Instance.Children.Select(t => t.Name + ":" + string.Join(",", t.Children.Cast<ItemNodeTag>().Select(i => i.Name + "=" + i.Modulus))));
        }

        static DataGridViewRow Row(DataGridView grid, string name)
        {
            // Rows are matched on the text in the second column.
            return grid.Rows.Cast<DataGridViewRow>().First(r => name == (string)r.Cells[1].Value);
        }

        [Fact]
        public void TheSettingDialogSavesANewGlobalVariableToTheDesignFile()
        {
            using (TestHost host = new TestHost())
            {
                SettingDlg dialog = OpenSettings(host);
                GvVariableView view = dialog.VariableView;
                // The design file's global variables appear in this order. G_Scale keeps its
                // expression, and G_Height's Status tooltip lists the elements and the
                // relationship that use it.
                Assert.Equal(new[] { "G_Height", "G_Count", "G_Scale" }, view.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["Name"].Value));
                Assert.Equal("G_Height/4", Row(view, "G_Scale").Cells["Value"].Value);
                Assert.NotNull(Row(view, "G_Height").Cells["Status"].Value);
                Assert.Equal("Cylinder B, Block E, Spacing E A", Row(view, "G_Height").Cells["Status"].ToolTipText);
                Assert.False(dialog.VarPageToolBar.BtnSave.Enabled);

                // A new row is added at index 3, after the three globals. The name 2nd is refused
                // with an error text before G_Width is taken.
                view.AddGlobalVariable();
                DataGridViewRow added = view.Rows[3];
                Edit(view, added, "Name", "2nd");
                Assert.NotEmpty(added.Cells["Name"].ErrorText);
                Edit(view, added, "Name", "G_Width");
                Edit(view, added, "Type", "Distance");
                // An incomplete expression is not taken, and the cell shows 0.0000. Save is
                // enabled only once a valid value is in, and turns off again after it is used.
                Edit(view, added, "Value", "G_Height*");
                Assert.Equal("0.0000", added.Cells["Value"].Value);
                Edit(view, added, "Value", "G_Height*2");
                Assert.True(dialog.VarPageToolBar.BtnSave.Enabled);
                Ui.Click(dialog.VarPageToolBar.BtnSave);
                Assert.False(dialog.VarPageToolBar.BtnSave.Enabled);
                // The save key-in writes the design file, and reloading it from disk shows the new
                // variable with its type and expression.
                host.Keyin("save");
                DgnVariable saved = DgnFile.Load(host.Session.File.FileName).GlobalVariables.Single(v => v.Name == "G_Width");
                Assert.Equal("Distance", saved.Type);
                Assert.Equal("G_Height*2", saved.Expression);

                Assert.Equal(new[] { "=", "#" }, dialog.InterpreterView.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[1].Value));
                // The locator option reaches the design file as soon as it is set, and closing the
                // dialog writes the tool settings to the save path.
                dialog.OtherSettingView.LocatorOption = LocatorOption.Never;
                Assert.Equal((int)LocatorOption.Never, host.Session.File.LocatorOption);
                dialog.Close();
                Assert.True(File.Exists(Path.Combine(host.Folder, "APMSettings.xml")));
            }
        }

        [Fact]
        public void TheLocalVariableDialogWritesANewVariableToTheElement()
        {
            using (TestHost host = new TestHost())
            {
                host.Keyin("mdl load APModelingInfo");
                string[] shown = null;
                string refused = null;
                // The handler runs on the dialog once BuildAndShowDlg opens it. It records the
                // rows shown, adds a row with the first toolbar item after W and H, and keeps the
                // error text of W+ before entering W+1 and accepting.
                Ui.WhenOpen<LocalVariableDlg>(dialog =>
                {
                    LocalVariableView view = dialog.LocVarView;
                    shown = view.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Name"].Value + "=" + r.Cells["Value"].Value).ToArray();
                    Ui.Click(dialog.LocaVarToolStrip.Items[0]);
                    DataGridViewRow added = view.Rows[2];
                    Edit(view, added, "Name", "D");
                    Edit(view, added, "Type", "Distance");
                    Edit(view, added, "Value", "W+");
                    refused = added.Cells["Value"].ErrorText;
                    Edit(view, added, "Value", "W+1");
                    ((Button)dialog.AcceptButton).PerformClick();
                });
                LocalVariableDlg.BuildAndShowDlg(true, new ApmElemNode(new ElementEx(Element.FromId(1001, ModelReference.Active))));
                Assert.Equal(new[] { "W=5.0000", "H=W*2" }, shown);
                Assert.NotEmpty(refused);
                // Accepting writes D to the element's own variables with the last valid
                // expression.
                DgnVariable d = host.Session.File.FindElement(1001).Apm.Variables.Single(v => v.Name == "D");
                Assert.Equal("Distance", d.Type);
                Assert.Equal("W+1", d.Expression);
            }
        }

        [Fact]
        public void ImportKeepsOverwritesOrMergesToolsAndAsksAboutAnotherVersion()
        {
            using (TestHost host = new TestHost())
            {
                OpenSettings(host);
                // Keep leaves the Block already present with Length=1 and only adds the new
                // Fillet.
                Import(DataImportMode.Keep, Settings(Tool("Block", 2, "Length=1")));
                string other = Settings(Tool("Block", 2, "Length=5", "Width=2"), Tool("Fillet", 1, "Radius"));
                Import(DataImportMode.Keep, other);
                Assert.Equal("Block:Length=1 Fillet:Radius=", Tools());
                // Cover replaces Block with the file's version. The tree node tags are the
                // document's own tool objects, not copies.
                Import(DataImportMode.Cover, other);
                Assert.Equal("Block:Length=5,Width=2 Fillet:Radius=", Tools());
                Assert.Same(ToolSettingDoc.Instance.Children[0], SettingDlg.Instance.ToolSetView.TreeView.Nodes[0].Tag);
                // Merge appends Height to the existing Block items. Fillet keeps its empty
                // increment, even though the file has two Fillet entries with increments.
                Import(DataImportMode.Merge, Settings(Tool("Block", 2, "Height=3"), Tool("Fillet", 1, "Radius=1"), Tool("Fillet", 1, "Radius=2")));
                Assert.Equal("Block:Length=5,Width=2,Height=3 Fillet:Radius=", Tools());
                // a tool twice in one file: the second overwrites the first
                Import(DataImportMode.Cover, Settings(Tool("Rotate", 1, "Angle=1"), Tool("Rotate", 1, "Angle=2"), Tool("Attach", 1)));
                Assert.EndsWith("Rotate:Angle=2 Attach:", Tools());

                // Version 3 differs from the stored Block's version. The conflict dialog's No
                // keeps the old tool, Yes takes the new one, and the tree marks the changed tool
                // with an asterisk.
                string newer = Settings(Tool("Block", 3, "Length=9"));
                Ui.WhenOpen<VersionConflictDlg>(dialog => ((Button)dialog.Controls["button_No"]).PerformClick());
                Import(DataImportMode.Cover, newer);
                Assert.StartsWith("Block:Length=5,", Tools());
                Ui.WhenOpen<VersionConflictDlg>(dialog => ((Button)dialog.Controls["button_Yes"]).PerformClick());
                Import(DataImportMode.Cover, newer);
                Assert.StartsWith("Block:Length=9 ", Tools());
                Assert.Equal("Block *", SettingDlg.Instance.ToolSetView.TreeView.Nodes[0].Text);

                string exported = Path.Combine(host.Folder, "export.xml");
                // Exporting the first two tools and loading that file replaces the document with
                // just those two.
                Assert.True(ToolSettingDoc.Instance.Export(exported, ToolSettingDoc.Instance.Children.Take(2).ToList()));
                string before = Tools();
                Assert.True(ToolSettingDoc.Instance.Load(exported));
                Assert.Equal(string.Join(" ", before.Split(' ').Take(2)), Tools());
            }
        }

        [Fact]
        public void SearchCollectsTheToolsOfTheDesignFileOrOfTheDesignFilesOfAFolder()
        {
            using (TestHost host = new TestHost())
            {
                SettingDlg dialog = OpenSettings(host);
                ToolStripItem search = ((ToolStrip)dialog.ToolSetView.Panel1.Controls[0]).Items[0];
                // CurrentFile collects every tool the open design file uses, each item with an
                // empty increment, and Block comes in with version 2.
                SearchMethodFactory.Instance.Mode = DataSearchMode.CurrentFile;
                SearchMethodFactory.Instance.Append = false;
                Ui.WhenOpen<SearchDlg>(d => ((Button)d.AcceptButton).PerformClick());
                search.PerformClick();
                Assert.Equal("Block:Length=,Width=,Height=,Corner= Rotate:Angle=,Axis= Cylinder:Radius=,Height= Pattern:Count=,Spacing=,Target= Fillet:Radius= Attach:Target= Align:Source=,Target=,Offset=", Tools());
                Assert.Equal(2u, ((ToolNodeTag)ToolSettingDoc.Instance.Children[0]).Version);
                Assert.Equal("Block *", dialog.ToolSetView.TreeView.Nodes[0].Text);

                // With Append on, the new Shell tool is added at the end and the tools already
                // there are kept.
                host.Session.File.Tools.Add(new DgnTool { Name = "Shell", Items = { new DgnToolItem { Name = "Thickness", Type = "Distance" } } });
                SearchMethodFactory.Instance.Append = true;
                Ui.WhenOpen<SearchDlg>(d => ((Button)d.AcceptButton).PerformClick());
                search.PerformClick();
                Assert.EndsWith("Align:Source=,Target=,Offset= Shell:Thickness=", Tools());

                string deep = Path.Combine(host.Folder, "lib", "deep");
                Directory.CreateDirectory(deep);
                // A copy of the design file, with its first feature's tool renamed to Chamfer, is
                // saved two levels down. Only a recursive search of lib finds it, and the
                // Recursive setting is unchanged after each search.
                DgnFile part = DgnFile.Load(host.Session.File.FileName);
                part.Models[0].Elements[0].Apm.Features[0].Tool = "Chamfer";
                part.Save(Path.Combine(deep, "part.dgn"));
                SearchMethodFactory.Instance.Mode = DataSearchMode.SpecialDirectory;
                SearchMethodFactory.Instance.Folder = Path.Combine(host.Folder, "lib");
                SearchMethodFactory.Instance.Append = false;
                foreach (bool recursive in new[] { false, true })
                {
                    SearchMethodFactory.Instance.Recursive = recursive;
                    Ui.WhenOpen<SearchDlg>(d => ((Button)d.AcceptButton).PerformClick());
                    search.PerformClick();
                    Assert.Equal(recursive, SearchMethodFactory.Instance.Recursive);
                    Assert.Equal(recursive, Tools().Contains("Chamfer:Length=,Width=,Height=,Corner="));
                }
            }
        }

        [Fact]
        public void TheGridTakesIncrementMinimumMaximumAndListInModelUnitsAndTheyBoundTheStandardValues()
        {
            using (TestHost host = new TestHost())
            {
                SettingDlg dialog = OpenSettings(host);
                dialog.TabControl.SelectedTab = dialog.TabControl.ToolSetPage;
                Import(DataImportMode.Keep, Settings(Tool("Block", 2, "Length", "Width")));
                // IsModified is cleared after the import, so the asterisk seen later comes from
                // the grid edits alone.
                ToolSettingDoc.Instance.IsModified = false;
                dialog.ToolSetView.TreeView.SelectedNode = dialog.ToolSetView.TreeView.Nodes[0];
                DataGridView grid = dialog.ToolSetView.GridView.DataGridView;
                Assert.Equal("Length", grid.Rows[0].Cells["Item"].Value);
                Assert.Equal("Distance", grid.Rows[0].Cells["Type"].Value);

                // Maximum 12000mm is stored in model units as 12. The list takes both commas and
                // semicolons and is rewritten with commas.
                Edit(grid, grid.Rows[0], "Increment", "2");
                Edit(grid, grid.Rows[0], "Minimum", "0");
                Edit(grid, grid.Rows[0], "Maximum", "12000mm");
                Edit(grid, grid.Rows[0], "List", "0.5, 1;1.5");
                Assert.Equal("12", grid.Rows[0].Cells["Maximum"].Value);
                Assert.Equal("0.5, 1, 1.5", grid.Rows[0].Cells["List"].Value);
                Assert.Equal("Block *", dialog.ToolSetView.TreeView.Nodes[0].Text);
                // Entering the same Minimum again keeps the asterisk; only saving followed by
                // RefreshNode clears it.
                Edit(grid, grid.Rows[0], "Minimum", "0");
                Assert.Equal("Block *", dialog.ToolSetView.TreeView.Nodes[0].Text);
                Assert.True(ToolSettingDoc.Instance.Save(Path.Combine(host.Folder, "saved.xml")));
                dialog.ToolSetView.TreeView.RefreshNode();
                Assert.Equal("Block", dialog.ToolSetView.TreeView.Nodes[0].Text);

                // The three values are held as doubles: increment 2, minimum 0 and maximum 12.
                ItemNodeTag length = (ItemNodeTag)ToolSettingDoc.Instance.Children[0].Children[0];
                Assert.Equal(new object[] { 2.0, 0.0, 12.0 }, new[] { length.Modulus, length.MinValue, length.MaxValue });
                // A clone with no increment is unequal to the original in both directions.
                ItemNodeTag noIncrement = (ItemNodeTag)length.Clone();
                noIncrement.Modulus = null;
                Assert.False(length.Equals(noIncrement));
                Assert.False(noIncrement.Equals(length));
                // The Length item of element 1001 takes its data option from the Block setting:
                // the three list values, then 4 through 12 in steps of the increment 2, none above
                // the maximum 12. Height, which has no setting, gets no data option.
                ApmElemNode node = new ApmElemNode(new ElementEx(Element.FromId(1001, ModelReference.Active)));
                node.FillChildren();
                FeatureNode block = (FeatureNode)node.Children[0];
                block.FillChildren();
                IDataOption option = block.Children.OfType<DataItemNode>().First(d => d.Name == "Length").DataOption;
                Assert.Equal(new object[] { 0.5, 1.0, 1.5, 4.0, 6.0, 8.0, 10.0, 12.0 }, option.StandardValues);
                Assert.Null(block.Children.OfType<DataItemNode>().First(d => d.Name == "Height").DataOption);

                dialog.Close();
                // Closing saved the document to the save path, and loading that file brings back
                // the maximum of 12.
                Assert.True(ToolSettingDoc.Instance.Load(Path.Combine(host.Folder, "APMSettings.xml")));
                Assert.Equal(12.0, ((ItemNodeTag)ToolSettingDoc.Instance.Children[0].Children[0]).MaxValue);
            }
        }
    }
}
