// Stand-in for Fabric (audio middleware, not available here): the EventManager keeps the events
// that PostEvent starts, pauses, resumes and fades. No sound is made. A fade runs on the frame
// loop in unscaled time for StandInFadeTime seconds; an event that has faded out stops.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fabric
{
    public enum EventAction { PlayEvent, PauseAllEvents, FadeIn, FadeOut }

    /// <summary>One playing instance of an event (on a GameObject, or on none).</summary>
    public class ActiveEvent
    {
        internal enum Fade { None, In, Out }

        public string _eventName;
        public GameObject _parentGameObject;

        internal Fade fade;
        internal float fadeElapsed, fadeDuration, fadeStartVolume;
        internal float volume = 1f;

        public bool StandInFadingIn { get { return fade == Fade.In; } }
        public bool StandInFadingOut { get { return fade == Fade.Out; } }
    }

    public class EventManager : MonoBehaviour
    {
        /// <summary>Stand-in: seconds a FadeIn or FadeOut posted without a time lasts.</summary>
        public static float StandInFadeTime = 1f;

        static EventManager instance;

        static EventManager() { UnityStandIn.WorldReset += () => { instance = null; StandInFadeTime = 1f; }; }

        public static EventManager Instance { get { return instance; } }
        public static bool IsInitialised() { return instance != null; }

        /// <summary>The events Fabric knows (the host fills it, as the scene's listeners would).</summary>
        public List<string> _eventList = new List<string>();

        /// <summary>The playing instances. Changes replace the list, so a caller walking the old one is not disturbed.</summary>
        public List<ActiveEvent> _activeEvents = new List<ActiveEvent>();

        readonly List<ActiveEvent> paused = new List<ActiveEvent>();

        void Awake() { if (instance == null) instance = this; }
        void OnDestroy() { if (instance == this) instance = null; }

        public bool PostEvent(string eventName) { return PostEvent(eventName, EventAction.PlayEvent, null); }
        public bool PostEvent(string eventName, GameObject parentGameObject) { return PostEvent(eventName, EventAction.PlayEvent, parentGameObject); }
        public bool PostEvent(string eventName, EventAction eventAction) { return PostEvent(eventName, eventAction, null); }

        public bool PostEvent(string eventName, EventAction eventAction, GameObject parentGameObject)
        {
            if (string.IsNullOrEmpty(eventName)) return false;
            switch (eventAction)
            {
                case EventAction.PlayEvent: Play(eventName, parentGameObject); return true;
                case EventAction.PauseAllEvents: return Pause(eventName);
                case EventAction.FadeIn: return StartFade(eventName, ActiveEvent.Fade.In, StandInFadeTime);
                case EventAction.FadeOut: return StartFade(eventName, ActiveEvent.Fade.Out, StandInFadeTime);
            }
            return false;
        }

        public bool IsEventActive(string eventName) { return _activeEvents.Any(e => e._eventName == eventName); }

        /// <summary>Stand-in: whether an instance of the event is paused.</summary>
        public bool StandInIsPaused(string eventName) { return paused.Any(e => e._eventName == eventName); }

        void Play(string eventName, GameObject parent)
        {
            var resumed = paused.Where(e => e._eventName == eventName && (parent == null || e._parentGameObject == parent)).ToList();
            if (resumed.Count > 0)
            {
                paused.RemoveAll(resumed.Contains);
                _activeEvents = _activeEvents.Concat(resumed).ToList();
                return;
            }
            ActiveEvent playing = _activeEvents.FirstOrDefault(e => e._eventName == eventName && e._parentGameObject == parent);
            if (playing != null)
            {
                playing.fade = ActiveEvent.Fade.None;
                playing.volume = 1f;
                return;
            }
            _activeEvents = _activeEvents.Concat(new[] { new ActiveEvent { _eventName = eventName, _parentGameObject = parent } }).ToList();
        }

        bool Pause(string eventName)
        {
            var matching = _activeEvents.Where(e => e._eventName == eventName).ToList();
            if (matching.Count == 0) return false;
            paused.AddRange(matching);
            _activeEvents = _activeEvents.Except(matching).ToList();
            return true;
        }

        bool StartFade(string eventName, ActiveEvent.Fade fade, float seconds)
        {
            bool any = false;
            foreach (ActiveEvent e in _activeEvents.Where(x => x._eventName == eventName))
            {
                BeginFade(e, fade, seconds);
                any = true;
            }
            if (any) Advance(0f);
            return any;
        }

        static void BeginFade(ActiveEvent e, ActiveEvent.Fade fade, float seconds)
        {
            e.fade = fade;
            e.fadeElapsed = 0f;
            e.fadeDuration = seconds;
            e.fadeStartVolume = e.volume;
            if (fade == ActiveEvent.Fade.In) e.volume = 0f;
        }

        /// <summary>Stops every event: at once, or fading out over the given seconds. Paused events are dropped.</summary>
        internal void StopAll(float fadeTime)
        {
            paused.Clear();
            if (fadeTime <= 0f) { _activeEvents = new List<ActiveEvent>(); return; }
            foreach (ActiveEvent e in _activeEvents) BeginFade(e, ActiveEvent.Fade.Out, fadeTime);
        }

        void Update() { Advance(Time.unscaledDeltaTime); }

        void Advance(float seconds)
        {
            List<ActiveEvent> ended = null;
            foreach (ActiveEvent e in _activeEvents)
            {
                if (e.fade == ActiveEvent.Fade.None) continue;
                e.fadeElapsed += seconds;
                float t = e.fadeDuration <= 0f ? 1f : Mathf.Clamp01(e.fadeElapsed / e.fadeDuration);
                if (e.fade == ActiveEvent.Fade.In)
                {
                    e.volume = t;
                    if (t >= 1f) e.fade = ActiveEvent.Fade.None;
                }
                else
                {
                    e.volume = e.fadeStartVolume * (1f - t);
                    if (t >= 1f) (ended ?? (ended = new List<ActiveEvent>())).Add(e);
                }
            }
            if (ended != null) _activeEvents = _activeEvents.Except(ended).ToList();
        }
    }
}
