namespace Bentley.APModeling.Info
{
    // native: hears the APM tools load and unload, and tells the add-in (Module1.ToolEventManagerOnToolLoaded/Unloaded);
    // at +0 the handle of the listener it gave the host
    internal struct ToolEventManager
    {
        /// <summary>
        /// The only field, so it sits at offset zero, where the native side reads the handle.
        /// </summary>
        private int m_listener;
    }
}
