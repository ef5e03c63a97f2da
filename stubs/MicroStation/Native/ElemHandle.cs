// Stand-in for MicroStation's native element access: ElemHandle (Bentley.Ustn.Element) and the opaque
// IElementRef, DgnModelRef and msElementUnion. Element and model refs are small host handles here.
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

        public static bool IsValid(ElemHandle* eh)
        {
            return null != eh && null != Handles.Get<DgnElement>(eh->m_elementRef);
        }

        public static IElementRef* GetElementRef(ElemHandle* eh)
        {
            return null == eh ? null : eh->m_elementRef;
        }

        public static DgnModelRef* GetModelRef(ElemHandle* eh)
        {
            return null == eh ? null : eh->m_modelRef;
        }
    }
}
