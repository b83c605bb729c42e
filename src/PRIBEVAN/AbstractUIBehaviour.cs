namespace PRIBEVAN
{
	using System;
	using UnityEngine;
	using Object = UnityEngine.Object;

	/// <summary>
	/// An abstract UI behaviour which determines whether a panel should enable or disable.
	/// </summary>
	public abstract class AbstractUIBehaviour : IUIBehaviour
	{
		/// <summary>
		/// Flag to determine if the object is currently enabling.
		/// </summary>
		private bool _isEnabling;

		/// <summary>
		/// Flag to determine if the object is currently disabling.
		/// </summary>
		private bool _isDisabling;

		/// <summary>
		/// Flag to determine if this behaviour is currently blocking raycasts.
		/// </summary>
		private bool _wasBlockingRaycasts;

		/// <summary>
		/// Access if the behaviour is disabling objects.
		/// </summary>
		public abstract bool IsDisablingObjects { get; }

		/// <summary>
		/// Access the owner of this behaviour.
		/// </summary>
		public GameObject Owner { get; private set; }

		/// <summary>
		/// Access the behaviour of this instance..
		/// </summary>
		public MonoBehaviour Behaviour { get; private set; }

		/// <summary>
		/// Access the canvas group of this instance..
		/// </summary>
		public CanvasGroup CanvasGroup { get; private set; }

		/// <summary>
		/// Access the state of this behaviour..
		/// </summary>
		public UIState State { get; private set; }

		/// <summary>
		/// Access if this behaviour blocked raycasts.
		/// </summary>
		public bool WasBlockingRaycasts
		{
			get { return _wasBlockingRaycasts; }
		}

		/// <summary>
		/// Cached instance of IEnableOverTime.
		/// </summary>
		private IEnableOverTime _enableOverTime;

		/// <summary>
		/// Cached instance of IDisableOverTime.
		/// </summary>
		private IDisableOverTime _disableOverTime;

		/// <summary>
		/// Default constructor.
		/// </summary>
		protected AbstractUIBehaviour() { }

		/// <summary>
		/// Constructor which initialises all fields requires for this behaviour.
		/// </summary>
		/// <param name="behaviour">The behaviour which owns and will execute this behaviour.</param>
		public AbstractUIBehaviour(MonoBehaviour behaviour)
		{
			// Dereferences behaviour before the null check below, so null throws here and that log
			// is never reached.
			Owner = behaviour.gameObject;
			Behaviour = behaviour;
			_enableOverTime = this as IEnableOverTime;
			_disableOverTime = this as IDisableOverTime;

			Log.ErrorIf("UI", behaviour == null, "UI Behaviour must have a 'Owner' behaviour! Value passed to its constructor was null.");
		}

		/// <summary>
		/// Construct this instance with a specific canvas group.
		/// </summary>
		/// <param name="behaviour">The behaviour calling this.</param>
		/// <param name="canvasGroup">The canvas group to enable when raycasts are required.</param>
		public AbstractUIBehaviour(MonoBehaviour behaviour, CanvasGroup canvasGroup) : this(behaviour)
		{
			CanvasGroup = canvasGroup;
			Log.ErrorIf("UI", canvasGroup == null, "Canvas group was null.", behaviour);

			// Records the group's starting raycast setting so instant enable and disable can
			// restore it.
			if (canvasGroup != null)
				_wasBlockingRaycasts = canvasGroup.blocksRaycasts;
		}

		/// <summary>
		/// Cancel any in progress elements of this behaviour.
		/// </summary>
		public void CancelUIBehaviour()
		{
			if (State == UIState.Inactive)
			{
				return;
			}
			// The cancel hooks run before coroutines stop, while State still tells which
			// transition was running.
			OnCancelRequest();
			if (State == UIState.Disabling && _disableOverTime != null)
			{
				OnCancelledDisabling();
			}
			if (State == UIState.Enabling && _enableOverTime != null)
			{
				OnCancelledEnabling();
			}

			// Stops every coroutine on the owning behaviour, not just this transition's.
			Behaviour.StopAllCoroutines();
			State = UIState.Inactive;
		}

		/// <summary>
		/// Call this to enable the behaviour.
		/// </summary>
		public void Enable()
		{
			// A repeat enable while enabling is ignored; an enable during disabling restarts as
			// enabling.
			if (State == UIState.Enabling)
			{
				return;
			}

			if (!CanEnable())
			{
				return;
			}

			if (!Owner.activeInHierarchy)
			{
                Owner.SetActive(true);
			}

			State = UIState.Enabling;
			// Stops a running opposite transition before starting this one.
			Behaviour.StopAllCoroutines();
			OnEnableRequest();

			if (_enableOverTime != null)
			{
				// Over-time subclasses finish by calling back into OnEnabledComplete; State stays
				// Enabling until then.
				Behaviour.StartCoroutine(_enableOverTime.Enabling(OnEnabledComplete));
				return;
			}

			OnEnabledComplete();
		}

		/// <summary>
		/// Call this to disable the behaviour.
		/// </summary>
		public void Disable()
		{
			if (State == UIState.Disabling)
			{
				return;
			}
			if (!CanDisable())
			{
				return;
			}

			if (!Owner.activeInHierarchy)
			{
				Owner.SetActive(true);
			}

			// State set before stopping coroutines so a cancel during OnDisableRequest sees
			// Disabling.
			State = UIState.Disabling;
			Behaviour.StopAllCoroutines();
			OnDisableRequest();

			if (_disableOverTime != null)
			{
				Behaviour.StartCoroutine(_disableOverTime.Disabling(OnDisabledComplete));
				return;
			}

			OnDisabledComplete();
		}

		#region Events
		/// <summary>
		/// Executes when the enabling coroutine has ended.
		/// </summary>
		private void OnEnabledComplete()
		{
			State = UIState.Inactive;
		}

		/// <summary>
		/// Executes when the disabling coroutine has ended.
		/// </summary>
		private void OnDisabledComplete()
		{
			State = UIState.Inactive;
		}

		/// <summary>
		/// Retrieve if the behaviour can enable.
		/// </summary>
		/// <returns>True if the object can enable.</returns>
		protected virtual bool CanEnable()
		{
			return true;
		}

		/// <summary>
		/// Retrieve if the behaviour can disable.
		/// </summary>
		/// <returns>True if the object can enable.</returns>
		protected virtual bool CanDisable()
		{
			return true;
		}

		/// <summary>
		/// Executed when the request to enable has been made.
		/// </summary>
		protected virtual void OnEnableRequest()
		{

		}
		
		/// <summary>
		/// Executed when a request to disable has been made.
		/// </summary>
		protected virtual void OnDisableRequest()
		{

		}

		/// <summary>
		/// Executed when a request to cancel has been made.
		/// </summary>
		protected virtual void OnCancelRequest()
		{

		}

		/// <summary>
		/// Executed when an enabling over time was cancelled.
		/// </summary>
		protected abstract void OnCancelledEnabling();

		/// <summary>
		/// Executed when a disabling over time was cancelled.
		/// </summary>
		protected abstract void OnCancelledDisabling();

		#endregion
	}
}
