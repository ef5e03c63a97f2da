// Part of the MicroStation stand-in: the MDL C functions the add-in imports, over the open design file.
using Bentley.Ustn;

namespace Ustation
{
    public static unsafe partial class Mdl
    {
        public static long elementRef_getElemID(IElementRef* elemRef)
        {
            DgnElement element = Handles.Get<DgnElement>(elemRef);
            return null == element ? 0 : element.Id;
        }

        public static IElementRef* elementRef_getParent(IElementRef* elemRef)
        {
            DgnElement element = Handles.Get<DgnElement>(elemRef);
            return null == element ? null : Handles.Pointer<IElementRef>(element.Parent);
        }

        // the message center
        public static void mdlOutput_error(string message)
        {
            Session.Current.Message("Error: " + message);
        }

        // the identity transform: a 3x4 matrix row by row
        public static void mdlTMatrix_getIdentity(transform* trans)
        {
            double* form = (double*)trans;
            for (int i = 0; i < 12; i++)
                form[i] = i % 5 == 0 ? 1.0 : 0.0;
        }

        // hides the element from locate (restore == 0), or gives it back to locate
        public static void mdlLocate_hideElement(IElementRef* elemRef, DgnModelRef* modelRef, int reserved, int restore)
        {
            DgnElement element = Handles.Get<DgnElement>(elemRef);
            if (null != element)
                element.LocateHidden = 0 == restore;
        }
    }
}
