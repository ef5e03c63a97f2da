using System;
using System.Globalization;
using System.Windows.Forms;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Ustn.Relationship;

namespace Bentley.APModeling.Info
{
	#region EditMethod definition
	/// <summary>
	/// Edits the value of a row in the expression editor and writes the result back through the row.
	/// </summary>
	internal class EditMethod
	{
		private IECPropertyValue m_propValue;
		private IPropertyData m_propData;
		private ECCustomFormatTypeConverter m_converter;
		private MSVariant.VARTYPE m_type;

		public EditMethod (IECPropertyValue propValue, IPropertyData propData,
						   ECCustomFormatTypeConverter converter, MSVariant.VARTYPE type)
		{
			m_propValue = propValue;
			m_propData = propData;
			m_converter = converter;
			m_type = type;
		}

		/// <summary>
		/// The row is written only on OK; cancelling leaves it unchanged.
		/// </summary>
		public unsafe void Execute ()
		{
			using (ExpDlg dialog = new ExpDlg (m_propValue, m_converter))
			{
				// The variant is freed right after the assignment, so the dialog must not keep the
				// pointer.
				MSVariant* var = MSVariant.Create ();
				m_propData.GetVariant (var);
				dialog.MSVar = var;
				MSVariant.Free (var);
				dialog.ConverterType = m_type;
				// Point, vector and rotation rows use the three-part editor, and every other type
				// uses the single-value editor.
				dialog.IsVectorEditor = MSVariant.VARTYPE.Point == m_type || MSVariant.VARTYPE.Vector == m_type
										|| MSVariant.VARTYPE.RotMatrix == m_type;
				dialog.InitializeText ();
				if (DialogResult.OK == dialog.ShowDialog ())
				{
					// a struct row is written through its members, and the converter gives null
					object value = m_converter.ConvertFromString (m_propValue, null, -1, CultureInfo.CurrentCulture, dialog.Expression);
					if (null != value)
					{
						m_propValue.NativeValue = value;
					}
				}
			}
		}
	}
	#endregion
}
