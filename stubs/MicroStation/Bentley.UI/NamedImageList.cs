// Stand-in for MicroStation's NamedImageList and IImageHandler (Bentley.UI): images kept by name.
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.UI
{
    // a source of named images
    public interface IImageHandler
    {
    }

    public class NamedImageList
    {
        public NamedImageList()
        {
            ImageList = new ImageList();
        }

        public ImageList ImageList { get; private set; }

        // index of the image, or -1
        public int GetNamedImage(string name)
        {
            return ImageList.Images.IndexOfKey(name);
        }

        public int AddNamedImage(string name, Image image)
        {
            ImageList.Images.Add(name, image);
            return ImageList.Images.IndexOfKey(name);
        }
    }
}
