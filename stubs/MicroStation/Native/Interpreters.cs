// Stand-in for MicroStation's registry of APM expression interpreters: each has a prefix character
// ("magic") that marks its expressions, a module, and a default library it loads. The registry here is
// the open design file's list of interpreters.
using Ustation;

namespace Bentley.Ustn.Relationship
{
    public static unsafe class ExpressionInterpreter
    {
        public static int GetCount()
        {
            return Session.Current.File.Interpreters.Count;
        }

        // the prefix character of the interpreter at the index
        public static uint GetMagic(int index)
        {
            string magic = Session.Current.File.Interpreters[index].Magic;
            return string.IsNullOrEmpty(magic) ? 0u : magic[0];
        }

        public static string GetName(uint magic) { DgnInterpreter i = Find(magic); return null == i ? string.Empty : i.Name; }
        public static string GetModule(uint magic) { DgnInterpreter i = Find(magic); return null == i ? string.Empty : i.Module; }
        public static string GetDefaultLibrary(uint magic) { DgnInterpreter i = Find(magic); return null == i ? string.Empty : i.DefaultLibrary; }

        // the interpreter copies the path; false when no interpreter has the prefix
        public static bool SetDefaultLibrary(uint magic, char* library)
        {
            DgnInterpreter interpreter = Find(magic);
            if (null == interpreter)
                return false;
            interpreter.DefaultLibrary = null == library ? string.Empty : new string(library);
            return true;
        }

        static DgnInterpreter Find(uint magic)
        {
            return Session.Current.File.Interpreters.Find(i => !string.IsNullOrEmpty(i.Magic) && i.Magic[0] == magic);
        }
    }
}
