// Stand-in for MicroStation's drag manipulators (Bentley.Ustn.Element.IDragManipulator): the handles a tool
// shows on an element, which a button selects and drags. The add-in's native manipulator hands its virtual
// members to the host as callbacks; the host calls them by the manipulator's handle. Also the helpers for the
// control points of a manipulator (first selected, hit-select, draw). There is no view here: nothing is drawn.
using System;
using System.Runtime.InteropServices;
using Ustation;

namespace Bentley.Ustn.Element
{
    public unsafe delegate bool ControlsHandler(ElemHandle* eh);
    public unsafe delegate void CleanupControlsHandler(ElemHandle* eh);
    public unsafe delegate bool ButtonHandler(ElemHandle* eh, MstnButtonEvent* ev);
    public unsafe delegate void CancelHandler(ElemHandle* eh, MstnButtonEvent* ev);
    public unsafe delegate int ModifyHandler(EditElemHandle* eeh, MstnButtonEvent* ev, bool isDynamics);
    public unsafe delegate int DragHandler(EditElemHandle* eeh, MstnButtonEvent* ev);

    // the virtual members of a manipulator, as its native constructor gives them to the host
    public sealed class ManipulatorCallbacks
    {
        public ControlsHandler CreateControls;
        public CleanupControlsHandler CleanupControls;
        public ButtonHandler SelectControl;
        public ControlsHandler HasSelectedControls;
        public ModifyHandler Modify;
        public DragHandler Drag;
        public DragHandler ModifyAccept;
        public CancelHandler ModifyCancel;
        public ButtonHandler RightClick;
        public ButtonHandler DoubleClick;
        public Action Release;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct IDragManipulator
    {
        internal int m_callbacks;

        public static void Construct(IDragManipulator* manipulator, ManipulatorCallbacks callbacks)
        {
            manipulator->m_callbacks = Handles.Of(callbacks);
        }

        // the manipulator's handle, by which the host calls it
        public static int GetHandle(IDragManipulator* manipulator) { return manipulator->m_callbacks; }

        static ManipulatorCallbacks Get(int manipulator) { return Handles.Get<ManipulatorCallbacks>(manipulator); }

        public static bool CreateControls(int manipulator, ElemHandle* eh) { return Get(manipulator).CreateControls(eh); }
        public static void CleanupControls(int manipulator, ElemHandle* eh) { Get(manipulator).CleanupControls(eh); }
        public static bool SelectControl(int manipulator, ElemHandle* eh, MstnButtonEvent* ev) { return Get(manipulator).SelectControl(eh, ev); }
        public static bool HasSelectedControls(int manipulator, ElemHandle* eh) { return Get(manipulator).HasSelectedControls(eh); }
        public static int Modify(int manipulator, EditElemHandle* eeh, MstnButtonEvent* ev, bool isDynamics) { return Get(manipulator).Modify(eeh, ev, isDynamics); }
        public static int Drag(int manipulator, EditElemHandle* eeh, MstnButtonEvent* ev) { return Get(manipulator).Drag(eeh, ev); }
        public static int ModifyAccept(int manipulator, EditElemHandle* eeh, MstnButtonEvent* ev) { return Get(manipulator).ModifyAccept(eeh, ev); }
        public static void ModifyCancel(int manipulator, ElemHandle* eh, MstnButtonEvent* ev) { Get(manipulator).ModifyCancel(eh, ev); }
        public static bool RightClick(int manipulator, ElemHandle* eh, MstnButtonEvent* ev) { return Get(manipulator).RightClick(eh, ev); }
        public static bool DoubleClick(int manipulator, ElemHandle* eh, MstnButtonEvent* ev) { return Get(manipulator).DoubleClick(eh, ev); }

        // the manipulator's destructor runs (it frees its memory), and the host forgets it
        public static void Release(int manipulator)
        {
            ManipulatorCallbacks callbacks = Get(manipulator);
            Handles.Release(manipulator);
            if (null != callbacks && null != callbacks.Release)
                callbacks.Release();
        }

        // the base drag: the manipulator's modify, in dynamics
        public static int DefaultModify(EditElemHandle* eeh, MstnButtonEvent* ev, IDragManipulator* manipulator)
        {
            return Modify(manipulator->m_callbacks, eeh, ev, true);
        }

        // the base accept: the manipulator's modify, not in dynamics
        public static int DefaultModifyAccept(EditElemHandle* eeh, MstnButtonEvent* ev, IDragManipulator* manipulator)
        {
            return Modify(manipulator->m_callbacks, eeh, ev, false);
        }

        // the index of the first selected control point, or -1
        public static int GetFirstSelected(int* flags, int count)
        {
            for (int i = 0; i < count; i++)
                if (0 != flags[i])
                    return i;
            return -1;
        }

        // the control point nearest the button, from start on, if it is within the locate tolerance; the mode
        // (SelectionMode) says whether it becomes the only selected one or is added (another mode removes it). In
        // dynamics the flags stay as they are. selectedCount: how many are selected.
        public static bool SelectControls(int* selectedCount, int* flags, _dPoint3d* points, int count, int start, MstnButtonEvent* ev, int mode, bool isDynamics)
        {
            double tolerance = MstnButtonEvent.GetLocateTolerance(ev);
            int hit = -1;
            for (int i = Math.Max(0, start); i < count; i++)
            {
                double distance = Distance(&points[i], &ev->m_point);
                if (distance <= tolerance && (hit < 0 || distance < Distance(&points[hit], &ev->m_point)))
                    hit = i;
            }
            if (hit < 0 || isDynamics)
                return hit >= 0;
            for (int i = 0; i < count; i++)
                if ((int)SelectionMode.New == mode)
                    flags[i] = i == hit ? 1 : 0;
                else if (i == hit)
                    flags[i] = (int)SelectionMode.Add == mode ? 1 : 0;
            *selectedCount = 0;
            for (int i = 0; i < count; i++)
                *selectedCount += 0 != flags[i] ? 1 : 0;
            return true;
        }

        // no view here: nothing is drawn
        public static void DrawControls(Viewport* viewport, _dPoint3d* points, int* flags, int count, int start, uint color, uint selectedColor)
        {
        }

        static double Distance(_dPoint3d* a, Bentley.Geometry.DPoint3d* b)
        {
            return Math.Sqrt((a->x - b->x) * (a->x - b->x) + (a->y - b->y) * (a->y - b->y) + (a->z - b->z) * (a->z - b->z));
        }
    }
}
