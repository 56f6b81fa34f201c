// Stand-in for DOTween (DG.Tweening): settings, callbacks, Sequence building and control of tweens (extension methods).
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// This covers only delay, loops, ease, relative, three callbacks and Sequence building.
    /// DOTween also has SetAutoKill, SetUpdate, SetId, SetTarget, OnKill, Prepend and
    /// PrependInterval.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.Locked) { t.delay = Math.Max(0f, delay); t.delayComplete = t.delay <= 0f; }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t == null || t.Locked) return t;
            t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { if (t != null && !t.Locked) t.isRelative = isRelative; return t; }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.AddTween(s.AppendTime, t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.AddTween(s.JoinTime, t); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.AddTween(atPosition, t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.AddInterval(interval); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.AddCallback(s.AppendTime, callback); return s; }
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) { s.AddCallback(atPosition, callback); return s; }
    }

    /// <summary>
    /// Only Kill and IsActive exist here. DOTween's TweenExtensions also has Play, Pause, Restart,
    /// Rewind, Complete and IsPlaying.
    /// </summary>
    public static class TweenExtensions
    {
        // complete: jump to the end first (fires OnComplete). Nested tweens are controlled by their Sequence.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (t.sequenceParent != null) { Debug.LogWarning("DOTween: a nested tween can't be killed; kill its Sequence"); return; }
            if (complete) t.DoComplete();
            t.DoKill();
        }

        public static bool IsActive(this Tween t) => t != null && t.active;
    }
}
