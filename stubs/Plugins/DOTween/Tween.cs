// Stand-in for DOTween (DG.Tweening): tweens, sequences and their settings, run by the engine stand-in's frame loop.
// A tween starts on the first frame after it is made, waits its delay, captures its start value, then interpolates with its
// ease each frame (Time.deltaTime) through its loops; a sequence drives its nested tweens on its own timeline. A tween whose
// target object is destroyed is killed. Nested tweens keep their delay (it offsets them in the sequence); a nested tween
// with infinite loops plays one loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    public abstract class Tween
    {
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease;
        internal AnimationCurve curve;
        internal bool autoKill = true;
        internal Sequence parent;
        internal bool killed, playing = true, complete, startupDone, playedOnce;
        internal float time;
        internal TweenCallback onStart, onComplete;

        internal Tween(Ease ease)
        {
            this.ease = ease;
        }

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; }
        }

        internal float Eased(float t)
        {
            // This stub reads a curve at the loop's progress from 0 to 1, so a curve whose last
            // key is not at time 1 is not stretched to the loop. DOTween scales the progress to
            // the time of the curve's last key.
            return curve != null ? curve.Evaluate(t) : Easing.Evaluate(ease, t);
        }

        /// <summary>Captures the start values, the first time the tween plays.</summary>
        internal abstract void Startup();

        /// <summary>Shows the tween at a position inside one of its loops.</summary>
        internal abstract void Render(int loop, float position);

        internal abstract bool TargetDead { get; }

        /// <summary>Moves the tween to a time since its start (delay included): applies its value and fires its callbacks.
        /// A rewind puts a started tween back at its start without callbacks.</summary>
        internal void Goto(float t, bool rewind)
        {
            float full = FullDuration;
            t = Math.Max(0f, Math.Min(t, full));
            time = t;
            if (t < delay)
            {
                complete = false;
                if (startupDone) Render(0, 0f);
                return;
            }
            if (rewind)
            {
                complete = false;
                if (startupDone) RenderAt(t, false);
                return;
            }
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            if (!playedOnce)
            {
                playedOnce = true;
                Fire(onStart);
                if (killed) return;
            }
            bool wasComplete = complete;
            complete = t >= full;
            RenderAt(t, complete);
            if (complete && !wasComplete) Fire(onComplete);
        }

        void RenderAt(float t, bool atEnd)
        {
            if (atEnd)
            {
                Render(loops - 1, duration);
                return;
            }
            if (duration <= 0f)
            {
                Render(0, 0f);
                return;
            }
            float active = t - delay;
            int loop = (int)(active / duration);
            Render(loop, active - loop * duration);
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal virtual void Rewind()
        {
            Goto(0f, true);
        }

        internal virtual void KillNow()
        {
            killed = true;
            playing = false;
        }
    }

    /// <summary>A tween of one value: the start is read when it starts, then each frame the eased progress is applied.</summary>
    public sealed class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly Action startup;
        readonly Action<float> apply;

        internal Tweener(UnityEngine.Object target, float duration, Action startup, Action<float> apply) : base(Ease.OutQuad)
        {
            this.target = target;
            this.duration = Math.Max(0f, duration);
            this.startup = startup;
            this.apply = apply;
        }

        internal override bool TargetDead
        {
            get { return !ReferenceEquals(target, null) && target == null; }
        }

        internal override void Startup()
        {
            if (!TargetDead) startup();
        }

        internal override void Render(int loop, float position)
        {
            if (TargetDead) return;
            float t = duration > 0f ? position / duration : 1f;
            if (loopType == LoopType.Yoyo && (loop & 1) == 1) t = 1f - t;
            float p = Eased(t);
            if (loopType == LoopType.Incremental) p += loop;
            apply(p);
        }
    }

    /// <summary>A timeline of nested tweens and intervals, itself a tween (loops, ease, callbacks).</summary>
    public sealed class Sequence : Tween
    {
        struct Item
        {
            public Tween tween;
            public float at;
        }

        readonly List<Item> items = new List<Item>();
        float lastInsert;
        float inner;
        int lastLoop;

        internal Sequence() : base(Ease.Linear) { }

        internal override bool TargetDead
        {
            get
            {
                foreach (Item i in items) if (i.tween.TargetDead) return true;
                return false;
            }
        }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(lastInsert, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || t.killed || t.parent != null || t == this) return this;
            TweenManager.Remove(t);
            t.parent = this;
            t.autoKill = false;
            if (t.loops < 0) t.loops = 1;
            items.Add(new Item { tween = t, at = atPosition });
            lastInsert = atPosition;
            duration = Math.Max(duration, atPosition + t.FullDuration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            lastInsert = duration;
            duration += Math.Max(0f, interval);
            return this;
        }

        internal override void Startup()
        {
            inner = 0f;
            lastLoop = 0;
        }

        internal override void Render(int loop, float position)
        {
            if (loop != lastLoop)
            {
                // finish the loop that was playing, then start the new one from its beginning
                bool wasBackward = loopType == LoopType.Yoyo && (lastLoop & 1) == 1;
                MoveTo(wasBackward ? 0f : duration);
                if (loopType != LoopType.Yoyo)
                {
                    for (int i = items.Count - 1; i >= 0; i--) items[i].tween.Rewind();
                    inner = 0f;
                }
                lastLoop = loop;
            }
            bool backward = loopType == LoopType.Yoyo && (loop & 1) == 1;
            float raw = backward ? duration - position : position;
            float target = duration > 0f ? duration * Eased(raw / duration) : 0f;
            MoveTo(target);
        }

        void MoveTo(float target)
        {
            bool forward = target >= inner;
            inner = target;
            for (int k = 0; k < items.Count; k++)
            {
                Item item = items[forward ? k : items.Count - 1 - k];
                Tween t = item.tween;
                float local = target - item.at;
                if (local < 0f)
                {
                    if (t.time > 0f || t.complete) t.Goto(0f, true);
                    continue;
                }
                local = Math.Min(local, t.FullDuration);
                if (local != t.time || !t.playedOnce) t.Goto(local, !forward);
            }
        }

        internal override void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--) items[i].tween.Rewind();
            inner = 0f;
            lastLoop = 0;
            time = 0f;
            complete = false;
        }

        internal override void KillNow()
        {
            base.KillNow();
            foreach (Item i in items) i.tween.KillNow();
        }
    }

    /// <summary>Settings and callbacks, chained on any tween: each returns the tween it was called on.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            t.curve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.curve = animCurve;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = Math.Max(0f, delay);
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    /// <summary>Control and queries; null tweens are ignored, as DOTween does.</summary>
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed || t.parent != null) return;
            if (complete && t.loops >= 0 && !t.complete)
            {
                try { t.Goto(t.FullDuration, false); }
                catch (Exception e) { Debug.LogException(e); }
            }
            t.KillNow();
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && !t.killed && t.playing && !t.complete;
        }

        public static void Restart(this Tween t)
        {
            if (t == null || t.killed || t.parent != null) return;
            t.Rewind();
            t.time = 0f;
            t.complete = false;
            t.playedOnce = false;
            t.playing = true;
            TweenManager.Add(t);
        }

        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new TweenCompletion(t);
        }

        sealed class TweenCompletion : CustomYieldInstruction
        {
            readonly Tween tween;
            public TweenCompletion(Tween tween) { this.tween = tween; }
            public override bool keepWaiting { get { return tween != null && !tween.killed && !tween.complete; } }
        }
    }

    /// <summary>The running root tweens, advanced once a frame by the engine stand-in's frame loop.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> active = new List<Tween>();
        static readonly Action updater = Update;
        static int lastFrame;

        internal static void Add(Tween t)
        {
            // Engine.Reset clears the frame updaters and restarts the frame count: drop what ran before it, register again
            if (Time.frameCount < lastFrame) active.Clear();
            lastFrame = Time.frameCount;
            Engine.RemoveFrameUpdater(updater);
            Engine.AddFrameUpdater(updater);
            if (!active.Contains(t)) active.Add(t);
        }

        internal static void Remove(Tween t)
        {
            active.Remove(t);
        }

        static void Update()
        {
            lastFrame = Time.frameCount;
            foreach (Tween t in active.ToArray())
            {
                if (t.killed || t.parent != null) continue;
                if (t.TargetDead)
                {
                    t.KillNow();
                    continue;
                }
                if (!t.playing) continue;
                try
                {
                    t.Goto(t.time + Time.deltaTime, false);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.KillNow();
                    continue;
                }
                if (t.complete)
                {
                    if (t.autoKill) t.KillNow();
                    else t.playing = false;
                }
            }
            active.RemoveAll(t => t.killed || t.parent != null);
        }
    }
}
