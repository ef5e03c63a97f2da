namespace Bentley.APModeling.Info
{
    // a point, vector or rotation: three doubles and their texts, or one expression for the whole
    public class Double3d
    {
        // the members of the property struct that shows it
        public static readonly string XAccessString = "X";
        public static readonly string YAccessString = "Y";
        public static readonly string ZAccessString = "Z";

        /// <summary>
        /// The array references are fixed, but converters write the elements in place.
        /// </summary>
        public readonly double[] NativeValue = new double[3];
        public readonly string[] StringValue = new string[3];
        public string StringFor3d;

        public Double3d()
        {
        }

        // "x,y,z"; a text without a comma is an expression for the whole
        public Double3d(string value)
        {
            // A null text parses like an empty one: a single empty part, so StringFor3d becomes
            // empty and no component is set.
            string[] parts = (null == value ? string.Empty : value).Split(',');
            if (1 == parts.Length)
            {
                StringFor3d = parts[0].Trim();
                return;
            }
            // Parts past the third are dropped and missing ones stay null; "1, 2" gives X "1", Y
            // "2", Z null.
            for (int i = 0; i < parts.Length && i < 3; ++i)
                StringValue[i] = parts[i].Trim();
        }

        public DoubleEx this[int index]
        {
            get
            {
                // Each read builds a new DoubleEx, so changes to it never reach this object; index
                // must be 0 to 2.
                DoubleEx component = new DoubleEx(NativeValue[index], StringValue[index]);
                component.StringFor3d = StringFor3d;
                return component;
            }
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(StringFor3d))
                return StringFor3d;
            // Null components join as empty, so X "1", Y "2" and no Z print as "1,2,".
            return string.Join(",", StringValue);
        }
    }
}
