namespace PRIBEVAN
{
	using System;
	using UnityEngine;

	/// <summary>
	/// Game property which was set from within the inspector.
	/// </summary>
	[Serializable]
	public class GamePropertyInspectorAdapter : AbstractGamePropertyInspectorAdapter
	{
	}
}
