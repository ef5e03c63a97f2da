// Stand-in for MicroStation's native APM API (Bentley.Ustn.Relationship) over the design file: an element's
// APM data (APModelingWrapper), its history features and their tools, the locator, the dimensions that
// show the feature inputs, and the local variables. The native structs hold copies of the values; the
// wrapper writes them back to the element (through an EditElemHandle's copy, see ElemHandle.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Bentley.Ustn.Element;
using Ustation;

namespace Bentley.Ustn.Relationship
{
    // a registered APM tool: a handle of a DgnTool
    public struct IAPModeling
    {
        /// <summary>
        /// In this stub the IAPModeling and NodeParameter pointers are Handles numbers cast to
        /// pointer types, not addresses of native objects as in MicroStation; these methods turn
        /// them back into objects with Handles.Get, and dereferencing one would reach no native
        /// object.
        /// </summary>
        public static unsafe IAPModeling* Find(string name)
        {
            Session session = Session.Current;
            DgnTool tool = null == session ? null : session.File.Tools.Find(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
            return Handles.Pointer<IAPModeling>(tool);
        }

        public static unsafe bool IsLoaded(IAPModeling* tool)
        {
            DgnTool dgn = Handles.Get<DgnTool>(tool);
            return null != dgn && dgn.Loaded;
        }

        // a tool that makes a new solid, rather than changing one
        public static unsafe bool IsPrimitive(IAPModeling* tool)
        {
            DgnTool dgn = Handles.Get<DgnTool>(tool);
            return null != dgn && dgn.Primitive;
        }

        // the tool's icon: MicroStation's art is not here
        public static unsafe void* GetBitmap(IAPModeling* tool)
        {
            return null;
        }

        // the loaded tool computes the dimensions of its inputs: each line and arc is redrawn for its value
        public static unsafe bool ComputeDimensions(IAPModeling* tool, NodeParameter* parameters, Locator* locator, DimensionVector* dimensions)
        {
            if (!IsLoaded(tool) || null == Handles.Get<DgnFeature>(parameters))
                return false;
            for (DisplayDimension* d = dimensions->m_first; d < dimensions->m_last; d++)
                d->Redraw();
            return true;
        }

        // APM tools load and unload with "mdl load|unload TOOL"; the listeners hear of it
        public unsafe delegate void ToolEventHandler(sbyte* toolName, IAPModeling* tool);
        static readonly List<ToolEventHandler[]> s_listeners = new List<ToolEventHandler[]>();

        public static void AddToolListener(ToolEventHandler loaded, ToolEventHandler unloaded)
        {
            s_listeners.Add(new[] { loaded, unloaded });
        }

        public static void RemoveToolListener(ToolEventHandler loaded)
        {
            s_listeners.RemoveAll(l => l[0] == loaded);
        }

        internal static unsafe void RaiseToolEvent(DgnTool tool, bool loaded)
        {
            IntPtr name = Marshal.StringToHGlobalAnsi(tool.Name);
            try
            {
                foreach (ToolEventHandler[] listener in s_listeners.ToArray())
                    listener[loaded ? 0 : 1]((sbyte*)name, Handles.Pointer<IAPModeling>(tool));
            }
            finally
            {
                Marshal.FreeHGlobal(name);
            }
        }
    }

    // the inputs of a feature: a handle of a DgnFeature
    public struct NodeParameter
    {
        public static unsafe int GetCount(NodeParameter* parameters)
        {
            DgnFeature feature = Handles.Get<DgnFeature>(parameters);
            return null == feature ? 0 : feature.Parameters.Count;
        }

        public static unsafe string GetName(NodeParameter* parameters, int index)
        {
            return Handles.Get<DgnFeature>(parameters).Parameters[index].Name;
        }

        public static unsafe MSVariant.VARTYPE GetVarType(NodeParameter* parameters, int index)
        {
            return Expressions.TypeOf(Handles.Get<DgnFeature>(parameters).Parameters[index].Type);
        }

