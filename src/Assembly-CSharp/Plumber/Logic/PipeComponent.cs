/*
 * Binds a pooled pipe object to a BasePipe and turns its first child graphic to match the pipe's
 * current front. SetBasePipe must run first, because every other member reads mBasePipe; it
 * records the starting front for ResetFront and clears the clickability, callback, color and
 * dimming left from an earlier use. During play, DoNextFront advances the front and invokes the
 * callback. It then schedules one end-of-frame level check per frame, shared by all instances
 * through a static frame stamp, which rebuilds colors and tests completion on the LevelGenerator's
 * checker.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Plumber
{
    /// <summary>
    /// 水管预制体上的组件: 第0个子节点为水管图, 按朝向绕z轴旋转
    /// 游戏中点击格子转动水管, 转动后检查关卡
    /// </summary>
    public class PipeComponent : MonoBehaviour
    {
        /// <summary>
        /// Alpha applied by SetCanClick to a locked pipe when showState is set.
        /// </summary>
        private const float LOCKED_ALPHA = 0.5f;
        // 同一帧转动的多根水管(同一格子的两根)只检查一次
        private static int sCheckFrame = -1;

        private BasePipe mBasePipe;
        /// <summary>
        /// Front captured in SetBasePipe; ResetFront returns the pipe to it.
        /// </summary>
        private int mOriginFront;
        private bool mCanClick = true;

        public EColor eColor { get; set; }
        public int Vertex { get; set; }
        public Action<PipeComponent> OnDoNextFrontCallback { get; set; }

        public BasePipe BasePipe
        {
            get { return mBasePipe; }
        }

        public EPipeType ePipeType
        {
            get { return mBasePipe.ePipeType; }
        }

        public EmptyPipeComponent ParentEpc
        {
            get { return GetComponentInParent<EmptyPipeComponent>(); }
        }

        /// <summary>
        /// 从对象池取出时设置管道数据, 清除上次使用的状态
        /// </summary>
        public void SetBasePipe(BasePipe basePipe)
        {
            mBasePipe = basePipe;
            // Captured before SetFront so that ResetFront can later restore the front this pipe
            // was spawned with.
            mOriginFront = basePipe.CurrentFront;
            mCanClick = true;
            OnDoNextFrontCallback = null;
            eColor = EColor.White;
            // A CanvasGroup left dimmed by SetCanClick on an earlier use goes back to full
            // opacity; pipes without one are left as they are.
            var canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup != null)
            {
                canvasGroup.alpha = 1f;
            }
            SetFront(basePipe.CurrentFront);
        }

        private Transform Graphic
        {
            // Falls back to this object's own transform when the prefab has no child, so the
            // rotation still applies.
            get { return transform.childCount > 0 ? transform.GetChild(0) : transform; }
        }

        public void SetFront(int front)
        {
            // The value is not wrapped here; DoNextFront and RandomRotate pass CurrentFront plus
            // an offset.
            mBasePipe.CurrentFront = front;
            Graphic.localEulerAngles = new Vector3(0, 0, mBasePipe.GetEulerZ(mBasePipe.CurrentFront));
        }

        /// <summary>
        /// 转到下一个朝向; isPlay: 游戏中点击, 通知引导并检查关卡
        /// </summary>
        public void DoNextFront(bool isPlay)
        {
            // Locked pipes ignore the call entirely, so neither the callback nor the level check
            // runs.
            if (!mCanClick)
            {
                return;
            }
            SetFront(mBasePipe.CurrentFront + 1);
            if (isPlay)
            {
                if (OnDoNextFrontCallback != null)
                {
                    OnDoNextFrontCallback(this);
                }
                // Example: if pipes A and B both rotate in frame 120, A sets the stamp to 120 and
                // starts the coroutine, and B sees 120 and skips it.
                if (sCheckFrame != Time.frameCount)
                {
                    sCheckFrame = Time.frameCount;
                    StartCoroutine(CheckLevelAtEndOfFrame());
                }
            }
        }

        private IEnumerator CheckLevelAtEndOfFrame()
        {
            // Waiting for the end of the frame lets every rotation made this frame land before
            // colors are rebuilt and completion is tested.
            yield return new WaitForEndOfFrame();
            var checker = MonoSingleton<LevelGenerator>.Instance.LLevelChecker;
            checker.RebuildColor();
            checker.CheckLevelCompleted();
        }

        /// <summary>
        /// 转过count个朝向 (打乱关卡用, 同一格子的水管转同样的次数)
        /// </summary>
        public void RandomRotate(int count)
        {
            SetFront(mBasePipe.CurrentFront + count);
        }

        public void ResetFront()
        {
            SetFront(mOriginFront);
        }

        public void SetFinishFront()
        {
            SetFront(mBasePipe.TargetFront);
        }

        /// <summary>
        /// 能否点击转动; showState: 不能点击时变暗
        /// </summary>
        public void SetCanClick(bool canClick, bool showState)
        {
            mCanClick = canClick;
            if (showState)
            {
                // GetOrAddComponent creates the CanvasGroup on first use; SetBasePipe later resets
                // its alpha to 1.
                this.GetOrAddComponent<CanvasGroup>().alpha = canClick ? 1f : LOCKED_ALPHA;
            }
        }

        public bool GetCanClick()
        {
            return mCanClick;
        }

        public void SetTestName()
        {
            // Built from the current state, so call it after Vertex and eColor are set.
            gameObject.name = string.Format("Pipe{0}_{1}_{2}_{3}", mBasePipe.GetPipeNumber(), Vertex, mBasePipe.ePipeType, eColor);
        }
    }
}
