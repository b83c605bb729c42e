/*
 * Tracks how far an Animator state has played and sends AnimationStarted and AnimationCompleted
 * messages about it. OnStateEnter stores the animator, state info and layer and resets the
 * progress mask to Started. OnStateUpdate picks an end point from the sign of the animator speed
 * and calls OnRun or OnComplete on every update. OnStateExit completes the state if it never
 * reached its end. DispatchEvent uses the serialized mode to choose which GameObjects receive each
 * message, always passing the animator and the stored state info.
 */
using UnityEngine;

using Object = UnityEngine.Object;
using PRIBEVAN.Events;

using System.Collections.Generic;

namespace PRIBEVAN.Anims
{
	public class DispatchAnimationEvents : StateMachineBehaviour
	{
		/// <summary>
		/// When set, every OnComplete call also calls Animator.Play on the stored state's full path
		/// hash.
		/// </summary>
		[SerializeField] private bool _holdOnComplete;
		/// <summary>
		/// When set, the first return to running after completion sends AnimationStarted again, and
		/// the first completion after that sends AnimationCompleted. OnStateExit then calls
		/// OnComplete even if the state is already complete.
		/// </summary>
		[SerializeField] private bool _fireAfterLoop;
		[SerializeField]
		private DispatchAnimationEventMode _dispatchMode;

		/// <summary>
		/// Flags are combined with |. OnStateEnter resets the mask to Started, and OnComplete
		/// clears Completed once after a loop.
		/// </summary>
		private AnimationProgressMask _progressMask;
		private AnimatorStateInfo _stateInfo;
		private Animator _animator;
		private int _layerIndex;
		private float _startPoint;
		private float _endPoint = 1f;

		public override string ToString()
		{
			return _progressMask.ToString();
		}

		public bool IsRunningForwards()
		{
			// Mathf.Sign returns 1 for zero, so a paused animator (speed 0) counts as running
			// forwards.
			return AnimationDirection == 1f ? true : false;
		}

		public bool IsRunningBackwards()
		{
			return AnimationDirection == -1f ? true : false;
		}

		public float AnimationDirection
		{
			get
			{
				// Reads the animator stored in OnStateEnter, so it is only usable after the state
				// has been entered.
				return Mathf.Sign( _animator.speed );
			}
		}

		public bool IsCompleted()
		{
			return Has( AnimationProgressMask.Completed );
		}

		public bool IsRunning()
		{
			return Has( AnimationProgressMask.Running );
		}

		/// <summary>
		/// True when every bit of progress is set. Started is compared by equality instead, so it
		/// holds only while no other flag has been added since entry.
		/// </summary>
		public bool Has( AnimationProgressMask progress )
		{
			if( progress == AnimationProgressMask.Started )
			{
				return _progressMask == AnimationProgressMask.Started;
			}
			return (_progressMask & progress) == progress ? true : false;
		}

		private void OnRun()
		{
			// The first running update of an entry sets Running and sends AnimationStarted.
			if( Has( AnimationProgressMask.Running ) == false )
			{
				_progressMask |= AnimationProgressMask.Running;
				DispatchEvent<AnimationStarted>();
			}

			// A running update seen while Completed is still set marks the start of a loop.
			// Looping is never cleared until the next entry, so this branch runs once per entry.
			if( Has( AnimationProgressMask.Completed ) && Has( AnimationProgressMask.Looping ) == false )
			{
				_progressMask |= AnimationProgressMask.Looping;
				if( _fireAfterLoop )
				{
					DispatchEvent<AnimationStarted>();
				}
			}
		}

