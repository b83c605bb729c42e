using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PRIBEVAN
{
    /// <summary>
    /// Reflection helpers for types.
    /// </summary>
    public static class TypeUtil
    {
        private static readonly Dictionary<KeyValuePair<Type, ExcludeType>, Type[]> _derivedTypesCache = new Dictionary<KeyValuePair<Type, ExcludeType>, Type[]>();

        /// <summary>
        /// default(type): a zeroed value for value types, null for reference types (and for null).
        /// </summary>
        public static object GetDefaultValue(Type type)
        {
            if (type == null || !type.IsValueType)
            {
                return null;
            }
            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// The type's name without its namespace or generic arity, e.g. "List" for List&lt;int&gt;.
        /// </summary>
        public static string GetUnqualifiedTypeName(this Type type)
        {
            var name = type.Name;
            var tick = name.IndexOf('`');
            return tick < 0 ? name : name.Substring(0, tick);
        }

        public static string GetUnqualifiedTypeName<T>()
        {
            return GetUnqualifiedTypeName(typeof(T));
        }

        /// <summary>
        /// True when a value of the first type can be used where the second type is expected.
        /// </summary>
        public static bool IsType(Type type, Type other)
        {
            return type == other || other.IsAssignableFrom(type);
        }

        /// <summary>
        /// Fills types with every loaded type deriving from (or implementing) baseType, itself
        /// left out, minus those the exclude flags name, and names with their unqualified names.
        /// The search runs once per base type and flags; later calls reuse it.
        /// </summary>
        public static void GetCachedDerivedTypes(Type baseType, ref string[] names, ref Type[] types, ExcludeType exclude)
        {
            var key = new KeyValuePair<Type, ExcludeType>(baseType, exclude);
            Type[] found;
            if (!_derivedTypesCache.TryGetValue(key, out found))
            {
                found = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(GetLoadableTypes)
                    .Where(type => type != baseType && baseType.IsAssignableFrom(type) && !IsExcluded(type, exclude))
                    .OrderBy(type => type.FullName, StringComparer.Ordinal)
                    .ToArray();
                _derivedTypesCache.Add(key, found);
            }

            types = (Type[])found.Clone();
            names = found.Select(type => type.GetUnqualifiedTypeName()).ToArray();
        }

        private static bool IsExcluded(Type type, ExcludeType exclude)
        {
            if ((exclude & ExcludeType.Interface) != 0 && type.IsInterface) return true;
            if ((exclude & ExcludeType.Abstract) != 0 && type.IsAbstract && !type.IsInterface) return true;
            if ((exclude & ExcludeType.Generic) != 0 && type.ContainsGenericParameters) return true;
            return false;
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(type => type != null);
            }
        }
    }
}
