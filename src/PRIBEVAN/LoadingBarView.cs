using System.Collections;
using UnityEngine;

namespace PRIBEVAN
{
	/// <summary>
	/// An entirely separate <see cref="ManagedBehaviour"/> object that allows
	///	us to modify our loading screen UI to show how much has loaded and what still must load.
	/// Subscribes itself to the <see cref="Game"/> object which can call methods defined
	/// in the IloadingView interface. Used with <see cref="LoadingSequenceObserver"/>.
	/// </summary>
	/// <remarks>
	/// 	Overrides standard <see cref="MonoBehaviour.Awake"/> method so we can reset the game object
	/// and set up specific loading elements.
	/// </remarks>
	public class LoadingBarView : ManagedBehaviour, IloadingView
	{
		[SerializeField]
		private ProgressBar _progressBar;
		[SerializeField]
		private AbstractPanel _panel;

		protected override void OnReset()
		{
			// Either reference is null if this object lacks that component.
			_progressBar = GetComponent<ProgressBar>();
			_panel = GetComponent<AbstractPanel>();
		}
		
		protected override void OnRegister()
		{
			base.OnRegister(  );
			Game.Register<LoadingBarView>( this, false );
		}

		#region IloadingView Implementation

		/// <summary>
		/// Called when loading begins, may play an initialisation animation e.g. fade in of a loading panel / bar
		/// </summary>
		/// <remarks>
		/// Any fade animations must be controlled by this method to ensure the loading
		/// sequence ends on a complete frame. e.g. progressbar is 100% at Finish() is called.
		/// </remarks>
		public IEnumerator Begin()
		{
			if(_panel)
			{
				_panel.Enable();
				while(_panel.IsChangingEnabledState())
				{
					yield return new WaitForSeconds( 0.1f );
				}
			}
			
			if( _progressBar)
			{
				_progressBar.Enable();
				while(_progressBar.IsChangingEnabledState())
				{
					yield return new WaitForSeconds( 0.1f );
				}
			}
		}

		/// <summary>
		/// Called when objects are each loaded, may be used to have continuous indicator (though doubtful
		/// it can really be more informative than the tip -> loading sequence runs fairly quick on most apps / games)
		/// </summary>
		/// <param name="progress">The amount of progress. 1.0 is 100% complete. It is impossible for this to reach 0.</param>
		public void Progress(float progress)
		{
			if(_progressBar)
			{
				_progressBar.SetFill( progress );
			}
		}

		/// <summary>
		/// Called when loading finishes, may play a closing animation e.g. fade loading icon
		/// </summary>
		public IEnumerator Finish()
		{
			if(_progressBar)
			{
				_progressBar.Disable();
				while(_progressBar.IsChangingEnabledState())
				{
					yield return new WaitForSeconds( 0.1f );
				}
			}
			
			if(_panel)
			{
				_panel.Disable();
				while(_panel.IsChangingEnabledState())
				{
					yield return new WaitForSeconds( 0.1f );
				}
			}
		}
		#endregion
	}
}
