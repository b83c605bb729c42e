/*
 * Wraps an array of Rewired Player objects so callers can query input by a 1-based player number,
 * which each query converts to index playerNum - 1. Subclasses supply player setup, the two-player
 * widget and the vibration motor calls. The short and long vibration helpers pair an intensity
 * constant with a duration. The joystick and keyboard checks near the end read ReInput directly
 * instead of the stored players.
 */
using Rewired;
using System;
using UnityEngine;

namespace _jalbeRen.TACoreUtils.InputManager
{
    public abstract class TAInputBase
    {
        /// <summary>
        /// Zero-based Rewired players, filled through InputDevices; the public queries take 1-based
        /// player numbers, so player 1 is index 0.
        /// </summary>
        protected Player[] m_players;

        /// <summary>
        /// Short pulses pair 0.2 s with intensity 100; long pulses pair 0.7 s with intensity 200.
        /// </summary>
        private float SHORT_VIB_TIME = 0.2f;
        private float LONG_VIB_TIME = 0.7f;
        private float SHORT_VIB_INTENSITY = 100f;
        private float LONG_VIB_INTENSITY = 200f;

        public abstract void OnSetUp1Player();
        public abstract void OnSetUp2Player();
        public abstract void OnShow2PWidget(Action onFinished, Action onCanceled, int playerNum);
        protected abstract void OnStopVibration(int playerControllerNum);

        /// <summary>
        /// Receives one of the intensity constants and the player number exactly as passed to
        /// OnVibrateShort or OnVibrateLong.
        /// </summary>
        protected abstract void OnVibrtePlayerController(float _intensity, int playerControllerNum);

        public Player[] InputDevices { get => m_players; set => m_players = value; }

        public bool IsControllerConnected(int playerNum)
        {
            // Only 1 selects the first player; any other value, including 0, reads index 1, which
            // needs at least two players in the array.
            if (playerNum == 1)
            {
                if (m_players[0].controllers.Joysticks.Count > 0)
                    return true;
                else return false;
            }
            else
            {
                if (m_players[1].controllers.Joysticks.Count > 0)
                    return true;
                else return false;
            }
        }

        public float GetAxisRaw(int playerNum, string axisName)
        {
            // playerNum is 1-based: 1 reads index 0, 2 reads index 1, and 0 would index -1 and
            // throw.
            return m_players[playerNum - 1].GetAxisRaw(axisName);
        }

        public float GetAxis(int playerNum, string axisName)
        {
            return m_players[playerNum - 1].GetAxis(axisName);
        }

        public bool GetButton(int playerNum, string actionName)
        {
            return m_players[playerNum - 1].GetButton(actionName);
        }

        public bool GetButtonPrev(int playerNum, string actionName)
        {
            return m_players[playerNum - 1].GetButtonPrev(actionName);
        }

        public float GetButtonTimedPress(int playerNum, string actionName)
        {
            // Rewired reports the pressed time as a double; it is narrowed to float here.
            return Convert.ToSingle(m_players[playerNum - 1].GetButtonTimePressed(actionName));
        }

        public bool GetDoublePress(int playerNum, string actionName)
        {
            return m_players[playerNum - 1].GetButtonDoublePressDown(actionName);
        }

        public bool GetAnyButtonDown(int playerNum = 1)
        {
            return m_players[playerNum - 1].GetAnyButtonDown();
        }

        public bool GetAnyButtonUp(int playerNum = 1)
        {
            return m_players[playerNum - 1].GetAnyButtonUp();
        }

        public bool GetButtonUp(int playerNum, string actionName)
        {
            return m_players[playerNum - 1].GetButtonUp(actionName);
        }

        public bool GetButtonDown(int playerNum, string actionName)
        {
            return m_players[playerNum - 1].GetButtonDown(actionName);
        }

        public bool GetButtonsDownOR(int playerNum, string[] actionsName)
        {
            // Stops at the first action whose press began this frame; an empty array returns
            // false.
            for (int i = 0; i < actionsName.Length; ++i)
            {
                if (GetButtonDown(playerNum, actionsName[i])) return true;
            }

            return false;
        }

        public bool IsAnyJoystickButtonPressed()
        {
            // Scans every joystick Rewired knows, not only those assigned to players, and a
            // nonzero value on axis 0 also counts, so a stick held off-centre reports true.
            if (ReInput.controllers.Joysticks.Count > 0)
            {
                for (int i = 0; i < ReInput.controllers.Joysticks.Count; i++)
                {
                    if (ReInput.controllers.Joysticks[i].GetAnyButton() || ReInput.controllers.Joysticks[i].GetAxis(0) != 0)
                    {
                        return true;
                    }
                }
                return false;
            }
            else return false;
        }

        public bool IsAnyKeyPressed()
        {
            // A disconnected keyboard always reports false.
            if (ReInput.controllers.Keyboard.isConnected)
            {
                if (ReInput.controllers.Keyboard.GetAnyButton())
                    return true;
                else
                    return false;
            }
            return false;
        }

        public void OnVibrateShort(int playerNum)
        {
            OnVibrtePlayerController(SHORT_VIB_INTENSITY, playerNum);
            // The intensity is sent before the duration is handed to the timing helper.
            OnStartCoroutine(playerNum, SHORT_VIB_TIME);
        }

        public void OnVibrateLong(int playerNum)
        {
            OnVibrtePlayerController(LONG_VIB_INTENSITY, playerNum);
            OnStartCoroutine(playerNum, LONG_VIB_TIME);
        }

        private void OnStartCoroutine(int playerNum, float vibrationTime)
        {
        }

        /// <summary>
        /// The stop helpers pass zero-based controller numbers: 1 for player 2 and 0 for player 1.
        /// </summary>
        private void OnStopVibrationP2()
        {
            OnStopVibration(1);
        }

        private void OnStopVibrationP1()
        {
            OnStopVibration(0);
        }
    }
}
