// Stand-in for Unity's coroutine and yield types: Coroutine, WaitForSeconds(Realtime), WaitForEndOfFrame,
// WaitUntil/WaitWhile, CustomYieldInstruction and AsyncOperation, resumed by the stand-in's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public partial class YieldInstruction { }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal int waitKind; // 0 next frame, 1 until time, 2 until realtime, 3 end of frame, 4 object condition
        internal float until;
        internal int startFrame;

        /// <summary>
        /// WaitForFixedUpdate, like null or any value not matched below, resumes on the next frame;
        /// Unity resumes it after the next FixedUpdate.
        /// </summary>
        internal void SetWait(object cur)
        {
            wait = cur;
            startFrame = Time.frameCount;
            if (cur is WaitForSeconds) { waitKind = 1; until = Time.time + ((WaitForSeconds)cur).seconds; }
            else if (cur is WaitForEndOfFrame) waitKind = 3;
            else if (cur is Coroutine || cur is AsyncOperation || cur is CustomYieldInstruction) waitKind = 4;
            else waitKind = 0;
        }

        internal bool Ready(bool endOfFrame)
        {
            switch (waitKind)
            {
                case 3: return endOfFrame;
                case 1: return !endOfFrame && Time.time + 1e-5f >= until;
                case 4:
                    if (endOfFrame) return false;
                    if (wait is Coroutine) return ((Coroutine)wait).done;
                    if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
                    return !((CustomYieldInstruction)wait).keepWaiting;
                default: return !endOfFrame && Time.frameCount > startFrame;
            }
        }
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction { }
    public sealed partial class WaitForFixedUpdate : YieldInstruction { }

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public partial class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until;
        public float waitTime { get; set; }
        /// <summary>
        /// The end time is fixed here, so setting waitTime later does not change the wait and a
        /// reused instance does not wait again; Unity's starts timing when the wait begins.
        /// </summary>
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup + 1e-5f < until; } }
    }

    public sealed partial class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed partial class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal float prog;
        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : prog; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            if (done) return;
            done = true;
            prog = 1f;
            if (completed != null) completed(this);
        }
    }
}
