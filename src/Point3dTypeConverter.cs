/*
 * Supplies per-component formatting and parsing for three-component properties.
 * Point3dTypeConverter treats each component as a coordinate, passing the model, the coordinate
 * index and the global-origin flag through. Angle3dTypeConverter treats each component as an angle
 * and ignores the index and the flag.
 */
namespace Bentley.APModeling.Info
    {
    internal class Point3dTypeConverter : Double3dTypeConverter
        {
        public override string ConvertToString (double value
            , Bentley.Internal.MicroStation.ModelReference modelRef
            , int coordinate, bool useGlobalOrigin)
            {
            return StringFormatter.CoordinateToString (value, modelRef, coordinate, useGlobalOrigin);
            }
        public override bool ConvertFromString (ref double result, string value
            , Bentley.Internal.MicroStation.ModelReference modelRef
            , int coordinate, bool useGlobalOrigin)
            {
            return StringFormatter.CoordinateFromString (ref result, value, modelRef, coordinate, useGlobalOrigin);
            }
        }

    internal class Angle3dTypeConverter : Double3dTypeConverter
        {
        public override string ConvertToString (double value
            , Bentley.Internal.MicroStation.ModelReference modelRef
            , int coordinate, bool useGlobalOrigin)
            {
            // The coordinate index and useGlobalOrigin are unused here, so all three components
            // share one angle format.
            return StringFormatter.AngleToString (value, modelRef);
            }
        public override bool ConvertFromString (ref double result, string value
            , Bentley.Internal.MicroStation.ModelReference modelRef
            , int coordinate, bool useGlobalOrigin)
            {
            return StringFormatter.AngleFromString (ref result, value, modelRef);
            }
        }
    }
