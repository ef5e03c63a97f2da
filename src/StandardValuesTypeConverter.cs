/*
 * Base converter for pick-list properties: both display and parsing defer to StandardUITypeEditor,
 * which maps between stored values and the display strings of the property's standard values.
 * Whether a value outside the list is accepted comes from the MustBeFromList entry of that
 * standard values instance.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;

using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

using Bentley.Interop.MicroStationDGN;
using Bentley.MicroStation.ECPropertyPane;

namespace Bentley.APModeling.Info
{
	#region StandardValuesTypeConverter class
	/// <summary>
	/// Display and edit of standard value pick lists
	/// </summary>
	internal abstract class StandardValuesTypeConverter : ECCustomFormatTypeConverter
	{
		#region  overrides

		/// <summary>
		/// No standard values instance or no MustBeFromList property allows free entry. A null
		/// MustBeFromList value restricts entry to the list; otherwise its boolean decides.
		/// </summary>
		public override bool GetStandardValuesExclusive (ITypeDescriptorContext context)
		{
			IECInstance standardValues = StandardUITypeEditor.GetStandardValuesInstance(context);
			if (null == standardValues)
			{
				return false;
			}
			IECPropertyValue mustBeFromListPropertyValue = standardValues["MustBeFromList"];
			if (null == mustBeFromListPropertyValue)
				return false;

			if (mustBeFromListPropertyValue.IsNull)
				return true;
		
			return (bool) mustBeFromListPropertyValue.NativeValue;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
		{
			return base.CanConvertFrom (context, sourceType);
		}
		
		public override string ConvertToString (IECPropertyValue propValue,
											ECEnumerablePropertyDescriptor propDescr,
											int coordinate,
											System.Globalization.CultureInfo culture,
											object value)
		{
			// The descriptor, coordinate and culture are not used; only the property value and the
			// value decide the text.
			return StandardUITypeEditor.GetStandardDisplayString (propValue, value);
		}

		public override object ConvertFromString (IECPropertyValue propValue,
											ECEnumerablePropertyDescriptor propDescr,
											int coordinate,
											System.Globalization.CultureInfo culture,
											string value)
		{
			// The same lookup in reverse turns the chosen display string into the stored value.
			return StandardUITypeEditor.GetStandardNativeValue (propValue, value);
		}
		#endregion
	}
	#endregion
}
