/*
 * Contract for an audio back end: callers start and stop named sound and music events, set named
 * float, bool and int parameters, pause or resume, check readiness and shut the audio down.
 */
using UnityEngine;

namespace Audio
{
    public interface IAudioController
    {
        string MappingFilename { get; }
        string[] GetAudioEvents();

        void OnResumed();
        void OnPaused();

        bool IsAudioReady();
        void ShutdownAudio();

        void PlayAudioEvent(string audioEvent, bool restartIfPlaying = true);
        void PlayMusicEvent(string audioEvent, bool restartIfPlaying = true);
        void PlayAudioEventOnObject(string audioEvent, GameObject go);
        void StopAudioEvent(string audioEvent);
        void StopMusicEvent(string audioEvent);

        void SetAudioFloat(string paramName, float value);
        void SetAudioBool(string paramName, bool value);
        void SetAudioInt(string paramName, int value);
    }
}
