using Bentley.ECObjects.Lightweight;

namespace Bentley.APModeling.Info
{
    // a lightweight base coordinate system of a locator
    internal class LightweightBaseCSType : LightweightPrimitiveType<BaseCS>
    {
        /// <summary>
        /// Registered under the name "BaseCS", with BaseCS as its value type.
        /// </summary>
        public LightweightBaseCSType(LightweightGetter<BaseCS> get, LightweightSetter<BaseCS> set)
            : base("BaseCS", typeof(BaseCS), get, set)
        {
        }
    }
}
