/*
 * Field attribute, one per field, with an AllowUntagged flag. Its static IsLayer and GetIndex
 * always throw NotImplementedException when called.
 */
using System;

namespace PRIBEVAN
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class LayerAttribute : BaseAttribute
    {
        public bool AllowUntagged;

        public static bool IsLayer( string layer )
        {
            throw new System.NotImplementedException("Could not get tag outside of editor code");
        }

        public static int GetIndex( string layer )
        {
            throw new System.NotImplementedException("Could not get position of tag outside of editor code");
        }
    }
}
