// Stand-in for DOTween (DG.Tweening): the DOTween entry points, the per-frame runner and DOVirtual.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();   // root (not nested) tweens, in creation order

        internal static void Register(Tween t) => tweens.Add(t);

        // Called by the host once a frame, after coroutines. Tweens created during the current frame wait for the next one.
        internal static void Tick(float dt)
        {
            int frame = Time.frameCount;
            float scaled = dt * Time.timeScale;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.sequenceParent != null || t.createdFrame == frame) continue;
                if (t.TargetDestroyed) { t.active = false; continue; }
                try { t.Update(t.ignoreTimeScale ? dt : scaled); }
                catch (Exception e) { Debug.LogException(e); t.active = false; }
            }
            tweens.RemoveAll(t => !t.active || t.sequenceParent != null);
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => new TweenerCore<float>(Plugins.Float, getter, setter, endValue, duration);
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => new TweenerCore<int>(Plugins.Int, getter, setter, endValue, duration);
        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => new TweenerCore<Vector2>(Plugins.V2, getter, setter, endValue, duration);
        // Virtual float tween from a given start value.
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
            => new TweenerCore<float>(Plugins.Float, setter, startValue, endValue, duration);

        public static Sequence Sequence() => new Sequence();

        public static int KillAll(bool complete = false)
        {
            int count = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && t.sequenceParent == null) { t.Kill(complete); count++; }
            tweens.RemoveAll(t => !t.active);
            return count;
        }

        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity) { }
    }

    public static class DOVirtual
    {
        // Calls back after delay seconds (real time unless ignoreTimeScale is false).
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = DOTween.Sequence();
            s.AddInterval(delay);
            s.onStepComplete = callback;
            s.ignoreTimeScale = ignoreTimeScale;
            return s;
        }
    }
}
