/*
 * Keeps one 32-bit image list, filled on first access from a table of pairs: a resource name and
 * the key its image is stored under. Each key gets the host's icon resource if one exists, else an
 * icon from this assembly's resources, else the default question icon. Element images are keyed by
 * element type through GetElementKey. GetImageKey adds a missing key on demand, borrowing the
 * Element image when the host has none. The AddNamedImage overloads copy images from the add-in's
 * shared list into a caller's named image list and reuse entries already there.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Bentley.MicroStation.WinForms;
using Icon = System.Drawing.Icon;
using BWF = Bentley.MicroStation.WinForms;
using UI = Bentley.UI.Controls.WinForms;
using DGN = Bentley.Interop.MicroStationDGN;


namespace Bentley.APModeling.Info
{
	// include all modeler parts
	internal sealed class ApmImageList : IDisposable, UI.IImageHandler
	{
		#region private
		// icon resource type 'WIcn'
		private const int IconTypeResource = 0x5749636E;

		/// <summary>
		/// Created and filled only by the ImageList getter, and disposed with this object.
		/// </summary>
		private readonly AutoHandle<ImageList> m_imageList = new AutoHandle<ImageList>();
		// add from resource
		private void InitFromResource()
		{
			// The first column is the name to look up and the second is the key the image is
			// stored under; several keys share the ModelerPart resource.
			string[][] IconKeys = {
				new string[] {"ModelerPart", "Element"}, // Element
				new string[] {"NewTool", "History"}, // History
				new string[] {"ModelerPart", "Variable"}, // Variables
				new string[] {"ModelerEquation", "Setting"}, // Settings
				new string[] {"Check", "Apply"}, // Apply
				new string[] {"ClearSolution", "Remove"}, // Remove
				new string[] {"Lock", "Lock"}, // Lock
				new string[] {"DropAssociation", "UnLock"}, // UnLock
				new string[] {"Help", "Question"}, // Question
				new string[] {"DefineACSFromView", "WCS"}, // Wcs
				new string[] {"DefineACS", "ACS"}, // Acs
				new string[] {"ModelerPart", "APM"}, // Apm
				new string[] {"Dimension", "Dimension"}, // Dimension
				new string[] {"ViewMode", "ViewMode"}, // ViewMode
				new string[] {"Import", "Import"}, // Import
				new string[] {"Export", "Export"}, // Export
				new string[] {"Find", "Search"}, // Search

				new string[] {"SelectionAdd", "CheckAll"}, // CheckAll
				new string[] {"SelectionSubtract", "UnCheckAll"}, // UnCheckAll

				new string[] {"New", "New"}, // New
				new string[] {"Save", "Save"}, // Save
				new string[] {"Delete", "Delete"}, // Delete
				new string[] {"Reset", "Reset"}, // Reset
				new string[] {"Refresh", "Refresh"}, // Refresh

                new string[] {"Key", "GVKey"}, // GVKey
                new string[] {"Lock", "GVLockReverse"}, // GVLockReverse
                new string[] {"Warning", "GVDestroyed"}, // GVDestroyed

                new string[] {"ClipboardCopy", "CopyTable"}, // CopyTable
                new string[] {"ShowNamedGroup", "ShowNamedGroup"}, // ShowNamedGroup
                new string[] {"PreviousItem", "Previous"}, // Previous
                new string[] {"NextItem", "Next"} // Next
			};

			// Earlier sources win. AddFromUstation and AddFromResource return -1 both when the key
			// already exists and when nothing is found, so the next source is tried. If even the
			// question icon resource is absent, the key stays without an image.
			for (int i = 0; i < IconKeys.Length; ++i)
			{
				string[] SingleKey = IconKeys[i];
				// Rows with fewer than two names are skipped.
				if (SingleKey.Length < 2)
					continue;
				// firstly add from microstation
				if (AddFromUstation(SingleKey[0], SingleKey[1]) >= 0)
					continue;
				// secondly add from our resources
				if (AddFromResource(SingleKey[0], SingleKey[1]) >= 0)
					continue;
				// last, add from our default icon: Question
				AddFromResource("APModelingInfo.Icon.Question", IconKeys[i][1]);
			}
		}
		// add icon from resource
		private int AddFromResource(string icon, string key)
		{
			// Returns -1 for empty names, an existing key or an absent resource, so the caller can
			// fall through to another source.
			if (null == icon || null == key || icon.Length <= 0 || key.Length <= 0)
				return -1;

			// if the key have already existd
			if (ImageList.Images.ContainsKey(key))
				return -1;

			// Looks the name up in the add-in's resource manager, whose base name is
			// APModelingInfo.
			Icon systemIcon = (Icon)APModelingInfoApp.Instance.ResourceManager.GetObject(icon);

			if (null == systemIcon)
				return -1;

			// add into the image list
			ImageList.Images.Add(key, systemIcon);
			// return index
			return ImageList.Images.IndexOfKey(key);
		}
		// KEY
		private static unsafe string GetElementKey(msElementUnion* elmP)
		{
			if (null == elmP)
				return "Elements";

			string key = "Elements";
			// The element type is taken from the first 16-bit value of the element data.
			int type = *(ushort*)elmP;
			switch (type)
			{
				// Lines, arcs and ellipses are split further by shape: a line that is a point
				// gives Point, a circular arc gives Arc, and a circle gives Circle.
				case (int)(DGN.MsdElementType.msdElementTypeLine):
					{ key = ElementUtil.IsPoint(elmP) ? "Point" : "Line"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeLineString):
					{ key = "LineString"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeComplexString):
					{ key = "ComplexChain"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeText):
					{ key = "Text"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeBsplineCurve):
					{ key = "BSpline"; break; }
				case (int)(DGN.MsdElementType.msdElementTypePointString):
					{ key = "PointString"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeArc):
					{ key = ElementUtil.IsCircularArc(elmP)?"Arc":"EllipticalArc"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeEllipse):
					{ key = ElementUtil.IsCircle(elmP)?"Circle":"Ellipse"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeShape):
					{ key = "Shape"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeComplexShape):
					{ key = "ComplexShape"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeSurface):
					{ key = "Surface"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeSolid):
					{ key = "Solid"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeBsplineSurface):
					{ key = "BsplineSurface"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeTextNode):
					{ key = "TextNode"; break; }
				// Cell library headers and cell headers share the Cell key, just as raster headers
				// and frames share RasterElement.
				case (int)(DGN.MsdElementType.msdElementTypeCellLibraryHeader):
				case (int)(DGN.MsdElementType.msdElementTypeCellHeader):
					{ key = "Cell"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeDimension):
					{ key = "Dimension"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeRasterHeader):
				case (int)(DGN.MsdElementType.msdElementTypeRasterFrame):
					{ key = "RasterElement"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeView):
					{ key = "View"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeNamedGroupHeader):
					{ key = "NamedGroup"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeCone):
					{ key = "Cone"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeMultiLine):
					{ key = "MultiLine"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeReferenceAttachment):
					{ key = "Reference"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeSharedCellDefinition):
					{ key = "SharedCellDefinition"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeSharedCell):
					{ key = "SharedCell"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeTag):
					{ key = "Tag"; break; }
				case (int)(DGN.MsdElementType.msdElementTypeMeshHeader):
					{ key = "Mesh"; break; }
				default:
					// Any unlisted type keeps the generic Elements key, as a null element does.
					break;
			}
			return key;
		}
		#endregion private

		#region public methods
		// add a icon
		public int Add(Icon icon, string key)
		{
			if (null == icon || null == key || key.Length <= 0)
				return -1;

			// Adds without first checking whether the key exists, and returns the index that
			// IndexOfKey finds for the key.
			Images.Add(key, icon);
			return Images.IndexOfKey(key);
		}
		// add resource icon from microstaton
		public int AddFromUstation(string icon, string key)
		{
			AutoHandle<BWF.Icon> cIcon = null;
			if (null == icon || null == key || icon.Length <= 0 || key.Length <= 0)
				return -1;

			// if the key have already existd
			if (ImageList.Images.ContainsKey(key))
				return -1;

			// The host icon is requested at the list's image size so it matches the other entries.
			Size iconSize = ImageList.ImageSize;
            // The using block disposes the handle on every return path. The first attempt asks for
            // an icon resource of the WIcn type with colour index -1.
            using (cIcon = new AutoHandle<BWF.Icon>(new BWF.Icon(icon, (IconType)IconTypeResource, default(IconStyle), (ColorIndex)(-1), ref iconSize)))
            {
                if (!cIcon.IsNull && null != cIcon.Value.GetIcon())
                {
                    ImageList.Images.Add(key, cIcon.Value.GetIcon());
                    return ImageList.Images.IndexOfKey(key);
                }

                // otherwise try the bitmap of the icon
                cIcon.Assign(new BWF.Icon(icon, default(IconStyle)));
                // When that gives no icon, the name is loaded again with only a style and its
                // bitmap is used instead; the method returns -1 if that is also missing.
                if (cIcon.IsNull || null == cIcon.Value.GetBitmap())
                {
                    return -1;
                }
                ImageList.Images.Add(key, (Image)cIcon.Value.GetBitmap());
                return ImageList.Images.IndexOfKey(key);
            }
		}
		// get the image keyin of single element
		unsafe public string GetImageKey(msElementUnion* elmP)
		{
			string key = GetElementKey(elmP);
			// A key already present, from the table or from an earlier call, is returned at once.
			if (Images.ContainsKey(key))
				return key;

			// add the image from MicroStation system
			if (AddFromUstation(key, key) >= 0)
				return key;
			// return the icon
			int index = Images.IndexOfKey("Element");
			// Without an Element image there is nothing to borrow, and the empty key tells
			// AddNamedImage to return -1.
			if (index < 0)
				return String.Empty;

			// Copies the generic Element image under the new key, so the next lookup of this key
			// hits the first check. For example, a circle with no host Circle icon gets the
			// Element image stored as Circle.
			Images.Add(key, Images[index]);
			return key;
		}
		// add specified image into named image list
		unsafe public int AddNamedImage(UI.NamedImageList imagesIO, msElementUnion* elmP)
		{
			if (null == imagesIO)
				return -1;

			// Goes through the add-in's shared image list rather than this object, so the images
			// come from that instance.
			string key = APModelingInfoApp.Instance.ImageList.GetImageKey(elmP);
			if (string.IsNullOrEmpty(key))
				return -1;

			// if the key have already existd
			int index = imagesIO.GetNamedImage(key);
			// An image already in the target list is reused, so repeated calls for one element
			// type add it once.
			if (index >= 0)
				return index;
			// add the image from MicroStation system
			Image img = APModelingInfoApp.Instance.ImageList.Images[key];
			// The key indexer yields null when no image has that key, which leads to -1.
			if (null != img)
				return imagesIO.AddNamedImage(key, (Image)img);
			return -1;
		}
		/// <summary>
		/// Like the element overload, but the key is given directly and is not added to the shared
		/// list when missing.
		/// </summary>
		public int AddNamedImage(UI.NamedImageList imagesIO, string nameIn)
		{
			if (null == imagesIO || null == nameIn || nameIn.Length <= 0)
				return -1;

			// if the key have already existd
			int index = imagesIO.GetNamedImage(nameIn);
			if (index >= 0)
				return index;
			// add the image from MicroStation system
			Image img = APModelingInfoApp.Instance.ImageList.Images[nameIn];
			if (null != img)
				return imagesIO.AddNamedImage(nameIn, (Image)img);
			return -1;

		}
		#endregion public methods

		#region public properties
		public ImageList ImageList
		{
			get
			{
				// Assign comes before InitFromResource because the fill reads back through this
				// getter; with the handle still null, it would start over recursively.
				if (m_imageList.IsNull)
				{
					m_imageList.Assign(new ImageList());
					m_imageList.Value.ColorDepth = ColorDepth.Depth32Bit;
					Color transParent = Color.Transparent;
					m_imageList.Value.TransparentColor = transParent;
					InitFromResource();
				}
				return m_imageList.Value;
			}
		}
		public ImageList.ImageCollection Images { get { return ImageList.Images; } }
        #endregion public properties

        #region static members
        /// <summary>
        /// Lets an ApmImageList be passed where an ImageList is expected; the conversion triggers
        /// the lazy fill.
        /// </summary>
        static public implicit operator ImageList(ApmImageList val) { return val.ImageList; }
        #endregion static members

		#region IDisposable Members
		protected void Dispose(bool disposeManagedResources)
		{
			if (disposeManagedResources)
			{
				try { }
				finally
				{
					// The list is released in finally, so it runs however the try block ends.
					m_imageList.Dispose();
				}
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion IDisposable Members
	}
}
