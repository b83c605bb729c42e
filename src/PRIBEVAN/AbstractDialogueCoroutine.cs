/*
 * Abstract base for coroutines that run a dialogue node's tags.
 */
using System.Collections;

namespace PRIBEVAN {
    public abstract class AbstractDialogueCoroutine {
        public abstract IEnumerator HandleTagExecution(Dialogue.Node tNode);
    }
}
