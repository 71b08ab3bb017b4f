// Stand-in for Unity's GameObject (engine not available here): components, active state with
// Awake/OnEnable/OnDisable down the hierarchy, tags, Find*, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene, dontDestroy;
        internal bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            EngineHost.Register(this);
            AttachNew(typeof(Transform));
        }

        public Transform transform => (Transform)components[0];
        /// <summary>
        /// Any string is accepted as a tag in this stub, while Unity raises an error when a tag
        /// that is not defined in the project is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer in this stub, whereas Unity accepts only layers from 0 to
        /// 31 and logs an error otherwise.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string t) => tag == t;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            EngineHost.Refresh(this);
        }

        // Creates and attaches a component without messages.
        internal Component AttachNew(Type t)
        {
            Component c = EngineHost.Construct(t, this);
            components.Add(c);
            EngineHost.Register(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return type == typeof(RectTransform) && !(transform is RectTransform) ? transform.ReplaceWithRect() : transform;
            // Only the first type named by each RequireComponent is added in this stub; Unity also
            // adds the second and third types the attribute can name.
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!r.m_Type0.IsAbstract && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Component c = AttachNew(type);
            EngineHost.Refresh(c);
            return c;
        }

        public T GetComponent<T>() => components.Find(c => c is T) is T t ? t : default;
        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var r = new List<T>();
            Collect(this, includeInactive, r);
            return r.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> r)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components) if (c is T t) r.Add(t);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, r);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T found) return found;
            return default;
        }

        public void SendMessage(string methodName, object value)
        {
            if (destroyed || !activeInHierarchy) return;
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                MethodInfo m = EngineHost.FindMethod(c.GetType(), methodName, value);
                if (m == null) continue;
                received = true;
                EngineHost.Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws for an
        /// undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => EngineHost.SceneObjects().Find(g => g.activeInHierarchy && g.tag == tag);
    }
}
