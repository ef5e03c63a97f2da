// Part of the MicroStation stand-in: the small integer handles it gives out for opaque host pointers
// (element refs, model refs, ...), never raw addresses. One object keeps one handle.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Ustation
{
    public static class Handles
    {
        static readonly List<object> s_objects = new List<object> { null };
        static readonly Dictionary<object, int> s_handles = new Dictionary<object, int>(new ByReference());

        public static int Of(object value)
        {
            if (null == value)
                return 0;
            lock (s_objects)
            {
                int handle;
                if (!s_handles.TryGetValue(value, out handle))
                {
                    handle = s_objects.Count;
                    s_objects.Add(value);
                    s_handles.Add(value, handle);
                }
                return handle;
            }
        }

        public static unsafe T* Pointer<T>(object value) where T : unmanaged
        {
            return (T*)Of(value);
        }

        // the object may go; its handle is not given out again
        public static void Release(int handle)
        {
            lock (s_objects)
            {
                if (handle <= 0 || handle >= s_objects.Count || null == s_objects[handle])
                    return;
                s_handles.Remove(s_objects[handle]);
                s_objects[handle] = null;
            }
        }

        public static T Get<T>(int handle) where T : class
        {
            lock (s_objects)
                return handle > 0 && handle < s_objects.Count ? s_objects[handle] as T : null;
        }

        public static unsafe T Get<T>(void* pointer) where T : class
        {
            return Get<T>((int)(long)pointer);
        }

        sealed class ByReference : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object a, object b) { return ReferenceEquals(a, b); }
            int IEqualityComparer<object>.GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }
    }
}
