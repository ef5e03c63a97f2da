/*
 * Formats and parses values of a coordinate-system property for the EC property grid. Both
 * directions first defer to the inherited standard-values converter. Only when that converter
 * yields nothing does this class fall back: it shows a BaseCS by its Text or a string as it is,
 * and it hands an unparsed input string back unchanged.
 */
using System;
using Bentley.UI;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Instance;
using Bentley.Internal.MicroStation.ECObjects;

namespace Bentley.APModeling.Info
    {
    internal class BaseCSConverter : StandardValuesTypeConverter
        {
        /// <summary>
        /// Reports false for every value and coordinate, which marks the property as not
        /// convertible from typed text.
        /// </summary>
        public override bool CanConvertFromString (IECPropertyValue propValue,
            ECEnumerablePropertyDescriptor propDescr, int coordinate)
            {
            return false;
            }

        public override string ConvertToString (IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr,
           int coordinate, System.Globalization.CultureInfo culture, object value)
            {
            if (null != propValue && null != value)
                {
                // A non-empty result from the base converter wins over the fallbacks below; any
                // other value type gives an empty string.
                string string_value = base.ConvertToString (propValue, propDescr, coordinate, culture, value);
                if (!String.IsNullOrEmpty (string_value))
                    {
                    return string_value;
                    }

                if (value is BaseCS)
                    {
                    BaseCS cs = value as BaseCS;
                    return cs.Text;
                    }
                else if (typeof (string).Equals (value.GetType ()))
                    {
                    return value as string;
                    }
                else
                    return String.Empty;

                }
            else
                return String.Empty;
            }

        public override object ConvertFromString (IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr,
            int coordinate, System.Globalization.CultureInfo culture, string value)
            {
            // A null property or empty input yields null. Otherwise a null base result falls back
            // to returning the input string itself, not a BaseCS.
            if (null != propValue && !String.IsNullOrEmpty (value))
                {
                object converted = base.ConvertFromString (propValue, propDescr, coordinate, culture, value);
                if (null != converted)
                    return converted;
                else
                    return value;
                }
            else
                {
                return null;
                }
            }
        }
    }
