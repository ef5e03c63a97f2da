// Part of the MicroStation stand-in: the MDL functions of the view graphics the add-in uses. There is no view
// here and no renderer: nothing is drawn, there are no snaps and no solid bodies with faces; a transient
// highlight is kept as its element in Session.Hilited. What is kept in 4-byte slots (transients, face lists)
// is a host handle.
namespace Ustation
{
    public static unsafe partial class Mdl
    {
        // the view the cursor is in: the host's one view, number 0
        public static int GetCurrentView()
        {
            return 0;
        }

        // no view here: nothing to redraw
        public static void mdlView_updateSingle(int view)
        {
        }

        // no snaps here: nothing to clear
        public static void mdlAccuSnap_clear()
        {
        }

        sealed class Transient
        {
            public DgnElement Element;
        }

        // draws the element highlighted as a transient into the slot
        public static void mdlTransient_addElement(TransElemDescr** transient, IElementRef* element)
        {
            DgnElement dgn = Handles.Get<DgnElement>(element);
            if (null == dgn)
                return;
            Session.Current.Hilited.Add(dgn);
            *(int*)transient = Handles.Of(new Transient { Element = dgn });
        }

        // frees the transient graphics in the slot and empties it
        public static void mdlTransient_free(TransElemDescr** transient, int reserved)
        {
            Transient drawn = Handles.Get<Transient>(*(int*)transient);
            if (null != drawn && null != Session.Current)
                Session.Current.Hilited.Remove(drawn.Element);
            Handles.Release(*(int*)transient);
            *(int*)transient = 0;
        }

        // deletes the face list in the slot and empties it
        public static void mdlKISolid_listDelete(void** list)
        {
            Handles.Release(*(int*)list);
            *(int*)list = 0;
        }

        // there are no faces here to add (see GetFaceAtPoint)
        public static void mdlSolid_listAdd(int list, uint face)
        {
        }

        // the face of a solid body at a point: the host has no solid bodies, so there is none
        public static uint GetFaceAtPoint(void* body, _dPoint3d* point)
        {
            return 0;
        }
    }
}
