/*
 * Commands that stop or fade audio and music by event name. The delayed-stop and fade commands ask
 * AudioManager for a Fabric controller and use its calls when one is found; otherwise they fall
 * back to the plain controller, which drops the delay or the fade.
 */
using Audio;
/// <summary>
/// This file contains all commands related to Stopping Audio and Music
/// </summary>

namespace PRIBEVAN.Commands
{
    public class StopAudioCommand : AbstractCommand
    {
        private string _audioEvent;

        public StopAudioCommand(string audioName) : base(null)
        {
            _audioEvent = audioName;
        }

        protected override void RunInternal()
        {
            // Stops at once with no Fabric lookup.
            AudioManager.Controller.StopAudioEvent(_audioEvent);
        }
    }

    public class InterruptableDelayedStopAudioCommand : AbstractCommand
    {
        private string _audioEvent;
        private float _delay;

        public InterruptableDelayedStopAudioCommand(string audioName, float delay) : base(null)
        {
            _audioEvent = audioName;
            _delay = delay;
        }

        protected override void RunInternal()
        {
            // Without a Fabric controller the delay is ignored and the event stops at once, e.g. a
            // delay of 2 still stops immediately.
            Fabric.FabricAudioController fabricAudioController = AudioManager.GetController<Fabric.FabricAudioController>();

            if (fabricAudioController != null)
            {
                // Fabric gets both the name and the delay; the command itself does no timing.
                fabricAudioController.InterruptableDelayedStopAudioEvent(_audioEvent, _delay);
            }
            else
            {
                AudioManager.Controller.StopAudioEvent(_audioEvent);
            }
        }
    }

    public class FadeInAudioCommand : AbstractCommand
    {
        private string _audioEvent;

        public FadeInAudioCommand(string audioName) : base(null)
        {
            _audioEvent = audioName;
        }

        protected override void RunInternal()
        {
            Fabric.FabricAudioController fabricAudioController = AudioManager.GetController<Fabric.FabricAudioController>();

            if (fabricAudioController != null)
            {
                fabricAudioController.FadeInAudioEvent(_audioEvent);
            }
            else
            {
                // The fallback plays the event with the restart flag set to true, the same call
                // PlayGlobalAndForceRestart makes, rather than fading in.
                AudioManager.Controller.PlayAudioEvent(_audioEvent, true);
            }
        }
    }

    public class FadeOutAudioCommand : AbstractCommand
    {
        private string _audioEvent;

        public FadeOutAudioCommand(string audioName) : base(null)
        {
            _audioEvent = audioName;
        }

        protected override void RunInternal()
        {
            Fabric.FabricAudioController fabricAudioController = AudioManager.GetController<Fabric.FabricAudioController>();

            if (fabricAudioController != null)
            {
                fabricAudioController.FadeOutAudioEvent(_audioEvent);
            }
            else
            {
                // The fallback stops the event immediately rather than fading it out.
                AudioManager.Controller.StopAudioEvent(_audioEvent);
            }
        }
    }

    public class StopMusicCommand : AbstractCommand
    {
        private string _audioEvent;

        public StopMusicCommand(string audioName) : base(null)
        {
            _audioEvent = audioName;
        }

        protected override void RunInternal()
        {
            // Calls StopMusicEvent rather than StopAudioEvent; AudioCommand registers it as
            // Music/Stop.
            AudioManager.Controller.StopMusicEvent(_audioEvent);
        }
    }
}
