/*
 * Central game service: it reads version numbers from a GameInfo JSON resource, pauses and resumes
 * play by zeroing and restoring Time.timeScale, and holds static per-type registers where objects
 * are added by Register or RegisterByName and later found by instance ID, name or category. Every
 * lookup is keyed by the exact generic type used when the object was registered. The player and
 * cameras are found through those registers on first use and kept in instance fields. Closing a
 * session runs a fixed sequence: notify ManagedBehaviours, unload scenes, free assets, prune empty
 * registers, then notify again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using PRIBEVAN.Storage;
using PRIBEVAN.Utils;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace PRIBEVAN
{
    public class Game : Service<Game>
    {
        /// <summary>
        /// Filled by GameVersionString, which stores the decimal text of GameVersion here once it
        /// has been computed.
        /// </summary>
        private static string _gameVersionString;
        /// <summary>
        /// A value of -1 means not read yet; DataModelVersion replaces it with the value from
        /// GameInfo on first access. Being static, it is shared by every Game instance for the rest
        /// of the run.
        /// </summary>
        private static int _cachedDataModelVersion = -1;
        /// <summary>
        /// Same lazy scheme as _cachedDataModelVersion, filled by GameVersion from the BuildVersion
        /// field of GameInfo.
        /// </summary>
        private static int _cachedGameVersion = -1;

        /// <summary>
        /// Guard shared by PauseGame and ResumeGame, so repeated pause or resume calls return early
        /// instead of overwriting _lastTimeScale.
        /// </summary>
        [SerializeField]
        private bool _isPaused = false;
        /// <summary>
        /// Time scale in effect just before the last pause, which ResumeGame restores; 0.5 before
        /// pausing gives 0.5 again after resuming.
        /// </summary>
        [SerializeField]
        private float _lastTimeScale = 1f;
        /// <summary>
        /// Mirror of Time.timeScale after each pause or resume: 0 while paused, otherwise the
        /// restored value.
        /// </summary>
        [SerializeField]
        private float _currentTimeScale = 1f;

        /// <summary>
        /// The outer key is an int and the inner map goes from a component Type to a bool; the map
        /// is created only when HasComponentCache is first read.
        /// </summary>
        private Dictionary<int, Dictionary<Type, bool>> _hasComponentCache;

        public Dictionary<int, Dictionary<Type, bool>> HasComponentCache
        {
            get
            {
                if(_hasComponentCache == null)
                {
                    _hasComponentCache = new Dictionary<int, Dictionary<Type, bool>>();
                }
                return _hasComponentCache;
            }
        }

        /// <summary>
        /// The first read loads GameInfo and stores the number in a static field, so later reads
        /// don't reload the resource.
        /// </summary>
        public static int DataModelVersion
        {
            get
            {
                if(_cachedDataModelVersion == -1)
                {
                    _cachedDataModelVersion = GetDataModelVersion();
                }

                return _cachedDataModelVersion;
            }
        }

        public static int GameVersion
        {
            get
            {
                if (_cachedGameVersion == -1)
                {
                    _cachedGameVersion = GetGameVersion();
                }

                return _cachedGameVersion;
            }
        }

        /// <summary>
        /// Returns the stored text if it is non-empty; otherwise it formats GameVersion in decimal
        /// and stores that, so a build version of 42 yields "42".
        /// </summary>
        public static string GameVersionString
        {
            get
            {
                if(!string.IsNullOrEmpty(_gameVersionString))
                {
                    return _gameVersionString;
                }

                _gameVersionString = GameVersion.ToString();
                return _gameVersionString;
            }
        }

        /// <summary>
        /// Editor only: because of the Conditional attribute, calls are compiled away unless
        /// UNITY_EDITOR is defined. It reads the current GameInfo, changes only DataModelVersion
        /// and rewrites the whole JSON file under the project's Resources folder, so BuildVersion
        /// and any other fields are kept.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public static void SaveDataModelVersion(int version)
        {
            var gameInfo = GetGameInfo();
            gameInfo.DataModelVersion = version;
            string json = JsonConvert.SerializeObject(gameInfo, Formatting.Indented);
            File.WriteAllText(Application.dataPath + "/Resources/GameInfo.json", json);
        }

        /// <summary>
        /// Same read-modify-write as SaveDataModelVersion, changing only BuildVersion.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public static void SaveBuildVersion(int version)
        {
            var gameInfo = GetGameInfo();
            gameInfo.BuildVersion = version;
            string json = JsonConvert.SerializeObject(gameInfo, Formatting.Indented);
            File.WriteAllText(Application.dataPath + "/Resources/GameInfo.json", json);
        }

        private static int GetDataModelVersion()
        {
            var gameInfo = GetGameInfo();
            return gameInfo.DataModelVersion;
        }

        private static int GetGameVersion()
        {
            var gameInfo = GetGameInfo();
            return gameInfo.BuildVersion;
        }

        /// <summary>
        /// Loads the TextAsset named GameInfo from a Resources folder and deserialises it with
        /// Json.NET. It returns null when the asset is missing. When the JSON fails to parse, it
        /// logs the text and the exception and returns a default-constructed GameInfo.
        /// </summary>
        private static GameInfo GetGameInfo()
        {
            var gameInfoText = Resources.Load<TextAsset>("GameInfo");
            string jsonData = string.Empty;
            if (gameInfoText == null)
            {
                Log.Error("No GameInfo", null);
                return null;
            }
            else
            {
                jsonData = gameInfoText.text;
            }

            try
            {
                var gameInfo = JsonConvert.DeserializeObject<GameInfo>(jsonData);
                return gameInfo;
            }
            catch (Exception err)
            {
                Log.Error("failed to deserialise game info: " + jsonData + "\n" + err.Message + "\n" + err.StackTrace, null);
                return new GameInfo();
            }
        }

        /// <summary>
        /// Static entry point that does nothing when no Game instance exists, so it can be called
        /// during startup or teardown; Resume mirrors it.
        /// </summary>
        public static void Pause()
        {
            if(Singleton<Game>.HasInstance(false))
            {
                Singleton<Game>.Instance.PauseGame();
            }
        }

        public static void Resume()
        {
            if(Singleton<Game>.HasInstance(false))
            {
                Singleton<Game>.Instance.ResumeGame();
            }
        }

        /// <summary>
        /// Reports scene readiness through the IsLoaded override below.
        /// </summary>
        public static bool IsReady()
        {
            return Singleton<Game>.Instance.IsLoaded;
        }

        /// <summary>
        /// A second call while already paused returns at the guard. The method saves the current
        /// Time.timeScale before zeroing it: a scale of 2 becomes 0 now and 2 again on ResumeGame.
        /// The audio manager is told only if its instance exists.
        /// </summary>
        public void PauseGame()
        {
            if (_isPaused)
            {
                return;
            }
            _isPaused = true;
            _lastTimeScale = Time.timeScale;
            Time.timeScale = 0f;
            _currentTimeScale = Time.timeScale;
            var audioManager = Audio.AudioManager.Instance;
            if (audioManager != null)
            {
                audioManager.OnPaused();
            }
        }

        /// <summary>
        /// Unity message. Losing focus (false) is passed on as a pause, and regaining focus as a
        /// resume.
        /// </summary>
        private void OnApplicationFocus(bool focusStatus)
        {
            OnExternalPauseChange(!focusStatus);
        }

        /// <summary>
        /// Unity message. True pauses and false resumes, through the same guarded methods as focus
        /// changes, so a pause arriving from both messages is applied once.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            OnExternalPauseChange(pauseStatus);
        }

        private void OnExternalPauseChange(bool pauseStatus)
        {
            if (pauseStatus)
            {
                PauseGame();
            }
            else
            {
                ResumeGame();
            }
        }

        /// <summary>
        /// Returns early unless paused, so it never restores a stale _lastTimeScale. Otherwise it
        /// puts back the saved scale and notifies the audio manager if one is present.
        /// </summary>
        public void ResumeGame()
        {
            if (!_isPaused)
            {
                return;
            }
            _isPaused = false;
            Time.timeScale = _lastTimeScale;
            _currentTimeScale = Time.timeScale;
            var audioManager = Audio.AudioManager.Instance;
            if (audioManager != null)
            {
                audioManager.OnResumed();
            }
        }

        public bool IsGamePaused()
        {
            return _isPaused;
        }

        [SerializeField]
        private bool _areScenesLoaded = false;

        /// <summary>
        /// Defers to SceneService and stores the latest answer in the serialized field
        /// _areScenesLoaded before returning it.
        /// </summary>
        public override bool IsLoaded
        {
            get
            {
                _areScenesLoaded = SceneService.Instance.IsLoaded;
                return _areScenesLoaded;
            }
        }

        #region Finds at game service level (including caching/matching)

        /// <summary>
        /// Runs the predicate through Match.FindMatch over a snapshot of every object registered
        /// under T.
        /// </summary>
        public static T FindMatch<T>(Predicate<T> predicate) where T : class
        {
            return Match.FindMatch(FindAll<T>(), predicate);
        }

        public override T FindObjectMatch<T>(Predicate<T> predicate)
        {
            return Match.FindMatch(Game.Instance.FindObjects<T>(), predicate);
        }

        public static T Find<T>() where T : class
        {
            return Game.Instance.FindObject<T>();
        }

        public static T Find<T>(string name) where T : class, INamed
        {
            return Game.Instance.FindByName<T>(name);
        }

        /// <summary>
        /// Takes the first entry of the instance-ID register for exactly T, and returns default(T)
        /// when that entry is null.
        /// </summary>
        public override T FindObject<T>()
        {
            var type = typeof(T);
            var obj = Cache.GetOrAdd(type).First();
            if(obj == null)
            {
                return default(T);
            }
            return (T)obj;
        }

        public static T[] FindAll<T>() where T : class
        {
            return Game.Instance.FindObjects<T>();
        }

        /// <summary>
        /// ToArray returns a fresh array, so callers can loop over it while objects register or
        /// unregister without touching the register itself.
        /// </summary>
        public override T[] FindObjects<T>()
        {
            var type = typeof(T);
            return Cache.GetOrAdd(type).GetValuesList<T>().ToArray();
        }

        /// <summary>
        /// Looks up the name in the named register for exactly T and casts the hit; a miss returns
        /// default(T).
        /// </summary>
        public override T FindByName<T>(string name)
        {
            var type = typeof(T);
            object obj;
            if(NamedCache.GetOrAdd(type).TryGetValue(name, out obj, true))
                return (T)obj;
            return default(T);
        }

        public override T FindByCategory<T>(string category)
        {
            var type = typeof(T);
            return NamedCache.GetOrAdd(type).GetValuesList<T>().FindByCategory(category, true);
        }

        /// <summary>
        /// True only when an object registered under exactly T has this instance ID and the lookup
        /// returns non-null. An object registered under another type counts as not alive here.
        /// </summary>
        public bool IsAlive<T>(int instanceID) where T: UnityEngine.Object
        {
            var key = this.FindByInstanceID<T>(instanceID);
            return key != null;
        }

        public bool IsAlive<T>(IUnique uniqueID) where T : UnityEngine.Object, IUnique
        {
            var key = this.FindByInstanceID<T>(uniqueID.GetInstanceID());
            return key != null;
        }

        /// <summary>
        /// Same lookup as the int overload, with the ID taken from the IUnique.
        /// </summary>
        public override T FindByInstanceID<T>(IUnique uid)
        {
            var type = typeof(T);
            var id = uid.GetInstanceID();
            object obj;
            if (Cache.GetOrAdd(type).TryGetValue(id, out obj, true))
                return (T)obj;
            return default(T);
        }

        public override T FindByInstanceID<T>(int instanceID)
        {
            var type = typeof(T);
            object obj;
            if (Cache.GetOrAdd(type).TryGetValue(instanceID, out obj, true))
                return (T)obj;
            return default(T);
        }

        public static AreaTrigger Area(string areaName)
        {
            return Game.Instance.FindArea(areaName);
        }

        /// <summary>
        /// An empty name is logged as an error against this object, but the lookup still runs and
        /// returns the AreaTrigger registered under that name, or default when none matches.
        /// </summary>
        public AreaTrigger FindArea(string areaName)
        {
            Log.ErrorIf("Game", string.IsNullOrEmpty(areaName),
                "Can't find area by name with a null string!", gameObject);
            return FindByName<AreaTrigger>(areaName);
        }

        #endregion
        #region Register at Game Service Level

        /// <summary>
        /// Adds obj to the register for exactly T, keyed by GetInstanceID, and returns true only
        /// when it was newly added. A Player registered through Register&lt;ManagedBehaviour&gt;(p)
        /// is visible to FindAll&lt;ManagedBehaviour&gt;() but not to Find&lt;Player&gt;().
        /// </summary>
        public static bool Register<T>(T obj, bool isSingleton = false) where T : class, IUnique
        {
            var type = typeof(T);
            var register = Cache.GetOrAdd(type);
            var instanceID = obj.GetInstanceID();

            // The singleton check counts any entry of T, including obj itself, so registering a
            // singleton twice logs an error and returns false.
            if(isSingleton && register.Count > 0)
            {
                Log.Error("Game", "A Singleton is already registered for the instance: '" + instanceID + "' of type: " + type, obj as UnityEngine.Object);
                return false;
            }

            // A duplicate instance ID is rejected silently with false, and the first object is
            // kept.
            if(!register.Contains(instanceID))
            {
                register.Add(instanceID, obj);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Name-keyed counterpart of Register. The first object with a given name wins for type T,
        /// and objects with a null or empty name are never stored.
        /// </summary>
        public static bool RegisterByName<T>(T obj, bool isSingleton = false) where T : class, INamed
        {
            var type = typeof(T);
            var nameCache = NamedCache.GetOrAdd(type);

            if (isSingleton && nameCache.Count > 0)
            {
                Log.Error("Game", "A Singleton is already registered for the type: " + type.Name, obj as UnityEngine.Object);
                return false;
            }

            if (string.IsNullOrEmpty(obj.Name))
                return false;

            if (!nameCache.Contains(obj.Name))
            {
                nameCache.Add(obj.Name, obj);
                return true;
            }
            return false;
        }

        #endregion

        #region Utilities

        #region Key Components

        private Player _player;
        private GameObject _uiCameraObject;
        private GameCamera _uiCamera;
        private GameObject _worldCameraObject;
        private GameCamera _worldCamera;
        private Camera _camera;

        /// <summary>
        /// Stored in the instance on the first successful lookup. A failed lookup leaves the field
        /// null, so each access retries Find&lt;Player&gt;() until a Player has been registered.
        /// </summary>
        public static Player Player
        {
            get
            {
                if (Instance._player != null)
                    return Instance._player;

                Instance._player = Find<Player>();

                return Instance._player;
            }
        }

        /// <summary>
        /// When there is no player, it logs once under its key and returns null; otherwise it
        /// returns the player's GameObject.
        /// </summary>
        public static GameObject PlayerObject
        {
            get
            {
                if (Player == null)
                {
                    Log.ErrorOnce("Game", "Game.Player:Get", "Failed to get player from game, some issues with initialisation",
                        (UnityEngine.Object)null);
                    return null;
                }

                return Player.gameObject;
            }
        }

        /// <summary>
        /// Derived from UICamera and then stored; it stays null, and the lookup is retried, while
        /// no UI camera is found.
        /// </summary>
        public static GameObject UICameraObject
        {
            get
            {
                if (Instance._uiCameraObject == null)
                {
                    var camera = UICamera;

                    if (camera != null)
                    {
                        Instance._uiCameraObject = camera.gameObject;
                    }
                }

                return Instance._uiCameraObject;
            }
        }

        /// <summary>
        /// Picks the first registered GameCamera for which GameCamera.IsUICamera holds, and logs
        /// once if there is none. A null result is not stored, so later calls search again.
        /// </summary>
        public static GameCamera UICamera
        {
            get
            {
                if (Instance._uiCamera == null)
                {
                    Instance._uiCamera = FindAll<GameCamera>().FindMatch(GameCamera.IsUICamera);

                    if(Instance._uiCamera == null)
                    {
                        Log.ErrorOnce("Game", "Game.UICamera:Get", "Failed to get camera from game, some issues with initialisation",
                            (UnityEngine.Object)null);
                    }
                }

                return Instance._uiCamera;
            }
        }

        /// <summary>
        /// Same scheme as UICameraObject, built on WorldCamera.
        /// </summary>
        public static GameObject WorldCameraObject
        {
            get
            {
                if (Instance._worldCameraObject == null)
                {
                    var camera = WorldCamera;

                    if (camera != null)
                    {
                        Instance._worldCameraObject = camera.gameObject;
                    }
                }

                return Instance._worldCameraObject;
            }
        }

        /// <summary>
        /// Same as UICamera, with GameCamera.IsWorldCamera as the predicate.
        /// </summary>
        public static GameCamera WorldCamera
        {
            get
            {
                if (Instance._worldCamera == null)
                {
                    Instance._worldCamera = FindAll<GameCamera>().FindMatch(GameCamera.IsWorldCamera);

                    if (Instance._worldCamera == null)
                    {
                        Log.ErrorOnce("Game", "Game.WorldCamera:Get", "Failed to get camera from game, some issues with initialisation",
                            (UnityEngine.Object)null);
                    }
                }

                return Instance._worldCamera;
            }
        }

        /// <summary>
        /// Unity's GetComponentInChildren checks the object itself before its children, so a Camera
        /// on the world camera object is found first.
        /// </summary>
        public static Camera Camera
        {
            get
            {
                if (Instance._camera == null)
                {
                    // a right-handed set up with transform and camera
                    // go to the next level down
                    Instance._camera = WorldCameraObject.GetComponentInChildren<Camera>();

                    if (Instance._camera == null)
                    {
                        Log.ErrorOnce("Game", "Game.Camera:Get", "Failed to get camera from game, some issues with initialisation",
                            (UnityEngine.Object)null);
                    }
                }

                return Instance._camera;
            }
        }

        #endregion Key Components

        #region Game Service Referencing/Caching

        /// <summary>
        /// Static, so registrations outlive a single Game instance until OnShutdown drops the
        /// field. It maps each registration type to a WeakDictionary keyed by instance ID, and the
        /// property recreates an empty map whenever the field is null.
        /// </summary>
        private static Dictionary<Type, WeakDictionary<int, object>> _cache;
        private static Dictionary<Type, WeakDictionary<int, object>> Cache
        {
            get
            {
                if(_cache == null)
                {
                    _cache = new Dictionary<Type, WeakDictionary<int, object>>();
                }
                return _cache;
            }
        }

        /// <summary>
        /// Parallel map for RegisterByName, keyed by object name rather than instance ID and
        /// recreated the same way.
        /// </summary>
        private static Dictionary<Type, WeakDictionary<string, object>> _nameCache;

        private static Dictionary<Type, WeakDictionary<string, object>> NamedCache
        {
            get
            {
                if(_nameCache == null)
                {
                    _nameCache = new Dictionary<Type, WeakDictionary<string, object>>();
                }
                return _nameCache;
            }
        }
        
        #endregion Game Service Referencing/Caching

        #endregion Utilities

        [SerializeField]
        private ServiceManager _services;

        /// <summary>
        /// Falls back to the ServiceManager singleton when no manager was assigned in the
        /// inspector, and starts with no adopted child.
        /// </summary>
        protected override void OnAwake()
        {
            // temporary/test mechanism
            if (!_services)
                _services = ServiceManager.Instance;

            AdoptedChildName = string.Empty;
        }

        /// <summary>
        /// Drops both static registers, so the next Cache or NamedCache access starts from empty
        /// maps. It also forgets the stored player, camera and service manager.
        /// </summary>
        public override void OnShutdown()
        {
            base.OnShutdown();

            _cache = null;
            _nameCache = null;
            _player = null;
            _camera = null;
            _services = null;
        }

        /// <summary>
        /// A null or empty AdoptedChildName means there is no adopted child; AdoptChild sets the
        /// name, and both OnAwake and PostGameReset clear it.
        /// </summary>
        public bool HasAdoptedNewChild
        {
            get { return !string.IsNullOrEmpty(AdoptedChildName); }
        }

        public string AdoptedChildName { get; private set; }

        public void AdoptChild(string childName)
        {
            AdoptedChildName = childName;
        }

        public override void PostGameReset()
        {
            base.PostGameReset();
            AdoptedChildName = string.Empty;
        }

        #region Development Actions

        [ContextMenu("Test back to menu")]
        public void GoBackToMenu()
        {
            OverlayMainMenuCanvas.Instance.ShowOverlay();
        }

        /// <summary>
        /// Shows the menu overlay at once; the session teardown then proceeds as a coroutine over
        /// later frames.
        /// </summary>
        public void GoBackToMenuAndCloseSession()
        {
            GoBackToMenu();
            CloseGameSession();
        }

        /// <summary>
        /// Closes the current game session and perform necessary unloading 
        /// </summary>
        public void CloseGameSession()
        {
            // The coroutine runs on this component, so the teardown stops if the Game object is
            // disabled or destroyed partway through.
            StartCoroutine(CloseGameSessionCoroutine());
        }

        /// <summary>
        /// Closing current game session and perform necessary loading/unloading when finished unloading.
        /// This only performs the unloading part.
        /// </summary>
        /// <returns>The coroutine</returns>
        private IEnumerator CloseGameSessionCoroutine()
        {
            // Behaviours are told before anything is unloaded, while they and their scenes are
            // still registered.
            NotifyPreGameReset();
            SceneService.MarkAllInvalidScenesAsUnloaded();
            // Waits for the scene unloads to finish before freeing assets, so assets used only by
            // those scenes can be released.
            yield return StartCoroutine(UnloadAllScenes());
            CleanAssetsAndGC();
            // Pruning runs after the garbage collection, so registers whose Unity objects were
            // destroyed with the scenes are found empty and removed.
            CleanGameCache();
            
            // Only behaviours still registered after pruning receive the post-reset call.
            NotifyPostGameReset();
        }

        private IEnumerator UnloadAllScenes()
        {
            // Unloads the three scenes by name through SceneService and yields until that
            // operation completes.
            yield return SceneService.UnloadScenes(new string[] { "Art", "Live2D", "Main" }, null);
        }

        private void CleanAssetsAndGC()
        {
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }

        private void CleanGameCache()
        {
            CleanCache();
            CleanNamedCache();
            System.GC.Collect();
        }

        /// <summary>
        /// Only the instance-ID registers are swept; the named registers are left as they are.
        /// </summary>
        public static void RefreshRegister()
        {
            foreach(var cache in Cache)
            {
                //remove missing objects, but this won't remove valid objects that happen to be stopped (e.g. using DontDestroyOnLoad to host the objects)
                cache.Value.ForcedClearMissingValues();
            }
        }

        /// <summary>
        /// Marks every type whose register has no non-null Unity object left, then removes those
        /// types. Keys are gathered first because removing from a Dictionary while enumerating it
        /// throws InvalidOperationException.
        /// </summary>
        private static void CleanCache()
        {
            var keysToRemove = new List<Type>();
            foreach (var keyValuePair in Cache)
            {
                if(keyValuePair.Value.NonNullableUnityObjectCount == 0)
                {
                    keysToRemove.Add(keyValuePair.Key);
                }
            }

            foreach(var key in keysToRemove)
            {
                _cache.Remove(key);
            }
        }

        /// <summary>
        /// Same two-pass removal as CleanCache, over the named registers.
        /// </summary>
        private static void CleanNamedCache()
        {
            var keysToRemove = new List<Type>();
            foreach (var keyValuePair in NamedCache)
            {
                if(keyValuePair.Value.NonNullableUnityObjectCount == 0)
                {
                    keysToRemove.Add(keyValuePair.Key);
                }
            }

            foreach(var key in keysToRemove)
            {
                _nameCache.Remove(key);
            }
        }

        /// <summary>
        /// Iterates a snapshot array from FindAll, so behaviours that register or unregister inside
        /// PreGameReset do not disturb the loop.
        /// </summary>
        private void NotifyPreGameReset()
        {
            foreach(var behaviour in FindAll<ManagedBehaviour>())
            {
                behaviour.PreGameReset();
            }
        }

        private void NotifyPostGameReset()
        {
            foreach (var behaviour in FindAll<ManagedBehaviour>())
            {
                behaviour.PostGameReset();
            }
        }

        #region Diagnostics

        [ContextMenu("Log cached dictionaries")]
        private void LogCachedDictionariesAndCount()
        {
            foreach (var dictionaryKeyed in Cache)
            {
            }
        }

        [ContextMenu("Log cached values in dictionaries")]
        private void LogCachedValuesInDictionaries()
        {
            foreach (var dictionaryKeyed in Cache)
            {
                Debug.Log("#Cached" + dictionaryKeyed.Key + "# Looping through all values");
                foreach (var item in dictionaryKeyed.Value)
                {
                    Debug.Log("#Cached" + dictionaryKeyed.Key + " type is " + item.Value);
                    if (item.Value == null || item.Value.Target == null)
                    {
                        Debug.Log("#Cached" + item.Key + "# NULL");
                        continue;
                    }
                    var obj = item.Value.Target as UnityEngine.Object;
                    if (obj == null)
                    {
                        Debug.Log("#Cached" + dictionaryKeyed.Key + "# Non-unity object");
                        continue;
                    }
                    Debug.Log("#Cached" + dictionaryKeyed.Key + "# " + obj.name);
                }
            }
        }

        /// <summary>
        /// Compares two views of ManagedBehaviours, skipping nulls in both: the ones returned by
        /// FindAll, and the raw entries under the ManagedBehaviour key.
        /// </summary>
        [ContextMenu("Log cached managebehaviour values")]
        private void LogCachedManagedBehaviour()
        {
            foreach (var behaviour in FindAll<ManagedBehaviour>())
            {
                if (behaviour == null)
                {
                    continue;
                }
                Debug.Log("#ManagedFromFind# - Found managed behaviour named " + behaviour.name);
            }

            foreach (var dictionaryKeyed in Cache)
            {
                if (dictionaryKeyed.Key != typeof(ManagedBehaviour))
                {
                    continue;
                }
                foreach (var item in dictionaryKeyed.Value)
                {
                    var val = item.Value == null ? null : item.Value.Target as ManagedBehaviour;
                    if(val == null)
                    {
                        continue;
                    }
                    Debug.Log("#ManagedFromDictionary# - Found managed behaviour named " + val.name);
                }
            }
        }

        #endregion
        #endregion
    }
}
