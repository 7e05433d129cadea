/*
 * Runs one dot-line level on top of the base level class. It loads level data, mirrors the user's
 * lines as point pairs, and declares success when the split user lines match the split target
 * graph in sequence. Hints are a stack of steps: each step locks every point except the ones it
 * uses and shows an arrow or a double-click animation, and each line the user adds pops the next
 * step. Guide mode adds text from a list and a pulsing circle. On success it raises
 * gameSuccessEvent, then plays a dot animation and raises gameSuccessAnimEndEvent; nothing starts
 * until SetLevelData supplies data.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using SimplePool;
using UnityEngine;
using UnityEngine.UI;
using Kami;

namespace DotLine
{

    public class DotLineGame : DotLineBaseLevel
    {

        public DotLineHintArrow dotLineHintArrow;
        public Action gameSuccessEvent;
        public Action gameSuccessAnimEndEvent;
        public GameObject spriteLinePrefab;
        public Text guideText;

        private DotLineLevel levelData;
        /// <summary>
        /// Filled by pushing levelData.hints in array order, so Pop returns the last entry of the
        /// array first.
        /// </summary>
        private Stack<DotLineStep> dotLineHints = new Stack<DotLineStep>();
        private bool isGameOn;
        private bool isUsingHint;
        /// <summary>
        /// The user's current lines, kept in step by OnDotLineAdded, OnDotLineDeleted and
        /// OnDotLineChanged, and compared with graphLines in CheckDotLineSuccess.
        /// </summary>
        private List<PointPair> lines = new List<PointPair>();
        /// <summary>
        /// The target graph after GameUtils.SplitLinePoint, the same form the user lines are put
        /// into before comparison.
        /// </summary>
        private List<PointPair> graphLines = new List<PointPair>();
        private int graphCount;
        private bool isLevelGuide;
        private List<string> guideTextlist;
        /// <summary>
        /// The step now being shown, or null when no hint runs; IsDoubleClickHint and ShowGuideText
        /// read it.
        /// </summary>
        private DotLineStep dotLineHint;
        private List<SpriteLine> spriteLines = new List<SpriteLine>();
        public string SwitchLineText {
            get; set;
        }

        /// <summary>
        /// isGameOn is false before level data is loaded and after success, so the base update only
        /// runs during play.
        /// </summary>
        protected override void Update()
        {
            if (isGameOn)
            {
                base.Update();
            }
        }

        /// <summary>
        /// ClearGameData also stops hints and turns off isLevelGuide, so a reset drops any guide in
        /// progress. With data present, the board is rebuilt in order: mode, target graph, hint
        /// stack, then the starting lines.
        /// </summary>
        public void ResetGame()
        {
            ClearGameData();
            if (levelData == null)
            {
                return;
            }
            SetGameMode(GameUtils.ParseGameMode(levelData.m));
            isGameOn = true;
            PointPair[] graphPoints = DecompressDotLinePoints(levelData.graphs);
            List<PointPair> pointPairs = new List<PointPair>(graphPoints);
            graphCount = pointPairs.Count;
            graphLines.AddRange(GameUtils.SplitLinePoint(pointPairs));
            ResetHintData();
            SetGameDotLines(levelData.lines, levelData.extras);
        }

        public void StopHintAnim()
        {
            isUsingHint = false;
            dotLineHint = null;
            dotLineHintArrow.StopAnimAndHide();
            HideGuideText();
        }

        /*
               绘画提示，如果让游戏是开启的
                 如果已经在绘画提示了，直接返回（不允许重复画）
                 因为绘画提示是需要清理界面里的数据，所以清界面前就把记录的数据清理掉，方便后面判断
           */
        public void ShowGameHint()
        {
            if (!isGameOn)
            {
                return;
            }
            if (isUsingHint)
            {
                return;
            }
            // ResetGame wipes the user's steps and refills the hint stack, so the hints start from
            // the level's initial lines.
            if (HasUserStep())
            {
                ResetGame();
            }
            isUsingHint = true;
            ShowHintAnim();
        }

        /// <summary>
        /// Shows the next stacked step. When the stack is empty it hides the arrow and checks for
        /// success, since the last step may have completed the graph.
        /// </summary>
        private void ShowHintAnim()
        {
            if (!isGameOn || !isUsingHint)
            {
                dotLineHintArrow.StopAnimAndHide();
                HideGuideText();
                return;
            }
            if (dotLineHints.Count <= 0)
            {
                LogUtil.Log("No hint step");
                dotLineHintArrow.StopAnimAndHide();
                HideGuideText();
                CheckDotLineSuccess();
                return;
            }
            DotLineStep dotLineStep = dotLineHints.Pop();
            ShowHintAnim(dotLineStep);
        }

        /// <summary>
        /// A double-click step locks every point and only animates the text. A drag step leaves the
        /// pair's two ends and the target point unlocked and points the arrow from the pair's
        /// midpoint to the target. For example, ends at (0,0) and (2,0) put the arrow's start at
        /// (1,0).
        /// </summary>
        private void ShowHintAnim(DotLineStep dotLineStep)
        {
            dotLineHint = dotLineStep;
            if (dotLineStep.IsDoubleClick())
            {
                //这是需要切换线条
                LockAllPoints();
                dotLineHintArrow.ShowDoubleClickAnim();
            }
            else
            {
                LockAllPoints();
                RemoveLockedPoint(dotLineStep.pointPair.start);
                RemoveLockedPoint(dotLineStep.pointPair.end);
                RemoveLockedPoint(dotLineStep.point);
                Vector3 startPoisition = PointToPosition(dotLineStep.pointPair.start);
                Vector3 endPosition = PointToPosition(dotLineStep.pointPair.end);
                Vector3 pairCenterPosition = Vector2.Lerp(startPoisition, endPosition, 0.5f);
                Vector3 toPosition = PointToPosition(dotLineStep.point);
                dotLineHintArrow.SetPositions(pairCenterPosition, toPosition);
                dotLineHintArrow.StartAnimAndShow();
                if (isLevelGuide)
                {
                    dotLineHintArrow.ShowGuideCircle(pairCenterPosition, CurrentColor);
                }
            }
            ShowGuideText();
        }

        /// <summary>
        /// In guide mode the circle pulse restarts once the line has finished bouncing back.
        /// </summary>
        public override void OnLineBounceEnd()
        {
            base.OnLineBounceEnd();
            if (isLevelGuide)
            {
                dotLineHintArrow.ShowGuideCircleAnim();
            }
        }

        public void SetLevelData(DotLineLevel level)
        {
            levelData = level;
            ResetGame();
        }

        private void ClearGameData()
        {
            ClearDotLine();
            dotLineHints.Clear();
            lines.Clear();
            graphLines.Clear();
            StopHintAnim();
            graphCount = 0;
            isLevelGuide = false;
        }

        /// <summary>
        /// Reads levelData.hints, so it needs level data; StopLevelGuide calls it to put back the
        /// steps the guide consumed.
        /// </summary>
        private void ResetHintData()
        {
            dotLineHints.Clear();
            for (int i = 0; i < levelData.hints.Length; i++)
            {
                dotLineHints.Push(HintToStep(levelData.hints[i]));
            }
        }

        protected override void OnUndoCompleted()
        {
            base.OnUndoCompleted();
            dotLineHintArrow.StopAnimAndHide();
            HideGuideText();
        }

        /// <summary>
        /// While hints run, each line added by touch moves to the next step and skips the success
        /// check; the check runs once the stack is empty or when no hint is active.
        /// </summary>
        protected override void OnLineAddedByTouch()
        {
            base.OnLineAddedByTouch();
            if (isUsingHint)
            {
                if (dotLineHints.Count > 0)
                {
                    ShowHintAnim();
                    return;
                }
                else
                {
                    StopHintAnim();
                }
            }
            CheckDotLineSuccess();
        }

        /// <summary>
        /// 添加一根线
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="dotLineItem"></param>
        protected override void OnDotLineAdded(Point start, Point end, DotLineItem dotLineItem)
        {
            base.OnDotLineAdded(start, end, dotLineItem);
            PointPair pointPair = new PointPair(start, end);
            lines.Add(pointPair);
        }

        /// <summary>
        /// List.Remove drops the first pair equal to the deleted line's ends, so duplicate pairs
        /// are removed one at a time.
        /// </summary>
        protected override void OnDotLineDeleted(DotLineItem dotLineItem)
        {
            base.OnDotLineDeleted(dotLineItem);
            PointPair pointPair = new PointPair(dotLineItem.startPoint, dotLineItem.endPoint);
            lines.Remove(pointPair);
        }

        protected override void OnDotLineChanged(DotLineItem dotLineItem, Point oldStart, Point oldEnd)
        {
            base.OnDotLineChanged(dotLineItem, oldStart, oldEnd);
            PointPair pointPair = new PointPair(oldStart, oldEnd);
            lines.Remove(pointPair);
            pointPair = new PointPair(dotLineItem.startPoint, dotLineItem.endPoint);
            lines.Add(pointPair);
        }

        /// <summary>
        /// Undo is refused while hints run, which keeps the board in step with the popped hint
        /// stack.
        /// </summary>
        protected override bool CanUndo()
        {
            return isGameOn && !isUsingHint;
        }

        /// <summary>
        /// SequenceEqual compares element by element in order, so a match depends on SplitLinePoint
        /// returning both lists in the same order.
        /// </summary>
        private void CheckDotLineSuccess()
        {
            List<PointPair> userLines = GameUtils.SplitLinePoint(lines);
            if (userLines.SequenceEqual(graphLines))
            {
                OnGameSuccess();
            }
        }

        /// <summary>
        /// isGameOn is cleared first, which halts the base update and any further hint steps before
        /// the events fire.
        /// </summary>
        private void OnGameSuccess()
        {
            isGameOn = false;
            FillSameColor();
            if (gameSuccessEvent != null)
            {
                gameSuccessEvent();
            }
            // The win sound and dot animation start 0.3 s after gameSuccessEvent.
            StartCoroutine(GameSuccessDelay(0.3f));
        }

        IEnumerator GameSuccessDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            //过关音效在开始动画时播放，做动态同步需求
            AudioManager.PlayOneShot(eAudioId.weave_win);
            ShowGameSuccessAnim();
        }

        public void SetGuideTextList(List<string> list)
        {
            guideTextlist = list;
        }

        /// <summary>
        /// SetGuideTextList must come first, because ShowGuideText reads guideTextlist.Count.
        /// </summary>
        public void ShowLevelGuide()
        {
            isLevelGuide = true;
            ShowGameHint();
        }
        /// <summary>
        /// Clears the guide texts and unlocks points, then refills the hint stack so a later
        /// ShowGameHint starts from the first step.
        /// </summary>
        public void StopLevelGuide()
        {
            isLevelGuide = false;
            guideTextlist.Clear();
            StopHintAnim();
            ClearLockedPoints();
            ResetHintData();
        }

        protected override void OnLineTouchStart()
        {
            base.OnLineTouchStart();
            if (isLevelGuide)
            {
                dotLineHintArrow.HideGuideCircle();
            }
        }

        /// <summary>
        /// In Puzzle mode the first text is never removed, and a double-click step shows
        /// SwitchLineText in its place. In other modes each shown step consumes one text. With the
        /// Mirror list of two texts, the first step shows the first text, the second step shows the
        /// second, and later steps hide the text.
        /// </summary>
        private void ShowGuideText()
        {
            if (isLevelGuide && guideTextlist.Count > 0)
            {
                string text;
                if (GetGameMode() == GameMode.Puzzle)
                {
                    if (dotLineHint.IsDoubleClick())
                    {
                        text = SwitchLineText;
                    }
                    else
                    {
                        text = guideTextlist[0];
                    }
                }
                else
                {
                    text = guideTextlist[0];
                    guideTextlist.RemoveAt(0);
                }
                Utils.GetOrAddComponent<MultiText>(guideText.gameObject).SetFixedText(text, MultiUtils.GetString(text));
                guideText.enabled = true;
            }
            else
            {
                HideGuideText();
            }
        }

        private void HideGuideText()
        {
            if (guideText != null)
            {
                guideText.enabled = false;
            }
        }

        /// <summary>
        /// Spawns a pooled SpriteLine copying the item's ends, sorting order and current color,
        /// parented to this board.
        /// </summary>
        private SpriteLine AddSpriteLine(DotLineItem dotLineItem)
        {
            GameObject istantiateItem = SimplePools.Spawn(spriteLinePrefab, Vector3.zero, Quaternion.identity);
            istantiateItem.transform.SetParent(transform);
            SpriteLine spriteLine = istantiateItem.GetComponent<SpriteLine>();
            spriteLine.SetupSimpleLine(dotLineItem.startPosition, dotLineItem.endPosition, lineWidth);
            spriteLine.SetLineSortingOrder(dotLineItem.LineSortingOrder);
            spriteLine.SetLineColor(dotLineItem.LineColor);
            return spriteLine;
        }

        /// <summary>
        /// Every object goes back to the pool before the list is emptied, so the list never holds
        /// despawned objects.
        /// </summary>
        private void ClearSpriteLines(List<SpriteLine> lineList)
        {
            for (int i = 0; i < lineList.Count; i++)
            {
                SimplePools.Despawn(lineList[i].gameObject);
            }
            lineList.Clear();
        }

        //过关提示动画

        private void ShowGameSuccessAnim()
        {
            float gameSuccessTime = 1f;
            HashSet<Point> points = new HashSet<Point>();
            //把线条的起点和终点都显示成成功动画的颜色
            for (int i = 0; i < lineItemList.Count; i++)
            {
                DotLineItem lineItem = lineItemList[i];
                points.Add(lineItem.startPoint);
                points.Add(lineItem.endPoint);
            }
            foreach (Point point in points)
            {
                DotItem dotItem = GetDotItem(point.x, point.y);
                dotItem.ShowSuccessAnim(gameSuccessTime);
            }
            // Invoke finds the method by its string name, so renaming GameSuccessAnimEnd needs
            // this string changed too.
            Invoke("GameSuccessAnimEnd", gameSuccessTime);
        }

        private void GameSuccessAnimEnd()
        {
            if (gameSuccessAnimEndEvent != null)
            {
                gameSuccessAnimEndEvent();
            }
            ClearSpriteLines(spriteLines);
        }

        /// <summary>
        /// A double-click only advances the hint in Puzzle mode when the current step is a
        /// double-click step.
        /// </summary>
        protected override void OnDoubleClickEvent()
        {
            if(GetGameMode() == GameMode.Puzzle && IsDoubleClickHint())
            {
                ShowHintAnim();
            }
        }

        private bool IsDoubleClickHint()
        {
            return dotLineHint != null && dotLineHint.IsDoubleClick();

        }

        /// <summary>
        /// Switching is allowed only in Puzzle mode while the game is on. During hints it is
        /// allowed only when the current step asks for a double-click.
        /// </summary>
        protected override bool CanSwitchLine()
        {
            //在拼凑模式下，提示区域可以点击
            if (!isGameOn)
            {
                return false;
            }
            if (GetGameMode() == GameMode.Puzzle)
            {
                //在提示区域允许点击，但是在其他区域不允许
                if (isUsingHint)
                {
                    return IsDoubleClickHint();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 把同颜色的点都改成相同颜色
        /// </summary>
        protected void FillSameColor()
        {
            if (GetGameMode() != GameMode.Puzzle)
            {
                return;
            }
            for (int i = 0; i < cellSize; ++i)
            {
                for (int j = 0; j < cellSize; ++j)
                {
                    Point point = new Point(i, j);
                    if (pointLineDict.ContainsKey(point))
                    {
                        RefreshDotItem(point, true, CurrentColor);
                    }
                }
            }

            for (int i = 0; i < lineItemList.Count; ++i)
            {
                DotLineItem dotLineLineItem = lineItemList[i];
                dotLineLineItem.SetupLineColor(currentColorPair, true);
            }
        }

    }
}
