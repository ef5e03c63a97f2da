namespace Bentley.APModeling.Info
{
    // what a data item's moniker refers to
    public enum MonikerType
    {
        /// <summary>
        /// Unknown is zero, so an unset field reads as Unknown.
        /// </summary>
        Unknown,
        StaticPoint,
        Element,
        Replicator,
    }
}
