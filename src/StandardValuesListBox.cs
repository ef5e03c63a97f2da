/*
 * Lists the DisplayString of each ValueMap entry in a popup, one row per entry and in the map's
 * order. A click hands the selection to OnItemSelected. SelectedValue reads the "Value" of the
 * entry at the selected row. Setting SelectedValue selects the first entry whose "Value" equals
 * the given object, and leaves the selection as it was when there is no match or the value is
 * null.
 */
using System;
using System.Windows.Forms;

using Bentley.ECObjects.Instance;
using Bentley.MicroStation.WinForms.Controls;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// Drop-down list of the display strings of a ValueMap; the selected value is the map's "Value".
    /// </summary>
    internal class StandardValuesListBox : PopupPanel
    {
        private readonly ListBox m_listBox = new ListBox();
        private readonly IECArrayValue m_valueMap;

        public StandardValuesListBox(IECArrayValue valueMap)
        {
            m_valueMap = valueMap;
            m_listBox.Dock = DockStyle.Fill;
            m_listBox.IntegralHeight = false;
            foreach (IECStructValue map in valueMap)
            {
                // A null entry still gets an empty row, so that row i always stands for
                // m_valueMap[i], which is what SelectedValue relies on.
                m_listBox.Items.Add(null == map ? string.Empty : map["DisplayString"].StringValue);
            }
            m_listBox.MouseClick += OnListMouseClick;
            Controls.Add(m_listBox);
            ChangeSize();
        }

        private void OnListMouseClick(object sender, MouseEventArgs args)
        {
            OnItemSelected(args);
        }

        protected override Control DefaultFocusControl
        {
            get { return m_listBox; }
        }

        /// <summary>
        /// The value of the selected display string; setting it selects its display string.
        /// </summary>
        public object SelectedValue
        {
            get
            {
                int index = m_listBox.SelectedIndex;
                // With no selection (index -1) or a null entry at the selected row, the result is
                // null.
                return index < 0 || null == m_valueMap[index] ? null : m_valueMap[index]["Value"].NativeValue;
            }
            set
            {
                int index = 0;
                foreach (IECStructValue map in m_valueMap)
                {
                    // The comparison uses the given value's Equals, so for example an int 2 does
                    // not match a stored double 2.0.
                    if (null != map && null != value && value.Equals(map["Value"].NativeValue))
                    {
                        m_listBox.SelectedIndex = index;
                        return;
                    }
                    ++index;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_listBox.MouseClick -= OnListMouseClick;
            base.Dispose(disposing);
        }
    }
}
