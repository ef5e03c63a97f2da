/*
 * Static helpers over native element data. Shape tests read an element's type and fixed-offset
 * values and compare them within the shared epsilon. Other helpers test whether two handles name
 * the same element or one element lies inside another, hide an element from locate, and return the
 * localized Wcs name. The private constructor keeps the class from being instantiated.
 */
using Bentley.Interop.MicroStationDGN;
using Bentley.Ustn.Element;
using Bentley.Ustn.Relationship;
using System;

namespace Bentley.APModeling.Info
{
	internal sealed class ElementUtil
	{
		private ElementUtil()
		{
		}

		public static unsafe bool IsCircle(msElementUnion* elmP)
		{
			bool flag;
			// Only ellipse elements can pass; the two doubles at fixed offsets are read as primary
			// and secondary.
			if (elmP == null || *(ushort*)elmP != (ushort)MsdElementType.msdElementTypeEllipse)
			{
				flag = false;
			}
			else
			{
				double primary = *(double*)((byte*)elmP + 104);
				double secondary = *(double*)((byte*)elmP + 112);
				// A near-zero primary fails first, which also avoids dividing by it. For primary
				// 10 and secondary 10 the ratio is 1 and the difference is 0, so the test passes;
				// secondary 9 gives 0.1, which fails unless epsilon is larger.
				flag = Math.Abs(primary) > *Module1.fc_epsilonP && Math.Abs(1 - secondary / primary) < *Module1.fc_epsilonP;
			}
			return flag;
		}

		// a line whose end points coincide
		public static unsafe bool IsPoint(msElementUnion* elmP)
		{
			if (elmP == null || *(ushort*)elmP != (ushort)MsdElementType.msdElementTypeLine)
			{
				return false;
			}
			// The flag bit picks three or two coordinates per point, and the end point follows the
			// start point directly in memory.
			bool is3d = ((*(ushort*)((byte*)elmP + 40) & 2048) >> 11) != 0;
			int coordinates = is3d ? 3 : 2;
			double* start = (double*)((byte*)elmP + 104);
			double* end = start + coordinates;
			for (int i = 0; i < coordinates; i++)
			{
				// Every coordinate must lie within epsilon; one larger difference fails the test.
				if (Math.Abs(end[i] - start[i]) > *Module1.fc_epsilonP)
				{
					return false;
				}
			}
			return true;
		}

		// an arc whose axes are equal
		public static unsafe bool IsCircularArc(msElementUnion* elmP)
		{
			if (elmP == null || *(ushort*)elmP != (ushort)MsdElementType.msdElementTypeArc)
			{
				return false;
			}
			double primary = *(double*)((byte*)elmP + 120);
			double secondary = *(double*)((byte*)elmP + 128);
			// Same test as IsCircle, read at the arc's own offsets.
			return Math.Abs(primary) > *Module1.fc_epsilonP && Math.Abs(1 - secondary / primary) < *Module1.fc_epsilonP;
		}

		public static unsafe bool IsSameElement(ElemHandle* eh1, ElemHandle* eh2)
		{
			bool flag;
			if (!Module1.ElemHandle_IsValid(eh1) || !Module1.ElemHandle_IsValid(eh2))
			{
				flag = false;
			}
			else if (Module1.ElemHandle_GetElementRef(eh1) == null || Module1.ElemHandle_GetElementRef(eh2) == null)
			{
				flag = false;
			}
			else
			{
				// Equal IDs are required. When either model ref is missing the IDs alone decide;
				// otherwise the model refs must match too.
				if (Module1.elementRef_getElemID(Module1.ElemHandle_GetElementRef(eh1)) != Module1.elementRef_getElemID(Module1.ElemHandle_GetElementRef(eh2)))
				{
					flag = false;
				}
				else if (Module1.ElemHandle_GetModelRef(eh1) == null || Module1.ElemHandle_GetModelRef(eh2) == null)
				{
					flag = true;
				}
				else
				{
					flag = Module1.ElemHandle_GetModelRef(eh1) == Module1.ElemHandle_GetModelRef(eh2);
				}
			}
			return flag;
		}

		public static unsafe bool IsSubElement(IElementRef* host, IElementRef* sub)
		{
			bool flag;
			if (host == null)
			{
				flag = false;
			}
			else
			{
				if (sub != null)
				{
					// Walks up from sub through its parents until it meets host or runs out. A sub
					// equal to host counts as inside, since the loop never runs.
					while (host != sub && sub != null)
					{
						sub = Module1.elementRef_getParent(sub);
					}
					return host == sub;
				}
				flag = false;
			}
			return flag;
		}

		public static unsafe void HideElement(ElemHandle* eh, bool hide)
		{
			if (Module1.ElemHandle_GetElementRef(eh) != null && Module1.ElemHandle_GetModelRef(eh) != null)
			{
				// Does nothing unless both the element ref and the model ref exist. The last
				// argument is 0 when hiding and 1 otherwise.
				Module1.mdlLocate_hideElement(Module1.ElemHandle_GetElementRef(eh), Module1.ElemHandle_GetModelRef(eh), 0, hide ? 0 : 1);
			}
		}

		public static string GetWcsName()
		{
			return APModelingInfoApp.Instance.GetLocalizedString("PROP_Locator_Wcs");
		}
	}
}
