// Stand-in for DOTween (DG.Tweening): Sequence, a timeline of nested tweens, intervals and callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public bool done;   // reached its end (or fired) in the current loop
        }

        private readonly List<Item> items = new List<Item>();
        private float lastInsertTime;

        internal Sequence() : base(Ease.Linear) { }

        private bool CanAdd(string what)
        {
            if (!Locked && active) return true;
            Debug.LogWarning("DOTween: the Sequence has started, is nested or was killed: " + what + " ignored");
            return false;
        }

        // Items stay sorted by start time, in insertion order for equal times.
        private void AddItem(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].start > item.start) i--;
            items.Insert(i, item);
        }

        internal void AddTween(float atPosition, Tween t)
        {
            if (t == null || !CanAdd("adding a tween")) return;
            if (t == this || t.Locked || !t.active) { Debug.LogWarning("DOTween: a tween that started, is nested or was killed can't be added to a Sequence"); return; }
            // The nested tween's delay becomes part of its position; infinite loops are not allowed inside.
            atPosition += t.delay;
            lastInsertTime = atPosition;
            t.delay = t.elapsedDelay = 0f;
            t.delayComplete = true;
            t.autoKill = false;
            if (t.loops < 0) t.loops = 1;
            t.sequenceParent = this;
            AddItem(new Item { start = atPosition, tween = t });
            duration = Math.Max(duration, atPosition + t.FullDuration);
        }

        internal void AddCallback(float atPosition, TweenCallback callback)
        {
            if (callback == null || !CanAdd("adding a callback")) return;
            lastInsertTime = atPosition;
            AddItem(new Item { start = atPosition, callback = callback });
            duration = Math.Max(duration, atPosition);
        }

        internal void AddInterval(float interval)
        {
            if (!CanAdd("AppendInterval")) return;
            lastInsertTime = duration;
            duration += Math.Max(0f, interval);
        }

        internal float AppendTime => duration;
        internal float JoinTime => lastInsertTime;

        /// <summary>
        /// Startup does nothing in this stub, unlike DOTween's Sequence, which sorts its nested
        /// items and fixes its full duration when it starts; here AddItem keeps the items sorted
        /// and the Add methods grow the duration as each item is added.
        /// </summary>
        internal override void Startup() { }

        internal override void Apply(float loopPos, int loopIndex, bool atLoopEnd)
        {
            float f = atLoopEnd || duration <= 0f ? 1f : loopPos / duration;
            if (loopType == LoopType.Yoyo && (loopIndex & 1) == 1) { SetRaw(duration * (1f - Evaluate(ease, f))); return; }
            float p = duration * Evaluate(ease, f);
            for (int i = 0; i < items.Count && active; i++)
            {
                var it = items[i];
                if (it.done || (!atLoopEnd && p < it.start - Epsilon)) continue;
                if (it.callback != null) { it.done = true; Fire(it.callback); continue; }
                var t = it.tween;
                if (!t.active || t.TargetDestroyed) { it.done = true; continue; }
                try { t.Goto(atLoopEnd ? float.MaxValue : Math.Max(0f, p - it.start)); }
                catch (Exception e) { Debug.LogException(e); it.done = true; continue; }
                if (t.isComplete) it.done = true;
            }
        }

        internal override void ApplyRaw(float fullPos)
        {
            int idx = duration > 0f ? (int)(fullPos / duration) : 0;
            if (loops > 0 && idx > loops - 1) idx = loops - 1;
            float f = duration > 0f ? Math.Min(1f, (fullPos - idx * duration) / duration) : 1f;
            if (loopType == LoopType.Yoyo && (idx & 1) == 1) f = 1f - f;
            SetRaw(duration * Evaluate(ease, f));
        }

        // Values of every started nested tween at a local time, latest first so earlier tweens win on shared properties.
        private void SetRaw(float p)
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var t = items[i].tween;
                if (t == null || !t.startupDone || !t.active || t.TargetDestroyed) continue;
                try { t.ApplyRaw(Math.Max(0f, Math.Min(t.FullDuration, p - items[i].start))); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal override void ResetState()
        {
            base.ResetState();
            foreach (var it in items) { it.done = false; it.tween?.ResetState(); }
        }

        // A new loop: nested items play again; a restarting loop first puts the nested values back to their start.
        internal override void BeginLoop()
        {
            foreach (var it in items) { it.done = false; it.tween?.ResetState(); }
            if (loopType != LoopType.Yoyo) SetRaw(0f);
        }

        internal override void DoKill()
        {
            if (!active) return;
            foreach (var it in items) if (it.tween != null) it.tween.active = false;
            base.DoKill();
        }
    }
}
