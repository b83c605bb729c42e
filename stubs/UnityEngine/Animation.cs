// Stand-in for Unity's legacy animation: Animation, AnimationState, AnimationClip
// (the Unity engine is not available here). Clips are kept by name in the order they were added;
// each state keeps its speed. Nothing plays or samples curves.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        public AnimationClip() { name = ""; }
    }

    public sealed class AnimationState
    {
        internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }
        public string name { get; set; }
        public AnimationClip clip { get; private set; }
        public float speed { get; set; } = 1f;
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();

        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }
        public int GetClipCount() { return states.Count; }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState existing = this[newName];
            if (existing != null) states.Remove(existing);
            states.Add(new AnimationState(newName, clip));
        }
    }
}