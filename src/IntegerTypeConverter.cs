/*
 * Converts integer property values between numbers and display text for the property grid, using
 * Int32Ex to hold a number together with its text. Both directions first try the inherited
 * standard-values converter and then fall back to StringFormatter's integer routines. Unlike the
 * double converter, there are no virtual hooks and no model reference.
 */
using System;
using Bentley.UI;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Instance;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Internal.MicroStation.ECObjects;
using Bentley.Internal.MicroStation.ECObjects.Instance.Filter;
using Bentley.Internal.MicroStation.ECObjects.Instance.Query;
using Bentley.Internal.MicroStation.ECObjects.Schema;

namespace Bentley.APModeling.Info
    {
    // base class for my version of the Integer type converter
    internal class IntegerTypeConverter : StandardValuesTypeConverter
        {
        public override string ConvertToString (IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr,
           int coordinate, System.Globalization.CultureInfo culture, object value)
            {
            if (null != propValue && null != value)
                {
                string string_value = base.ConvertToString (propValue, propDescr, coordinate, culture, value);
                if (!String.IsNullOrEmpty (string_value))
                    {
                    return string_value;
                    }

                if (typeof (Int32Ex).Equals (value.GetType ()))
                    {
                    Int32Ex valueEx = value as Int32Ex;
                    // An Int32Ex without text gets its formatted text cached on the object, so the
                    // next call returns that text directly.
                    if (String.IsNullOrEmpty (valueEx.StringValue))
                        valueEx.StringValue = StringFormatter.Int32ToString (valueEx.NativeValue);

                    return valueEx.StringValue;
                    }
                else if (typeof (int).Equals (value.GetType ()))
                    {
                    return StringFormatter.Int32ToString ((int)value);
                    }
                else if (typeof (string).Equals (value.GetType ()))
                    {
                    // A string passes through as it is, and any other value type gives an empty
                    // string.
                    return value as string;
                    }
                else
                    return String.Empty;
                }
            else
                return String.Empty;
            }

        /// <summary>
        /// A null property or empty input yields null. Any other input always yields an Int32Ex
        /// seeded with zero and the typed text. A base result either replaces it, sets its number
        /// along with reformatted text, or sets only its text.
        /// </summary>
        public override object ConvertFromString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr,
            int coordinate, System.Globalization.CultureInfo culture, string value)
            {
            if (null != propValue && !String.IsNullOrEmpty (value))
                {
                object convert_result = base.ConvertFromString (propValue, propDescr, coordinate, culture, value);

                Int32Ex outValue = new Int32Ex (0, value);
                if (null != convert_result)
                    {
                    if (typeof (Int32Ex).Equals (convert_result.GetType ()))
                        {
                        outValue = convert_result as Int32Ex;
                        }
                    else if (typeof (int).Equals (convert_result.GetType ()))
                        {
                        outValue.NativeValue = (int)convert_result;
                        outValue.StringValue = StringFormatter.Int32ToString (outValue.NativeValue);
                        }
                    else if (typeof (string).Equals (convert_result.GetType ()))
                        {
                        outValue.StringValue = convert_result as string;
                        }
                    }
                else
                    {
                    // NativeValue is a field passed by ref for the parser to fill. On success the
                    // text is rebuilt from the parsed number; on failure the typed text stays.
                    if (StringFormatter.Int32FromString (ref outValue.NativeValue, value))
                        {
                        outValue.StringValue = StringFormatter.Int32ToString (outValue.NativeValue);
                        }
                    }
                return outValue;
                }
            else
                {
                return null;
                }
            }
        }
    }
