// Stand-in for DOTween (DG.Tweening): Tween and Tweener (value tweens with delay, loops, ease and callbacks), advanced by DOTween.Tick.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum LoopType { Restart, Yoyo, Incremental }
    /// <summary>
    /// Only Fast exists here. DOTween's RotateMode also has FastBeyond360, WorldAxisAdd and
    /// LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast }
    /// <summary>
    /// Only the Sine, Quad, Cubic and Quart curves exist here. DOTween's Ease also includes Expo,
    /// Circ, Elastic, Back, Bounce and Flash curves.
    /// </summary>
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart }

    /// <summary>
    /// Nothing on this class is public. DOTween's Tween exposes public fields such as id, target
    /// and timeScale, so code that reads them doesn't compile against this stub.
    /// </summary>
    public abstract class Tween
    {
        internal object target;
        internal float delay, elapsedDelay, duration;
        internal float position;              // on the whole timeline (all loops), delay excluded
        internal int loops = 1, loop;         // loops -1: infinite; loop: index of the current loop
        internal LoopType loopType;
        internal Ease ease;
        internal bool isRelative, ignoreTimeScale, autoKill = true, active = true;
        internal bool delayComplete, startupDone, startFired, isComplete;
        internal Sequence sequenceParent;
        internal readonly int createdFrame;
        /// <summary>
        /// Only these four callbacks are kept. DOTween also offers OnKill, OnPlay, OnPause,
        /// OnRewind and OnWaypointChange.
        /// </summary>
        internal TweenCallback onStart, onUpdate, onStepComplete, onComplete;

        // Frame steps are summed in float: positions this close to a boundary count as reaching it.
        internal const float Epsilon = 1e-4f;

        internal Tween(Ease defaultEase) { ease = defaultEase; createdFrame = Time.frameCount; DOTween.Register(this); }

        internal bool Locked => startupDone || sequenceParent != null;
        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;
        internal bool TargetDestroyed => target is UnityEngine.Object o && o == null;

        internal abstract void Startup();
        // Goes forward to loopPos inside loop number loopIndex (nested callbacks fire).
        internal abstract void Apply(float loopPos, int loopIndex, bool atLoopEnd);
        // Sets the values of a position on the whole timeline, without callbacks.
        internal abstract void ApplyRaw(float fullPos);
        // Back to the start of the timeline, state only (a parent sequence replays it).
        internal virtual void ResetState() { position = 0; loop = 0; isComplete = false; }
        internal virtual void BeginLoop() { }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            const float halfPi = (float)(Math.PI / 2);
            switch (ease)
            {
                case Ease.InSine: return 1f - (float)Math.Cos(t * halfPi);
                case Ease.OutSine: return (float)Math.Sin(t * halfPi);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 2) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (float)Math.Pow(1f - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1f - (float)Math.Pow(1f - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 4) / 2f;
                default: return t;
            }
        }

        // Root tweens only: one frame of dt seconds.
        internal void Update(float dt)
        {
            if (!delayComplete)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay - Epsilon) return;
                dt = Math.Max(0f, elapsedDelay - delay);
                delayComplete = true;
            }
            Goto(position + dt);
            if (isComplete && autoKill && active) DoKill();
        }

        // Moves forward to `to` on the whole timeline, finishing every loop passed on the way.
        internal void Goto(float to)
        {
            if (!active || isComplete) return;
            if (!startupDone) { startupDone = true; Startup(); }
            if (!startFired) { startFired = true; Fire(onStart); if (!active) return; }
            int count = duration <= 0f ? 1 : loops;
            if (count >= 0 && to > duration * count) to = duration * count;
            while (true)
            {
                float loopStart = loop * duration, loopEnd = loopStart + duration;
                if (duration > 0f && to < loopEnd - Epsilon) { Apply(to - loopStart, loop, false); position = to; break; }
                Apply(duration, loop, true);
                if (!active) return;
                position = loopEnd;
                if (count >= 0 && loop >= count - 1) { isComplete = true; break; }
                Fire(onStepComplete);
                if (!active) return;
                loop++;
                BeginLoop();
            }
            if (!active) return;
            Fire(onUpdate);
            if (isComplete && active) { Fire(onStepComplete); if (active) Fire(onComplete); }
        }

        internal void DoComplete()
        {
            if (!active || sequenceParent != null || loops < 0) return;
            delayComplete = true;
            Goto(float.MaxValue);
            if (isComplete && autoKill && active) DoKill();
        }

        internal virtual void DoKill()
        {
            if (!active) return;
            active = false;
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() : base(Ease.OutQuad) { }
    }

    // How a value type is interpolated (unclamped, so Incremental loops can go past the end) and added (SetRelative).
    internal sealed class Plugin<T>
    {
        internal readonly Func<T, T, float, T> Lerp;
        internal readonly Func<T, T, T> Add;
        internal Plugin(Func<T, T, float, T> lerp, Func<T, T, T> add) { Lerp = lerp; Add = add; }
    }

    internal static class Plugins
    {
        internal static readonly Plugin<float> Float = new Plugin<float>((a, b, t) => a + (b - a) * t, (a, b) => a + b);
        internal static readonly Plugin<int> Int = new Plugin<int>((a, b, t) => (int)Math.Round(a + (b - a) * (double)t), (a, b) => a + b);
        internal static readonly Plugin<Vector2> V2 = new Plugin<Vector2>(UnityEngine.Vector2.LerpUnclamped, (a, b) => a + b);
        internal static readonly Plugin<Vector3> V3 = new Plugin<Vector3>(UnityEngine.Vector3.LerpUnclamped, (a, b) => a + b);
    }

    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Plugin<T> plugin;
        private readonly T endValue;
        private readonly bool hasStartValue;
        private T startValue, finalValue;
        internal Func<T, T> snap;                    // rounds written values (snapping shortcuts)
        internal Func<T, T, T> adjustEnd;            // (start, end) -> end actually used (rotation's shortest way)

        internal TweenerCore(Plugin<T> plugin, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, object target = null)
        {
            this.plugin = plugin; this.getter = getter; this.setter = setter; this.endValue = endValue;
            this.duration = Math.Max(0f, duration); this.target = target;
        }

        internal TweenerCore(Plugin<T> plugin, DOSetter<T> setter, T startValue, T endValue, float duration)
            : this(plugin, null, setter, endValue, duration) { this.startValue = startValue; hasStartValue = true; }

        // Reads the start value when the tween starts (after its delay).
        internal override void Startup()
        {
            if (!hasStartValue) startValue = getter();
            finalValue = isRelative ? plugin.Add(startValue, endValue) : endValue;
            if (adjustEnd != null) finalValue = adjustEnd(startValue, finalValue);
        }

        internal override void Apply(float loopPos, int loopIndex, bool atLoopEnd) => SetAt(atLoopEnd ? duration : loopPos, loopIndex);

        internal override void ApplyRaw(float fullPos)
        {
            int idx = duration > 0f ? (int)(fullPos / duration) : 0;
            if (loops > 0 && idx > loops - 1) idx = loops - 1;
            SetAt(Math.Min(duration, fullPos - idx * duration), idx);
        }

        private void SetAt(float loopPos, int loopIndex)
        {
            float f = duration > 0f ? loopPos / duration : 1f;
            if (loopType == LoopType.Yoyo && (loopIndex & 1) == 1) f = 1f - f;
            float e = Evaluate(ease, f);
            if (loopType == LoopType.Incremental) e += loopIndex;
            T v = plugin.Lerp(startValue, finalValue, e);
            setter(snap != null ? snap(v) : v);
        }
    }
}
