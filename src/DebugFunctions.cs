/*
 * Keeps a registry of named debug actions on the service instance, keyed by identifier, and hands
 * out a list of them after dropping entries whose delegate has no target object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIBEVAN;

public class DebugFunctions : Service<DebugFunctions>
{
    public struct DebugFunction
    {
        public string identifier;
        public Action function;

        public DebugFunction(string identifier, Action function)
        {
            this.identifier = identifier;
            this.function = function;
        }
    }

    public static List<DebugFunction> Functions
    {
        get
        {
            // Loops over a copy so entries can be removed mid-loop; delegates to static methods
            // also have a null Target and are dropped here.
            foreach (var kvp in Instance.debugFunctions.ToList())
            {
                if (kvp.Value.function.Target == null)
                {
                    Instance.debugFunctions.Remove(kvp.Key);
                }
            }
            return Instance.debugFunctions.Values.ToList();
        }
    }

    private Dictionary<string, DebugFunction> debugFunctions = new Dictionary<string, DebugFunction>();

    public static void Add(string identifier, Action function)
    {
        // The first registration of an identifier wins, and later Adds with the same key are
        // ignored.
        if (Instance.debugFunctions.ContainsKey(identifier))
        {
            return;
        }
        Instance.debugFunctions[identifier] = new DebugFunction(identifier, function);
    }
    public static void Remove(string identifier)
    {
        Instance.debugFunctions.Remove(identifier);
    }
}
