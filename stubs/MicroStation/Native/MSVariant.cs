// Stand-in for MicroStation's native MSVariant (Bentley.Ustn.Relationship): a typed value or an expression,
// 40 bytes of native memory. Distances are in master units, angles in degrees. An expression is evaluated
// with the element's local and the design file's global variables.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Ustation;

namespace Bentley.Ustn.Relationship
{
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct MSVariant
    {
        // one enum for every spelling the add-in uses; aliases share a value, and the values are stable
        // (APMSettings.xml stores them as numbers)
        public enum VARTYPE
        {
            BVT_Empty = 0, VAR_TYPE_INVALID = 0,
            Boolean = 1, MSVar_BOOLEAN = 1, VT_BOOLEAN = 1, VAR_BOOL = 1,
            Int32 = 2, MSVar_INT32 = 2, VT_INTEGER = 2, VAR_INTEGER = 2, VAR_TYPE_INT = 2,
            Double = 3, MSVar_DOUBLE = 3, VT_DOUBLE = 3, VAR_DOUBLE = 3, VAR_TYPE_DOUBLE = 3,
            // the other real-valued kinds: a distance and an angle take a modulus list as a double does
            Distance = 4, MSVar_DISTANCE = 4, VT_DISTANCE = 4, VAR_DISTANCE = 4, VAR_TYPE_LONG_DOUBLE = 4,
            Angle = 5, MSVar_ANGLE = 5, VT_ANGLE = 5, VAR_ANGLE = 5, VAR_TYPE_INT64 = 5,
            String = 6, MSVar_STRING = 6,
            Point = 7, MSVar_POINT = 7, VT_POINT = 7, VAR_ORIGIN = 7,
            Vector = 8, MSVar_VECTOR = 8, VT_VECTOR = 8, VAR_NORMAL = 8,
            RotMatrix = 9, MSVar_RTMATRIX = 9, VT_DPOINT3D = 9, VAR_ROTMATRIX = 9,
            Element = 10, MSVar_ELEMENTREF = 10,
            FileName = 11, MSVar_FILENAME = 11,
            ArraySize = 12, MSVar_ARRAYSIZE = 12,
            ParameterId = 13, MSVar_CELLDEF = 13,
            Script = 14, MSVar_SCRIPT = 14,
            Binary = 15, MSVar_BINARY = 15,
        }

        VARTYPE m_type;
        int m_isExpression;
        fixed double m_value[3];
        char* m_text; // the expression, or the text of a string value

        public static MSVariant* Create()
        {
            MSVariant* var = (MSVariant*)Marshal.AllocHGlobal(sizeof(MSVariant));
            *var = default(MSVariant);
            return var;
        }

        public static MSVariant* Duplicate(MSVariant* source)
        {
            MSVariant* var = Create();
            Copy(var, source);
            return var;
        }

        public static void Free(MSVariant* var)
        {
            Clear(var);
            Marshal.FreeHGlobal((IntPtr)var);
        }

        public static void Clear(MSVariant* var)
        {
            if (null != var->m_text)
                Marshal.FreeHGlobal((IntPtr)var->m_text);
            *var = default(MSVariant);
        }

        // operator=: dst becomes a copy of src
        public static void Copy(MSVariant* dst, MSVariant* src)
        {
            if (dst == src)
                return;
            Clear(dst);
            if (null == src)
                return;
            *dst = *src;
            if (null != src->m_text)
                dst->m_text = (char*)Marshal.StringToHGlobalUni(new string(src->m_text));
        }

        public static VARTYPE GetType(MSVariant* var) { return null == var ? VARTYPE.BVT_Empty : var->m_type; }

        public bool IsEmpty() { return VARTYPE.BVT_Empty == m_type; }
        public VARTYPE GetVarType() { return m_type; }
        public bool IsExpression() { return 0 != m_isExpression; }
        public char* GetExpression() { return 0 != m_isExpression ? m_text : null; }
        public string GetString() { return null == m_text ? string.Empty : new string(m_text); }
        public int GetInt() { return (int)Math.Round(m_value[0]); }
        public double GetDouble() { return m_value[0]; }
        public bool GetBoolean() { return 0.0 != m_value[0]; }
        public double GetComponent(int index) { return m_value[index]; }

        void SetText(string text)
        {
            if (null != m_text)
                Marshal.FreeHGlobal((IntPtr)m_text);
            m_text = null == text ? null : (char*)Marshal.StringToHGlobalUni(text);
        }

        public void SetType(VARTYPE type) { m_type = type; }
        public void SetDouble(double value) { m_value[0] = value; m_isExpression = 0; SetText(null); }
        public void SetBoolean(bool value) { SetDouble(value ? 1.0 : 0.0); }
        public void SetString(string value) { m_isExpression = 0; SetText(value); }

        public void SetPoint(double x, double y, double z)
        {
            m_value[0] = x; m_value[1] = y; m_value[2] = z;
            m_isExpression = 0;
            SetText(null);
        }

        // keeps the expression; the value is that of the last evaluation
        public void SetExpression(string expression)
        {
            m_isExpression = 1;
            SetText(expression);
        }

        // evaluates the expression with the element's local variables and the file's global ones; 0 = success
        public static int Evaluate(MSVariant* var, Bentley.Internal.MicroStation.Elements.Element element)
        {
            if (!var->IsExpression())
                return 0;
            DgnElement dgn = null == element ? null : element.Dgn;
            double[] values;
            int status = Expressions.Evaluate(new string(var->m_text), var->m_type, null == dgn || null == dgn.Apm ? null : dgn.Apm.Variables, out values);
            if (0 == status)
                for (int i = 0; i < values.Length && i < 3; i++)
                    var->m_value[i] = values[i];
            return status;
        }

        // the host's own use: a design-file value into a variant and back
        internal static void Load(MSVariant* var, DgnValue value, DgnApm apm)
        {
            Clear(var);
            var->m_type = Expressions.TypeOf(value.Type);
            if (!string.IsNullOrEmpty(value.Expression))
            {
                var->SetExpression(value.Expression);
                double[] values;
                if (0 == Expressions.Evaluate(value.Expression, var->m_type, null == apm ? null : apm.Variables, out values))
                    for (int i = 0; i < values.Length && i < 3; i++)
                        var->m_value[i] = values[i];
                return;
            }
            if (VARTYPE.String == var->m_type || VARTYPE.FileName == var->m_type || VARTYPE.Script == var->m_type)
            {
                var->SetString(value.Value);
                return;
            }
            double[] parsed = Expressions.ParseNumbers(value.Value);
            for (int i = 0; i < parsed.Length && i < 3; i++)
                var->m_value[i] = parsed[i];
        }

        internal static void Store(MSVariant* var, DgnValue value)
        {
            value.Type = Expressions.NameOf(var->m_type);
            value.Expression = var->IsExpression() ? new string(var->m_text) : null;
            value.Value = var->IsExpression() ? null : Text(var);
        }

        internal static string Text(MSVariant* var)
        {
            switch (var->m_type)
            {
                case VARTYPE.String:
                case VARTYPE.FileName:
                case VARTYPE.Script:
                    return var->GetString();
                case VARTYPE.Point:
                case VARTYPE.Vector:
                case VARTYPE.RotMatrix:
                    return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", var->m_value[0], var->m_value[1], var->m_value[2]);
                case VARTYPE.Boolean:
                    return var->GetBoolean() ? "true" : "false";
                default:
                    return var->m_value[0].ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
