/*
 * Drives controller rumble for up to four Rewired players. Per player and channel, two sources add
 * up: one-shot effects, whose coroutines sample set curves into accumulators, and constant levels
 * set directly. Update sends each sum, scaled by m_multiplierForce, as a vibration lasting
 * deltaTime, then clears the one-shot accumulators so each sample is used once. Nothing is sent
 * while m_enabled is false or Time.timeScale is at or below 0.01.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using _jalbeRen.TACoreUtils.Core;

namespace _jalbeRen.TACoreUtils.InputManager
{
    public class TAinputVibration : PersistentSingleton<TAinputVibration>
    {
        private const int MAX_NUMBER_PLAYERS = 4;

        [SerializeField] public bool m_enabled = true;
        [SerializeField] public float m_multiplierForce = 1.0f;
        float[] m_leftMotor = new float[MAX_NUMBER_PLAYERS];
        float[] m_rightMotor = new float[MAX_NUMBER_PLAYERS];
        float[] m_leftTrigger = new float[MAX_NUMBER_PLAYERS];
        float[] m_rightTrigger = new float[MAX_NUMBER_PLAYERS];

        float[] m_constantLeftMotor = new float[MAX_NUMBER_PLAYERS];
        float[] m_constantRightMotor = new float[MAX_NUMBER_PLAYERS];
        float[] m_constantLeftTrigger = new float[MAX_NUMBER_PLAYERS];
        float[] m_constantRightTrigger = new float[MAX_NUMBER_PLAYERS];

        /// <summary>
        /// Marks a player with a one-shot effect in progress; set on every step of ApplyVibration
        /// and cleared when an effect ends.
        /// </summary>
        bool[] m_playerActiveVibration = new bool[MAX_NUMBER_PLAYERS];
        public enum VIBRATION_TYPE
        {
            Jump = 0,
            TrowDagger,
            Teleport,
            DestroyEnemie,
            Die,
            Sword,
            Wall,
            Slide,
        }
        /// <summary>
        /// Each curve gives intensity over seconds from the effect start, feeding Rewired motor
        /// indices 0 to 3 as Update uses them.
        /// </summary>
        [System.Serializable]
        public struct VibrationEffect
        {
            public VIBRATION_TYPE vibrationType;
            public AnimationCurve leftMotor;
            public AnimationCurve rightMotor;
            public AnimationCurve leftTrigger;
            public AnimationCurve rightTrigger;
        }

        /// <summary>
        /// Searched by ApplyVibration; when several entries share a type, the last one wins.
        /// </summary>
        [SerializeField] VibrationEffect[] VibrationEffects;

        int _lastPlayerID;
        void Update()
        {
            if (m_enabled)
            {
                if(UnityEngine.Time.timeScale > 0.01f)
                {
                    for (int i = 0; i < MAX_NUMBER_PLAYERS; i++)
                    {
                        // Players with no effect in progress and all constants at zero are
                        // skipped, so their accumulators are neither sent nor cleared.
                        if (m_playerActiveVibration[i] || m_constantLeftMotor[i] != 0 || m_constantRightMotor[i] != 0 || m_constantLeftTrigger[i] != 0 || m_constantRightTrigger[i] != 0)
                        {
                            // Each level lasts deltaTime seconds, so it holds only until the next
                            // Update. Example: a left-motor sample of 0.4 plus a constant 0.2 with
                            // multiplier 1.5 sends 0.9.
                            Rewired.ReInput.players.GetPlayer(i).SetVibration(0, (m_leftMotor[i] + m_constantLeftMotor[i]) * m_multiplierForce, Time.deltaTime);
                            Rewired.ReInput.players.GetPlayer(i).SetVibration(1, (m_rightMotor[i] + m_constantRightMotor[i]) * m_multiplierForce, Time.deltaTime);
                            Rewired.ReInput.players.GetPlayer(i).SetVibration(2, (m_leftTrigger[i] + m_constantLeftTrigger[i]) * m_multiplierForce, Time.deltaTime);
                            Rewired.ReInput.players.GetPlayer(i).SetVibration(3, (m_rightTrigger[i] + m_constantRightTrigger[i]) * m_multiplierForce, Time.deltaTime);

                            // Cleared so one-shot values start again from the samples added before
                            // the next Update; constants are left as they are.
                            m_leftMotor[i] = 0;
                            m_rightMotor[i] = 0;
                            m_leftTrigger[i] = 0;
                            m_rightTrigger[i] = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Play a vibration of the corresponding playerID
        /// </summary>
        public void SetVibration(VIBRATION_TYPE type, int playerID)
        {
            StartCoroutine(ApplyVibration(type, playerID));
        }

        IEnumerator ApplyVibration(VIBRATION_TYPE type, int playerID)
        {
            // IDs outside 0 to 3 are rejected with a warning instead of indexing the per-player
            // arrays.
            if (playerID < 0 || playerID > m_playerActiveVibration.Length - 1)
            {
                Debug.LogWarning("PlayerID requested for vibation is: " + playerID.ToString() + " _This ID is not available for vibration.");
                yield break;
            }
            VibrationEffect effect = new VibrationEffect();
            for(int i =0; i < VibrationEffects.Length; i ++)
            {
                if (type == VibrationEffects[i].vibrationType)
                {
                    effect = VibrationEffects[i];
                }
            }

            float time = 0.0f;
            float timeTarget= 0.0f;


            // timeTarget becomes the latest final-key time across the non-empty curves; e.g. a
            // left motor ending at 0.3 s and a right trigger at 0.5 s run the effect for about 0.5
            // s, and if all end at 0 or are empty the loop never runs.
            if(effect.leftMotor.length >0 &&effect.leftMotor.keys[effect.leftMotor.length-1].time > timeTarget)
            {
                timeTarget = effect.leftMotor.keys[effect.leftMotor.length - 1].time;
            }            
            if(effect.rightMotor.length >0 && effect.rightMotor.keys[effect.rightMotor.length-1].time > timeTarget)
            {
                timeTarget = effect.rightMotor.keys[effect.rightMotor.length - 1].time;
            }           
            if(effect.leftTrigger.length>0 && effect.leftTrigger.keys[effect.leftTrigger.length-1].time > timeTarget)
            {
                timeTarget = effect.leftTrigger.keys[effect.leftTrigger.length - 1].time;
            }
            if (effect.rightTrigger.length > 0 && effect.rightTrigger.keys[effect.rightTrigger.length - 1].time > timeTarget)
            {
                timeTarget = effect.rightTrigger.keys[effect.rightTrigger.length - 1].time;
            }

            while (time < timeTarget)
            {
                m_playerActiveVibration[playerID] = true;
                // Time advances before sampling, so the first sample is taken at one deltaTime,
                // not at 0.
                time += Time.deltaTime;
                m_leftMotor[playerID] += effect.leftMotor.Evaluate(time);
                m_rightMotor[playerID] += effect.rightMotor.Evaluate(time);
                m_leftTrigger[playerID] += effect.leftTrigger.Evaluate(time);
                m_rightTrigger[playerID] += effect.rightTrigger.Evaluate(time);

                // Overlapping effects for one player each add their samples, and the next Update
                // sends the sum.
                yield return new WaitForEndOfFrame();
            }
            m_playerActiveVibration[playerID] = false;
            _lastPlayerID = playerID;
        }

        /// <summary>
        /// Levels persist and are added in every Update until replaced; playerID must be 0 to 3,
        /// since it indexes the arrays with no range check.
        /// </summary>
        public void SetConstantVibration(float leftMotor, float rightMotor, float leftTrigger, float rightTrigger, int playerID)
        {
            m_constantLeftMotor[playerID] = leftMotor;
            m_constantRightMotor[playerID] = rightMotor;
            m_constantLeftTrigger[playerID] = leftTrigger;
            m_constantRightTrigger[playerID] = rightTrigger;
            _lastPlayerID = playerID;
        }
    }
}
