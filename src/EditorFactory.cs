using System;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Ustn.Relationship;

namespace Bentley.APModeling.Info
{
	#region EditorFactory definition
	/// <summary>
	/// The editor of a property pane row: the expression editor, for a value the add-in holds.
	/// </summary>
	internal static class EditorFactory
	{
		public static unsafe EditMethod GetMethod (IECPropertyValue propValue)
		{
			// A row without property data, or a locked one, gets no editor.
			IPropertyData propData = PropertyUtil.GetPropertyData (propValue);
			// a component row edits its point as a whole
			if (null == propData || propData.IsLocked || propData.IndexOf3d >= 0)
			{
				return null;
			}
			// Only the type is read from the variant, and it is freed before the converter is
			// chosen.
			MSVariant* var = MSVariant.Create ();
			propData.GetVariant (var);
			MSVariant.VARTYPE type = MSVariant.GetType (var);
			MSVariant.Free (var);
			ECCustomFormatTypeConverter converter = GetConverter (type);
			// A type with no converter gets no editor.
			return null == converter ? null : new EditMethod (propValue, propData, converter, type);
		}

		// the converter of the row's text, as the property pane has it for that type
		private static ECCustomFormatTypeConverter GetConverter (MSVariant.VARTYPE type)
		{
			switch (type)
			{
				case MSVariant.VARTYPE.Int32:
				// An array size is edited as an integer.
				case MSVariant.VARTYPE.ArraySize:
					return new IntegerTypeConverter ();
				case MSVariant.VARTYPE.Double:
					return new DoubleTypeConverter ();
				case MSVariant.VARTYPE.Distance:
					return new DistanceTypeConverter ();
				case MSVariant.VARTYPE.Angle:
					return new AngleTypeConverter ();
				case MSVariant.VARTYPE.Point:
					return new Point3dTypeConverter ();
				case MSVariant.VARTYPE.Vector:
					// A vector uses the plain converter, so its components are formatted as plain
					// numbers rather than as coordinates.
					return new Double3dTypeConverter ();
				case MSVariant.VARTYPE.RotMatrix:
					return new Angle3dTypeConverter ();
				default:
					return null;
			}
		}
	}
	#endregion
}
