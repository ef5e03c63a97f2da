// Stand-in for MicroStation's native tool framework (Bentley.Ustn): MstnTool and MstnElementSetTool, which the
// add-in's native tools derive from, and the button events. The tool's constructor hands its callbacks to
// the host; the host runs the active tool on the key-ins point and reset (see Host/Session.cs).
using System;
using System.Runtime.InteropServices;
using Bentley.Geometry;
using Bentley.Ustn.Element;
using Ustation;

namespace Bentley.Ustn
{
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct MstnTool
    {
        internal int m_tool;

        internal ToolCallbacks Callbacks { get { return Handles.Get<ToolCallbacks>(m_tool); } }

        // makes the tool the active one; the one before is cleaned up
        public static void Install(MstnTool* tool)
        {
            if (null != tool)
                Session.Current.InstallTool(tool);
        }

        // the base clean-up: the host forgets the tool
        public static void Cleanup(MstnTool* tool)
        {
            Handles.Release(tool->m_tool);
            tool->m_tool = 0;
        }
    }

    public unsafe delegate bool IsElementValidHandler(ElemHandle* eh, sbyte* cantAcceptReason);
    public unsafe delegate int ElementModifyHandler(EditElemHandle* eeh);
    public unsafe delegate bool DataButtonHandler(MstnButtonEvent* ev, bool isDynamics);
    public unsafe delegate bool ResetButtonHandler(MstnButtonEvent* ev);
    public unsafe delegate void BuildAgendaHandler(ElementAgenda* agenda);
    public unsafe delegate int ProcessAgendaHandler(ElementAgenda* agenda, MstnButtonEvent* ev);

    // the virtual members of a tool, as its native constructor gives them to the host; null: the base's
    public sealed class ToolCallbacks
    {
        public IsElementValidHandler IsElementValid;
        public ElementModifyHandler OnElementModify;
        public DataButtonHandler OnDataButton;
        public ResetButtonHandler OnResetButton;
        public Action OnPostInstall;
        public Action OnCleanup;
        public Action OnRestartTool;
        public Func<MstnElementSetTool.UsesSelection> AllowSelection;
        public BuildAgendaHandler BuildAgenda;
        public ProcessAgendaHandler ProcessAgenda;
    }

    [StructLayout(LayoutKind.Sequential, Size = 256)]
    public unsafe struct MstnElementSetTool
    {
        public enum UsesSelection { USES_SS_None, USES_SS_Required, USES_SS_Check }
        public enum UsesDragSelect { USES_DRAGSELECT_None }

        internal MstnTool m_base;

        public static void Construct(MstnElementSetTool* tool, ToolCallbacks callbacks)
        {
            tool->m_base.m_tool = Handles.Of(callbacks);
        }

        public static void Destruct(MstnElementSetTool* tool)
        {
            MstnTool.Cleanup(&tool->m_base);
        }

        // the base data button: the picked element, if the tool takes it, is changed and written back
        public static bool OnDataButton(MstnElementSetTool* tool, MstnButtonEvent* ev, bool isDynamics)
        {
            return Session.Current.ModifyElement(&tool->m_base, ev);
        }

        // the base reset: back to the default command
        public static bool OnResetButton(MstnElementSetTool* tool, MstnButtonEvent* ev)
        {
            Session.Current.StartDefaultCommand();
            return true;
        }

        public static bool OnPostInstall(MstnElementSetTool* tool)
        {
            return true;
        }
    }

    // a data or reset button: the point and the element under it
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct MstnButtonEvent
    {
        internal DPoint3d m_point;
        internal IElementRef* m_element;

        public static DPoint3d* GetPoint(MstnButtonEvent* ev) { return &ev->m_point; }

        // how near a point must be to the button's to be hit, in master units: the host has no view to measure
        // pixels in, so this is its setting
        public static double GetLocateTolerance(MstnButtonEvent* ev) { return 0.5; }
    }
}
