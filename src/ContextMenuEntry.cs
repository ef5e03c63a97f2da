/*
 * A property pane context menu entry that stores the row's requestor, control type, category,
 * first property value and descriptor. When it is activated under the name "Edit", it asks
 * EditorFactory for an edit method for the first property value and runs that method.
 */
using System;

using Bentley.ECObjects.UI;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.APModeling.Info
{
	#region ContextMenuEntry definition
	/// <summary>
	/// Context menu entries created for property pane rows.
	/// </summary>
	internal class ContextMenuEntry : ECContextMenuEntry
	{
		#region construction
		private string m_requestor;
		private string m_controlType;
		private string m_category;
		private IECPropertyValue m_firstPropValue;
		private ECEnumerablePropertyDescriptor m_propDescr;
		
		public ContextMenuEntry (string name, string displayLabel, int priority, 
								bool enabled, bool breakBefore, bool breakAfter,
								IECContextMenuEntry parentEntry,
								string requestor,
								string controlType, string category,
								IECPropertyValue firstPropValue,
								ECEnumerablePropertyDescriptor propDescr)
		  : base(name, displayLabel, priority, enabled, breakBefore, breakAfter, parentEntry)
		{
			m_requestor = requestor;
			m_controlType = controlType;
			m_category = category;
			m_firstPropValue = firstPropValue;
			m_propDescr = propDescr;
		}
		#endregion

		#region internal members
		/// <summary>
		/// Activated compares the entry's Name with this value using a case-sensitive Equals; a
		/// null, empty or different name does nothing.
		/// </summary>
		internal static string STRING_Edit = "Edit";
		#endregion
		
		#region Methods invoked when context menu entry processed
		/// <summary>
		/// Context menu entry processed.
		/// </summary>
		override public void Activated() 
		{
			if (! String.IsNullOrEmpty(Name))
			{
				if (Name.Equals(STRING_Edit))
				{
					DoEdit();
				}
			}
		}

		/// <summary>
		/// Select program, with current value, and allow user to change it.
		/// </summary>
		private void DoEdit()
		{
			// The factory may return null for a value that has no editor, and then activation does
			// nothing.
			EditMethod editMethod = EditorFactory.GetMethod(m_firstPropValue);
			if (null != editMethod)
			{
				editMethod.Execute();
			}
		}
		#endregion
	}
	#endregion
}