        // the version of the tool's data that the parameters were written with
        public unsafe uint GetUserDataVersion()
        {
            fixed (NodeParameter* self = &this)
            {
                DgnFeature feature = Handles.Get<DgnFeature>(self);
                return null == feature ? 0u : (uint)feature.Version;
            }
        }
    }

    // one feature of an element's history
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct HistoryNode
    {
        internal int m_feature;

        internal DgnFeature Feature { get { return Handles.Get<DgnFeature>(m_feature); } }

        public static NodeParameter* GetParameters(HistoryNode* history) { return (NodeParameter*)history->m_feature; }
        public static IAPModeling* GetTool(HistoryNode* history) { return null == history->Feature ? null : IAPModeling.Find(history->Feature.Tool); }
        public static string GetName(HistoryNode* history) { return null == history->Feature ? string.Empty : history->Feature.Name ?? history->Feature.Tool; }
        public static string GetToolName(HistoryNode* history) { return null == history->Feature ? string.Empty : history->Feature.Tool; }

        // every element moniker of the feature names an element of the model
        public static bool IsResolved(HistoryNode* history)
        {
            DgnFeature feature = history->Feature;
            DgnElement owner = null == feature ? null : Handles.Get<DgnElement>(feature.Owner);
            foreach (DgnParameter parameter in null == feature ? new List<DgnParameter>() : feature.Parameters)
            {
                long id;
                if ("Element" == parameter.Moniker && (!long.TryParse(parameter.Value, out id) || null == owner || null == owner.Model.FindElement(id)))
                    return false;
            }
            return true;
        }

        // the dimensions stored with the feature, one for each input
        public static bool GetDimensions(HistoryNode* history, DimensionVector* dimensions)
        {
            DimensionVector.Destruct(dimensions);
            DgnFeature feature = history->Feature;
            if (null == feature)
                return false;
            DgnElement owner = Handles.Get<DgnElement>(feature.Owner);
            DgnApm apm = null == owner ? null : owner.Apm;
            int count = feature.Parameters.Count;
            dimensions->m_first = (DisplayDimension*)Marshal.AllocHGlobal(Math.Max(1, count) * sizeof(DisplayDimension));
            dimensions->m_last = dimensions->m_first + count;
            for (int i = 0; i < count; i++)
                DisplayDimension.Load(dimensions->m_first + i, feature.Parameters[i], i, apm);
            return count > 0;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct DisplayDimension
    {
        public enum DimType
        {
            None,
            LocateLine,
            LocateArc,
            Point,
            Vector,
            Moniker,
        }

        internal MSVariant m_value;
        internal DimType m_type;
        internal int m_flags;
        internal int m_parameter;
        internal int m_moniker;
        fixed double m_start[3];
        fixed double m_end[3];
        char* m_name;

        const int Visible = 1, ReadOnly = 2, Modified = 4;

        internal static void Load(DisplayDimension* d, DgnParameter parameter, int index, DgnApm apm)
        {
            *d = default(DisplayDimension);
            MSVariant.Load(&d->m_value, parameter, apm);
            DimType type;
            d->m_type = Enum.TryParse(parameter.Dimension, out type) ? type : DimType.None;
            d->m_flags = (parameter.Visible ? Visible : 0) | (parameter.ReadOnly ? ReadOnly : 0);
            d->m_parameter = index;
            d->m_moniker = Math.Max(0, Array.IndexOf(new[] { "", "StaticPoint", "Element", "Replicator" }, parameter.Moniker ?? ""));
            double[] start = Expressions.ParseNumbers(parameter.Start), end = Expressions.ParseNumbers(parameter.End);
            for (int i = 0; i < 3; i++)
            {
                d->m_start[i] = i < start.Length ? start[i] : 0;
                d->m_end[i] = i < end.Length ? end[i] : 0;
            }
            d->m_name = (char*)Marshal.StringToHGlobalUni(parameter.Name);
        }

        internal static void Free(DisplayDimension* d)
        {
            MSVariant.Clear(&d->m_value);
            Marshal.FreeHGlobal((IntPtr)d->m_name);
        }

        internal void Store(DgnParameter parameter)
        {
            fixed (MSVariant* value = &m_value)
                MSVariant.Store(value, parameter);
            parameter.Visible = 0 != (m_flags & Visible);
            if (DimType.LocateLine == m_type || DimType.LocateArc == m_type)
            {
                parameter.Start = Format(0);
                parameter.End = Format(1);
            }
        }

        string Format(int which)
        {
            fixed (double* start = m_start, end = m_end)
            {
                double* p = 0 == which ? start : end;
                return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", p[0], p[1], p[2]);
            }
        }

        // a line keeps its start and direction and takes the value as its length; an arc, its sweep in degrees
        internal void Redraw()
        {
            fixed (double* start = m_start, end = m_end)
            {
                double length = Math.Sqrt((end[0] - start[0]) * (end[0] - start[0]) + (end[1] - start[1]) * (end[1] - start[1]) + (end[2] - start[2]) * (end[2] - start[2]));
                if (DimType.LocateLine == m_type && length > 0)
                    for (int i = 0; i < 3; i++)
                        end[i] = start[i] + (end[i] - start[i]) * m_value.GetDouble() / length;
            }
        }

        public static DimType GetDimType(DisplayDimension* d) { return d->m_type; }
        public static bool GetVisible(DisplayDimension* d) { return 0 != (d->m_flags & Visible); }
        public static bool IsReadOnly(DisplayDimension* d) { return 0 != (d->m_flags & ReadOnly); }
        public static bool IsModified(DisplayDimension* d) { return 0 != (d->m_flags & Modified); }
        public static void SetModified(DisplayDimension* d, bool modified) { d->m_flags = modified ? d->m_flags | Modified : d->m_flags & ~Modified; }
        public static int GetParameterIndex(DisplayDimension* d) { return d->m_parameter; }
        public static int GetMonikerKind(DisplayDimension* d) { return d->m_moniker; }
        public static string GetName(DisplayDimension* d) { return new string(d->m_name); }
        public static MSVariant* GetValue(DisplayDimension* d) { return &d->m_value; }

        // the two end points of a line dimension
        public static bool GetLine(DisplayDimension* d, double* start, double* end)
        {
            if (DimType.LocateLine != d->m_type)
                return false;
            for (int i = 0; i < 3; i++)
            {
                start[i] = d->m_start[i];
                end[i] = d->m_end[i];
            }
            return true;
        }

        // a line dimension takes the two points; its value becomes their distance
        public static bool SetLine(DisplayDimension* d, double* start, double* end)
        {
            if (DimType.LocateLine != d->m_type)
                return false;
            for (int i = 0; i < 3; i++)
            {
                d->m_start[i] = start[i];
                d->m_end[i] = end[i];
            }
            d->m_value.SetDouble(Math.Sqrt((end[0] - start[0]) * (end[0] - start[0]) + (end[1] - start[1]) * (end[1] - start[1]) + (end[2] - start[2]) * (end[2] - start[2])));
            return true;
        }

        // an arc dimension turns about its start point from its end point by its value, in degrees,
        // counter-clockwise in the XY plane
        public static bool GetArc(DisplayDimension* d, double* centre, double* from)
        {
            if (DimType.LocateArc != d->m_type)
                return false;
            for (int i = 0; i < 3; i++)
            {
                centre[i] = d->m_start[i];
                from[i] = d->m_end[i];
            }
            return true;
        }
    }

    // a vector of DisplayDimension, as std::vector lays it out: first, last
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct DimensionVector
    {
        internal DisplayDimension* m_first;
        internal DisplayDimension* m_last;

        public static int GetCount(DimensionVector* dimensions) { return (int)(dimensions->m_last - dimensions->m_first); }
        public static DisplayDimension* GetAt(DimensionVector* dimensions, int index) { return dimensions->m_first + index; }

        public static void Destruct(DimensionVector* dimensions)
        {
            if (null == dimensions->m_first)
                return;
            for (DisplayDimension* d = dimensions->m_first; d < dimensions->m_last; d++)
                DisplayDimension.Free(d);
            Marshal.FreeHGlobal((IntPtr)dimensions->m_first);
            dimensions->m_first = dimensions->m_last = null;
        }
    }

    // the placement of an APM element: base CS, origin, angle and scale; isDirty once changed
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct Locator
    {
        internal int m_data;
        public byte isDirty;

        internal DgnLocator Data { get { return Handles.Get<DgnLocator>(m_data); } }

        public static void Destruct(Locator* locator)
        {
            Handles.Release(locator->m_data);
            locator->m_data = 0;
        }

        // fills the non-null variants with the origin, angle and scale
        public static void GetData(Locator* locator, MSVariant* origin, MSVariant* angle, MSVariant* scale)
        {
            DgnLocator data = locator->Data;
            if (null == data)
                return;
            if (null != origin)
                MSVariant.Load(origin, data.Origin, null);
            if (null != angle)
                MSVariant.Load(angle, data.Angle, null);
            if (null != scale)
                MSVariant.Load(scale, data.Scale, null);
        }

        public static void SetData(Locator* locator, MSVariant* origin, MSVariant* angle, MSVariant* scale)
        {
            DgnLocator data = locator->Data;
            if (null == data)
                return;
            if (null != origin)
                MSVariant.Store(origin, data.Origin);
            if (null != angle)
                MSVariant.Store(angle, data.Angle);
            if (null != scale)
                MSVariant.Store(scale, data.Scale);
        }

        // the base CS: empty for the world, "ACS:name", or "APM:id"
        public static string GetBaseCS(Locator* locator) { return null == locator->Data ? string.Empty : locator->Data.BaseCS; }

        public static void SetBaseCS(Locator* locator, PersistentElementPath* path)
        {
            if (null != locator->Data)
                locator->Data.BaseCS = PersistentElementPath.GetText(path);
        }

        // a transform moves the origin
        public static void SetTransform(Locator* locator, transform* trans)
        {
            DgnLocator data = locator->Data;
            if (null == data)
                return;
            double[] origin = Expressions.ParseNumbers(data.Origin.Value);
            double* t = (double*)trans;
            data.Origin.Expression = null;
            data.Origin.Value = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}",
                (origin.Length > 0 ? origin[0] : 0) + t[3], (origin.Length > 1 ? origin[1] : 0) + t[7], (origin.Length > 2 ? origin[2] : 0) + t[11]);
        }

        internal static void Load(Locator* locator, DgnLocator source)
        {
            Destruct(locator);
            locator->m_data = Handles.Of(Copies.Clone(source));
        }
    }