		/// <summary>
		/// Arguments go in the order animator, then state info, which is the order AnimationStarted
		/// and AnimationCompleted validate. The Broadcast and GameObject modes use extension
		/// methods on the animator's GameObject. The other modes build an owner list for the static
		/// dispatcher of TMessage.
		/// </summary>
		private void DispatchEvent<TMessage>() where TMessage : class, IMessageDispatcher, new()
		{
			if( _dispatchMode == DispatchAnimationEventMode.Broadcast )
			{
				_animator.gameObject.Broadcast<TMessage>( _animator, _stateInfo );
				return;
			}

			if( _dispatchMode == DispatchAnimationEventMode.GameObject )
			{
				_animator.gameObject.Dispatch<TMessage>( _animator, _stateInfo );
				return;
			}

			IEnumerable<GameObject> owners = null;

			switch( _dispatchMode )
			{
				case DispatchAnimationEventMode.IncludeChildren:
				{
					owners = _animator.gameObject.GetSelfAndChildren( true );
					break;
				}
				case DispatchAnimationEventMode.ParentAndChildren:
				{
					// This mode and Parent read transform.parent, so the animator's GameObject
					// needs a parent.
					owners = _animator.gameObject.transform.parent.gameObject.GetSelfAndChildren( true );
					break;
				}
				case DispatchAnimationEventMode.Parent:
				{
					owners = new[] { _animator.gameObject.transform.parent.gameObject };
					break;
				}
			}

			// A mode not matched by the switch leaves owners null, and nothing is sent.
			if( owners != null )
			{
				MessageManager.GetDispatcherStatic<TMessage>().Dispatch( owners, _animator, _stateInfo );
			}
		}

		private void CompleteAnimation()
		{
			_progressMask |= AnimationProgressMask.Completed;
			DispatchEvent<AnimationCompleted>();
		}

		private void OnComplete()
		{
			// Completion is sent only while Completed is unset, which keeps repeated end-of-state
			// updates from sending it again.
			if( Has( AnimationProgressMask.Completed ) == false )
			{
				CompleteAnimation();
			}

			if( _holdOnComplete )
			{
				_animator.Play( _stateInfo.fullPathHash );
			}

			// After a loop has started, the first completion sets Looped and clears Completed. A
			// later OnComplete call therefore passes the check above and sends AnimationCompleted
			// again through CompleteAnimation.
			if( Has( AnimationProgressMask.Looping ) && Has( AnimationProgressMask.Looped ) == false )
			{
				_progressMask |= AnimationProgressMask.Looped;
				_progressMask &= ~AnimationProgressMask.Completed;
				if( _fireAfterLoop )
				{
					DispatchEvent<AnimationCompleted>();
				}
			}
		}

		public override void OnStateEnter( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
		{
			_animator = animator;
			// AnimatorStateInfo is a struct, so this is a snapshot from entry time. Every message
			// sent for this entry uses it.
			_stateInfo = stateInfo;
			_layerIndex = layerIndex;
			_progressMask = AnimationProgressMask.Started;
		}

		public override void OnStateExit( Animator         animator,
											AnimatorStateInfo stateInfo,
											int               layerIndex )
		{
			// Leaving before the end point was reached, for example through a transition part-way
			// through, still completes the state.
			if( Has( AnimationProgressMask.Completed ) == false || _fireAfterLoop )
			{
				OnComplete();
			}
		}

		public override void OnStateUpdate( Animator         animator,
											AnimatorStateInfo stateInfo,
											int               layerIndex )
		{
			// Going forwards with end point 1, a normalizedTime of 0.4 calls OnRun, and 1.0 or
			// more calls OnComplete on every later update.
			if( IsRunningForwards() )
			{
				_startPoint = 0f;
				_endPoint   = 1f;
			}
			else
			{
				_startPoint = 1f;
				_endPoint   = 0f;
			}

			// The end point is 0 when backwards, so normalizedTime above 0 counts as running and 0
			// or less as complete.
			if( IsRunningForwards() ? stateInfo.normalizedTime < _endPoint : stateInfo.normalizedTime > _endPoint )
			{
				OnRun();
			}
			else
			{
				OnComplete();
			}
		}
	}
}
