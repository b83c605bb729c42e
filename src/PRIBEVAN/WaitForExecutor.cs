using System;
using System.Collections;

namespace PRIBEVAN {
    /// <summary>
    /// A macro that pauses dialogue while its condition is true. IsWaiting is static, so it is
    /// shared by every instance.
    /// </summary>
    public class WaitForExecutor : MacroExecutor {
        public bool EvaluateAfter { get; private set; }
        public static bool IsWaiting;

        private Func<string[], bool> _evaluator;

        public WaitForExecutor(string keyword, Action<string[]> executor, Func<string[], bool> waitWhile, int tokenRange, bool evaluateAfter = true) : base(keyword, executor, tokenRange) {
            _evaluator = waitWhile;
            EvaluateAfter = evaluateAfter;
        }

        /// <summary>
        /// Macro Executor. When this executor is run, it will stop the dialogue until the <paramref name="waitWhile"/> condition is no longer true.
        /// The condition is checked each Update frame.
        /// </summary>
        /// <param name="keyword">Keyword the file is to read, to trigger this executor's action.</param>
        /// <param name="executor">The Action that gets executed when the keyword is read.</param>
        /// <param name="numOfParams">The Number of parameters in the file that this executor will accept. If more or less is used in file, the exception won't be thrown.</param>
        /// <param name="waitWhile">The condition to await until this executor's Action will complete and dialogue will resume.</param>
        public WaitForExecutor(string keyword, Action<string[]> executor, Func<string[], bool> waitWhile, int minNumOfParams, int maxNumOfParams, bool evaluateAfter = true) : base(keyword, executor, minNumOfParams, maxNumOfParams) {
            _evaluator = waitWhile;
            EvaluateAfter = evaluateAfter;
        }

        /// <summary>
        /// Exceptions from the action or the condition are not caught here, unlike the base
        /// Execute.
        /// </summary>
        public override IEnumerator Execute(string[] tokens) {
            //If this flag is set, we execute the dialogue action before we evaluate the condition. Otherwise, we invert this entirely to only run until the condition is no longer true,
            //then run the action.
            if (EvaluateAfter) {
                _executor(tokens);
                // Allows the action's effects to take hold before the condition is first read.
                yield return null; // Only one frame passes before the first evaluation check occurs

                while (_evaluator(tokens)) {
                    // Stays false if the condition is already false on its first check.
                    IsWaiting = true;
                    yield return null;
                }
            
                IsWaiting = false;
            }
            else {
                while (_evaluator(tokens)) {
                    IsWaiting = true;
                    yield return null;
                }

                IsWaiting = false;
                // A frame passes between the end of the wait and the action running.
                yield return null;
                _executor(tokens);
            }
        }
    }
}
