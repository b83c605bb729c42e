/*
 * Describes one translation language: its display data, how its fonts are swapped for per-language
 * overrides, how text style is adjusted, and how its translated text is loaded. Fonts and loaded
 * bundles are held by LocalisationService under the language Name, and AssetBundleService is asked
 * whether bundles are cached, ready or out of date. Load waits for AssetBundleService to
 * initialise. It then reads the text either from an asset bundle or from a JSON file in Resources.
 * Both paths end in ParseData, which deserialises, sorts and processes the entries before passing
 * the list to the caller's callback.
 */
using Model.Localisation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PRIBEVAN.Storage;
using Newtonsoft.Json;
using Lantaro.MyChild;
using TMPro;
using UnityEngine;

using Debug = PRIBEVAN.Log;

namespace PRIBEVAN.Localisation
{
    public class LocalisationLanguage : AbstractRule, ILocalisationLanguage
    {
        public string DisplayName { get; private set; }
        public string FlagResource { get; set; }
        private TMP_FontAsset GetOrLoadFont(string fontResourcePath)
        {
            // Fonts are requested under this language's Name, so each language gets its own font
            // cache in the service.
            return LocalisationService.Instance.GetOrLoadFont(Name, fontResourcePath);
        }
        public string DefaultOverrideFontResource { get; set; }
        public bool IsPrePackaged { get; private set; }
        public bool IncludesSchoolTranslation { get; private set; }
        public string PackagedHashStringAndroid { get; set;}
        public string PackagedHashStringIOS { get; set;}
        public string AssetBundleName { get; set;}
        public string CultureInfoShortCode { get; set;}


        [JsonProperty]
        protected Dictionary<string, string> OverrideFontLookupTable = new Dictionary<string, string>();
        public LocalisationLanguage()
        {
        }

        internal LocalisationLanguage(string name)
        {
            Name = name;
        }
        public static readonly string Folder = "Translations/";

        public string GetFlagResourcePath()
        {
            return FlagResource;
        } 

        /// <summary>
        /// Will return null if a SharedFontResource doesn't exist, this is considered
        /// a problem and will cause an error. Most fonts do not have specific overrides
        /// So in the APP editor you will notice that they'll point to the same Shared Font Resource
        /// </summary>
        /// <param name="currentFont"></param>
        /// <returns></returns>
        public virtual TMP_FontAsset GetOverrideFont(TMP_FontAsset currentFont)
        {
            // A null font is logged and returns null rather than throwing.
            if (currentFont == null)
            {
                Debug.Error("Null font provided when getting override, bailing out");
                return null;
            }
            string name = currentFont.name;
            if (OverrideFontLookupTable.ContainsKey(name))
            {
                // A font whose name is in the table gets its mapped path. Any other font falls
                // back to DefaultOverrideFontResource, or to null when that is empty.
                return GetOrLoadFont(OverrideFontLookupTable[name]); 
            }
            
            //Else we load the default font, which may be null
            return !string.IsNullOrEmpty(DefaultOverrideFontResource) ? GetOrLoadFont(DefaultOverrideFontResource) : null;
        }

        public virtual void UpdateStyle(ILocalisedUI ui)
        {
            // True when the current style has any flag outside OriginalBoldValue. For example,
            // with Italic and an original of Bold, Italic & Bold is 0, which differs from Italic,
            // so the style becomes Italic | Bold. With a current style of Bold alone, nothing
            // changes.
            bool extraBoldVerification = (ui.TextMeshGUI.fontStyle & ui.OriginalBoldValue) != ui.TextMeshGUI.fontStyle;
            if (extraBoldVerification ) ui.TextMeshGUI.fontStyle |= ui.OriginalBoldValue;
        }

        public virtual void UpdateAlignment(ILocalisedUI ui)
        {
            //Fall through, case specific

        }

        public bool CanBeReloaded()
        {
            // Reloadable means content exists, either in the service or in the bundle cache, but
            // the service has not yet marked the bundle as loaded.
            return (HasBundleLoadedOrInCache() && !LocalisationService.Instance.HasLoadedBundle(Name));
        }
        
        public bool IsLanguageReady()
        {
            // A bundle already held by the service is ready at once. Once AssetBundleService is
            // ready, readiness means no update is pending. Before that, a pre-packaged or cached
            // bundle counts as ready.
            if(LocalisationService.Instance.GetBundle(Name) != null) return  true;

            return (AssetBundleService.Instance.IsReady()) ? !AssetBundleService.Instance.IsUpdateAvailable(this)
                                                            : (IsPrePackaged || AssetBundleService.Instance.HasAssetBundleCached(AssetBundleName));
        }

        public void LoadBundleContent(AssetBundle bundle)
        {
            LocalisationService.Instance.SetBundle(Name, bundle);
        }

