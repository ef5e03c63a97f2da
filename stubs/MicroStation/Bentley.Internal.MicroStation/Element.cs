// Stand-in for Bentley.Internal.MicroStation.Elements.Element: the managed view of an element of the open
// design file (one for each element).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Ustation;

namespace Bentley.Internal.MicroStation.Elements
{
    public class Element
    {
        static readonly ConditionalWeakTable<DgnElement, Element> s_elements = new ConditionalWeakTable<DgnElement, Element>();

        Element(DgnElement element)
        {
            Dgn = element;
        }

        internal DgnElement Dgn { get; private set; }

        internal static Element Of(DgnElement element)
        {
            return null == element ? null : s_elements.GetValue(element, e => new Element(e));
        }

        public static Element FromId(long id, ModelReference modelRef)
        {
            return null == modelRef ? null : Of(modelRef.Model.FindElement(id));
        }

        public static unsafe Element FromElementRef(IElementRef* elementRef)
        {
            return Of(Handles.Get<DgnElement>(elementRef));
        }

        public unsafe IElementRef* ElementRef { get { return Handles.Pointer<IElementRef>(Dgn); } }
        public ModelReference ModelRef { get { return ModelReference.Of(Dgn.Model); } }
        public long ElementID { get { return Dgn.Id; } }
        public bool IsValid { get { return null != Dgn.Model; } }
        public bool IsVisible { get { return Dgn.Visible; } }
        public bool IsLocked { get { return Dgn.Locked; } }
        public bool IsApm { get { return null != Dgn.Apm; } }
        public string Name { get { return string.IsNullOrEmpty(Dgn.Name) ? "Element " + Dgn.Id : Dgn.Name; } }
        public int ElementType { get { return Dgn.Type; } }

        // the elements of a cell
        public Element[] GetChildren()
        {
            return Dgn.Children.ConvertAll(Of).ToArray();
        }
    }
}
