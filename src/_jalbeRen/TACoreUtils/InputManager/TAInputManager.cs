/*
 * Keeps one persistent input manager that reads Rewired's players in Awake and wraps them in a
 * TAInputPC, through which most per-action queries are routed. Every query overload turns player
 * number 0 into 1, so the first player can be addressed as 0 or 1. Each frame, Update watches
 * whether player 1 has a joystick. While it is missing, a timed coroutine runs and the button
 * prompt sprites may switch to PC. When the joystick comes back, the prompts switch to the pad
 * type found from its hardware GUID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using _jalbeRen.TACoreUtils.Core;
using _jalbeRen.TACoreUtils.UI;
using Rewired;
using System;
using Debug = UnityEngine.Debug;

namespace _jalbeRen.TACoreUtils.InputManager
{
    public class TAInputManager : PersistentSingleton<TAInputManager>
    {
        /// <summary>
        /// Pad family found by GetJoysticType; CheckControllerType maps it to a ButtonInfo sprite
        /// type.
        /// </summary>
        public enum GAMEDPAD_TYPE
        {
            XBOX,
            PS,
            NX
        }
        /// <summary>
        /// When set, losing player 1's joystick switches every registered sprite controller to PC
        /// prompts.
        /// </summary>
        public bool setPCwhenControllerisNull;
        private TAInputBase m_inputController;

        /// <summary>
        /// Length in seconds of each wait cycle while player 1 has no joystick; zero or a negative
        /// value turns the watch in Update off.
        /// </summary>
        [SerializeField]
        protected float m_waitDisconnected = 5f;

        [SerializeField]
        protected bool m_isSinglePlayer = true;

        /// <summary>
        /// Each entry gets OnEnableButton from SetSprites whenever the prompt type changes.
        /// </summary>
        [SerializeField]
        public List<TASpriteButtonController> m_spriteController = new List<TASpriteButtonController>();


        /// <summary>
        /// Static, so a change applies to every reader; this class does not apply these values
        /// itself.
        /// </summary>
        public static float m_rightAxisDeadZone = .4f;
        public static float m_LeftAxisDeadZone = .5f;
        public static float m_triggerDeadZone = .4f;

        /// <summary>
        /// The same array is handed to TAInputPC, so both objects read the same Player instances.
        /// </summary>
        private Player[] m_inputDevices;
        /// <summary>
        /// Non-null only while a wait cycle runs; Update uses it as the "waiting for controller"
        /// flag.
        /// </summary>
        private Coroutine m_waitControllerCoroutine;

  
        protected override void Awake()
        {
            base.Awake();
            // Index 0 is assigned without a check, so Rewired must define at least one player.
            m_inputDevices = new Player[ReInput.players.playerCount];
            m_inputDevices[0] = ReInput.players.GetPlayer(0);
            if (ReInput.players.playerCount > 1)
            {
                for (int i = 1; i < ReInput.players.playerCount; i++)
                    m_inputDevices[i] = ReInput.players.GetPlayer(i);
            }
            // Only a TAInputPC is created here, and most per-action queries below go through it.
            m_inputController = new TAInputPC() { InputDevices = m_inputDevices };
        }

        public bool IsAsiaRegion()
        {
            return false;
        }

        public GAMEDPAD_TYPE GetJoysticType()
        {
            // Only player 1's first joystick decides; with no joystick, or with a GUID string that
            // matches none of the fixed lists, the result is XBOX.
            if (m_inputDevices[0].controllers.Joysticks == null || m_inputDevices[0].controllers.Joysticks.Count == 0)
                return GAMEDPAD_TYPE.XBOX;
            else if (m_inputDevices[0].controllers.Joysticks[0].hardwareTypeGuid.ToString() == "d74a350e-fe8b-4e9e-bbcd-efff16d34115" || m_inputDevices[0].controllers.Joysticks[0].hardwareTypeGuid.ToString() == "19002688-7406-4f4a-8340-8d25335406c8")
                return GAMEDPAD_TYPE.XBOX;
            else if (m_inputDevices[0].controllers.Joysticks[0].hardwareTypeGuid.ToString() == "c3ad3cad-c7cf-4ca8-8c2e-e3df8d9960bb" || m_inputDevices[0].controllers.Joysticks[0].hardwareTypeGuid.ToString() == "71dfe6c8-9e81-428f-a58e-c7e664b7fbed" || m_inputDevices[0].controllers.Joysticks[0].hardwareTypeGuid.ToString() == "cd9718bf-a87a-44bc-8716-60a0def28a9f" || m_inputDevices[0].controllers.Joysticks[0].hardwareTypeGuid.ToString() == "5286706d-19b4-4a45-b635-207ce78d8394")
                return GAMEDPAD_TYPE.PS;
            else if (m_inputDevices[0].controllers.Joysticks[0].hardwareTypeGuid.ToString() == "3eb01142-da0e-4a86-8ae8-a15c2b1f2a04" || m_inputDevices[0].controllers.Joysticks[0].hardwareTypeGuid.ToString() == "605dc720-1b38-473d-a459-67d5857aa6ea" || m_inputDevices[0].controllers.Joysticks[0].hardwareTypeGuid.ToString() == "521b808c-0248-4526-bc10-f1d16ee76bf1" || m_inputDevices[0].controllers.Joysticks[0].hardwareTypeGuid.ToString() == "7bf3154b-9db8-4d52-950f-cd0eed8a5819" || m_inputDevices[0].controllers.Joysticks[0].hardwareTypeGuid.ToString() == "1fbdd13b-0795-4173-8a95-a2a75de9d204")
                return GAMEDPAD_TYPE.NX;
            else
                return GAMEDPAD_TYPE.XBOX;

        }

        /// <summary>
        /// Lets the method be run from the component's context menu in the Unity editor.
        /// </summary>
        [ContextMenu("SETASIA")]
        public void SetPS4AsiaControllerMap()
        {
            // These diagnostics are logged at error level; IsAsiaRegion returns false here, so the
            // first message reports the non-Asia text.
            Debug.LogError("Is Asia region?: " + (IsAsiaRegion() ? "TAInputManager SetPS4AsiaControllerMap IsAsiaRegion" : "TAInputManager SetPS4AsiaControllerMap ISNOT ASIAREGION"));
            Debug.LogError("ReInput.players.playerCount: " + ReInput.players.playerCount.ToString());

            // For every player all maps are disabled first, then only maps in the "Asia" category
            // are enabled, so maps in other categories stop responding.
            for (int i = 0; i < ReInput.players.playerCount; i++)
            {
                var player = ReInput.players.GetPlayer(i);
                player.controllers.maps.SetAllMapsEnabled(false);
                player.controllers.maps.SetMapsEnabled(true, "Asia");
            }
            // Reads the id of player 1's first joystick, so it throws if that player has no
            // joystick.
            ReInput.players.GetPlayer(0).controllers.maps.LoadMap(ControllerType.Joystick, m_inputDevices[0].controllers.Joysticks[0].id, "Default", "Asia", true);
        }

        void Update()
        {
            // A non-positive wait skips the whole check, including the sprite switching.
            if (m_waitDisconnected <= 0)
                return;
            // With the 5 s default, a disconnect at t=0 starts a cycle and sets PC prompts; at t=5
            // the cycle clears its handle, and the next frame starts a new one if the joystick is
            // still missing.
            if (!m_inputController.IsControllerConnected(1))
            {
                if (m_waitControllerCoroutine == null)
                {
                    m_waitControllerCoroutine = StartCoroutine(OnWaitForSecs());
                    if (setPCwhenControllerisNull)
                        SetSprites(ButtonInfo.TYPES.PC);
                }

            }
            else
            {
                // Prompts are only refreshed when the reconnect is seen while a cycle handle is
                // set; the handle is null for at most the frame between two cycles.
                if (m_waitControllerCoroutine != null)
                {
                    StopCoroutine(m_waitControllerCoroutine);
                    m_waitControllerCoroutine = null;
                    SetSprites(CheckControllerType());
                }
            }
        }

        /// <summary>
        /// Unknown pad types fall back to XB, matching the XBOX default in GetJoysticType.
        /// </summary>
        public ButtonInfo.TYPES CheckControllerType()
        {
            switch (GetJoysticType())
            {
                case GAMEDPAD_TYPE.XBOX:
                    return ButtonInfo.TYPES.XB;
                case GAMEDPAD_TYPE.PS:
                    return ButtonInfo.TYPES.PS;
                case GAMEDPAD_TYPE.NX:
                    return ButtonInfo.TYPES.NX;
                default:
                    return ButtonInfo.TYPES.XB;
            }
        }

        void SetSprites(ButtonInfo.TYPES type)
        {
            for (int i = 0; i < m_spriteController.Count; i++)
            {
                m_spriteController[i].OnEnableButton(type);
            }
        }

        IEnumerator OnWaitForSecs()
        {
            yield return new WaitForSeconds(m_waitDisconnected);
            // Clearing the handle lets Update start a new cycle on the next frame if the joystick
            // is still missing.
            m_waitControllerCoroutine = null;
        }

        public bool IsAnyButtonDown()
        {
            // Reads player 1 directly instead of going through m_inputController.
            return m_inputDevices[0].GetAnyButtonDown();
        }
        public void OnSetUp1Player()
        {
        }

        public void OnSetUp2Player()
        {
        }

        public void OnShow2PWidget(Action onFinished, Action onCanceled, int playerNum)
        {

            // Unlike the two setup methods above, this one forwards to the input controller.
            m_inputController.OnShow2PWidget(onFinished, onCanceled, playerNum);
        }
        public Player GetRewiredPlayer(int playerNum = 1)
        {
            // Player 0 is not remapped here, so it indexes -1 and throws.
            return m_inputDevices[playerNum - 1];
        }

        public bool IsControllerConnected(int playerNum)
        {
            // Here 0 and 1 both map to the first player, while the base class sends 0 to the
            // second player.
            if (playerNum <= 1)
            {
                if (m_inputDevices[0].controllers.Joysticks.Count > 0)
                    return true;
                else return false;
            }
            else
            {
                if (m_inputDevices[1].controllers.Joysticks.Count > 0)
                    return true;
                else return false;
            }
        }

        public float GetAxisRaw(string actionName)
        {
            return GetAxisRaw(1, actionName);
        }
        public float GetAxisRaw(int playerNum, string actionName)
        {
            // A player number of 0 becomes 1, so 0 and 1 both read the first player; every
            // per-player query below uses the same rule.
            return m_inputController.GetAxisRaw(playerNum == 0 ? 1 : playerNum, actionName);
        }

        public float GetAxis(string actionName)
        {
            return GetAxis(1, actionName);
        }
        public float GetAxis(int playerNum, string actionName)
        {
            return m_inputController.GetAxis(playerNum == 0 ? 1 : playerNum, actionName);
        }

        public bool GetDoublePress(string actionName)
        {
            // Passes 0, which the overload below turns into player 1.
            return GetDoublePress(0, actionName);
        }

        public bool GetDoublePress(int playerNum, string actionName)
        {
            return m_inputController.GetDoublePress(playerNum == 0 ? 1 : playerNum, actionName);
        }

        public float GetButtonTimedPress(string actionName)
        {
            return GetButtonTimedPress(0, actionName);
        }
        public float GetButtonTimedPress(int playerNum, string actionName)
        {
            return m_inputController.GetButtonTimedPress(playerNum == 0 ? 1 : playerNum, actionName);
        }

        public bool GetButton(string actionName)
        {
            return GetButton(1, actionName);
        }
        public bool GetButton(int playerNum, string actionName)
        {
            return m_inputController.GetButton(playerNum == 0 ? 1 : playerNum, actionName);
        }

        public bool GetAnyButtonUp(int playerNum = 1)
        {
            // Defaults to player 1, and 0 also reaches player 1.
            return m_inputController.GetAnyButtonUp(playerNum == 0 ? 1 : playerNum);
        }

        public bool GetButtonUp(string actionName)
        {
            return GetButtonUp(0, actionName);
        }
        public bool GetButtonUp(int playerNum, string actionName)
        {
            return m_inputController.GetButtonUp(playerNum == 0 ? 1 : playerNum, actionName);
        }
        public bool GetButtonPrev(string actionName)
        {
            return GetButtonPrev(0, actionName);
        }
        public bool GetButtonPrev(int playerNum, string actionName)
        {
            return m_inputController.GetButtonPrev(playerNum == 0 ? 1 : playerNum, actionName);
        }

        public bool GetButtonDown(string actionName)
        {
            return GetButtonDown(0, actionName);
        }


        public bool GetAnyButtonDown(int playerNum = 1)
        {
            return m_inputController.GetAnyButtonDown(playerNum == 0 ? 1 : playerNum);
        }

        public bool GetButtonDown(int playerNum, string actionName)
        {
            return m_inputController.GetButtonDown(playerNum == 0 ? 1 : playerNum, actionName);
        }

        public bool GetButtonsDownOR(int playerNum, string[] actionsName)
        {
            // True at the first listed action pressed this frame, for the normalized player.
            return m_inputController.GetButtonsDownOR(playerNum == 0 ? 1 : playerNum, actionsName);
        }
    }
}
