namespace PRIBEVAN
{
	using UnityEngine;
	using TMPro;

	/// <summary>
	/// A single dialogue answer with its text box.
	/// </summary>
	public class DialogueAnswer : ManagedBehaviour
	{
		/// <summary>
		/// Text shown for this answer; the dialogue answers component sets it and its text
		/// direction.
		/// </summary>
		[SerializeField] private TextMeshProUGUI _textBox;

		public TextMeshProUGUI TextBox { get { return _textBox; } }
	}
}
