namespace Bentley.APModeling.Info
{
    // a double and the text it was given as (a number or an expression)
    public class DoubleEx
    {
        public double NativeValue;
        /// <summary>
        /// Null or empty means the text is still to be formatted from NativeValue.
        /// </summary>
        public string StringValue;
        // the expression of the whole point this is a component of
        public string StringFor3d;

        public DoubleEx(double nativeValue, string stringValue)
        {
            NativeValue = nativeValue;
            StringValue = stringValue;
        }
    }
}
