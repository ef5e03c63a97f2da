// Stand-in for MicroStation's native list of the APM relationship elements of a model (its non-graphic APM
// elements, type 66) and the free of native memory.
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Bentley.Ustn;
using Ustation;

public unsafe struct ToolElemRefData
{
    internal int m_list;

    internal List<DgnElement> List { get { return Handles.Get<List<DgnElement>>(m_list); } }
}

public static unsafe class ToolElemRefFunc
{
    public static void toolCollect(ToolElemRefData* data, DgnModelRef* modelRef)
    {
        toolClear(data);
        DgnModel model = Handles.Get<DgnModel>(modelRef);
        List<DgnElement> list = new List<DgnElement>();
        if (null != model)
            foreach (DgnElement element in model.AllElements())
                if (66 == element.Type && null != element.Apm)
                    list.Add(element);
        data->m_list = Handles.Of(list);
    }

    public static int toolCount(ToolElemRefData* data)
    {
        return null == data->List ? 0 : data->List.Count;
    }

    public static IElementRef* toolAt(ToolElemRefData* data, int index)
    {
        return Handles.Pointer<IElementRef>(data->List[index]);
    }

    public static void toolClear(ToolElemRefData* data)
    {
        Handles.Release(data->m_list);
        data->m_list = 0;
    }
}

public static unsafe class DgnUtil
{
    public static void ung_free(void* memory)
    {
        Marshal.FreeHGlobal((System.IntPtr)memory);
    }
}
