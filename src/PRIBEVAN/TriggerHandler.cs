/*
 * Trigger-volume component. Enter and exit events are filtered by tag and by an optional
 * global-property condition. Objects inside are tracked by instance ID when _trackingObjects is
 * set, and the enter, stay and exit command lists run, with the object passed to commands that
 * implement ITriggerCommand. Events that arrive before the game is loaded are buffered and
 * replayed in OnGameLoaded, and stay commands run every Update once Game.IsReady. The component
 * can also act as a trigger command itself by delegating to its first enter command.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIBEVAN.Commands;
using PRIBEVAN.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace PRIBEVAN
{
    public class TriggerHandler : ManagedBehaviour, ICopied, IEventSystemHandler, IHandler, ITriggerCommand, IRunWithObject
    {
        /// <summary>
        /// None turns the condition off. Any other operator makes OnAwake build _conditional from
        /// _conditionName and _is.
        /// </summary>
        [SerializeField, Space]
        private ConditionalOperator _condition;

        [SerializeField, MenuMethod("Refresh"), GlobalProperty]
        private String _conditionName;

        [SerializeField] public PropertyChangedEvent PropertyChanged;
        [SerializeField] private GamePropertyConditionalValue _is;

        /// <summary>
        /// Null when _condition is None, and ConditionsPass then lets every event through.
        /// </summary>
        private GamePropertyCondition _conditional;

        [SerializeField, Space]
        private List<CommandBehaviour> _onEnterCommands;

        [SerializeField]
        private List<CommandBehaviour> _onStayCommands;

        [SerializeField]
        private List<CommandBehaviour> _onExitCommands;

        public IEnumerable<CommandBehaviour> OnEnterCommands => _onEnterCommands;
        public IEnumerable<CommandBehaviour> OnStayCommands => _onStayCommands;
        public IEnumerable<CommandBehaviour> OnExitCommands => _onExitCommands;

        /// <summary>
        /// When false, _gameObjects stays empty, so stay commands never run and every IsInside
        /// overload logs an error and returns false.
        /// </summary>
        [SerializeField]
        protected bool _trackingObjects;
        
        /// <summary>
        /// Key into the TriggerSettings type list used by GetSetting; FormerlySerializedAs keeps
        /// data saved under the old field name.
        /// </summary>
        [SerializeField, Trigger, FormerlySerializedAs("_triggerType")]
        protected String _type;

        /// <summary>
        /// An empty value or "Untagged" makes OnAwake disable the component; Setup fills in
        /// "Player" when this is empty.
        /// </summary>
        [SerializeField, Tag]
        protected String _onTag;

        [SerializeField, Layer]
        protected String _onLayer;

        [SerializeField]
        protected Collider _collider;

        [SerializeField]
        private Color _color;

        [SerializeField, HideInInspector]
        private float _size;

        /// <summary>
        /// Keyed by GetInstanceID, so one entry per object however many of its colliders enter;
        /// created in OnAwake, so it is null before that.
        /// </summary>
        protected WeakDictionary<int, GameObject> _gameObjects;

        /// <summary>
        /// Enter and exit events that arrive before the game is loaded are kept here and
        /// replayed in order in OnGameLoaded.
        /// </summary>
        private List<Collider> _initialEntrances;
        private List<Collider> _initialExits;

        public UnityAction<GameObject> OnEntered;
        public UnityAction<GameObject> OnExited;

        /// <summary>
        /// Registers with Game so that the loaded callback reaches this trigger.
        /// </summary>
        protected override void OnRegister()
        {
            base.OnRegister();

            Game.Register( this );
        }

        protected override void OnCopied()
        {
            base.OnCopied();
        }

        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public bool HasObjects()
        {
            return _gameObjects.Count > 0;
        }

        /// <summary>
        /// Logs an error when the tag differs or tracking is off, but still returns the lookup
        /// result.
        /// </summary>
        public bool IsInside( GameObject gameObject )
        {
            Log.ErrorIf( "Trigger", gameObject.tag != _onTag, $"Object will never be inside of the trigger, since trigger is tracking the tag '{_onTag}' and the object is tagged as: '{gameObject.tag}", null );
            Log.ErrorIf( "Trigger", !_trackingObjects, "Objects are not being tracked so they will never be inside of the trigger", null );

            return _gameObjects.Contains( gameObject.GetInstanceID() );
        }

        public bool IsInside( Int32 instanceID )
        {
            Log.ErrorIf( "Trigger", !_trackingObjects, "Objects are not being tracked so they will never be inside of the trigger", null );

            return _gameObjects.Contains( instanceID );
        }

        public bool IsInside( IUnique unique )
        {
            Log.ErrorIf( "Trigger", !_trackingObjects, "Objects are not being tracked so they will never be inside of the trigger", null );

            return _gameObjects.Contains( unique.GetInstanceID() );
        }

        /// <summary>
        /// Sphere colliders report their radius. Box colliders report the length of their
        /// world-bounds extents, since sqrMagnitude divided by its square root is the magnitude:
        /// extents (3, 4, 0) give 25 / 5 = 5. Any other collider, or none, gives 1.
        /// </summary>
        public float Size
        {
            get
            {
                var sphere = _collider as SphereCollider;

                if( sphere != null )
                {
                    return sphere.radius;
                }

                var box = _collider as BoxCollider;

                if( box != null )
                {
                    var diagonal = box.bounds.extents.sqrMagnitude;

                    if( diagonal == 0 ) return 0; //avoid divide-by-zero (ex: collider has been destroyed)

                    return diagonal / Mathf.Sqrt( diagonal );
                }

                return 1f;
            }
            // Only a sphere collider with a positive value can be resized; every other case throws
            // NotImplementedException.
            set
            {
                var sphere = _collider as SphereCollider;

                if( sphere != null && value > 0 )
                {
                    sphere.radius = value;
                }
                else
                {
                    throw new NotImplementedException( "Have not implement scaling of bounds yet. Might be nice with a slider in the inspector" );
                }
            }
        }

        /// <summary>
        /// Replays every buffered entrance first and then every exit, after base.OnGameLoaded. An
        /// object that entered and left before loading is replayed as an enter followed by an exit,
        /// and both now pass through the tag and condition filters.
        /// </summary>
        protected override void OnGameLoaded()
        {
            base.OnGameLoaded();

            foreach( var entrance in _initialEntrances )
            {
                OnTriggerEnter( entrance );
            }

            foreach( var exit in _initialExits )
            {
                OnTriggerExit( exit );
            }
        }

        /// <summary>
        /// Stay commands wait until Game reports ready; enter and exit events are handled by their
        /// own load check.
        /// </summary>
        public void Update()
        {
            if( !Game.IsReady() )
            {
                return;
            }

            UpdateOnStayObjects();
        }

        /// <summary>
        /// Each stay command runs once per tracked object on every frame. With 2 stay commands and
        /// 3 objects inside, that is 6 runs a frame, and a command without ITriggerCommand still
        /// runs 3 times, each without a target. The key count is read once before the loops.
        /// </summary>
        private void UpdateOnStayObjects()
        {
            if( !_trackingObjects ) return;

            var count = _gameObjects.Keys.Length;

            if( count == 0 ) return; // no objects in trigger so nothing to do here.

            if( !IsTriggerable() ) return;

            foreach( var command in OnStayCommands )
            {
                if( command == null )
                    continue;

                for( var i = 0; i < count; i++ )
                {
                    if( command is ITriggerCommand triggerCommand )
                    {
                        triggerCommand.Run( _gameObjects.GetValue( _gameObjects.Keys[i], true ) );
                    }
                    else
                    {
                        command.Run();
                    }
                }
            }
        }

        #region editor

        /// <summary>
        /// Subclass hook, called after the enter commands and before OnEntered listeners; OnExit
        /// follows the same order for exits.
        /// </summary>
        protected virtual void OnEnter( GameObject target )
        {
        }

        protected virtual void OnExit( GameObject target )
        {
        }

        /// <summary>
        /// A trigger with no matching type setting counts as visible.
        /// </summary>
        public bool IsVisible()
        {
            var setting = GetSetting();
            return setting == null || setting.IsVisible;
        }

        /// <summary>
        /// Returns null when _type is empty; otherwise looks the type name up in the loaded
        /// TriggerSettings asset.
        /// </summary>
        public TriggerTypeSetting GetSetting()
        {
            if( !String.IsNullOrEmpty( _type ) )
            {
                return ScriptableObjectFactory.Load<TriggerSettings>( true ).TriggerTypeSettings.FindNamed( _type, false );
            }

            return null;
        }

        [Conditional( "UNITY_EDITOR" )]
        public virtual void OnDrawGizmos()
        {
            if( !IsVisible() ) return;

            if( _collider == null ) return;

            if( this.Color == default ) this.Color = new Color(158f, 0f, 188f, 0.1f);

            var setting = GetSetting();

            if( setting != null && !String.IsNullOrEmpty( setting.IconResourcePath ) )
            {
                Gizmos.DrawIcon( transform.position, setting.GetGizmoIconPath( "Gizmos/DefaultTrigger" ), true );
            }

            if( !enabled ) return;

            if( _collider as SphereCollider != null )
            {
                var prev = Gizmos.color;
                Gizmos.color = this.Color;
                Gizmos.color = prev;
            }
            else if( _collider as BoxCollider != null )
            {
                var prev = Gizmos.color;
                Gizmos.color = this.Color;
                Gizmos.color = prev;
            }
        }

        #endregion    


        #region Game related

        public String TriggerType
        {
            get { return _type; }
            // Assigning the current value does nothing, and a null or empty value only logs an
            // error, so _type keeps its previous value.
            set
            {
                if( value == _type )
                {
                    return;
                }

                if( !String.IsNullOrEmpty( value ) )
                {
                    _type = value;
                }
                else
                {
                    Log.Error( "Trigger", $"Trigger's type type '{GetType()}' can not be null. Otherwise it cannot be found by category. Please set a category", gameObject );
                }
            }
        }

        /// <summary>
        /// The collections are created here, before any trigger callback can use them. _collider
        /// must be assigned by now, because it is forced into trigger mode unconditionally.
        /// </summary>
        protected override void OnAwake()
        {
            _gameObjects = new WeakDictionary<int, GameObject>();
            _initialEntrances = new List<Collider>();
            _initialExits = new List<Collider>();

            if(_condition != ConditionalOperator.None)
            {
                _conditional = GamePropertyConditionalValue.CreateConditional( _conditionName, _condition, _is );
            }

            if(String.IsNullOrEmpty(_onTag) || _onTag == "Untagged")
            {
                Log.Warn("Tag", $"No Tag is specified for the trigger of type '{GetType()}'... Disabling trigger component" , gameObject );
                enabled = false;
            }

            _collider.isTrigger = true;
        }

        /// <summary>
        /// Takes the collider on the same GameObject, makes it a trigger and defaults an empty tag
        /// to "Player"; OnReset calls it when the component is reset.
        /// </summary>
        public void Setup()
        {
            _collider = GetComponent<Collider>();

            if( _collider != null )
                _collider.isTrigger = true;

            if( String.IsNullOrEmpty( _onTag ) )
            {
                _onTag = "Player";
            }
        }

        protected override void OnReset()
        {
            Setup();
        }
        
        
        /// <summary>
        /// Tracks an object only when tracking is on, and ignores objects that are already listed.
        /// </summary>
        protected void AddIfUnadded( GameObject gameObject )
        {
            var instanceId = gameObject.GetInstanceID();

            if (_trackingObjects)
            {
                if (!_gameObjects.Contains(instanceId))
                {
                    _gameObjects.Add(instanceId, gameObject);
                }
            }            
        }

        /// <summary>
        /// Warns when the object is not listed. That happens, for example, when the object entered
        /// while the conditions failed, so it was never added, and leaves after they pass.
        /// </summary>
        protected void RemoveIfAlive( GameObject gameObject )
        {
            var instanceId = gameObject.GetInstanceID();

            if( !_trackingObjects )
            {
                return;
            }

            if (_gameObjects.Contains(instanceId))
            {
                _gameObjects.Remove(instanceId);
            }
            else
            {
                Log.Warn("Trigger", $"'{GetType()}' trigger attempted to remove weak reference to object '{instanceId}' but the reference does not exist", context: gameObject );
            }
        }

        /// <summary>
        /// Passes when no property name is set, when the operator is None or when no conditional
        /// was built; otherwise GlobalProperties evaluates the named property.
        /// </summary>
        public bool ConditionsPass()
        {
            if( string.IsNullOrEmpty( _conditionName ) ) return true;

            if(_condition == ConditionalOperator.None) return true;

            if (_conditional == null) return true;

            return GlobalProperties.Evaluate( _conditionName, _conditional );
        }

        /// <summary>
        /// Both enter/exit handling and stay commands need the game loaded and the conditions
        /// passing.
        /// </summary>
        public bool IsTriggerable()
        {
            if( IsGameLoaded && ConditionsPass() )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// An _onTag of "Untagged" accepts any collider; any other tag requires CompareTag to
        /// match.
        /// </summary>
        protected virtual bool Collides( Collider collider )
        {
            bool check = true;

            bool hasTag = collider.CompareTag(_onTag);

            if(_onTag == "Untagged")
            {
                if( check )
                {
                    return true;
                }
            }
            else
            {
                if( hasTag )
                {
                    if( check )
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Before loading, every collider is buffered without filtering. After loading, the tag is
        /// checked, then the conditions, and only then is the object tracked and the enter commands
        /// run.
        /// </summary>
        protected virtual void OnTriggerEnter( Collider collider )
        {
            if( !IsGameLoaded )
            {
                _initialEntrances.Add(collider);
                return;
            }

            if( !Collides( collider ) ) return;

            if( !IsTriggerable() ) return;

            var go = collider.gameObject;

            AddIfUnadded( go );

            TriggerOnEnter( go );
        }

        /// <summary>
        /// Order matters to subscribers: enter commands run first, then the OnEnter hook, then
        /// OnEntered listeners.
        /// </summary>
        private void TriggerOnEnter( GameObject go )
        {
            foreach( var command in OnEnterCommands )
            {
                // Null commands are skipped here, as in the exit and stay loops.
                if(command == null)
                    continue;
                
                if(command is ITriggerCommand triggerCommand)
                {
                    triggerCommand.Run(go);
                }
                else
                {
                    command.Run();
                }
            }

            OnEnter( go );

            OnEntered?.Invoke( go );
        }

        /// <summary>
        /// Exits pass the same tag and condition filters as entrances, so an exit while the
        /// conditions fail leaves the object tracked and runs no exit commands.
        /// </summary>
        protected virtual void OnTriggerExit( Collider collider )
        {
            if( !IsGameLoaded )
            {
                _initialExits.Add(collider);
                return;
            }

            if( !Collides( collider ) ) return;

            if( !IsTriggerable() ) return;

            var go = collider.gameObject;

            RemoveIfAlive( go );

            TriggerOnExit( go );
        }

        /// <summary>
        /// Same order as entering: exit commands, then the OnExit hook, then OnExited listeners.
        /// </summary>
        private void TriggerOnExit(GameObject go)
        {
            foreach( var command in OnExitCommands )
            {
                if(command == null)
                    continue;

                if(command is ITriggerCommand triggerCommand)
                {
                    triggerCommand.Run(go);
                }
                else
                {
                    command.Run();
                }
            }

            OnExit( go );

            OnExited?.Invoke( go );
        }

        #endregion

        public List<GameObject> GetObjects()
        {
            return _gameObjects.GetValuesList<GameObject>();
        }

        /// <summary>
        /// Only BoxCollider and SphereCollider are valid type arguments. A mismatch with the
        /// assigned collider logs an error and returns null, any other type logs an error and
        /// returns default, and a missing collider returns default silently.
        /// </summary>
        public static TCollider GetCollider<TCollider>(TriggerHandler trigger) where TCollider : Collider
        {
            if(trigger._collider == null)
            {
                return default;
            }

            if(typeof(TCollider) == typeof(BoxCollider))
            {
                var box = trigger._collider as BoxCollider;
                Log.ErrorIf( "Trigger", box == null, $"Trigger '{trigger.GetType()}' does not have a BoxCollider component assigned", trigger.gameObject );
                return box as TCollider;
            }

            if(typeof(TCollider) == typeof(SphereCollider))
            {
                var sphere = trigger._collider as SphereCollider;
                Log.ErrorIf( "Trigger", sphere == null, $"Trigger '{trigger.GetType()}' does not have a SphereCollider component assigned", trigger.gameObject );
                return sphere as TCollider;
            }

            Log.Error( "Trigger", $"Trigger '{trigger.GetType()}' does not have a valid collider assigned!", trigger.gameObject );

            return default;
        }

        #region ITriggerCommand, IRunWithObject

        /// <summary>
        /// False when the first enter command is not an ITriggerCommand.
        /// </summary>
        public bool HasPredefinedTarget()
        {
            return First()?.HasPredefinedTarget() ?? false;
        }

        /// <summary>
        /// Forwards the object to the first enter command only, and does nothing when that command
        /// is not an ITriggerCommand.
        /// </summary>
        public void Run( GameObject gameObject )
        {
            First()?.Run( gameObject );
        }

        /// <summary>
        /// Only the first enter command is considered, and the list needs at least one entry, since
        /// LINQ First throws on an empty sequence. A null entry, or one that is not an
        /// ITriggerCommand, gives null.
        /// </summary>
        private ITriggerCommand First()
        {
            var first = OnEnterCommands.First();
            
            if( first != null )
            {
                return first as ITriggerCommand;
            }

            return null;
        }

        #endregion

    }
}
