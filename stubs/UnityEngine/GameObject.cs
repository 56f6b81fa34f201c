// Stand-in for Unity's UnityEngine (GameObject): active flags, components (add, get, in children/parent), tag, layer, and message sending for the physics stand-in.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true, m_IsPrefab, m_DontDestroyOnLoad;
        int m_Layer;

        public string tag { get; set; } = "Untagged";
        public int layer
        {
            get => m_Layer;
            set { if (value < 0 || value > 31) Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]"); else m_Layer = value; }
        }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(m_Transform);
            Host.Register(this);
            foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            c.m_Seq = ++Host.s_Seq;
            m_Components.Add(c);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        /// <summary>
        /// A destroyed object reads as inactive in this stub, while Unity throws a
        /// MissingReferenceException when a destroyed GameObject is used.
        /// </summary>
        public bool activeInHierarchy => !m_Destroyed && ActiveInTree(out GameObject root) && !root.m_IsPrefab;

        // The activeSelf chain up to the root (prefab assets count as active here, as for their GetComponentsInChildren).
        internal bool ActiveInTree(out GameObject root)
        {
            Transform t = m_Transform;
            while (true)
            {
                root = t.m_GameObject;
                if (!root.m_ActiveSelf) return false;
                if (t.m_Parent == null) return true;
                t = t.m_Parent;
            }
        }
        internal bool ActiveInTree() => ActiveInTree(out _);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Host.ActiveChanged(this, was);
        }

        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(m_Transform is RectTransform)) ToRectTransform();
                return type.IsInstanceOfType(m_Transform) ? m_Transform : null;
            }
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError($"AddComponent: {type.Name} is not a component type that can be added.");
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour) SceneFields.Prepare(c);
            // While a scene is being built, this stub does not wake the new component but leaves
            // it to the scene loader after the build, while Unity runs Awake and OnEnable inside
            // AddComponent on an active object.
            if (c is Behaviour b && !Host.s_Loading && activeInHierarchy) Host.Wake(b);
            return c;
        }

        // Unity turns the Transform into a RectTransform when a UI component needs one.
        void ToRectTransform()
        {
            Transform old = m_Transform;
            var rt = new RectTransform { m_GameObject = this, m_Seq = old.m_Seq };
            rt.CopyFrom(old);
            rt.m_Parent = old.m_Parent;
            var sib = old.Siblings;
            sib[sib.IndexOf(old)] = rt;
            foreach (var c in old.m_Children) { c.m_Parent = rt; rt.m_Children.Add(c); }
            old.m_Children.Clear();
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            rt.localPosition = old.m_LocalPosition;
            old.m_Destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in m_Components) if (c is T t) l.Add(t);
            return l.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(m_Transform, includeInactive, l, true);
            return l.Count > 0 ? l[0] : default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(m_Transform, includeInactive, l, false);
            return l.ToArray();
        }
        static bool Collect<T>(Transform t, bool includeInactive, List<T> into, bool firstOnly)
        {
            GameObject go = t.m_GameObject;
            if (!includeInactive && !go.ActiveInTree()) return false;
            foreach (var c in go.m_Components)
                if (c is T x) { into.Add(x); if (firstOnly) return true; }
            foreach (var child in t.m_Children)
                if (Collect(child, includeInactive, into, firstOnly) && firstOnly) return true;
            return false;
        }


        // Invokes methodName (public or private, with one parameter taking arg, or none) on each enabled MonoBehaviour here.
        internal void SendToScripts(string methodName, object arg)
        {
            // Disabled scripts are skipped in this stub, while Unity also sends collision and
            // trigger messages to disabled MonoBehaviours.
            foreach (var c in m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Enabled && !mb.m_Destroyed)
                    Host.SendMessage(mb, methodName, arg);
        }
    }
}
