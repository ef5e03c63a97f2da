// Stand-in for MicroStation's ECPropertyPane converters, editors and context-menu entries
// (Bentley.ECObjects.UI): the TypeConverter and UITypeEditor bases whose EC overloads get the row's EC
// property value and descriptor, the boolean row, the file picker.
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.UI
{
    // coordinate: the component of a point row to convert, -1 the whole value
    public class ECCustomFormatTypeConverter : TypeConverter
    {
        static ECEnumerablePropertyDescriptor Row(ITypeDescriptorContext context)
        {
            return null == context ? null : context.PropertyDescriptor as ECEnumerablePropertyDescriptor;
        }

        public virtual string ConvertToString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, object value)
        {
            if (value is IECStructValue || value is IECArrayValue)
                return string.Empty;
            return Convert.ToString(value, culture ?? CultureInfo.CurrentCulture);
        }

        // text to a value of the property's primitive type
        public virtual object ConvertFromString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, string value)
        {
            IECPrimitiveType primitive = null == propValue ? null : propValue.Property.Type as IECPrimitiveType;
            if (null == primitive || !typeof(IConvertible).IsAssignableFrom(primitive.NativeCLRType))
                return value;
            return Convert.ChangeType(value, primitive.NativeCLRType, culture ?? CultureInfo.CurrentCulture);
        }

        // whether the row takes typed text: not a struct or array
        public virtual bool CanConvertFromString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate)
        {
            return !(propValue is IECStructValue) && !(propValue is IECArrayValue);
        }

        // whether the row shows the members of its struct below it
        public virtual bool ExpandProperties(IECPropertyValue propValue)
        {
            return propValue is IECStructValue;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            ECEnumerablePropertyDescriptor row = Row(context);
            if (null == row || typeof(string) != sourceType)
                return base.CanConvertFrom(context, sourceType);
            return CanConvertFromString(row.PropertyValue, row, -1);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return typeof(string) == destinationType || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            ECEnumerablePropertyDescriptor row = Row(context);
            string text = value as string;
            if (null == row || null == text)
                return base.ConvertFrom(context, culture, value);
            if (GetStandardValuesExclusive(context) && !IsStandardValue(context, text))
                throw new ArgumentException("'" + text + "' is not one of the values of " + row.DisplayName);
            return ConvertFromString(row.PropertyValue, row, -1, culture, text);
        }

        bool IsStandardValue(ITypeDescriptorContext context, string text)
        {
            if (!GetStandardValuesSupported(context))
                return false;
            foreach (object value in GetStandardValues(context))
                if (string.Equals(ConvertToString(context, value), text, StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            ECEnumerablePropertyDescriptor row = Row(context);
            if (null == row || typeof(string) != destinationType)
                return base.ConvertTo(context, culture, value, destinationType);
            return ConvertToString(row.PropertyValue, row, -1, culture, value);
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            ECEnumerablePropertyDescriptor row = Row(context);
            return null != row && ExpandProperties(row.PropertyValue);
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            ECEnumerablePropertyDescriptor row = Row(context);
            IECStructValue structValue = null == row ? null : row.PropertyValue as IECStructValue;
            return null == structValue ? null : ECEnumerablePropertyDescriptor.CreateRows(structValue, row.IsReadOnly, row.Name + ".");
        }
    }

    // a boolean row: its two display strings, picked from a list, or typed when usable in expressions
    internal sealed class ECBooleanTypeConverter : ECCustomFormatTypeConverter
    {
        static string DisplayString(IECPropertyValue propValue, bool value)
        {
            string text = null == propValue ? null : ECPropertyPane.GetAttributeValue(propValue.Property, ECPropertyPane.BooleanDisplayClass, value ? "True" : "False") as string;
            return string.IsNullOrEmpty(text) ? value.ToString() : text;
        }

        public override string ConvertToString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, object value)
        {
            return value is bool ? DisplayString(propValue, (bool)value) : base.ConvertToString(propValue, propDescr, coordinate, culture, value);
        }

        public override object ConvertFromString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, string value)
        {
            string text = value.Trim();
            if (string.Equals(text, DisplayString(propValue, true), StringComparison.CurrentCultureIgnoreCase) || "1" == text)
                return true;
            if (string.Equals(text, DisplayString(propValue, false), StringComparison.CurrentCultureIgnoreCase) || "0" == text)
                return false;
            return bool.Parse(text);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(new[] { true, false });
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            IECPropertyValue propValue = ECMultiInstancePropertyAdapter.GetPropertyValueFromPropertyDescriptor(null == context ? null : context.PropertyDescriptor);
            return null == propValue || !true.Equals(ECPropertyPane.GetAttributeValue(propValue.Property, ECPropertyPane.BooleanDisplayClass, "UseInExpressions"));
        }
    }

    public class ECPropertyUITypeEditor : UITypeEditor
    {
        static ECEnumerablePropertyDescriptor Row(ITypeDescriptorContext context)
        {
            return null == context ? null : context.PropertyDescriptor as ECEnumerablePropertyDescriptor;
        }

        public virtual object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value, IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr)
        {
            return value;
        }

        public virtual bool GetPaintValueSupported(ITypeDescriptorContext context, IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr)
        {
            return false;
        }

        public virtual void PaintValue(PaintValueEventArgs args, IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr)
        {
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            ECEnumerablePropertyDescriptor row = Row(context);
            return EditValue(context, provider, value, null == row ? null : row.PropertyValue, row);
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            ECEnumerablePropertyDescriptor row = Row(context);
            return GetPaintValueSupported(context, null == row ? null : row.PropertyValue, row);
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            ECEnumerablePropertyDescriptor row = Row(e.Context);
            PaintValue(e, null == row ? null : row.PropertyValue, row);
        }
    }

    // picks a file with the property's file picker settings (ECPropertyPane.SetFilePickerInfo)
    public class ECFilePickerEditor : ECPropertyUITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value, IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr)
        {
            IECProperty property = null == propValue ? null : propValue.Property;
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = ECPropertyPane.GetAttributeValue(property, ECPropertyPane.FilePickerClass, "Title") as string ?? string.Empty;
                string[] filters = ECPropertyPane.GetAttributeValue(property, ECPropertyPane.FilePickerClass, "Filters") as string[];
                if (null != filters && filters.Length > 0)
                {
                    dialog.Filter = string.Join("|", filters);
                    object index = ECPropertyPane.GetAttributeValue(property, ECPropertyPane.FilePickerClass, "FilterIndex");
                    dialog.FilterIndex = (index is int ? (int)index : 0) + 1;
                }
                string file = value as string;
                string folder = ECPropertyPane.GetAttributeValue(property, ECPropertyPane.FilePickerClass, "InitialDirectory") as string;
                if (!string.IsNullOrEmpty(file))
                {
                    dialog.FileName = Path.GetFileName(file);
                    folder = Path.GetDirectoryName(file);
                }
                if (!string.IsNullOrEmpty(folder))
                    dialog.InitialDirectory = folder;
                return DialogResult.OK == dialog.ShowDialog() ? dialog.FileName : value;
            }
        }
    }

    public interface IECContextMenuEntry
    {
    }

    // an entry of a row's context menu; Activated runs when it is picked
    public class ECContextMenuEntry : IECContextMenuEntry
    {
        public ECContextMenuEntry(string name, string displayLabel, int priority, bool enabled, bool breakBefore, bool breakAfter, IECContextMenuEntry parentEntry)
        {
            Name = name;
            DisplayLabel = displayLabel;
        }

        public string Name { get; private set; }
        public string DisplayLabel { get; private set; }

        public virtual void Activated()
        {
        }
    }
}
