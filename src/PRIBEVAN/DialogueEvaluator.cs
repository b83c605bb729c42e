using System;
using System.Linq;
using UnityEngine;

namespace PRIBEVAN {
    /// <summary>
    /// A named condition check. Subject and parameters are stored on the instance for the callback,
    /// so one instance is not safe for overlapping evaluations.
    /// </summary>
    public class DialogueEvaluator {
        public string SubjectID { get; private set; }
        public string FunctionName { get; private set; }
        public string[] Parameters { get; private set; }

        public int MinNumOfParams { get; private set; }
        public int MaxNumOfParams { get; private set; }

        private Func<DialogueEvaluator, bool> _evaluator;

        public DialogueEvaluator(string functionName, Func<DialogueEvaluator, bool> evaluator) : this(functionName, evaluator, 0) { }

        public DialogueEvaluator(string functionName, Func<DialogueEvaluator, bool> evaluator, int numOfParams) : this(functionName, evaluator, numOfParams, -1) { }

        /// <summary>
        /// A max of -1 means exactly minNumOfParams parameters. For example, (name, f, 2) accepts
        /// only 2, while (name, f, 1, 3) accepts 1 to 3.
        /// </summary>
        public DialogueEvaluator(string functionName, Func<DialogueEvaluator, bool> evaluator, int minNumOfParams, int maxNumOfParams) {
            FunctionName = functionName;

            MinNumOfParams = minNumOfParams;
            //Default -1 would set min and max at the same value
            if (maxNumOfParams == -1) {
                MaxNumOfParams = minNumOfParams;
            }
            //If we try to place the minimum higher than the maximum, we should error it and set them equal
            else if (maxNumOfParams < minNumOfParams) {
                // ToString runs here before Parameters is set, so it prints only the function name
                // with "()".
                Log.Error("Dialogue", $"Evaluator '{ToString()}' max param range: {maxNumOfParams} can't be less than the minimum: {minNumOfParams}");
                MaxNumOfParams = minNumOfParams;
            }
            //In any other case, we just set it - good for other situations
            else {
                MaxNumOfParams = maxNumOfParams;
            }

            _evaluator = evaluator;
        }

        public bool IsParamNumInRange(string[] tokens) {
            return IsParamNumInRange(tokens, false);
        }

        /// <summary>
        /// Bounds are inclusive at both ends. A null tokens array throws.
        /// </summary>
        public bool IsParamNumInRange(string[] tokens, bool willError) {
            //Basic bounds check for required params. If nothing is minimum, set it as 0 so this passes.
            if (tokens.Length < MinNumOfParams || tokens.Length > MaxNumOfParams) {
                Log.ErrorIf("Dialogue", willError, $"Dialogue Evaluator '{FunctionName}' ({GetType()})" +
                    $"expected '{MinNumOfParams}' - '{MaxNumOfParams}' tokens but got: '{tokens.Length}'. Tokens follow:\n" +
                    $"{String.Join(" ", tokens)}");
                return false;
            }
            return true;
        }

        public override string ToString() {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            //Is targeting an object - add that character ID to the start of the function declaration
            if (HasSubject()) {
                builder.Append(SubjectID);
                builder.Append(" ");
            }

            //No parameters? We don't need to build a parameter list.
            if (!HasParameters()) {
                builder.Append(FunctionName);
                builder.Append("()");
            }
            //Has parameters? List all of our parameters. The first one is appended before the loop, so it starts at 1
            else {
                builder.Append(FunctionName);
                builder.Append("(");
                builder.Append(Parameters[0]);
                for (int i = 1; i < Parameters.Length; ++i) {
                    builder.Append(", ");
                    builder.Append(Parameters[i]);
                }
                builder.Append(")");
            }

            return builder.ToString();
        }

        public bool HasSubject() {
            return !String.IsNullOrEmpty(SubjectID);
        }

        public bool HasParameters() {
            return Parameters != null && Parameters.Length != 0;
        }

        /// <summary>
        /// Returns true when no rule is given or the subject matches it. willThrow is not read.
        /// </summary>
        public bool SupportsSubject(string subjectID, string regexRule, bool willThrow = true) {
            return String.IsNullOrEmpty(regexRule) || System.Text.RegularExpressions.Regex.IsMatch(subjectID, regexRule);
        }

        /// <summary>
        /// Subject and parameters are kept only when the count is in range, so a failed call leaves
        /// the previous values in place.
        /// </summary>
        public bool Evaluate(string subjectID, string[] parameters) {
            if (!IsParamNumInRange(parameters)) {
                return false;
            }

            SubjectID = subjectID;
            Parameters = parameters;
            return _evaluator(this);
        }
    }
}
