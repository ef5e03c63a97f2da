/*
 * Checks how StringFormatter reads distances, coordinates, angles, integers and booleans from
 * text, and how DataOptionUtil.IsValidValue applies a range. The parsing test runs inside a
 * TestHost session with the application loaded and the active model as context. The range test
 * needs no session: it builds its own data options, one with inclusive bounds and one with
 * exclusive bounds.
 */
using Bentley.Internal.MicroStation;
using Bentley.Ustn.Relationship;
using Xunit;

namespace Bentley.APModeling.Info.Tests
{
    public class StringFormatterTests
    {
        [Fact]
        public void DistancesAnglesNumbersAndBooleansParseByTheirRules()
        {
            // Each host works on a fresh copy of the sample design and deletes it again on
            // dispose.
            using (TestHost host = new TestHost())
            {
                host.Keyin("mdl load APModelingInfo");
                ModelReference model = ModelReference.Active;
                double value = 0;
                Assert.True(StringFormatter.DistanceFromString(ref value, "12.5", model));
                Assert.Equal(12.5, value);
                Assert.True(StringFormatter.DistanceFromString(ref value, "250mm", model));
                // A unit suffix is converted, so 250 millimetres is expected to come back as 0.25,
                // compared to ten decimal places.
                Assert.Equal(0.25, value, 10);
                Assert.True(StringFormatter.DistanceFromString(ref value, "8*2", model));
                Assert.Equal(16, value);
                // An expression naming an unknown variable fails rather than evaluating the rest.
                Assert.False(StringFormatter.DistanceFromString(ref value, "G_Height*2", model));
                Assert.False(StringFormatter.DistanceFromString(ref value, "12 parsecs", model));
                // The disconnect text parses to a marker value, which IsDisconnect recognises and
                // DistanceToString turns back into the same text.
                Assert.True(StringFormatter.DistanceFromString(ref value, StringFormatter.DisconnectString, model));
                Assert.True(StringFormatter.IsDisconnect(value));
                Assert.Equal(StringFormatter.DisconnectString, StringFormatter.DistanceToString(value, model));
                host.Session.File.ActiveModel.GlobalOrigin = "100,200,300";
                // The disconnect marker stays a disconnect even when a global origin would
                // otherwise shift the value.
                Assert.True(StringFormatter.CoordinateFromString(ref value, StringFormatter.DisconnectString, model, 1, true));
                Assert.True(StringFormatter.IsDisconnect(value));
                // The expected 250 is 50 plus 200, the second component of the origin set above,
                // so axis 1 with true adds that origin component.
                Assert.Equal(250, StringFormatter.CoordinateFromString("50", model, 1, true));

                Assert.True(StringFormatter.AngleFromString(ref value, "30d", model));
                Assert.Equal(30, value);
                // Results are in degrees, so the expression pi evaluates to 180 and pi/4 to 45.
                Assert.True(StringFormatter.AngleFromString(ref value, "pi", model));
                Assert.Equal(180, value);
                Assert.True(StringFormatter.AngleFromString(ref value, "pi/4", model));
                Assert.Equal(45, value);
                Assert.False(StringFormatter.AngleFromString(ref value, "north", model));

                int integer = 0;
                // A fractional value is rejected as an integer.
                Assert.False(StringFormatter.Int32FromString(ref integer, "2.5"));
                Assert.True(StringFormatter.Int32FromString(ref integer, "7"));
                Assert.Equal(7, integer);
                Assert.True(StringFormatter.BooleanFromString("true"));
                // Only the word true is shown to count as a boolean here, and yes is expected not
                // to.
                Assert.False(StringFormatter.IsBooleanString("yes"));
                Assert.False(StringFormatter.IsDoubleString("W*2", MSVariant.VARTYPE.VAR_DISTANCE, model));
            }
        }

        /// <summary>
        /// A double option whose bounds of 1 and 5 are both excluded, to compare against
        /// ItemNodeTag's bounds.
        /// </summary>
        sealed class ExclusiveRange : IDataOption
        {
            public MSVariant.VARTYPE VarType { get { return MSVariant.VARTYPE.Double; } }
            public object Modulus { get { return null; } }
            public object MinValue { get { return 1.0; } }
            public object MaxValue { get { return 5.0; } }
            public bool MinIncluded { get { return false; } }
            public bool MaxIncluded { get { return false; } }
            public bool MustBeStandard { get { return false; } }
            public bool Enabled { get { return true; } }
            public object[] StandardValues { get { return null; } }
            public string[] StandardStrings { get; set; }
        }

        [Fact]
        public void ValidValuesKeepToTheRangeAndItsInclusion()
        {
            ItemNodeTag inclusive = new ItemNodeTag();
            inclusive.MinValue = 1;
            inclusive.MaxValue = 5;
            // Both ends count with this tag, and an int or a double are both compared against the
            // bounds.
            Assert.True(DataOptionUtil.IsValidValue(1, inclusive));
            Assert.True(DataOptionUtil.IsValidValue(5.0, inclusive));
            Assert.False(DataOptionUtil.IsValidValue(5.5, inclusive));
            // With no maximum, any value above the minimum passes.
            inclusive.MaxValue = null;
            Assert.True(DataOptionUtil.IsValidValue(500, inclusive));

            ExclusiveRange exclusive = new ExclusiveRange();
            // Exclusive bounds reject the ends themselves, in either numeric type, while 4.999
            // lies inside.
            Assert.False(DataOptionUtil.IsValidValue(1.0, exclusive));
            Assert.False(DataOptionUtil.IsValidValue(5, exclusive));
            Assert.True(DataOptionUtil.IsValidValue(4.999, exclusive));
        }
    }
}
