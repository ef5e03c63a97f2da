// native: gcroot slots, each the 4-byte handle of a managed object

// a string
internal struct bv
{
    private int m_handle;
}

// the property data of a variant
internal struct bz
{
    private int m_handle;
}

// a data item node
internal struct cb
{
    private int m_handle;
}

namespace std
{
    // a vector: first, last
    internal unsafe struct bo
    {
        internal void* _Myfirst;
        internal void* _Mylast;
    }

    // a vector of points: first, last
    internal unsafe struct ax
    {
        internal _dPoint3d* _Myfirst;
        internal _dPoint3d* _Mylast;
    }

    // a vector of int flags: first, last
    internal unsafe struct ay
    {
        internal int* _Myfirst;
        internal int* _Mylast;
    }

    // a vector that the moniker handle clears: first, last
    internal unsafe struct bf
    {
        internal void* _Myfirst;
        internal void* _Mylast;
    }
}
