/*
 * Keeps the active language and a table of translated strings keyed by id. The chosen language is
 * saved in player prefs and checked against language rules from FrameworkRules. Loading a language
 * runs through a rule-specific loader whose callback merges the translations, raises
 * OnLanguageUpdated and unloads the previous language's fonts. Fonts are cached per language and
 * taken first from a registered asset bundle, then from Resources. Text lookup resolves runtime
 * variants using the chosen character as context. It then reshapes Arabic and Hindi output.
 */
using System.Collections.Generic;
using UnityEngine;
using Util;
using PRIBEVAN.Localisation;
using TMPro;
using System;
using System.Linq;
using RTLTMPro;
using PRIBEVAN.Storage;
using Model.Localisation;
using UnityEngine.Events;

namespace PRIBEVAN {
	/**
	* The purpose of this service is supposed to encapsulate ALL the knowledge that is needed to handle the idea of a game
	* in multiple languages and should provide a api for accessing these strings.
	*
	* What is not in the scope of this class is the way in which the graphical UI supports this, but it should integrate 
	* as close as possible to this service
	**/
	public class LocalisationService : Service<LocalisationService> 
	{
		// Invoked when the language has been updated so UI can readjust
		public UnityEvent OnLanguageUpdated = new UnityEvent();

		/// <summary>
		/// Player-pref key under which Language reads and writes the chosen language;
		/// SelectDefaultPlayerPrefsEntry resets it to the constant.
		/// </summary>
		private static string _selectedPlayerPrefsEntry = LocalisationPlayerPrefsEntry;
		public const string LocalisationPlayerPrefsEntry = "MCL_Localisation_ChosenLanguage";

		/// <summary>
		/// Outer key is the language and inner key is the font resource path; UnloadLanguage drops
		/// a language's whole inner table.
		/// </summary>
		private Dictionary<string, Dictionary<string, TMP_FontAsset>> _loadedFonts = new Dictionary<string, Dictionary<string, TMP_FontAsset>>();

		/// <summary>
		/// Keyed by each LocalisedText's N. Loading only adds or updates entries and nothing here
		/// clears the table, so ids missing from a newly loaded language keep their older text.
		/// </summary>
		private Dictionary<string, LocalisedText> _translations;
		/// <summary>
		/// Languages whose load callback has run; IsTranslationLoaded reads it and UnloadLanguage
		/// removes from it.
		/// </summary>
		private HashSet<string> _loadedLanguages = new HashSet<string>();
		/// <summary>
		/// A missing entry counts as not loaded. SetBundle sets the flag to false and
		/// SetHasLoadedBundle sets it to true.
		/// </summary>
		private Dictionary<string, bool> _hasLoadedBundle = new Dictionary<string, bool>();
		private Dictionary<string, AssetBundle> _languageBundle = new Dictionary<string, AssetBundle>();

		// A cached string for currently active child characters ContextArgs - e.g. gender=f, for runtime localisation
		private string _chosenCharacterContextArgs;

		[SerializeField]
		private Transform _targetCanvas;

		// Prefab shown while switching language
		[SerializeField]
		private GameObject _switchingLanguagePrefab;

		// Reference to the instantiated prefab
		private GameObject _switchingLanguageInstance;

		// Unexpected - when loading localisation updates during a game we generally break and need to hide locally
		private Transform _ingameMenuCanvas;

		private string _previousLanguage;

		/**
		* Cache string buffers for converting the format of the language for the current language
		**/
		private FastStringBuilder fastStringBuilder = new FastStringBuilder(2048);
		
		/// <summary>
		/// The pref key is reset before GetLanguageOrSetDefault, so the stored language is read
		/// from, or written to, the default entry.
		/// </summary>
		protected override void OnAwake()
		{
			base.OnAwake();

			// check if language loaded
			LocalisationService.SelectDefaultPlayerPrefsEntry();
			GetLanguageOrSetDefault();

			if (_translations == null)
			{
				_translations = new Dictionary<string, LocalisedText>();
			}
		}