        public IEnumerator LoadBundle()
        {
            // After the cached load finishes, the bundle is passed on even if it is null.
            // LoadAssetBundle checks for null afterwards.
            yield return AssetBundleService.Instance.LoadCachedBundle(AssetBundleName);
            
            AssetBundle bundle = AssetBundleService.Instance.GetBundle(AssetBundleName);
            LoadBundleContent(bundle);
        }

        public bool HasBundleLoadedOrInCache()
        {
            if (LocalisationService.Instance.GetBundle(Name) != null) return  true;

            return AssetBundleService.Instance.HasAssetBundleCached(AssetBundleName);
        }

        public static IEnumerator Load(ILocalisationLanguage language, System.Action<List<LocalisedText>> onTextLoad)
        {
            // HasBundleLoadedOrInCache queries AssetBundleService, so it must be initialised
            // before that call can be answered.
            yield return new WaitUntil(AssetBundleService.Instance.HasInitialized);
            if (language.HasBundleLoadedOrInCache())
            {
                if(language.CanBeReloaded())
                {
                    // Clears the language from the service before the bundle is loaded again.
                    LocalisationService.Instance.UnloadLanguage(language.Name);
                }
                yield return LoadAssetBundle(language, onTextLoad);
            }
            else
            {
                // With no bundle available, the text falls back to the JSON file in Resources.
                LoadJson(language, onTextLoad);
            }
        }

        public static void LoadPrebuilt(ILocalisationLanguage language, System.Action<List<LocalisedText>> onTextLoad)
        {
            // isPartial set to true makes LoadJson read the plain Name file instead of the "_full"
            // one.
            LoadJson(language, onTextLoad, true);
        }

        public static IEnumerator LoadAssetBundle(ILocalisationLanguage language, System.Action<List<LocalisedText>> onTextLoad)
        {
            yield return language.LoadBundle();

            AssetBundle bundle = LocalisationService.Instance.GetBundle(language.Name);
            if (bundle == null)
            {
                Debug.Error("AssetBundle", $"Unable to load in assetbundle for language {language.Name}, cancelling early");
                yield break;
            }
            // The bundle must hold a TextAsset named after the language.
            string text = bundle.LoadAsset<TextAsset>(language.Name).text;
            if(ParseData(language, text, onTextLoad))
            {
                // Only the concrete class gets the loaded flag, which keeps CanBeReloaded false
                // for it afterwards.
                LocalisationLanguage local = language as LocalisationLanguage;
                if (local != null) LocalisationService.Instance.SetHasLoadedBundle(local.Name);
            }
        }

        public static void LoadJson(ILocalisationLanguage language, System.Action<List<LocalisedText>> onTextLoad, bool isPartial = false)
        {
            string filePath = string.Empty;
            string data = string.Empty;
            // For example, a pre-packaged "Hindi" loaded in full reads "Translations/Hindi_full",
            // while a partial load reads "Translations/Hindi".
            string fileName = (!isPartial && language.IsPrePackaged) ? $"{language.Name}_full" : language.Name;
            // Outside play mode the data stays empty, so ParseData logs an error and never calls
            // the callback.
            if (Application.isPlaying)
            {
                filePath = Path.Combine(Folder, fileName);
                TextAsset asset = Resources.Load<TextAsset>(filePath);
                if (asset == null)
                {
                    Debug.Error("No text asset could be found at resource path: " + filePath);
                    return;
                }
                data = asset.text;
                // The asset is released once its text has been copied into data.
                Resources.UnloadAsset(asset);
            }
            ParseData(language, data, onTextLoad);
        }

        private static bool ParseData(ILocalisationLanguage language, string data, System.Action<List<LocalisedText>> onTextLoad)
        {
            bool success = false;
            List<LocalisedText> localisationList = null;
            if (!string.IsNullOrEmpty(data))
            {
                try
                {
                    // JSON of "null" gives a null list, which throws at Sort. The catch below logs
                    // this and success stays false.
                    localisationList =
                        JsonConvert.DeserializeObject<List<LocalisedText>>(data, JsonDotNetDataSerializer.DefaultSettings);
                    // Entries are sorted with the name comparer before each one is processed.
                    localisationList.Sort(new SortLocalisationByName<LocalisedText>());
                    foreach (LocalisedText oo in localisationList)
                    {
                        oo.Process();
                    }

                    // The callback runs inside the try, so an exception it throws is also logged
                    // and reported as failure.
                    onTextLoad.Invoke(localisationList);
                    success = true;
                }
                catch (Exception e)
                {
                    Debug.Error(e.Message + "\n" + e.StackTrace);
                }
            }

            // Empty data and every caught failure both reach this error log.
            Debug.ErrorIf("Localisation", !success, "No valid " + language.Name + " localisation exist at the location " + language.Name);
            return success;
        }
    }
}
