/*
 * Base MonoBehaviour for game components: it seals Unity's Awake and Start and routes them to
 * OnAwake and OnStart, registering the component with Game and the MessageManager dispatch groups
 * during Start. It lazily caches references, names and hierarchy path strings. A load flag makes
 * OnGameLoaded run once until PostGameReset clears it. Coroutines started through
 * StartPausableCoroutine only advance while IsCoroutinePaused is false, which Paused and Resumed
 * switch. The Find and Dispatch helpers forward to the Game instance and MessageManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using UnityEngine;
using PRIBEVAN.Events;
using Partner;
using PRIBEVAN.Storage;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using PRIBEVAN.Scenes;

namespace PRIBEVAN
{
    public class ManagedBehaviour : AbstractBehaviour, IManagedBehaviour, IUnique, IManagedCoroutine, IGameReset
    {
        /// <summary>
        /// Multiplied into PausedDeltaTime; at 1.0 it leaves the per-object scale unchanged.
        /// </summary>
        public const Single GlobalTimeScale = 1.0f;

        private GameObject _sceneRoot;

        /// <summary>
        /// Gets the root of the scene that this object exists within.
        /// </summary>
        public GameObject SceneRoot
        {
            get
            {
                // The root is searched for by walking up the parents for an AbstractSceneRoot and
                // is cached once found; when there is none, a warning is logged, null is returned
                // and the search repeats on the next access because nothing was stored.
                if (_sceneRoot == null)
                {
                    if (gameObject == null)
                    {
                        return null;
                    }

                    Component root = gameObject.GetComponentInParent(typeof(AbstractSceneRoot));

                    if (root != null)
                    {
                        _sceneRoot = root.gameObject;
                    }
                    else
                    {
                        Log.Warn("ManagedBehaviour", "GameObject '" + gameObject.name + "' does not have a 'SceneRoot' parent! This is important for scene management.", gameObject);
                    }
                }
                return _sceneRoot;
            }
        }

        /// <summary>
        /// This will make sure that OnAwake is called instead of Awake.
        /// </summary>
        protected sealed override void Awake()
        {
            // Awake is sealed, so subclasses hook in through OnAwake.
            OnAwake();
        }

        /// <summary>
        /// This method will be called instead of Awake.
        /// </summary>
        protected virtual void OnAwake() { }

        /// <summary>
        /// This will make sure that OnStart is called instead of Start.
        /// </summary>
        protected sealed override void Start()
        {
            // Order matters: references and type flags are cached first, then registration with
            // Game and the message groups happens, then the internal and subclass start hooks run,
            // and only after that is GameLoaded delivered.
            CacheVariablesOnStart();
            Register();
            OnStartInternal();
            OnStart();

            // A component that starts after the game has loaded, or after ServiceManager finished
            // its pulse, gets the load notification here; the IsLoaded guard keeps it from running
            // twice.
            if (this.IsGameLoaded || ServiceManager.Instance.FinishedPulse)
            {
                GameLoaded();
            }
        }

        protected override void OnStartInternal()
        {
        }

        /// <summary>
        /// This method will be called instead of Start.
        /// </summary>
        protected virtual void OnStart()
        {
        }

        /// <summary>
        /// Single entrance point for component registration.
        /// </summary>
        protected void Register()
        {
            Game.Register(this, false);

            // Every component joins its own GameObject's dispatch group.
            UnmanagedSingleton<MessageManager>.Instance.AddToDispatchGroup(gameObject);

            // Tagged objects also join a group named after the tag; the default "Untagged" gets no
            // group of its own.
            if (!String.IsNullOrEmpty(Tag) && Tag != "Untagged")
            {
                UnmanagedSingleton<MessageManager>.Instance.AddDispatchGroup(Tag, gameObject);
            }

            OnRegister();
        }

        /// <summary>
        /// Register
        /// </summary>
        protected virtual void OnRegister()
        {
            Game.Register(this, false);
        }

        public sealed override void Copied()
        {
            // On copy, the persistent ID is always replaced with a new GUID, whatever it held
            // before.
            if (this is ISerialisable)
            {
                (this as ISerialisable).PersistantInstanceID = Serialisable.NewGUID(this as ISerialisable, this);
            }

            OnCopied();
        }

        protected virtual void OnCopied()
        {
        }

        public sealed override void Selected()
        {
            if (this is ISerialisable)
            {
                ISerialisable serialiser = (this as ISerialisable);

                // Selection only assigns an ID when the current one is not a valid GUID, so an
                // existing ID stays the same.
                if (!Serialisable.IsGUID(serialiser.PersistantInstanceID))
                {
                    serialiser.PersistantInstanceID = Serialisable.NewGUID(serialiser, this);
                }
            }

            OnSelected();
        }

        protected virtual void OnSelected()
        {
        }

        protected virtual Boolean IsGameLoaded
        {
            get
            {
                // False when no Game instance exists, so Game.Instance is not read in that case.
                return Game.HasInstance(false) && Game.Instance.IsLoaded;
            }
        }
        /// <summary>
        /// Set only by GameLoaded and cleared by PostGameReset; the setter is private.
        /// </summary>
        public virtual Boolean IsLoaded { get; private set; }

        public sealed override void GameLoaded()
        {
            // Guards against a second notification, for example from Start and from another
            // caller.
            if (IsLoaded)
            {
                return;
            }

            OnGameLoaded();
            // Set after OnGameLoaded returns, so if OnGameLoaded throws, the flag stays false and
            // a later call runs it again.
            IsLoaded = true;
        }

        protected virtual void OnGameLoaded()
        {
        }

        /// <summary>
        /// Called when reverted to defaults from editor.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        void Reset()
        {
        }

        /// <summary>
        /// Conditional("UNITY_EDITOR") drops calls to these methods when the symbol is not defined;
        /// the method bodies still compile.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        protected virtual void Refresh()
        {
        }

        [Conditional("UNITY_EDITOR")]
        protected virtual void OnReset()
        {
        }

        [ContextMenu("Get Name")]
        internal void GetName()
        {
            // Copies the INamed Name to the clipboard when the type was flagged as named in
            // CacheVariablesOnStart, and the GameObject name otherwise.
            GUIUtility.systemCopyBuffer = (_isNamed == true ? ((INamed)this).Name : name);
        }
        [ContextMenu("Get Instance ID")]
        internal void GetID()
        {
            GUIUtility.systemCopyBuffer = (GetInstanceID().ToString());
        }
        [ContextMenu("Get Persistant ID")]
        internal void GetGUID()
        {
            IPersistant p = this as IPersistant;
            // Components that are not IPersistant copy nothing.
            if (p == null) return;

            GUIUtility.systemCopyBuffer = (p.PersistantInstanceID.ToString());
        }

        /// <summary>
        /// Caches the game object, transform, and attributes of this managed behaviour.
        /// </summary>
        protected void CacheVariablesOnStart()
        {
            // Runs first in Start, so the cached GameObject, Transform and type name are set
            // before registration and the hooks use them.
            GameObject = gameObject;
            Transform = transform;

            Type myType = GetType();
            _typeName = myType.ToString();
            _isComparable = (myType as IComparer) != null;
            _isNamed = (myType as INamed) != null;

            Log.ErrorIf("TEST", _isNamed, "TYPE: " + _typeName + " IS NAMED!", gameObject);
        }

        [NonSerialized]
        private String _tag;
        public String Tag
        {
            get
            {
                // Unity's tag is read once and kept, and an empty cached value causes a re-read;
                // the setter writes both the cache and Unity's tag.
                if (String.IsNullOrEmpty(_tag))
                {
                    _tag = tag;
                }
                return _tag;
            }
            set
            {
                _tag = value;
                tag = value;
            }
        }

        [NonSerialized]
        private String _typeName;
        public String TypeName
        {
            get
            {
                if (!String.IsNullOrEmpty(_typeName))
                {
                    return _typeName;
                }

                _typeName = GetType().ToString();
                return _typeName;
            }
        }

        [NonSerialized]
        private GameObject _gameObject;
        public GameObject GameObject
        {
            get
            {
                // Filled lazily on first access in case this is read before Start sets it.
                if (_gameObject == null)
                {
                    _gameObject = gameObject;
                }
                return _gameObject;
            }
            private set
            {
                _gameObject = value;
            }
        }

        [NonSerialized]
        private Transform _transform;
        public Transform Transform
        {
            get
            {
                if (_transform == null)
                {
                    _transform = transform;
                }
                return _transform;
            }
            private set
            {
                _transform = value;
            }
        }

        [NonSerialized]
        private RectTransform _rectTransform;
        public RectTransform RectTransform
        {
            get
            {
                if (_rectTransform == null)
                {
                    // Null for objects whose transform is not a RectTransform; because null is not
                    // kept, the cast repeats on each access.
                    _rectTransform = transform as RectTransform;
                }
                return _rectTransform;
            }
            private set
            {
                _rectTransform = value;
            }
        }

        [NonSerialized]
        private String _gameObjectName;
        public virtual String GameObjectName
        {
            get
            {
                // Unity's name is cached on first read; renames made directly through name are not
                // seen afterwards, while the setter updates both.
                if (String.IsNullOrEmpty(_gameObjectName))
                {
                    _gameObjectName = name;
                }
                return _gameObjectName;
            }
            set
            {
                _gameObjectName = value;
                name = value;
            }
        }

        /// <summary>
        /// The entire path of this object from its scene root to this managed behaviour component.
        /// </summary>
        private String _componentPath;
        public String ComponentPath
        {
            get
            {
                if (!String.IsNullOrEmpty(_componentPath))
                {
                    return _componentPath;
                }

                // The string is built right to left and climbs to the top of the hierarchy, not
                // just to SceneRoot. For type Game.Door on object Door under Root/Level:
                // "/Door/Game.Door", then "/Level/Door/Game.Door", then
                // "/Root/Level/Door/Game.Door". The result is cached, so reparenting later does
                // not change it.
                Transform t = gameObject.transform;
                StringBuilder pathStringBuilder = new StringBuilder(TypeName);
                pathStringBuilder.Insert(0, '/');
                pathStringBuilder.Insert(0, t.name);
                pathStringBuilder.Insert(0, '/');

                while (t.parent != null)
                {
                    t = t.parent;
                    pathStringBuilder.Insert(0, t.name);
                    pathStringBuilder.Insert(0, '/');
                }

                _componentPath = pathStringBuilder.ToString();
                return _componentPath;
            }
        }

        private String _path;
        /// <summary>
        /// The entire path of this object from its scene root.
        /// </summary>
        public String Path
        {
            get
            {
                if (!String.IsNullOrEmpty(_path))
                {
                    return _path;
                }

                Transform t = gameObject.transform;
                // Same walk without the type segment, for example "/Root/Level/Door", and likewise
                // cached after the first build.
                StringBuilder pathStringBuilder = new StringBuilder(t.name);
                pathStringBuilder.Insert(0, '/');

                while (t.parent != null)
                {
                    t = t.parent;
                    pathStringBuilder.Insert(0, t.name);
                    pathStringBuilder.Insert(0, '/');
                }

                _path = pathStringBuilder.ToString();
                return _path;
            }
        }

        /// <summary>
        /// Per-object multiplier applied in PausedDeltaTime.
        /// </summary>
        private Single _timeScale = ManagedBehaviour.GlobalTimeScale;

        public Boolean IsCoroutineActive { get; protected set; }

        public Boolean IsCoroutinePaused { get; protected set; }

        /// <summary>
        /// Only checked while paused: a pausable coroutine that is stopped ends at its next paused
        /// frame.
        /// </summary>
        public Boolean IsCoroutineStopped { get; protected set; }

        protected Single PausedDeltaTime
        {
            get
            {
                if (IsCoroutinePaused)
                {
                    return 0;
                }
                // Time.deltaTime × max(0, _timeScale × GlobalTimeScale); with deltaTime 0.02 and
                // scale 1 this is 0.02, and a negative scale is clamped to 0 so waits never count
                // upward.
                return (Time.deltaTime * Mathf.Max(0f, _timeScale * ManagedBehaviour.GlobalTimeScale));
            }
        }

        private Boolean _isComparable;
        public Boolean IsComparable { get { return _isComparable; } }

        private Boolean _isNamed;
        public Boolean IsNamed { get { return _isNamed; } }

        #region IManagedBehaviour Interface

        public sealed override void Paused()
        {
            // Pausable coroutines are paused before the subclass hook runs.
            PauseCoroutine();
            OnPaused();
        }

        public sealed override void Resumed()
        {
            // Pausable coroutines are resumed before the subclass hook runs.
            ResumeCoroutine();
            OnResumed();
        }

        protected virtual void OnPaused()
        {
        }

        protected virtual void OnResumed()
        {
        }

        public virtual void PreGameReset()
        {
        }

        public virtual void PostGameReset()
        {
            // Clearing the flag lets the next GameLoaded run OnGameLoaded again after a reset.
            IsLoaded = false;
        }

        private Boolean _wasCoroutinePaused;
        public virtual void PauseCoroutine()
        {
            // Records the state from before the first pause; a second call before ResumeCoroutine
            // records nothing, so one ResumeCoroutine restores the unpaused state.
            if (!IsCoroutinePaused)
            {
                _wasCoroutinePaused = IsCoroutinePaused;
                IsCoroutinePaused = true;
            }
        }

        public virtual void ResumeCoroutine()
        {
            if (IsCoroutinePaused)
            {
                IsCoroutinePaused = _wasCoroutinePaused;
            }
        }

        #endregion IManagedBehaviour Interface

        #region IManagedCoroutine Interface

        /// <param name="coroutine"></param>
        public Coroutine StartPausableCoroutine(IEnumerator coroutine)
        {
            // Wraps the routine so it only advances while not paused; routines started with plain
            // StartCoroutine ignore the pause state.
            return StartCoroutine(PausableCoroutine(coroutine));
        }

        /// <param name="seconds"></param>
        public Coroutine PauseForSeconds(Single seconds)
        {
            // Counts down with scaled, pause-aware time, so paused frames do not reduce the wait.
            return StartPausableCoroutine(DoWaitForSeconds(seconds));
        }

        /// <param name="seconds"></param>
        public Coroutine WaitForSeconds(Single seconds, Func<Boolean> breakOut = null)
        {
            // Counts down with raw Time.deltaTime and ignores pausing; breakOut is checked every
            // frame.
            return StartCoroutine(DoWaitForSecondsInternal(seconds, breakOut));
        }

        /// <param name="seconds"></param>
        public Coroutine AfterSeconds(Single seconds, Action callback, Func<Boolean> breakOut = null)
        {
            // The callback also runs when breakOut ends the wait early.
            return StartCoroutine(DoWaitForSecondsInternal(seconds, breakOut, callback));
        }

        /// <param name="seconds"></param>
        private IEnumerator DoWaitForSeconds(Single seconds)
        {
            while (seconds > 0)
            {
                // With seconds = 1 and a steady 0.02 delta this finishes after 50 frames; a value
                // of 0 or less ends at once without yielding.
                seconds -= PausedDeltaTime;
                yield return null;
            }
        }

        /// <param name="seconds"></param>
        private static IEnumerator DoWaitForSecondsInternal(Single seconds, Func<Boolean> breakOut, Action callback = null)
        {
            while (seconds > 0)
            {
                // breakOut is checked after subtracting but before yielding, so it can end the
                // wait on the first call without any yield.
                seconds -= Time.deltaTime;

                if (breakOut != null && breakOut())
                {
                    break;
                }

                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <param name="coroutine"></param>
        /// <returns></returns>
        private IEnumerator PausableCoroutine(IEnumerator coroutine)
        {
            while (true)
            {
                // While paused, the inner routine is not advanced; only a stop request made during
                // the pause ends it.
                while (IsCoroutinePaused)
                {
                    if (IsCoroutineStopped)
                    {
                        yield break;
                    }
                    yield return null;
                }

                // Each unpaused frame advances the inner routine one step and passes its yielded
                // value through to Unity, so yield instructions such as WaitForSeconds still take
                // effect.
                if (coroutine.MoveNext())
                {
                    yield return coroutine.Current;
                }
                else
                {
                    yield break;
                }
            }
        }

        #endregion IManagedCoroutine Interface

        /// <summary>
        /// Wraps Debug.Log (and UnityEnginge.Debug) in a conditional so we can switch this off in final build.
        /// </summary>
        [Conditional("DEBUG")]
        public void Info(String category, String message)
        {
        }

        /// <summary>
        /// Wraps Debug.Log (and UnityEnginge.Debug) in a conditional so we can switch this off in final build.
        /// </summary>
        [Conditional("DEBUG")]
        public void Warn(String category, String message)
        {
            Log.Warn(category, message);
        }

        /// <summary>
        /// Wraps Debug.Log (and UnityEnginge.Debug) in a conditional so we can switch this off in final build.
        /// </summary>
        [Conditional("DEBUG")]
        public void Error(String category, String message)
        {
            Log.Error(category, message);
        }

        /// <summary>
        /// Find all instances of <see cref="T"/> within the same scene as this MB.
        /// </summary>
        /// <typeparam name="T">The type of <see cref="Component"/> to search for.</typeparam>
        /// <param name="includeDisabled">Include disabled components in the search.</param>
        /// <returns>Found components.</returns>
        public T[] GetComponentInScene<T>(Boolean includeDisabled = false) where T : Component
        {
            // Searches below SceneRoot, so the component needs an AbstractSceneRoot ancestor; both
            // scene search methods return the same result.
            return SceneRoot.GetComponentsInChildren<T>(includeDisabled);
        }

        /// <summary>
        /// Find all instances of <see cref="T"/> within the same scene as this MB.
        /// </summary>
        /// <typeparam name="T">The type of <see cref="Component"/> to search for.</typeparam>
        /// <param name="includeDisabled">Include disabled components in the search.</param>
        /// <returns>Found components.</returns>
        public T[] GetComponentsInScene<T>(Boolean includeDisabled = false) where T : Component
        {
            return SceneRoot.GetComponentsInChildren<T>(includeDisabled);
        }

        public virtual T FindObject<T>() where T : class
        {
            // Each Find helper returns default (null) when no Game instance exists instead of
            // reading Game.Instance.
            if (!Game.HasInstance())
                return default(T);

            return Game.Instance.FindObject<T>();
        }

        public virtual T FindObjectMatch<T>(Predicate<T> predicate) where T : class
        {
            if (!Game.HasInstance())
                return default(T);

            return Game.Instance.FindObjectMatch(predicate);
        }

        public virtual T[] FindObjects<T>() where T : class
        {
            // Returns null rather than an empty array when there is no Game.
            if (!Game.HasInstance())
                return null;

            return Game.Instance.FindObjects<T>().ToArray();
        }

        public virtual T FindByName<T>(String name) where T : class, INamed
        {
            if (!Game.HasInstance())
                return default(T);

            return Game.Instance.FindByName<T>(name);
        }

        public virtual T FindByCategory<T>(String category) where T : class, ICategory
        {
            if (!Game.HasInstance())
                return default(T);

            return Game.Instance.FindByCategory<T>(category);
        }

        public virtual T FindByInstanceID<T>(IUnique uid) where T : class, IUnique
        {
            if (!Game.HasInstance())
                return default(T);

            return Game.Instance.FindByInstanceID<T>(uid);
        }

        public virtual T FindByInstanceID<T>(Int32 instanceID) where T : UnityEngine.Object
        {
            if (!Game.HasInstance())
                return default(T);

            return Game.Instance.FindByInstanceID<T>(instanceID);
        }

        #region IMessageDispatcher

        public void Dispatch<TMessage>(String groupName, params object[] args) where TMessage : class, IMessageDispatcher, new()
        {
            MessageManager.DispatchStatic<TMessage>(groupName, args);
        }

        public void Dispatch<TMessage>(GameObject gameObject, params object[] args) where TMessage : class, IMessageDispatcher, new()
        {
            // The single-object form wraps the GameObject in a one-element array and uses the
            // collection overload.
            Dispatch<TMessage>(new GameObject[] { gameObject }, args);
        }

        public void Dispatch<TMessage>(IEnumerable<GameObject> gameObjects, params object[] args) where TMessage : class, IMessageDispatcher, new()
        {
            IMessageDispatcher dispatcher = MessageManager.GetDispatcherStatic<TMessage>();

            // When MessageManager has no dispatcher for TMessage, nothing is sent.
            if (dispatcher != null)
            {
                dispatcher.Dispatch(gameObjects, args);
            }
        }

        public void Broadcast<TMessage>(params object[] args) where TMessage : class, IMessageDispatcher, new()
        {
            MessageManager.BroadcastStatic<TMessage>(args);
        }

        protected void AddToDispatchGroup(String parentGroupName, String groupName)
        {
            // Adds this GameObject as a child group named groupName under the MessageManager group
            // parentGroupName.
            UnmanagedSingleton<MessageManager>.Instance[parentGroupName].AddDispatchGroup(groupName, gameObject);
        }

        #endregion IMessageDispatcher

        /// <summary>
        /// Explicit IUnique implementation that returns Unity's instance ID.
        /// </summary>
        int IUnique.GetInstanceID()
        {
            return base.GetInstanceID();
        }
    }
}
