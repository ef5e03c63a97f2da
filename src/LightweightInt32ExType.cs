using System;
using Bentley.ECObjects.Lightweight;

namespace Bentley.APModeling.Info
{
    // a lightweight integer whose value keeps the text it was given (a number or an expression)
    internal class LightweightInt32ExType : LightweightPrimitiveType<Int32Ex>
    {
        /// <summary>
        /// Reported as a plain int, so the pane edits it as a number.
        /// </summary>
        public LightweightInt32ExType(LightweightGetter<Int32Ex> get, LightweightSetter<Int32Ex> set)
            : base("int", typeof(int), get, set)
        {
        }

        // a standard value comes as an int
        protected override Int32Ex FromObject(object value)
        {
            // Convert.ToInt32 rounds half to even: 2.5 gives 2 and 3.5 gives 4. Null gives 0.
            return value as Int32Ex ?? new Int32Ex(Convert.ToInt32(value), null);
        }
    }
}
