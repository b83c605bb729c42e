/*
 * Shows the answer choices of the current dialogue and keeps their text in step with the game
 * language. SetActiveAnswers hides every slot, stores the options, then fills and shows either the
 * single-answer slot, when there is exactly one option, or one of the multiple-answer slots per
 * option. OnLanguageChanged re-runs the same text update on the stored options, and SelectAnswer
 * passes the chosen index to the dialogue service. The right-to-left state of the text boxes is
 * tracked in currentLanguage so that it is switched only when the language moves to or from
 * Arabic.
 */
namespace PRIBEVAN
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using static Dialogue;
    using Object = UnityEngine.Object;
    using TMPro;
    using UnityEngine.Serialization;

    /// <summary>
    /// Shows the answer options of the current dialogue and passes the selected one on.
    /// </summary>
    public class DialogueAnswers : ManagedBehaviour
    {
        [SerializeField]             private CanvasGroup     _canvasGroup;
        [SerializeField]             private DialogueAnswer  _singleAnswer;
        [FormerlySerializedAs("_answers")]
        [SerializeField]             private DialogueAnswer[] _multipleAnswers;
        /// <summary>
        /// Number of options in the last SetActiveAnswers call; a value of 1 selects the
        /// single-answer slot both when showing and when re-translating.
        /// </summary>
        [SerializeField]             private int             _availableAnswers;

        /// <summary>
        /// Holds the caller's list itself, not a copy, so later changes to that list are seen when
        /// the language changes.
        /// </summary>
        private List<Option> _options = new List<Option>();
        /// <summary>
        /// Only compared against "Arabic"; any other language is stored as "otherLanguage", so it
        /// records which right-to-left state the multiple-answer path last applied.
        /// </summary>
        private string currentLanguage = "English";


        protected override void OnAwake()
        {
            if (_singleAnswer == null || _multipleAnswers == null || _canvasGroup == null)
            {
                Log.Error("Dialogue",
                          "DialogueAnswers is not set up properly, will be unable to function correctly");
            }

            // Every slot starts hidden until SetActiveAnswers shows the ones needed.
            DisableAllAnswers();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Removing before adding keeps the handler registered once even if this runs again.
            Singleton<LocalisationService>.Instance.OnLanguageUpdated.RemoveListener(OnLanguageChanged);
            Singleton<LocalisationService>.Instance.OnLanguageUpdated.AddListener(OnLanguageChanged);
        }

        private void OnDestroy()
        {
            Singleton<LocalisationService>.Instance.OnLanguageUpdated.RemoveListener(OnLanguageChanged);
        }

        private void Reset()
        {
            _canvasGroup = GetComponentInParent<CanvasGroup>();
        }

        public void SetActiveAnswers(List<Option> options)
        {
            DisableAllAnswers();
            // An empty list gives 0 and takes the multiple-answer path, which shows nothing.
            _availableAnswers = options.Count;
            _options = options;
            
            if (_availableAnswers == 1)
            {
                SetActiveAnswerSingle(_options[0]);
                return;
            }
            
            SetActiveAnswerMultiple(_options);
        }

        public void DisableAllAnswers()
        {
            _singleAnswer.GameObject.SetActive(false);
            for (int i = 0; i < _multipleAnswers.Length; i++)
            {
                _multipleAnswers[i].GameObject.SetActive(false);
            }
        }

        private void SetActiveAnswerSingle(Option option)
        {
            UpdateLanguageSingle(option);
            _singleAnswer.GameObject.SetActive(true);
        }

        private void SetActiveAnswerMultiple(List<Option> options)
        {
            UpdateLanguageMultiple(options);
            
            // Options beyond the number of slots are not shown: with 5 options and 4 slots, slots
            // 0 to 3 appear and the fifth option is dropped.
            for (int i = 0; i < options.Count; i++)
            {
                if (i >= _multipleAnswers.Length) return;
                _multipleAnswers[i].GameObject.SetActive(true);
            }
        }

        public void OnLanguageChanged()
        {
            // Nothing has been shown yet, so there is no text to refresh.
            if (_options.IsNullOrEmpty()) return;
            
            if (_availableAnswers == 1)
            {
                UpdateLanguageSingle(_options[0]);
                return;
            }

            UpdateLanguageMultiple(_options);
        }
        
        private void UpdateLanguageSingle(Option option)
        {
            // Sets the flag on every call rather than through currentLanguage, so this path does
            // not update the stored language.
            _singleAnswer.TextBox.isRightToLeftText = LocalisationService.GetLanguage().Equals("Arabic", StringComparison.InvariantCultureIgnoreCase);
            _singleAnswer.TextBox.text = Singleton<DialogueService>.Instance.GetGameData(option.text, option.key);
        }
        
        private void UpdateLanguageMultiple(List<Option> options)
        {
            bool conditionCheck = LocalisationService.GetLanguage().Equals("Arabic", StringComparison.InvariantCultureIgnoreCase);

            // Flips the multiple slots and the single slot together only on a change into Arabic,
            // so repeated calls in the same language leave them untouched.
            if (conditionCheck && !currentLanguage.Equals("Arabic", StringComparison.InvariantCultureIgnoreCase))
            {
                for (int i = 0; i < _multipleAnswers.Length; i++)
                {
                    _multipleAnswers[i].TextBox.isRightToLeftText = true;
                }

                _singleAnswer.TextBox.isRightToLeftText = true;
                currentLanguage = "Arabic";
            }

            if (!conditionCheck && currentLanguage.Equals("Arabic", StringComparison.InvariantCultureIgnoreCase))
            {
                for (int i = 0; i < _multipleAnswers.Length; i++)
                {
                    _multipleAnswers[i].TextBox.isRightToLeftText = false;
                }

                _singleAnswer.TextBox.isRightToLeftText = false;
                currentLanguage = "otherLanguage";
            }

            // Stops at the last slot, matching the cap used when the slots are shown.
            for (int i = 0; i < options.Count; i++)
            {
                if (i >= _multipleAnswers.Length) return;
                _multipleAnswers[i].TextBox.text = Singleton<DialogueService>.Instance.GetGameData(options[i].text, options[i].key);
            }
        }

        public void SelectAnswer(int answer)
        {
            // Only logs the error; the index is sent to the dialogue service either way.
            if (answer > _availableAnswers)
            {
                Log.Error("Dialogue",
                               "Dialogue answer was not a valid answer under this component's gameobject. Selected answer index was : " + answer);
            }

            Singleton<DialogueService>.Instance.SelectedOption(answer);
        }
    }
}
