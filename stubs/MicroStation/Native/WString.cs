// Stand-in for MicroStation's native wide string (Bentley::WString) and ECCWrapper.GetStringWrapper, which
// gives the string's NUL-terminated UTF-16 buffer.
using System.Runtime.InteropServices;

namespace Bentley
{
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct WString
    {
        internal char* m_buffer;

        public static void Construct(WString* str, string text)
        {
            str->m_buffer = (char*)Marshal.StringToHGlobalUni(text ?? string.Empty);
        }

        public static void Destruct(WString* str)
        {
            Marshal.FreeHGlobal((System.IntPtr)str->m_buffer);
            str->m_buffer = null;
        }
    }
}

namespace Bentley.Ustn
{
    public static unsafe class ECCWrapper
    {
        public static char* GetStringWrapper(WString* str)
        {
            return str->m_buffer;
        }
    }
}
