// Stand-in for DOTween (DG.Tweening: tweens of position, rotation, scale and fade): not the real library.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Moves a value linearly from its value at the start to the end value over the duration, one step each
    /// frame (Engine.Ticked), then runs onComplete. Stops silently when its target has been destroyed.
    /// </summary>
    public class Tween
    {
        private static readonly List<Tween> s_Running = new List<Tween>();

        public TweenCallback onComplete;

        private readonly UnityEngine.Object target;
        private readonly float duration;
        private readonly Action<float> apply;
        private float elapsed;

        static Tween()
        {
            Engine.Ticked += TickAll;
            Engine.Resetting += s_Running.Clear;
        }

        internal Tween(UnityEngine.Object target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            s_Running.Add(this);
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        internal static int Kill(UnityEngine.Object target) => s_Running.RemoveAll(t => t.target == target);

        private static void TickAll()
        {
            foreach (var tween in s_Running.ToArray())
            {
                tween.Tick();
            }
        }

        private void Tick()
        {
            if (target == null)
            {
                s_Running.Remove(this);
                return;
            }

            elapsed += Time.deltaTime;
            float t = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1;
            apply(t);

            if (t >= 1)
            {
                s_Running.Remove(this);
                onComplete?.Invoke();
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMoveY(this Transform target, float endValue, float duration)
        {
            float start = target.position.y;
            return new Tween(target, duration, t =>
            {
                var position = target.position;
                position.y = Mathf.Lerp(start, endValue, t);
                target.position = position;
            });
        }

        public static Tween DORotate(this Transform target, Vector3 endValue, float duration)
        {
            var start = target.eulerAngles;
            return new Tween(target, duration, t => target.rotation = Quaternion.Euler(Vector3.Lerp(start, endValue, t)));
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var start = target.localScale;
            return new Tween(target, duration, t => target.localScale = Vector3.Lerp(start, endValue, t));
        }

        /// <summary>Stops the target's running tweens where they are; their onComplete does not run.</summary>
        public static int DOKill(this Component target) => Tween.Kill(target);

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = target.alpha;
            return new Tween(target, duration, t => target.alpha = Mathf.Lerp(start, endValue, t));
        }
    }
}
