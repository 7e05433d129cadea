/*
 * Runs one number-link level on top of BaseGameLevel. SetLevelData rebuilds the level from its
 * hints: it places the number items, then derives the answer lines by pairing each number with the
 * next number to its right and below, using the per-direction counts. Line additions and deletions
 * set a dirty flag, and the next Update runs CheckGameState. That check reports a message only
 * when it changes, and fires onGameSuccess once all counts match and all numbers are connected.
 * Hints draw answer strokes in order and protect them from deletion, and the guide region exposes
 * both answer and board line counts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace NumberLink
{
    //数字连线游戏：数字表示从它连出的线的条数，两个数字之间最多两条线，线不能交叉，所有数字要连在一起
    public class NumberLinkGame : BaseGameLevel
    {
        public Color hintLineColor;                                         //提示线的颜色
        public GameMessageEvent onGameMessage = new GameMessageEvent();     //给玩家的提示信息
        public UnityEvent onGameSuccess = new UnityEvent();                 //过关

        private NumberLinkLevel levelData;
        private Dictionary<Point, NumberValue> answerValueDict = new Dictionary<Point, NumberValue>();  //数字坐标到答案的映射
        private List<Vector4> answerLines = new List<Vector4>();                                    //答案中的连线（起点终点）
        private Dictionary<Vector4, int> answerLineCountDict = new Dictionary<Vector4, int>();      //答案中连线的条数
        /// <summary>
        /// Holds one entry per hinted stroke, so a double line hinted twice appears twice. ShowHint
        /// subtracts these entries from the answer counts.
        /// </summary>
        private List<Vector4> hintLines = new List<Vector4>();          //已经提示的线，每条线一项
        private HashSet<GameObject> hintLineObjs = new HashSet<GameObject>();  //提示的线，不允许删除
        /// <summary>
        /// Snapshot used by SaveHint and RestoreHint. It survives SetLevelData, which clears
        /// hintLines.
        /// </summary>
        private List<Vector4> savedHintLines = new List<Vector4>();
        private bool isGameOn;
        /// <summary>
        /// Set by line changes and by level setup, and consumed in Update, so several changes in
        /// one frame cause one check.
        /// </summary>
        private bool isLineChanged;
        private GameMessage lastMessage = GameMessage.None;

        protected override void Update()
        {
            // After success, or when there is no level, Update does nothing, not even the base
            // update.
            if (!isGameOn)
            {
                return;
            }
            base.Update();
            if (isLineChanged)
            {
                isLineChanged = false;
                CheckGameState();
            }
        }

        //设置关卡，null 清空棋盘
        public void SetLevelData(NumberLinkLevel level)
        {
            // All answer and hint state is cleared before the null check, so an empty board keeps
            // no stale hint records.
            levelData = level;
            answerValueDict.Clear();
            answerLines.Clear();
            answerLineCountDict.Clear();
            hintLines.Clear();
            hintLineObjs.Clear();
            if (level == null)
            {
                ClearItems();
                isGameOn = false;
                return;
            }
            SetCellSize(level.size);
            for (int i = 0; i < level.hints.Length; i++)
            {
                NumberValue value = level.hints[i];
                // IndexToPoint turns value.index into a grid point. A repeated index overwrites
                // the earlier hint in answerValueDict.
                Point point = IndexToPoint(value.index);
                answerValueDict[point] = value;
                GameObject item = AddItem(point.x, point.y);
                Text text = item.GetComponentInChildren<Text>();
                if (text != null)
                {
                    // The label shows the sum of the number's per-direction counts.
                    text.text = value.TotalValue().ToString();
                }
            }
            foreach (var pair in answerValueDict)
            {
                Point point = pair.Key;
                // Only the right and bottom counts are read, so each pair is recorded once, from
                // its left or upper number.
                AddAnswerLine(point, FindAnswerPoint(point, 2, 0), pair.Value.GetValue(Direction.Right));
                AddAnswerLine(point, FindAnswerPoint(point, 0, 2), pair.Value.GetValue(Direction.Bottom));
            }
            isGameOn = true;
            // Forces a first check on the next Update.
            isLineChanged = true;
        }

        //从数字向右（dx）或向下（dy）找到的第一个数字，和 FindRightPoint/FindBottomPoint 一样按 2 格查找
        //（上一关的格子物体在帧末才销毁，所以这里按关卡数据找）
        private Point FindAnswerPoint(Point point, int dx, int dy)
        {
            // Steps two cells at a time along one axis until the board edge. For example, going
            // right from (0,0) with cellSize 7 tries (2,0), (4,0) and (6,0). Returns null when no
            // number is found.
            for (int x = point.x + dx, y = point.y + dy; x < cellSize && y < cellSize; x += dx, y += dy)
            {
                Point other = new Point(x, y);
                if (answerValueDict.ContainsKey(other))
                {
                    return other;
                }
            }
            return null;
        }

        private void AddAnswerLine(Point start, Point end, int count)
        {
            if (end == null || count <= 0)
            {
                return;
            }
            // The same (x1,y1,x2,y2) Vector4 form is used as the pointLineDict key in GetLineCount
            // and AddHintLine.
            Vector4 line = new Vector4(start.x, start.y, end.x, end.y);
            answerLines.Add(line);
            answerLineCountDict[line] = count;
        }

        public void ResetLevel()
        {
            // Rebuilds from the stored level, which clears the hint records. savedHintLines is
            // kept.
            SetLevelData(levelData);
        }

        //提示一条答案中的线，提示的线不能删除
        public void ShowHint()
        {
            if (!isGameOn)
            {
                return;
            }
            // Works on a copy so that hinted strokes can be crossed off one at a time. Example:
            // answer A has count 2, answer B has count 1, and the hints so far are [A]. A's first
            // stroke removes the copy's A, A's second finds none, so that stroke is hinted.
            // Nothing happens once every answer stroke is hinted.
            List<Vector4> hinted = new List<Vector4>(hintLines);
            for (int i = 0; i < answerLines.Count; i++)
            {
                Vector4 line = answerLines[i];
                int count = answerLineCountDict[line];
                for (int j = 0; j < count; j++)
                {
                    if (!hinted.Remove(line))
                    {
                        AddHintLine(line);
                        return;
                    }
                }
            }
        }

        //提示的线和玩家画的线交叉时不删除玩家的线，由 CheckGameState 提示线交叉，玩家自己删除
        private void AddHintLine(Vector4 line)
        {
            List<GameObject> lines;
            pointLineDict.TryGetValue(line, out lines);
            // Reuses a stroke the player drew on this line that is not already a hint, so hinting
            // does not add an extra stroke on top of it.
            GameObject lineObj = lines == null ? null : lines.Find(obj => !hintLineObjs.Contains(obj));
            if (lineObj != null)
            {
                //玩家已经画了这条线，直接变成提示线
                GameUtils.ChangeLineColor(lineObj, hintLineColor);
            }
            else
            {
                // Otherwise draws a new stroke and takes the newest entry in pointLineDict for the
                // line as its object.
                AddLineSafety(line, hintLineColor);
                lines = pointLineDict[line];
                lineObj = lines[lines.Count - 1];
            }
            hintLineObjs.Add(lineObj);
            hintLines.Add(line);
        }

        public void SaveHint()
        {
            // Copies the list, so later hints do not change the snapshot.
            savedHintLines = new List<Vector4>(hintLines);
        }

        public void RestoreHint()
        {
            for (int i = 0; i < savedHintLines.Count; i++)
            {
                // Each saved line goes back through AddHintLine, which reuses matching strokes
                // already on the board.
                AddHintLine(savedHintLines[i]);
            }
            savedHintLines.Clear();
        }

        protected override void OnLineAdded(Point point, Direction direction)
        {
            base.OnLineAdded(point, direction);
            // Only flags the change. The check runs in the next Update.
            isLineChanged = true;
        }

        protected override void OnLineDeleted(Point point, Direction direction)
        {
            base.OnLineDeleted(point, direction);
            isLineChanged = true;
        }

        protected override bool CanLineBeDeleted(GameObject lineObj)
        {
            // Hint strokes are refused here; every other stroke passes this override.
            return !hintLineObjs.Contains(lineObj);
        }

        //检查线交叉，数字的线的条数，数字是否连在一起，是否过关
        private void CheckGameState()
        {
            // Crossing is checked first and ends the check, so no other message shows while lines
            // cross.
            foreach (Point point in answerValueDict.Keys)
            {
                if (CheckLineCrossed(point.x, point.y))
                {
                    ShowMessage(GameMessage.LineCrossed);
                    return;
                }
            }
            // Starts false for a level with no numbers, so an empty board cannot succeed.
            bool allNumberFull = answerValueDict.Count > 0;
            foreach (var pair in answerValueDict)
            {
                int lineCount = GetNumberLineCount(pair.Key);
                int number = pair.Value.TotalValue();
                // Too many lines on any number is reported at once, even while other numbers are
                // still short.
                if (lineCount > number)
                {
                    ShowMessage(GameMessage.LineLimitExceeded);
                    return;
                }
                if (lineCount < number)
                {
                    allNumberFull = false;
                }
            }
            if (!allNumberFull)
            {
                // While any number is short, no message is shown and success cannot happen.
                ShowMessage(GameMessage.None);
                return;
            }
            if (!CheckAllNumberLinked())
            {
                ShowMessage(GameMessage.NumberNotAllLinked);
                return;
            }
            ShowMessage(GameMessage.None);
            // isGameOn is cleared before the event, so Update stops and success fires only once.
            isGameOn = false;
            onGameSuccess.Invoke();
        }

        //提示信息变化时才通知
        private void ShowMessage(GameMessage message)
        {
            if (message == lastMessage)
            {
                return;
            }
            lastMessage = message;
            onGameMessage.Invoke(message);
        }

        private int GetNumberLineCount(Point point)
        {
            NumberValue value;
            // Reads the count from numberValueDict, not from the answer dictionary. A number with
            // no entry has 0 lines.
            if (numberValueDict.TryGetValue(point, out value))
            {
                return value.TotalValue();
            }
            return 0;
        }

        #region guide

        //答案中的连线，每两个相连的数字一项
        public List<Vector4> GetAnswerLines()
        {
            // Returns the internal list itself, so a caller that changes it changes the answer.
            return answerLines;
        }

        //答案中这两个数字之间的线的条数
        public int GetAnswerLineCount(Vector4 line)
        {
            int count;
            // A line missing from the dictionary gives 0, the default that TryGetValue leaves.
            answerLineCountDict.TryGetValue(line, out count);
            return count;
        }

        //棋盘上这两个数字之间的线的条数
        public int GetLineCount(Vector4 line)
        {
            List<GameObject> lines;
            if (pointLineDict.TryGetValue(line, out lines))
            {
                return lines.Count;
            }
            return 0;
        }

        public List<Point> GetNumberPoints()
        {
            // Returns a new list on each call, in the dictionary's enumeration order.
            return new List<Point>(answerValueDict.Keys);
        }

        #endregion
    }
}
