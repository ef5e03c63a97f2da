/*
 * Wraps an element that may be absent or no longer valid, so callers can query it without null
 * checks. Each property falls back to a default (the active model, not locked, not APM, an empty
 * name) when IsValid is false.
 */
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.APModeling.Info
{
    // an element of a model, as the data nodes hold it
    public class ElementEx
    {
        private Element m_element;

        public ElementEx()
        {
        }

        public ElementEx(Element element)
        {
            m_element = element;
        }

        public Element Element
        {
            get { return m_element; }
        }

        public bool IsValid
        {
            get { return null != m_element && m_element.IsValid; }
        }

        public ModelReference ModelRef
        {
            get { return IsValid ? m_element.ModelRef : ModelReference.Active; }
        }

        public bool IsLocked
        {
            get { return IsValid && m_element.IsLocked; }
        }

        public bool IsApm
        {
            get { return IsValid && m_element.IsApm; }
        }

        public string ApmName
        {
            get { return IsValid ? m_element.Name : string.Empty; }
        }

        // the native handle of the element
        internal unsafe bool GetElemHandle(Bentley.Ustn.Element.ElemHandle* eh)
        {
            // Without a valid element the handle is left unconstructed, and false tells the caller
            // not to use it.
            if (!IsValid)
                return false;
            // The handle is built from the element's own model reference, which may differ from
            // the active model that ModelRef falls back to.
            Bentley.Ustn.Element.ElemHandle.Construct(eh, m_element.ElementRef, m_element.ModelRef.DgnModelRefPtr);
            return true;
        }
    }
}
