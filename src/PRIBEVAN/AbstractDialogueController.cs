/*
 * Defines the base contract for a dialogue controller tied to one Unity MonoBehaviour and its
 * GameObject. Callers subscribe to dialogue events through paired Register and Deregister methods,
 * start a dialogue with Run, pass player choices through SelectedOption, and end it with Stop or
 * Release. Subclasses supply every behavior; the base class only stores the owner references.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

namespace PRIBEVAN
{
	public abstract class AbstractDialogueController : IController
	{
		public abstract string GetDebugPosition();
		public abstract string GetDebugState();
		/// <summary>
		/// The key parameter defaults to null, so callers may pass only the raw text.
		/// </summary>
		public abstract string GetGameData(string rawText, string key = null);
		public abstract bool TryGetStatistics(string keyStore, out Dictionary<string, int> overallValues, out int treesCompletedCount);
		public GameObject Owner { get; private set; }
		public MonoBehaviour Behaviour { get; private set; }

		/// <summary>
		/// A subclass chaining to this constructor leaves Owner and Behaviour null, since their
		/// private setters cannot be assigned from derived classes.
		/// </summary>
		protected AbstractDialogueController() {}
		public AbstractDialogueController( MonoBehaviour behaviour ) : this()
		{
			Behaviour = behaviour;
			// Owner is read from the behaviour, so passing a null behaviour throws a
			// NullReferenceException here, after Behaviour is already set.
			this.Owner = behaviour.gameObject;
		}

		public abstract void RegisterForChatOptions( UnityAction onChatOptionsAction );
		public abstract void DeregisterForChatOptions( UnityAction onChatOptionsAction );

		public abstract void RegisterForOptionlessChat( UnityAction onOptionlessChatAction );
		public abstract void DeregisterForOptionlessChat( UnityAction onOptionlessChatAction );

		public abstract void RegisterForStart( UnityAction onStartAction );
		public abstract void DeregisterForStart( UnityAction onStartAction );
		
		public abstract void RegisterForVisited( UnityAction<string> onVisitedAction );
		public abstract void DeregisterForVisited( UnityAction<string> onVisitedAction );
		
		public abstract void RegisterForComplete( UnityAction<string> onCompleteAction );
		public abstract void DeregisterForComplete( UnityAction<string> onCompleteAction );
		
		// use this if you want to get a callback after all the text dialogue has run.
		public abstract void RegisterForDialogueComplete( UnityAction<string> onDialogueCompleteAction );
		public abstract void DeregisterForDialogueComplete( UnityAction<string> onDialogueCompleteAction );
		public abstract void DeregisterAll();

		public abstract bool IsDialogueRunning();
		
		public abstract void SelectedOption ( int dialogueIndex );
		
		public abstract void Run( IDialogueGameEvent dialogueEvent );
		public abstract void Stop();
		public abstract void Release();
	}
}
