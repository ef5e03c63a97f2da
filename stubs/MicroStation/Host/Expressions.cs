// Part of the MicroStation stand-in: evaluation of APM expressions. Variable names are replaced by their
// values (an element's local variables first, then the design file's global ones; a variable may itself be
// an expression), then System.Data.DataTable.Compute does the arithmetic.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using Bentley.Ustn.Relationship;

namespace Ustation
{
    public static class Expressions
    {
        public const int Success = 0;
        public const int UnknownVariable = 1;
        public const int SyntaxError = 2;
        public const int Recursion = 3;

        static readonly string[] s_typeNames = { "", "Boolean", "Int32", "Double", "Distance", "Angle", "String", "Point",
            "Vector", "RotMatrix", "Element", "FileName", "ArraySize", "ParameterId", "Script", "Binary" };

        public static MSVariant.VARTYPE TypeOf(string name)
        {
            int index = Array.FindIndex(s_typeNames, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            return index < 0 ? MSVariant.VARTYPE.BVT_Empty : (MSVariant.VARTYPE)index;
        }

        public static string NameOf(MSVariant.VARTYPE type)
        {
            return s_typeNames[(int)type];
        }

        public static double[] ParseNumbers(string text)
        {
            if (string.IsNullOrEmpty(text))
                return new double[0];
            string[] parts = text.Split(',');
            double[] values = new double[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i].Trim();
                if (string.Equals(part, "true", StringComparison.OrdinalIgnoreCase))
                    values[i] = 1;
                else if (!string.Equals(part, "false", StringComparison.OrdinalIgnoreCase))
                    double.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]);
            }
            return values;
        }

        // a point, vector or rotation takes one expression per component, separated by commas
        public static int Evaluate(string expression, MSVariant.VARTYPE type, List<DgnVariable> locals, out double[] values)
        {
            bool is3d = MSVariant.VARTYPE.Point == type || MSVariant.VARTYPE.Vector == type || MSVariant.VARTYPE.RotMatrix == type;
            string[] parts = is3d ? expression.Split(',') : new[] { expression };
            values = new double[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                int status = Evaluate(parts[i], locals, new HashSet<string>(), out values[i]);
                if (Success != status)
                    return status;
            }
            return Success;
        }

        // arithmetic on numbers only: a name is an unknown variable
        public static int EvaluateArithmetic(string expression, out double value)
        {
            return Evaluate(expression, null, null, out value);
        }

        // visiting null: no variables at all
        static int Evaluate(string expression, List<DgnVariable> locals, HashSet<string> visiting, out double value)
        {
            value = 0;
            int status = Success;
            string arithmetic = Regex.Replace(expression, @"[A-Za-z_][A-Za-z_0-9]*", match =>
            {
                if (Success != status)
                    return match.Value;
                if (string.Equals(match.Value, "true", StringComparison.OrdinalIgnoreCase))
                    return "1";
                if (string.Equals(match.Value, "false", StringComparison.OrdinalIgnoreCase))
                    return "0";
                DgnVariable variable = null == visiting ? null : Find(locals, match.Value) ?? Find(GlobalVariables, match.Value);
                if (null == variable)
                {
                    status = UnknownVariable;
                    return match.Value;
                }
                if (!visiting.Add(variable.Name))
                {
                    status = Recursion;
                    return match.Value;
                }
                double variableValue;
                if (!string.IsNullOrEmpty(variable.Expression))
                    status = Evaluate(variable.Expression, locals, visiting, out variableValue);
                else
                    variableValue = ParseNumbers(variable.Value).Length > 0 ? ParseNumbers(variable.Value)[0] : 0;
                visiting.Remove(variable.Name);
                return "(" + variableValue.ToString("R", CultureInfo.InvariantCulture) + ")";
            });
            if (Success != status)
                return status;
            try
            {
                value = Convert.ToDouble(new DataTable().Compute(arithmetic, null), CultureInfo.InvariantCulture);
                return double.IsNaN(value) || double.IsInfinity(value) ? SyntaxError : Success;
            }
            catch (Exception)
            {
                return SyntaxError;
            }
        }

        static List<DgnVariable> GlobalVariables
        {
            get
            {
                Session session = Session.Current;
                return null == session ? null : session.File.GlobalVariables;
            }
        }

        static DgnVariable Find(List<DgnVariable> variables, string name)
        {
            return null == variables ? null : variables.Find(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
