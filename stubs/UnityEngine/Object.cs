// Stand-in for Unity's UnityEngine (objects): Object with instance ids, null-equality of destroyed objects, Destroy at the end of the frame, Instantiate as a deep copy, FindObject(s)OfType.
namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        readonly int m_Id = ++s_NextId;
        string m_Name = "";
        internal bool m_Destroyed;

        public string name
        {
            get => this is Component c && c.m_GameObject != null ? c.m_GameObject.name : m_Name;
            set { if (this is Component c && c.m_GameObject != null) c.m_GameObject.name = value; else m_Name = value ?? ""; }
        }

        public int GetInstanceID() => m_Id;
        public override int GetHashCode() => m_Id;
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";

        internal static bool IsNull(Object o) => o is null || o.m_Destroyed;
        public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other == null ? IsNull(this) : other is Object o && this == o;

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Host.QueueDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        // Live objects of type T on GameObjects active in the hierarchy.
        public static T FindObjectOfType<T>() where T : Object
        {
            var found = Host.SceneObjects(typeof(T), true);
            return found.Count > 0 ? (T)found[0] : null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = Host.SceneObjects(typeof(T), false);
            var result = new T[found.Count];
            for (int i = 0; i < result.Length; i++) result[i] = (T)found[i];
            return result;
        }

        // A deep copy of the GameObject hierarchy (or the copy of a component's GameObject, returning the matching component).
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false, null, null);
    }
}
