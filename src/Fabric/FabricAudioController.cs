/*
 * Routes the game's internal audio labels to Fabric events. A case-insensitive label-to-event map
 * is built from the exported mapping asset and then cached. Every play, stop and fade call follows
 * the same pattern: check the enable flag, check that EventManager is initialised, check that the
 * label is in the map (logging the closest match if not), then post the mapped event. Music is
 * tracked through the label of the last track started, so starting a new track can fade out the
 * old one. Delayed stops and fade-outs run as coroutines hosted on EventManager.Instance. OnPaused
 * records the active events so that OnResumed can replay them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIBEVAN;
using Audio;
using UnityEngine;

namespace Fabric
{
    /// <summary>
    /// Used only to encapsulate FabricManager so that names of bank objects etc don't leak in.
    /// Might need to be replaced if other audio systems present problems.
    /// </summary>
    public class FabricAudioController : IAudioController
    {
        /// <summary>
        /// Name of the mapping asset, exposed through MappingFilename.
        /// </summary>
        public const string AudioEventMappingsFilename = "AudioEventNames";
        
        public string MappingFilename
        {
            get { return AudioEventMappingsFilename; }
        }

        /// <summary>
        /// Sorted label names returned by GetAudioEvents, kept after a successful load.
        /// </summary>
        private string[] _eventNames;

        private FabricAudioExporter _importer;

        /// <summary>
        /// Raw Fabric event names captured by OnPaused and replayed by OnResumed; null until the
        /// first pause.
        /// </summary>
        private List<string> _eventsAtPause;

        /// <summary>
        /// Each category maps to the label prefix applied in GetPrefixedAudioEventName, e.g. Music
        /// gives "Music/".
        /// </summary>
        public enum AudioType
        {
            SoundEffect,
            Ambience,
            Stinger,
            Music,
            Motion
        }
        
        /// <summary>
        /// When _importer is null, the mapping asset is reloaded on each call. The names are sorted
        /// ordinally by CompareTo before they are returned. An empty or missing asset yields an
        /// empty array rather than null.
        /// </summary>
        public string[] GetAudioEvents()
        {
            if (_importer != null)
            {
                return _eventNames;
            }

            var audioMap = AudioExporter<FabricAudioEventMapping>.StaticLoad();

            if (audioMap != null && audioMap.Count > 0)
            {
                _eventNames = audioMap.GetNames();
                System.Array.Sort(_eventNames, (s, s1) => s.CompareTo(s1));
                return _eventNames;
            }
            else
            {
                _importer = null;
                return new string[0];
            }
        }

        /// <summary>
        /// Both the singleton and its initialised flag must be present; the first check also covers
        /// a destroyed Unity object.
        /// </summary>
        public bool IsAudioReady()
        {
            return EventManager.Instance && EventManager.IsInitialised();
        }

        /// <summary>
        /// Each active event is recorded by its Fabric name, not by its internal label, and then
        /// paused. OnResumed therefore posts these names directly, without going through Mapping.
        /// </summary>
        public void OnPaused()
        {
            var activeEvents = EventManager.Instance._activeEvents;

            // A fresh list replaces any earlier capture, so only the latest pause is restored.
            _eventsAtPause = new List<string>(activeEvents.Count);

            foreach (var activeEvent in activeEvents)
            {
                _eventsAtPause.Add(activeEvent._eventName);
                EventManager.Instance.PostEvent(activeEvent._eventName, EventAction.PauseAllEvents);
            }
        }

        /// <summary>
        /// If OnPaused was never called, _eventsAtPause is null, and the IsNullOrEmpty guard makes
        /// this a no-op.
        /// </summary>
        public void OnResumed()
        {
            if (!EventManager.IsInitialised())
            {
                Log.Error("Fabric was not initialised during resume, will not restore audio");
                return;
            }
            if (!_eventsAtPause.IsNullOrEmpty())
            {
                foreach (var eventName in _eventsAtPause)
                {
                    EventManager.Instance.PostEvent(eventName, EventAction.PlayEvent);
                }
            }
        }

        /// <summary>
        /// Connects internal game audio labels to real Fabric events
        /// </summary>
        private Dictionary<string, string> _mapping;

        /// <summary>
        /// Full label used whenever a music call is given a null or empty name.
        /// </summary>
        public const string DefaultMusic = "Music/Main";

        /// <summary>
        /// Built on first access and never rebuilt. The keys use OrdinalIgnoreCase, so "sfx/door"
        /// finds "SFX/Door". Dictionary.Add throws if two mappings share a name.
        /// </summary>
        public Dictionary<string, string> Mapping
        {
            get
            {
                if (_mapping == null)
                {
                    var audioMap = AudioExporter<FabricAudioEventMapping>.StaticLoad();
                    _mapping = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

                    foreach (var mapping in audioMap)
                    { 
                        _mapping.Add(mapping.Name, mapping.AudioEvent);
                    }
                }
		
                return _mapping;
            }
        }
        
        /// <summary>
        /// Returns string.Empty for a null or empty name. Example: (Ambience, "Wind") gives
        /// "Ambience/Wind". An enum value outside the switch falls through with no prefix.
        /// </summary>
        public string GetPrefixedAudioEventName(AudioType type, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                Log.Error("Audio", "Audio event name cannot be null");
                return string.Empty;
            }

            var prefix = string.Empty;

            switch (type)
            {
                case AudioType.Ambience:
                {
                    prefix = "Ambience/";
                    break;
                }
                case AudioType.SoundEffect:
                {
                    prefix = "SFX/";
                    break;
                }
                case AudioType.Stinger:
                {
                    prefix = "Stinger/";
                    break;
                }
                case AudioType.Music:
                {
                    prefix = "Music/";
                    break;
                }
                case AudioType.Motion:
                {
                    prefix = "Motion/";
                    break;
                }
            }

            return prefix + name;
        }

        /// <summary>
        /// A '/' anywhere marks the name as already prefixed, so "Music/Battle" stays as it is
        /// while "Battle" becomes "Music/Battle". Calling this with a null name throws on Contains.
        /// </summary>
        public string GetFullEventName(AudioType type, string name)
        {
            if (name.Contains("/"))
            {
                return name;
            }
            return GetPrefixedAudioEventName(type, name);
        }

        /// <summary>
        /// Full label of the last music started by PlayMusicEvent. StopAll clears it; StopMusic
        /// does not.
        /// </summary>
        private string _lastPlayingMusicEvent;

        /// IAudioController requirements and music parts of engine
        public bool IsMusicPlaying()
        {
            if (!EventManager.IsInitialised())
                return false;

            // Returns false once StopAll has cleared the label, or before any music has been
            // started.
            return !string.IsNullOrEmpty(_lastPlayingMusicEvent) &&
                   EventManager.Instance.IsEventActive(Mapping[_lastPlayingMusicEvent]);
        }

        /// <summary>
        /// An empty name checks DefaultMusic. Other names are prefixed with "Music/" unless they
        /// already contain '/'. An unknown label logs an error through ValidAudioEvent and returns
        /// false.
        /// </summary>
        public bool IsMusicPlaying(string musicEvent)
        {
            if (string.IsNullOrEmpty(musicEvent))
            {
                musicEvent = DefaultMusic;
            }
            else
            {
                musicEvent = GetFullEventName(AudioType.Music, musicEvent);
            }
            if (!ValidAudioEvent(musicEvent) || !EventManager.IsInitialised())
            {
                return false;
            }
		
            return EventManager.Instance.IsEventActive(Mapping[musicEvent]);
        }

        /// IAudioController requirements and music parts of engine
        public void PlayStingerEvent(string stingerEvent, bool restartIfPlaying = false)
        {
            // Only bare names are accepted. "Hit" becomes "Stinger/Hit" and is passed to
            // PlayAudioEvent, which does the validation and the enable checks.
            if (stingerEvent.Contains("/"))
            {
                Log.Error("Unexpected syntax for stinger: " + stingerEvent);
                return;
            }
            stingerEvent = "Stinger/" + stingerEvent;
            PlayAudioEvent(stingerEvent, restartIfPlaying);
        }

        /// IAudioController requirements and music parts of engine
        public void PlayMotionEvent(string motionEvent, bool restartIfPlaying = false)
        {
            if (motionEvent.Contains("/"))
            {
                Log.Error("Audio", "Unexpected syntax for motion event: " + motionEvent);
                return;
            }
            // These three motion names return silently and are never played.
            if (motionEvent.EqualsInvariantLower("cough") || motionEvent.EqualsInvariantLower("yawn") ||
                motionEvent.EqualsInvariantLower("laughing"))
                return;
            
            motionEvent = "Motion/" + motionEvent;

            // A missing motion label is logged at TRACE level and returns early. This bypasses the
            // error-level log that ValidAudioEvent would write.
            if (!Mapping.ContainsKey(motionEvent))
            {
                Log.Warn(Log.LogVerbosity.TRACE, "Audio",
                    "Motion event " + motionEvent + " does not exist: " +
                    PRIBEVAN.RuleUtil.FindClosestMatch(motionEvent, Mapping.Keys.ToArray()));
                return;
            }
            
            PlayAudioEvent(motionEvent, restartIfPlaying);
        }

        /// IAudioController requirements and music parts of engine
        public void PlayMusicEvent(bool restartIfPlaying = false)
        {
            PlayMusicEvent(DefaultMusic, restartIfPlaying);
        }

        /// <summary>
        /// Example: the last track is "Music/Main" and is active, and "Battle" is requested. The
        /// name resolves to "Music/Battle", StopMusicEvent fades out Main, and then Battle is
        /// played and faded in. If the same track is requested with restartIfPlaying true, it is
        /// paused and then posted again. If it is requested with false, nothing is paused, but Play
        /// and FadeIn are still posted.
        /// </summary>
        public void PlayMusicEvent(string musicEvent, bool restartIfPlaying = false)
        {
            if (string.IsNullOrEmpty(musicEvent))
            {
                musicEvent = DefaultMusic;
            }
            else
            {
                musicEvent = GetFullEventName(AudioType.Music, musicEvent);
            }

            // This check runs before validation, so while music is disabled even unknown labels
            // only produce this log line.
            if (!_musicEnabled || !EventManager.IsInitialised())
            {
                Log.Error("Cant play " + musicEvent + " since Music is not enabled");
                return;
            }

            if (!ValidAudioEvent(musicEvent))
            {
                return;
            }

            // The non-short-circuit '|' evaluates both sides, which gives the same result as '||'
            // here. When _lastPlayingMusicEvent is empty, IsMusicPlaying falls back to checking
            // DefaultMusic.
            if (IsMusicPlaying(_lastPlayingMusicEvent) &&
                (_lastPlayingMusicEvent != musicEvent | restartIfPlaying))
            {
                if (_lastPlayingMusicEvent == musicEvent)
                {
                    EventManager.Instance.PostEvent(Mapping[musicEvent], EventAction.PauseAllEvents);
                }
                else
                {
                    StopMusicEvent(_lastPlayingMusicEvent);
                }
            }

            EventManager.Instance.PostEvent(Mapping[musicEvent], EventAction.PlayEvent);

            EventManager.Instance.PostEvent(Mapping[musicEvent], EventAction.FadeIn);
            // Recorded only after a successful post; StopMusic and IsMusicPlaying() read it.
            _lastPlayingMusicEvent = musicEvent;
        }

        /// IAudioController requirements and music parts of engine
        public bool ValidAudioEvent(string audioEvent)
        {
            // Lookups are case-insensitive through Mapping's comparer. On a miss, the log includes
            // RuleUtil.FindClosestMatch over every label as a hint.
            if (!Mapping.ContainsKey(audioEvent))
            {
                Log.Error("Audio event " + audioEvent + " doesn't exists. Closest match is " +
                          PRIBEVAN.RuleUtil.FindClosestMatch(audioEvent, Mapping.Keys.ToArray()));
                return false;
            }

            return true;
        }

        /// IAudioController requirements and music parts of engine
        public void StopAll(float fadeout = 0f)
        {
            // Clearing this makes IsMusicPlaying() false and StopMusic a no-op until new music
            // starts.
            _lastPlayingMusicEvent = string.Empty;
            FabricManager.Instance.Stop(fadeout);
        }

        /// IAudioController requirements and music parts of engine
        public void StopMusic()
        {
            // No-op until PlayMusicEvent has recorded a track, or after StopAll.
            if (string.IsNullOrEmpty(_lastPlayingMusicEvent))
            {
                return;
            }

            StopMusicEvent(_lastPlayingMusicEvent);
        }

        /// IAudioController requirements and music parts of engine
        public void StopMusicEvent(string audioEvent)
        {
            if (!_musicEnabled || !EventManager.IsInitialised())
            {
                return;
            }

            if (!ValidAudioEvent(audioEvent))
            {
                return;
            }

            // The coroutine is hosted on EventManager.Instance, because a coroutine needs a
            // MonoBehaviour to run on.
            EventManager.Instance.StartCoroutine(FadeOutAndStopAudioEvent(audioEvent));
        }
        
        /// IAudioController requirements and music parts of engine
	    private IEnumerator FadeOutAndStopAudioEvent(string audioEvent)
	    {	
	    	// Fades the event out, waits one second of scaled time, then pauses it, so the fade
	    	// has time to finish before the cut.
	    	EventManager.Instance.PostEvent(Mapping[audioEvent], EventAction.FadeOut);
	    	
	    	yield return new WaitForSeconds(1f);
	    	
	    	EventManager.Instance.PostEvent(Mapping[audioEvent], EventAction.PauseAllEvents);
	    }

        /// IAudioController requirements and other aspects of engine
        public void StopAudioEvent(string audioEvent)
        {

            // Pauses the event immediately, with no fade. The call is ignored while effects are
            // disabled or Fabric is not initialised.
            if (!_sfxEnabled || !EventManager.IsInitialised())
            {
                return;
            }

            if (!ValidAudioEvent(audioEvent))
            {
                return;
            }

            EventManager.Instance.PostEvent(Mapping[audioEvent], EventAction.PauseAllEvents);
        }

        /// <summary>
        /// Pending delayed stops, keyed by label, so that replaying the label can cancel its stop.
        /// There is at most one entry per label.
        /// </summary>
        private Dictionary<string, Coroutine> _queuedDelayedStopEvents = new Dictionary<string, Coroutine>();

        /// IAudioController requirements and other aspects of engine
        public void InterruptableDelayedStopAudioEvent(string audioEvent, float delay)
        {
            // The call does nothing if a stop is already queued for the label, if delay is zero or
            // less, or if the event is not currently active. The delay is therefore never
            // restarted or extended.
            if (!_sfxEnabled || !EventManager.IsInitialised())
            {
                return;
            }

            if (!ValidAudioEvent(audioEvent))
            {
                return;
            }

            if (_queuedDelayedStopEvents.ContainsKey(audioEvent))
            {
                return;
            }

            if (delay <= 0f)
            {
                return;
            }

            if (!EventManager.Instance.IsEventActive(Mapping[audioEvent]))
            {
                return;
            }
            
            // The returned Coroutine handle is stored so that PlayAudioEvent and
            // PlayAudioEventOnObject can call StopCoroutine on it.
            var co = EventManager.Instance.StartCoroutine(StopAudioEventAfterDelay(audioEvent, delay));

            _queuedDelayedStopEvents.Add(audioEvent, co);
        }

        /// <summary>
        /// Runs after the delay has elapsed and removes its own queue entry, so a later
        /// InterruptableDelayedStopAudioEvent can schedule again.
        /// </summary>
        private IEnumerator StopAudioEventAfterDelay(string audioEvent, float delay)
        {
            yield return new WaitForSeconds(delay);

            EventManager.Instance.PostEvent(Mapping[audioEvent], EventAction.PauseAllEvents);

            if (_queuedDelayedStopEvents.ContainsKey(audioEvent))
            {
                _queuedDelayedStopEvents.Remove(audioEvent);
            }
        }

        /// IAudioController requirements and other aspects of engine
        public void FadeOutAudioEvent(string audioEvent)
        {
            if (!_sfxEnabled || !EventManager.IsInitialised())
            {
                return;
            }

            if (!ValidAudioEvent(audioEvent))
            {
                return;
            }
            
            // Only fades the event; it is not paused afterwards, unlike FadeOutAndStopAudioEvent.
            EventManager.Instance.PostEvent(Mapping[audioEvent], EventAction.FadeOut);

        }

        /// IAudioController requirements and other aspects of engine
        public void FadeInAudioEvent(string audioEvent)
        {
            if (!_sfxEnabled || !EventManager.IsInitialised())
            {
                return;
            }

            if (!ValidAudioEvent(audioEvent))
            {
                return;
            }

            // Starts the event first if it is inactive, so that the fade-in has a running instance
            // to act on.
            if (!EventManager.Instance.IsEventActive(Mapping[audioEvent]))
            {
                EventManager.Instance.PostEvent(Mapping[audioEvent]);
            }

            EventManager.Instance.PostEvent(Mapping[audioEvent], EventAction.FadeIn);
        }

        /// IAudioController requirements and other aspects of engine
        public void PlayAudioEventOnObject(string audioEvent, GameObject go)
        {
            if (!_sfxEnabled || !EventManager.IsInitialised())
            {
                return;
            }

            if (!ValidAudioEvent(audioEvent))
            {
                return;
            }
            
            // Replaying a label cancels its pending delayed stop, so a sound retriggered within
            // the delay keeps playing.
            if (_queuedDelayedStopEvents.ContainsKey(audioEvent))
            {
                EventManager.Instance.StopCoroutine(_queuedDelayedStopEvents[audioEvent]);
                _queuedDelayedStopEvents.Remove(audioEvent);
            }

            // Posts the event with the GameObject, so Fabric can place the sound on that object.
            EventManager.Instance.PostEvent(Mapping[audioEvent], go);
        }

        /// IAudioController requirements and other aspects of engine
        public void PlayAudioEvent(string audioEvent, bool restartIfPlaying = true)
        {
            if (!_sfxEnabled || !EventManager.IsInitialised())
            {
                return;
            }

            if (!ValidAudioEvent(audioEvent))
            {
                return;
            }
            
            // The cancel happens before the restart and Music checks, so the pending stop is
            // dropped even when the call then returns early.
            if (_queuedDelayedStopEvents.ContainsKey(audioEvent))
            {
                EventManager.Instance.StopCoroutine(_queuedDelayedStopEvents[audioEvent]);
                _queuedDelayedStopEvents.Remove(audioEvent);
            }

            // With restartIfPlaying false, an event that is already active is left alone. The
            // default of true posts again.
            if (!restartIfPlaying && EventManager.Instance.IsEventActive(Mapping[audioEvent]))
            {
                return;
            }

            // Substring match, case-sensitive: any label containing "Music", such as "Music/Main"
            // or "SFX/MusicBox", is refused here.
            if (audioEvent.Contains("Music"))
            {
                Log.Error("Audio", "Please play music via the Music macro commands");
                return;
            }

            EventManager.Instance.PostEvent(Mapping[audioEvent]);
        }

        /// IAudioController requirements and other aspects of engine
        public void SetAudioFloat(string paramName, float value)
        {
            
        }

        /// IAudioController requirements and other aspects of engine
        public void SetAudioBool(string paramName, bool value)
        {
            
        }

        /// IAudioController requirements and other aspects of engine
        public void SetAudioInt(string paramName, int value)
        {
            
        }

        /// IAudioController requirements and other aspects of engine
        public void ShutdownAudio()
        {
            
        }

        /// <summary>
        /// Checked by every effect call (play, stop, fade, delayed stop); PlayMusicEvent and
        /// StopMusicEvent check _musicEnabled instead.
        /// </summary>
        private bool _sfxEnabled = true;
        private bool _musicEnabled = true;
    }
}
