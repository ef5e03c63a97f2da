// Stand-in for Bentley.UI.Controls.WinForms.ToolBoxToolStrip: MicroStation's tool-box styled tool strip.
using System.Windows.Forms;

namespace Bentley.UI.Controls.WinForms
{
    public class ToolBoxToolStrip : ToolStrip
    {
        public ToolBoxToolStrip()
        {
            GripStyle = ToolStripGripStyle.Hidden;
        }
    }
}
