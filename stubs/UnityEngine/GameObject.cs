// Stand-in for UnityEngine.GameObject (the Unity engine is not available here): components,
// activation with Awake / OnEnable / OnDisable, tags, layers, messages and Find.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [Flags] public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public sealed class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        bool activeSelfValue = true;
        internal int sceneHandle;
        Transform ownTransform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            sceneHandle = SceneManager.GetActiveScene().handle;
            ownTransform = rect ? new RectTransform() : new Transform();
            ownTransform.owner = this;
            this.components.Add(ownTransform);
            UnityStandIn.Register(this);
        }

        public Transform transform { get { return ownTransform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub, and CompareTag is a plain string
        /// comparison. Unity raises an error for a tag that is not defined in its tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer here, while Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public Scene scene { get { return new Scene(transform.root.gameObject.sceneHandle); } }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        public bool CompareTag(string tag) { return this.tag == tag; }

        internal void MoveToScene(int handle) { sceneHandle = handle; }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            var before = SelfAndDescendants().Select(g => new KeyValuePair<GameObject, bool>(g, g.activeInHierarchy)).ToList();
            activeSelfValue = value;
            foreach (var pair in before)
            {
                if (pair.Key.activeInHierarchy == pair.Value) continue;
                if (pair.Value) pair.Key.Deactivated(); else pair.Key.Activated();
            }
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in transform.Children.ToList())
                foreach (GameObject g in child.gameObject.SelfAndDescendants())
                    yield return g;
        }

        internal void Activated()
        {
            foreach (Component c in components.ToList())
                UnityStandIn.ActivateComponent(c);
        }

        internal void Deactivated()
        {
            foreach (Component c in components.ToList())
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.enabled && c.awakened && !c.destroyed) UnityStandIn.SendMessageTo(c, "OnDisable");
                UnityStandIn.StopCoroutinesOf(c);
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null && !t.IsAbstract) AddComponent(t);
            if (componentType == typeof(RectTransform) && !(ownTransform is RectTransform)) return ReplaceTransform();
            Component c = (Component)Activator.CreateInstance(componentType, true);
            SerializationRules.FillNullSerializedFields(c);
            c.owner = this;
            components.Add(c);
            if (activeInHierarchy) UnityStandIn.ActivateComponent(c);
            return c;
        }

        Component ReplaceTransform()
        {
            var rect = new RectTransform();
            rect.owner = this;
            rect.CopyFrom(ownTransform);
            components[0] = rect;
            ownTransform = rect;
            return rect;
        }

        internal void AddComponentWithoutActivation(Component c)
        {
            c.owner = this;
            if (c is Transform) { ((Transform)c).CopyFrom(ownTransform); components[0] = c; ownTransform = (Transform)c; return; }
            components.Add(c);
        }

        internal void RemoveComponent(Component c) { components.Remove(c); }
        internal IEnumerable<Component> LiveComponents { get { return components.Where(c => !c.destroyed); } }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in components)
                if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null && !(component is Object && (Object)(object)component == null);
        }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }

        IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in transform.Children.ToList())
                foreach (GameObject g in child.gameObject.Descendants(includeInactive))
                    yield return g;
        }
        IEnumerable<GameObject> Ancestors(bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) yield return t.gameObject;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Descendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Descendants(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray(); }
        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { return GetComponentsInParent<T>(includeInactive).FirstOrDefault(); }
        public Component GetComponentInParent(Type type) { return Ancestors(false).SelectMany(g => g.GetComponents(type)).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return Ancestors(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToList())
                if (c is MonoBehaviour && !c.destroyed) received |= UnityStandIn.SendMessageTo(c, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        /// <summary>
        /// The options argument is ignored in this stub. Each active ancestor is sent the message
        /// without requiring a receiver, so no error is logged when none answers, unlike Unity with
        /// RequireReceiver.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (GameObject g in Ancestors(false).ToList()) g.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        /// <summary>
        /// The options argument is ignored in this stub. Each object in the active hierarchy is
        /// messaged without requiring a receiver, so no error is logged when none answers, unlike
        /// Unity with RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            foreach (GameObject g in Descendants(false).ToList()) g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in UnityStandIn.AllGameObjects().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    Transform t = root.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return UnityStandIn.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return UnityStandIn.AllGameObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
        /// <summary>
        /// This stub creates only an empty object named after the shape, with no mesh filter,
        /// renderer or collider, all of which Unity adds to a primitive.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) { return new GameObject(type.ToString()); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.Children.ToList()) child.gameObject.DestroyNow();
            bool wasActive = activeInHierarchy;
            foreach (Component c in components.ToList())
            {
                if (c is Transform) continue;
                if (wasActive && c is Behaviour && ((Behaviour)c).enabled && c.awakened && !c.destroyed) UnityStandIn.SendMessageTo(c, "OnDisable");
            }
            foreach (Component c in components.ToList())
            {
                if (c is Transform || c.destroyed) continue;
                if (c.awakened) UnityStandIn.SendMessageTo(c, "OnDestroy");
                UnityStandIn.StopCoroutinesOf(c);
                c.destroyed = true;
            }
            transform.DetachFromParent();
            transform.destroyed = true;
            destroyed = true;
            UnityStandIn.Unregister(this);
        }

        // Instantiate: copies the serialized state of every component of the hierarchy, with
        // references into the hierarchy pointed at the copies, then activates the copy.
        internal static GameObject CloneHierarchy(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneShell(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                var from = pair.Key as Component;
                if (from == null || from is Transform && from.GetType() == typeof(Transform)) continue;
                SerializationRules.CopySerializedFields(from, (Component)pair.Value, map);
            }
            if (parent != null) clone.transform.SetParent(parent, false);
            if (clone.activeInHierarchy)
                foreach (GameObject g in clone.SelfAndDescendants().ToList())
                    if (g.activeInHierarchy) g.Activated();
            return clone;
        }

        static GameObject CloneShell(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.transform is RectTransform);
            clone.activeSelfValue = source.activeSelfValue;
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.transform.CopyFrom(source.transform);
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.components)
            {
                if (c.destroyed || c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                SerializationRules.FillNullSerializedFields(copy);
                copy.owner = clone;
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.Children)
            {
                GameObject childClone = CloneShell(child.gameObject, map);
                childClone.transform.SetParent(clone.transform, false);
                childClone.transform.CopyFrom(child);
            }
            return clone;
        }
    }
}
