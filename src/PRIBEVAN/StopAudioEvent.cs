/*
 * Game event that stops a named audio event through the audio manager's controller, and refuses to
 * run when no name was set.
 */
using Audio;
using PRIBEVAN.Events;

namespace PRIBEVAN
{
    public class StopAudioEvent : ObserveableGameEvent<IAudioEvent>, IAudioEvent
    {
        public string AudioEvent { get; set; }
        public AudioPlayMode PlayMode { get; set; }

        protected override void OnInitialise()
        {
            base.OnInitialise();

            // An empty name becomes Undefined, so InvokeInternal can catch both cases with
            // IsNullOrUndefined, log them and report failure with false.
            if (string.IsNullOrEmpty(AudioEvent))
            {
                AudioEvent = Undefined;
            }
        }

        protected override bool InvokeInternal()
        {
            if (IsNullOrUndefined(AudioEvent))
            {
                Log.Error("Events", "AudioEvent '" + AudioEvent + "' was not specified.", null);
                return false;
            }

            AudioManager.Controller.StopAudioEvent(AudioEvent);
            return true;
        }
    }
}
