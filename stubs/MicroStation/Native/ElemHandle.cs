// Stand-in for MicroStation's native element access: ElemHandle and EditElemHandle (Bentley.Ustn.Element)
// and the opaque IElementRef, DgnModelRef and msElementUnion. Element and model refs are small host handles
// here. An EditElemHandle edits a copy of the element, which ReplaceInModel writes back. An ElementAgenda is
// the list of elements an element set tool works on.
using System.Runtime.InteropServices;
using Ustation;

// an element in a model: a handle of a DgnElement
public struct IElementRef
{
}

// a native element buffer
public struct msElementUnion
{
}

namespace Bentley.Ustn
{
    // a model: a handle of a DgnModel
    public struct DgnModelRef
    {
    }
}

namespace Bentley.Ustn.Element
{
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct ElemHandle
    {
        internal IElementRef* m_elementRef;
        internal DgnModelRef* m_modelRef;

        internal DgnElement Element { get { return Handles.Get<DgnElement>(m_elementRef); } }

        public static void Construct(ElemHandle* eh, IElementRef* elementRef, DgnModelRef* modelRef)
        {
            eh->m_elementRef = elementRef;
            eh->m_modelRef = modelRef;
        }

        public static bool IsValid(ElemHandle* eh)
        {
            return null != eh && null != eh->Element && null != eh->Element.Model;
        }

        public static IElementRef* GetElementRef(ElemHandle* eh)
        {
            return null == eh ? null : eh->m_elementRef;
        }

        public static DgnModelRef* GetModelRef(ElemHandle* eh)
        {
            return null == eh ? null : eh->m_modelRef;
        }

        public static int GetElementType(ElemHandle* eh)
        {
            return null == eh->Element ? 0 : eh->Element.Type;
        }

        public static bool IsApm(ElemHandle* eh)
        {
            return null != eh->Element && null != eh->Element.Apm;
        }

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<DgnElement, object> s_buffers = new System.Runtime.CompilerServices.ConditionalWeakTable<DgnElement, object>();

        // the element's native buffer: the type at +0, the 3d flag (0x800) at +40; from +104 a line's start and
        // end, an ellipse's axes, an arc's start and sweep angles and then its axes
        public static msElementUnion* GetElement(ElemHandle* eh)
        {
            DgnElement element = eh->Element;
            if (null == element)
                return null;
            byte* buffer = (byte*)(System.IntPtr)s_buffers.GetValue(element, e => Marshal.AllocHGlobal(160));
            for (int i = 0; i < 160; i++)
                buffer[i] = 0;
            *(ushort*)buffer = (ushort)element.Type;
            *(ushort*)(buffer + 40) = 0x800;
            double[] numbers = Expressions.ParseNumbers((element.Points ?? string.Empty).Replace(' ', ','));
            double* geometry = (double*)(buffer + 104);
            if (15 == element.Type)
            {
                geometry[0] = element.PrimaryAxis;
                geometry[1] = element.SecondaryAxis;
            }
            else
            {
                for (int i = 0; i < numbers.Length && i < 6; i++)
                    geometry[i] = numbers[i];
                if (16 == element.Type)
                {
                    geometry[2] = element.PrimaryAxis;
                    geometry[3] = element.SecondaryAxis;
                }
            }
            return (msElementUnion*)buffer;
        }
    }

    // the reference a base CS keeps: "ACS:name" or "APM:id"
    public struct PersistentElementPath
    {
        public static unsafe string GetText(PersistentElementPath* path)
        {
            return Handles.Get<string>(path) ?? string.Empty;
        }

        public static unsafe PersistentElementPath* Create(string text)
        {
            return (PersistentElementPath*)Handles.Of(text);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct EditElemHandle
    {
        internal ElemHandle m_base;
        internal int m_copy;

        public static void Construct(EditElemHandle* eeh, ElemHandle* eh)
        {
            eeh->m_base = *eh;
            eeh->m_copy = Handles.Of(Copies.Clone(eh->Element));
        }

        public static void Destruct(EditElemHandle* eeh)
        {
            Handles.Release(eeh->m_copy);
            eeh->m_copy = 0;
        }

        public static void SetVisible(EditElemHandle* eeh, bool visible)
        {
            DgnElement copy = Handles.Get<DgnElement>(eeh->m_copy);
            if (null != copy)
                copy.Visible = visible;
        }

        // takes the element out of its model (or its cell); 0 = success
        public static int DeleteFromModel(EditElemHandle* eeh)
        {
            DgnElement element = eeh->m_base.Element;
            if (null == element || null == element.Model)
                return 1;
            (null == element.Parent ? element.Model.Elements : element.Parent.Children).Remove(element);
            Session.Current.RaiseElementChanged(element);
            element.Model = null;
            return 0;
        }

        // writes the edited copy back to the element; 0 = success
        public static int ReplaceInModel(EditElemHandle* eeh)
        {
            DgnElement element = eeh->m_base.Element, copy = Handles.Get<DgnElement>(eeh->m_copy);
            if (null == element || null == copy)
                return 1;
            // Only the copy's APM data and visibility are written back here, unlike MicroStation,
            // where ReplaceInModel writes the whole edited element to the model.
            element.Apm = copy.Apm;
            element.Visible = copy.Visible;
            Handles.Release(eeh->m_copy);
            eeh->m_copy = Handles.Of(Copies.Clone(element));
            Session.Current.RaiseElementChanged(element);
            return 0;
        }
    }

    // the elements a tool works on: element and model refs, in order
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct ElementAgenda
    {
        internal int m_entries;

        System.Collections.Generic.List<ElemHandle> Entries { get { return Handles.Get<System.Collections.Generic.List<ElemHandle>>(m_entries); } }

        public static void Construct(ElementAgenda* agenda)
        {
            agenda->m_entries = Handles.Of(new System.Collections.Generic.List<ElemHandle>());
        }

        public static void Destruct(ElementAgenda* agenda)
        {
            Handles.Release(agenda->m_entries);
            agenda->m_entries = 0;
        }

        public static void Insert(ElementAgenda* agenda, IElementRef* elementRef, DgnModelRef* modelRef, bool atHead)
        {
            ElemHandle entry;
            ElemHandle.Construct(&entry, elementRef, modelRef);
            agenda->Entries.Insert(atHead ? 0 : agenda->Entries.Count, entry);
        }

        public static int GetCount(ElementAgenda* agenda) { return agenda->Entries.Count; }
        public static void GetEntry(ElementAgenda* agenda, int index, ElemHandle* eh) { *eh = agenda->Entries[index]; }
    }
}
