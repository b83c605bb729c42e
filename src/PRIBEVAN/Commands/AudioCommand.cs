/*
 * Turns one serialized audio event name into a set of audio and music commands keyed by path, such
 * as "Audio/Fade/In" or "Music/Stop", all sharing that name. When the name is null or empty none
 * of these keys are registered, so the handler only has what the base list supplies.
 */
using Audio;
using PRIBEVAN;
using PRIBEVAN.Commands;
using UnityEngine;

namespace PRIBEVAN.Commands
{
    // Proxy class for all audio commands

    public class AudioCommand : AbstractCommandHandler
    {
        [Header("Command Params")]
        [Audio.AudioEvent]
        [MenuMethod("ClearEvent")]
        [Tooltip("The name of the sound event to play. Used by Audio Commands")]
        [SerializeField]
        private string _audioName;

        [Tooltip("Optional play audio on this target. Used by the PlayOnObject Audio Command")]
        [SerializeField]
        private GameObject _otherGameObject;

        [Tooltip("Only used for InterruptableDelayStop so far")]
        [SerializeField]
        private float _delay;

        protected override System.Collections.Generic.Dictionary<string, ICommand> CreateCommandList()
        {
            var commandList = base.CreateCommandList();

            // Only the PlayOnObject command uses this target, and it falls back to the handler's
            // own GameObject when no other object is set.
            GameObject target = _otherGameObject != null ? _otherGameObject : gameObject;

            if (!string.IsNullOrEmpty(_audioName))
            {
                commandList.Add("Audio/PlayGlobal", new PlayAudioCommand(_audioName, false));
                commandList.Add("Audio/PlayGlobalMenu", new PlayMenuAudioCommand(_audioName, false));
                // Same command type as PlayGlobal; only the restart-if-playing flag differs.
                commandList.Add("Audio/PlayGlobalAndForceRestart", new PlayAudioCommand(_audioName, true));
                commandList.Add("Audio/PlayOnObject", new PlayAudioOnObjectCommand(_audioName, target));
                commandList.Add("Audio/Stop", new StopAudioCommand(_audioName));
                // The serialized delay reaches only this command; every other entry ignores it.
                commandList.Add("Audio/StopDelayInterruptable", new InterruptableDelayedStopAudioCommand(_audioName, _delay));
                commandList.Add("Audio/Fade/In", new FadeInAudioCommand(_audioName));
                commandList.Add("Audio/Fade/Out", new FadeOutAudioCommand(_audioName));
                commandList.Add("Music/Stop", new StopMusicCommand(_audioName));
                commandList.Add("Music/PlayGlobal", new PlayMusicCommand(_audioName, false));
            }

            return commandList;
        }
    }
}
