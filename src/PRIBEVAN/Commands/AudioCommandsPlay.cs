/*
 * Commands that start audio or music through AudioManager.Controller using an event name fixed at
 * construction. Global playback takes no target, while PlayAudioOnObjectCommand plays on the
 * GameObject given as its target.
 */
using Audio;
using UnityEngine;

/// <summary>
/// This file contains all commands related to playing new audio and Music
/// </summary>

namespace PRIBEVAN.Commands
{
    public class PlayAudioOnObjectCommand : AbstractCommand
    {
        private string _audioEvent;

        public PlayAudioOnObjectCommand(string audioName, GameObject target) : base(target)
        {
            _audioEvent = audioName;
            // A null target is only logged; the command is still created and its run passes
            // whatever gameObject holds to the controller.
            Log.ErrorIf("Command", target == null, "Event Command specified a target, but the value was null", null);
        }

        protected override void RunInternal()
        {
            AudioManager.Controller.PlayAudioEventOnObject(_audioEvent, gameObject);
        }
    }
    public class PlayAudioCommand : AbstractCommand
    {
        private string _audioEvent;
        private bool _restartIfPlaying;

        public PlayAudioCommand(string audioName, bool restartIfPlaying) : base(null)
        {
            _audioEvent = audioName;
            _restartIfPlaying = restartIfPlaying;
        }

        protected override void RunInternal()
        {
            // Until ServiceManager reports FinishedPulse the request is dropped, not queued, so a
            // run before that point plays nothing, even later.
            if (!ServiceManager.Instance.FinishedPulse)
            {
                return;
            }
            AudioManager.Controller.PlayAudioEvent(_audioEvent, _restartIfPlaying);
        }
    }

    /// <summary>
    /// Same as PlayAudioCommand except that it has no FinishedPulse check, so it plays as soon as
    /// it runs.
    /// </summary>
    public class PlayMenuAudioCommand : AbstractCommand
    {
        private string _audioEvent;
        private bool _restartIfPlaying;

        public PlayMenuAudioCommand(string audioName, bool restartIfPlaying) : base(null)
        {
            _audioEvent = audioName;
            _restartIfPlaying = restartIfPlaying;
        }

        protected override void RunInternal()
        {
            AudioManager.Controller.PlayAudioEvent(_audioEvent, _restartIfPlaying);
        }
    }


    public class PlayMusicCommand : AbstractCommand
    {
        private string _audioEvent;
        private bool _restartIfPlaying;

        public PlayMusicCommand(string audioName, bool restartIfPlaying) : base(null)
        {
            _audioEvent = audioName;
            _restartIfPlaying = restartIfPlaying;
        }

        protected override void RunInternal()
        {
            // Calls PlayMusicEvent rather than PlayAudioEvent, passing the restart flag unchanged.
            AudioManager.Controller.PlayMusicEvent(_audioEvent, _restartIfPlaying);
        }
    }

}
