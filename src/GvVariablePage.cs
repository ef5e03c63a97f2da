/*
 * Tab page that combines the variable grid with its tool strip. Both controls are created by their
 * properties on first read, and the constructor reads those properties when it adds them to
 * Controls, so the page and any later caller share the same two instances.
 */
using System.Windows.Forms;
using Bentley.Interop.MicroStationDGN;

namespace Bentley.APModeling.Info
{
    class GvVariablePage : TabPage
    {
        GvVariableView m_variableView;
        VariableToolStrip m_varToolStrip;

        public GvVariablePage()
        {
            SuspendLayout();
            this.Dock = DockStyle.Fill;
            this.DockPadding.All = 0;
            // TabIndex 0 here, against 1 on the interpreter page, puts this page first in tab
            // order.
            this.TabIndex = 0;
            this.Padding = new Padding(0);
            this.BorderStyle = BorderStyle.None;
            // The localized name also serves as the tab caption.
            this.Name = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_TabPageName1");
            this.Text = this.Name;

            //添加控件
            this.Controls.Add(VariableView);
            this.Controls.Add(VarToolStrip);
            ResumeLayout(false);
        }

        public GvVariableView VariableView
        {
            get
            {
                if (null == m_variableView)
                {
                    m_variableView = new GvVariableView();
                }

                return m_variableView;
            }
        }

        public VariableToolStrip VarToolStrip
        {
            get
            {
                if (null == m_varToolStrip)
                {
                    m_varToolStrip = new VariableToolStrip();
                }

                return m_varToolStrip;
            }
        }
    }
}
