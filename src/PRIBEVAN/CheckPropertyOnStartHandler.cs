/*
 * At Start, reads a global property by name and runs this handler's commands either
 * unconditionally, when the operator is None, or only when the property satisfies the condition
 * built from the operator and the comparison value.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace PRIBEVAN
{
	public class CheckPropertyOnStartHandler : AbstractHandler
	{
		[MenuMethod( nameof(Refresh) )]
		[GlobalProperty]
		[FormerlySerializedAs( "_propertyName" )]
		[SerializeField]
		private string _name;

		[SerializeField]
		private ConditionalOperator _condition;

		[SerializeField]
		private GamePropertyConditionalValue _is;

		/// <summary>
		/// Built in OnStart, and only when the operator is not None.
		/// </summary>
		private GamePropertyCondition _conditional;


		protected override void OnAwake()
		{
			base.OnAwake();
		}

		protected override void OnStart()
		{
			base.OnStart();

			// With no name set nothing runs, not even the unconditional case.
			if (string.IsNullOrEmpty( _name ))
			{
				return;
			}

			if (_condition != ConditionalOperator.None)
			{
				_conditional = GamePropertyConditionalValue.CreateConditional( _name, _condition, _is );
			}

			var property = GlobalProperties.Instance.GetGameProperty( _name, false );

			CheckProperty( property );
		}

		protected virtual void CheckProperty( GameProperty property )
		{
			if (_condition == ConditionalOperator.None)
			{
				Run();
				return;
			}

			if (_conditional != null)
			{
				if (property != null && property.Evaluate( _conditional ))
				{
					Run();
				}
			}
			else
			{
				Log.Error( "Property", $"Tried to assess changed property '{property.Name}' but the condition was null. Was there an error in creating it?", gameObject );
			}
		}
	}
}
