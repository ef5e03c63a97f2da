using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Reflection;

using Bentley.Interop.MicroStationDGN;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.XML;
using Bentley.APModeling.Controls;
using Bentley.MicroStation.WinForms.Controls;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// Implements a custom UI type editor that supports a specific class of standard values for an IECProperty.
    /// </summary>
    internal partial class StandardUITypeEditor : ECPropertyUITypeEditor
    {
        /// <summary>
        /// Strings for ECClasses that define ValueMap options.
        /// </summary>
        private static string ValuesClassName = "ApmStandardValuesType";

        /// <summary>
        /// Window from the DropDownControl method
        /// </summary>
        private IWindowsFormsEditorService m_edSvc = null;

        /// <summary>
        /// The current value.
        /// </summary>
        private object m_value = null;

        /// <summary>
        /// Closes drop dpwn service and assigns m_value to the selected item of the sender list box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnEditorItemSelected(object sender, EventArgs args)
        {
            // Only the list box carries a selection. From any other sender, m_value keeps the
            // value EditValue started with.
            StandardValuesListBox listBox = sender as StandardValuesListBox;
            if (null != listBox)
            {
                m_value = listBox.SelectedValue;
            }
            // Closing the drop-down lets the blocked DropDownControl call in EditValue return, and
            // EditValue then returns m_value.
            m_edSvc.CloseDropDown();
            m_edSvc = null;
        }

        /// <summary>
        /// Closes drop dpwn service.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnEditorEscapePressed(object sender, EventArgs args)
        {
            // m_value is not touched here, so Escape hands back the value the edit started with
            // and the edit is cancelled.
            m_edSvc.CloseDropDown();
            m_edSvc = null;
        }

        /// <summary>
        /// The standard values attribute of the property being edited, or null.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        internal static IECInstance GetStandardValuesInstance(ITypeDescriptorContext context)
        {
            // Any missing link in this chain yields null, which the callers read as "no standard
            // values".
            if (null == context || null == context.PropertyDescriptor) return null;
            IECPropertyValue propValue = ECMultiInstancePropertyAdapter.GetPropertyValueFromPropertyDescriptor(context.PropertyDescriptor);
            if (null == propValue || null == propValue.Property) return null;
            IECCustomAttributeContainer container = propValue.Property as IECCustomAttributeContainer;
            // The lookup is by the class name ApmStandardValuesType, the same name
            // SetStandardValues gives the attribute class it attaches.
            return null == container ? null : container.GetCustomAttributes(ValuesClassName);
        }

        /// <summary>
        /// Returns the ValueMap array of the property's standard values attribute, or null when
        /// there is no property, attribute or array.
        /// </summary>
        private static IECArrayValue GetStandardValueMap(IECPropertyValue propValue)
        {
            if (null != propValue && null != propValue.Property)
            {
                IECInstance customAttrib = (propValue.Property as IECCustomAttributeContainer).GetCustomAttributes(ValuesClassName);
                if (null == customAttrib) return null;
                return customAttrib["ValueMap"] as IECArrayValue;
            }
            return null;
        }

        #region IECUITypeEditor members
        /// <summary>
        /// Gets the editor style ListBox if GetStandardValues returns true.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Without the standard values attribute the base editor decides the style. With it, a
            // drop-down is offered only when there is an instance to edit.
            if (null == GetStandardValuesInstance(context)) return base.GetEditStyle(context);

             if (null != context && null != context.Instance)
                 return UITypeEditorEditStyle.DropDown;

            return base.GetEditStyle(context);
        }

        /// <summary>
        /// Displays array of values using a drop down ListBox.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="provider"></param>
        /// <param name="value"></param>
        /// <param name="propValue"></param>
        /// <param name="propDescr"></param>
        /// <returns></returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value, IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr)
        {
            // Same gate as GetEditStyle, so a property without the attribute is returned unedited.
            if (null == GetStandardValuesInstance(context)) return value;

            if (null != context && null != context.Instance && null != provider && null != propValue)
            {
                IECArrayValue valueMap = GetStandardValueMap(propValue);
                if (null == valueMap) return value;

                // Seeded with the current value so that Escape, or a close without a selection,
                // returns it unchanged.
                m_value = value;

                IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                 // Kept in a field because the list's event handlers close the drop-down through
                 // it.
                 m_edSvc = edSvc;
                if (null == edSvc) return value;

                StandardValuesListBox list = new StandardValuesListBox(valueMap);
                // Preselects the entry whose Value equals the current value. If none matches,
                // nothing is selected.
                list.SelectedValue = m_value;

                list.ItemSelected += new EventHandler(OnEditorItemSelected);
                // Enter commits the selection the same way a mouse click does.
                list.EnterPressed += new EventHandler(OnEditorItemSelected);
                list.EscapePressed += new EventHandler(OnEditorEscapePressed);

                // DropDownControl blocks until the drop-down closes, so the lines below run only
                // after the user is done.
                m_edSvc.DropDownControl(list);

                // cleanup
                list.ItemSelected -= new EventHandler(OnEditorItemSelected);
                // The handlers are detached so the list no longer calls into this editor.
                list.EnterPressed -= new EventHandler(OnEditorItemSelected);
                list.EscapePressed -= new EventHandler(OnEditorEscapePressed);
                // The service is only valid for this one edit.
                m_edSvc = null;

                // This is the selected map value if one was chosen, otherwise the value passed in.
                return m_value;
            }

            return value;
        }

        /// <summary>
        /// No painting support for this editor.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="propValue"></param>
        /// <param name="propDescr"></param>
        /// <returns></returns>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context, IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr)
        {
            return false;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="propValue"></param>
        /// <param name="propDescr"></param>
        public override void PaintValue(PaintValueEventArgs args, IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr)
        {
            // Not Supported
        }
        #endregion

        #region Standard Value map utils
        /// <summary>
        /// Adds a ValueMap to the property using dataOption values.
        /// </summary>
        /// <param name="prop"></param>
        /// <param name="option"></param>
        internal static void SetStandardValues(IECProperty prop, IDataOption option)
        {
            if (null != prop && null != option)
            {
                SetStandardValues(prop, option.MustBeStandard, option.StandardStrings, option.StandardValues);
            }
        }

        /// <summary>
        /// Adds a ValueMap to the property using the given display names and values.
        /// </summary>
        /// <param name="prop"></param>
        /// <param name="mustBeFromList"></param>
        /// <param name="displayStrings"></param>
        /// <param name="standardValues"></param>
        internal static void SetStandardValues(IECProperty prop, bool mustBeFromList, string[] displayStrings, object[] standardValues)
        {
            // Null arguments leave the property unchanged.
            if (null != prop && null != displayStrings && null != standardValues)
            {
                // validate args first
                int items = displayStrings.Length;
                // There must be one display string per value. Empty arrays or arrays of different
                // lengths add nothing.
                if (items > 0 && items == standardValues.Length)
                {
                    IECPrimitiveType primType = prop.Type as IECPrimitiveType;
                    // Only the first value's runtime type is compared with the property's CLR
                    // type. An int property takes {1, 2} but not {1.0}.
                    if (null != primType && primType.NativeCLRType.Equals(standardValues[0].GetType()))
                    {
                        // create the ForType structuer
                        ECClass mapType = new ECClass("ValueMap", true);
                        mapType.Add(new ECProperty("DisplayString", ECObjects.ECObjects.StringType));
                        // The Value column is typed to match int or double properties. Any other
                        // CLR type is stored as binary.
                        if (typeof(int).Equals(primType.NativeCLRType))
                        {
                            mapType.Add(new ECProperty("Value", ECObjects.ECObjects.IntegerType));
                        }
                        else if (typeof(double).Equals(primType.NativeCLRType))
                        {
                            mapType.Add(new ECProperty("Value", ECObjects.ECObjects.DoubleType));
                        }
                        else
                        {
                            mapType.Add(new ECProperty("Value", ECObjects.ECObjects.BinaryType));
                        }

                        // define the desinated attribute class
                        ECClass attClass = new ECClass(ValuesClassName, false);
                        attClass.Add(new ECProperty("MustBeFromList", ECObjects.ECObjects.BooleanType));
                        attClass.Add(new ECProperty("ValueMap", new ECArrayType(mapType)));
                        // It is marked as a custom attribute and not a domain class so it can be
                        // attached to a property.
                        attClass.IsCustomAttribute = true;
                        attClass.IsDomainClass = false;

                        // create the attrib instance
                        IECInstance attrib = attClass.CreateInstance();
                        attrib["MustBeFromList"].NativeValue = mustBeFromList;
                        IECArrayValue arrProp = attrib["ValueMap"] as IECArrayValue;
                        if (null != arrProp)
                        {
                            // populate the map
                            for (int index = 0; index < standardValues.Length; ++index)
                            {
                                // Map entries follow the order of the argument arrays. The
                                // drop-down lists them in that same order.
                                IECStructValue map = arrProp[index];
                                map["DisplayString"].StringValue = displayStrings[index];
                                map["Value"].NativeValue = standardValues[index];
                            }

                            // Associate attrib with property
                            (prop as IECCustomAttributeContainer).SetCustomAttribute(attrib);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds value associated with given Display String in the value map.
        /// </summary>
        /// <param name="propValue"></param>
        /// <param name="displayString"></param>
        /// <returns></returns>
        internal static object GetStandardNativeValue(IECPropertyValue propValue, string displayString)
        {
            if (null != displayString && null != propValue)
            {
                IECArrayValue valueMap = GetStandardValueMap(propValue);
                if (null == valueMap) return null;

                foreach (IECStructValue map in valueMap)
                {
                    // Null entries are skipped.
                    if (null == map) continue;
                    string display = map["DisplayString"].StringValue;
                    // An entry with an empty display string can never match.
                    if (string.IsNullOrEmpty(display)) continue;
                    // The comparison ignores case and the first match wins, so "STEEL" finds
                    // "Steel".
                    if (0 == string.Compare(display, displayString, true))
                    {
                        return map["Value"].NativeValue;
                    }
                }
            }
            // Returns null for null input, a missing map, or no match.
            return null;
        }

        /// <summary>
        /// Finds display string associated with given value in the value map.
        /// </summary>
        /// <param name="propValue"></param>
        /// <param name="nativeValue"></param>
        /// <returns></returns>
        internal static string GetStandardDisplayString(IECPropertyValue propValue, object nativeValue)
        {
            if (null != nativeValue && null != propValue)
            {
                IECArrayValue valueMap = GetStandardValueMap(propValue);
                if (null == valueMap) return string.Empty;

                foreach (IECStructValue map in valueMap)
                {
                    if (null == map) continue;
                    object key = map["Value"].NativeValue;
                    if (null == key) continue;
                    // Equals on boxed values requires the same type: int 1 does not match double
                    // 1.0.
                    if (nativeValue.Equals(key))
                    {
                        return map["DisplayString"].StringValue;
                    }
                }
            }
            // Returns an empty string rather than null when there is no input, map or match.
            return string.Empty;
        }
        #endregion
    }
}
