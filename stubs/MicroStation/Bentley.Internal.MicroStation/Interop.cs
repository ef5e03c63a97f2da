// Stand-in for MicroStation's formatting and expression services (Bentley.Internal.MicroStation.Interop):
// coordinates relative to the global origin, angles in degrees, and the evaluation of arithmetic.
using System.Globalization;
using Ustation;

namespace Bentley.Internal.MicroStation.Interop
{
    public enum AngleFormat
    {
        STR_Unspecified,
    }

    public static class MdlString
    {
        // degrees, to the accuracy asked (-1: four places), with that decimal separator
        public static string FormatAngle(double degrees, AngleFormat format, bool leadingZero, int accuracy, bool trailingZeros, bool allowNegative, int decimalSeparator, bool allowAbove360)
        {
            string text = degrees.ToString("F" + (accuracy < 0 ? 4 : accuracy), CultureInfo.InvariantCulture);
            return text.Replace('.', (char)decimalSeparator);
        }
    }

    public static class CoordinateFormatter
    {
        public static string CoordinateToString(double value, ModelReference modelRef, int coordinate, bool useGlobalOrigin)
        {
            if (useGlobalOrigin)
            {
                Bentley.Geometry.DPoint3d origin = modelRef.GlobalOrigin;
                value -= 0 == coordinate ? origin.x : 1 == coordinate ? origin.y : 2 == coordinate ? origin.z : 0;
            }
            return modelRef.FormatCoordinate(value, false);
        }
    }

    public static class ExpressionEvaluator
    {
        // the value of arithmetic on numbers; an expression with variables has no value here
        public static bool Evaluate(out string result, string expression)
        {
            double value;
            bool done = Expressions.Success == Expressions.EvaluateArithmetic(expression, out value);
            result = done ? value.ToString("R", CultureInfo.InvariantCulture) : string.Empty;
            return done;
        }
    }
}
