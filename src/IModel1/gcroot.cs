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
}
