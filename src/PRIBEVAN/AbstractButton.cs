namespace PRIBEVAN
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using Object = UnityEngine.Object;
	using PRIBEVAN.Commands;

	/// <summary>
	/// Handles the layout and responsiveness of a navigation screen in game.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public abstract class AbstractButton : AbstractUIElement, ICommand
	{
		/// <summary>
		/// The UI to set active to open this screen.
		/// </summary>
		[SerializeField]
		protected Button _button;

		/// <summary>
		/// The panel to make as active when pressed
		/// </summary>
		[SerializeField]
		protected AbstractPanel _panel;

		/// <summary>
		/// Reset this component to its defaults.
		/// </summary>
		protected override void OnReset()
		{
			_button = GetComponent<Button>();

			// Keeps a panel set in the inspector; only an unset one is looked up from the parents.
			if (_panel == null)
			{
				_panel = GetComponentInParent<AbstractPanel>();
			}
		}

		/// <summary>
		/// Setup the data on this instance.
		/// </summary>
		protected override void OnAwake()
		{
			base.OnAwake();

			Log.ErrorIf("Navigation", _button == null, $"Navigation button does not have a button assigned in the inspector", gameObject);
			// Checks persistent listeners only; listeners added from code at runtime still count
			// as none here.
			Log.ErrorIf("Navigation", _button == null || _button.onClick.GetPersistentEventCount() == 0, $"Button does not have an onclick action assigned", gameObject);
		}

		/// <summary>
		/// Does nothing when no button is assigned, so callers need no null check.
		/// </summary>
		public void SetInteractable(bool isInteractable = true)
		{
			if (_button != null)
			{
				_button.interactable = isInteractable;
			}
		}

		/// <summary>
		/// Called when a command to call this action was executed.
		/// </summary>
		public virtual void Run()
		{

		}
	}
}
