namespace Bentley.APModeling.Info
{
    // an integer and the text it was given as (a number or an expression)
    public class Int32Ex
    {
        public int NativeValue;
        public string StringValue;

        /// <summary>
        /// NativeValue is the evaluated number; StringValue is null when the value came from a
        /// plain number.
        /// </summary>
        public Int32Ex(int nativeValue, string stringValue)
        {
            NativeValue = nativeValue;
            StringValue = stringValue;
        }
    }
}
