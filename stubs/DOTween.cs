// Stand-in for DOTween (DG.Tweening): linear tweens on transforms, advanced by the engine stand-in's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum RotateMode { FastBeyond360 }

    public class Tween
    {
        static readonly List<Tween> running = new List<Tween>();

        static Tween() {
            Engine.AfterUpdate += Advance;
            Engine.Resetting += () => running.Clear();
        }

        internal Component target;
        float duration, elapsed, done;
        Action<float, float> apply;
        TweenCallback onComplete;
        bool killed;

        internal Tween(Component target, float duration, Action<float, float> apply) {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            running.Add(this);
            if (duration <= 0) Step(0);
        }

        public Tween OnComplete(TweenCallback action) {
            onComplete = action;
            return this;
        }

        // Moves the tween to progress elapsed/duration; apply gets the progress before and after.
        void Step(float dt) {
            elapsed += dt;
            // Progress is linear in elapsed time here, whereas DOTween by default eases tweens
            // with OutQuad.
            float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            if (done < 1) apply(done, t);
            done = t;
        }

        static void Advance(float dt) {
            foreach (Tween tw in running.ToArray()) {
                if (tw.killed) continue;
                if (tw.target == null) { tw.killed = true; continue; }
                tw.Step(dt);
                if (tw.elapsed >= tw.duration) {
                    tw.killed = true;
                    tw.onComplete?.Invoke();
                }
            }
            running.RemoveAll(tw => tw.killed);
        }

        internal static int Kill(Component target) {
            Transform tr = target.transform;
            // Besides tweens whose target is this component, this also kills those on its
            // transform, and it takes no complete argument. DOTween's DOKill kills only tweens
            // whose target is the given component.
            return running.RemoveAll(tw => tw.killed |= (object)tw.target == target || (object)tw.target == tr);
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }

        public static Tween DOMove(this Transform target, Vector3 endValue, float duration) {
            Vector3 start = target.position;
            return new Tween(target, duration, (_, t) => target.position = Lerp(start, endValue, t));
        }

        public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration) {
            Vector3 start = target.localPosition;
            return new Tween(target, duration, (_, t) => target.localPosition = Lerp(start, endValue, t));
        }

        /// <summary>FastBeyond360: the Euler angles run straight from their start to the target, past 360.</summary>
        public static Tween DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode) {
            Vector3 start = target.eulerAngles;
            return new Tween(target, duration, (_, t) => target.eulerAngles = Lerp(start, endValue, t));
        }

        public static Tween DOScale(this Transform target, float endValue, float duration) {
            Vector3 start = target.localScale;
            Vector3 end = new Vector3(endValue, endValue, endValue);
            return new Tween(target, duration, (_, t) => target.localScale = Lerp(start, end, t));
        }

        public static Tween DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration) {
            return new Tween(target, duration, (from, t) => target.localPosition = target.localPosition + byValue * (t - from));
        }

        public static int DOKill(this Component target) {
            return Tween.Kill(target);
        }
    }
}
