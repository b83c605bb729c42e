namespace PRIBEVAN
{
	using UnityEngine;
    using UnityEngine.Events;
	using PRIBEVAN.Storage;

	/// <summary>
	/// A panel that has a name.
	/// </summary>
	public abstract class AbstractNamedPanel : AbstractPanel, INamed
	{
		/// <summary>
		/// The name of this panel.
		/// </summary>
		[UniquelyNamed(typeof(AbstractNamedPanel), true, UniquelyNamedType.Scene)]
		[SerializeField]
		protected string _name;

		/// <summary>
		/// If this will panel will start disabled.
		/// </summary>
		[SerializeField]
		private bool _startDisabled;

		/// <summary>
		/// Event to invoke which works as a callback for when a panel enters.
		/// </summary>
		public UnityEvent OnEnabledCallback;

		/// <summary>
		/// Event to invoke when a panel starts to fade in.
		/// </summary>
		[Tooltip("Executes when panel starts to fade in")]
		public UnityEvent OnEnablingCallback;

		/// <summary>
		/// Event to invoke which works as a callback for when a panel exits.
		/// </summary>
		public UnityEvent OnDisabledCallback;

		/// <summary>
		/// Event to invoke when a panel starts to fade out.
		/// </summary>
		[Tooltip("Executes when panel starts to fade out")]
		public UnityEvent OnDisablingCallback;

		/// <summary>
		/// Access the name of this panel.
		/// </summary>
		public string Name
		{
			get { return _name; }
			// The name is fixed in the inspector and checked for scene uniqueness, so renaming
			// from code always throws.
			set { throw new System.InvalidOperationException("Cant rename panel name through code"); }
		}
		
		/// <summary>
		/// Perform callbacks when enabled.
		/// </summary>
		protected override void OnEnabled()
		{
			// Listeners run before the base handling, so they see the panel before TargetState or
			// behaviour changes in the base.
			OnEnabledCallback.Invoke();
			base.OnEnabled();
		}

		/// <summary>
		/// Perform callbacks when disabled.
		/// </summary>
		protected override void OnDisabled()
		{
			OnDisabledCallback.Invoke();
			base.OnDisabled();
		}

		#region Register
		/// <summary>
		/// Perform a register on the screen.
		/// </summary>
		protected override void OnRegister()
		{
			base.OnRegister();
			Game.Register<AbstractNamedPanel>(this, false);
			Game.RegisterByName<AbstractNamedPanel>(this, false);
		}

		/// <summary>
		/// Perform callbacks when the panel starts to enable.
		/// </summary>
		protected override void OnEnabling()
		{
			base.OnEnabling();
			// Invoked after the base so subclasses see their own setup first.
			OnEnablingCallback?.Invoke();
		}

		/// <summary>
		/// Perform callbacks when the panel starts to disable.
		/// </summary>
		protected override void OnDisabling()
		{
			base.OnDisabling();
			OnDisablingCallback?.Invoke();
		}
		
		protected override void OnGameLoaded()
		{
			base.OnGameLoaded();
			if (_startDisabled)
			{
				// Wait a tenth of a second to disable the panel.
                Invoke(nameof(DisableWithoutInvoke), 0.1f);
			}
		}

		private void DisableWithoutInvoke()
		{
			DisableInstantInternal(false);
		}
		#endregion
	}
}
