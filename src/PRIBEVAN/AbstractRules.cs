/*
 * Keeps one loader per rule data type in _loaders. Each loader is a DataLoader over a
 * StorageDictionary of that type; it is created on first request, then loaded, processed and
 * recorded in LoadedTypes. The storage format, location and subdirectory are static, so all rule
 * sets share them, and so are the per-type path caches that SetDefinition and Clear reset. Reads
 * go through LoadDictionary, which answers from an existing loader before touching storage. Saves
 * rebuild the same folder path and hand the collection to the serializer for the current format.
 * Subclasses implement LoadAllRules and SaveAllRules on top of these helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIBEVAN.Localisation;
using PRIBEVAN.Notifications;
using PRIBEVAN.Storage;
using Newtonsoft.Json;
using Partner;
using UnityEngine;

namespace PRIBEVAN
{
    /// <summary>
    /// Holds the storage collections of a rule set, one per storage data type.
    /// 
    /// Each data type is loaded through its own loader and cached, so that
    /// getting names or values ensures that the data is loaded prior to return.
    /// </summary>
    public abstract class AbstractRules : IRuleManager, IInitialise
    {

        /// <summary>
        /// Loader for each rule data type, keyed by that type. LoadDictionary&lt;TData&gt; or
        /// GetDictionaryData creates it lazily, and this class never removes entries from it.
        /// </summary>
        protected Dictionary<Type, ILoader> _loaders;

        /// <summary>
        /// Per-type cache of the file name RuleUtil returns. All four path caches are static, so
        /// every rule set instance and subclass shares them, and they keep their entries until
        /// Clear or SetDefinition empties them.
        /// </summary>
        private static Dictionary<Type, string> _ruleFilenames
            = new Dictionary<Type, string>();

        /// <summary>
        /// Per-type cache of the absolute Resources file path built by GetRuleFilepath, including
        /// the format's extension.
        /// </summary>
        private static Dictionary<Type, string> _ruleFilepaths
            = new Dictionary<Type, string>();

        /// <summary>
        /// Per-type cache of '&lt;class name&gt;/&lt;rule file name&gt;' built by
        /// GetRuleFolderPath.
        /// </summary>
        private static Dictionary<Type, string> _ruleFolderPaths
            = new Dictionary<Type, string>();

        /// <summary>
        /// Per-type cache of RuleLocation + subdirectory + '/' + folder path, built by
        /// GetFullRulePath.
        /// </summary>
        private static Dictionary<Type, string> _fullRulePaths
            = new Dictionary<Type, string>();

        /// <summary>
        /// Subclass hook that Clear runs after the static path caches are emptied.
        /// </summary>
        protected abstract void OnClear();

        protected abstract void Initialise();

        /// <summary>
        /// Loads every rule type of the subclass from its default dataset; LoadRulesFromCache calls
        /// this on a cache miss.
        /// </summary>
        public abstract bool LoadAllRules();

        public abstract bool LoadAllRules(RuleDatasetDefinition definition);

        public abstract bool SaveAllRules();

        public abstract bool SaveAllRules(RuleDatasetDefinition definition);
        /// <summary>
        /// Static, so one format, location and subdirectory apply to all rule sets at once;
        /// SetDatasetDefinition writes them.
        /// </summary>
        public static StorageFormat StorageFormat { get; protected set; }
        public static StorageLocationType StorageLocationType { get; protected set; }
        public static string Subdirectory { get; protected set; }
        /// <summary>
        /// Turns the dotted preference prefix into a path, for example 'a.b' becomes 'a/b'. It is
        /// prefixed to the subdirectory for every location except PersistentPath.
        /// </summary>
        public static string RuleLocation => AppSettings.PrefPrefix.Replace(".", "/");
        public bool Initialised { get; set; }
        /// <summary>
        /// Snapshots the concrete subclass type and the current static storage settings into a new
        /// definition.
        /// </summary>
        public RuleDatasetDefinition GetDefinition()
        {
            return new RuleDatasetDefinition
            {
                RuleCollectionType = GetType(),
                Format = StorageFormat,
                Location = StorageLocationType,
                Subdirectory = Subdirectory
            };
        }

        /// <summary>
        /// Empties every path cache before taking the new settings, because cached paths were built
        /// from the old subdirectory and format. Loaders already in _loaders keep the paths they
        /// were created with.
        /// </summary>
        public void SetDefinition<TDataStore>(TDataStore data) where TDataStore : IDataStore
        {
            _ruleFilenames.Clear();
            _ruleFolderPaths.Clear();
            _ruleFilepaths.Clear();
            _fullRulePaths.Clear();
            SetDatasetDefinition(data.Format, data.Location, data.Subdirectory);
        }

        /// <summary>
        /// Writes the three static settings and always returns true.
        /// </summary>
        protected static bool SetDatasetDefinition(StorageFormat format, StorageLocationType location, string subdirectory)
        {
            StorageFormat = format;
            StorageLocationType = location;
            Subdirectory = subdirectory;
            return true;
        }

        /// <summary>
        /// Resets the static path caches, then lets the subclass clear its own data; _loaders and
        /// LoadedTypes are not touched here.
        /// </summary>
        public void Clear()
        {
            _ruleFilenames.Clear();
            _ruleFolderPaths.Clear();
            _ruleFilepaths.Clear();
            _fullRulePaths.Clear();
            OnClear();
        }

        public virtual void OnInitialise()
        {

        }

        /// <summary>
        /// Runs the processor of each registered collection. A loader that has not loaded is logged
        /// and skipped, and an exception from one processor is logged without stopping the rest.
        /// </summary>
        public virtual void PostProcess()
        {

            if (_loaders.IsNullOrEmpty())
            {
                Log.Error("No rules have been loaded");
                return;
            }

            // Copying the keys means the loop does not hold a live enumerator over _loaders while
            // processors run.
            var keys = _loaders.Keys.ToArray();

            Log.ErrorIf("Rules", keys.Length == 0, "Can't post process rule data, since no rules have been loaded.");

            for (int i = 0; i < keys.Length; i++)
            {
                var data = _loaders[keys[i]];
                var type = keys[i];

                if (!data.IsLoaded)
                {
                    Log.Error("Rules", "Can't post process rule data for type '" + type + "', since the data has not been loaded.");
                    continue;
                }
                try
                {
                    // A LoadedData that does not implement IProcess throws InvalidCastException
                    // here and is logged by the catch below; a null one reaches the warning
                    // branch.
                    var process = (IProcess)data.LoadedData;

                    if (process != null)
                    {
                        process.PostProcess();
                    }
                    else
                    {
                        Log.Warn("Rules", "Processor was null. Recompile error?");

                    }


                }
                catch (Exception e)
                {
                    Log.Error("Rules", "Failed to post process rule data. " +
                        "Encountered an exception in the entry's processor for type '" +
                        ((object)data.LoadedData).GetType() + "': " + e.Message + "\n\n" +
                        e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Only checks that a loader is registered for TData, not that its data has loaded.
        /// </summary>
        public virtual bool Validate<TData>() where TData : class, IStorage
        {
            if (!_loaders.ContainsKey(typeof(TData)))
            {
                Log.Error("Rules", "No rule file for: " + typeof(TData));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Types that LoadDictionary has loaded; the LoadedTypes property creates the list on first
        /// use.
        /// </summary>
        private List<Type> _loadedTypes;

        protected List<Type> LoadedTypes => _loadedTypes ?? (_loadedTypes = new List<Type>());

        /// <summary>
        /// Reads the field rather than LoadedTypes, so it stays false until some type has been
        /// added and never allocates the list.
        /// </summary>
        public bool HasLoadedRules => !_loadedTypes.IsNullOrEmpty();

        public IEnumerable<Type> GetLoadedTypes()
        {
            Log.ErrorIf("Rules", LoadedTypes.Count == 0, "There are no loaded rules in " + GetType().Name);
            return LoadedTypes;
        }

        /// <summary>
        /// A cache miss starts a reload and returns null, so the cache is asked again after it.
        /// </summary>
        public string[] GetLoadedNames(Type type)
        {
            // The second call reads the cache that the first call's LoadAllRules filled. If that
            // call also returns null, or the data is not an IStorageCollection, collection is null
            // and GetNames throws.
            var collection = (LoadRulesFromCache(type) ?? LoadRulesFromCache(type)) as IStorageCollection;

            return collection.GetNames();
        }

        /// <summary>
        /// Returns LoadDictionary&lt;TData&gt;'s result, which is null after an exception and an
        /// empty dictionary when no loader comes back.
        /// </summary>
        public IEnumerable LoadRules<TData>(string subdirectory = null) where TData : class, IStorage
        {
            var data = LoadDictionary<TData>(subdirectory);

            return data;
        }

        /// <summary>
        /// Type-based counterpart for callers that only know the rule type at run time.
        /// </summary>
        public IEnumerable LoadRules(Type ruleType, string subdirectory = null)
        {
            var data = LoadDictionary(ruleType, subdirectory);

            return data;
        }
        /// <summary>
        /// Returns the data of an already loaded loader. Otherwise it reloads the whole rule set
        /// through LoadAllRules but still returns null, so the caller has to ask again.
        /// </summary>
        public IEnumerable LoadRulesFromCache(Type type)
        {
            try
            {
                if (_loaders != null && _loaders.ContainsKey(type) && _loaders[type].IsLoaded)
                {
                    return _loaders[type].LoadedData;
                }
                else
                {

                    if(LoadAllRules() == false)
                    {
                        // ErrorOnce keyed by type name stops repeated misses for the same type
                        // from flooding the log.
                        Log.ErrorOnce("Rules", "RuleFailed:" + type.Name, "Collection is not loaded '" + type + "' in GamesRules: " + GetType());
                    }
                    
                }

                return null;
            }
            catch (Exception e)
            {
                Log.Error("Rules", "Misaligned types: Failed to cast collection from source '" +
                                   RuleUtil.GetRuleFilename(type) + "' for type: " + type +
                                   ". Exception was: " + e.Message + "\n\n" +
                                   e.StackTrace);
                return null;
            }
        }


        /// <summary>
        /// Calls to this method are dropped unless UNITY_EDITOR is defined, so builds never empty a
        /// collection this way.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public void Clear<TData>() where TData : class, IStorage
        {
            // May first load TData from storage. The loader then stays in _loaders with an emptied
            // dictionary, so later LoadDictionary calls return the empty collection instead of
            // reloading.
            var data = LoadDictionary<TData>();
            if (data == null) return;
            data.Clear();
            LoadedTypes.Remove(typeof(TData));
        }


        /// <summary>
        /// Returns the RuleUtil file name for TData, computing it only once per type.
        /// </summary>
        internal virtual string GetRuleFilename<TData>() where TData : class, IStorage
        {
            Type type = typeof(TData);

            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (_ruleFilenames == null)
            {
                _ruleFilenames = new Dictionary<Type, string>();
            }

            if (_ruleFilenames.ContainsKey(type)) return _ruleFilenames[type];

            string filename = RuleUtil.GetRuleFilename(typeof(TData));

            _ruleFilenames.Add(type, filename);

            return filename;
        }

        /// <summary>
        /// Builds an absolute path under Application.dataPath/Resources for TData. The result is
        /// cached per type, so the subdirectory and StorageFormat of the first call decide it until
        /// the caches are cleared.
        /// </summary>
        internal virtual string GetRuleFilepath<TData>(string subdirectory = null) where TData : class, IStorage
        {

            Type type = typeof(TData);

            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (_ruleFilepaths == null)
            {
                _ruleFilepaths = new Dictionary<Type, string>();
            }

            if (_ruleFilepaths.ContainsKey(type)) return _ruleFilepaths[type];

            // For example, RuleLocation 'a/b', subdirectory '/S', class FrameworkRules and file
            // name 'F' give 'a/b/S/FrameworkRules/F', and the format's extension is appended to
            // that.
            string filePath = GetFullRulePath<TData>(subdirectory);

         
            string filename = Application.dataPath + "/Resources/" +
                              filePath + RuleUtil.GetStorageFormatExtension(StorageFormat);
            
         
            _ruleFilepaths.Add(type, filename);

            return filename;
        }

        internal virtual string GetFullRulePath<TData>(string subdirectory = null) where TData : class, IStorage
        {
            try
            {
                Type type = typeof(TData);

 #pragma warning disable 162
                // ReSharper disable once ConditionIsAlwaysTrueOrFalse
                if (_fullRulePaths == null)
                {
                    _fullRulePaths = new Dictionary<Type, string>();
                }
 
#pragma warning restore 162
                if (_fullRulePaths.ContainsKey(type)) return _fullRulePaths[type];

                // No separator is added between RuleLocation and subdirectory, so the subdirectory
                // supplies any leading slash itself; a null subdirectory gives 'a/b/' followed by
                // the folder path.
                string localPath = RuleLocation + subdirectory + "/" + GetRuleFolderPath<TData>();

                _fullRulePaths.Add(type, localPath);
             
                return localPath;
            }
            catch (Exception e)
            {
                Log.Error("Rules", "Misaligned types: Failed to cast collection for the source '" +
                                   GetRuleFolderPath<TData>() + "' for type: " + typeof(TData) +
                                   ". Exception was: " + e.Message + "\n\n" +
                                   e.StackTrace);
                // Failures are logged and return null; no exception reaches the caller.
                return null;
            }
        }

        internal virtual string GetRuleFolderPath<TData>() where TData : class, IStorage
        {
            Type type = typeof(TData);

            return GetRuleFolderPath(type);
        }

        /// <summary>
        /// Builds '&lt;concrete class name&gt;/&lt;rule file name&gt;'. The cache is static and
        /// keyed only by rule type, so the first rule set to ask for a type fixes the folder name
        /// that every other rule set then gets.
        /// </summary>
        internal virtual string GetRuleFolderPath(Type ruletype)
        {
            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (_ruleFolderPaths == null)
            {
                _ruleFolderPaths = new Dictionary<Type, string>();
            }

            if (_ruleFolderPaths.ContainsKey(ruletype)) return _ruleFolderPaths[ruletype];

            string path = GetType().Name + "/" + RuleUtil.GetRuleFilename(ruletype);

            _ruleFolderPaths.Add(ruletype, path);

            return path;
        }

        public StorageDictionary<TData> LoadDictionaryInEditor<TData>(string subdirectory = null)
            where TData : class, IStorage
        {
            throw new Exception("Editor only");
        }


        /// <summary>
        /// Delegates to GetDictionaryData, records the type in LoadedTypes and returns the loader's
        /// LoadedData. On any failure it logs and returns null.
        /// </summary>
        protected IEnumerable LoadDictionary(Type ruleType,  string subdirectory = null)
        {
            // A null or empty subdirectory falls back to the static default.
            if (string.IsNullOrEmpty(subdirectory))
                subdirectory = Subdirectory;

            try
            {
                var data = GetDictionaryData(ruleType, StorageFormat, StorageLocationType, subdirectory);

                if (data != null)
                {
                    if (!LoadedTypes.Contains(ruleType))
                    {
                        LoadedTypes.Add(ruleType);
                    }

                    return data.LoadedData;
                }
                else
                {
                    Log.Error("Rules", "No data could be deserialized for the rule");
                    return null;
                }
            }
            catch (Exception e)
            {
                // Constructors invoked through Activator.CreateInstance report their exceptions
                // wrapped in TargetInvocationException, so the inner exception carries the real
                // cause.
                if (e.InnerException != null)
                {
                    Log.Error("Rules", "Inner exception while deserializing rules collection '" +
                                       GetRuleFolderPath(ruleType) + "' for type: " + ruleType.Name + ". Exception was: \n" +
                                       e.InnerException.Message + "\n\n" +
                                       e.InnerException.StackTrace);
                }
                else
                {
                    Log.Error("Rules", "Misaligned types: Failed to deserialize rule collection '" + 
                                       GetRuleFolderPath(ruleType) + "' for type: " + ruleType.Name + ". Exception was: \n" +
                                       e.Message + "\n\n" +
                                       e.StackTrace);
                }

                return null;
            }
        }
        /// <summary>
        /// Main read path for GetKeys, GetValues, Clear&lt;TData&gt; and the save methods. An
        /// existing loader's Data is returned as is, even if it has not loaded. Only a type without
        /// a loader is fetched from storage.
        /// </summary>
        protected StorageDictionary<TData> LoadDictionary<TData>(string subdirectory = null)
            where TData : class, IStorage
        {
            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (_loaders == null)
            {
                _loaders = new Dictionary<Type, ILoader>();
            }

            if (string.IsNullOrEmpty(subdirectory))
                subdirectory = Subdirectory;
            
            
            Type type = typeof(TData);

            try
            {
                if (_loaders.ContainsKey(type))
                {
                    // Loaders created by this class's Type-based GetDictionaryData are the same
                    // constructed DataLoader type, so this cast holds for them too.
                    var dataModel = ((DataLoader<StorageDictionary<TData>, TData>) _loaders[type]).Data;
                    return (StorageDictionary<TData>)dataModel;
                }
                else
                {
                    var data = GetDictionaryData<TData>(StorageFormat, StorageLocationType, subdirectory);

                    if (data != null)
                    {
                        if (!LoadedTypes.Contains(type))
                        {
                            LoadedTypes.Add(type);
                        }

                        if (!_loaders.ContainsKey(type))
                        {
                            _loaders.Add(type, (ILoader) data);
                        }

                        return (StorageDictionary<TData>)data.Data;
                    }
                    else
                    {
                        Log.Error("Rules", "No data could be deserialized for the rule");
                        // A null loader yields a new empty dictionary rather than null.
                        return new StorageDictionary<TData>();
                    }
                }
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    Log.Error("Rules", "Inner exception while deserializing rules collection '" +
                                       GetRuleFolderPath<TData>() + "' for type: " + typeof(TData) + ". Exception was: \n" +
                                       e.InnerException.Message + "\n\n" +
                                       e.InnerException.StackTrace);
                }
                else
                {
                    Log.Error("Rules", "Misaligned types: Failed to deserialize rule collection '" + 
                                       GetRuleFolderPath<TData>() + "' for type: " + typeof(TData) + ". Exception was: \n" +
                                       e.Message + "\n\n" +
                                       e.StackTrace);
                }

                // An exception returns null, which GetKeys, GetSortedKeys and GetValues turn into
                // empty arrays.
                return null;
            }
        }

        public virtual string[] GetKeys<TData>() where TData : class, IStorage
        {
            var sd = LoadDictionary<TData>();
            return sd == null ? new string[0] : sd.GetNames();
        }

        public virtual string[] GetSortedKeys<TData>() where TData : class, IStorage
        {
            var sd = LoadDictionary<TData>();
            return sd == null ? new string[0] : sd.GetSortedKeys();
        }

        public virtual TData[] GetValues<TData>() where TData : class, IStorage
        {
            var sd = LoadDictionary<TData>();
            return sd == null ? new TData[0] : sd.GetValues();
        }

        /// <summary>
        /// Finds or creates the loader for ruleType without naming the type at compile time, then
        /// loads and processes it if it holds no data.
        /// </summary>
        protected virtual ILoader GetDictionaryData(Type ruleType, StorageFormat format,
            StorageLocationType location, string subdirectory = null)
        {
            if (string.IsNullOrEmpty(subdirectory))
                subdirectory = Subdirectory;
            
            var path = GetRuleFolderPath(ruleType);

            Type type = ruleType;

            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (_loaders == null)
            {
                _loaders = new Dictionary<Type, ILoader>();
            }

            if (!_loaders.ContainsKey(type))
            {
                ILoader newloader = null;
                
                // For ruleType IGoal this makes StorageDictionary<IGoal> and then
                // DataLoader<StorageDictionary<IGoal>, IGoal>, the same type the generic overload
                // constructs.
                Type dictionaryType = typeof(StorageDictionary<>).MakeGenericType(ruleType);

                Type loadertype = typeof(DataLoader<,>).MakeGenericType(dictionaryType, ruleType);

                // PersistentPath loaders get the subdirectory alone, and every other location gets
                // it prefixed by RuleLocation, matching the path Save writes to. The arguments are
                // fixed when the loader is created, so a later call with another subdirectory
                // reuses the first loader.
                if (location == StorageLocationType.PersistentPath)
                {
                    newloader = (ILoader)Activator.CreateInstance(loadertype, path, subdirectory);
                }
                else
                {
                    newloader = (ILoader)Activator.CreateInstance(loadertype, path, RuleLocation + subdirectory);
                }

                if (newloader == null)
                {
                    throw new InvalidProgramException("Could not instantiate loader for: " + type);
                }

                _loaders.Add(type, newloader);
            }

            var loader = _loaders[type];

            // Re-deserialise
            if (!loader.IsLoaded || loader.LoadedData == null)
            {
                // Process runs on the result of Load straight after every load, including a reload
                // of a loader whose data became null.
                loader.Load(format, location).Process();
            }
            
            return loader;
        }

        /// <summary>
        /// Generic counterpart of the Type-based overload, with the same path and reload rules;
        /// here Process is called on loader.Data after Load returns.
        /// </summary>
        protected virtual DataLoader<StorageDictionary<TData>, TData> GetDictionaryData<TData>(StorageFormat format,
            StorageLocationType location, string subdirectory = null) where TData : class, IStorage
        {
            if (string.IsNullOrEmpty(subdirectory))
                subdirectory = Subdirectory;

            var path = GetRuleFolderPath<TData>();

            Type type = typeof(TData);

            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (_loaders == null)
            {
                _loaders = new Dictionary<Type, ILoader>();
            }

            if (!_loaders.ContainsKey(type))
            {
                if (location == StorageLocationType.PersistentPath)
                {
                    _loaders.Add(type,
                        new DataLoader<StorageDictionary<TData>, TData>(path, subdirectory));
                }
                else
                {
                    _loaders.Add(type,
                        new DataLoader<StorageDictionary<TData>, TData>(path, RuleLocation + subdirectory));
                }
            }

            var loader = (DataLoader<StorageDictionary<TData>, TData>)_loaders[type];

            // Re-deserialise
            if (!loader.IsLoaded || loader.Data == null)
            {
                loader.Load(format, location);
                loader.Data.Process();
            }
            
            return loader;
        }


        /// <summary>
        /// Saves the cached, or freshly loaded, TData dictionary through the general Save with the
        /// given location and subdirectory.
        /// </summary>
        public virtual bool Save<TData>(StorageFormat format, StorageLocationType location,string subdirectory) where TData : class, IStorage
        {
            if (string.IsNullOrEmpty(subdirectory))
                subdirectory = Subdirectory;

            var data = LoadDictionary<TData>();

            return Save<StorageDictionary<TData>, TData>(data, StorageFormat, location,subdirectory);
        }


        public virtual bool SaveRules<TData>() where TData : class, IStorage
        {
            // Reads the static location, so saving into Resources is refused whenever the player
            // is running.
            if (Application.isPlaying && StorageLocationType == StorageLocationType.Resource)
            {
                // Cannot load resources in a build, best we don't let this happen
                Log.Error("Rules", "Can't save the rules to resources while the game is running, this is dangerous!");
                return false;
            }

            var data = LoadDictionary<TData>();
            // Uses the static format and location, and with no subdirectory given, Save falls back
            // to the static default subdirectory.
            return Save<StorageDictionary<TData>, TData>(data, StorageFormat, StorageLocationType);
        }

        /// <summary>
        /// Serialises one collection. It refuses to write into Resources in play mode and
        /// pre-processes the data when not playing. It then writes to the folder path under the
        /// bare subdirectory for PersistentPath, or under RuleLocation plus subdirectory for every
        /// other location.
        /// </summary>
        public virtual bool Save<TCollection, TData>(IStorageCollection<TData> data, StorageFormat format,
            StorageLocationType location, string subdirectory = null)
            where TCollection : IStorageCollection<TData>, new()
            where TData : class, IStorage
        {
            if (Application.isPlaying && StorageLocationType == StorageLocationType.Resource)
            {
                // Cannot load resources in a build, best we don't let this happen
                Log.Error("Rules", "Can't save the rules to resources while the game is running, this is dangerous!");
                return false;
            }

            if (string.IsNullOrEmpty(subdirectory))
                subdirectory = Subdirectory;
            
            var path = GetRuleFolderPath<TData>();

            var localPath = GetFullRulePath<TData>(subdirectory);

            var serializer = DataSerializationManager.Instance.GetSerializer(format);
            
            // PreProcess runs only outside play mode; any exception it throws ends the save with
            // false before anything is serialised.
            if (!Application.isPlaying)
            {
                try
                {
                    data.PreProcess();
                }
                catch (Exception e)
                {
                    Log.Error("Rules", "Found issues when trying to export and preprocess rules for: '" + typeof(TData) +
                                       "'. Exception was: " + e.Message + "\n\n" +
                                       e.StackTrace);
                    return false;
                }
            }

            if (location == StorageLocationType.PersistentPath)
            {
                // A null result from Serialize counts as failure.
                return serializer.Serialize(data, path, subdirectory, location) != null;
            }
            return serializer.Serialize(data, path, RuleLocation + subdirectory, location) != null;
        }
        
        
        /// <summary>
        /// Loads the rule collection's dataset definition from Resources/RuleCollections
        /// </summary>
        public bool TryLoadRuleCollectionDatasetDefinition<TRuleCollection>(out RuleDatasetDefinition dataset, bool onlyLoadBundledRules = false) where TRuleCollection : IRuleManager
        {
            // For FrameworkRules this resolves to
            // 'RuleCollections/FrameworkRulesDatasetDefinition'; Resources.Load takes the path
            // without a file extension.
            var name = "RuleCollections/" + typeof(TRuleCollection).Name + "DatasetDefinition";
            try
            {
                TextAsset json = (Resources.Load<TextAsset>(name));

                if (json == null || string.IsNullOrEmpty(json.text))
                {
                    Log.Error($"{name} is null");
                    dataset = null;
                    return false;
                }

                dataset = JsonConvert.DeserializeObject<RuleDatasetDefinition>(json.text, JsonDotNetDataSerializer.DefaultSettings);
                // Bundled mode sets each definition to the Resource location and DontSave mode,
                // then refreshes its ID.
                if (onlyLoadBundledRules)
                {
                    foreach (var kvp in dataset.Definitions)
                    {
                        RuleDefinition definition = kvp.Value;

                        definition.DataModelMode = Model.DataModelMode.DontSave;
                        definition.Location = StorageLocationType.Resource;
                        definition.RefreshID();
                    }
                }

                // A PlayerPref rule not in Save mode is logged and switched to Save. After bundled
                // mode every location is Resource, so this loop then changes nothing.
                foreach (var kvp in dataset.Definitions)
                {
                    RuleDefinition definition = kvp.Value;
                    if (definition.Location == StorageLocationType.PlayerPref && definition.DataModelMode != Model.DataModelMode.Save)
                    {
                        Log.Error("!!!!Expected rule to be saved for: " + definition.RuleType.Name + " " + definition.DataModelMode.ToString() + " to " + definition.Location.ToString());
                        definition.DataModelMode = Model.DataModelMode.Save;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // Deserialisation errors, including a null Definitions map reaching either loop,
                // end here with dataset null and false.
                Log.Error(name + " threw exception while deserialiszing "+ name +": " + e.Message + "\n" + e.StackTrace);
                dataset = null;
                return false;
            }
        }

    }
    
}
