/*
 * Contracts for localisation: a stored language description that loads its content from an asset
 * bundle and restyles TextMeshPro text, plus the interfaces a localised object or text element
 * exposes. A language is ready for use only once its bundle content has been loaded, so callers
 * check HasBundleLoadedOrInCache or IsLanguageReady before relying on its text.
 */
using System;
using System.Collections;
using PRIBEVAN.Storage;
using Model;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;

namespace PRIBEVAN.Localisation
{
    /// <summary>
    /// The DataModel attribute is given DontSave, version 0 and no extra types.
    /// </summary>
    [DataModel(0, DataModelMode.DontSave, null, new Type[] { })]
    public interface ILocalisationLanguage : IStorage
    {
        [JsonProperty]
        string DisplayName { get; }
        [JsonProperty]
        string FlagResource { get; }
        [JsonProperty]
        string DefaultOverrideFontResource { get; }
        [JsonProperty]
        bool IsPrePackaged { get; }
        [JsonProperty]
        bool IncludesSchoolTranslation { get; }
        [JsonProperty]
        string PackagedHashStringAndroid { get; }
        [JsonProperty]
        string PackagedHashStringIOS { get; }
        [JsonProperty]
        string AssetBundleName { get; }
        [JsonProperty]
        string CultureInfoShortCode { get; }

        string GetFlagResourcePath();
        TMP_FontAsset GetOverrideFont(TMP_FontAsset currentFont);

        void UpdateStyle(ILocalisedUI ui);
        void UpdateAlignment(ILocalisedUI ui);
        bool HasBundleLoadedOrInCache();
        bool CanBeReloaded();
        bool IsLanguageReady();
        void LoadBundleContent(AssetBundle bundle);
        // Returns an IEnumerator, so it runs as a Unity coroutine across frames rather than all at
        // once.
        IEnumerator LoadBundle();
    }

    public interface ILocalised
    {
        string LocalisationKey { get; }
    }

    public interface ILocalisedUI
    {
        TextMeshProUGUI TextMeshGUI { get; }
        /// <summary>
        /// The original font and bold values let UpdateStyle and UpdateAlignment work from the
        /// element's starting look.
        /// </summary>
        TMP_FontAsset OriginalFontAsset { get; }
        FontStyles OriginalBoldValue { get; }
    }
}