		public static void SelectDefaultPlayerPrefsEntry()
		{
			_selectedPlayerPrefsEntry = LocalisationPlayerPrefsEntry;
		}	

		/// <summary>
		/// The change handler is registered and then called once with the current value, so the
		/// context arguments are set before the prebuilt load resolves any text.
		/// </summary>
		protected override void OnGameLoaded()
		{
			base.OnGameLoaded();

			GlobalProperties.Register("ChosenCharacter", OnChosenCharacterChanged);
			// pre-seed before changes are applied
			OnChosenCharacterChanged(GlobalProperties.Instance["ChosenCharacter"]);
			LoadLanguagePrebuilt(Language);

			if( OnLanguageUpdated != null)
			{
				OnLanguageUpdated.Invoke();
			}
		}

		/**
		Update childsname in runtime localisation
		**/
		private void OnChosenCharacterChanged(GameProperty chosenCharacter)
		{
			// The result has the form "ChildsName=<value>", which GetLocalisation compares exactly
			// against runtime variant names.
			_chosenCharacterContextArgs = "ChildsName=" + chosenCharacter.Get<string>();
			Debug.Log($"#GENDERCHANGE# Switched chosenCaracter to {_chosenCharacterContextArgs}");
		}

		/// <summary>
		/// When no change has been cached yet, this reads the global property directly, with a
		/// fixed default name.
		/// </summary>
		private string GetChosenCharacterName()
		{
			if (string.IsNullOrEmpty(_chosenCharacterContextArgs))
			{
				return "ChildsName=" + GlobalProperties.Get<string>("ChosenCharacter", "Klaus");
			}
			
			return _chosenCharacterContextArgs;
		}

		#region Language

		/// <summary>
		/// With no language rules at all, this returns the fallback and logs once. Otherwise it
		/// returns the rules' default key, or the fallback if that key is empty.
		/// </summary>
		public string DefaultLanguage
		{
			get
			{
				if (FrameworkRules.Instance.GetKeys<ILocalisationLanguage>().Length == 0)
				{					
					Log.ErrorOnce("Localisation","HasDefaultLangauge", "No language rules specified, defaulting to English");
					return FallbackDefaultLanguageKey;
				}

				string defaultKey = FrameworkRules.GetDefaultKey<ILocalisationLanguage>();

				if (!string.IsNullOrEmpty(defaultKey))
				{
					return defaultKey;
				}

				return FallbackDefaultLanguageKey;
			}
		}

		public const string FallbackDefaultLanguageKey = "English";

		#endregion

		#region FONTS And Assets

		/// <summary>
		/// Lookup order is the cache, then the language's bundle at "Assets/&lt;path&gt;.asset",
		/// then Resources. For example, "Fonts/X" is looked up in the bundle as
		/// "Assets/Fonts/X.asset". A null from Resources is cached too, so later calls return null
		/// without retrying.
		/// </summary>
		public TMP_FontAsset GetOrLoadFont(string language, string fontResourcePath)
		{
			if(!_loadedFonts.ContainsKey(language))
			{
				_loadedFonts.Add(language, new Dictionary<string, TMP_FontAsset>());
			}

			var languagefonts = _loadedFonts[language];

			if (languagefonts.ContainsKey(fontResourcePath))
			{
				return languagefonts[fontResourcePath];
			}
			else 
			{
				// first language particular assetbundle

				if (_languageBundle.ContainsKey(language)) 
				{
					var AssetPath = "Assets/"+fontResourcePath+".asset";
					if (_languageBundle[language].Contains(AssetPath)) 
					{
						var AssetBundleFont = _languageBundle[language].LoadAsset<TMP_FontAsset>(AssetPath);
						if (AssetBundleFont != null) 
						{
							languagefonts[fontResourcePath] = AssetBundleFont;
							return AssetBundleFont;
						}
					}
				}
				TMP_FontAsset font = Resources.Load<TMP_FontAsset>(fontResourcePath);
				languagefonts[fontResourcePath] = font;
				return font;
			}
		}

