// Part of the MicroStation stand-in: the MDL functions of the view graphics the add-in's dimension handles
// use. There is no view here and no renderer: nothing is drawn, there are no transients, no snaps and no solid
// bodies with faces. What is kept in 4-byte slots (transients, face lists) is a host handle.
using System.Collections.Generic;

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

        // frees the transient graphics in the slot and empties it
        public static void mdlTransient_free(TransElemDescr** transient, int reserved)
        {
            Handles.Release(*(int*)transient);
            *(int*)transient = 0;
        }

        // deletes the face list in the slot and empties it
        public static void mdlKISolid_listDelete(void** list)
        {
            Handles.Release(*(int*)list);
            *(int*)list = 0;
        }

        public static void mdlSolid_listAdd(int list, uint face)
        {
            List<uint> faces = Handles.Get<List<uint>>(list);
            if (null != faces)
                faces.Add(face);
        }

        // the face of a solid body at a point: the host has no solid bodies, so there is none
        public static uint GetFaceAtPoint(void* body, _dPoint3d* point)
        {
            return 0;
        }
    }
}
