using System;
using System.Linq;
using System.Diagnostics;
using Partner;

using UnityEngine;
using UnityEngine.Events;

namespace PRIBEVAN
{
    /// <summary>
    /// Base for a property manager that is its own singleton: each TPropertyManager closes this
    /// generic type, so it gets its own static instance and its own dictionary of GameProperty
    /// entries.
    /// </summary>
    public abstract class AbstractGameProperties<TPropertyManager> : AbstractRules, IInitialise
        where TPropertyManager : AbstractGameProperties<TPropertyManager>, IRuleManager, new()
    {
        #region Data

        /// <summary>
        /// Static fields are per closed generic type, so two different TPropertyManager types never
        /// share this instance.
        /// </summary>
        private static TPropertyManager _instance;

        #endregion Data

        #region Public Properties

        /// <summary>Lazy, self-initialising singleton instance of the IRuleManager</summary>
        public static TPropertyManager Instance
        {
            get
            {
                if (AbstractGameProperties<TPropertyManager>._instance == null)
                {
                    AbstractGameProperties<TPropertyManager>._instance = new TPropertyManager();
                    // The field is assigned before Initialise runs, so any access to Instance from
                    // inside Initialise or OnInitialise gets this same object instead of creating
                    // another one.
                    AbstractGameProperties<TPropertyManager>._instance.Initialise();
                }
                return AbstractGameProperties<TPropertyManager>._instance;
            }
        }

        #endregion Public Properties

        #region Base overrides

        /// <summary>
        /// Dropping the loaders and the loaded type list makes the next LoadDictionary call read
        /// the data again instead of returning cached entries.
        /// </summary>
        protected override void OnClear()
        {
            _loaders = null;
            // This goes through Instance, so it clears the singleton's list even when called on
            // another object of this type.
            AbstractGameProperties<TPropertyManager>.Instance.LoadedTypes.Clear();
        }

        public sealed override bool SaveAllRules()
        {

            Partner.RuleDatasetDefinition ruleCollection;
            // If the manager's dataset definition cannot be loaded, nothing is saved and false is
            // returned.
            if (TryLoadRuleCollectionDatasetDefinition<TPropertyManager>(out ruleCollection, false) == false)
            {
                return false;
            }
            return SaveAllRules(ruleCollection);
        }


        public sealed override bool LoadAllRules()
        {
            Partner.RuleDatasetDefinition ruleCollection;
            // If the dataset definition cannot be loaded, the current properties are left as they
            // are and false is returned.
            if (TryLoadRuleCollectionDatasetDefinition<TPropertyManager>(out ruleCollection, true) == false)
            {
                return false;
            }
            return LoadAllRules(ruleCollection);
        }

        public override bool LoadAllRules(Partner.RuleDatasetDefinition ruleDataset)
        {
            // Clear runs first so properties from an earlier load do not survive into this one.
            Clear();
            bool ruleCheck = LoadFrom<GameProperty>(ruleDataset);
            // PostProcess runs even when loading failed; only the load result is returned.
            PostProcess();
            return ruleCheck;
        }

        /// <summary>Save all PropertyRules of type TData to the default Subdirectory location from the default Path</summary>
        /// <typeparam name="TData">PropertyRule type</typeparam>
        /// <returns>True / False</returns>
        public bool SaveTo<TData>(Partner.RuleDatasetDefinition ruleDataset)
            where TData : class, PRIBEVAN.Storage.IStorage
        {
            bool success = false;

            Type type = typeof(TData);
            // A dataset with no definitions at all is an error, unlike a dataset that only lacks
            // this type, which returns true further down.
            if (ruleDataset.HasDefinitions == false)
            {
                Log.Error("Rules", $"Ruledataset did not have ANY defintiions. Cant save: {ruleDataset.StorageID}");
                return false;
            }
            if (ruleDataset.Definitions.ContainsKey(type))
            {
                var definition = ruleDataset.Definitions[type];
                // At runtime, AsEnum definitions are skipped and count as saved. Resources
                // locations are refused and return false.
                if (UnityEngine.Application.isPlaying)
                {
                    /// if it doesnt need saved in play mode, just ignore it
                    if (definition.DataModelMode == Model.DataModelMode.DontSave)
                    {
                        return true;
                    }

                    /// if it cant be saved in play mode.
                    if (definition.Location == Storage.StorageLocationType.Resource)
                    {
                        Log.Error("Rules", $"Will not save rules to the resources file at runtime.");
                        return false;
                    }
                }

                // The manager's own definition is swapped out only for this save and then put
                // back, so later loads and saves use the manager's usual location again.
                var mangerDefinitionBackup = GetDefinition();

                SetDefinition(definition);
                success = SaveRules<TData>();

                SetDefinition(mangerDefinitionBackup);
            }
            else
            {
                // A type with no definition in the dataset is not treated as a failure. The
                // warning names the closest defined type to help find a misspelt entry.
                Log.Warn($"Rule {type.Name} did not have a rule definition, closest was: {RuleUtil.FindClosestMatch(type.Name, ruleDataset.Definitions.Keys.ToList().ToStringArray())}");
                return true;
            }
            return success;
        }

        /// <summary>Load all Properties of type TData to the default Subdirectory location from the default Path</summary>
        /// <typeparam name="TData">Property Type</typeparam>
        /// <returns>True / False</returns>
        public bool LoadFrom<TData>(Partner.RuleDatasetDefinition ruleDataset)
            where TData : class, PRIBEVAN.Storage.IStorage
        {
            // Returns true only when a matching definition exists and its dictionary loads as
            // non-null.
            bool success = false;
            Type type = typeof(TData);
            if (ruleDataset.HasDefinitions && ruleDataset.Definitions.ContainsKey(type))
            {
                var definition = ruleDataset.Definitions[type];

                // The per-type definition is used only while loading, and the manager's definition
                // is restored afterwards.
                var mangerDefinitionBackup = GetDefinition();

                SetDefinition(definition);
                success = LoadDictionary<TData>(definition.Subdirectory) != null;

                SetDefinition(mangerDefinitionBackup);
            }
            else
            {
                // Without a definition the data is still loaded from the manager's own
                // Subdirectory, but the method still returns false.
                Log.Error($"There is not definition for: {typeof(TData)} loading anyway without location");
                LoadDictionary<TData>(Subdirectory);
            }
            return success;
        }

        #endregion Base overrides

        #region Public Methods

        #region Get Methods

        /// <summary>Get a Property</summary>
        /// <param name="name">Name of the Property</param>
        /// <param name="errorIfMissing">If we cant find the Property log an error</param>
        /// <returns>The Property or 'null' if nothing was found</returns>
        public GameProperty GetGameProperty(string name, bool errorIfMissing = false)
        {
            GameProperty property;
            if (AbstractGameProperties<TPropertyManager>.TryGetGameProperty(name, out property, errorIfMissing))
            {
                return property;
            }
            return null;
        }
            
        /// <summary>
        /// The indexer asks for an error to be logged and returns null for a missing name.
        /// </summary>
        public GameProperty this[string name]
        {
            get
            {
                return GetGameProperty(name, true);
            }
        }

        /// <summary>Get the property with the name</summary>
        /// <param name="name">Name of the property</param>
        /// <param name="property">The found property</param>
        /// <param name="errorIfMissing">If we cant find the property log an error</param>
        /// <returns>Result</returns>
        public static bool TryGetGameProperty(string name, out GameProperty property, bool errorIfMissing = false)
        {
            // Null and empty names never reach the dictionary lookup.
            if (string.IsNullOrEmpty(name))
            {
                Log.ErrorIf("Property", errorIfMissing, "Could not get property because the name was null");
                property = null;
                return false;
            }

            // Every lookup goes through the singleton's dictionary, whichever object this static
            // method is called on.
            var properties = AbstractGameProperties<TPropertyManager>.Instance.LoadDictionary<GameProperty>();
            if (properties.ContainsKey(name) == false)
            {
                property = null;
                return false;
            }
            property = properties[name];
            return true;
        }


        /// <summary>
        /// Because of Conditional, calls to this method, and the evaluation of their arguments, are
        /// removed from builds without UNITY_EDITOR.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public void AddPropertyMonitor(string name, Predicate<GameProperty> propertyMonitor = null)
        {
            GameProperty p;
            if (TryGetGameProperty(name, out p, errorIfMissing: true))
            {
                p.AddMonitor(propertyMonitor);
            }
        }


        /// <summary>Register an action to be notified on change in this game property</summary>
        /// <param name="name">Name of the game property</param>
        /// <param name="onChangedObserver"></param>
        public static void Register(string name, UnityAction<GameProperty> onChangedObserver)
        {
            GameProperty p;
            if (TryGetGameProperty(name, out p, errorIfMissing: true))
            {
                p.Register(onChangedObserver);
            }
        }


        /// <summary>DeRegister an action to be notified on change in this game property</summary>
        /// <param name="name">Name of the game property</param>
        /// <param name="onChangedObserver"></param>
        public static void Deregister(string name, UnityAction<GameProperty> onChangedObserver)
        {
            GameProperty p;
            if (TryGetGameProperty(name, out p, errorIfMissing: true))
            {
                p.Deregister(onChangedObserver);
            }
        }

        /// <summary>Link a c# field or property to an entity (GameObject, ScriptableObject)</summary>
        /// <param name="name">Name of the property</param>
        /// <param name="reference">WeakReference that points to the owner of the field or property</param>
        public static bool Link(string name, WeakReference reference)
        {
            GameProperty p;
            if (TryGetGameProperty(name, out p, errorIfMissing: true))
            {
                // Any exception from linking is logged and turned into false, so a failed link
                // never throws to the caller.
                try
                {
                    return p.Link(reference);
                }
                catch (Exception e)
                {
                    Log.Error("Property", $"Failed to link to property {p} - Caught unexpected exception. Check first for type mismatch with null target? Exception follows: {e.Message}\n\n{e.StackTrace}");
                    return false;
                }
            }

            return false;
        }

        /// <summary>All property keys strings</summary>
        /// <returns>An array of all the keys</returns>
        public static string[] GetKeys()
        {
            // The array is built again from the dictionary on every call.
            return Instance.Keys;
        }

        /// <summary>All property keys strings</summary>
        /// <value>An array of all the keys</value>
        public string[] Keys
        {
            get
            {
                return Instance.LoadDictionary<GameProperty>().GetNames();
            }
        }

        /// <summary>Evaluate a condition on a property by name</summary>
        /// <param name="name">Name of the property</param>
        /// <param name="condition">Condition to evaluate against</param>
        /// <returns>True / False</returns>
        public static bool Evaluate(string name, IGamePropertyCondition condition)
        {
            return Instance.EvaluateCondition(name, condition);
        }

        /// <summary>Evaluate a condition on a property by name</summary>
        /// <param name="name">Name of the property</param>
        /// <param name="condition">Condition to evaluate against</param>
        /// <returns>True / False</returns>
        public bool EvaluateCondition(string name, IGamePropertyCondition condition)
        {
            GameProperty p;
            // Short-circuit: the condition is evaluated only when the property exists. A missing
            // property gives false.
            return TryGetGameProperty(name, out p, errorIfMissing: true) && p.Evaluate(condition);
        }


        /// <summary>Get the value of a Property</summary>
        /// <param name="name">Name of the property</param>
        /// <param name="defaultValue">Value to return if we couldnt find a matching property (if we can parse it as a default type)</param>
        /// <typeparam name="T">Type of the property. If incorrect type we will attempt to cast (unboxx) from a generic type</typeparam>
        /// <returns>Value of the property</returns>
        public static T Get<T>(string name, T defaultValue = default(T))
        {
            return Instance.GetValue<T>(name, defaultValue);
        }

        /// <summary>
        /// Editor-only. Calls are compiled out elsewhere, so callers must not rely on its side
        /// effects.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public static void LogMissingPropertyError(string ruleName, bool errorOnce = false)
        {
            string ruleFileName = RuleUtil.GetRuleFilename<GameProperty>();
            string display = RuleUtil.FindClosestMatch(ruleName, Instance.Keys);
            // At most 50 sorted keys are listed, which keeps the log message a manageable size.
            string validRuleKeysMessage = Instance.Keys.Length == 0 ? $". <b>No keys!</b>" : $". Valid rule keys follow:\n{string.Join("\n", Instance.GetSortedKeys<GameProperty>().LimitSize(50))}";
            string ruleMessage = !string.IsNullOrEmpty(display) ? $". Closest Match was <b>{display}</b>" : string.Empty;

            if (errorOnce == false)
            {

                Log.Error("Rules", $"Rule <b>{ruleName}</b> does not exist in file: <i>{ruleFileName}</i>{ruleMessage}{validRuleKeysMessage}");
            }
            else
            {
                // The key is built from the rule name, so each missing name is reported once, not
                // once per lookup.
                Log.ErrorOnce("Rules", $"{nameof(GameProperty)}.MissingRule:{ruleName}", $"Rule <b>{ruleName}</b> does not exist in file: <i>{ruleFileName}</i>{ruleMessage}{validRuleKeysMessage}");
            }
        }

        /// <summary>
        /// For a missing name, a property is created from defaultValue and stored. Later reads
        /// return that stored value even if they pass a different default.
        /// </summary>
        private T GetValue<T>(string name, T defaultValue = default(T))
        {
            if (string.IsNullOrEmpty(name))
            {
                Log.Error("Property", "Could not get property because the name was null");
                // An empty name returns default(T), not the caller's defaultValue.
                return default(T);
            }

            var properties = AbstractGameProperties<TPropertyManager>.Instance.LoadDictionary<GameProperty>();
            if (properties.ContainsKey(name))
            {
                return properties[name].Get<T>();
            }
            else
            {
                /// try to create the property on the fly
                var p = new GameProperty(name, defaultValue);
                /// it wasnt parsed well or is null / not parsed
                if (p.IsSet() == false)
                {
                    // A default that does not give a set property (for example null) is not
                    // stored, and default(T) is returned instead of defaultValue.
                    return default(T);
                }
                properties.Add(name, p);
                return p.Get<T>();
            }
        }

        #region Add
        /// <summary>Add a property, property value must be set</summary>
        /// <param name="other">The new property (and its name) to add</param>
        /// <param name="force">Force value assignment if its currently locked</param>
        public static void Add(IGameProperty other, bool force)
        {
            Instance.AddValue(other, force: force);
        }

        public static void Add(IGameProperty other)
        {
            Instance.AddValue(other);
        }

        public static void Add<T>(string name, T value, bool force)
        {
            Instance.AddValue<T>(name, value, force);
        }

        public static void Add<T>(string name, T value)
        {
            Instance.AddValue<T>(name, value, false);
        }
        #endregion Add

        #region Internal Add methods
        /// <summary>Add a new property, must be set and not locked</summary>
        /// <param name="name">Name of the property</param>
        /// <param name="value">Value of the property</param>
        /// <param name="force">Override 'locked' state if locked and set value anyway</param>
        /// <typeparam name="T">Type of the property; We will perform a type check and try to find a suitable GameProperty form</typeparam>
        private void AddValue<T>(string name, T value, bool force = false)
        {
            // Existing entries are updated through their own Add with the force flag. A new entry
            // is created only when the value gives a set property.
            if (string.IsNullOrEmpty(name))
            {
                Log.Error("Property", "Could not set property because the name was null");
                return;
            }

            var properties = AbstractGameProperties<TPropertyManager>.Instance.LoadDictionary<GameProperty>();
            if (properties.ContainsKey(name))
            {
                properties[name].Add(value, force);
            }
            else
            {
                /// try to create the property on the fly
                var p = new GameProperty(name, value);
                /// it wasnt parsed well or is null / not parsed
                if (p.IsSet() == false)
                {
                    // An unusable value is dropped without logging here, unlike SetValue, which
                    // asks IsSet to log.
                    return;
                }
                properties.Add(name, p);
            }
        }

        /// <summary>
        /// A new entry is stored by casting to GameProperty, so an IGameProperty of any other class
        /// throws InvalidCastException at that point.
        /// </summary>
        private void AddValue(IGameProperty other, bool force = false)
        {
            if (string.IsNullOrEmpty(other.Name))
            {
                Log.Error("Property", "Could not set property because the name was null");
                return;
            }

            var properties = AbstractGameProperties<TPropertyManager>.Instance.LoadDictionary<GameProperty>();
            if (properties.ContainsKey(other.Name))
            {
                properties[other.Name].Add(other.Value, force);
            }
            else
            {
                // The incoming property must be set before it is stored. IsSet is asked to log
                // when it is not.
                if (other.IsSet(willError: true) == false)
                {
                    return;
                }
                properties.Add(other.Name, (GameProperty)other);
            }
        }
        #endregion Internal Add methods

        #region Set
        /// <summary>Set a property, property value must be set</summary>
        /// <param name="other">The new property to set</param>
        /// <param name="force">Force value assignment if its currently locked</param>
        public static void Set(IGameProperty other, bool force)
        {
            Instance.SetValue(other, force: force);
        }

        public static void Set(IGameProperty other)
        {
            Instance.SetValue(other, force: false);
        }

        public static void Set<T>(string name, string niceName, T value, bool force)
        {
            Instance.SetValue(name, niceName, value, force: force);
        }

        public static void Set<T>(string name, T value, bool force)
        {
            Instance.SetValue(name, value, force: force);
        }

        public static void Set<T>(string name, T value)
        {
            Instance.SetValue(name, value);
        }
        #endregion Set

        #region Internal Set methods
        /// <summary>Set a new property, must be set and not locked</summary>
        /// <param name="name">Name of the property</param>
        /// <param name="value">Value of the property</param>
        /// <param name="force">Override 'locked' state if locked and set value anyway</param>
        /// <typeparam name="T">Type of the property; We will perform a type check and try to find a suitable PropertyRule</typeparam>
        private void SetValue<T>(string name, T value, bool force = false)
        {
            // Same flow as AddValue, except that existing entries go through Set and an unset new
            // value is logged.
            if (string.IsNullOrEmpty(name))
            {
                Log.Error("Property", "Could not set property because the name was null");
                return;
            }

            var properties = AbstractGameProperties<TPropertyManager>.Instance.LoadDictionary<GameProperty>();
            if (properties.ContainsKey(name))
            {
                properties[name].Set(value, force);
            }
            else
            {
                /// try to create the property on the fly
                var p = new GameProperty(name, value);
                /// it wasnt parsed well or is null / not parsed
                if (p.IsSet(willError: true) == false)
                {
                    return;
                }
                properties.Add(name, p);
            }
        }

        /// <summary>Set a new property, must be set and not locked</summary>
        /// <param name="name">Name of the property</param>
        /// <param name="niceName">New name of the property (shown in debug panels)</param>
        /// <param name="value">Value of the property</param>
        /// <param name="force">Override 'locked' state if locked and set value anyway</param>
        /// <typeparam name="T">Type of the property; We will perform a type check and try to find a suitable PropertyRule</typeparam>
        private void SetValue<T>(string name, string niceName, T value, bool force = false)
        {
            if (string.IsNullOrEmpty(name))
            {
                Log.Error("Property", "Could not set property because the name was null");
                return;
            }

            var properties = AbstractGameProperties<TPropertyManager>.Instance.LoadDictionary<GameProperty>();
            if (properties.ContainsKey(name))
            {
                // niceName is applied only when the property is created here. An existing property
                // keeps its current NiceName.
                properties[name].Set<T>(value, force);
            }
            else
            {
                /// try to create the property on the fly
                var p = new GameProperty(name, value);
                /// it wasnt parsed well or is null / not parsed
                if (p.IsSet(willError: true) == false)
                {
                    return;
                }
                p.NiceName = niceName;
                properties.Add(name, p);
            }
        }


        /// <summary>
        /// When other is stored, the dictionary holds that same instance, so later changes through
        /// either reference are shared.
        /// </summary>
        private void SetValue(IGameProperty other, bool force = false)
        {
            if (string.IsNullOrEmpty(other.Name))
            {
                Log.Error("Property", "Could not set property because the name was null");
                return;
            }

            var properties = AbstractGameProperties<TPropertyManager>.Instance.LoadDictionary<GameProperty>();
            if (properties.ContainsKey(other.Name))
            {
                properties[other.Name].Set(other, force);
            }
            else
            {
                if (other.IsSet(willError: true) == false)
                {
                    Log.Error("Property", "Other property is not set: " + other.ToString());
                    return;
                }
                properties.Add(other.Name, (GameProperty)other);
            }
        }
        #endregion Internal Set methods

        #region Toggle
        /// <summary>Toggle a boolean property, must be boolean</summary>
        /// <param name="name">Name of the property</param>
        /// <param name="force">Override 'locked' state if locked and set value anyway</param>
        public static void Toggle(string name, bool force)
        {
            Instance.ToggleValue(name, force);
        }

        public static void Toggle(string name)
        {
            Instance.ToggleValue(name);
        }
        #endregion Toggle

        #region Internal Toggle methods
        /// <summary>Toggle a boolean property, must be boolean</summary>
        /// <param name="name">Name of the property</param>
        /// <param name="force">Override 'locked' state if locked and set value anyway</param>
        private void ToggleValue(string name, bool force = false)
        {
            // Null and empty names are logged and ignored.
            if (string.IsNullOrEmpty(name))
            {
                Log.Error("Property", "Could not toggle property because the name was null");
                return;
            }

            var properties = AbstractGameProperties<TPropertyManager>.Instance.LoadDictionary<GameProperty>();
            if (properties.ContainsKey(name))
            {
                // For an existing property, the success of the toggle is up to
                // GameProperty.Toggle. A false result is only logged.
                if (properties[name].Toggle(force) == false)
                {
                    Log.Error("Property", "Unexpected error while toggling property");
                    return;
                }
            }
            else
            {
                // Toggling a name that does not exist creates it as true, as if it had been false
                // before.
                var p = new GameProperty(name, true);
                properties.Add(name, p);
            }
        }
        #endregion Internal Toggle methods



        /// <summary>Simple helper method to check if a property is set</summary>
        /// <param name="name">Name of the property</param>
        /// <returns>True / False</returns>
        public static bool Contains(string name)
        {
            // Same check as Has.
            if (string.IsNullOrEmpty(name))
            {
                Log.Error("Property", "Property was invalid, name was null");
                return false;
            }

            return Instance.LoadDictionary<GameProperty>().ContainsKey(name);
        }

        /// <summary>Simple helper method to check if a property is set is similar by searching through values</summary>
        /// <param name="property">Rule property to find (by name)</param>
        /// <returns>True / False</returns>
        public static bool Contains(GameProperty property)
        {
            if (property == null)
            {
                Log.Error("Property", "Property instance was invalid, property value was null");
                return false;
            }

            // ContainsValue scans every value, so the cost grows with the number of properties.
            if (Instance.LoadDictionary<GameProperty>().ContainsValue(property) == false)
            {
                return false;
            }
            return true;
        }

        public static GameProperty Parse(string name, string value)
        {
            return Instance.ParseValue(name, value);
        }

        /// <summary>Get a property by name and return a parsed value using the 'compare' property type</summary>
        /// <param name="name">Name of the property</param>
        /// <param name="value">The value to parse as the property type</param>
        public GameProperty ParseValue(string name, string value)
        {
            // Null and empty names are logged and return null.
            if (string.IsNullOrEmpty(name))
            {
                Log.Error("Property", "Could not get property because the name was null");
                return null;
            }

            var properties = LoadDictionary<GameProperty>();
            if (properties.ContainsKey(name) == false)
            {
                return null;
            }

            // The stored instance itself is parsed and returned, not a copy, so callers share it
            // with the dictionary.
            var p = properties[name];
            if (p.ParseValueToPresetType(value))
            {
                return p;
            }
            return null;
        }

        /// <summary>Simple helper method to check if a property is set</summary>
        /// <param name="name">Name of the property</param>
        /// <returns>True / False</returns>
        public static bool Has(string name)
        {

            if (string.IsNullOrEmpty(name))
            {
                Log.Error("Property", "Property name was null");
                return false;
            }

            return Instance.LoadDictionary<GameProperty>().ContainsKey(name);
        }
        #endregion Get Methods
        #endregion Public Methods

        #region Initialise
        /// <summary>Initialise the rule manager</summary>
        protected override void Initialise()
        {
            // Initialised is set before OnInitialise so code in OnInitialise already sees the
            // manager as initialised.
            Initialised = true;
            OnInitialise();
        }
        #endregion Initialise

        #region PulseAll
        public static void PulseAllListeners()
        {
            Instance.PulseAll();
        }

        protected virtual void PulseAll()
        {
            // The values are copied to an array first, so listeners that add properties while
            // being pulsed do not break the loop.
            var properities = Instance.LoadDictionary<GameProperty>().Values.ToArray();
            int c = properities.Length;

            for (int i = 0; i < c; i++)
            {
                var p = properities[i];
                // Each property is isolated: one failing listener is logged and the remaining
                // properties are still pulsed.
                try
                {
                    p.PulseListeners();
                }
                catch (Exception e)
                {
                    Log.Error("Properties", $"Caught error when pulsing property '{p.Name}' changed listeners, skipping onto the next property: {(e?.ToString())}");
                }
            }
        }

        public void DeregisterAll()
        {
            // Snapshot for the same reason as in PulseAll; one failure does not stop the others
            // from being deregistered.
            var properities = Instance.LoadDictionary<GameProperty>().Values.ToArray();
            int c = properities.Length;

            for (int i = 0; i < c; i++)
            {
                var p = properities[i];
                try
                {
                    p.DeregisterAll();
                }
                catch (Exception e)
                {
                    Log.Error("Properties", $"Caught error when pulsing property '{p.Name}' changed listeners, skipping onto the next property: {(e?.ToString())}");
                }
            }
        }
        #endregion PulseAll
    } //class
} //namespace
