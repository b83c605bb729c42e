namespace PRIBEVAN
{
	using UnityEngine;

	/// <summary>
	/// The dialogue panel a scene holds: a speech panel for the lines and an options panel for the
	/// answers.
	/// </summary>
	public class DialoguePanel : AbstractDialoguePanel
	{
		[SerializeField] private AbstractPanel _speechPanel;
		[SerializeField] private AbstractPanel _optionsPanel;

		public override AbstractPanel SpeechPanel { get { return _speechPanel; } }

		public override AbstractPanel OptionsPanel { get { return _optionsPanel; } }

		public override void SetSpeechPanelEnableState(bool state, float afterTime = 0)
		{
			_speechPanel.SetEnabled(state, afterTime);
		}

		public override void SetOptionsPanelEnabledState(bool state, float afterTime = 0)
		{
			_optionsPanel.SetEnabled(state, afterTime);
		}

		public override void ChangeSpeechPanel(AbstractPanel newPanel, bool enableNewPanel = true)
		{
			_speechPanel = newPanel;
			if (enableNewPanel)
			{
				_speechPanel.Enable();
			}
		}
	}
}
