/*
 * Delivers the completion message to IAnimationCompleted handlers on the target through Unity's
 * ExecuteEvents. It first checks that args holds an Animator at index 0 and an AnimatorStateInfo
 * at index 1; if either check fails, nothing is delivered.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using Object = UnityEngine.Object;

namespace PRIBEVAN.Events
{
	public class AnimationCompleted : BaseMessageDispatcher
	{
		protected override void DispatchInternal( GameObject target, MessageData eventData, params object[] args )
		{
			if( ValidateMessageArg( args, 0, typeof( Animator ) ) == false ) return;
			if( ValidateMessageArg( args, 1, typeof( AnimatorStateInfo ) ) == false ) return;

			ExecuteEvents.Execute<IAnimationCompleted>(
				target,
				eventData,
				( handler, data ) => handler.AnimationCompleted( (Animator)args[0], (AnimatorStateInfo)args[1] )
			);
		}
	}
}
