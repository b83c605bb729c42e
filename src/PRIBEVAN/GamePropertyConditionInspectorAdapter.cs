namespace PRIBEVAN
{
	using System;
	using UnityEngine;
	using UnityEngine.Serialization;
	using Object = UnityEngine.Object;

	/// <summary>
	/// Game property which was set from within the inspector.
	/// </summary>
	[Serializable]
	public class GamePropertyConditionInspectorAdapter : AbstractGamePropertyInspectorAdapter
	{
		/// <summary>
		/// Operator to use for this conditional property.
		/// </summary>
		[SerializeField]
		private ConditionalOperator _operator;
	}
}