		/// <summary>
		/// Replacing a language's bundle marks it as not yet loaded.
		/// </summary>
		public void SetBundle(string language, AssetBundle bundle)
		{
			_languageBundle[language] = bundle;
			_hasLoadedBundle[language] = false;
		}

		public AssetBundle GetBundle(string language)
		{
			return _languageBundle.ContainsKey(language)? _languageBundle[language] : null;
		}

		public bool HasLoadedBundle(string language)
		{
			return _hasLoadedBundle.ContainsKey(language) && _hasLoadedBundle[language];
		}

		public void SetHasLoadedBundle(string language)
		{
			_hasLoadedBundle[language] = true;
		}
		#endregion

		/// <summary>
		/// Prefers the in-game quit panel, cached once found, and otherwise a ModalParent found in
		/// the scene, also cached. If neither exists the result is null.
		/// </summary>
		private Transform GetScreenParent()
		{
			// This will be available if player is in the middle of using settings menu in game
			if(_ingameMenuCanvas == null)
			{
				var quitMenuPanel = Game.Find<AbstractNamedPanel>("QuitPanel_2");
				if(quitMenuPanel != null)
				{
					_ingameMenuCanvas = quitMenuPanel.transform;
				}
			}

			if (_ingameMenuCanvas != null)
			{ 
				return _ingameMenuCanvas;
			}

			if(_targetCanvas == null)
			{
				var modalParent = FindObjectOfType<ModalParent>();
				if(modalParent != null)
				{
					_targetCanvas = modalParent.transform;
				}
			}

			if(!_ingameMenuCanvas)
			{
				return _targetCanvas;
			}

			return _ingameMenuCanvas;
		}

		/// <summary>
		/// Show loading screen now
		/// </summary>
		public void ShowLoadingScreen()
		{
			// Any existing overlay is destroyed first, so at most one instance is alive.
			if (_switchingLanguageInstance != null)
			{
				HideLoadingScreen();
			}

			_switchingLanguageInstance = Instantiate(_switchingLanguagePrefab, GetScreenParent());
		}

		/// <summary>
		/// Destroy loading screen now
		/// </summary>
		public void HideLoadingScreen()
		{
			if (_switchingLanguageInstance == null)
			{
				return;
			}

			Destroy(_switchingLanguageInstance);
			_switchingLanguageInstance = null;
		}

		#region Loading Data

		/// <summary>
		/// Unknown languages are never loaded. For known ones, this reports whether their load
		/// callback has run.
		/// </summary>
		public bool IsTranslationLoaded(string language)
		{
			// If we don't contain the language rule, it isn't loaded

			if (!FrameworkRules.Contains<ILocalisationLanguage>(language))
			{
				return false;
			}

			if (_translations == null)
			{
				_translations = new Dictionary<string, LocalisedText>();
			}

			return _loadedLanguages.Contains(language);
		}

		public bool CanTranslationBeReloaded(string language)
		{
			return FrameworkRules.Get<ILocalisationLanguage>(language).CanBeReloaded();
		}

		public static bool UpdateUI(ILocalisedUI ui)
		{
			return UpdateUI(I.Language, ui);
		}

