using System;
using Bentley.ECObjects.Lightweight;

namespace Bentley.APModeling.Info
{
    // a lightweight double whose value keeps the text it was given (a number or an expression)
    internal class LightweightDoubleExType : LightweightPrimitiveType<DoubleEx>
    {
        /// <summary>
        /// Reported as a plain double, so the pane edits it as a number.
        /// </summary>
        public LightweightDoubleExType(LightweightGetter<DoubleEx> get, LightweightSetter<DoubleEx> set)
            : base("double", typeof(double), get, set)
        {
        }

        // a standard value comes as a double
        protected override DoubleEx FromObject(object value)
        {
            // A bare 2.5 becomes DoubleEx(2.5, null), with no text; null converts to 0.
            return value as DoubleEx ?? new DoubleEx(Convert.ToDouble(value), null);
        }
    }
}
