using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using PRIBEVAN.Storage;
using PRIBEVAN.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace PRIBEVAN.Scenes
{
    /// <summary>
    /// Abstract scene management, custom implementations can change how the scene should load it's dependencies, or when
    /// the scene is done loading.
    /// </summary>
    [ExecuteInEditMode]
    public abstract class AbstractSceneRoot : ManagedBehaviour, ISceneLoadBehaviour, INamed
    {
        /// <summary>
        /// Used to verify that at least, somewhere else, there is a scene with this name. If you create a scene that
        /// has a duplicate scene root name, this will error itself.
        /// </summary>
        [UniquelyNamed(typeof(AbstractSceneRoot), true, UniquelyNamedType.Scene)]
        [SerializeField]
        private string _sceneName;
        
        /// <summary>
        /// Scene Name for this scene component.
        /// </summary>
        public new string Name
        {
            // Name always returns the serialized scene name. The setter is an empty body, so
            // assignments through INamed are discarded.
            get => _sceneName;
            set { }
        }

        /// <summary>
        /// Scene Name for this scene component.
        /// </summary>
        public string SceneName => _sceneName;
        
        /// <summary>
        /// The type of scene this is in relation to the game's Meta Architecture. <see cref="SceneType"/> for more information.
        /// </summary>
        [SerializeField]
        private SceneType _type;
        
        /// <summary>
        /// Does this scene have any load behaviours attached to it?
        /// </summary>
        public bool HasLoadBehaviours => !_loadBehaviours.IsNullOrEmpty();
        
        /// <summary>
        /// Does this scene have any post process behaviours attached to it?
        /// </summary>
        public bool HasPostProcessBehaviours => !_postProcessBehaviours.IsNullOrEmpty();

        [SerializeField] private LoadComplete _onLoadComplete;
        [SerializeField][Scene]
        [FormerlySerializedAs("dependencies")]
        private List<string> SceneDependency;

        [SerializeField][Scene]
        private List<string> SceneAdjacency;

        private List<IPostProcessSceneBehaviour> _postProcessBehaviours;
        private List<ISceneLoadBehaviour> _loadBehaviours;
        
        /// <summary>
        /// A Scene depends on other scene files for certain objects to be loaded. The <see cref="SceneService"/>
        /// ensures this dependencies are loaded before setting the Active Scene.
        /// </summary>
        public IEnumerable<string> Dependencies => SceneDependency;
        
        /// <summary>
        /// The scenes adjacent to this scene.
        /// </summary>
        public IEnumerable<string> Adjacencies => SceneAdjacency;

        /// <summary>
        /// If a scene has no dependencies, it means it can be loaded immediately when its loaded through Unity's API for
        /// loading scenes via the <see cref="SceneService"/>.
        /// </summary>
        public bool HasDependencies => !SceneDependency.IsNullOrEmpty();
        
        /// <summary>
        /// If a scene has no adjacency, it means it does not need to be loaded automatically when the scene is loaded.
        /// </summary>
        public bool HasAdjacencies => !SceneAdjacency.IsNullOrEmpty();
        
        /// <summary>
        /// Allow adding dependencies for the scene at runtime. It's a good practice to call it within the Awake function, 
        /// but before base.awake() so that it's prepare before the OnRegistration is called for this <see cref="AbstractSceneRoot"/>.
        /// </summary>
        /// <param name="sceneName"></param>
        public void AddSceneDependency(string sceneName)
        {
            // AddOrUpdate is used so that the same scene name is not listed twice. This has to run
            // before Start for LoadDependencies to pick the entry up.
            SceneDependency.AddOrUpdate(sceneName);
        }

        protected override void OnAwake()
        {
            base.OnAwake();
            // The behaviour lists are created in OnAwake, so AddBehaviour called before Awake
            // would find the list still null.
            _loadBehaviours = new List<ISceneLoadBehaviour>();
            _postProcessBehaviours = new List<IPostProcessSceneBehaviour>();
        }

        protected override void OnRegister()
        {
            base.OnRegister();
            // The root is registered both by type and by name. Name returns _sceneName, so the
            // name has to be set before registration.
            Game.Register<AbstractSceneRoot>(this);
            Game.RegisterByName<AbstractSceneRoot>(this);

        }

        /// <summary>
        /// Add Scene Behaviours to your Scene Root. These behaviours implement an interface for <see cref="ISceneLoadBehaviour"/>
        /// that run often when the scene is being/has loaded.
        /// </summary>
        /// <param name="behaviour">The scene load behaviour that executes logic upon scene load.</param>
        public void AddBehaviour(ISceneLoadBehaviour behaviour)
        {
            _loadBehaviours.AddOrUpdate(behaviour);
        }

        /// <summary>
        /// Use this to register to be called when this scene is done loading.
        /// </summary>
        /// <param name="callback">An action to execute when this scene has completed loading, you receive this scenes name.</param>
        public void RegisterOnLoadComplete(UnityAction<string> callback)
        {
            if (this._onLoadComplete == null)
            {
                this._onLoadComplete = new LoadComplete();
            }

            // Removing the callback first keeps registration idempotent, so the callback fires
            // only once per completion.
            this._onLoadComplete.RemoveListener(callback);
            this._onLoadComplete.AddListener(callback);
        }
        
        /// <summary>
        /// Use this to prevent your callback from being called.
        /// </summary>
        /// <param name="callback">An action to execute when this scene has completed loading, you receive this scenes name.</param>
        public void DeregisterOnLoadComplete(UnityAction<string> callback)
        {
            this._onLoadComplete.RemoveListener(callback);
        }
        
        /// <summary>
        /// Add Post Processing Behaviours, these only execute within the Unity Editor
        /// </summary>
        /// <param name="behaviour">A post process behaviour</param>
        [Conditional("UNITY_EDITOR")]
        public void AddBehaviour(IPostProcessSceneBehaviour behaviour)
        {
            // The [Conditional] attribute removes calls to this method from builds without
            // UNITY_EDITOR, including the argument expressions at the call site.
            _postProcessBehaviours.AddOrUpdate(behaviour);
        }
        
        protected override void OnStart()
        {
            // Only a root of type GeographicComponent may have a parent. Any other parented root
            // logs an error and does not load its dependencies.
            if (gameObject.transform.parent != null && _type != SceneType.GeographicComponent)
            {
                Log.Error("Scene", "Scene root is not a root game object!", gameObject);
                return;
            }
            // In edit mode, which runs because of [ExecuteInEditMode], the serialized name is only
            // kept in step with the scene file name, and no loading happens.
            if (!Application.isPlaying)
            {
                if (_sceneName != gameObject.scene.name)
                {
                    _sceneName = gameObject.scene.name;
                }
                return;
            }
            
            // A root with no dependencies has nothing to load, so _onLoadComplete is raised at once.
            if (HasDependencies)
            {
                StartCoroutine(LoadDependencies());
            }
            else
            {
                _onLoadComplete?.Invoke(_sceneName);
            }
        }

        protected override void OnReset()
        {
            // An existing name is kept. Only an empty one takes the scene's file name.
            if (string.IsNullOrEmpty(_sceneName))
            {
                _sceneName = gameObject.scene.name;
            }
            // Reset clears both lists, which drops any dependencies and adjacencies set in the
            // inspector.
            SceneAdjacency = new List<string>();
            SceneDependency = new List<string>();
            // The GameObject is renamed after the scene so the root can be identified in the
            // hierarchy.
            gameObject.name = _sceneName;
            Log.ErrorIf("Scene", gameObject.transform.parent != null, "Scene Root Component is not attached to a root object!");
        }

        /// <summary>
        /// Use this by in itself to destroy the existing dependencies.
        /// </summary>
        public void ResetDependencies()
        {
            SceneDependency = new List<string>();
        }
        
        /// <summary>
        /// Load Scenes Asynchronously.
        /// </summary>
        /// <returns>yields</returns>
        public IEnumerator LoadDependencies()
        {
            // The counter goes up by one per frame. At 60 frames per second the limit of 10000
            // frames is roughly 167 seconds before the load is abandoned.
            int timeout = 0;
            while (!Singleton<SceneService>.Instance.IsLoaded)
            {
                if (timeout > 10000)
                {
                    Log.Error("SCENES", "SceneService is not loading! Aborting...");
                    yield break;
                }
                // wait until service is initialized before running these.
                timeout++; 
                yield return null;
            }
            
            yield return RunLoadScenes();
            _onLoadComplete?.Invoke(_sceneName);
        }

        protected virtual Coroutine RunLoadScenes()
        {
            // Without load behaviours the plain loader is used. Otherwise this root is passed in
            // as the ISceneLoadBehaviour, so its OnSceneLoad runs for each scene.
            if (!HasLoadBehaviours)
            {
                return StartCoroutine(SceneService.LoadScenes(Dependencies));
            }
            return StartCoroutine(SceneService.LoadScenesBehaviour(Dependencies, this));
        }
        
        /// <summary>
        /// Will be executed when Scene OnSceneLoad async operation is done at 90% and waiting for scene activation.
        /// </summary>
        /// <param name="scenePath">The scene path.</param>
        /// <returns>yields</returns>
        public IEnumerator OnSceneLoad(string scenePath)
        {
            // Behaviours run one after another in the order they were added. Each one finishes
            // before the next begins.
            foreach (ISceneLoadBehaviour b in _loadBehaviours)
            {
                yield return StartCoroutine(b.OnSceneLoad(scenePath));
            }
        }
    }
}
