/*
 * Sets up Rewired players for PC: player 0 always gets the keyboard, and joysticks go to players
 * in the order ReInput lists them. The two-player widget shows nothing and at once reports success
 * or cancellation from the joystick count. The vibration overrides do nothing on this input.
 */
using UnityEngine;
using Rewired;

namespace _jalbeRen.TACoreUtils.InputManager
{
    public class TAInputPC : TAInputBase
    {

        public override void OnSetUp1Player()
        {
            m_players[0].controllers.hasKeyboard = true;
            for (int i = 1; i < m_players.Length; i++)
            {
                m_players[i].controllers.hasKeyboard = false;
            }

            int currrentJoystickID = 0;
            foreach (Joystick joystick in ReInput.controllers.Joysticks)
            {

                // The counter starts at 0 and counts down, so only the first joystick is added, to
                // player 0, before returning; with no joysticks the keyboard is player 0's only
                // device here.
                m_players[currrentJoystickID].controllers.AddController(joystick, true);
                currrentJoystickID--;
                if (currrentJoystickID < 0)
                {
                    return;
                }
            }
        }

        public override void OnSetUp2Player()
        {
            m_players[0].controllers.hasKeyboard = true;
            m_players[1].controllers.hasKeyboard = false;

            int currrentPlayerID = 0;
            foreach (Joystick joystick in ReInput.controllers.Joysticks)
            {

                // Player 0 gets the first joystick and player 1 the second; any more are left
                // unassigned, and with one joystick player 1 gets no device here.
                m_players[currrentPlayerID].controllers.AddController(joystick, true);
                currrentPlayerID++;
                if(currrentPlayerID > 1)
                {
                    return;
                }
            }
        }

        public override void OnShow2PWidget(System.Action onFinished, System.Action onCanceled, int playerNum)
        {
            // playerNum is not used; with one joystick onCanceled runs at once, with two or more
            // onFinished does.
            if(ReInput.controllers.joystickCount < 2)
            {
                onCanceled();
            }
            else
            {
                onFinished();
            }
        }

        protected override void OnStopVibration(int playerControllerNum)
        {
            return;
        }

        protected override void OnVibrtePlayerController(float _intensity, int playerControllerNum)
        {
            return;
        }
   
    }
}
