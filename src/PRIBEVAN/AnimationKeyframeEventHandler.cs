/*
 * Runs this handler's commands when an animation keyframe event arrives with a matching name, and
 * gives editor help text graded by whether a DispatchAnimationKeyframeEvents component sits above
 * this object and whether the object is active.
 */
using System.Text.RegularExpressions;
using PRIBEVAN.Events;
using Rewired;
using UnityEngine;
using UnityEngine.Serialization;

namespace PRIBEVAN
{
	public class AnimationKeyframeEventHandler : AbstractHandler, IAnimationKeyframe
	{
		[Header( "Intercept Events" )]
		[MenuMethod( nameof(Refresh) )]
		[GameEvent( AllowNull = true, Default = null )]
		[SerializeField]
		private string _named;

		[SerializeField]
		private string _matchingRegex;

		protected override void Refresh()
		{
			// Refresh is the menu action bound to _named and simply clears it, leaving only the
			// regex test.
			_named = null;
		}

		public override HandlerMessageType GetHelpTextType()
		{
			// Searching with includeInactive true means a dispatcher on an inactive object still
			// counts, so only its absence yields Error.
			var hasDispatch = gameObject.GetComponentInParent<DispatchAnimationKeyframeEvents>( true );
			var isActive = gameObject.activeInHierarchy;

			if (!hasDispatch)
			{
				return HandlerMessageType.Error;
			}

			// Checked after the dispatcher test, so a missing dispatcher is reported as Error even
			// when this object is also inactive.
			if (!isActive)
			{
				return HandlerMessageType.Warning;
			}

			return HandlerMessageType.Info;
		}

		public override string GetHelpText()
		{
			var messageType = GetHelpTextType();
			var helpText = base.GetHelpText();

			switch (messageType)
			{
				case HandlerMessageType.Info:
				{
					helpText += $"Commands will run when the {nameof(Animation)} component on '{gameObject.GetComponentInParent<DispatchAnimationKeyframeEvents>().name}' dispatches a {nameof(GameEvent)}.\n\nThe event name should match, otherwise the event will be ignored";
					break;
				}
				case HandlerMessageType.Warning:
				{
					helpText += $"The dispatcher on the parent object '{gameObject.GetComponentInParent<DispatchAnimationKeyframeEvents>( true ).name} is disabled, so we will not hear about any animation keyframe events";
					break;
				}
				case HandlerMessageType.Error:
				{
					helpText += $"There is no '{typeof( DispatchAnimationKeyframeEvents )}' component above this component{gameObject.name}. I will never recieve any keyframe event messages :(";
					break;
				}
				default:
				{
					return "Unhandled message type";
				}
			}

			return helpText;
		}

		/// <summary>
		/// Runs when the keyframe event equals _named, or else matches _matchingRegex.
		/// </summary>
		public void AnimationKeyframe( string keyframeEvent )
		{
			// Each test is skipped when its field is empty, and Run fires at most once per call;
			// e.g. with _named empty and _matchingRegex "^Foot", "FootLeft" runs but "LeftFoot"
			// does not.
			if (!string.IsNullOrEmpty( _named ) && _named == keyframeEvent)
			{
				Run();
				return;
			}

			if (!string.IsNullOrEmpty( _matchingRegex ) && Regex.IsMatch( keyframeEvent, _matchingRegex ))
			{
				Run();
				return;
			}
		}
	}
}
