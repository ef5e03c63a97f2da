/*
 * Describes the limits a tool setting places on a data item's value: type, bounds, modulus,
 * standard values and strings. DataOptionUtil gives two helpers over it, a bounds check and the
 * conversion of the standard values into display strings.
 */
using Bentley.Internal.MicroStation;
using Bentley.Ustn.Relationship;

namespace Bentley.APModeling.Info
{
    // the constraints a tool setting puts on the value of a data item
    public interface IDataOption
    {
        MSVariant.VARTYPE VarType { get; }
        object Modulus { get; }
        object MinValue { get; }
        object MaxValue { get; }
        bool MinIncluded { get; }
        bool MaxIncluded { get; }
        bool MustBeStandard { get; }
        bool Enabled { get; }
        object[] StandardValues { get; }
        string[] StandardStrings { get; set; }
    }

    // the static helpers of IDataOption
    public static class DataOptionUtil
    {
        // within the minimum and maximum, each included or not as the option says
        public static bool IsValidValue(object value, IDataOption option)
        {
            // A missing value or option passes unchecked. Only MinValue and MaxValue are tested
            // below, and Modulus, MustBeStandard and StandardValues are not consulted.
            if (null == value || null == option)
                return true;
            // The value is turned into a double so any numeric type compares against the bounds; a
            // value Convert cannot turn into a double throws here.
            double number = System.Convert.ToDouble(value);
            if (null != option.MinValue)
            {
                double min = System.Convert.ToDouble(option.MinValue);
                // With min 0 included, -0.1 fails and 0 passes; with it excluded, 0 fails too.
                if (option.MinIncluded ? number < min : number <= min)
                    return false;
            }
            if (null != option.MaxValue)
            {
                double max = System.Convert.ToDouble(option.MaxValue);
                // With max 10 included, 10 passes and 10.1 fails; with it excluded, 10 already
                // fails.
                if (option.MaxIncluded ? number > max : number >= max)
                    return false;
            }
            return true;
        }

        public static string[] StringsFromValues(IDataOption option, ModelReference modelRef)
        {
            // Null when there is no option or no standard values; otherwise one string per value,
            // in the same order, formatted by VarType for the model.
            object[] values = null == option ? null : option.StandardValues;
            if (null == values)
                return null;
            string[] strings = new string[values.Length];
            for (int i = 0; i < values.Length; ++i)
                strings[i] = StringFormatter.ValueToString(values[i], option.VarType, modelRef);
            return strings;
        }
    }
}