    // the APM data of an element, read from it or written through an EditElemHandle
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct APModelingWrapper
    {
        internal int m_element;
        internal int m_readOnly;

        internal DgnElement Element { get { return Handles.Get<DgnElement>(m_element); } }
        internal DgnApm Apm { get { return null == Element ? null : Element.Apm; } }

        public static void Construct(APModelingWrapper* wrapper, ElemHandle* eh)
        {
            wrapper->m_element = (int)(long)eh->m_elementRef;
            wrapper->m_readOnly = 1;
        }

        public static void Construct(APModelingWrapper* wrapper, EditElemHandle* eeh, bool readOnly)
        {
            wrapper->m_element = eeh->m_copy;
            wrapper->m_readOnly = readOnly ? 1 : 0;
        }

        public static void Destruct(APModelingWrapper* wrapper)
        {
            wrapper->m_element = 0;
        }

        public static bool IsEnabled(APModelingWrapper* wrapper) { return null != wrapper->Apm && wrapper->Apm.Enabled; }
        public static int GetHistoryCount(APModelingWrapper* wrapper) { return null == wrapper->Apm ? 0 : wrapper->Apm.Features.Count; }

        // 0 = success
        public static int GetLocator(APModelingWrapper* wrapper, Locator* locator)
        {
            if (null == wrapper->Apm)
                return 1;
            Locator.Load(locator, wrapper->Apm.Locator);
            return 0;
        }

        public static bool GetHistoryNode(APModelingWrapper* wrapper, int index, HistoryNode* history)
        {
            DgnApm apm = wrapper->Apm;
            if (null == apm || index < 0 || index >= apm.Features.Count)
                return false;
            apm.Features[index].Owner = wrapper->m_element;
            history->m_feature = Handles.Of(apm.Features[index]);
            return true;
        }

        public static void GetVariables(APModelingWrapper* wrapper, VariableVector* variables)
        {
            VariableVector.Load(variables, null == wrapper->Apm ? new List<DgnVariable>() : wrapper->Apm.Variables);
        }

        // the changes below go to a writable wrapper only; 0 = success
        public static int SetEnabled(APModelingWrapper* wrapper, bool enabled)
        {
            if (!CanWrite(wrapper))
                return 1;
            wrapper->Apm.Enabled = enabled;
            return 0;
        }

        public static int SetLocator(APModelingWrapper* wrapper, Locator* locator)
        {
            if (!CanWrite(wrapper) || null == locator->Data)
                return 1;
            wrapper->Apm.Locator = Copies.Clone(locator->Data);
            return 0;
        }

        public static int SetVariables(APModelingWrapper* wrapper, VariableVector* variables)
        {
            if (!CanWrite(wrapper))
                return 1;
            wrapper->Apm.Variables = Copies.Clone(variables->Data);
            variables->m_changed = 0;
            return 0;
        }

        // writes the dimension values into the inputs of the feature
        public static int SetDimensions(APModelingWrapper* wrapper, int index, DimensionVector* dimensions)
        {
            if (!CanWrite(wrapper) || index < 0 || index >= wrapper->Apm.Features.Count)
                return 1;
            List<DgnParameter> parameters = wrapper->Apm.Features[index].Parameters;
            for (DisplayDimension* d = dimensions->m_first; d < dimensions->m_last; d++)
                if (d->m_parameter < parameters.Count)
                    d->Store(parameters[d->m_parameter]);
            return 0;
        }

        public static int RemoveHistory(APModelingWrapper* wrapper, int index)
        {
            if (!CanWrite(wrapper) || index < 0 || index >= wrapper->Apm.Features.Count)
                return 1;
            wrapper->Apm.Features.RemoveAt(index);
            return 0;
        }

        // evaluates the history again: each expression input takes its value, each line dimension its length
        public static int Evaluate(APModelingWrapper* wrapper)
        {
            if (!CanWrite(wrapper))
                return 1;
            foreach (DgnFeature feature in wrapper->Apm.Features)
                foreach (DgnParameter parameter in feature.Parameters)
                {
                    DisplayDimension dimension;
                    DisplayDimension.Load(&dimension, parameter, 0, wrapper->Apm);
                    dimension.Redraw();
                    dimension.Store(parameter);
                    if (!string.IsNullOrEmpty(parameter.Expression))
                        parameter.Value = MSVariant.Text(&dimension.m_value);
                    DisplayDimension.Free(&dimension);
                }
            return 0;
        }

        // re-attaches the element monikers of a feature that no longer resolve: an element moniker names an element
        // of the owner's model by its id, and its path keeps the element's name. 0 = one or more were fixed
        public static int FixMonikers(APModelingWrapper* wrapper, int index)
        {
            if (!CanWrite(wrapper) || index < 0 || index >= wrapper->Apm.Features.Count)
                return 1;
            int fixedCount = 0;
            foreach (DgnParameter parameter in wrapper->Apm.Features[index].Parameters)
            {
                long id;
                if ("Element" != parameter.Moniker || (long.TryParse(parameter.Value, out id) && null != wrapper->Element.Model.FindElement(id)))
                    continue;
                // the moniker's path still names the element, which may have a new id
                DgnElement named = wrapper->Element.Model.AllElements().FirstOrDefault(e => !string.IsNullOrEmpty(parameter.Path) && e.Name == parameter.Path);
                if (null != named)
                {
                    parameter.Value = named.Id.ToString(CultureInfo.InvariantCulture);
                    fixedCount++;
                }
            }
            return fixedCount > 0 ? 0 : 1;
        }

        // clears the APM data of the element
        public static int Clear(APModelingWrapper* wrapper)
        {
            if (!CanWrite(wrapper))
                return 1;
            wrapper->Element.Apm = null;
            return 0;
        }

        static bool CanWrite(APModelingWrapper* wrapper)
        {
            return 0 == wrapper->m_readOnly && null != wrapper->Apm;
        }

        // the APM elements that an element moniker of this one names (parents), or that name this one (children)
        public static List<Bentley.Internal.MicroStation.Elements.Element> GetParents(ElemHandle* eh)
        {
            List<Bentley.Internal.MicroStation.Elements.Element> found = new List<Bentley.Internal.MicroStation.Elements.Element>();
            DgnElement element = Handles.Get<DgnElement>(eh->m_elementRef);
            if (null == element || null == element.Apm)
                return found;
            foreach (long id in Copies.ElementMonikers(element.Apm))
            {
                DgnElement parent = element.Model.FindElement(id);
                if (null != parent && null != parent.Apm)
                    found.Add(Bentley.Internal.MicroStation.Elements.Element.Of(parent));
            }
            return found;
        }

        public static List<Bentley.Internal.MicroStation.Elements.Element> GetChildren(ElemHandle* eh)
        {
            List<Bentley.Internal.MicroStation.Elements.Element> found = new List<Bentley.Internal.MicroStation.Elements.Element>();
            DgnElement element = Handles.Get<DgnElement>(eh->m_elementRef);
            if (null == element)
                return found;
            foreach (DgnElement other in element.Model.AllElements())
                if (null != other.Apm && Copies.ElementMonikers(other.Apm).Contains(element.Id))
                    found.Add(Bentley.Internal.MicroStation.Elements.Element.Of(other));
            return found;
        }
    }
}

// an element's local variables (a copy, with a changed flag)
[StructLayout(LayoutKind.Sequential)]
public unsafe struct VariableVector
{
    internal int m_data;
    internal int m_changed;

