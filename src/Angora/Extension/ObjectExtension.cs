namespace Angora.Extension
{
    /// <summary>
    /// Null checks that also treat a destroyed Unity object as null.
    /// </summary>
    public static class ObjectExtension
    {
        /// <summary>
        /// True when the reference is null, or is a destroyed Unity object.
        /// </summary>
        public static bool IsNull(this object obj)
        {
            var unityObject = obj as UnityEngine.Object;
            if (!ReferenceEquals(unityObject, null))
            {
                return unityObject == null;
            }
            return obj == null;
        }

        /// <summary>
        /// The opposite of IsNull.
        /// </summary>
        public static bool IsNotNull(this object obj)
        {
            return !obj.IsNull();
        }
    }
}
