using TMPro;
using UnityEngine;

namespace PRIBEVAN.Localisation
{
    /// <summary>
    /// A text label of the game's UI: on each language change it shows its key's text and takes
    /// that language's font, alignment and style.
    /// </summary>
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class LocalisedLabel : ManagedBehaviour, ILocalised, ILocalisedUI
    {
        [SerializeField]
        private string _localisationKey;

        public string LocalisationKey => _localisationKey;
        public TextMeshProUGUI TextMeshGUI { get; private set; }
        public TMP_FontAsset OriginalFontAsset { get; private set; }
        public FontStyles OriginalBoldValue { get; private set; }

        /// <summary>
        /// Keeps the font and bold style the label was made with, so each language starts from them.
        /// </summary>
        protected override void OnAwake()
        {
            base.OnAwake();
            TextMeshGUI = GetComponent<TextMeshProUGUI>();
            OriginalFontAsset = TextMeshGUI.font;
            OriginalBoldValue = TextMeshGUI.fontStyle & FontStyles.Bold;
        }

        protected override void OnGameLoaded()
        {
            base.OnGameLoaded();
            LocalisationService.Instance.OnLanguageUpdated.RemoveListener(OnLanguageUpdated);
            LocalisationService.Instance.OnLanguageUpdated.AddListener(OnLanguageUpdated);
        }

        private void OnDestroy()
        {
            LocalisationService.Instance.OnLanguageUpdated.RemoveListener(OnLanguageUpdated);
        }

        private void OnLanguageUpdated()
        {
            TextMeshGUI.text = LocalisationService.GetText(LocalisationKey);
            LocalisationService.UpdateUI(this);
        }
    }
}
