/*
 * Converts property values between text and numbers, keyed by MSVariant.VARTYPE: plain doubles,
 * integers and booleans, and also distances, angles and coordinates that need a model reference.
 * Each kind has an Is...String test, a ...ToString formatter and a ...FromString parser. The
 * numeric ones end in the ref-result parsers of the parse region, which first run arithmetic text
 * through ExpressionEvaluator. ValueToString and ValueFromString dispatch on the VARTYPE, and
 * FormatDouble3d rewrites the three text parts of a Double3d into formatted text. A disconnected
 * point travels as the Disconnect constant, shown to users as a localized word.
 */
using System;
using System.Text.RegularExpressions;

using Bentley.Geometry;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Interop;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.Ustn.Relationship;

namespace Bentley.APModeling.Info
{
    internal sealed partial class StringFormatter
    {
        /// <summary>
        /// Only static members exist, so no instance is ever needed.
        /// </summary>
        private StringFormatter() { }

        #region IsExpression       
        /// <summary>
        /// Leading plus signs, then leading minus signs, are stripped so that a signed number such
        /// as "-5" isn't taken as arithmetic. "2-1" or "3*2" still count as expressions, and so
        /// does "1e-5" because of its minus.
        /// </summary>
        private static bool IsExpression(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;

            string text = value.Trim();
            text = text.TrimStart(new char[] { '+' });
            text = text.TrimStart(new char[] { '-' });
            return Regex.IsMatch(text, @"[-+*/()]");
        }

        /// <summary>
        /// Returns the input unchanged when it already parses as a double, when the evaluator
        /// fails, or when it yields empty text. Each caller then makes its own parse decide whether
        /// the text is acceptable.
        /// </summary>
        private static string EvaluateExpression(string value)
        {
            string str = null;
            
            // Return string if it is double.
            if (IsNativeDoubleString(value))
                return value;

            str = string.Empty;
            if (!ExpressionEvaluator.Evaluate(out str, value))
                return value;

            return string.IsNullOrEmpty(str) ? value :
                str;
        }
        #endregion

        #region Coordinate
        /// <summary>
        /// Coordinate index -1 with no global origin means no axis shift, so this is the same test
        /// as a distance.
        /// </summary>
        public static bool IsCoordinateString(String value, ModelReference modelRef)
        {
            double result = 0;
            return CoordinateFromString(ref result, value, modelRef, -1, false);
        }

        /// <summary>
        /// A disconnected value prints as the localized word. A null model reference falls back to
        /// the active model, and the result is empty when there is no active model or its native
        /// pointer is zero.
        /// </summary>
        public static unsafe string CoordinateToString(double value, ModelReference modelRef, int coordinate, bool useGlobalOrigin)
        {
            if (IsDisconnect(value))
                return DisconnectString;

            if (null == modelRef)
            {
                modelRef = ModelReference.Active;
                if (null == modelRef)
                    return string.Empty;
            }

            if (IntPtr.Zero != (IntPtr)modelRef.DgnModelRefPtr)
            {
                return CoordinateFormatter.CoordinateToString(value, modelRef, coordinate, useGlobalOrigin);
            }

            return string.Empty;
        }

