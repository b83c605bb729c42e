/*
 * Marks methods that CallMethod may invoke by name on any component of a GameObject. CallMethod
 * walks each component's public and non-public instance methods and invokes the first one with a
 * matching name, this attribute and the same number of parameters as args, where every argument
 * fits its parameter type. It returns that method's result, or null when the target is null or no
 * method matches.
 */
using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PRIBEVAN
{
    [AttributeUsage(AttributeTargets.Method)]
    public class RemoteCallAttribute : System.Attribute
    {
        public static object CallMethod(GameObject target, String methodName, object[] args)
        {
            if (target == null)
            {
                return null;
            }

            // Null args counts as zero arguments, so only parameterless methods can match.
            var argCount = args != null ? args.Length : 0;

            var type = typeof(RemoteCallAttribute);
            
            foreach(var script in target.GetComponents<Component>())
            {
                foreach(var method in script.GetType().GetMethods( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if(method.Name != methodName)
                    {
                        continue;
                    }

                    if(Attribute.GetCustomAttribute(method, type) == null)
                    {
                        continue;
                    }

                    var pars = method.GetParameters();
                    
                    if(pars.Length != argCount)
                    {
                        continue;
                    }

                    var next = false;

                    for(var i = 0; i < argCount; i++)
                    {
                        // A null entry in args matches any parameter that can hold null.
                        if(args[i] == null ? (pars[i].ParameterType.IsValueType && Nullable.GetUnderlyingType(pars[i].ParameterType) == null) : !TypeUtil.IsType(args[i].GetType(), pars[i].ParameterType))
                        {
                            next = true;
                            break;
                        }
                    }

                    if(next) continue;
                    
                    // A void method also yields null here, which callers cannot tell apart from
                    // finding no match.
                    return method.Invoke(script, args);
                }
            }

            return null;
        }
    }
}
