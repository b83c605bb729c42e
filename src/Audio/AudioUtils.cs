/*
 * Scans every loaded, non-dynamic assembly for public types that derive from a class or implement
 * an interface, skipping assemblies whose names start with a given prefix. AudioManager uses it to
 * find controller types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Audio
{
    public static class AudioUtils
    {
        public static List<Type> GetAllDerivedClasses(this Type type)
        {
            // An empty exclusion array means no assembly is skipped.
            return GetAllDerivedClasses(type, new string[0]);
        }

        public static List<Type> GetAllDerivedClasses(this Type type, string[] excludeAssemblies)
        {
            List<Type> classes = new List<Type>();
            // Dynamic assemblies are left out because GetExportedTypes is not supported on them.
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(p => !p.IsDynamic))
            {
                bool skip = false;
                foreach (string exclusion in excludeAssemblies)
                {
                    // This is a prefix match on the full name, so the exclusion "System" also
                    // skips "System.Xml".
                    if (assembly.GetName().FullName.StartsWith(exclusion))
                    {
                        skip = true;
                        break;
                    }
                }

                if (skip)
                    continue;
                
                if (type.IsInterface)
                {
                    foreach (Type discoveredType in assembly.GetExportedTypes())
                    {
                        foreach (Type interfaceType in discoveredType.GetInterfaces())
                        {
                            // The break adds each implementing type once, even when it appears
                            // more than once in its interface list.
                            if (type == interfaceType)
                            {
                                classes.Add(discoveredType);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    foreach (Type discoveredType in assembly.GetExportedTypes())
                    {
                        // IsSubclassOf excludes the type itself and never matches interfaces,
                        // which is why interfaces take the branch above.
                        if (discoveredType.IsSubclassOf(type))
                        {
                            classes.Add(discoveredType);
                        }
                    }
                }
            }
            // The order follows the assembly and type enumeration order, and AudioManager takes
            // the first entry.
            return classes;
        }
    }
}
