/*
 * A named trigger area that tracks the objects inside it. It registers with Game both as an object
 * and by name, which lets name lookups such as Game.Area find it. Awake and Reset turn on object
 * tracking and set the trigger type to "Area". When no name is set, they fall back to the
 * GameObject's name.
 */
using PRIBEVAN.Storage;
using UnityEngine;

namespace PRIBEVAN
{
    public class AreaTrigger : TriggerHandler, INamed
    {
        [UniquelyNamed(typeof(AreaTrigger), true, UniquelyNamedType.Scene)]
        [SerializeField]
        private string _name;

        public virtual string Name
        {
            get => _name;
            set
            {
                // Null, empty, or unchanged values are all refused, and each logs the same error,
                // including setting the current name again.
                if (value != null && value.Length != 0 && value != _name)
                {
                    _name = value;
                }
                else
                {
                    Log.Error("Trigger", $"Trigger's name of type '{GetType()}' can not be named to null. Otherwise 'Find By Name' will not work");
                }
            }
        }

        protected override void OnRegister()
        {
            base.OnRegister();

            Game.Register(this);
            Game.RegisterByName(this);
        }

        private void Initialise()
        {
            _trackingObjects = true;
            TriggerType = "Area";

            if (string.IsNullOrEmpty(_name))
            {
                // The fallback gives name-based registration and lookup a non-empty key.
                _name = gameObject.name;
            }
        }

        protected override void OnAwake()
        {
            base.OnAwake();

            Initialise();
        }

        protected override void OnReset()
        {
            Initialise();
        }
    }
}
