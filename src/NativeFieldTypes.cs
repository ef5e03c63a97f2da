// native: gcroot slots, each the 4-byte handle of a managed object

// a string
internal struct StringRoot
{
    /// <summary>
    /// The slot holds only the 4-byte handle, so the struct is 4 bytes like the native field.
    /// </summary>
    private int m_handle;
}

// the property data of a variant
internal struct PropertyDataRoot
{
    private int m_handle;
}

// a data item node
internal struct DataItemRoot
{
    private int m_handle;
}

namespace std
{
    // a vector: first, last
    internal unsafe struct PointerVector
    {
        /// <summary>
        /// first equals last when the vector is empty. The element count is (last - first) over the
        /// element size.
        /// </summary>
        internal void* _Myfirst;
        internal void* _Mylast;
    }

    // a vector of points: first, last
    internal unsafe struct PointVector
    {
        /// <summary>
        /// Typed pointers already divide by the point size, so last - first is the count.
        /// </summary>
        internal _dPoint3d* _Myfirst;
        internal _dPoint3d* _Mylast;
    }

    // a vector of int flags: first, last
    internal unsafe struct IntVector
    {
        internal int* _Myfirst;
        internal int* _Mylast;
    }

    // a vector that the moniker handle clears: first, last
    internal unsafe struct PickVector
    {
        internal void* _Myfirst;
        internal void* _Mylast;
    }
}
