// Stand-in for MicroStation's ImageListBox (Bentley.MicroStation.WinForms.Controls): a list box that draws
// each item with an image of its ImageList, optionally indented, and separator lines between groups.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.MicroStation.WinForms.Controls
{
    public class ImageListBoxItem
    {
        public ImageListBoxItem(string text)
        {
            Text = text;
            ImageIndex = -1;
        }

        public string Text { get; set; }
        public int ImageIndex { get; set; }
        // shifted right by one image width
        public bool Indent { get; set; }
        public object UserData { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }

    public class SeparatorListBoxItem
    {
        public override string ToString()
        {
            return string.Empty;
        }
    }

    public class ImageListBox : ListBox
    {
        ImageList m_imageList;

        public ImageListBox()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        public ImageList ImageList
        {
            get { return m_imageList; }
            set { m_imageList = value; Invalidate(); }
        }

        // the item under the mouse is selected as the mouse moves
        public bool EnableMouseTracking { get; set; }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!EnableMouseTracking)
                return;
            int index = IndexFromPoint(e.Location);
            if (0 <= index && index != SelectedIndex && !(Items[index] is SeparatorListBoxItem))
                SelectedIndex = index;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= Items.Count)
                return;
            object item = Items[e.Index];
            Rectangle bounds = e.Bounds;
            e.DrawBackground();
            if (item is SeparatorListBoxItem)
            {
                int y = bounds.Top + bounds.Height / 2;
                e.Graphics.DrawLine(SystemPens.ControlDark, bounds.Left + 2, y, bounds.Right - 2, y);
                return;
            }
            ImageListBoxItem imageItem = item as ImageListBoxItem;
            int imageWidth = null == m_imageList ? bounds.Height : m_imageList.ImageSize.Width;
            int x = bounds.Left + 2;
            if (null != imageItem && imageItem.Indent)
                x += imageWidth;
            if (null != imageItem && null != m_imageList && 0 <= imageItem.ImageIndex && imageItem.ImageIndex < m_imageList.Images.Count)
            {
                int size = Math.Min(bounds.Height, imageWidth);
                e.Graphics.DrawImage(m_imageList.Images[imageItem.ImageIndex], new Rectangle(x, bounds.Top + (bounds.Height - size) / 2, size, size));
            }
            x += imageWidth + 2;
            Rectangle textBounds = new Rectangle(x, bounds.Top, Math.Max(0, bounds.Right - x), bounds.Height);
            TextRenderer.DrawText(e.Graphics, item.ToString(), e.Font, textBounds, e.ForeColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            e.DrawFocusRectangle();
        }
    }
}
