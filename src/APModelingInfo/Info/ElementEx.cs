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
    }
}
