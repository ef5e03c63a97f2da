// Stand-in for Bentley.Internal.MicroStation.Elements.Element: the managed view of an element of the open
// design file.
using Ustation;

namespace Bentley.Internal.MicroStation.Elements
{
    public class Element
    {
        internal Element(DgnElement element)
        {
            Dgn = element;
        }

        internal DgnElement Dgn { get; private set; }
    }
}
