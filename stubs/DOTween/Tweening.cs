// Stand-in for DOTween (DG.Tweening): each tween moves its value from where it is to the target over its duration in the frame loop, then runs OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG { static class Placeholder { } }
namespace DG.Tweening.Core { static class Placeholder { } }
namespace DG.Tweening.Plugins.Options { static class Placeholder { } }

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        static readonly List<Tween> running = new List<Tween>();
        readonly Component target;
        readonly float duration;
        readonly Func<Action<float>> start;
        Action<float> apply;
        float elapsed;
        TweenCallback complete;

        internal Tween(Component target, float duration, Func<Action<float>> start)
        {
            this.target = target; this.duration = duration; this.start = start;
            running.Add(this);
            EngineHost.Updaters -= Tick;
            EngineHost.Updaters += Tick;
        }

        public Tween OnComplete(TweenCallback action) { complete = action; return this; }

        static void Tick()
        {
            foreach (var t in running.ToArray()) if (t.Step()) running.Remove(t);
        }

        bool Step()
        {
            if (target == null || target.gameObject == null) return true;
            try
            {
                apply ??= start();
                elapsed += Time.deltaTime;
                var f = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
                apply(f);
                if (f < 1) return false;
                complete?.Invoke();
            }
            catch (Exception e) { EngineHost.ReportException(e); }
            return true;
        }
    }

    public static class ShortcutExtensions46
    {
        // A tween of a float, Vector2 or Vector3 value read when the tween starts; f = 1 sets the target exactly.
        static Tween To(Component c, float d, Func<float> get, Action<float> set, float end, bool snap = false) =>
            new Tween(c, d, () => { var a = get(); return f => set(f >= 1 ? end : S(Mathf.Lerp(a, end, f), snap)); });
        static Tween To(Component c, float d, Func<Vector2> get, Action<Vector2> set, Vector2 end, bool snap = false) =>
            new Tween(c, d, () => { var a = get(); return f => set(f >= 1 ? end : new Vector2(S(Mathf.Lerp(a.x, end.x, f), snap), S(Mathf.Lerp(a.y, end.y, f), snap))); });
        static Tween To(Component c, float d, Func<Vector3> get, Action<Vector3> set, Vector3 end) =>
            new Tween(c, d, () => { var a = get(); return f => set(f >= 1 ? end : Vector3.Lerp(a, end, f)); });
        static float S(float v, bool snap) => snap ? Mathf.Round(v) : v;

        public static Tween DOAnchorPos(this RectTransform t, Vector2 end, float d, bool snapping = false) =>
            To(t, d, () => t.anchoredPosition, v => t.anchoredPosition = v, end, snapping);
        public static Tween DOAnchorPosX(this RectTransform t, float end, float d, bool snapping = false) =>
            To(t, d, () => t.anchoredPosition.x, v => t.anchoredPosition = new Vector2(v, t.anchoredPosition.y), end, snapping);
        public static Tween DOAnchorPosY(this RectTransform t, float end, float d, bool snapping = false) =>
            To(t, d, () => t.anchoredPosition.y, v => t.anchoredPosition = new Vector2(t.anchoredPosition.x, v), end, snapping);
        public static Tween DOSizeDelta(this RectTransform t, Vector2 end, float d, bool snapping = false) =>
            To(t, d, () => t.sizeDelta, v => t.sizeDelta = v, end, snapping);
        public static Tween DOLocalMoveX(this Transform t, float end, float d, bool snapping = false) =>
            To(t, d, () => t.localPosition.x, v => t.localPosition = new Vector3(v, t.localPosition.y, t.localPosition.z), end, snapping);
        public static Tween DOLocalMoveY(this Transform t, float end, float d, bool snapping = false) =>
            To(t, d, () => t.localPosition.y, v => t.localPosition = new Vector3(t.localPosition.x, v, t.localPosition.z), end, snapping);
        public static Tween DOScale(this Transform t, Vector3 end, float d) =>
            To(t, d, () => t.localScale, v => t.localScale = v, end);
        // Turns each angle the short way round.
        public static Tween DOLocalRotate(this Transform t, Vector3 end, float d) =>
            To(t, d, () => { var a = t.localEulerAngles; return end + new Vector3(Near(a.x - end.x), Near(a.y - end.y), Near(a.z - end.z)); },
                v => t.localEulerAngles = v, end);
        static float Near(float delta) => ((delta % 360) + 540) % 360 - 180;
        public static Tween DOFade(this CanvasGroup g, float end, float d) =>
            To(g, d, () => g.alpha, v => g.alpha = v, end);
        public static Tween DOPreferredSize(this LayoutElement e, Vector2 end, float d) =>
            To(e, d, () => new Vector2(e.preferredWidth, e.preferredHeight), v => { e.preferredWidth = v.x; e.preferredHeight = v.y; }, end);
        public static Tween DOVerticalNormalizedPos(this ScrollRect s, float end, float d) =>
            To(s, d, () => s.verticalNormalizedPosition, v => s.verticalNormalizedPosition = v, end);
    }
}
