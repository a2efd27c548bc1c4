// Stand-in for DOTween (DG.Tweening): only the members the scripts call. Tweens run side by side in
// scaled time, updated each frame by the Unity stand-in's loop in the order they were made; a
// tween whose target is destroyed is dropped, and loading a scene ends them all.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal Transform target;
        internal float elapsed;
        internal bool killed;
        internal TweenCallback on_complete;

        /// <summary>Advances by dt; true when done.</summary>
        internal abstract bool Step(float dt);
    }

    public class Tweener : Tween
    {
        internal Vector3 from;
        internal Vector3 to;
        internal float duration;
        bool started;

        /// <summary>Linear from where the target is at the first step.</summary>
        internal override bool Step(float dt)
        {
            if (!started)
            {
                started = true;
                from = target.localPosition;
            }
            elapsed += dt;
            float t = duration <= 0 ? 1 : System.Math.Min(elapsed / duration, 1);
            // The move is always linear here, whereas real DOTween tweens ease with OutQuad unless
            // an ease is set.
            target.localPosition = Vector3.Lerp(from, to, t);
            return t >= 1;
        }
    }

    public class Sequence : Tween
    {
        internal readonly List<(float at, TweenCallback callback)> steps = new List<(float, TweenCallback)>();
        internal float length;

        internal override bool Step(float dt)
        {
            elapsed += dt;
            while (steps.Count > 0 && steps[0].at <= elapsed)
            {
                var callback = steps[0].callback;
                steps.RemoveAt(0);
                callback?.Invoke();
            }
            return elapsed >= length;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        public static void Init()
        {
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static void KillAll()
        {
            tweens.Clear();
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        internal static void Kill(Transform target)
        {
            foreach (var t in tweens)
            {
                t.killed |= t.target == target;
            }
        }

        internal static void Tick(float dt)
        {
            int count = tweens.Count;
            for (int i = 0; i < count; i++)
            {
                var t = tweens[i];
                t.killed |= t.target != null && t.target.gameObject.destroyed;
                if (!t.killed && t.Step(dt))
                {
                    t.killed = true;
                    t.on_complete?.Invoke();
                }
            }
            tweens.RemoveAll(t => t.killed);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new Tweener { target = target, to = endValue, duration = duration });
        }

        public static void DOKill(this Component target)
        {
            DOTween.Kill(target.transform);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.on_complete = action;
            return tween;
        }

        public static Sequence AppendInterval(this Sequence sequence, float interval)
        {
            sequence.length += interval;
            return sequence;
        }

        public static Sequence AppendCallback(this Sequence sequence, TweenCallback callback)
        {
            sequence.steps.Add((sequence.length, callback));
            return sequence;
        }
    }
}
