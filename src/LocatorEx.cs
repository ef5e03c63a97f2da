namespace Bentley.APModeling.Info
{
    // native: a locator whose byte at +4 says it was changed
    public struct LocatorEx
    {
        /// <summary>
        /// Only the layout matters; IsModified reads the change byte through a Locator pointer.
        /// </summary>
        private Bentley.Ustn.Relationship.Locator m_locator;
    }
}
