namespace PRIBEVAN
{
	using UnityEngine;

	/// <summary>
	/// A UI element which has monobehaviour functionality.
	/// </summary>
	public abstract class AbstractUIElement : ManagedBehaviour
	{
		/// <summary>
		/// Executed when this object fully enabled. 
		/// </summary>
		public virtual void OnEnabledCompleted()
		{

		}

		/// <summary>
		/// Executed when this object has been fully disabled.
		/// </summary>
		public virtual void OnDisabledCompleted()
		{

		}
		
		/// <summary>
		/// Executed when the object is enabled.
		/// </summary>
		protected virtual void OnEnabled()
		{
		}

		/// <summary>
		/// Executed when the object has been disabled.
		/// </summary>
		protected virtual void OnDisabled()
		{
		}
	}
}
