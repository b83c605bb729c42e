using System;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using PRIBEVAN.Storage;
using Partner;

using DialogueModel.TextFiles;

namespace PRIBEVAN
{
    /// <summary>Base class for all game rulesets</summary>
    /// <remarks>
    /// Use this as a base class for your project specific rule manager sets. Doing so will combine all your rules into one level.
    /// This will make using them much nicer because it will group all your Game rules into one instance singleton.
    /// </remarks>
    public abstract class GameRules<TOwner> : AbstractRules, IInitialise
        where TOwner : GameRules<TOwner>, IRuleManager, new()
    {
        #region Data

        /// <summary>
        /// One instance per closed GameRules&lt;TOwner&gt;, so each project rule manager keeps its
        /// own rule cache.
        /// </summary>
        private static TOwner _instance;

        #endregion Data

        #region Public Properties

        /// <summary>Lazy, self-initialising singleton instance of the IRuleManager</summary>
        public static TOwner Instance
        {
            get
            {
                if (GameRules<TOwner>._instance == null)
                {
                    GameRules<TOwner>._instance = new TOwner();
                    // Assigned before Initialise so re-entrant access to Instance during
                    // initialisation returns this object instead of creating another one.
                    GameRules<TOwner>._instance.Initialise();
                }
                return GameRules<TOwner>._instance;
            }
        }

        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// Returns true only when a definition for TData exists and its dictionary loads. Without
        /// one the data is still loaded from the manager's Subdirectory, but false is returned.
        /// </summary>
        public bool LoadFrom<TData>(Partner.RuleDatasetDefinition ruleDataset)
        where TData : class, PRIBEVAN.Storage.IStorage
        {
            bool success = false;
            Type type = typeof(TData);
            if (ruleDataset.HasDefinitions && ruleDataset.Definitions.ContainsKey(type))
            {
                var definition = ruleDataset.Definitions[type];

                // The manager definition is restored after loading so this per-type location does
                // not stay in effect.
                var mangerDefinitionBackup = GetDefinition();

                SetDefinition(definition);
                success = LoadDictionary<TData>(definition.Subdirectory) != null;

                SetDefinition(mangerDefinitionBackup);
            }
            else
            {
                Log.Error($"There is not definition for: {typeof(TData)} loading anyway without location");
                LoadDictionary<TData>(Subdirectory);
            }
            return success;
        }


        public bool SaveTo<TData>(Partner.RuleDatasetDefinition ruleDataset)
            where TData : class, PRIBEVAN.Storage.IStorage
        {
            bool success = false;
            Type type = typeof(TData);
            // A dataset with no definitions is an error. A dataset that only lacks TData is warned
            // about and counts as success.
            if (ruleDataset.HasDefinitions == false)
            {
                Log.Error("Rules", $"Ruledataset did not have ANY defintiions. Cant save: {ruleDataset.StorageID}");
                return false;
            }

            if (ruleDataset.Definitions.ContainsKey(type))
            {
                var ruleDatasetDefinition = ruleDataset.Definitions[type];
                // At runtime, AsEnum definitions are skipped as already saved, and Resources
                // locations are refused with false.
                if (UnityEngine.Application.isPlaying)
                {
                    /// if it doesnt need saved in play mode, just ignore it
                    if (ruleDatasetDefinition.DataModelMode == Model.DataModelMode.DontSave)
                    {
                        return true;
                    }

                    /// if it cant be saved in play mode.
                    if (ruleDatasetDefinition.Location == StorageLocationType.Resource)
                    {
                        Log.Error("Rules", $"Trying to save '" + type.Name + "' to resources. Cannot not save rules to the resources file at runtime.");
                        return false;
                    }
                }

                // Holds the manager's own definition so it can be restored after the per-type
                // save.
                var ruleManager = GetDefinition();
                SetDefinition(ruleDatasetDefinition);
                success = SaveRules<TData>();
                SetDefinition(ruleManager);
            }
            else
            {
                Log.Warn($"Rule {type.Name} did not have a rule definition, closest was: {RuleUtil.FindClosestMatch(type.Name, ruleDataset.Definitions.Keys.ToList().ToStringArray())}");
                return true;
            }
            return success;
        }


        /// <summary>Initialise is not publically accessible so that we can defer accessing the values if we need to</summary>
        protected override void Initialise()
        {
            Initialised = true;
            OnInitialise();
        }


        /// <summary>
        /// Calling this creates and initialises the instance if it does not exist yet.
        /// </summary>
        public static bool IsInitialised()
        {
            return Instance.Initialised;
        }

        #region LoadCached
        /// <summary>Load a Loader by type - Load from the default subdirectory location within the default path</summary>
        /// <typeparam name="TData">Where TData:IStorage</typeparam>
        /// <returns>An iterable set of all rules TData</returns>
        public static IEnumerable LoadCached<TData>()
            where TData : class, PRIBEVAN.Storage.IStorage
        {
            // Through Instance, so the first call also creates the singleton.
            return Instance.LoadRulesFromCache(typeof(TData));
        }

        /// <summary>Load a Loader by type - Load from the default subdirectory location within the default path</summary>
        /// <param name="type">Type of Loader to load</param>
        /// <returns>An iterable set of all rules of the type</returns>
        public static IEnumerable LoadCached(Type type)
        {
            return Instance.LoadRulesFromCache(type);
        }


        /// <summary>
        /// Clearing loaders and loaded types forces the next LoadDictionary to reload from storage.
        /// </summary>
        protected override void OnClear()
        {
            _loaders = null;
            GameRules<TOwner>.Instance.LoadedTypes.Clear();
        }

        #endregion LoadCached

        #region Localisation

        protected static void AddRuleLocalisation<TRule>(Dictionary<Type, List<LocalisedTextModel>> translatedDataset)
            where TRule : class, PRIBEVAN.Storage.IStorage, ILocaliseable
        {
            List<LocalisedTextModel> ruleLocalisations;
            LocaliseRule<TRule>(out ruleLocalisations);
            // Dictionary.Add throws ArgumentException if TRule was already added to this dataset.
            translatedDataset.Add(typeof(TRule), ruleLocalisations);
        }

        public static string GetLocalisationRuleKey<TRule>(string localLocRuleKey)
        where TRule : class, PRIBEVAN.Storage.IStorage, ILocaliseable
        {
            // Example: with a rule filename of Weapons and local key Sword_Name, the result is
            // Weapons_Sword_Name.
            return Instance.GetRuleFilename<TRule>() + "_" + localLocRuleKey;
        }

        public static string GetLocalisedGameText<TRule>(string gameText, string rulename, string localisationname)
        where TRule : class, PRIBEVAN.Storage.IStorage, ILocaliseable
        {
            // A rule type that was never loaded is only logged; the lookup still goes ahead with
            // the built key.
            Log.ErrorIf("Rules", Instance.LoadedTypes == null || Instance.LoadedTypes.Contains(typeof(TRule)) == false, "Rule '" + typeof(TRule).Name + "' wasn't a LoadedType in MyChildRules");
            string key = GetLocalisationRuleKey<TRule>(rulename, localisationname);
            return DialogueService.Instance.GetGameData(gameText, key);
        }

        public static string GetLocalisationRuleKey<TRule>(string rulename, string localisationname)
            where TRule : class, PRIBEVAN.Storage.IStorage, ILocaliseable
        {
            // There is no separator between rulename and localisationname. Example: Weapons, Sword
            // and Name give Weapons_SwordName.
            return Instance.GetRuleFilename<TRule>() + "_" + rulename + localisationname;
        }

        public static string GetLocalisationRuleKey(LocaliseableText localisation)
        {
            return localisation.Key;
        }

        public static void LocaliseRule<TRule>(out List<LocalisedTextModel> ruleLocalisations)
        where TRule : class, PRIBEVAN.Storage.IStorage, ILocaliseable
        {
            // The whole instance is cleared, so every cached rule type is read again on its next
            // use, not just TRule.
            Instance.Clear();
            ruleLocalisations = new List<LocalisedTextModel>();

            Partner.RuleDatasetDefinition ruleCollection;
            if (Instance.TryLoadRuleCollectionDatasetDefinition<TOwner>(out ruleCollection, true) == true)
            {
                var list = Instance.LoadDictionary<TRule>(ruleCollection.Subdirectory);
                // The keys are copied to an array before the loop, so the dictionary can change
                // during it without breaking the enumeration.
                foreach (var rulename in list.Keys.ToArray())
                {
                    var rule = list[rulename];
                    var ruleLocalised = new LocalisedTextModel();
                    ruleLocalised.Localisations = rule.GetTextsForLocalising();
                    foreach (var localisation in ruleLocalised.Localisations)
                    {
                        localisation.Type = Instance.GetRuleFilename<TRule>();
                        // Each text key gets the rule filename as a prefix, giving keys of the
                        // form filename_key.
                        localisation.Key = localisation.Type + "_" + localisation.Key;
                    }

                    // Dots are removed from the type name before it is used as the file name.
                    ruleLocalised.Filename = typeof(TRule).Name.Replace(".", "");

                    ruleLocalisations.Add(ruleLocalised);
                }
            }
        }

        #endregion Localisation



        #region Get Methods


        /// <summary>Load all rules of type T</summary>
        /// <typeparam name="TData">T where T:ScriptableObject, IStorage, IRule</typeparam>
        public static List<TData> Get<TData>()
            where TData : class, PRIBEVAN.Storage.IStorage
        {
            // A new list is returned each call, so changes to it do not affect the cache.
            return Instance.LoadDictionary<TData>().Values.ToList();
        }

        public static List<TDataSubType> GetAs<TData, TDataSubType>(bool includeSubtypes)
            where TData : class, PRIBEVAN.Storage.IStorage
            where TDataSubType : class, TData
        {
            var rules = Instance.LoadDictionary<TData>();
            List<TDataSubType> results = new List<TDataSubType>();
            foreach (var keyvalue in rules)
            {
                /// does it meet the criteria
                if (keyvalue.Value is TDataSubType)
                {

                    // With includeSubtypes false, only entries whose runtime type is exactly
                    // TDataSubType are returned; derived types are left out.
                    if (includeSubtypes == true || keyvalue.Value.GetType() == typeof(TDataSubType))
                    {
                        results.Add((TDataSubType)keyvalue.Value);
                    }
                }
            }
            return results;
        }


        /// <summary>Get a storage item from the default application dictionary</summary>
        /// <param name="entryName">Name of the storage item to return</param>
        /// <param name="defaults">Return the default item if it was missing from the Application live cache or if its in the Editor its the live underlying Default value on the GameRules object instance (and NOT the default setup through the post processing step later)</param>
        /// <typeparam name="TData">Where TData:IStorage</typeparam>
        public static TData Get<TData>(string entryName, bool defaults = false)
            where TData : class, PRIBEVAN.Storage.IStorage
        {
            TData result;

            if (Instance.LoadDictionary<TData>().TryGetValue(entryName, out result))
            {
                return result;
            }
            else
            {
                if (defaults)
                {
                    // With defaults, a missing entry falls back to the dictionary's default rule
                    // instead of null.
                    return GetDefaultRule<TData>();
                }
                return default(TData);
            }
        }

        [Conditional("UNITY_EDITOR")]
        public static void LogMissingRuleError<TData>(string ruleName, bool errorOnce = false)
            where TData : class, PRIBEVAN.Storage.IStorage
        {
            string ruleFileName = RuleUtil.GetRuleFilename<TData>();
            string display = RuleUtil.FindClosestMatch(ruleName, Instance.GetKeys<TData>());
            string ruleMessage = !string.IsNullOrEmpty(display) ? $". Closest Match was <b>{display}</b>" : string.Empty;

            if (errorOnce == false)
            {

                Log.Error("Rules", $"Rule <b>{ruleName}</b> does not exist in file: <i>{ruleFileName}</i>{ruleMessage}");
            }
            else
            {
                Log.ErrorOnce("Rules", $"{typeof(TData).Name}.MissingRule:{ruleName}", $"Rule <b>{ruleName}</b> does not exist in file: <i>{ruleFileName}</i>{ruleMessage}");
            }
        }


        /// <summary>
        /// Special case where we need to grab a category of rules which arent enabled by limitedretry
        /// But we still want a list of rules with log errors if a rule is missing without checking the user rule found
        /// </summary>
        public static List<TData> GetMany<TData>(string[] entryNames)
          where TData : class, PRIBEVAN.Storage.IStorage
        {
            // Missing names are logged and skipped, so the result can be shorter than entryNames.
            // Found rules keep the order of entryNames.
            var rules = Instance.LoadDictionary<TData>();
            List<TData> rulesFound = new List<TData>();

            foreach (var entryName in entryNames)
            {
                TData rule;
                if (rules.TryGetValue(entryName, out rule))
                {
                    rulesFound.Add(rule);
                }
                else
                {
                    var ruleFileName = RuleUtil.GetRuleFilename<TData>();
                    Log.Error("Rules", $"Rule '{entryName}' does not exist in file: {ruleFileName}");
                }
            }

            return rulesFound;
        }

        /// <summary>Get a storage item from the default application dictionary - casting it as TData</summary>
        /// <param name="entryName">Name of the storage item to return</param>
        /// <typeparam name="TData">Where TData:IStorage</typeparam>
        /// <typeparam name="TDataSubType">Where TDataSubType:TData</typeparam>
        public static TDataSubType GetAs<TData, TDataSubType>(string entryName, bool includeSubtypes)
            where TData : class, PRIBEVAN.Storage.IStorage
            where TDataSubType : class, TData
        {
            var rules = Instance.LoadDictionary<TData>();

            // Contains logs and returns false for a null or empty name, so that case gives default
            // here too.
            if (Contains<TData>(entryName) == false)
            {
                return default(TDataSubType);
            }

            var rule = (TData)rules[entryName];

            // With includeSubtypes, any instance assignable to TDataSubType matches. Otherwise
            // only an exact runtime type does.
            if (includeSubtypes == true && rule is TDataSubType)
            {
                return (TDataSubType)rule;
            }

            if (rule.GetType() == typeof(TDataSubType))
            {
                return (TDataSubType)rule;
            }

            Log.Error("Rules", $"Rule '{entryName}' could not be cast to target: '{typeof(TDataSubType)}");

            return default(TDataSubType);
        }


        /// <summary>
        /// SPecial case where we need to grab a category of rules which arent enabled by limitedretry
        /// * but we still want a list of rules with log errors if a rule is missing
        /// </summary>
        public static List<TDataSubType> GetManyAs<TData, TDataSubType>(string[] entryNames, bool includeSubtypes)
            where TData : class, PRIBEVAN.Storage.IStorage
            where TDataSubType : class, TData
        {
            var rules = Instance.LoadDictionary<TData>();

            /// you dont know if its going to before a simple cast so.. go old school
            List<TDataSubType> rulesFound = new List<TDataSubType>();

            // Names that are not found are skipped without logging. Only entries that do not match
            // the type are logged.
            foreach (var entryName in entryNames)
            {
                TData rule;
                if (rules.TryGetValue(entryName, out rule))
                {
                    if (includeSubtypes == true && rule is TDataSubType)
                    {

                        rulesFound.Add((TDataSubType)rule);
                    }
                    else
                        if (rule.GetType() == typeof(TDataSubType))
                    {

                        rulesFound.Add((TDataSubType)rule);
                    }
                    else
                    {
                        Log.Error("Rules", $"Rule '{entryName}' could not be cast to target: '{typeof(TDataSubType)}");
                    }
                }
            }

            return rulesFound;
        }


        /// <summary>Simple helper method to check if a rule exists</summary>
        /// <param name="ruleName">Name of the rule</param>
        /// <returns>True / False</returns>
        public static bool Contains<TData>(string ruleName)
            where TData : class, PRIBEVAN.Storage.IStorage
        {
            if (string.IsNullOrEmpty(ruleName))
            {
                Log.Error("Rule", "Rule was invalid, rule name was null");
                return false;
            }

            if (Instance.LoadDictionary<TData>().ContainsKey(ruleName) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>Simple helper method to check if a rule exists is similar by searching through values</summary>
        /// <param name="rule">Storage rule to find (by name)</param>
        /// <returns>True / False</returns>
        public static bool Contains<TData>(TData rule)
            where TData : class, PRIBEVAN.Storage.IStorage
        {
            if (rule == null)
            {
                Log.Error("Rule", "Rule instance was invalid, rule value was null");
                return false;
            }

            // ContainsValue scans all rules of TData.
            if (Instance.LoadDictionary<TData>().ContainsValue(rule) == false)
            {
                return false;
            }
            return true;
        }
        #endregion Get Methods

        #region Get Default Rules
        public static TData GetDefaultRule<TData>()
            where TData : class, PRIBEVAN.Storage.IStorage
        {
            return Instance.LoadDictionary<TData>().DefaultRule();
        }

        public static string GetDefaultKey<TData>()
            where TData : class, PRIBEVAN.Storage.IStorage
        {
            // If DefaultRule returns null, reading .Name throws NullReferenceException.
            return Instance.LoadDictionary<TData>().DefaultRule().Name;
        }
        #endregion Get default Rules

        #endregion Public Methods
    } //class
} //namespace
