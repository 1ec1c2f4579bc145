// Stand-in for DOTween (DG.Tweening): tweens that advance with the engine's frames. As in safe mode,
// a tween whose target is destroyed is killed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum LoopType { Restart, Yoyo }

    public enum Ease { Linear, InOutCubic }

    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public delegate void TweenCallback();

    public class Tween
    {
        internal UnityEngine.Object target;
        internal Func<Vector3> getter;
        internal Action<Vector3> setter;
        internal Vector3 endValue;
        internal float duration;
        Vector3 from, to;
        float elapsed;
        bool started, relative;
        int loops = 1;
        LoopType loopType;
        Ease ease = Ease.Linear;
        TweenCallback onComplete;

        public Tween SetRelative() { relative = true; return this; }
        public Tween SetLoops(int loops, LoopType loopType) { this.loops = loops; this.loopType = loopType; return this; }
        public Tween SetEase(Ease ease) { this.ease = ease; return this; }
        public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }

        /// <summary>Advances the tween; false once it is complete or killed.</summary>
        internal bool Step(float deltaTime)
        {
            if (!ReferenceEquals(target, null) && target == null) return false;
            if (!started)
            {
                started = true;
                from = getter();
                to = relative ? from + endValue : endValue;
            }
            elapsed += deltaTime;
            int loop = (int)(elapsed / duration);
            bool complete = loops >= 0 && loop >= loops;
            float t = complete ? 1 : elapsed / duration - loop;
            if (loopType == LoopType.Yoyo && (complete ? loops - 1 : loop) % 2 == 1) t = 1 - t;
            if (ease == Ease.InOutCubic) t = t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
            setter(from + (to - from) * t);
            if (complete) onComplete?.Invoke();
            return !complete;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>
        /// Every argument is ignored and nothing is set up here, unlike DOTween, whose Init applies
        /// these settings.
        /// </summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { }

        public static Tween To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) =>
            Add(new Tween { getter = getter, setter = setter, endValue = endValue, duration = duration });

        internal static Tween Add(Tween tween)
        {
            tweens.Add(tween);
            return tween;
        }

        internal static void Step(float deltaTime)
        {
            foreach (var tween in tweens.ToList())
                if (!tween.Step(deltaTime)) tweens.Remove(tween);
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored in this stub, whereas DOTween rounds the tweened position to whole
        /// values when it is true.
        /// </summary>
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.Add(new Tween { target = target, getter = () => target.position, setter = v => target.position = v, endValue = endValue, duration = duration });

        public static Tween DOScale(this Transform target, float endValue, float duration) =>
            DOTween.Add(new Tween { target = target, getter = () => target.localScale, setter = v => target.localScale = v, endValue = Vector3.one * endValue, duration = duration });
    }
}
