using UnityEngine;

namespace PRIBEVAN
{
    /// <summary>
    /// Loads settings assets named after their type from Resources.
    /// </summary>
    public static class ScriptableObjectFactory
    {
        /// <summary>
        /// The asset at the Resources path named after T; when there is none and create is set, a
        /// new instance with default values, otherwise null.
        /// </summary>
        public static T Load<T>(bool create = false) where T : ScriptableObject
        {
            T asset = Resources.Load<T>(TypeUtil.GetUnqualifiedTypeName<T>());
            if (asset == null && create)
            {
                asset = ScriptableObject.CreateInstance<T>();
            }
            return asset;
        }
    }
}
