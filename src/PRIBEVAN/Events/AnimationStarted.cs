/*
 * Delivers the start message to IAnimationStarted handlers on the target through ExecuteEvents.
 * Nothing is delivered unless args holds an Animator at index 0 and an AnimatorStateInfo at index
 * 1.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using Object = UnityEngine.Object;

namespace PRIBEVAN.Events
{
	public class AnimationStarted : BaseMessageDispatcher
	{
		protected override void DispatchInternal( GameObject target, MessageData eventData, params object[] args )
		{
			if( ValidateMessageArg( args, 0, typeof( Animator ) ) == false ) return;
			if( ValidateMessageArg( args, 1, typeof( AnimatorStateInfo ) ) == false ) return;

			ExecuteEvents.Execute<IAnimationStarted>(
				target,
				eventData,
				( handler, data ) => handler.AnimationStarted( (Animator)args[0], (AnimatorStateInfo)args[1] )
			);
		}
	}
}
