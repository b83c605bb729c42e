using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PRIBEVAN {
    /// <summary>
    /// A named macro action with an inclusive parameter-count range.
    /// </summary>
    public class MacroExecutor {
        public string Keyword { get; private set; }
        public int MinNumOfParams { get; private set; }
        public int MaxNumOfParams { get; private set; }

        protected Action<string[]> _executor;

        /// <summary>
        /// A null tokens array throws.
        /// </summary>
        public bool IsVerified(string[] tokens) {
            //Basic bounds check for required params. If nothing is minimum, set it as 0 so this passes.
            if (tokens.Length < MinNumOfParams || tokens.Length > MaxNumOfParams) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Exactly numOfParams parameters are allowed.
        /// </summary>
        public MacroExecutor(string keyword, Action<string[]> executor, int numOfParams) {
            Keyword = keyword;
            MinNumOfParams = numOfParams;
            MaxNumOfParams = numOfParams;

            _executor = executor;
        }

        /// <summary>
        /// Create a MacroExecutor. When the macro is hit in a dialogue file, the Action is executed.
        /// </summary>
        /// <param name="keyword">Keyword the file is to read, to trigger this executor's action.</param>
        /// <param name="executor">The Action that gets executed when the keyword is read.</param>
        /// <param name="numOfParams">The Number of parameters in the file that this executor will accept. If more or less is used in file, the exception won't be thrown.</param>
        public MacroExecutor(string keyword, Action<string[]> executor, int minNumOfParams, int maxNumOfParams) {
            Keyword = keyword;
            MinNumOfParams = minNumOfParams;
            //Default -1 would set min and max at the same value
            if (maxNumOfParams == -1) {
                MaxNumOfParams = minNumOfParams;
            }
            //If we try to place the minimum higher than the maximum, we should error it and set them equal
            else if (maxNumOfParams < minNumOfParams) {
                // ToString is not overridden here, so this prints the type name.
                Log.Error("Dialogue", $"Executor '{ToString()}' max param range: {maxNumOfParams} can't be less than the minimum: {minNumOfParams}");
                MaxNumOfParams = minNumOfParams;
            }
            //In any other case, we just set it - good for other situations
            else {
                MaxNumOfParams = maxNumOfParams;
            }

            _executor = executor;
        }

        /// <summary>
        /// Exceptions from the action are logged with the dialogue position and swallowed, so the
        /// dialogue keeps running.
        /// </summary>
        public virtual IEnumerator Execute(string[] tokens) {
            try {
                _executor(tokens);
            }
            catch (Exception e) {
                Log.Error("Dialogue", $"Caught exception in macro: '{string.Join(" ", tokens)}' in file: {Singleton<DialogueService>.Instance.GetDebugPosition()}. Exception follows:\n" + e);
            }
            yield break;
        }
    }

    public class DialogueMacroSettings {
        /// <summary>
        /// Keywords compare case-insensitively.
        /// </summary>
        protected Dictionary<string, MacroExecutor> _macroExecutors;

        public string[] Keys => _macroExecutors.Keys.ToArray();

        public DialogueMacroSettings() {
            _macroExecutors = new Dictionary<string, MacroExecutor>(StringComparer.OrdinalIgnoreCase);
        }

        public void AddMacroExecutor(MacroExecutor executor) {
            if (string.IsNullOrEmpty(executor.Keyword)) {
                Log.Error("Executor", $"Could not add dialogue macro executor of type ({executor.GetType()})" +
                    $"Because its keyword was null");
                return;
            }

            if (_macroExecutors.ContainsKey(executor.Keyword)) {
                Log.Error("Executor", $"Macro already existed with key '{executor.Keyword}");
                return;
            }

            _macroExecutors.Add(executor.Keyword, executor);
        }

        /// <summary>
        /// Adds or overwrites, unlike AddMacroExecutor, which keeps the first registration.
        /// </summary>
        public void ReplaceMacroExecutor(MacroExecutor executor) {
            if (string.IsNullOrEmpty(executor.Keyword)) {
                Log.Error("Executor", $"Could not replace dialogue macro executor of type ({executor.GetType()})" +
                    $"Because its keyword was null");
                return;
            }

            if (_macroExecutors.ContainsKey(executor.Keyword)) {
                _macroExecutors[executor.Keyword] = executor;
                return;
            }

            _macroExecutors.Add(executor.Keyword, executor);
        }

        public bool Exists(string macroName) {
            return _macroExecutors.ContainsKey(macroName);
        }

        public MacroExecutor GetMacroExecutor(string macroName) {
            return GetMacroExecutor<MacroExecutor>(macroName);
        }

        /// <summary>
        /// Both a missing key and a wrong type return null after logging.
        /// </summary>
        public T GetMacroExecutor<T>(string macroName) where T : MacroExecutor {
            if (!_macroExecutors.ContainsKey(macroName)) {
                Log.Error("Dialogue", $"Macro Executor '{macroName}' does not exist");
                return default;
            }

            MacroExecutor exec = _macroExecutors[macroName];
            if (!(exec is T)) {
                Log.Error("Dialogue", $"Macro Executor '{macroName}' is" +
                    $" not type {typeof(T)} but was type {exec.GetType()}");
                return default;
            }

            return (T)exec;
        }
    }
}