		/// <summary>
		/// If the rule gives an override font, it is applied; if not, the original font is
		/// restored. The font is only written when it differs. Any exception is logged and returns
		/// false.
		/// </summary>
		public static bool UpdateUI(string language, ILocalisedUI ui)
		{
			if (ui == null)
			{
				Log.Error("UI is null");
				return false;
			}

			if (!FrameworkRules.Contains<ILocalisationLanguage>(language))
			{
				return false;
			}

			var languageRule = FrameworkRules.Get<ILocalisationLanguage>(language);

			try
			{
				var overrideFont = languageRule.GetOverrideFont(ui.OriginalFontAsset);
				if(overrideFont != null && (ui.TextMeshGUI as TextMeshProUGUI).font != overrideFont)
				{
					(ui.TextMeshGUI as TextMeshProUGUI).font = overrideFont;
				}
				else if(overrideFont == null && (ui.TextMeshGUI as TextMeshProUGUI).font != ui.OriginalFontAsset)
				{
					(ui.TextMeshGUI as TextMeshProUGUI).font = ui.OriginalFontAsset;
				}
				languageRule.UpdateAlignment(ui);					
				languageRule.UpdateStyle(ui);
			} 
			catch(Exception e)
			{
				Log.Error("Failed to update text ui " + ui.TextMeshGUI.name +" to "+language +" exception follows:\n"+e.Message+"\n"+e.StackTrace);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Unloads each cached font asset except one fixed resource path, then forgets the cache
		/// and the loaded mark. Translations stay in the table.
		/// </summary>
		public void UnloadLanguage(string language)
		{
			if(!FrameworkRules.Contains<ILocalisationLanguage>(language))
			{
				return;
			}

			if (_loadedFonts.ContainsKey(language))
			{
				foreach (var item in _loadedFonts[language])
				{
					if(item.Key != "Fonts & Materials/Stanberry SDF")
					{
						Resources.UnloadAsset(item.Value);
					}
				}
				_loadedFonts.Remove(language);
			}
			_loadedLanguages.Remove(language);
			Resources.UnloadUnusedAssets();
		}

		private bool LoadLanguageFull(string language)
		{
			return LoadLanguageInternal(language, false);
		}

		public bool LoadLanguagePrebuilt(string language)
		{
			return LoadLanguageInternal(language, true);
		}

		/// <summary>
		/// Returns true once loading has been requested, not when it has finished. The callback
		/// marks the language as loaded before merging, so the unload step that follows sees the
		/// correct state.
		/// </summary>
		private bool LoadLanguageInternal(string language, bool minimal)
		{
			if(!FrameworkRules.Contains<ILocalisationLanguage>(language))
			{
				return false;
			}

			if (_translations == null)
			{
				_translations = new Dictionary<string, LocalisedText>();
			}

			var rule = FrameworkRules.Get<ILocalisationLanguage>(language);
			System.Action<List<LocalisedText>> onLoaded = (translations) => { _loadedLanguages.Add(language); OnTranslationLoaded(translations); };
			if(minimal)
			{
				LocalisationLanguage.LoadPrebuilt(rule, onLoaded);
			}
			else
			{
				StartCoroutine(LocalisationLanguage.Load(rule, onLoaded));
			}
			return true;
		}

		/// <summary>
		/// A null list is skipped, but listeners are still notified and the previous language is
		/// still unloaded.
		/// </summary>
		private void OnTranslationLoaded(List<LocalisedText> translations)
		{
			if(translations != null)
			{
				foreach (var translation in translations)
				{
					_translations.AddOrUpdate(translation.N, translation);
				}
			}
			NotifyLanguageChangeAndUnloadPrevious();
		}

		#endregion

		public ILocalisationLanguage LanguageRule
		{
			get
			{
				return FrameworkRules.Get<ILocalisationLanguage>(Language);
			}
		}

		/// <summary>
		/// A stored value that matches no rule is replaced by the default, and the default is also
		/// recorded as the previous language. The setter rejects unknown languages and saves prefs
		/// at once.
		/// </summary>
		public string Language 
		{ 
			get
			{
				var language = AppSettings.GetPlayerPref(_selectedPlayerPrefsEntry, DefaultLanguage, true);
				if(FrameworkRules.Contains<ILocalisationLanguage>(language))
				{
					return language;
				}
				_previousLanguage = DefaultLanguage;
				return DefaultLanguage;
			}
			private set
			{
				if(!FrameworkRules.Contains<ILocalisationLanguage>(value))
				{
					Log.Error("Localisation","Language does not exist '"+value+"'");
					return;
				}
				AppSettings.SetPlayerPref(_selectedPlayerPrefsEntry, value);
				AppSettings.Save();
			}
		}

		/// <summary>
		/// Runs only when a previous language is recorded and still loaded. This makes a second
		/// call after it was unloaded do nothing.
		/// </summary>
		private void UnloadPreviousLanguageFont()
		{
			if (string.IsNullOrEmpty(_previousLanguage))
			{
				return;
			}

			if(!IsTranslationLoaded(_previousLanguage))
			{
				return;
			}

			UnloadLanguage(_previousLanguage);
		}

		public static string GetLanguage()
		{
			return I.Language;
		}

		private string GetLanguageOrSetDefault()
		{
			string currentLanguage = Language;

			if (string.IsNullOrEmpty (currentLanguage))
			{
				Language = DefaultLanguage;
				currentLanguage = DefaultLanguage;
			}

			return currentLanguage;
		}

		public void ChangeLanguageFull(string newLanguage)
		{
			ChangeLanguageInternal(newLanguage, false);
		}

		public void ChangeLanguagePrebuilt(string newLanguage)
		{
			ChangeLanguageInternal(newLanguage, true);
		}

		/// <summary>
		/// The previous language is recorded only when the language actually changes, so
		/// re-selecting the current one unloads nothing. A loaded language that cannot be reloaded
		/// is announced at once, and its load is still requested. For example, switching from
		/// English to French stores French, loads it, then notifies and unloads English's fonts.
		/// </summary>
		private void ChangeLanguageInternal(string newLanguage, bool prebuilt)
		{
			if(!FrameworkRules.Contains<ILocalisationLanguage>(newLanguage))
			{
				return;
			}

			if(newLanguage != Language)
			{
				_previousLanguage = Language;
			}
			else
			{
				_previousLanguage = null;
			}

			// setting
			Language = newLanguage;

			if(IsTranslationLoaded(newLanguage) && !CanTranslationBeReloaded(newLanguage))
			{
				NotifyLanguageChangeAndUnloadPrevious();
			}

			if (prebuilt)
			{
				LoadLanguagePrebuilt(newLanguage);
			}
			else
			{
				LoadLanguageFull(newLanguage);
			}
		}

		private void NotifyLanguageChangeAndUnloadPrevious()
		{
			if (OnLanguageUpdated != null)
			{
				OnLanguageUpdated.Invoke();
			}

			UnloadPreviousLanguageFont();
		}

		/// <summary>
		/// A missing id returns "Error: &lt;id&gt;" and logs the closest match. An empty result
		/// returns the built error message as the text.
		/// </summary>
		public string GetLocalisedText(string id, string runtimeArguments = null)
		{
			string currentLocatlization = Language;

			if (_translations == null)
			{
				Log.Error("Localisation","No translations. Collection was null");
				return "Program Error: no translations";
			}

			if (!_translations.ContainsKey(id))
			{
				Log.Error("Localisation","id " + id + " does not exist for language '"+currentLocatlization+"'. Closest match was: " + RuleUtil.FindClosestMatch(id, _translations.Keys.ToArray()));

				return "Error: "+id;
			}

			LocalisedText translation = _translations[id];

			var l = GetLocalisation(translation, runtimeArguments);
			if(string.IsNullOrEmpty(l))
			{
				string missingErrorMessage = string.Empty;
				if(translation.HasRuntimeVariants())
				{
					if(string.IsNullOrEmpty(runtimeArguments))
					{
						missingErrorMessage = "Error. Missing Runtime Arguments for \"" + currentLocatlization + "\" key: "+id;
					}
					else
					{
						missingErrorMessage = "Error. Missing \"" + currentLocatlization + "\" key: "+ id + "|" + runtimeArguments;
					}
				}
				else
				{
					missingErrorMessage = "Error. Missing \"" + currentLocatlization + "\" key: " + id;
				}
				Log.Error("Localisation",missingErrorMessage);
				return missingErrorMessage;
			}

			if (GetLanguage().Equals("Arabic",StringComparison.InvariantCultureIgnoreCase))
			{
				// The shared builder is cleared after reading it, so the next Arabic lookup starts
				// empty.
				RTLSupport.FixRTL (l, fastStringBuilder, false, true, true);
				fastStringBuilder.Reverse ();
				l = fastStringBuilder.ToString ();
				fastStringBuilder.Clear ();
			}

			if(GetLanguage().Equals("Hindi",StringComparison.InvariantCultureIgnoreCase))
			{
				l = StaticCharReplacerHindi.GetCorrectHindiText(l);
			}
			return l;
		}

		/// <summary>
		/// A missing key is logged only when the current language counts as fully loaded.
		/// </summary>
		public static bool HasKey(string id, bool willError = false)
		{
			if (I._translations == null)
			{
				Log.Error("Program Error: no translations");
				return false;
			}

			var keyFound = I._translations.ContainsKey(id);

			if(!keyFound && I.IsCurrentLanguageFullyLoaded())
			{
				Log.Error("Localisation","id " + id + " does not exist for language '"+I.Language+"'. Closest match was: " + RuleUtil.FindClosestMatch(id, I._translations.Keys.ToArray()));
			}
			return keyFound;
		}

		/// <summary>
		/// Pre-packaged languages always count as ready.
		/// </summary>
		public bool IsCurrentLanguageFullyLoaded()
		{
			if (LanguageRule.IsPrePackaged)
			{
				return true;
			}

			return LanguageRule.IsLanguageReady();
		}
		
		public static string GetText(string id, string runtimeArguments = null)
		{
			return I.GetLocalisedText(id, runtimeArguments);
		}

		/// <summary>
		/// With no arguments and a non-empty V, this returns V. With no arguments and an empty V,
		/// it uses the chosen-character context. A variant's N must match exactly. If
		/// caller-supplied arguments find nothing, it retries with the character context appended,
		/// for example "gender=f|ChildsName=X". If that also fails, it logs and returns V.
		/// </summary>
		public string GetLocalisation (LocalisedText translation, string runtimeContextArgs = null)
		{
			var assignedRuntimeArgs = false;
			if (string.IsNullOrEmpty (runtimeContextArgs)) 
			{
				if (!string.IsNullOrEmpty (translation.V))
				{
					return translation.V;
				}
				else 
				{
					runtimeContextArgs = GetChosenCharacterName();
					assignedRuntimeArgs = true;
				}
			}

			if(!translation.HasRuntimeVariants()&& !translation.HasRuntimeVariants())
			{
				Log.Error("Localisation",translation.N+"|"+runtimeContextArgs+ " in " + Language + " has not runtime variants but got the parameters: " + runtimeContextArgs);
				return translation.V;
			}

			var rc = translation.Vs.Find((v) => v.N.Equals (runtimeContextArgs, StringComparison.Ordinal));

			if (rc == null)
			{
				if(!assignedRuntimeArgs)
				{
					runtimeContextArgs += "|" + GetChosenCharacterName();

					rc = translation.Vs.Find((v) => v.N.Equals (runtimeContextArgs, StringComparison.Ordinal));
				}

				if (rc == null)
				{
					Log.Error("Localisation",translation.N+"|"+runtimeContextArgs+ " in " + Language + " is MISSING the runtime context for the parameters: '" + runtimeContextArgs+ "'");

					return translation.V;
				}
			}

			// A found variant with an empty value is logged but still returned.
			if (string.IsNullOrEmpty (rc.V)) 
			{
				Log.Error("ID was correct but VALUE WAS NULL for: "+translation.N+"|"+runtimeContextArgs+" in "+Language);
			}
				
			return rc.V;
		}
	}
}
