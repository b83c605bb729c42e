/*
 * Bundles one instance of each settings registry: macros, tag coroutines, evaluators and game-data
 * replacers. Each is created empty in the constructor, and callers register entries through these
 * properties, whose setters are used only there.
 */
namespace PRIBEVAN {
    public class DialogueSettings {
        public DialogueMacroSettings MacroSettings { get; private set; }
        public DialogueCoroutineSettings CoroutineSettings { get; private set; }
        public DialogueEvaluatorSettings EvaluatorSettings { get; private set; }
        public DialogueGameDataSettings GameDataSettings { get; private set; }

        public DialogueSettings() {
            MacroSettings = new DialogueMacroSettings();
            GameDataSettings = new DialogueGameDataSettings();
            CoroutineSettings = new DialogueCoroutineSettings();
            EvaluatorSettings = new DialogueEvaluatorSettings();
        }
    }
}
