/*
 * Tab page holding a single interpreter grid that fills the page with no padding or border; the
 * grid is created on the first read of InterpreterView, which the constructor triggers when it
 * adds the grid to Controls.
 */
using System.Windows.Forms;
using Bentley.Interop.MicroStationDGN;

namespace Bentley.APModeling.Info
{
    /// <summary>
    /// 显示解释器的page
    /// </summary>
    internal class GvInterpreterPage : TabPage
    {
        /// <summary>
        /// 该page显示的InterpreterView
        /// </summary>
        GvInterpreterView m_interpreterView;

        /// <summary>
        /// 构造函数
        /// </summary>
        public GvInterpreterPage()
        {
            this.SuspendLayout();
            this.Dock = DockStyle.Fill;
            this.DockPadding.All = 0;
            this.TabIndex = 1;
            this.Padding = new Padding(0);
            this.BorderStyle = BorderStyle.None;
            // The localized text serves both as the control name and as the tab caption shown to
            // the user.
            this.Name = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_TabPageName2");
            this.Text = this.Name;

            //添加控件
            this.Controls.Add(InterpreterView);

            this.ResumeLayout(false);
        }

        /// <summary>
        /// 创建InterpreterView,返回GvInterpreterView对象
        /// </summary>
        public GvInterpreterView InterpreterView
        {
            get
            {
                // Because the grid is created only once, every later read returns the same grid
                // that sits in this page's Controls.
                if (null == m_interpreterView)
                {
                    m_interpreterView = new GvInterpreterView();
                }
                return m_interpreterView;
            }
        }
    }
}
