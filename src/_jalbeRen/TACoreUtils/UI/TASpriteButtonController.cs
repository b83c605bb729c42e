/*
 * Shows the prompt for one input action in the style of the device currently in use. Start hides
 * every sprite and then calls CheckButton. CheckButton registers this object with TAInputManager
 * and enables the sprites whose ButtonInfo type matches the connected controller, or PC when none
 * is connected and setPCwhenControllerisNull is set. ShowGlyphs then looks up the action named in
 * showGlyphHelpForAction. ShowGlyphHelp either shows the keyboard object with the key name, or
 * writes the Rewired glyph onto the SpriteRenderer of the sprite that was just enabled. The glyph
 * step depends on that earlier activation.
 */
using Rewired;
using System;
using _jalbeRen.TACoreUtils.Core;
using _jalbeRen.TACoreUtils.InputManager;
using UnityEngine;

namespace _jalbeRen.TACoreUtils.UI
{
    [Serializable]
    public class ButtonInfo
	{
		/// <summary>
		/// Device families a prompt sprite can belong to. OnEnableButton compares entries against
		/// these.
		/// </summary>
		public enum TYPES { PS, XB, NX, PC, PS_JP };
		public GameObject m_spriteGO = null;
		public TYPES m_type = TYPES.XB;
	}

	public class TASpriteButtonController : MonoBehaviour
	{
		[SerializeField]
		protected ButtonInfo[] m_buttonSpriteInfo;

		[SerializeField]
		private GameObject m_keyboardGameObject;

		[SerializeField]
		protected TMPro.TextMeshPro m_textKeyCode;

        /// <summary>
        /// Update to localized texts for this variable.
        /// This is used to prefilled this variable, and the localization component add this text dinamically.
        /// </summary>
        public string showGlyphHelpForAction = "";

		private Player m_player;
		private Controller m_activeController;
		private Controller m_lastActiveController;

		protected void Start()
		{
			m_player = ReInput.players.GetPlayer(0);
			m_activeController = m_player.controllers.GetLastActiveController();

            // Set before CheckButton runs, so that with no controller connected the PC sprite is
            // shown. The flag lives on the shared singleton, so it also affects every other reader
            // of it.
            PersistentSingleton<TAInputManager>.Instance.setPCwhenControllerisNull = true;

            // Hide all prompt sprites first, so that CheckButton is the only step that turns any
            // on.
            for(int i =0; i < m_buttonSpriteInfo.Length; ++i)
			{
				if (m_buttonSpriteInfo[i].m_spriteGO != null){
					m_buttonSpriteInfo[i].m_spriteGO.SetActive(false);
				}
			}
			CheckButton();
		}

		/// <summary>
		/// Hides every sprite, then shows every entry of the given type. Several entries with the
		/// same type are all shown, and none are shown if no entry matches. Entries with no sprite
		/// object are logged as errors and skipped.
		/// </summary>
		public void OnEnableButton(ButtonInfo.TYPES type)
		{
			for(int i = 0; i < m_buttonSpriteInfo.Length; ++i)
			{
				if (m_buttonSpriteInfo[i] != null && m_buttonSpriteInfo[i].m_spriteGO != null)
				{
					m_buttonSpriteInfo[i].m_spriteGO.SetActive(false);
				}
				else
				{
					Debug.LogError("The UI button at: " + gameObject.name + " is not correctly assigned");
				}
			}
			for (int i = 0; i < m_buttonSpriteInfo.Length; ++i)
			{
				if (m_buttonSpriteInfo[i] != null && m_buttonSpriteInfo[i].m_type == type && m_buttonSpriteInfo[i].m_spriteGO != null)
				{
					m_buttonSpriteInfo[i].m_spriteGO.SetActive(true);
				}
			}
		}

		protected virtual void CheckButton()
		{
			if (m_keyboardGameObject != null)
			{
				m_keyboardGameObject.SetActive(false);
			}

			TAInputManager inputManager = PersistentSingleton<TAInputManager>.Instance;

			// Adds this controller to the input manager's m_spriteController collection.
			inputManager.m_spriteController.Add(this);

			if (!inputManager.IsControllerConnected(1))
			{
				if (inputManager.setPCwhenControllerisNull)
				{
					OnEnableButton(ButtonInfo.TYPES.PC);
				}
			}
			else
			{
				OnEnableButton(inputManager.CheckControllerType());
			}

			ShowGlyphs();
		}

