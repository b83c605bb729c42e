/*
 * Listens for changes to the global property named by _name and, when the optional condition
 * holds, runs the handler and raises PropertyChanged with the property. It subscribes through
 * GlobalProperties either in OnStart, when the ServiceManager has already finished its pulse, or
 * in OnGameLoaded. With no condition, every change fires.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace PRIBEVAN
{
    public class PropertyChangedHandler : AbstractHandler
    {
        /// <summary>
        /// Name of the global property; FormerlySerializedAs keeps values saved under the old field
        /// name.
        /// </summary>
        [SerializeField]
        [GlobalProperty]
        [FormerlySerializedAs("_propertyName")]
        [MenuMethod("Refresh")]
        private string _name;

        [SerializeField]
        public PropertyChangedEvent PropertyChanged;

        /// <summary>
        /// None disables filtering; any other operator is combined with _is into _conditional at
        /// Awake.
        /// </summary>
        [SerializeField]
        private ConditionalOperator _condition;

        [SerializeField]
        private GamePropertyConditionalValue _is;

        private GamePropertyCondition _conditional;

        /// <summary>
        /// The conditional is built once here from the serialized values, so editing those values
        /// later does not change it.
        /// </summary>
        protected override void OnAwake()
        {
            base.OnAwake();

            if (_condition != ConditionalOperator.None)
            {
                _conditional = GamePropertyConditionalValue.CreateConditional(_name, _condition, _is);
            }

            if (PropertyChanged == null)
            {
                PropertyChanged = new PropertyChangedEvent();
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            // early out if we're missing the important property name
            if (string.IsNullOrEmpty(_name))
            {
                // do nothing for now, don't pester about a null/empty property name
                return;
            }
            // When services are already up, it subscribes now and evaluates the current value at
            // once, so a state reached before this handler started still triggers it.
            if (ServiceManager.Instance.FinishedPulse)
            {
                RegisterProperty();
                OnPropertyChanged(GlobalProperties.Instance[_name]);
            }
        }

        private void RegisterProperty()
        {
            GlobalProperties.Register(_name, OnPropertyChanged);
        }

        protected override void OnGameLoaded()
        {
            base.OnGameLoaded();
            RegisterProperty();
        }

        /// <summary>
        /// Run happens before listeners are invoked. If an operator is set but the conditional is
        /// missing, it logs an error and fires nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(GameProperty property)
        {
            if (_condition == ConditionalOperator.None)
            {
                Run();
                PropertyChanged.Invoke(property);
            }
            else
            {
                if (_conditional != null)
                {
                    if (property.Evaluate(_conditional))
                    {
                        Run();
                        PropertyChanged.Invoke(property);
                    }
                }
                else
                {
                    Log.Error("Property", "Tried to assess changed property '" + property.Name + "' but the condition was null. Was there an error in creating it?", gameObject);
                }
            }
        }

    }
}
