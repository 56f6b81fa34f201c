// Stand-in for Unity's UnityEngine (player loop): the Host loads the registered scene, runs frames (Start, FixedUpdate, physics, Update, coroutines, tweens, LateUpdate, end of frame, destroys) and sends the object life-cycle messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 0.02f;

        // Live GameObjects in creation order, scene roots in sibling order, running coroutines.
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Transform> s_Roots = new List<Transform>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Behaviour> s_StartQueue = new List<Behaviour>();
        static readonly List<(Object obj, double at)> s_DestroyQueue = new List<(Object, double)>();
        internal static bool s_Loading, s_InFrame;
        internal static int s_Seq;
        static Action s_Build;
        static bool s_LoadRequested;

        public static bool QuitRequested { get; private set; }

        // Registers the scene builder (scene 0) and loads it at once: objects made while it runs wake only when it returns,
        // in the order their components were added (Awake then OnEnable per component); Start comes with the next Step.
        public static void RegisterScene(Action build)
        {
            s_Build = build;
            LoadNow();
        }

        // Turns a GameObject hierarchy into a prefab asset: out of the scene (never active, no messages), still a source for Instantiate.
        public static GameObject MakePrefab(GameObject go)
        {
            bool was = go.activeInHierarchy;
            if (go.transform.parent != null) go.transform.SetParentRaw(null);
            go.m_IsPrefab = true;
            ActiveChanged(go, was);
            return go;
        }

        public static void Step()
        {
            s_InFrame = true;
            try { Frame(); }
            finally { s_InFrame = false; }
        }

        static void Frame()
        {
            Input.BeginFrame();
            RunStarts();
            // Each frame adds a fixed 0.02 s scaled by timeScale, while Unity adds the measured
            // frame time.
            Time.s_FixedAccumulator += 0.02 * Time.timeScale;
            while (Time.s_FixedAccumulator + 1e-6 >= Time.fixedDeltaTime)
            {
                Time.s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.s_InFixedStep = true;
                CallAll("FixedUpdate");
                Safe(() => Physics.Simulate(Time.fixedDeltaTime));
                Coroutine.RunPhase(Coroutine.Phase.Fixed);
                Time.s_InFixedStep = false;
            }
            CallAll("Update");
            Coroutine.RunPhase(Coroutine.Phase.Update);
            Safe(() => DG.Tweening.DOTween.Tick(FrameTime));
            CallAll("LateUpdate");
            Coroutine.RunPhase(Coroutine.Phase.EndOfFrame);
            ProcessDestroyQueue();
            if (s_LoadRequested) { s_LoadRequested = false; LoadNow(); }
            Time.Advance();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++) Step();
        }

        public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused);

        public static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        public static void Reset()
        {
            s_LoadRequested = false;
            DestroyAll(false);
            Safe(() => DG.Tweening.DOTween.KillAll());
            s_Objects.Clear(); s_Roots.Clear(); s_Coroutines.Clear(); s_StartQueue.Clear(); s_DestroyQueue.Clear();
            Time.Reset(); Input.Reset(); Screen.Reset(); Application.Reset(); PlayerPrefs.Reset(); Resources.Reset();
            Social.Active = null; RemoteSettings.Reset();
            QuitRequested = false;
        }

        internal static void RequestLoad() => s_LoadRequested = true;

        static void LoadNow()
        {
            DestroyAll(true);
            if (s_Build == null) { Debug.LogError("No scene was registered with Host.RegisterScene."); return; }
            s_Loading = true;
            try { s_Build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_Loading = false; }
            var pending = new List<Behaviour>();
            foreach (var go in s_Objects.ToArray())
                foreach (var c in go.m_Components)
                {
                    if (c is MonoBehaviour) SceneFields.Prepare(c);
                    if (c is Behaviour b && !b.m_Awoken) pending.Add(b);
                }
            // Unity gives no fixed Awake order across objects in a loaded scene, while here it
            // follows the order in which components were added.
            pending.Sort((a, b) => a.m_Seq.CompareTo(b.m_Seq));
            foreach (var b in pending)
                if (!b.m_Destroyed && !b.m_Awoken && b.m_GameObject.activeInHierarchy) Wake(b);
        }

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
            s_Roots.Add(go.m_Transform);
        }

        // ---- life cycle ----

        internal static void Wake(Behaviour b)
        {
            GameObject go = b.m_GameObject;
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                if (b is MonoBehaviour) SceneFields.Prepare(b);
                Call(b, "Awake");
            }
            if (b.m_Enabled && !b.m_EnabledState && !b.m_Destroyed && go.activeInHierarchy)
            {
                b.m_EnabledState = true;
                Call(b, "OnEnable");
            }
            QueueStart(b);
        }

        static void QueueStart(Behaviour b)
        {
            if (b.m_EnabledState && !b.m_Started && !b.m_StartQueued) { b.m_StartQueued = true; s_StartQueue.Add(b); }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) { if (!s_Loading) WakeTree(go); }
            else SleepTree(go);
        }

        static void WakeTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is Behaviour b && b.m_GameObject == go && !b.m_Destroyed && go.activeInHierarchy) Wake(b);
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf && go.activeInHierarchy) WakeTree(child.m_GameObject);
        }

        // go and its active children have just become inactive: OnDisable, and their coroutines stop (as Unity does).
        static void SleepTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is Behaviour b && b.m_EnabledState) { b.m_EnabledState = false; Call(b, "OnDisable"); }
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) SleepTree(child.m_GameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_GameObject == null || s_Loading) return;
            if (b.m_Enabled)
            {
                if (b.m_Awoken && !b.m_EnabledState && b.m_GameObject.activeInHierarchy)
                {
                    b.m_EnabledState = true;
                    Call(b, "OnEnable");
                    QueueStart(b);
                }
            }
            else if (b.m_EnabledState) { b.m_EnabledState = false; Call(b, "OnDisable"); }
        }

        static void RunStarts()
        {
            for (int round = 0; round < 100 && s_StartQueue.Count > 0; round++)
            {
                var list = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (var b in list)
                {
                    b.m_StartQueued = false;
                    if (b.m_Destroyed || b.m_Started || !b.m_EnabledState) continue;
                    b.m_Started = true;
                    if (Call(b, "Start") is IEnumerator routine && b is MonoBehaviour mb) mb.StartCoroutine(routine);
                }
            }
        }

        static void CallAll(string method)
        {
            foreach (var go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                var comps = go.m_Components;
                for (int i = 0; i < comps.Count; i++)
                    if (comps[i] is Behaviour b && b.m_EnabledState && b.m_Started && !b.m_Destroyed) Call(b, method);
            }
        }

        static void Broadcast(string method, object arg)
        {
            foreach (var go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) SendMessage(mb, method, arg);
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float delay) => s_DestroyQueue.Add((obj, Time.s_Time + Math.Max(0f, delay)));

        static void ProcessDestroyQueue()
        {
            for (int round = 0; round < 100 && s_DestroyQueue.Count > 0; round++)
            {
                var due = s_DestroyQueue.FindAll(e => e.at <= Time.s_Time + 1e-6);
                if (due.Count == 0) break;
                s_DestroyQueue.RemoveAll(e => e.at <= Time.s_Time + 1e-6);
                foreach (var e in due) DestroyNow(e.obj);
            }
            s_Objects.RemoveAll(g => g.m_Destroyed);
        }

        static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            switch (o)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform _: Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); break;
                case Component c:
                    if (c is Behaviour b)
                    {
                        if (b.m_EnabledState) { b.m_EnabledState = false; Call(b, "OnDisable"); }
                        if (b.m_Awoken) Call(b, "OnDestroy");
                    }
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    c.m_Destroyed = true;
                    c.m_GameObject?.m_Components.Remove(c);
                    break;
                default: o.m_Destroyed = true; break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy) SleepTree(go);
            CallOnDestroy(go);
            MarkDestroyed(go);
            go.m_Transform.Siblings.Remove(go.m_Transform);
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is Behaviour b && b.m_Awoken && !b.m_Destroyed) Call(b, "OnDestroy");
            foreach (var child in go.m_Transform.m_Children.ToArray()) CallOnDestroy(child.m_GameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (var c in go.m_Components)
            {
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                c.m_Destroyed = true;
            }
            foreach (var child in go.m_Transform.m_Children) MarkDestroyed(child.m_GameObject);
        }

        static void DestroyAll(bool keepDontDestroyOnLoad)
        {
            foreach (var root in s_Roots.ToArray())
                if (!keepDontDestroyOnLoad || !root.m_GameObject.m_DontDestroyOnLoad) DestroyGameObject(root.m_GameObject);
            s_Objects.RemoveAll(g => g.m_Destroyed);
        }

        // ---- scene queries ----

        internal static List<Object> SceneObjects(Type type, bool firstOnly)
        {
            var found = new List<Object>();
            for (int i = 0; i < s_Objects.Count; i++)
            {
                GameObject go = s_Objects[i];
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { found.Add(go); if (firstOnly) break; continue; }
                var comps = go.m_Components;
                for (int k = 0; k < comps.Count; k++)
                    if (type.IsInstanceOfType(comps[k]) && !comps[k].m_Destroyed) { found.Add(comps[k]); if (firstOnly) return found; }
            }
            return found;
        }

        // ---- messages by reflection ----

        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        // The method of that name with that many parameters, any visibility, declared on the type or a base type.
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition) { found = m; break; }
            s_Methods[key] = found;
            return found;
        }

        // Calls a game callback; an exception is logged (as Unity does) and does not stop the frame.
        internal static object Invoke(Object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e, target); return null; }
        }

        static object Call(Behaviour b, string method)
        {
            MethodInfo m = FindMethod(b.GetType(), method, 0);
            return m == null ? null : Invoke(b, m, null);
        }

        internal static void SendMessage(MonoBehaviour mb, string method, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), method, 1);
            if (m != null && (arg == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
                Invoke(mb, m, new[] { arg });
            else if ((m = FindMethod(mb.GetType(), method, 0)) != null)
                Invoke(mb, m, null);
        }

        static void Safe(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}
