// Stand-in for DOTween (DG.Tweening): the shortcut tweens the game uses (Transform, RectTransform, UI Graphic and Image).
// Each reads its start value when it starts and writes through the component's public properties; the component is its target.
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// This has only the Transform shortcuts listed here. DOTween's ShortcutExtensions also has
    /// others, such as DOMoveX, DOLocalMove, DORotate and DOPunchScale, so calls to those don't
    /// compile against this stub.
    /// </summary>
    public static class ShortcutExtensions
    {
        private static Tweener Float(object target, DOGetter<float> get, DOSetter<float> set, float end, float duration, bool snapping = false)
        {
            var t = new TweenerCore<float>(Plugins.Float, get, set, end, duration, target);
            if (snapping) t.snap = v => (float)Math.Round(v);
            return t;
        }

        private static Tweener Vector3(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration, bool snapping = false)
        {
            var t = new TweenerCore<Vector3>(Plugins.V3, get, set, end, duration, target);
            if (snapping) t.snap = v => new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
            return t;
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Vector3(target, () => target.position, v => target.position = v, endValue, duration, snapping);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Float(target, () => target.localPosition.y, v => { var p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, duration, snapping);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Vector3(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => Float(target, () => target.localScale.y, v => { var s = target.localScale; s.y = v; target.localScale = s; }, endValue, duration);

        // Fast: each Euler angle turns the short way (at most 180 degrees).
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = new TweenerCore<Vector3>(Plugins.V3, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, target);
            if (mode == RotateMode.Fast)
                t.adjustEnd = (s, e) => new Vector3(s.x + ShortAngle(e.x - s.x), s.y + ShortAngle(e.y - s.y), s.z + ShortAngle(e.z - s.z));
            return t;
        }

        private static float ShortAngle(float delta)
        {
            delta %= 360f;
            if (delta > 180f) delta -= 360f;
            else if (delta < -180f) delta += 360f;
            return delta;
        }
    }

    /// <summary>
    /// This has only the RectTransform, Graphic and Image shortcuts listed here. DOTween's
    /// DOTweenModuleUI also has others, such as DOColor and DOSizeDelta.
    /// </summary>
    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            var t = new TweenerCore<Vector2>(Plugins.V2, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, target);
            if (snapping) t.snap = v => new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y));
            return t;
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => AnchorAxis(target, 0, endValue, duration, snapping);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => AnchorAxis(target, 1, endValue, duration, snapping);

        private static Tweener AnchorAxis(RectTransform target, int axis, float endValue, float duration, bool snapping)
        {
            var t = new TweenerCore<float>(Plugins.Float, () => axis == 0 ? target.anchoredPosition.x : target.anchoredPosition.y,
                v => { var p = target.anchoredPosition; if (axis == 0) p.x = v; else p.y = v; target.anchoredPosition = p; }, endValue, duration, target);
            if (snapping) t.snap = v => (float)Math.Round(v);
            return t;
        }

        // Alpha only: the other channels keep whatever the color is when each value is written.
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => new TweenerCore<float>(Plugins.Float, () => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration, target);

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
            => new TweenerCore<float>(Plugins.Float, () => target.fillAmount, v => target.fillAmount = v, Mathf.Clamp01(endValue), duration, target);
    }
}
