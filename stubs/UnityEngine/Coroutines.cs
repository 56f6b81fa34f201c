// Stand-in for Unity's UnityEngine (coroutines): Coroutine and its runner, YieldInstruction, WaitForSeconds(Realtime), WaitUntil, WaitForEndOfFrame, WaitForFixedUpdate, CustomYieldInstruction.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // Yielded instances run as nested routines: MoveNext answers keepWaiting, checked at once and then once a frame.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_WaitUntil = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0) m_WaitUntil = Time.s_Realtime + waitTime;
                bool wait = Time.s_Realtime + 1e-6 < m_WaitUntil;
                if (!wait) m_WaitUntil = -1;
                return wait;
            }
        }
        public override void Reset() { m_WaitUntil = -1; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, Frame, Seconds, EndOfFrame, Fixed, Routine }
        internal enum Phase { Fixed, Update, EndOfFrame }

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        Wait m_Wait;
        int m_Frame;
        double m_ResumeAt;
        Coroutine m_WaitFor;
        internal bool m_Done;

        Coroutine() { }

        static List<Coroutine> All => Host.s_Coroutines;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            // A null routine is logged here and gives null, while Unity's StartCoroutine throws a
            // NullReferenceException.
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (Object.IsNull(owner) || (owner.m_GameObject != null && !owner.m_GameObject.activeInHierarchy))
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{(Object.IsNull(owner) ? "null" : owner.name)}' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            co.m_Stack.Push(routine);
            All.Add(co);
            co.Advance();
            return co;
        }

        internal void Stop()
        {
            if (m_Done) return;
            m_Done = true;
            All.Remove(this);
        }

        internal static void StopWhere(Predicate<Coroutine> match)
        {
            foreach (var c in All.ToArray()) if (match(c)) c.Stop();
        }

        bool OwnerGone => Object.IsNull(m_Owner) || (m_Owner.m_GameObject != null && !m_Owner.m_GameObject.activeInHierarchy);

        // Runs the routine until it yields something to wait for or ends.
        void Advance()
        {
            m_Wait = Wait.None;
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, m_Owner); Finish(); return; }
                if (m_Done) return;
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) { Finish(); return; }
                    continue;
                }
                // Host-side calls between frames count as the end of the previous frame, so the next Step resumes a yield null.
                m_Frame = Host.s_InFrame ? Time.frameCount : Time.frameCount - 1;
                switch (top.Current)
                {
                    case null: m_Wait = Wait.Frame; return;
                    case WaitForSeconds w: m_Wait = Wait.Seconds; m_ResumeAt = Time.s_Time + w.m_Seconds; return;
                    case WaitForEndOfFrame _: m_Wait = Wait.EndOfFrame; return;
                    case WaitForFixedUpdate _: m_Wait = Wait.Fixed; return;
                    case Coroutine c:
                        if (c.m_Done) continue;
                        m_Wait = Wait.Routine; m_WaitFor = c; return;
                    case IEnumerator nested: m_Stack.Push(nested); continue;
                    default: m_Wait = Wait.Frame; return;
                }
            }
        }

        void Finish()
        {
            Stop();
            foreach (var c in All.ToArray())
                if (!c.m_Done && c.m_Wait == Wait.Routine && c.m_WaitFor == this) { c.m_WaitFor = null; c.Resume(); }
        }

        void Resume()
        {
            if (OwnerGone) { Stop(); return; }
            Advance();
        }

        internal static void RunPhase(Phase phase)
        {
            foreach (var c in All.ToArray())
            {
                if (c.m_Done) continue;
                if (c.OwnerGone) { c.Stop(); continue; }
                bool later = c.m_Frame < Time.frameCount;
                bool ready = c.m_Wait switch
                {
                    Wait.Frame => phase == Phase.Update && later,
                    Wait.Seconds => phase == Phase.Update && later && Time.s_Time + 1e-6 >= c.m_ResumeAt,
                    Wait.EndOfFrame => phase == Phase.EndOfFrame,
                    Wait.Fixed => phase == Phase.Fixed,
                    _ => false
                };
                if (ready) c.Advance();
            }
        }
    }
}
