/*
 * Field attribute, one per field, with an AllowUntagged flag. Its static IsTag and GetIndex always
 * throw NotImplementedException when called.
 */
using System;

namespace PRIBEVAN
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class TagAttribute : BaseAttribute
    {
        public bool AllowUntagged;

        public static bool IsTag( String tag )
        {
            throw new System.NotImplementedException("Could not get tag outside of editor code");
        }

        public static int GetIndex( String tag )
        {
            throw new System.NotImplementedException("Could not get position of tag outside of editor code");
        }
    }
}
