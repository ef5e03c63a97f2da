/*
 * Holds the base coordinate system of a locator as a kind, a shown text and an element, and
 * compares two of them by kind first, then by what matters for that kind.
 */
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.APModeling.Info
{
    // the coordinate system a locator is based on: the world, a named ACS, or an APM element
    public class BaseCS
    {
        public enum CSType
        {
            WorldCS,
            LocalCS,
            Apm,
        }

        private CSType m_type;
        private string m_text;
        private Element m_element;

        public BaseCS(CSType type, string text, Element element)
        {
            m_type = type;
            m_text = text;
            m_element = element;
        }

        public CSType Type { get { return m_type; } }
        public string Text { get { return m_text; } }
        public Element Element { get { return m_element; } }

        public override bool Equals(object obj)
        {
            BaseCS other = obj as BaseCS;
            if (null == other || other.m_type != m_type)
                return false;
            // An APM base matches by its element alone, so two entries with different texts but
            // the same element are equal.
            if (CSType.Apm == m_type)
                return other.m_element == m_element;
            // Any two world systems are equal whatever their texts, while two LocalCS entries must
            // carry the same ACS name.
            return CSType.WorldCS == m_type || other.m_text == m_text;
        }

        public override int GetHashCode()
        {
            return m_type.GetHashCode() ^ (null == m_text ? 0 : m_text.GetHashCode());
        }

        public override string ToString()
        {
            return m_text;
        }
    }
}
