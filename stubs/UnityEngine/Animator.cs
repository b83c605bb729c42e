// Stand-in for UnityEngine.Animator, AnimatorStateInfo, AnimatorControllerParameter(Type),
// RuntimeAnimatorController and StateMachineBehaviour (the Unity engine is not available here).
// There is no state machine: the host declares parameters (AddParameter) and says which state each
// layer is in (SetStateInfo); the animator keeps parameter values and calls the state behaviours
// the host attached (AddBehaviour) when a layer enters, stays in or leaves a state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public int nameHash { get { return Animator.StringToHash(name); } }
    }

    /// <summary>What a layer of an Animator is playing. The host builds one with the stand-in constructor.</summary>
    public struct AnimatorStateInfo
    {
        readonly string stateName;
        readonly int fullPath;
        readonly int shortName;
        float normalized;

        /// <summary>Stand-in only. A name with a dot is a full path ("Base Layer.Idle"); a plain name
        /// gets the layer name in front for the full path hash.</summary>
        public AnimatorStateInfo(string name, float normalizedTime = 0f, string layerName = "Base Layer")
        {
            name = name ?? "";
            int dot = name.LastIndexOf('.');
            string shortPart = dot >= 0 ? name.Substring(dot + 1) : name;
            string fullPart = dot >= 0 ? name : layerName + "." + name;
            stateName = fullPart;
            fullPath = Animator.StringToHash(fullPart);
            shortName = Animator.StringToHash(shortPart);
            normalized = normalizedTime;
        }

        internal AnimatorStateInfo WithTime(float normalizedTime)
        {
            AnimatorStateInfo copy = this;
            copy.normalized = normalizedTime;
            return copy;
        }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == fullPath || hash == shortName;
        }
        public int fullPathHash { get { return fullPath; } }
        public int shortNameHash { get { return shortName; } }
        public float normalizedTime { get { return normalized; } }
        public override string ToString() { return stateName ?? "(no state)"; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        class Parameter { public AnimatorControllerParameter declared; public float f; public int i; public bool b; }
        class Layer { public bool hasState; public AnimatorStateInfo current; }
        class AttachedBehaviour { public StateMachineBehaviour behaviour; public int layer; public string state; }

        readonly List<Parameter> parameterList = new List<Parameter>();
        readonly Dictionary<int, Layer> layers = new Dictionary<int, Layer>();
        readonly Dictionary<int, AnimatorStateInfo> knownStates = new Dictionary<int, AnimatorStateInfo>();
        readonly List<AttachedBehaviour> behaviours = new List<AttachedBehaviour>();

        public float speed { get; set; } = 1f;
        public AnimatorControllerParameter[] parameters { get { return parameterList.Select(p => p.declared).ToArray(); } }

        /// <summary>A stable hash of the name (CRC-32 of its UTF-8 bytes), the same every run.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        // ---- stand-in only: what the controller asset would hold ----

        /// <summary>Stand-in only: declares a parameter, as the controller asset would.</summary>
        public AnimatorControllerParameter AddParameter(string name, AnimatorControllerParameterType type)
        {
            Parameter existing = Find(StringToHash(name));
            if (existing != null) parameterList.Remove(existing);
            var p = new Parameter { declared = new AnimatorControllerParameter { name = name, type = type } };
            parameterList.Add(p);
            return p.declared;
        }

        /// <summary>Stand-in only: attaches a state behaviour to a layer, to one state of it by name
        /// (short or full path), or to every state of it when stateName is null.</summary>
        public void AddBehaviour(StateMachineBehaviour behaviour, int layer = 0, string stateName = null)
        {
            behaviours.Add(new AttachedBehaviour { behaviour = behaviour, layer = layer, state = stateName });
        }

        /// <summary>Stand-in only: says what a layer is playing. Entering another state calls
        /// OnStateExit for the old one and OnStateEnter for the new one; the same state again calls
        /// OnStateUpdate. Ends any transition the layer was in.</summary>
        public void SetStateInfo(int layer, AnimatorStateInfo info) { ChangeState(layer, info, true); }

        // ---- parameters ----

        Parameter Find(int hash) { return parameterList.FirstOrDefault(p => p.declared.nameHash == hash); }

        Parameter Lookup(int hash, string name, params AnimatorControllerParameterType[] types)
        {
            Parameter p = Find(hash);
            if (p == null)
            {
                Debug.LogWarning("Parameter '" + (name ?? "Hash " + hash) + "' does not exist.", this);
                return null;
            }
            if (!types.Contains(p.declared.type))
            {
                Debug.LogWarning("Parameter type '" + p.declared.type + "' does not match for '" + p.declared.name + "'.", this);
                return null;
            }
            return p;
        }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), name, value); }
        void SetBool(int id, string name, bool value) { Parameter p = Lookup(id, name, AnimatorControllerParameterType.Bool); if (p != null) p.b = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name), name); }
        bool GetBool(int id, string name) { Parameter p = Lookup(id, name, AnimatorControllerParameterType.Bool, AnimatorControllerParameterType.Trigger); return p != null && p.b; }

        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), name, value); }
        void SetInteger(int id, string name, int value) { Parameter p = Lookup(id, name, AnimatorControllerParameterType.Int); if (p != null) p.i = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name), name); }
        int GetInteger(int id, string name) { Parameter p = Lookup(id, name, AnimatorControllerParameterType.Int); return p == null ? 0 : p.i; }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), name, value); }
        void SetFloat(int id, string name, float value) { Parameter p = Lookup(id, name, AnimatorControllerParameterType.Float); if (p != null) p.f = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name), name); }
        float GetFloat(int id, string name) { Parameter p = Lookup(id, name, AnimatorControllerParameterType.Float); return p == null ? 0f : p.f; }

        /// <summary>A trigger stays set until ResetTrigger (there are no transitions here to use it up).</summary>
        public void SetTrigger(string name) { SetTrigger(StringToHash(name), name, true); }
        void SetTrigger(int id, string name, bool value) { Parameter p = Lookup(id, name, AnimatorControllerParameterType.Trigger); if (p != null) p.b = value; }

        // ---- states ----

        Layer GetLayer(int layer)
        {
            Layer l;
            if (!layers.TryGetValue(layer, out l)) layers[layer] = l = new Layer();
            return l;
        }

        void ChangeState(int layer, AnimatorStateInfo info, bool updateWhenSame)
        {
            Layer l = GetLayer(layer);
            knownStates[info.fullPathHash] = info;
            knownStates[info.shortNameHash] = info;
            bool same = l.hasState && l.current.fullPathHash == info.fullPathHash;
            AnimatorStateInfo old = l.current;
            bool hadState = l.hasState;
            l.current = info;
            l.hasState = true;
            if (same)
            {
                if (updateWhenSame) foreach (StateMachineBehaviour b in BehavioursOf(layer, info)) b.OnStateUpdate(this, info, layer);
                return;
            }
            if (hadState) foreach (StateMachineBehaviour b in BehavioursOf(layer, old)) b.OnStateExit(this, old, layer);
            foreach (StateMachineBehaviour b in BehavioursOf(layer, info)) b.OnStateEnter(this, info, layer);
        }

        List<StateMachineBehaviour> BehavioursOf(int layer, AnimatorStateInfo info)
        {
            return behaviours.Where(b => b.layer == layer && b.behaviour != null && (b.state == null || info.IsName(b.state)))
                .Select(b => b.behaviour).ToList();
        }

        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }

        /// <summary>Goes to a state the layer has been in (or was told about) by its full path or
        /// short name hash, from normalizedTime (0 when not given). The same state restarts without
        /// calling the behaviours; another state exits the old one and enters the new one.</summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            int index = layer < 0 ? 0 : layer;
            AnimatorStateInfo target;
            if (!knownStates.TryGetValue(stateNameHash, out target))
            {
                Debug.LogWarning("Animator.GotoState: State could not be found", this);
                return;
            }
            float time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            ChangeState(index, target.WithTime(time), false);
        }
    }
}