		/// <summary>
		/// Returns the SpriteRenderer of the first entry that is active in the hierarchy, or null
		/// if that object has none. Later active entries are not examined.
		/// </summary>
		protected SpriteRenderer GetImageComponentCurrentButtonUI()
		{
			for (int i = 0; i < m_buttonSpriteInfo.Length; ++i)
			{
				if (m_buttonSpriteInfo[i] != null && m_buttonSpriteInfo[i].m_spriteGO.activeInHierarchy)
				{
					SpriteRenderer image = m_buttonSpriteInfo[i].m_spriteGO.GetComponent<SpriteRenderer>();
					
					if(image != null)
                    {
						return image;
                    }

					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Hides only the sprites that are currently active. It is used when the keyboard prompt
		/// takes their place.
		/// </summary>
		protected void DisableGamepadButtons()
		{
			for (int i = 0; i < m_buttonSpriteInfo.Length; ++i)
			{
				if (m_buttonSpriteInfo[i] != null && m_buttonSpriteInfo[i].m_spriteGO.activeInHierarchy)
				{
					m_buttonSpriteInfo[i].m_spriteGO.SetActive(false);
				}
			}
		}

        /// <summary>
        /// This function show the glyphs on the UI buttons.
        /// </summary>
		private void ShowGlyphs()
        {
			// Queries player 0 again rather than using m_player, so the glyph reflects the
			// controller that is active when ShowGlyphs runs.
			Player player = ReInput.players.GetPlayer(0);

			// Get the last active controller for the Player
			 
			Controller controller = player.controllers.GetLastActiveController();

			// If there is no "last active controller", just get the first joystick or keyboard.
			if (controller == null)
			{
				if (player.controllers.joystickCount > 0)
				{
					controller = player.controllers.Joysticks[0]; // just get the first joystick
				}
				else
				{
					controller = player.controllers.Keyboard;
				}
			}

			// With an empty action name no lookup happens, and the sprite chosen by OnEnableButton
			// stays as it is.
			if (!string.IsNullOrEmpty(showGlyphHelpForAction))
			{
				InputAction action = ReInput.mapping.GetAction(showGlyphHelpForAction);
				if (action != null)
				{
					ShowGlyphHelp(player, controller, action);
				}
				else
				{
					Debug.LogError("Action is not valid");
				}
			}
		}

        /// <summary>
        /// This function get the action map get the first element map with the action.
        /// </summary>
		private void ShowGlyphHelp(Player p, Controller controller, InputAction action)
		{
			if (p == null || controller == null || action == null)
			{
				return;
			}

			// Get the first ActionElementMap for the Player's current controller and Action
			ActionElementMap actionElementMap = p.controllers.maps.GetFirstElementMapWithAction(controller, action.id, true);

			if (actionElementMap == null)
            {
				return;
            }

			// Any controller that is not a joystick takes the text path: the gamepad sprites are
			// hidden, the keyboard object is shown and the key code name is written. For example,
			// KeyCode.Space shows "Space", while Return is shown as "Enter". If either keyboard
			// field is unassigned, nothing changes.
			if (controller.type != ControllerType.Joystick)
			{
				if(m_keyboardGameObject != null && m_textKeyCode != null)
                {
					DisableGamepadButtons();
					m_keyboardGameObject.SetActive(true);
					if(actionElementMap.keyCode == KeyCode.Return)
                    {
						m_textKeyCode.text = "Enter";
						return;
                    }
					m_textKeyCode.text = actionElementMap.keyCode.ToString();
                }
				return;
			}

			if (m_keyboardGameObject != null)
			{
				m_keyboardGameObject.SetActive(false);
			}

			// Change the glyph of the buttons here.

			Sprite glpyg = TAControllerGlpyhs.GetGlyph(((Joystick) controller).hardwareTypeGuid, actionElementMap.elementIdentifierId,  actionElementMap.axisRange);
			// The joystick's hardwareTypeGuid is matched against the joystick map Guids in the
			// glyph table. When nothing matches, the sprite chosen by OnEnableButton is kept.
			if (glpyg == null)
			{
                return;
            }

            // The glyph replaces the sprite on the first active prompt object, which is the one
            // OnEnableButton enabled.
            SpriteRenderer actualImage = GetImageComponentCurrentButtonUI();
			if(actualImage != null)
			{
				actualImage.sprite = glpyg;
			}
		}
	}
}
