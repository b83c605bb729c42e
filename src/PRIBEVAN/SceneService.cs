/*
 * Tracks which scenes are loaded or loading, and drives Unity's scene loading and unloading
 * through coroutines started on the service instance. Scene names are normalised with
 * SceneAttribute helpers, and the absolute path with extension is the key in two static lists: one
 * of every scene marked loaded and one of scenes still loading. A path enters both lists when its
 * load starts and leaves the loading list when the load ends. IsLoaded stays false until that list
 * and the pending post-load counter are both empty, and Setup clears the waking flag only once
 * initial loads have finished.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIBEVAN.Scenes;
using PRIBEVAN.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace PRIBEVAN
{
    public class SceneService : Service<SceneService>
    {
        /// <summary>
        /// Holds absolute paths marked loaded. An entry is added as soon as a load starts, so this
        /// list also covers scenes still loading. It can drift from SceneManager, which
        /// MarkAllInvalidScenesAsUnloaded reconciles.
        /// </summary>
        private static List<string>     _loadedScenes;
        private static List<string>     _currentlyLoadingScenes;
        
        /// <summary>
        /// Progress of LoadScenesBehaviour from 0 to 100, set just before each new scene's load
        /// begins. With four scenes, the second sets 50 and the last sets 100 before it has loaded.
        /// </summary>
        public static  float            CurrentPercentage;
        
        /// <summary>
        /// Counts LoadScenesBehaviour runs whose all-scenes behaviour has not finished yet.
        /// </summary>
        private static int              PostLoadingCallbacksWaiting;
        
        private static OnSceneLoaded    _onSceneLoaded;
        private static UnityEvent       _onAllScenesLoaded;
        
        private static List<string> LoadedScenes
        {
            get
            {
                if (_loadedScenes == null)
                {
                    _loadedScenes = new List<string>();
                }
                return _loadedScenes;
            }
            set { _loadedScenes = value; }
        }
        private static List<string> CurrentlyLoadingScenes
        {
            get
            {
                if (_currentlyLoadingScenes == null)
                {
                    _currentlyLoadingScenes = new List<string>();
                }
                return _currentlyLoadingScenes;
            }
            set { _currentlyLoadingScenes = value; }
        }

        public override bool    IsLoaded
        {
            get
            {
                // All four must hold: an instance exists (HasInstance is called with false), it is
                // set up, nothing is loading, and no post-load behaviour is pending.
                return HasInstance(false) && Instance.IsSetup()
                                          && CurrentlyLoadingScenes.Count == 0
                                          && PostLoadingCallbacksWaiting == 0;
            }
        }

        /// <summary>
        /// Answers from the bookkeeping list rather than SceneManager, so a scene whose load has
        /// only started already counts.
        /// </summary>
        public static bool IsSceneLoaded(string scenePath)
        {
            string absoluteScenePath = SceneAttribute.GetAssetPathWithExtension(scenePath);
            return LoadedScenes.Contains(absoluteScenePath);
        }

        public static string ActiveSceneInEditorPath
        {
            get
            {
                return SceneManager.GetActiveScene().path;
            }
        }

        
        protected override void OnReset()
        {
            LoadedScenes            = new List<string>();
            CurrentlyLoadingScenes  = new List<string>();
        }    
        
        /// <summary>
        /// Records scenes already open at start, such as the launch scene, so later load requests
        /// for them are skipped.
        /// </summary>
        protected override void OnStart()
        {
            var sceneCount = SceneManager.sceneCount;
            if (sceneCount != 0)
            {
                for (var i = 0; i < sceneCount; i++)
                {
                    var scene               = SceneManager.GetSceneAt(i);
                    var absoluteScenePath   = SceneAttribute.GetAssetPathWithExtension(scene.path);
                    LoadedScenes.Add(absoluteScenePath);
                }
            }
        }

        /// <summary>
        /// Waits two seconds, then waits frame by frame until no scene is loading, and only then
        /// clears the waking flag that the load and unload coroutines check.
        /// </summary>
        public override IEnumerator Setup()
        {
            yield return new WaitForSeconds(2.0f);
            
            while (CurrentlyLoadingScenes.Count != 0)
            {
                yield return null;
            }

            _isWaking = false;
        }

        /// <summary>
        /// Must later be paired with MarkSceneAsLoaded or MarkSceneAsUnloaded, or IsLoaded never
        /// becomes true. No duplicate check is done, so callers test IsSceneLoaded first.
        /// </summary>
        public static void MarkSceneForLoad(string scenePath)
        {
            LoadedScenes.Add(scenePath);
            CurrentlyLoadingScenes.Add(scenePath);
        }

        /// <summary>
        /// The path stays in LoadedScenes; only its in-progress mark is dropped.
        /// </summary>
        public static void MarkSceneAsLoaded(string scenePath)
        {
            if (CurrentlyLoadingScenes.Contains(scenePath))
            {
                CurrentlyLoadingScenes.Remove(scenePath);
            }
        }

        public static void MarkSceneAsUnloaded(string scenePath)
        {
            if (LoadedScenes.Contains(scenePath))
            {
                LoadedScenes.Remove(scenePath);
            }
            if (CurrentlyLoadingScenes.Contains(scenePath))
            {
                CurrentlyLoadingScenes.Remove(scenePath);
            }
        }
        protected override void OnSetup()
        {
            
        }

        public static string[] GetActiveSceneNames()
        {
            return SceneManager.GetAllScenes().Select(scene => scene.name).ToArray();
        }

        public static bool HasLoadedScene(string nameEndingWith)
        {
            var scene = GetScene(nameEndingWith);
            return scene.IsValid() || scene.isLoaded;
        }

        /// <summary>
        /// With logError set, each failed check logs its own error listing the open scenes. The
        /// scene is returned either way, so callers still test IsValid and isLoaded.
        /// </summary>
        public static Scene GetLoadedScene(string nameEndingWith, bool logError = true)
        {
            var scene = GetScene(nameEndingWith);
            Log.ErrorIf("Scene", logError && !scene.IsValid(),
                $"No scene matches '{nameEndingWith}' exists. Loaded scenes are: {string.Join(", ", GetActiveSceneNames())}");
            Log.ErrorIf("Scene", logError && !scene.isLoaded,
                $"No scene loaded matching: '{nameEndingWith}'. Loaded scenes are: {string.Join(", ", GetActiveSceneNames())}");
            return scene;
        }

        /// <summary>
        /// Tries three name forms in turn (absolute path with extension, relative path without it,
        /// then the raw name) and stops at the first match that is valid and loaded. If none match,
        /// the last lookup's result is returned, which may be invalid.
        /// </summary>
        private static Scene GetScene(string nameEndingWith)
        {
            var scene = SceneManager.GetSceneByName(SceneAttribute.GetAssetPathWithExtension(nameEndingWith));
            if (!scene.IsValid() || !scene.isLoaded)
            {
                scene = SceneManager.GetSceneByName(SceneAttribute.GetRelativePathWithoutExtension(nameEndingWith));
                if (!scene.IsValid() || !scene.isLoaded)
                {
                    scene = SceneManager.GetSceneByName(SceneAttribute.ConvertToRawName(nameEndingWith));
                }
            }
            return scene;
        }
        
        /// <summary>
        /// Checks the bookkeeping first, and warns and stops if the scene is not recorded. A scene
        /// opened outside this service is therefore left alone unless OnStart recorded it.
        /// </summary>
        public static IEnumerator UnloadScene(string sceneToUnload, System.Action<string> onSceneUnloadCallback = null, bool markAsUnloaded = true)
        {
            // While waking, this yields a single frame; it does not wait for waking to end.
            if (Instance.IsWaking())
            {
                yield return null;
            }
            yield return 0;
            var absoluteScenePath   = SceneAttribute.GetAssetPathWithExtension(sceneToUnload);
            var relativeScenePath   = SceneAttribute.GetRelativePathWithoutExtension(sceneToUnload);

            if (!IsSceneLoaded(absoluteScenePath))
            {
                Log.Warn("Scene", $"Scene dependency '{absoluteScenePath}' is not loaded, skipping...", Instance.gameObject);
                yield break;
            }
            
            var scene = GetLoadedScene(relativeScenePath);
            if (scene.IsValid() && scene.isLoaded)
            {
                // Unloads by build index, and the coroutine resumes when the async operation
                // finishes.
                yield return SceneManager.UnloadSceneAsync(scene.buildIndex);
                // Passing false leaves the path recorded as loaded.
                if (markAsUnloaded)
                {
                    MarkSceneAsUnloaded(absoluteScenePath);
                }
                // The callback receives the argument as passed, not the normalised path.
                onSceneUnloadCallback?.Invoke(sceneToUnload);
            }
            // Runs even when a recorded scene was not found in SceneManager.
            yield return Resources.UnloadUnusedAssets();
        }
        
        /// <summary>
        /// Drops, without logging, bookkeeping entries whose scene SceneManager cannot resolve.
        /// </summary>
        public static void MarkAllInvalidScenesAsUnloaded()
        {
            for (var i = 0; i < _loadedScenes.Count; i++)
            {
                var scene   = GetLoadedScene(_loadedScenes[i], false);
                if (!scene.IsValid())
                {
                    MarkSceneAsUnloaded(_loadedScenes[i]);
                    // We want to check this index again (as it's new).
                    i--;
                }
            }
        }

        /// <summary>
        /// Repeats UnloadScene's steps for each scene in turn, always updating the bookkeeping,
        /// then runs one UnloadUnusedAssets pass after all of them.
        /// </summary>
        public static IEnumerator UnloadScenes(IEnumerable<string> scenesToUnload, System.Action<string> onSceneUnloadCallback = null)
        {
            if (Instance.IsWaking())
            {
                yield return null;
            }
            yield return 0;
            
            foreach (var scene in scenesToUnload)
            {
                var absoluteScenePath   = SceneAttribute.GetAssetPathWithExtension(scene);
                var relativeScenePath   = SceneAttribute.GetRelativePathWithoutExtension(scene);
                if (!IsSceneLoaded(absoluteScenePath))
                {
                    Log.Warn("Scene", $"Scene dependency '{absoluteScenePath}' is not loaded, skipping...", Instance.gameObject);
                    continue;
                }
                Scene sceneInstance = GetLoadedScene(relativeScenePath);
                if (sceneInstance.IsValid() && sceneInstance.isLoaded)
                {
                    yield return SceneManager.UnloadSceneAsync(sceneInstance.buildIndex);
                    MarkSceneAsUnloaded(absoluteScenePath);
                    onSceneUnloadCallback?.Invoke(scene);
                }
            }
            yield return Resources.UnloadUnusedAssets();
        }
        /// <summary>
        /// Loads scenes one after another and runs the per-scene behaviour for each one, then the
        /// all-scenes behaviour. The sequence is enumerated twice, once to count and once to
        /// iterate, so it must yield the same items both times.
        /// </summary>
        public static IEnumerator LoadScenesBehaviour(IEnumerable<string> scenesToLoad
            , ISceneLoadBehaviour onSceneLoadCoroutineBehaviour
            , ISceneLoadAllBehaviour onSceneLoadAllCoroutineBehaviour = null
            , LoadSceneMode mode = LoadSceneMode.Additive)
        {
            if (Instance.IsWaking())
            {
                yield return null;
            }
            if (onSceneLoadAllCoroutineBehaviour != null)
            {
                // Raised before any loading so IsLoaded stays false until the all-scenes behaviour
                // has run.
                PostLoadingCallbacksWaiting++;
            }
            int index           = 0;
			var scenesToLoadCount = scenesToLoad.ToList().Count;
			foreach (var scene in scenesToLoad)
			{
				index++;
				var absoluteScenePath   = SceneAttribute.GetAssetPathWithExtension(scene);
				var relativeScenePath   = SceneAttribute.GetRelativePathWithoutExtension(scene);
                // Just execute the sequence if it is already loaded.
                if (IsSceneLoaded(absoluteScenePath))
                {
                    // A scene already recorded still gets its behaviour, but it is not loaded
                    // again and does not update the progress.
                    if (onSceneLoadCoroutineBehaviour != null)
                    {
                        yield return Instance.StartCoroutine(onSceneLoadCoroutineBehaviour.OnSceneLoad(scene));
                    }
                    continue;
                }
                // Marked before the load starts so another coroutine checking IsSceneLoaded in the
                // meantime does not load it again.
                MarkSceneForLoad(absoluteScenePath);
                yield return 0;
				CurrentPercentage = (float)index / scenesToLoadCount * 100f;
                yield return SceneManager.LoadSceneAsync(relativeScenePath, mode);
                if (onSceneLoadCoroutineBehaviour != null)
                {
                    yield return Instance.StartCoroutine(onSceneLoadCoroutineBehaviour.OnSceneLoad(scene));
                }
                // Cleared only after the per-scene behaviour, so IsLoaded stays false while that
                // behaviour runs.
                MarkSceneAsLoaded(absoluteScenePath);
			}

            if (onSceneLoadAllCoroutineBehaviour != null)
            {
                // Yielding the enumerator itself runs it as a nested coroutine inside this one.
                yield return onSceneLoadAllCoroutineBehaviour.OnSceneLoadAll();
            }

            if (onSceneLoadAllCoroutineBehaviour != null)
            {
                PostLoadingCallbacksWaiting--;
            }
        }

        /// <summary>
        /// Loads scenes from a path. The <paramref name="onLoadedAll"/> is fired only once, one the latest scene has been loaded.
        /// </summary>
        public static IEnumerator LoadScenes(IEnumerable<string> scenes, UnityAction<string> onLoad = null,
            UnityAction onLoadedAll = null, LoadSceneMode mode = LoadSceneMode.Additive)
        {
            if (Instance.IsWaking())
            {
                yield return null;
            }
            foreach (var scene in scenes)
            {
                // Each scene waits for the previous load to finish, so loads within one call never
                // overlap.
                yield return Instance.StartCoroutine(LoadScene(scene, onLoad, mode));
            }

            if (onLoadedAll != null)
            {
                // The listener is removed before it is added, so repeated calls invoke it only
                // once; it is removed again after the invoke, so it does not run for later calls.
                _onAllScenesLoaded      = _onAllScenesLoaded           ?? new UnityEvent();
                _onAllScenesLoaded.RemoveListener(onLoadedAll);
                _onAllScenesLoaded.AddListener(onLoadedAll);
                _onAllScenesLoaded.Invoke();
                _onAllScenesLoaded.RemoveListener(onLoadedAll);
            }
        }

        /// <summary>
        /// Returns at once, without calling onLoaded, if SceneManager already has the scene or the
        /// bookkeeping already records it.
        /// </summary>
        public static IEnumerator LoadScene(string scene, UnityAction<string> onLoaded = null, LoadSceneMode mode = LoadSceneMode.Additive)
        {
            if (HasLoadedScene(scene))
            {
                yield break;
            }
            if (Instance.IsWaking())
            {
                yield return null;
            }
            
            var absoluteScenePath   = SceneAttribute.GetAssetPathWithExtension(scene);
            var relativeScenePath   = SceneAttribute.GetRelativePathWithoutExtension(scene);
            if (IsSceneLoaded(absoluteScenePath))
            {
                yield break;
            }
            MarkSceneForLoad(absoluteScenePath);
            
            yield return 0;
            var task = SceneManager.LoadSceneAsync(relativeScenePath, mode);

            // Polls once per frame until the async load reports that it is done.
            while (!task.isDone)
            {
                yield return null;
            }
            MarkSceneAsLoaded(absoluteScenePath);
            if (onLoaded != null)
            {
                // The shared event is created on first use. The listener is added just for this
                // invoke and removed right after, so it runs once with the scene argument as
                // passed.
                _onSceneLoaded = _onSceneLoaded ?? new OnSceneLoaded();
                _onSceneLoaded.RemoveListener(onLoaded);
                _onSceneLoaded.AddListener(onLoaded);
                _onSceneLoaded.Invoke(scene);
                _onSceneLoaded.RemoveListener(onLoaded);
            }
        }

        public static string SceneListToString()
        {
            return "Scene list: " + string.Join(", ", LoadedScenes.ToArray());
        }

        private class OnSceneLoaded : UnityEvent<string> {}
    }
}
