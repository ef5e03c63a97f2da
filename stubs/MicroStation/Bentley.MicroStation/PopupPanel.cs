// Stand-in for MicroStation's PopupPanel and BorderedPanel (Bentley.MicroStation.WinForms.Controls): the
// content of a drop-down value editor, and a panel with a one-pixel border.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.MicroStation.WinForms.Controls
{
    public class PopupPanel : Control
    {
        public event EventHandler ItemSelected;
        public event EventHandler EnterPressed;
        public event EventHandler EscapePressed;

        // the child that takes the focus when the panel gets it
        protected virtual Control DefaultFocusControl
        {
            get { return null; }
        }

        protected virtual void OnItemSelected(EventArgs e)
        {
            ItemSelected?.Invoke(this, e);
        }

        // nothing here listens to the value changes
        protected virtual void OnSelectedValueChanged(EventArgs e)
        {
        }

        // fits the height to the content of DefaultFocusControl (all items of a list box) and the paddings
        // around it
        protected void ChangeSize()
        {
            Control content = DefaultFocusControl;
            if (null == content)
                return;
            ListBox list = content as ListBox;
            int height = null != list ? list.ItemHeight * list.Items.Count + BorderHeight(list.BorderStyle) : content.PreferredSize.Height;
            for (Control parent = content.Parent; null != parent; parent = parent.Parent)
            {
                height += parent.Padding.Vertical;
                if (parent == this)
                    break;
            }
            Height = height;
        }

        static int BorderHeight(BorderStyle style)
        {
            if (BorderStyle.Fixed3D == style)
                return 2 * SystemInformation.Border3DSize.Height;
            return BorderStyle.FixedSingle == style ? 2 * SystemInformation.BorderSize.Height : 0;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Control content = DefaultFocusControl;
            if (null != content && content.CanFocus)
                content.Focus();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (Keys.Enter == keyData)
            {
                EnterPressed?.Invoke(this, EventArgs.Empty);
                return true;
            }
            if (Keys.Escape == keyData)
            {
                EscapePressed?.Invoke(this, EventArgs.Empty);
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
    }

    public class BorderedPanel : Panel
    {
        Color m_borderColor = SystemColors.ControlDark;

        public BorderedPanel()
        {
            Padding = new Padding(1);
            ResizeRedraw = true;
        }

        public Color BorderColor
        {
            get { return m_borderColor; }
            set { m_borderColor = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, m_borderColor, ButtonBorderStyle.Solid);
        }
    }
}
