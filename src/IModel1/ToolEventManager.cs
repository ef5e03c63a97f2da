namespace Bentley.APModeling.Info
{
    // native: hears the APM tools load and unload, and tells the add-in (Module1.ToolEventManagerOnToolLoaded/Unloaded)
    internal unsafe struct ToolEventManager
    {
    }
}
