using System;
using System.Globalization;

using Bentley.Internal.MicroStation;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.XML;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// Base class for implementing a type converter for DoubleEx VBarray structure.
    /// </summary>
    internal abstract class Double3dSubTypeConverter : StandardValuesTypeConverter
    {
        /// <summary>
        /// The common conversion method for derived classes.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="modelRef"></param>
        /// <param name="coordinate"></param>
        /// <param name="useGlobalOrigin"></param>
        /// <returns></returns>
        public virtual string ConvertToString(double value, ModelReference modelRef, int coordinate, bool useGlobalOrigin)
        {
            // Plain number formatting; coordinate and useGlobalOrigin are ignored here and used
            // only by the point and angle overrides.
            return StringFormatter.DoubleToString(value);
        }

        public override string ConvertToString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, object value)
        {
            // Null for either input gives empty text.
            if (null != propValue && null != value)
            {
                // A non-empty text from the base converter wins over everything below.
                string ret = base.ConvertToString(propValue, propDescr, coordinate, culture, value);
                if (!string.IsNullOrEmpty(ret)) return ret;
                ModelReference modelRef = PropertyUtil.GetModelRefFrom(propValue, true);

                // Types are matched exactly, so a subclass of DoubleEx or Double3d falls through
                // to empty text.
                if (typeof(DoubleEx).Equals(value.GetType()))
                {
                    DoubleEx dblEx = value as DoubleEx;
                    // A DoubleEx without text gets one formatted from its number, and the text is
                    // stored on that DoubleEx, so later calls return it unchanged even if
                    // NativeValue changes.
                    if (String.IsNullOrEmpty(dblEx.StringValue))
                    {
                        dblEx.StringValue = ConvertToString(dblEx.NativeValue, modelRef, coordinate, true);
                    }
                    return dblEx.StringValue;
                }
                else if (typeof(double).Equals(value.GetType()))
                {
                    return ConvertToString((double)value, modelRef, coordinate, true);
                }
                else if (typeof(Double3d).Equals(value.GetType()))
                {
                    Double3d d3d = value as Double3d;
                    // Only the component text is read; StringFor3d is not consulted, so a point
                    // given as one expression yields null here, and a component never set yields
                    // null rather than empty.
                    if (0 <= coordinate && coordinate < 3)
                    {
                        return d3d.StringValue[coordinate];
                    }
                }
                else if (typeof(string).Equals(value.GetType()))
                {
                    return value as string;
                }

                return String.Empty;
            }
            return String.Empty;
        }

        /// <summary>
        /// The common conversion method for derived classes.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="value"></param>
        /// <param name="modelRef"></param>
        /// <param name="coordinate"></param>
        /// <param name="useGlobalOrigin"></param>
        /// <returns></returns>
        public virtual bool ConvertFromString(ref double result, string value, ModelReference modelRef, int coordinate, bool useGlobalOrigin)
        {
            // Returns whether the text parsed as a plain number.
            return StringFormatter.DoubleFromString(ref result, value);
        }

        public override object ConvertFromString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, string value)
        {
            // Null property or empty text gives null.
            if (null != propValue && !string.IsNullOrEmpty(value))
            {
                // The type of the base converter's result decides how the DoubleEx is built;
                // without one the text is parsed here.
                object ret = base.ConvertFromString(propValue, propDescr, coordinate, culture, value);
                // Kept when the base result has a type not handled below: number 0 with the typed
                // text.
                DoubleEx dblEx = new DoubleEx(0.0, value);
                ModelReference modelRef = PropertyUtil.GetModelRefFrom(propValue, true);
                if (null != ret)
                {
                    if (typeof(DoubleEx).Equals(ret.GetType()))
                        dblEx = ret as DoubleEx;
                    else if (typeof(double).Equals(ret.GetType()))
                    {
                        double doubleVal = (double)ret;
                        dblEx.NativeValue = doubleVal;
                        // The typed text is replaced by the formatted number.
                        dblEx.StringValue = ConvertToString(doubleVal, modelRef, coordinate, true);
                    }
                    else if (typeof(Double3d).Equals(ret.GetType()))
                    {
                        Double3d d3d = ret as Double3d;
                        // Takes this coordinate's component, which carries the whole-point
                        // expression; the indexer throws outside 0 to 2.
                        dblEx = d3d[coordinate];
                    }
                    else if (typeof(string).Equals(ret.GetType()))
                        dblEx.StringValue = ret as string;
                }
                else
                {
                    // Parses straight into the DoubleEx; on success the text is replaced by the
                    // formatted number, on failure the typed text is kept.
                    if (ConvertFromString(ref dblEx.NativeValue, value, modelRef, coordinate, true))
                    {
                        dblEx.StringValue = ConvertToString(dblEx.NativeValue, modelRef, coordinate, true);
                    }
                }
                // Never null on this path.
                return dblEx;
            }
            return null;
        }
    }

    /// <summary>
    /// The coordinate is always 0 whatever the caller passes; Y and Z differ only by index 1 and 2.
    /// </summary>
    internal class DoubleXTypeConverter : Double3dSubTypeConverter
    {
        public override string ConvertToString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, object value)
        {
            return base.ConvertToString(propValue, propDescr, 0, culture, value);
        }

        public override object ConvertFromString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, string value)
        {
            return base.ConvertFromString(propValue, propDescr, 0, culture, value);
        }
    }

    /// <summary>
    /// As the X converter, with index 1.
    /// </summary>
    internal class DoubleYTypeConverter : Double3dSubTypeConverter
    {
        public override string ConvertToString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, object value)
        {
            return base.ConvertToString(propValue, propDescr, 1, culture, value);
        }

        public override object ConvertFromString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, string value)
        {
            return base.ConvertFromString(propValue, propDescr, 1, culture, value);
        }
    }

    /// <summary>
    /// As the X converter, with index 2.
    /// </summary>
    internal class DoubleZTypeConverter : Double3dSubTypeConverter
    {
        public override string ConvertToString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, object value)
        {
            return base.ConvertToString(propValue, propDescr, 2, culture, value);
        }

        public override object ConvertFromString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, string value)
        {
            return base.ConvertFromString(propValue, propDescr, 2, culture, value);
        }
    }

    /// <summary>
    /// Base class for implementing a type converter for designation point.
    /// </summary>
    internal abstract class Point3dSubTypeConverter : Double3dSubTypeConverter
    {
        /// <summary>
        /// Formats value as a point coordinate.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="modelRef"></param>
        /// <param name="coordinate"></param>
        /// <param name="useGlobalOrigin"></param>
        /// <returns></returns>
        public override string ConvertToString(double value, ModelReference modelRef, int coordinate, bool useGlobalOrigin)
        {
            // Always formats with useGlobalOrigin true; every caller in this file passes true as
            // well.
            return StringFormatter.CoordinateToString(value, modelRef, coordinate, true);
        }

        /// <summary>
        /// Formats value from a point coordinate.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="value"></param>
        /// <param name="modelRef"></param>
        /// <param name="coordinate"></param>
        /// <param name="useGlobalOrigin"></param>
        /// <returns></returns>
        public override bool ConvertFromString(ref double result, string value, ModelReference modelRef, int coordinate, bool useGlobalOrigin)
        {
            // Must read text in the same origin the formatter writes, or a value shifts on each
            // edit; callers here pass true.
            return StringFormatter.CoordinateFromString(ref result, value, modelRef, coordinate, useGlobalOrigin);
        }
    }

    /// <summary>
    /// Implements an X component converter for a Point.
    /// </summary>
    internal class PointXTypeConverter : Point3dSubTypeConverter
    {
        /// <summary>
        /// Formats the local coordinate object as string.
        /// </summary>
        /// <param name="propValue"></param>
        /// <param name="propDescr"></param>
        /// <param name="coordinate"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override string ConvertToString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, object value)
        {
            return base.ConvertToString(propValue, propDescr, 0, culture, value);
        }

        /// <summary>
        /// Formats the string as a local coordinate object.
        /// </summary>
        /// <param name="propValue"></param>
        /// <param name="propDescr"></param>
        /// <param name="coordinate"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFromString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, string value)
        {
            return base.ConvertFromString(propValue, propDescr, 0, culture, value);
        }
    }

    /// <summary>
    /// Implements an Y component converter for a Point.
    /// </summary>
    internal class PointYTypeConverter : Point3dSubTypeConverter
    {
        /// <summary>
        /// Formats the local coordinate object as string. 
        /// </summary>
        /// <param name="propValue"></param>
        /// <param name="propDescr"></param>
        /// <param name="coordinate"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override string ConvertToString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, object value)
        {
            return base.ConvertToString(propValue, propDescr, 1, culture, value);
        }

        /// <summary>
        /// Formats the string as a local coordinate object.
        /// </summary>
        /// <param name="propValue"></param>
        /// <param name="propDescr"></param>
        /// <param name="coordinate"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFromString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, string value)
        {
            return base.ConvertFromString(propValue, propDescr, 1, culture, value);
        }
    }

    /// <summary>
    /// Implements a Z component converter for a Point.
    /// </summary>
    internal class PointZTypeConverter : Point3dSubTypeConverter
    {
        /// <summary>
        /// Formats the local coordinate object as string.
        /// </summary>
        /// <param name="propValue"></param>
        /// <param name="propDescr"></param>
        /// <param name="coordinate"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override string ConvertToString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, object value)
        {
            return base.ConvertToString(propValue, propDescr, 2, culture, value);
        }

        /// <summary>
        /// Formats the string as a local coordinate object.
        /// </summary>
        /// <param name="propValue"></param>
        /// <param name="propDescr"></param>
        /// <param name="coordinate"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFromString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, string value)
        {
            return base.ConvertFromString(propValue, propDescr, 2, culture, value);
        }
    }

    /// <summary>
    /// Base class for Angle standard type converters.
    /// </summary>
    internal abstract class Angle3dSubTypeConverter : Double3dSubTypeConverter
    {
        /// <summary>
        /// Formats the value as an angle.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="modelRef"></param>
        /// <param name="coordinate"></param>
        /// <param name="useGlobalOrigin"></param>
        /// <returns></returns>
        public override string ConvertToString(double value, ModelReference modelRef, int coordinate, bool useGlobalOrigin)
        {
            // The angle format depends only on the model, so X, Y and Z format alike.
            return StringFormatter.AngleToString(value, modelRef);
        }

        /// <summary>
        /// Formats value from an angle string.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="value"></param>
        /// <param name="modelRef"></param>
        /// <param name="coordinate"></param>
        /// <param name="useGlobalOrigin"></param>
        /// <returns></returns>
        public override bool ConvertFromString(ref double result, string value, ModelReference modelRef, int coordinate, bool useGlobalOrigin)
        {
            // The coordinate is ignored; any component parses the same angle text.
            return StringFormatter.AngleFromString(ref result, value, modelRef);
        }
    }

    /// <summary>
    /// The coordinate is always 0 whatever the caller passes.
    /// </summary>
    internal class AngleXTypeConverter : Angle3dSubTypeConverter
    {
        /// <summary>
        /// Formats the local coordinate object as string.
        /// </summary>
        /// <param name="propValue"></param>
        /// <param name="propDescr"></param>
        /// <param name="coordinate"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override string ConvertToString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, object value)
        {
            return base.ConvertToString(propValue, propDescr, 0, culture, value);
        }

        /// <summary>
        /// Formats the string as a local coordinate object.
        /// </summary>
        /// <param name="propValue"></param>
        /// <param name="propDescr"></param>
        /// <param name="coordinate"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFromString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, string value)
        {
            return base.ConvertFromString(propValue, propDescr, 0, culture, value);
        }
    }

    /// <summary>
    /// The coordinate is always 1 whatever the caller passes.
    /// </summary>
    internal class AngleYTypeConverter : Angle3dSubTypeConverter
    {
        /// <summary>
        /// Formats the local coordinate object as string. 
        /// </summary>
        /// <param name="propValue"></param>
        /// <param name="propDescr"></param>
        /// <param name="coordinate"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override string ConvertToString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, object value)
        {
            return base.ConvertToString(propValue, propDescr, 1, culture, value);
        }

        /// <summary>
        /// Formats the string as a local coordinate object.
        /// </summary>
        /// <param name="propValue"></param>
        /// <param name="propDescr"></param>
        /// <param name="coordinate"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFromString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, string value)
        {
            return base.ConvertFromString(propValue, propDescr, 1, culture, value);
        }
    }

    /// <summary>
    /// The coordinate is always 2 whatever the caller passes.
    /// </summary>
    internal class AngleZTypeConverter : Angle3dSubTypeConverter
    {
        /// <summary>
        /// Formats the local coordinate object as string.
        /// </summary>
        /// <param name="propValue"></param>
        /// <param name="propDescr"></param>
        /// <param name="coordinate"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override string ConvertToString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, object value)
        {
            return base.ConvertToString(propValue, propDescr, 2, culture, value);
        }

        /// <summary>
        /// Formats the string as a local coordinate object.
        /// </summary>
        /// <param name="propValue"></param>
        /// <param name="propDescr"></param>
        /// <param name="coordinate"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFromString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, string value)
        {
            return base.ConvertFromString(propValue, propDescr, 2, culture, value);
        }
    }

    /// <summary>
    /// Implements a type converter for Point3d and DPoint3d types.
    /// </summary>
    internal partial class Double3dTypeConverter : StandardValuesTypeConverter
    {
        /// <summary>
        /// Gets the string for a Double3d
        /// </summary>
        /// <param name="struct3d"></param>
        /// <returns></returns>
        private string GetDouble3dString(IECStructValue struct3d)
        {
            // Set when X carries the whole-point expression; that text is then the entire result
            // and Y and Z are not read. Only X is checked, since every component built by the
            // Double3d indexer carries the same StringFor3d.
            bool formatAsString = false;
            string strX = GetDouble3dSubString(ref formatAsString, struct3d, 0);
            if (formatAsString) return strX;
            string strY = GetDouble3dSubString(ref formatAsString, struct3d, 1);
            string strZ = GetDouble3dSubString(ref formatAsString, struct3d, 2);
            // X and Y must both have text and Z is optional: "1" and "2" with no Z give "1,2",
            // while a missing X or Y gives empty.
            if (!(string.IsNullOrEmpty(strX) || string.IsNullOrEmpty(strY)))
            {
                if (string.IsNullOrEmpty(strZ))
                    return String.Format("{0},{1}", strX, strY);
                return String.Format("{0},{1},{2}", strX, strY, strZ);
            }
            return string.Empty;
        }

        /// <summary>
        /// Structure for a 3d point is composed of 3 doubleEx structures.
        /// </summary>
        /// <param name="isStringFor3d"></param>
        /// <param name="struct3d"></param>
        /// <param name="subIndex"></param>
        /// <returns></returns>
        private string GetDouble3dSubString(ref bool isStringFor3d, IECStructValue struct3d, int subIndex)
        {
            // A null struct gives empty text.
            if (null == struct3d) return string.Empty;

            string propString = String.Empty;
            // An index outside 0 to 2 names no member and gives empty text.
            switch (subIndex)
            {
                case 0: propString = Double3d.XAccessString; break;
                case 1: propString = Double3d.YAccessString; break;
                case 2: propString = Double3d.ZAccessString; break;
                default: return string.Empty;
            }

            // The member names are the ones Double3d exposes, so they must match the struct's
            // members.
            IECPropertyValue propValue = struct3d.FindPropertyValue(propString, false, false, false);
            if (null != propValue)
            {
                object nativeValue = propValue.NativeValue;
                if (null != nativeValue)
                {
                    if (typeof(DoubleEx).Equals(nativeValue.GetType()))
                    {
                        DoubleEx dblValue = (DoubleEx)nativeValue;
                        // Tells the caller this component holds the expression for the whole
                        // point.
                        isStringFor3d = !string.IsNullOrEmpty(dblValue.StringFor3d);
                        if (isStringFor3d)
                            return dblValue.StringFor3d;
                        // The text formatted from the number is kept on the DoubleEx read from the
                        // member, so later reads return it.
                        if (String.IsNullOrEmpty(dblValue.StringValue))
                        {
                            ModelReference modelRef = PropertyUtil.GetModelRefFrom(struct3d, true);
                            dblValue.StringValue = ConvertToString(dblValue.NativeValue, modelRef, subIndex, true);
                        }
                        return dblValue.StringValue; 
                    }
                    else if (typeof(double).Equals(nativeValue.GetType()))
                    {
                        // A plain double member is formatted on each call, and nothing is stored.
                        ModelReference modelRef = PropertyUtil.GetModelRefFrom(struct3d, true);
                        return ConvertToString((double)nativeValue, modelRef, subIndex, true);
                    }
                }

                // Other native types, or a null native value, fall back to the member's own text.
                return propValue.StringValue;
            }
            return string.Empty;
        }

        /// <summary>
        /// Formats the double3d value's DoubleEx components.
        /// </summary>
        /// <param name="value3d"></param>
        /// <param name="modelRef"></param>
        private void FormatDouble3d(Double3d value3d, ModelReference modelRef)
        {
            // Without a model nothing is parsed or formatted and the texts stay as typed.
            if (null != value3d && null != modelRef)
            {
                for (int index = 0; index < 3; ++index)
                {
                    // An empty component is formatted from its number, 0 for a fresh Double3d. A
                    // component that parses is replaced by its formatted form, and one that does
                    // not keeps its text. For a whole-point expression all three are empty and
                    // become formatted zeros, while StringFor3d still wins in ToString.
                    if (string.IsNullOrEmpty(value3d.StringValue[index]) ||
                        ConvertFromString(ref value3d.NativeValue[index], value3d.StringValue[index], modelRef, index, true))
                    {
                        value3d.StringValue[index] = ConvertToString(value3d.NativeValue[index], modelRef, index, true);
                    }
                }
            }
        }

        /// <summary>
        /// Assigns a value to a coordinate of a 3d point object
        /// </summary>
        /// <param name="struct3d"></param>
        /// <param name="value3d"></param>
        /// <param name="subIndex"></param>
        private void SetDouble3dSubValue(IECStructValue struct3d, Double3d value3d, int subIndex)
        {
            // Nothing is written when either is null, which includes a property that is not a
            // struct.
            if (null != struct3d && null != value3d)
            {
                string propString = string.Empty;
                switch (subIndex)
                {
                    case 0: propString = Double3d.XAccessString; break;
                    case 1: propString = Double3d.YAccessString; break;
                    case 2: propString = Double3d.ZAccessString; break;
                    default: return;
                }

                // A member that is not found is left unchanged.
                IECPropertyValue propValue = struct3d.FindPropertyValue(propString, false, false, false);
                if (null != propValue)
                {
                    // Each member gets a new DoubleEx holding the component's number, its text and
                    // the whole-point expression.
                    propValue.NativeValue = value3d[subIndex];
                }
            }
        }

        /// <summary>
        /// Writes the three members of a 3d struct from "x,y,z" or one expression.
        /// </summary>
        /// <param name="propValue"></param>
        /// <param name="propDescr"></param>
        /// <param name="value"></param>
        private void SetDouble3dValue(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, string value)
        {
            IECStructValue struct3d = propValue as IECStructValue;
            // Formatted before writing, so each member gets both a number and its display text.
            Double3d value3d = new Double3d(value);
            FormatDouble3d(value3d, PropertyUtil.GetModelRefFrom(propValue, true));
            // All three members are written, so "1,2" sets Z to a formatted zero when a model is
            // found.
            for (int index = 0; index < 3; ++index)
            {
                SetDouble3dSubValue(struct3d, value3d, index);
            }
        }

        public override bool ExpandProperties(IECPropertyValue propVal) { return true; }
        public override bool CanConvertFromString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate)
        {
            // Any text is offered; text that does not parse is kept as typed.
            return true;
        }

        public virtual string ConvertToString(double value, ModelReference modelRef, int coordinate, bool useGlobalOrigin)
        {
            // Plain number formatting; derived converters may override it with model-aware
            // formatting.
            return StringFormatter.DoubleToString(value);
        }

        public override string ConvertToString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, object value)
        {
            if (null != propValue && null != value)
            {
                // A non-empty text from the base converter wins.
                string ret = base.ConvertToString(propValue, propDescr, coordinate, culture, value);
                if (!string.IsNullOrEmpty(ret)) return ret;
                // A struct property is read through its members, whatever the type of value.
                if (null != (propValue as IECStructValue))
                {
                    return GetDouble3dString((propValue as IECStructValue));
                }
                else if (typeof(double).Equals(value.GetType()))
                {
                    ModelReference modelRef = PropertyUtil.GetModelRefFrom(propValue, true);
                    return ConvertToString((double)value, modelRef, coordinate, true);
                }
                else if (typeof(string).Equals(value.GetType()))
                {
                    return (value as string);
                }
                return string.Empty;
            }
            return string.Empty;
        }

        public virtual bool ConvertFromString(ref double result, string value, ModelReference modelRef, int coordinate, bool useGlobalOrigin)
        {
            // Returns whether the text parsed as a plain number.
            return StringFormatter.DoubleFromString(ref result, value);
        }

        public override object ConvertFromString(IECPropertyValue propValue, ECEnumerablePropertyDescriptor propDescr, int coordinate, CultureInfo culture, string value)
        {
            // Null property or empty text gives null.
            if (null != propValue && !string.IsNullOrEmpty(value))
            {
                object ret = base.ConvertFromString(propValue, propDescr, coordinate, culture, value);
                // Parsed before the base result is known, and replaced if the base returns a
                // Double3d or a string.
                Double3d value3d = new Double3d(value);
                ModelReference modelRef = PropertyUtil.GetModelRefFrom(propValue, true);
                if (null != ret)
                {
                    // A Double3d from the base is used as given, and a string from the base is
                    // parsed but not formatted.
                    if (typeof(Double3d).Equals(ret.GetType()))
                        value3d = ret as Double3d;
                    else if (typeof(string).Equals(ret.GetType()))
                        value3d = new Double3d(ret as string);
                }
                else
                {
                    // A struct property is written member by member here and null is returned, so
                    // the caller must not assign the result.
                    if (null != (propValue as IECStructValue))
                    {
                        SetDouble3dValue(propValue, propDescr, value);
                        return null;
                    }
                    // Only the non-struct path without a base result is formatted.
                    FormatDouble3d(value3d, modelRef);
                }
                return value3d;
            }
            return null;
        }
    }
}
