// Stand-in for MicroStation's APM module settings (Bentley.Ustn.APM): the locator option, kept in the design
// file. The add-in spells the option both ways: Default/Always/Never and OnlyLocked/AlwaysLocked.
using Ustation;

namespace Bentley.Ustn.APM
{
    public enum LocatorOption
    {
        // the locator is locked but for the first, primitive feature
        Default = 0,
        OnlyLocked = 0,
        Always = 1,
        AlwaysLocked = 1,
        Never = 2,
    }

    public static class MainModule
    {
        public static LocatorOption GetLocatorOption()
        {
            return (LocatorOption)Session.Current.File.LocatorOption;
        }

        public static void SetLocatorOption(LocatorOption option)
        {
            Session.Current.File.LocatorOption = (int)option;
        }
    }
}
