namespace Bentley.APModeling.Info
{
    // native: the APM data of an element (MicroStation's APModelingWrapper)
    internal struct ApmWrapper
    {
        /// <summary>
        /// Storage for the native wrapper only. ApmElemNode constructs and destructs it through
        /// Module1.
        /// </summary>
        private Bentley.Ustn.Relationship.APModelingWrapper m_wrapper;
    }
}
