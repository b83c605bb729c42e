namespace PRIBEVAN
{
	using UnityEngine;
	using UnityEngine.Events;
	using TMPro;
	using Debug = PRIBEVAN.Log;

	/// <summary>
	/// A named panel which shows dialogue text and answers while a dialogue runs.
	/// </summary>
	public abstract class AbstractDialoguePanel : AbstractNamedPanel
	{
		[SerializeField] protected TextMeshProUGUI _uiText;
		[SerializeField] protected TextMeshProUGUI _waitingText;
		[SerializeField] protected DialogueAnswers _dialogueAnswers;

		/// <summary>
		/// Access the text on this panel.
		/// </summary>
		public TextMeshProUGUI Text
		{
			get { return _uiText; }
			set { _uiText = value; }
		}

		/// <summary>
		/// Access the waiting text on this panel.
		/// </summary>
		public TextMeshProUGUI WaitingText
		{
			get { return _waitingText; }
			set { _waitingText = value; }
		}

		public DialogueAnswers DialogueAnswers { get { return _dialogueAnswers; } }

		public abstract AbstractPanel SpeechPanel { get; }

		public abstract AbstractPanel OptionsPanel { get; }

		public abstract void SetSpeechPanelEnableState(bool state, float afterTime = 0);

		public abstract void SetOptionsPanelEnabledState(bool state, float afterTime = 0);

		public abstract void ChangeSpeechPanel(AbstractPanel newPanel, bool enableNewPanel = true);

		#region Register
		/// <summary>
		/// Perform a register on the Engine.
		/// </summary>
		protected override void OnRegister()
		{
			base.OnRegister();
			// Registered by type and by name so other systems can look the panel up either way.
			Game.Register<AbstractDialoguePanel>(this, false);
			Game.RegisterByName<AbstractDialoguePanel>(this, false);
		}

		protected override void OnGameLoaded()
		{
			// Subscribed on game load rather than in Awake so the dialogue service exists by then.
			Singleton<DialogueService>.Instance.RegisterForStart(OnDialogueStart);
			Singleton<DialogueService>.Instance.RegisterForChatOptions(OnDialogueChatOptions);
			Singleton<DialogueService>.Instance.RegisterForOptionlessChat(OnDialogueOptionlessChat);
			Singleton<DialogueService>.Instance.RegisterForComplete(OnDialogueComplete);
			base.OnGameLoaded();
		}

		private void OnDestroy()
		{
			// The dialogue service outlives the panel, so the listeners added at game load go with it.
			if (Singleton<DialogueService>.HasInstance(false))
			{
				Singleton<DialogueService>.Instance.DeregisterForStart(OnDialogueStart);
				Singleton<DialogueService>.Instance.DeregisterForChatOptions(OnDialogueChatOptions);
				Singleton<DialogueService>.Instance.DeregisterForOptionlessChat(OnDialogueOptionlessChat);
				Singleton<DialogueService>.Instance.DeregisterForComplete(OnDialogueComplete);
			}
		}

		#region Dialogue

		protected virtual void OnDialogueStart()
		{
            // The panel is shown on every dialogue start and hidden on completion; overrides that
            // skip the base call must do this themselves.
            Enable();
		}

		protected virtual void OnDialogueOptionlessChat()
		{
		}

		protected virtual void OnDialogueChatOptions()
		{
		}

		protected virtual void OnDialogueComplete(string dialogue)
		{
            Disable();
		}

		#endregion

		#endregion
	}
}
