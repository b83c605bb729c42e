/*
 * Animates a loading label by adding three dots to its text and revealing them one at a time, one
 * every second, in an endless coroutine. The coroutine starts only when a text component is
 * assigned, and it is stopped and cleared when the panel begins disabling.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace PRIBEVAN
{
    public class LoadingPanel : AbstractPanel
    {
        [SerializeField]
        private TextMeshProUGUI _textUI;

        public const float LoadingTextIncrementalSpeed = 1f; // Text animation every second

        private Coroutine _loadingCoroutine;

        protected override void OnRegister()
        {
            base.OnRegister();
            Game.Register(this);
        }

        protected override void OnStart()
        {
            base.OnStart();

            if (_textUI != null)
            {
                _loadingCoroutine = StartCoroutine(LoadingScreenMovement());
            }
        }

        IEnumerator LoadingScreenMovement()
        {
            // The original length is the resting visible count. The appended dots stay hidden
            // until maxVisibleCharacters moves past it.
            var maxVisibleCharacters = _textUI.text.Length;
            var currentVisibleCharacters = maxVisibleCharacters;

            _textUI.text = _textUI.text + "...";

            // Example: "Loading" (7 characters) becomes "Loading...", and the visible count cycles
            // 8, 9, 10, 7, holding each step for one second.
            while (true)
            {
                currentVisibleCharacters++;
                _textUI.maxVisibleCharacters = currentVisibleCharacters;
                yield return new WaitForSeconds(LoadingTextIncrementalSpeed);

                currentVisibleCharacters++;
                _textUI.maxVisibleCharacters = currentVisibleCharacters;
                yield return new WaitForSeconds(LoadingTextIncrementalSpeed);

                currentVisibleCharacters++;
                _textUI.maxVisibleCharacters = currentVisibleCharacters;
                yield return new WaitForSeconds(LoadingTextIncrementalSpeed);

                currentVisibleCharacters = maxVisibleCharacters;
                _textUI.maxVisibleCharacters = currentVisibleCharacters;
                yield return new WaitForSeconds(LoadingTextIncrementalSpeed);
            }
        }

        protected override void OnDisabling()
        {
            base.OnDisabling();

            // Stopping the coroutine leaves the dots in the text. Starting it again would append
            // another three dots.
            if (_loadingCoroutine != null)
            {
                StopCoroutine(_loadingCoroutine);
                _loadingCoroutine = null;
            }
        }
    }
}
