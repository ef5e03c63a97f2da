/*
 * Checks the APM rows the add-in adds to the host's element properties. Each test builds an
 * ECPropertyPane for element 1001 in a form, types into its rows through the Ui helpers, and reads
 * the stored element back through DgnApmView. The rows keep expressions, convert units to the
 * stored values, and refuse text they can't read with a message. They can also be bounded to
 * standard values and can open the expression editor, whose result is written to the element and
 * its evaluated items.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Xunit;

namespace Bentley.APModeling.Info.Tests
{
    public class PropertyPaneTests
    {
        // the add-in loaded, and the element properties of an element in the host's property pane, shown in the form
        static ECPropertyPane Pane(TestHost host, Form form, long id)
        {
            host.Keyin("mdl load APModelingInfo");
            ECPropertyPane pane = new ECPropertyPane();
            pane.Instances = Bentley.Properties.PropertyManager.Instance.GetElementProperties(Element.FromId(id, ModelReference.Active), (ECPropertyPane.PropertyCategory)(-1), false);
            form.Controls.Add(pane);
            form.Show();
            return pane;
        }

        [Fact]
        public void TheElementPropertiesOfAnApmElementShowItsRowsAndWriteThem()
        {
            using (TestHost host = new TestHost())
            using (Form form = new Form())
            {
                ECPropertyPane pane = Pane(host, form, 1001);
                // Input rows show each feature's parameters, with an expression such as W shown as
                // its text. Locator rows show the placement, and Scale is trimmed before
                // comparing.
                Assert.Equal("10.0000", Ui.Text(Ui.Row(pane, "Input", "Length")));
                Assert.Equal("W", Ui.Text(Ui.Row(pane, "Input", "Width")));
                Assert.Equal("30.0000", Ui.Text(Ui.Row(pane, "Input", "Angle")));
                Assert.Equal("0.0000", Ui.Text(Ui.Row(pane, "Locator", "Angle")));
                Assert.Equal("1.00000", Ui.Text(Ui.Row(pane, "Locator", "Scale")).Trim());
                Assert.Equal("WCS", Ui.Text(Ui.Row(pane, "Locator", "Base CS")));

                // the rows of another element with the same tool, asked for next, leave this element's instances as they were
                Bentley.Properties.PropertyManager.Instance.GetElementProperties(Element.FromId(1005, ModelReference.Active), (ECPropertyPane.PropertyCategory)(-1), false);
                Assert.All(pane.Instances.SelectMany(i => i.ClassDefinition.Properties), p => Assert.Equal(1001, ((IPropertyData)((Bentley.ECObjects.Lightweight.LightweightProperty)p).PropertyData).Element.Element.ElementID));
                // The Block class carries four rows: the Length, Width, Height and Corner that the
                // search test also lists for Block.
                Assert.Equal(4, pane.Instances.First(i => i.ClassDefinition.Name == "Block").ClassDefinition.Properties.Count());

                // Each typed value lands on the element at once: a plain number in Value, W*3 as
                // an Expression, and the locator scale.
                Ui.Type(Ui.Row(pane, "Input", "Length"), "12.5");
                Assert.Equal("12.5", host.Session.File.FindElement(1001).Apm.Features[0].Parameters[0].Value);
                Ui.Type(Ui.Row(pane, "Input", "Height"), "W*3");
                Assert.Equal("W*3", host.Session.File.FindElement(1001).Apm.Features[0].Parameters[2].Expression);
                Ui.Type(Ui.Row(pane, "Locator", "Scale"), "2");
                Assert.Equal("2", host.Session.File.FindElement(1001).Apm.Locator.Scale.Value);
            }
        }
    
        [Fact]
        public void RowsKeepExpressionsParseTheirUnitsAndRefuseBadText()
        {
            using (TestHost host = new TestHost())
            using (Form form = new Form())
            {
                ECPropertyPane pane = Pane(host, form, 1001);
                DgnApmView element = new DgnApmView(host, 1001);

                // pi/4 is stored as 45, the same angle in degrees. 250mm is stored as 0.25, so the
                // expected values take the metre as the stored unit.
                Ui.Type(Ui.Row(pane, "Input", "Angle"), "pi/4");
                Assert.Equal("45", element.Parameter(1, 0).Value);
                // An origin given as 1,2,G_Height is kept as an expression rather than evaluated.
                Ui.Type(Ui.Row(pane, "Locator", "Origin"), "1,2,G_Height");
                Assert.Equal("1,2,G_Height", element.Apm.Locator.Origin.Expression);
                Ui.Type(Ui.Row(pane, "Input", "Length"), "250mm");
                Assert.Equal("0.25", element.Parameter(0, 0).Value);

                // a culture with a decimal comma: numbers still show with the point they are read back with
                System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                try
                {
                    Assert.Equal("1.00000", Ui.Text(Ui.Row(pane, "Locator", "Scale")).Trim());
                }
                finally
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                }

                // Text with a unit the row can't read leaves the stored 0.25 untouched and adds an
                // error message naming the row and the text.
                Ui.Type(Ui.Row(pane, "Input", "Length"), "12 parsecs");
                Assert.Equal("0.25", element.Parameter(0, 0).Value);
                Assert.Contains(host.Session.Messages, m => m.StartsWith("Error: Invalid value: Length = 12 parsecs"));

                GridItem width = Ui.Row(pane, "Input", "Width");
                Bentley.ECObjects.Schema.IECProperty property = ((ECEnumerablePropertyDescriptor)width.PropertyDescriptor).PropertyValue.Property;
                // GetStandardValuesExclusive reports whichever exclusive flag was last set. With
                // the flag set, the text 2.0000 maps to the native 2.0, and typing 3, which is not
                // in the list, throws.
                StandardUITypeEditor.SetStandardValues(property, false, new[] { "1.0000", "2.0000" }, new object[] { 1.0, 2.0 });
                Assert.False(width.PropertyDescriptor.Converter.GetStandardValuesExclusive((ITypeDescriptorContext)width));
                StandardUITypeEditor.SetStandardValues(property, true, new[] { "1.0000", "2.0000" }, new object[] { 1.0, 2.0 });
                Assert.True(width.PropertyDescriptor.Converter.GetStandardValuesExclusive((ITypeDescriptorContext)width));
                Assert.Equal(2.0, StandardUITypeEditor.GetStandardNativeValue(((ECEnumerablePropertyDescriptor)width.PropertyDescriptor).PropertyValue, "2.0000"));
                Assert.ThrowsAny<System.Exception>(() => Ui.Type(width, "3"));
            }
        }

        [Fact]
        public void TheExpressionEditorRefusesABadExpressionAndWritesAGoodOne()
        {
            using (TestHost host = new TestHost())
            using (Form form = new Form())
            {
                ECPropertyPane pane = Pane(host, form, 1001);
                // The editor is checked on its own first: an expression ending in an operator
                // fails verification, and the complete G_Height*2 passes.
                using (ExpDlg dialog = new ExpDlg())
                {
                    dialog.ConverterType = Bentley.Ustn.Relationship.MSVariant.VARTYPE.Distance;
                    dialog.IsVectorEditor = false;
                    dialog.Expression = "G_Height*";
                    Assert.False(dialog.VerifyExpression());
                    dialog.Expression = "G_Height*2";
                    Assert.True(dialog.VerifyExpression());
                }

                GridItem width = Ui.Row(pane, "Input", "Width");
                // The handler is registered before Execute opens the editor for the Width row. It
                // expects W, and lists the local variables W and H ahead of the globals, then
                // accepts W+G_Height.
                Ui.WhenOpen<ExpDlg>(open =>
                {
                    Assert.Equal("W", open.Expression);
                    Assert.Equal(new[] { "W", "H", "G_Height", "G_Count", "G_Scale" }, ((ListView)open.Controls["m_lvVariables"]).Items.Cast<ListViewItem>().Select(i => i.Text));
                    open.Expression = "W+G_Height";
                    ((Button)open.AcceptButton).PerformClick();
                });
                EditorFactory.GetMethod(((ECEnumerablePropertyDescriptor)width.PropertyDescriptor).PropertyValue).Execute();
                // The expression reaches the element, and the evaluated item reads 13.0000: W's 5
                // plus G_Height, so G_Height evaluates to 8 in the test file.
                Assert.Equal("W+G_Height", new DgnApmView(host, 1001).Parameter(0, 1).Expression);
                Assert.Equal("13.0000", TestHost.Item(TestHost.ApmNode(1001), "Block", "Width").ValueString);
            }
        }

        // the stored APM data of an element
        sealed class DgnApmView
        {
            /// <summary>
            /// Looks the element up again on every call, so each read sees what the last edit
            /// stored rather than a copy taken earlier.
            /// </summary>
            readonly TestHost m_host;
            readonly long m_id;
            public DgnApmView(TestHost host, long id) { m_host = host; m_id = id; }
            public Ustation.DgnApm Apm { get { return m_host.Session.File.FindElement(m_id).Apm; } }
            public Ustation.DgnParameter Parameter(int feature, int index) { return Apm.Features[feature].Parameters[index]; }
        }
    }
}
