using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PRIBEVAN {
    /// <summary>
    /// Registry of evaluators keyed by function name, compared case-insensitively.
    /// </summary>
    public class DialogueEvaluatorSettings {

        protected Dictionary<string, DialogueEvaluator> _evaluators;
        /// <summary>
        /// Returns a snapshot copy, so later additions do not show up in it.
        /// </summary>
        public string[] Keys => _evaluators.Keys.ToArray();

        public DialogueEvaluatorSettings() {
            _evaluators = new Dictionary<string, DialogueEvaluator>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Bad or duplicate evaluators are logged and dropped. The first registration under a name
        /// is kept.
        /// </summary>
        public void AddEvaluator(DialogueEvaluator evaluator) {
            if (string.IsNullOrEmpty(evaluator.FunctionName)) {
                Log.Error("Dialogue", $"Could not add dialogue evaluator of type ({evaluator.GetType()})" +
                    $"Because its keyword was null");
                return;
            }

            // Only the minimum is checked here, because the constructor already forces the maximum
            // to be at least the minimum.
            if (evaluator.MinNumOfParams < 0) {
                Log.Error("Dialogue", $"Could not add dialogue evaluator of type ({ evaluator.GetType()})" +
                   $"Because its argument range was invalid - The length of the token array must be 0 or more");
                return;
            }

            if (_evaluators.ContainsKey(evaluator.FunctionName)) {
                Log.Error("Dialogue", $"Evaluator already existed with key '{evaluator.FunctionName}");
                return;
            }

            _evaluators.Add(evaluator.FunctionName, evaluator);
        }

        /// <summary>
        /// Returns whether a function with the provided Name exists
        /// </summary>
        /// <param name="functionName">Name of the function</param>
        /// <returns>True if the evaluator exists, false otherwise</returns>
        public bool Exists(string functionName) {
            return _evaluators.ContainsKey(functionName);
        }

        /// <summary>
        /// Get a function, which can be type casted based on the output.
        /// </summary>
        /// <param name="functionName">Name of the function.</param>
        /// <returns>A DialogueEvaluator, which can be type casted to its subclass based on the output.</returns>
        public DialogueEvaluator GetEvaluator(string functionName) {
            if (!_evaluators.ContainsKey(functionName)) {
                Log.Error("Dialogue", $"Macro Executor '{functionName}' does not exist");
                return null;
            }

            return _evaluators[functionName];
        }

        /// <summary>
        /// Utility Function. Casts an evaluator return from Dictionary as T
        /// Note: If cast T is incorrect (The evaluator is not T but some other type) this function will return a default, and regular C# exceptions will occur.
        /// Use this function only if you are sure your cast is correct - for example, if it requires T as a type parameter in the same function.
        /// </summary>
        /// <typeparam name="T">The subclass of DialogueEvaluator. This determines the return type, and also whether it can be type casted.</typeparam>
        /// <param name="functionName">Name of the function.</param>
        /// <returns>Base DialogueEvaluator or null if it does not exist. If it does, casts it as T.</returns>
        public T GetEvaluator<T>(string functionName) where T : DialogueEvaluator, new() {
            // The new() constraint is not used in this method, but it limits T to types with a
            // public parameterless constructor.
            DialogueEvaluator evaluator = GetEvaluator(functionName);
            if (evaluator == null) {
                return default;
            }

            if (!(evaluator is T)) {
                Log.Error("Dialogue", $"Macro Evaluator '{functionName}' is" +
                    $" not type {typeof(T)} but was type {evaluator.GetType()}");
                return default;
            }

            return (T)evaluator;
        }
    }
}
