// Stand-in for Unity's legacy animation: Animation, AnimationState, AnimationClip, AnimationEvent
// (the Unity engine is not available here). Clips are kept by name in the order they were added;
// Play / Stop / IsPlaying keep which states play. Nothing samples curves: time moves only when set.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public string functionName = "";
        public float time;
        public string stringParameter = "";
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
    }

    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> eventList = new List<AnimationEvent>();
        public AnimationClip() { name = ""; }
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public bool legacy { get; set; } = true;
        public AnimationEvent[] events
        {
            get { return eventList.ToArray(); }
            set { eventList.Clear(); if (value != null) eventList.AddRange(value.OrderBy(e => e.time)); }
        }
        public void AddEvent(AnimationEvent evt)
        {
            eventList.Add(evt);
            eventList.Sort((a, b) => a.time.CompareTo(b.time));
        }
    }

    public sealed class AnimationState
    {
        internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }
        public string name { get; set; }
        public AnimationClip clip { get; private set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float length { get { return clip == null ? 0f : clip.length; } }
        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        [SerializeField] AnimationClip m_Animation;

        public AnimationClip clip { get { return m_Animation; } set { m_Animation = value; } }
        public bool isPlaying { get { return states.Any(s => s.enabled); } }

        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }
        public int GetClipCount() { return states.Count; }
        public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState existing = this[newName];
            if (existing != null) states.Remove(existing);
            states.Add(new AnimationState(newName, clip));
        }
        public void RemoveClip(string clipName) { states.RemoveAll(s => s.name == clipName); }

        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

        /// <summary>Plays the default clip (by its name, added as a state if needed).</summary>
        public bool Play()
        {
            if (m_Animation == null) return false;
            if (states.All(s => s.clip != m_Animation)) AddClip(m_Animation, m_Animation.name);
            return Play(states.First(s => s.clip == m_Animation).name);
        }
        /// <summary>Plays the named state from its start and stops the others.</summary>
        public bool Play(string animation)
        {
            AnimationState target = this[animation];
            if (target == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!", this); return false; }
            foreach (AnimationState s in states)
                if (s != target) { s.enabled = false; s.time = 0f; }
            target.enabled = true;
            target.weight = 1f;
            target.time = 0f;
            return true;
        }
        public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
    }
}
