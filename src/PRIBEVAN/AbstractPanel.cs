namespace PRIBEVAN
{
	using System;
    using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using UnityEngine;

	/// <summary>
	/// An abstract panel which activates or deactivates itself.
	/// </summary>
	public abstract class AbstractPanel : AbstractUIElement, IPanel
	{
		/// <summary>
		/// List of rules to monitor the panel.
		/// </summary>
		private List<Predicate<AbstractPanel>> _watches;

		/// <summary>
		/// If panel monitors should error when invalid.
		/// </summary>
		private const bool ErrorOnWatchPredicates = true;

		/// <summary>
		/// How the panel activates and deactivates.
		/// </summary>
		[Tooltip("How the panel activates and deactivates")]
		[SerializeField]
		protected UIBehaviourType _transitionType = UIBehaviourType.Immediate;

		/// <summary>
		/// The speed at which to fade for transitions which are not immediate.
		/// </summary>
		[Tooltip("The speed of non-immediate transitions (in seconds)")]
		[SerializeField]
		protected float _transitionSpeed;

		/// <summary>
		/// The canvas group responsible for blocking raycast events.
		/// </summary>
		[SerializeField]
		protected CanvasGroup _canvasGroup;

		/// <summary>
		/// The setting for change the state of the object when OnEnable is called.
		/// </summary>
		private bool _savedValue;

		/// <summary>
		/// Check if there is a change of state on the gameobject when OnEnable is called
		/// if the owner game object is inactive before custom SetEnabled method is invoked.
		/// </summary>
		private bool _changeStateOnEnable;

		/// <summary>
		/// Reference to the UI behaviour for this panel.
		/// </summary>
		protected AbstractUIBehaviour _uiBehaviour;

		/// <summary>
		/// Flag to determine if this instance has started.
		/// </summary>
		private bool _hasWoken;

		/// <summary>
		/// Add a condition for a panel to watch over; if the condition no longer passes then panel will herror.
		/// </summary>
		/// <param name="panelPredicate">The condition to test whether a panel is valid or not.</param>
		[Conditional("UNITY_EDITOR")]
		public void AddPanelMonitor(Predicate<AbstractPanel> panelPredicate)
		{
			if (_watches == null)
			{
				_watches = new List<Predicate<AbstractPanel>>();
			}

			_watches.AddOrUpdate(panelPredicate);
		}

		/// <summary>
		/// Access the transition speed.
		/// </summary>
		public float TransitionSpeed
		{
			// Immediate transitions always report zero so callers need not check the type.
			get
			{
				if (_transitionType == UIBehaviourType.Immediate)
				{
					return 0.0f;
				}
				else
				{
					return _transitionSpeed;
				}
			}
		}

		/// <summary>
		/// Access the canvas group responsible for blocking raycast input.
		/// </summary>
		public CanvasGroup CanvasGroup
		{
			get
			{
				if (_canvasGroup == null)
				{
					Log.Error("Panel", "Canvas group was not set on panel, trying to set it now", this);
					// Falls back to the panel's own canvas group only, not a parent one as
					// Initialise does.
					_canvasGroup = GetComponent<CanvasGroup>();
				}
				return _canvasGroup;
			}
		}

		/// <summary>
		/// Access this instance's UI behaviour component.
		/// </summary>
		public IUIBehaviour UIBehaviour
		{
			get { return _uiBehaviour; }
		}

		/// <summary>
		/// Access the owner of this instance.
		/// </summary>
		public GameObject Owner
		{
			get { return gameObject;  }
		}

		/// <summary>
		/// Access the behaviour of this instance.
		/// </summary>
		public MonoBehaviour Behaviour
		{
			get { return this; }
		}

		/// <summary>
		/// Access this state of the panel.
		/// </summary>
		public bool TargetState { get; private set; }

		/// <summary>
		/// Initialise the result.
		/// </summary>
		protected override void OnAwake()
		{
			// Must run before the switch so each behaviour receives the resolved canvas group.
			Initialise();

			// Init the panel behaviour.
			switch (_transitionType)
			{
				case UIBehaviourType.Immediate:
					_uiBehaviour = new ToggleUIBehaviour(this, _canvasGroup);
					break;
				case UIBehaviourType.FadeOverTime:
					_uiBehaviour = new FadeOffUIBehaviour(this, _transitionSpeed, _canvasGroup);
					break;
				case UIBehaviourType.Hide:
					_uiBehaviour = new HideUIBehaviour(this, _transitionSpeed, _canvasGroup);
					break;
				case UIBehaviourType.FadeInstantBlock:
					_uiBehaviour = new HideInstantBlockUIBehaviour(this, _transitionSpeed, _canvasGroup);
					break;
				default:
					Log.Error("UI", $"Transition is not implemented '{_transitionType.ToString()}'");
					break;
			}

			// TargetState starts from the live hierarchy so the first SetEnabled compares against
			// the real state.
			TargetState = gameObject.activeInHierarchy;
			_hasWoken = true;
		}

		/// <summary>
		/// When the gameobject is set to enable it will trigger this state of OnEnable
		/// to update the state. This is a custom state on the gameobject and not the
		/// existing OnEnable state for gameobjects. 
		/// </summary>
		private void OnEnable()
		{
			// A wait cut short by deactivation no longer runs, so its flag must not block new
			// delayed requests.
			_isWaitingToFade = false;

			// Applies a state request saved while the object could not become active, once it
			// finally does.
			if (_changeStateOnEnable)
			{
				_changeStateOnEnable = false;
				SetEnabled(_savedValue);
			}
		}

		/// <summary>
		/// Initialise the behaviour.
		/// </summary>
		protected virtual void Initialise()
		{
			// Get its canvas if it has one.
			if (_canvasGroup == null)
			{
				_canvasGroup = GetComponent<CanvasGroup>();
			}

			if (_canvasGroup == null)
			{
				// A parent group is shared, so fading this panel can affect siblings under the
				// same group.
				_canvasGroup = GetComponentInParent<CanvasGroup>();
			}
		}

		/// <summary>
		/// Reset this behaviour.
		/// </summary>
		protected override void OnReset()
		{
			Initialise();
		}

		/// <summary>
		/// Toggle the enabled state of the owner object.
		/// </summary>
		public void ToggleEnabled()
		{
			SetEnabled(!TargetState);
		}

		/// <summary>
		/// Sets the state of the object to given value.
		/// </summary>
		/// <param name="value">The state of the property.</param>
		/// <param name="afterTime">Set the state after the given duration.</param>
		public void SetEnabled(bool value, float afterTime)
		{
			// Dont let values be below 0
			if (afterTime < 0)
			{
				afterTime = 0;
			}
			
			// Zero delay acts at once; a positive delay waits via coroutine, and a second request
			// while waiting restarts nothing but overrides the target.
			if(afterTime == 0)
			{
				if(value)
				{
					Enable();
				}
				else
				{
					Disable();
				}
			}
			else
			{
				if (!_isWaitingToFade)
				{
					_targetFade = value;
					StartCoroutine(Wait(afterTime, () =>
					{
						SetEnabled(_targetFade, 0);
					}));
				}
				else
				{
					// This field is not read by Wait, which keeps its own local counter, so the
					// original delay is not extended.
					_elapsed = 0f;
					_targetFade = value;
				}
			}
		}

		float _elapsed;
		bool _isWaitingToFade;
		bool _targetFade;
		private IEnumerator Wait(float durationExpires, Action callback = null)
		{
			_isWaitingToFade = true;
			float elapsed = 0f;
			while(elapsed < durationExpires)
			{
				if(!_isWaitingToFade)
				{
					yield break;
				}
				elapsed += Time.deltaTime;
				yield return null;
			}

			// Cleared before the callback, which calls SetEnabled with zero delay and so cannot
			// restart the wait.
			_isWaitingToFade = false;
			callback?.Invoke();
		}
		/// <summary>
		/// Sets the state of the object to given value.
		/// </summary>
		/// <param name="value">The state of the property.</param>
		public virtual void SetEnabled(bool value)
		{
			// Cancels the delayed start-disabled call and a waiting delayed request (whose coroutine
			// the transition stops) so an explicit request wins over them.
			if (IsInvoking())
			{
				CancelInvoke();
			}
			_isWaitingToFade = false;

			if (TargetState == value)
			{
				// With an equal target, a saved request for the opposite value is discarded; a
				// saved request matching this one is left pending.
				if (!_changeStateOnEnable || _savedValue == value) return;
				{
					_changeStateOnEnable = false;
				}
				return;
			}

			TargetState = value;

			if (!gameObject.activeInHierarchy)
			{
				// A panel must be active for its behaviour to run, even when disabling with a
				// fade.
				gameObject.SetActive(true);
			}

			// Still inactive means a parent is inactive; the request is saved and TargetState
			// restored so OnEnable can replay it.
			if (!gameObject.activeInHierarchy)
			{
				_changeStateOnEnable = true;
				_savedValue = value;
				TargetState = !value;
				return;
			}

			if (TargetState)
			{
				OnEnabling();
				_uiBehaviour.Enable();
			}
			else
			{
				OnDisabling();
				_uiBehaviour.Disable();
			}
		}

		/// <summary>
		/// Enables the panel.
		/// </summary>
		public void Enable()
		{
			SetEnabled(true);
		}

		/// <summary>
		/// Enable the panel instantly without transition.
		/// </summary>
		public void EnableInstant()
		{
			TargetState = true;
			// Make sure we are active
			gameObject.SetActive(true);

			CanvasGroup.interactable = true;
			CanvasGroup.alpha = 1.0f;
			// Restores the raycast blocking recorded when the behaviour was built, not a fixed
			// true.
			CanvasGroup.blocksRaycasts = _uiBehaviour.WasBlockingRaycasts;

			OnEnabledCompleted();
		}

		/// <summary>
		/// Disables the panel.
		/// </summary>
		protected virtual void DisableInstantInternal(bool invokeChange = true)
		{
			TargetState = false;

			// Make sure we are deactive.
			if (!gameObject.activeInHierarchy && !gameObject.activeSelf)
			{
				return;
			}
			gameObject.SetActive(false);

			CanvasGroup.interactable = false;
			CanvasGroup.alpha = 0.0f;
			CanvasGroup.blocksRaycasts = _uiBehaviour.WasBlockingRaycasts;

			if (invokeChange)
			{
				OnDisabledCompleted();
			}
		}

		public void DisableInstant()
		{
			DisableInstantInternal(true);
		}

		/// <summary>
		/// Disables the panel.
		/// </summary>
		public virtual void Disable()
		{
			// Skips a panel that is already fully inactive so no disable transition or callbacks
			// run for it.
			if (!gameObject.activeInHierarchy && gameObject.activeSelf == false)
			{
				return;
			}

			SetEnabled(false);
		}

		/// <summary>
		/// Query if the panel is currently animating to a new state or not.
		/// </summary>
		/// <returns>True if panel is changing to new state.</returns>
		public bool IsChangingEnabledState()
		{
			// True while a transition is pending, for example enabled target but object not yet
			// active.
			return TargetState != Owner.activeInHierarchy;
		}

		#region Events
		/// <summary>
		/// Executed when the object is enabled.
		/// </summary>
		protected override void OnEnabled()
		{
			base.OnEnabled();
		}

		/// <summary>
		/// Executed when the object has been disabled.
		/// </summary>
		protected override void OnDisabled()
		{
			base.OnDisabled();
			// Clears TargetState and stops any running transition once fully disabled.
			TargetState = false;
			CancelUIBehaviour();
		}

		/// <summary>
		/// Event for when the panel begins to change states.
		/// </summary>
		protected virtual void OnEnabling()
		{

		}

		/// <summary>
		/// Event for when the panel begins to change states.
		/// </summary>
		protected virtual void OnDisabling()
		{

		}

		/// <summary>
		/// Execute when this object fully enabled. 
		/// </summary>
		public override void OnEnabledCompleted()
		{
			OnEnabled();
		}

		/// <summary>
		/// Execute when this object has been fully disabled.
		/// </summary>
		public override void OnDisabledCompleted()
		{
			OnDisabled();
		}

		#endregion

		/// <summary>
		/// Cancel the UI behaviour.
		/// </summary>
		public void CancelUIBehaviour()
		{
			if (_uiBehaviour != null)
				_uiBehaviour.CancelUIBehaviour();
		}

	}
}
