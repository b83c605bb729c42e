/*
 * Delivers a keyframe message carrying one string to IAnimationKeyframe handlers on the target
 * through ExecuteEvents. The message is dropped if args[0] does not validate as a string.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using Object = UnityEngine.Object;

namespace PRIBEVAN.Events
{
	public class AnimationKeyframe : BaseMessageDispatcher
	{
		protected override void DispatchInternal( GameObject target, MessageData eventData, params object[] args )
		{
			if( ValidateMessageArg( args, 0, typeof( string ) ) == false ) return;
			ExecuteEvents.Execute<IAnimationKeyframe>(
				target,
				eventData,
				( handler, data ) => handler.AnimationKeyframe( (string)args[0] )
			);
		}
	}
}
