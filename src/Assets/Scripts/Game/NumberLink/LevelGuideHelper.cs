/*
 * Three guide strategies implement ILevelGuideHelper, each driving a NumberLinkGame and a
 * GuideHand. InitLevelGuide sets up the number locks, AddGuideLine reapplies them, and
 * ShowLevelGuide stops any hand animation before it starts a new one. The first-level helper
 * finds, on every call, the first answer line still short of its count, and locks every other
 * number. The second-level helper draws a second stroke on a single-stroke answer line and locks
 * all numbers until that stroke count drops. The empty helper clears the locks and only stops the
 * hand.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NumberLink
{
    //第一关引导：滑动连接两个数字，手指依次演示答案中还没连好的线，其它数字锁定
    public class LevelGuideHelper1 : ILevelGuideHelper
    {
        private NumberLinkGame game;
        private GuideHand hand;

        public LevelGuideHelper1(NumberLinkGame game, GuideHand hand)
        {
            this.game = game;
            this.hand = hand;
        }

        public void InitLevelGuide()
        {
            LockOtherPoints();
        }

        public void ShowLevelGuide(float delay)
        {
            hand.StopGuideAnim();
            Vector4 line;
            // LockOtherPoints refreshes the locks from the same first unlinked line that is looked
            // up next, so the hand and the unlocked numbers match. When everything is linked, the
            // locks are cleared and no hand is shown.
            if (LockOtherPoints() && FindUnlinkedLine(out line))
            {
                // A line is stored as (x1, y1, x2, y2) in grid coordinates. The hand moves from
                // the first number's position to the second's.
                Vector3 start = game.PointPosition(new Point((int)line.x, (int)line.y));
                Vector3 end = game.PointPosition(new Point((int)line.z, (int)line.w));
                hand.StartMoveAnimCoroutine(new Vector3[] { start, end }, 0.5f, delay);
            }
        }

        public void AddGuideLine()
        {
            LockOtherPoints();
        }

        private bool FindUnlinkedLine(out Vector4 line)
        {
            List<Vector4> lines = game.GetAnswerLines();
            for (int i = 0; i < lines.Count; i++)
            {
                // A line counts as unlinked while the board has fewer strokes on it than the
                // answer. For example, an answer of 2 with one stroke drawn still needs the hand.
                if (game.GetLineCount(lines[i]) < game.GetAnswerLineCount(lines[i]))
                {
                    line = lines[i];
                    return true;
                }
            }
            line = Vector4.zero;
            return false;
        }

        //只留下要连的两个数字可以操作，全部连好后解除锁定，返回是否还有要连的线
        private bool LockOtherPoints()
        {
            // Locks are cleared first, so a finished guide leaves every number free.
            game.ClearLockPoints();
            Vector4 line;
            if (!FindUnlinkedLine(out line))
            {
                return false;
            }
            Point start = new Point((int)line.x, (int)line.y);
            Point end = new Point((int)line.z, (int)line.w);
            List<Point> points = game.GetNumberPoints();
            for (int i = 0; i < points.Count; i++)
            {
                // Every number except the two ends is locked. For example, with numbers A, B and C
                // and line A-B, only C is locked.
                if (!points[i].Equals(start) && !points[i].Equals(end))
                {
                    game.AddLockPoint(points[i]);
                }
            }
            return true;
        }
    }

    //第二关引导：点击线删除，在答案中只有一条线的两个数字之间多画一条线，手指点击演示，删掉之前数字都锁定
    public class LevelGuideHelper2 : ILevelGuideHelper
    {
        private NumberLinkGame game;
        private GuideHand hand;
        private bool hasGuideLine;
        private Vector4 guideLine;

        public LevelGuideHelper2(NumberLinkGame game, GuideHand hand)
        {
            this.game = game;
            this.hand = hand;
        }

        public void InitLevelGuide()
        {
            List<Vector4> lines = game.GetAnswerLines();
            hasGuideLine = false;
            // Picks the first answer line that needs exactly one stroke, because AddGuideLine
            // raises it to two strokes.
            for (int i = 0; i < lines.Count; i++)
            {
                if (game.GetAnswerLineCount(lines[i]) == 1)
                {
                    guideLine = lines[i];
                    hasGuideLine = true;
                    break;
                }
            }
            if (!hasGuideLine)
            {
                // Without such a line, hasGuideLine stays false. AddGuideLine then returns at
                // once, and ShowLevelGuide only clears the locks.
                LogUtil.LogError("No single line for number link guide");
            }
            AddGuideLine();
        }

        public void ShowLevelGuide(float delay)
        {
            hand.StopGuideAnim();
            // Once the line drops below two strokes, the numbers are unlocked and the hand stays
            // hidden.
            if (IsGuideLineDeleted())
            {
                game.ClearLockPoints();
                return;
            }
            // Taps the grid point midway between the two numbers. For example, (0,1)-(4,1) gives
            // (2,1), and (0,1)-(3,1) gives (1,1) because of integer division.
            Point center = new Point((int)(guideLine.x + guideLine.z) / 2, (int)(guideLine.y + guideLine.w) / 2);
            hand.StartTapAnimCoroutine(game.PointPosition(center), 1.5f, delay);
        }

        public void AddGuideLine()
        {
            if (!hasGuideLine)
            {
                return;
            }
            Point start = new Point((int)guideLine.x, (int)guideLine.y);
            Point end = new Point((int)guideLine.z, (int)guideLine.w);
            // Adds strokes only until the board has two, so a stroke already drawn is counted and
            // not repeated.
            while (game.GetLineCount(guideLine) < 2)
            {
                game.AddLineSafety(start, end);
            }
            List<Point> points = game.GetNumberPoints();
            for (int i = 0; i < points.Count; i++)
            {
                game.AddLockPoint(points[i]);
            }
        }

        private bool IsGuideLineDeleted()
        {
            return !hasGuideLine || game.GetLineCount(guideLine) < 2;
        }
    }

    //没有引导的关卡：不锁定数字，不显示手指
    public class EmptyLevelGuideHelper : ILevelGuideHelper
    {
        private NumberLinkGame game;
        private GuideHand hand;

        public EmptyLevelGuideHelper(NumberLinkGame game, GuideHand hand)
        {
            this.game = game;
            this.hand = hand;
        }

        public void InitLevelGuide()
        {
            // Clears any locks a previous guide left behind.
            game.ClearLockPoints();
        }

        public void ShowLevelGuide(float delay)
        {
            hand.StopGuideAnim();
        }

        public void AddGuideLine()
        {
            game.ClearLockPoints();
        }
    }
}
