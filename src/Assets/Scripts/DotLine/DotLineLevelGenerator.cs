/*
 * Extends the dot-line board for level editing. A press that starts on a bare point and is
 * released on a different point runs the selected MouseROption; in mirror mode an added line gets
 * a mirrored copy. The base board's Update still runs on every other frame, the frame of any such
 * press included. IsDotLineWrong tests every pair of lines within the same active group for
 * crossing or overlap, and GetUserStepAsHint turns recorded steps into hints.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Kami;

namespace DotLine
{
    /// <summary>
    /// 在编辑器里从一个点拖到另一个点时的操作, 与编辑器下拉框的顺序一致
    /// </summary>
    public enum MouseROption
    {
        //从一个点拖到另一个点, 添加一条线
        AddLine = 0,
    }

    /// <summary>
    /// 关卡编辑器的棋盘: 按住线拖到点上与游戏相同(拼图模式双击切换), 操作记为提示步骤;
    /// 从一个点(没有按到线)拖到另一个点, 按 optionMode 操作
    /// </summary>
    public class DotLineLevelGenerator : DotLineBaseLevel
    {
        public MouseROption optionMode;

        //按下时所在的点, 按到线时为空
        private Point optionStartPoint;

        protected override void Update()
        {
            // Input over UI or an IMGUI control is skipped entirely, base handling included.
            if (EventSystem.current.IsPointerOverGameObject() || GUIUtility.hotControl != 0)
            {
                return;
            }
            Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (Input.GetMouseButtonDown(0))
            {
                // Cleared on every press, so only a press with no line under it can arm an option.
                optionStartPoint = null;
                if (FindTouchedLine(position) == null)
                {
                    TouchPointInRect(position, out optionStartPoint);
                }
            }
            else if (Input.GetMouseButtonUp(0) && optionStartPoint != null)
            {
                Point startPoint = optionStartPoint;
                // Cleared before use, so a second release without a new press does nothing.
                optionStartPoint = null;
                Point endPoint;
                // Releasing on the start point or away from every point falls through to
                // base.Update.
                if (TouchPointInRect(position, out endPoint) && !endPoint.Equals(startPoint))
                {
                    DoMouseOption(startPoint, endPoint);
                    // Returns so that base.Update does not also handle this release.
                    return;
                }
            }
            base.Update();
        }

        private void DoMouseOption(Point startPoint, Point endPoint)
        {
            switch (optionMode)
            {
                case MouseROption.AddLine:
                    // Only the line drawn directly passes true; the mirrored copy below passes
                    // false.
                    AddDotLine(startPoint, endPoint, GetColorPair(), true);
                    if (GetGameMode() == GameMode.Mirror)
                    {
                        // Mirror mode adds a second line between the mirror images of both
                        // endpoints, with its own GetColorPair call.
                        AddDotLine(GetMirrorPoint(startPoint), GetMirrorPoint(endPoint), GetColorPair(), false);
                    }
                    break;
            }
        }

        /// <summary>
        /// 同一组(启用的或未启用的)线中, 是否有交叉或者重叠的线
        /// </summary>
        public bool IsDotLineWrong()
        {
            for (int i = 0; i < lineItemList.Count; i++)
            {
                DotLineItem dotLine = lineItemList[i];
                // Starting j at i + 1 tests each unordered pair once: n lines give n(n-1)/2 tests,
                // so 4 lines give 6.
                for (int j = i + 1; j < lineItemList.Count; j++)
                {
                    DotLineItem other = lineItemList[j];
                    // Active and inactive lines are checked apart, so a crossing between the two
                    // groups is allowed.
                    if (dotLine.isLineActive != other.isLineActive)
                    {
                        continue;
                    }
                    Vector2 position;
                    if (GameUtils.IsLineCrossed(dotLine.startPosition, dotLine.endPosition, other.startPosition, other.endPosition, out position)
                        || GameUtils.IsLineOverLay(dotLine.startPosition, dotLine.endPosition, other.startPosition, other.endPosition, out position))
                    {
                        // Stops at the first bad pair; the out position is not used.
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 用户步骤转成提示, 最新的一步在前(游戏依次压栈再弹出, 从第一步开始提示)
        /// </summary>
        public DotLineHint[] GetUserStepAsHint()
        {
            List<DotLineHint> hints = new List<DotLineHint>();
            // Keeps the order GetUserStep returns; nothing is reordered here.
            foreach (DotLineStep step in GetUserStep())
            {
                hints.Add(StepToHint(step));
            }
            return hints.ToArray();
        }
    }
}