    internal List<DgnVariable> Data { get { return Handles.Get<List<DgnVariable>>(m_data); } }

    internal static void Load(VariableVector* variables, List<DgnVariable> source)
    {
        Destroy(variables);
        variables->m_data = Handles.Of(Copies.Clone(source));
        variables->m_changed = 0;
    }

    public static void Destroy(VariableVector* variables)
    {
        Handles.Release(variables->m_data);
        variables->m_data = 0;
    }

    public static bool HasValueChanged(VariableVector* variables)
    {
        return null != variables && 0 != variables->m_changed;
    }

    // a copy of the design file's global variables
    public static void LoadGlobals(VariableVector* variables)
    {
        Load(variables, Session.Current.File.GlobalVariables);
    }

    // the global variables of the design file become these
    public static void SaveGlobals(VariableVector* variables)
    {
        Session.Current.File.GlobalVariables = Copies.Clone(variables->Data);
        variables->m_changed = 0;
    }

    public static int GetCount(VariableVector* variables) { return null == variables->Data ? 0 : variables->Data.Count; }
    public static string GetName(VariableVector* variables, int index) { return variables->Data[index].Name; }

    public static void GetValue(VariableVector* variables, int index, Bentley.Ustn.Relationship.MSVariant* value)
    {
        Bentley.Ustn.Relationship.MSVariant.Load(value, variables->Data[index], null);
    }

    public static void Add(VariableVector* variables, string name, Bentley.Ustn.Relationship.MSVariant* value)
    {
        DgnVariable variable = new DgnVariable { Name = name };
        Bentley.Ustn.Relationship.MSVariant.Store(value, variable);
        variables->Data.Add(variable);
        variables->m_changed = 1;
    }

    public static void Remove(VariableVector* variables, int index)
    {
        variables->Data.RemoveAt(index);
        variables->m_changed = 1;
    }
}

// a 3x4 matrix of doubles, row by row; the translation is in the last column
public unsafe struct transform
{
    fixed double form3d[12];
}
