/*
 * Converts floating-point property values between numbers and display text for the property grid,
 * using DoubleEx to carry a number together with its text. Both directions try the inherited
 * standard-values converter first and fall back to a pair of virtual per-value methods.
 * DistanceTypeConverter and AngleTypeConverter override only that pair, formatting and parsing
 * against the model reference taken from the property value. The base pair formats plain doubles
 * and ignores the model.
 */
using System;
using System.Globalization;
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
    // base class for my version of the Double SAA
    internal class DoubleTypeConverter : StandardValuesTypeConverter
        {
        /// <summary>
        /// Formats a plain number; subclasses swap in their own formatting, and the grid-facing
        /// overrides below reach it through virtual dispatch.
        /// </summary>
        public virtual string ConvertToString
            (
            double value,
            Bentley.Internal.MicroStation.ModelReference modelRef
            )
            {
            return StringFormatter.DoubleToString (value);
            }

        //overrides that get called directly from the Property Grid
        public override string ConvertToString (IECPropertyValue propValue,
            ECEnumerablePropertyDescriptor propDescr, int coordinate, System.Globalization.CultureInfo culture, object value)
            {
            if (null != propValue && null != value)
                {
                string string_value = base.ConvertToString (propValue, propDescr, coordinate, culture, value);
                if (!String.IsNullOrEmpty (string_value))
                    {
                    return string_value;
                    }

                // The model reference is looked up once here and passed to the virtual formatters;
                // the base pair ignores it.
                Bentley.Internal.MicroStation.ModelReference modelRef = PropertyUtil.GetModelRefFrom (propValue, true);

                if (typeof (DoubleEx).Equals (value.GetType ()))
                    {
                    DoubleEx valueEx = value as DoubleEx;
                    // A DoubleEx with no text gets its text filled in and cached on the object
                    // itself, so later calls return the stored text without formatting again.
                    if (String.IsNullOrEmpty (valueEx.StringValue))
                        valueEx.StringValue = ConvertToString (valueEx.NativeValue, modelRef);

                    return valueEx.StringValue;
                    }
                else if (typeof (double).Equals (value.GetType ()))
                    {
                    return ConvertToString ((double)value, modelRef);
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

        public virtual bool ConvertFromString (ref double result, string value,
            Bentley.Internal.MicroStation.ModelReference modelRef)
            {
            return StringFormatter.DoubleFromString (ref result, value);
            }

        /// <summary>
        /// Always returns a DoubleEx for non-empty input, starting as zero with the typed text. A
        /// base result either replaces it or fills it in; otherwise the virtual parser writes
        /// straight into its number. If parsing fails, the typed text is kept as StringValue
        /// alongside whatever the parser left in the number.
        /// </summary>
        public override object ConvertFromString (IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, string value)
            {
            if (null != propValue && !String.IsNullOrEmpty (value))
                {
                object convert_result = base.ConvertFromString (propValue, propDescr, coordinate, culture, value);

                DoubleEx outValue = new DoubleEx (0.0, value);
                Bentley.Internal.MicroStation.ModelReference modelRef = PropertyUtil.GetModelRefFrom (propValue, true);

                if (null != convert_result)
                    {
                    if (typeof (DoubleEx).Equals (convert_result.GetType ()))
                        {
                        outValue = convert_result as DoubleEx;
                        }
                    else if (typeof (double).Equals (convert_result.GetType ()))
                        {
                        // A plain double from the base converter has its text rebuilt by the
                        // virtual formatter rather than keeping the typed text.
                        double doubleResult = (double)convert_result;
                        outValue.NativeValue = doubleResult;
                        outValue.StringValue = ConvertToString (doubleResult, modelRef);
                        }
                    else if (typeof (string).Equals (convert_result.GetType ()))
                        {
                        outValue.StringValue = convert_result as string;
                        }
                    }
                else
                    {
                    // NativeValue is a field, which is what lets it be passed by ref. On success
                    // the text is rebuilt from the parsed number, replacing what the user typed.
                    if (ConvertFromString (ref outValue.NativeValue, value, modelRef))
                        {
                        outValue.StringValue = ConvertToString (outValue.NativeValue, modelRef);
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

    /// <summary>
    /// Formats and parses distances against the given model reference, while the grid-facing
    /// overrides are inherited unchanged.
    /// </summary>
    internal class DistanceTypeConverter : DoubleTypeConverter
        {
        public override string ConvertToString (double value, Bentley.Internal.MicroStation.ModelReference modelRef)
            {
            return StringFormatter.DistanceToString (value, modelRef);
            }

        public override bool ConvertFromString (ref double result, string value,
            Bentley.Internal.MicroStation.ModelReference modelRef)
            {
            return StringFormatter.DistanceFromString (ref result, value, modelRef);
            }
        }

    /// <summary>
    /// Follows the same pattern as the distance converter but routes through the angle formatter
    /// and parser.
    /// </summary>
    internal class AngleTypeConverter : DoubleTypeConverter
        {
        public override string ConvertToString (double value, Bentley.Internal.MicroStation.ModelReference modelRef)
            {
            return StringFormatter.AngleToString (value, modelRef);
            }

        public override bool ConvertFromString (ref double result, string value,
            Bentley.Internal.MicroStation.ModelReference modelRef)
            {
            return StringFormatter.AngleFromString (ref result, value, modelRef);
            }
        }
    }