        /// <summary>
        /// The text is parsed as a distance first. With useGlobalOrigin, the model's global origin
        /// x, y or z is added for coordinate 0, 1 or 2; any other index, and the disconnect value,
        /// stay unshifted. For example, a distance of 5 with origin.x 10 and coordinate 0 gives 15.
        /// </summary>
        public static bool CoordinateFromString(ref double result, string value, ModelReference modelRef, int coordinate, bool useGlobalOrigin)
        {
            if (DistanceFromString(ref result, value, modelRef))
            {
                if (useGlobalOrigin && !IsDisconnect(result))
                {
                    DPoint3d origin = modelRef.GlobalOrigin;
                    if (0 == coordinate)
                        result = origin.x + result;
                    else if (1 == coordinate)
                        result = origin.y + result;
                    else if (2 == coordinate)
                        result = origin.z + result;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns 0 when parsing fails, which can't be told apart from a parsed 0; use the ref
        /// overload when failure matters.
        /// </summary>
        public static double CoordinateFromString(string value, ModelReference modelRef, int coordinate, bool useGlobalOrigin)
        {
            double result = 0;
            CoordinateFromString(ref result, value, modelRef, coordinate, useGlobalOrigin);
            return result;
        }
        #endregion

        #region Distance
        public static bool IsDistanceString(String value, ModelReference modelRef)
        {
            double result = 0;
            return DistanceFromString(ref result, value, modelRef);
        }

        /// <summary>
        /// Same guards as CoordinateToString: the disconnect word, the active model when none is
        /// given, and empty text without a native model pointer.
        /// </summary>
        public static unsafe string DistanceToString(double value, ModelReference modelRef)
        {
            if (IsDisconnect(value))
                return DisconnectString;

            if (null == modelRef)
            {
                modelRef = ModelReference.Active;
                if (null == modelRef)
                    return string.Empty;
            }

            if (IntPtr.Zero != (IntPtr)modelRef.DgnModelRefPtr)
            {
                return modelRef.FormatCoordinate(value, false);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns 0 on failure, just like a parsed zero.
        /// </summary>
        public static double DistanceFromString(string value, ModelReference modelRef)
        {
            double result = 0;
            DistanceFromString(ref result, value, modelRef);
            return result;
        }
        #endregion

        #region Angle
        public static bool IsAngleString(String value, ModelReference modelRef)
        {
            double result = 0;
            return AngleFromString(ref result, value, modelRef);
        }

        /// <summary>
        /// Unlike distance and coordinate, there is no disconnect check here. The model reference
        /// is only tested for presence and a native pointer and isn't passed to FormatAngle.
        /// </summary>
        public static unsafe string AngleToString(double value, ModelReference modelRef)
        {
            if (null == modelRef)
            {
                modelRef = ModelReference.Active;
                if (null == modelRef)
                    return string.Empty;
            }
            if (IntPtr.Zero != (IntPtr)modelRef.DgnModelRefPtr)
            {
                return MdlString.FormatAngle(value, AngleFormat.STR_Unspecified,
                    false, -1, false, false, 46, true);
            }
            return string.Empty;
        }

        public static double AngleFromString(string value, ModelReference modelRef)
        {
            double result = 0;
            AngleFromString(ref result, value, modelRef);
            return result;
        }
        #endregion

        #region Double
        /// <summary>
        /// Multi-part kinds split on commas and require every part to pass the kind's own test,
        /// whatever the number of parts. For example, "1,,2" fails on the empty middle part. Types
        /// not listed accept only a plain invariant-culture number.
        /// </summary>
        public static bool IsDoubleString(String value, MSVariant.VARTYPE type, ModelReference modelRef)
        {
            if (null == value)
                return false;

            switch (type)
            {
                case MSVariant.VARTYPE.VAR_DOUBLE:
                    return IsDoubleString(value);
                case MSVariant.VARTYPE.VAR_DISTANCE:
                    return IsDistanceString(value, modelRef);
                case MSVariant.VARTYPE.VAR_ANGLE:
                    return IsAngleString(value, modelRef);
                case MSVariant.VARTYPE.VAR_NORMAL:
                    {
                        string[] strValues = value.Split(new char[] { ',' });
                        for (int i = 0; i < strValues.Length; ++i)
                        {
                            if (false == IsDoubleString(strValues[i]))
                                return false;
                        }
                        return true;
                    }
                case MSVariant.VARTYPE.VAR_ROTMATRIX:
                    {
                        string[] strValues = value.Split(new char[] { ',' });
                        for (int i = 0; i < strValues.Length; ++i)
                        {
                            if (false == IsAngleString(strValues[i], modelRef))
                                return false;
                        }
                        return true;
                    }
                case MSVariant.VARTYPE.VAR_ORIGIN:
                    {
                        string[] strValues = value.Split(new char[] { ',' });
                        for (int i = 0; i < strValues.Length; ++i)
                        {
                            if (false == IsCoordinateString(strValues[i], modelRef))
                                return false;
                        }
                        return true;
                    }
                default:
                    return IsNativeDoubleString(value);
            }
        }

        public static bool IsDoubleString(String value)
        {
            double result = 0;
            return DoubleFromString(ref result, value);
        }

        public static string DoubleToString(double value)
        {
            // Always five decimals with the invariant '.' separator, left-aligned to width 5. For
            // example, 2 gives "2.00000" and 3.14159265 gives "3.14159".
            return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,-5:f5}", value);
        }

        public static double DoubleFromString(string value)
        {
            double result = 0;
            DoubleFromString(ref result, value);
            return result;
        }
        #endregion

        #region Boolean
        public static bool IsBooleanString(String value)
        {
            if (string.IsNullOrEmpty(value))
                return false;
            // The comparison ignores case and matches against the localized true and false texts,
            // so what counts as boolean depends on the current language.
            if (0 == string.Compare(value, APModelingInfoApp.Instance.GetLocalizedString("TXT_BOOL_True"), true))
                return true;
            else if (0 == string.Compare(value, APModelingInfoApp.Instance.GetLocalizedString("TXT_BOOL_False"), true))
                return true;
            return false;
        }

        public static string BooleanToString(bool value)
        {
            return value ?
                APModelingInfoApp.Instance.GetLocalizedString("TXT_BOOL_True") :
                APModelingInfoApp.Instance.GetLocalizedString("TXT_BOOL_False");
        }

        public static bool BooleanFromString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;

            // Anything but the localized true text, including the false text and unrecognised
            // words, gives false.
            return (0 == string.Compare(value,
                APModelingInfoApp.Instance.GetLocalizedString("TXT_BOOL_True"),
                true)) ? true : false;
        }
        #endregion

        #region Int32
        public static bool IsInt32String(String value)
        {
            int result = 0;
            return Int32FromString(ref result, value);
        }

        public static string Int32ToString(int value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Returns 0 on failure, just like a parsed zero.
        /// </summary>
        public static int Int32FromString(string value)
        {
            int result = 0;
            Int32FromString(ref result, value);
            return result;
        }
        #endregion

        #region ToString FromString
        /// <summary>
        /// The value must be boxed as the type expects: a boxed int passed with VAR_DOUBLE makes
        /// the (double) unboxing throw InvalidCastException.
        /// </summary>
        public static string ValueToString(object value, MSVariant.VARTYPE type, ModelReference modelRef)
        {
            if (null == value)
                return string.Empty;

            switch (type)
            {
                case MSVariant.VARTYPE.VAR_DOUBLE:
                    return DoubleToString((double)value);
                case MSVariant.VARTYPE.VAR_BOOL:
                    return BooleanToString((bool)value);
                case MSVariant.VARTYPE.VAR_INTEGER:
                    return Int32ToString((int)value);
                case MSVariant.VARTYPE.VAR_DISTANCE:
                    return DistanceToString((double)value, modelRef);
                case MSVariant.VARTYPE.VAR_ANGLE:
                    return AngleToString((double)value, modelRef);
                case MSVariant.VARTYPE.VAR_NORMAL:
                    // For the three-part kinds, a lone double is formatted directly. A Double3d
                    // has its text parts rewritten in place by FormatDouble3d and then falls
                    // through to value.ToString() at the end.
                    if (typeof(double) == value.GetType())
                        return DoubleToString((double)value);
                    else if (value is Double3d)
                        FormatDouble3d(value as Double3d, MSVariant.VARTYPE.VAR_NORMAL, modelRef);
                    break;
                case MSVariant.VARTYPE.VAR_ROTMATRIX:
                    if (typeof(double) == value.GetType())
                        return AngleToString((double)value, modelRef);
                    else if (value is Double3d)
                        FormatDouble3d(value as Double3d, MSVariant.VARTYPE.VAR_ROTMATRIX, modelRef);
                    break;
                case MSVariant.VARTYPE.VAR_ORIGIN:
                    if (typeof(double) == value.GetType())
                        return CoordinateToString((double)value, modelRef, -1, false);
                    else if (value is Double3d)
                        FormatDouble3d(value as Double3d, MSVariant.VARTYPE.VAR_ORIGIN, modelRef);
                    break;
                default:
                    break;
            }
            return value.ToString();
        }

        public static object ValueFromString(string value, MSVariant.VARTYPE type, ModelReference modelRef)
        {
            if (null == value)
                return null;

            switch (type)
            {
                case MSVariant.VARTYPE.VAR_DOUBLE:
                    return DoubleFromString(value);
                case MSVariant.VARTYPE.VAR_BOOL:
                    return BooleanFromString(value);
                case MSVariant.VARTYPE.VAR_INTEGER:
                    return Int32FromString(value);
                case MSVariant.VARTYPE.VAR_DISTANCE:
                    return DistanceFromString(value, modelRef);
                case MSVariant.VARTYPE.VAR_ANGLE:
                    return AngleFromString(value, modelRef);
                case MSVariant.VARTYPE.VAR_NORMAL:
                case MSVariant.VARTYPE.VAR_ROTMATRIX:
                case MSVariant.VARTYPE.VAR_ORIGIN:
                    {
                        // The text goes to the Double3d constructor and is then normalized by
                        // FormatDouble3d. With a null model reference that step does nothing.
                        Double3d result = new Double3d(value);
                        FormatDouble3d(result, type, modelRef);
                        return result;
                    }
                default:
                    break;
            }
            // Types without a parser give null, the same as null input.
            return null;
        }

        /// <summary>
        /// Nothing happens when either argument is null. For each of the three parts, an empty text
        /// or a text that parses writes its number into NativeValue[i] and is replaced by the
        /// formatted form. Text that doesn't parse is left as typed, with NativeValue[i] unchanged.
        /// </summary>
        public static void FormatDouble3d(Double3d value, MSVariant.VARTYPE type, ModelReference modelRef)
        {
            if (null != value && null != modelRef)
            {
                switch (type)
                {
                    case MSVariant.VARTYPE.VAR_NORMAL:
                        {
                            for (int i = 0; i < 3; ++i)
                            {
                                // normal:2,3.14,5  => 2,3.15,5
                                if (string.IsNullOrEmpty(value.StringValue[i]) || DoubleFromString(ref value.NativeValue[i], value.StringValue[i]))
                                    value.StringValue[i] = DoubleToString(value.NativeValue[i]);
                            }
                            break;
                        }
                    case MSVariant.VARTYPE.VAR_ROTMATRIX:
                        {
                            for (int i = 0; i < 3; ++i)
                            {
                                // angle: 0,pi,30d  =  0, 180d, 30d
                                if (string.IsNullOrEmpty(value.StringValue[i]) || AngleFromString(ref value.NativeValue[i], value.StringValue[i], modelRef))
                                    value.StringValue[i] = AngleToString(value.NativeValue[i], modelRef);
                            }
                            break;
                        }
                    case MSVariant.VARTYPE.VAR_ORIGIN:
                        {
                            // The part index i is passed as the coordinate, so x, y and z each get
                            // their own global-origin shift on parsing and on formatting.
                            for (int i = 0; i < 3; ++i)
                            {
                                // coordinate: 0, 1.0, 30d  =  0, 25.0625, 30.5416666666667
                                if (string.IsNullOrEmpty(value.StringValue[i]) || CoordinateFromString(ref value.NativeValue[i], value.StringValue[i], modelRef, i, true))
                                    value.StringValue[i] = CoordinateToString(value.NativeValue[i], modelRef, i, true);
                            }
                            break;
                        }
                }
            }
        }
        #endregion

        #region parse
        // MicroStation's value of a disconnected point
        private const double Disconnect = 4.5035996273704955e15;

        public static bool IsDisconnect(double value)
        {
            // Exact equality is enough because the constant is only assigned, never computed.
            return Disconnect == value;
        }

        public static bool IsNativeDoubleString(string value)
        {
            double result;
            // NumberStyles.Float allows surrounding white space, a leading sign, a decimal point
            // and an exponent, but no thousands separator; "1,5" fails while " -1.5e3 " passes.
            return !string.IsNullOrEmpty(value) && double.TryParse(value.Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result);
        }

        // a number, or arithmetic on numbers
        public static bool DoubleFromString(ref double result, string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;
            // Expressions are evaluated to text first, so "7*3" is parsed as "21" when the
            // evaluator succeeds.
            string text = IsExpression(value) ? EvaluateExpression(value) : value.Trim();
            if (!IsNativeDoubleString(text))
                return false;
            // Trimmed again because EvaluateExpression can return the caller's untrimmed original
            // text.
            result = double.Parse(text.Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
            return true;
        }

        public static bool Int32FromString(ref int result, string value)
        {
            double number = 0;
            // The number must be whole and fit in an int. "7*3" gives 21, while "2.5" and "3e9"
            // are rejected and leave result unchanged.
            if (!DoubleFromString(ref number, value) || number != Math.Floor(number) || number < int.MinValue || number > int.MaxValue)
                return false;
            result = (int)number;
            return true;
        }

        // a number in working units, with or without a unit label, or arithmetic on numbers
        public static bool DistanceFromString(ref double result, string value, ModelReference modelRef)
        {
            if (string.IsNullOrEmpty(value))
                return false;
            if (null == modelRef)
            {
                modelRef = ModelReference.Active;
                if (null == modelRef)
                    return false;
            }
            // The localized disconnect word is checked before any expression handling and maps
            // straight to the Disconnect constant.
            if (value.Trim() == DisconnectString)
            {
                result = Disconnect;
                return true;
            }
            // Unlike DoubleFromString, text that isn't an expression reaches ParseDistance
            // untrimmed, and unit handling is left to the model.
            string text = IsExpression(value) ? EvaluateExpression(value) : value;
            double distance;
            if (!modelRef.ParseDistance(text, out distance))
                return false;
            result = distance;
            return true;
        }

        // degrees: 30, 30d or 30°; pi is 180 degrees; arithmetic on these
        public static bool AngleFromString(ref double result, string value, ModelReference modelRef)
        {
            if (string.IsNullOrEmpty(value))
                return false;
            // A whole-word "pi" in any case becomes 180. Then a digit followed by d or ° that
            // isn't followed by a letter or underscore loses the suffix. "30°+15d" becomes
            // "30+15", and "pi/6" becomes "180/6", but "30deg" stays as is and fails. The model
            // reference isn't used.
            string text = Regex.Replace(value.Trim(), @"\bpi\b", "180", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"(\d)\s*(d|°)(?![A-Za-z_])", "$1", RegexOptions.IgnoreCase);
            return DoubleFromString(ref result, text);
        }
        #endregion

        public static string DisconnectString
        {
            // Looked up on each call, so formatting and the disconnect check in DistanceFromString
            // follow the current language.
            get { return APModelingInfoApp.Instance.GetLocalizedString("PROP_Value_Disconnect"); }
        }
    }
}
