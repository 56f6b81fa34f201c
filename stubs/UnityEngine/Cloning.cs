// Stand-in for Unity's UnityEngine (serializer): Instantiate's deep copy of a hierarchy with re-pointed references, and scene loading's creation of serialized fields that are still null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly HashSet<Type> s_EngineBases = new HashSet<Type>
            { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(GameObject) };
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> s_HasRefs = new Dictionary<Type, bool>();

        // Instance fields (any visibility) from the type up to, not including, the engine's own base classes.
        internal static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var f)) return f;
            var l = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && !s_EngineBases.Contains(t); t = t.BaseType)
                foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    l.Add(fi);
            return s_Fields[type] = l.ToArray();
        }

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (Object.IsNull(parent)) parent = null;
            GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
            if (src == null) return CloneAsset(original);

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            GameObject root = Shell(src, map, pairs);
            root.name = src.name + "(Clone)";
            foreach (var (s, d) in pairs)
            {
                if (d is Transform dt) { dt.CopyFrom((Transform)s); continue; }
                CopyFields(s, d, map);
                if (s is Behaviour sb) ((Behaviour)d).m_Enabled = sb.m_Enabled;
            }
            foreach (var (s, d) in pairs) if (d is MonoBehaviour) SceneFields.Prepare(d);

            Transform rt = root.m_Transform, st = src.m_Transform;
            if (worldSpace && parent != null)
            {
                Vector3 p = st.position, sc = st.lossyScale;
                Quaternion r = st.rotation;
                rt.SetParentRaw(parent);
                rt.position = p;
                rt.rotation = r;
                Vector3 ps = parent.lossyScale;
                rt.localScale = new Vector3(ps.x == 0 ? 0 : sc.x / ps.x, ps.y == 0 ? 0 : sc.y / ps.y, ps.z == 0 ? 0 : sc.z / ps.z);
            }
            else if (parent != null) rt.SetParentRaw(parent);
            if (pos.HasValue) rt.position = pos.Value;
            if (rot.HasValue) rt.rotation = rot.Value;

            Host.ActiveChanged(root, false);
            return original is GameObject ? root : (Object)map[original];
        }

        // The clone's GameObjects and components (fields not yet copied); its children are attached in order.
        static GameObject Shell(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, src.m_Transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            pairs.Add((src.m_Transform, go.m_Transform));
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var d = (Component)New(c.GetType());
                go.Attach(d);
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var child in src.m_Transform.m_Children)
                Shell(child.m_GameObject, map, pairs).m_Transform.SetParentRaw(go.m_Transform);
            return go;
        }

        static Object CloneAsset(Object original)
        {
            var copy = (Object)New(original.GetType());
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
            CopyFields(original, copy, map);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        // [NonSerialized] fields keep the value the new object's constructor gave them.
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            // Every instance field below the engine base classes is copied, including private
            // fields without [SerializeField]. Unity's Instantiate copies only serialized fields,
            // so fields it skips come back at their initial values there but match the original
            // here.
            foreach (var f in Fields(src.GetType()))
                if (!SceneFields.NonSerialized(f) && !f.IsLiteral) f.SetValue(dst, Map(f.GetValue(src), map));
        }

        static object Map(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mo) ? mo : o;
            Type t = v.GetType();
            // Delegate fields are given the same delegate, still bound to the original's targets;
            // Unity does not serialize plain delegates, so its clone would not hold them.
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
            if (t.IsValueType)
            {
                if (!HasRefs(t)) return v;
                object box = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, box, map);
                return box;
            }
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a && a.Rank == 1)
            {
                var c = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = c;
                for (int i = 0; i < a.Length; i++) c.SetValue(Map(a.GetValue(i), map), i);
                return c;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)v;
                var c = (IList)Activator.CreateInstance(t, l.Count);
                map[v] = c;
                foreach (var e in l) c.Add(Map(e, map));
                return c;
            }
            // Each [Serializable] object is copied once and keeps its runtime type, so two fields
            // that shared one object share its copy. Unity's default serializer gives each field
            // its own copy, built as the field's declared type.
            if (SceneFields.IsSerializableClass(t))
            {
                object c = New(t);
                map[v] = c;
                CopyFields(v, c, map);
                return c;
            }
            // Values of any other type, such as a Dictionary or a two-dimensional array, end up
            // shared between the original and the clone. Unity does not serialize these, so its
            // clone would not receive the original's object.
            return v;
        }

        static bool HasRefs(Type t)
        {
            if (s_HasRefs.TryGetValue(t, out bool r)) return r;
            s_HasRefs[t] = false;
            foreach (var f in Fields(t))
                if (!f.FieldType.IsValueType || (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && f.FieldType != t && HasRefs(f.FieldType))) { r = true; break; }
            return s_HasRefs[t] = r;
        }
    }

    // Scene-load field creation: serialized List/array/string/[Serializable] fields still null become empty, recursively.
    internal static class SceneFields
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Serialized = new Dictionary<Type, FieldInfo[]>();

        // [Serializable] types of the game and its stand-ins (the .NET library's own [Serializable] collections do not count).
        internal static bool HasSerializable(Type t) =>
            t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
        internal static bool NonSerialized(FieldInfo f) => f.IsDefined(typeof(NonSerializedAttribute), false);

        internal static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
            && !t.ContainsGenericParameters && HasSerializable(t);

        static bool IsSerializableStruct(Type t) =>
            t.IsValueType && !t.IsPrimitive && !t.IsEnum && HasSerializable(t);

        static bool IsElement(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsSerializableClass(t) || IsSerializableStruct(t)
            || (t.IsValueType && t.Namespace == "UnityEngine");

        internal static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType()) ? t.GetElementType() : null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) { Type e = t.GetGenericArguments()[0]; return IsElement(e) ? e : null; }
            return null;
        }

        // Fields Unity serializes: public or [SerializeField], not [NonSerialized], not static, readonly or const.
        internal static FieldInfo[] Serialized(Type type)
        {
            if (s_Serialized.TryGetValue(type, out var f)) return f;
            var l = new List<FieldInfo>();
            foreach (var fi in Cloner.Fields(type))
                if (!NonSerialized(fi) && !fi.IsInitOnly && !fi.IsLiteral && (fi.IsPublic || fi.IsDefined(typeof(SerializeField), true)))
                    l.Add(fi);
            return s_Serialized[type] = l.ToArray();
        }

        internal static void Prepare(object target) => Fill(target, 0);

        static void Fill(object obj, int depth)
        {
            if (depth > 10) return;
            foreach (var f in Serialized(obj.GetType()))
            {
                Type ft = f.FieldType;
                object v = f.GetValue(obj);
                if (v == null)
                {
                    v = Empty(ft);
                    if (v == null) continue;
                    f.SetValue(obj, v);
                }
                if (IsSerializableClass(ft)) Fill(v, depth + 1);
                else if (IsSerializableStruct(ft)) { Fill(v, depth + 1); f.SetValue(obj, v); }
                else if (ElementType(ft) is Type et && (IsSerializableClass(et) || IsSerializableStruct(et)))
                {
                    var list = (IList)v;
                    for (int i = 0; i < list.Count; i++)
                    {
                        object e = list[i] ?? (IsSerializableClass(et) ? Cloner.New(et) : null);
                        if (e == null) continue;
                        Fill(e, depth + 1);
                        list[i] = e;
                    }
                }
            }
        }

        static object Empty(Type ft)
        {
            if (ft == typeof(string)) return "";
            Type et = ElementType(ft);
            if (et != null) return ft.IsArray ? Array.CreateInstance(et, 0) : Activator.CreateInstance(ft);
            return IsSerializableClass(ft) ? Cloner.New(ft) : null;
        }
    }
}
