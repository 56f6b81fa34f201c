// Stand-in for Unity's UnityEngine (components): Component (its GameObject, Transform and component lookups) and Behaviour (enabled, raising OnEnable/OnDisable).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal int m_Seq;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        /// <summary>
        /// A tag that is not defined just compares unequal in this stub, while Unity reports an
        /// error for a tag missing from its tag list.
        /// </summary>
        public bool CompareTag(string tag) => m_GameObject != null && m_GameObject.CompareTag(tag);

        public T GetComponent<T>() => m_GameObject == null ? default : m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject == null ? new T[0] : m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject == null ? default : m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject == null ? new T[0] : m_GameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        // m_EnabledState: OnEnable has run and OnDisable has not since.
        internal bool m_Awoken, m_EnabledState, m_Started, m_StartQueued;

        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; Host.EnabledChanged(this); }
        }
        public bool isActiveAndEnabled => m_EnabledState;
    }
}
