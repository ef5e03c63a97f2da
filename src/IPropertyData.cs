using Bentley.Ustn.Relationship;

namespace Bentley.APModeling.Info
{
    // the data behind a property row: a data item of a feature, or a part of the locator
    public interface IPropertyData
    {
        object Clone();
        string Name { get; }
        bool IsLocked { get; }
        ElementEx Element { get; }
        bool IsModified { get; }
        bool Has3DData { get; }
        IDataOption DataOption { get; }
        /// <summary>
        /// IndexOf3d is the only member a caller can set.
        /// </summary>
        int IndexOf3d { get; set; }
        bool IsExpression { get; }
        string Expression { get; }
        string ValueString { get; }
        /// <summary>
        /// Writes the value through var, so it must point to a variant the caller has allocated.
        /// </summary>
        unsafe bool GetVariant(MSVariant* var);
    }
}
