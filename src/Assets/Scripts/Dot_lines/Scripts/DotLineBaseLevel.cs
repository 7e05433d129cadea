/*
 * Runs an interactive level on a dot grid. Each frame, Update reads the mouse, picks a drawn line
 * under the press and lets the user drag it onto a dot; on release, it splits that line at the
 * dot. A TouchLines object for the primary side does the drag visuals and holds the undo steps. In
 * Mirror mode a second, inactive TouchLines receives every call with the point or position
 * reflected. pointLineDict is kept in step with lineItemList by the add, split and delete paths;
 * it says which lines meet at each grid point and drives dot colouring. The class also handles
 * double-click side switching in Puzzle mode, point locks, undo, and packing lines and steps into
 * ints for saving and hints.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using SimplePool;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Kami;

namespace DotLine
{
    /// <summary>
    /// 关卡的父类
    /// </summary>
    public class DotLineBaseLevel : DotLineBaseGraph
    {
        /// <summary>
        /// Supplies the random colour pairs and the line bounce curve.
        /// </summary>
        public DotLineConfigs dotLineConfigs;
        /// <summary>
        /// Pooled marker spawned at each crossing or overlap found while dragging.
        /// </summary>
        public GameObject dotCrossPrefab;

        /// <summary>
        /// Maps each grid point to the lines that end there, so one line is listed under both of
        /// its endpoints. A key may hold an empty list after DeleteLineFromDict, and
        /// RefreshAllDotItems resets the dot of such a key.
        /// </summary>
        protected Dictionary<Point, List<DotLineItem>> pointLineDict = new Dictionary<Point, List<DotLineItem>>();
        /// <summary>
        /// Cross markers currently on screen, despawned together by ClearDotCross.
        /// </summary>
        private List<GameObject> crossList = new List<GameObject>();
        /// <summary>
        /// Points the user cannot drop onto; a line with either endpoint in this set cannot be
        /// picked up either.
        /// </summary>
        private HashSet<Point> lockedPoints = new HashSet<Point>();
        private GameMode gameMode;

        /// <summary>
        /// True from a press that hits a line until the drag ends or the line is split; only while
        /// it is true do hold and release frames move a line.
        /// </summary>
        private bool isTouchingLine;
        /// <summary>
        /// Primary-side drag helper; its focusedPoint is what FocusedPoint reports.
        /// </summary>
        private TouchLines currentTouchLines;
        /// <summary>
        /// Second drag helper for mirrored lines, present only while the mode is Mirror.
        /// </summary>
        private TouchLines touchLinesMirror;
        /// <summary>
        /// Time of the last tap that hit the grid rect without starting a drag; two such taps
        /// within TOUCH_INTERVAL seconds count as a double click.
        /// </summary>
        private float touchTime;
        private const float TOUCH_INTERVAL = 0.25f;

        /// <summary>
        /// Two colour pairs from RandomLineColor; currentColorIndex selects one, and SwitchLines
        /// steps it round, so with two pairs it goes 0, 1, 0.
        /// </summary>
        ColorPair[] colorPairArray;
        int currentColorIndex;
        protected ColorPair currentColorPair;
        /// <summary>
        /// Radius around a dot's centre within which the pointer snaps to that dot.
        /// </summary>
        private float dotAreaDistance;

        protected override void Start()
        {
            base.Start();
            // currentTouchLines must exist before RandomLineColor runs, because SetCurrenColorPair
            // only pushes the colour to touch lines that are not null.
            currentTouchLines = new TouchLines(this, true);
            RandomLineColor();
            // With itemWidth 1 the snap radius is 0.45 world units.
            dotAreaDistance = itemWidth * 0.45f;
        }

        private Vector3 touchPosition;

        protected virtual void Update()
        {
            // Input over UI or an IMGUI control is ignored for the whole frame, including a button
            // release; the idle branch at the end later closes a drag left open that way.
            if (EventSystem.current.IsPointerOverGameObject() || GUIUtility.hotControl != 0)
            {
                return;
            }
            // A press starts a drag only when it is inside the grid rect and on an active,
            // unlocked line.
            if (Input.GetMouseButtonDown(0))
            {
                touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                if (TouchPointInRect(touchPosition))
                {
                    DotLineItem findDotLine = FindTouchedLine(touchPosition);
                    if (findDotLine != null)
                    {
                        isTouchingLine = true;
                        OnTouchLineStarted(findDotLine, touchPosition);
                        OnLineTouchStart();
                    }
                }
            }
            else if (Input.GetMouseButton(0))
            {
                // Holding moves the dragged line, snapping it to a dot when the pointer is within
                // dotAreaDistance of that dot's centre.
                if (isTouchingLine)
                {
                    touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    Point currentPoint;
                    if (TouchPointInRect(touchPosition, out currentPoint))
                    {
                        Vector3 pointPosition = PointToPosition(currentPoint);
                        if (Vector2.Distance(pointPosition, touchPosition) <= dotAreaDistance)
                        {
                            // Staying on the same dot does nothing, so markers are not respawned
                            // every frame.
                            if (Equals(currentPoint, FocusedPoint))
                            {
                                return;
                            }
                            // Moving straight from one dot to another first clears the old markers
                            // and focus.
                            if (FocusedPoint != null)
                            {
                                ClearDotCross();
                                OnDotFocusLost();
                            }
                            OnDotFocused(pointPosition, currentPoint);
                            OnTouchLineMoved(pointPosition);
                            // Crossings and overlaps are only shown here as markers; the release
                            // path checks them again before accepting a drop.
                            CheckAndShowLineCross();
                        }
                        else
                        {
                            // Between dots the line follows the pointer freely and no dot is
                            // focused.
                            ClearDotCross();
                            OnDotFocusLost();
                            OnTouchLineMoved(touchPosition);
                        }
                    }
                    else
                    {
                        // Leaving the grid rect ends the drag the same way as releasing off a dot.
                        ClearDotCross();
                        OnDotFocusLost();
                        OnTouchLineEnded(touchPosition);
                    }
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                if (isTouchingLine)
                {
                    // Stays false unless the release lands on a dot and is accepted; every other
                    // outcome ends the drag without changing any lines.
                    bool focusReleased = false;
                    Point currentPoint;
                    if (TouchPointInRect(touchPosition, out currentPoint))
                    {
                        Vector3 pointPosition = PointToPosition(currentPoint);
                        if (Vector2.Distance(pointPosition, touchPosition) <= dotAreaDistance)
                        {
                            OnTouchLineMoved(pointPosition);
                            // A drop is refused if the line would cross or overlap an active line
                            // or the dot is locked; the quick checks stop at the first hit and
                            // spawn no markers.
                            if (QuickCheckLineCross() || QuickCheckLineOverlay() || IsPointLocked(currentPoint))
                            {
                                focusReleased = false;
                            }
                            else
                            {
                                focusReleased = true;
                                OnFocusedDotReleased(pointPosition, currentPoint);
                            }
                        }
                    }
                    if (!focusReleased)
                    {
                        OnDotFocusLost();
                        OnTouchLineEnded(touchPosition);
                    }
                    ClearDotCross();
                }
                else
                {
                    // A release without a drag is a tap, and only taps inside the grid rect count.
                    // Example: taps at 3.00 s and 3.20 s differ by 0.20, which is at most 0.25, so
                    // OnDoubleClick fires; touchTime becomes 3.20, so a third tap at 3.40 s fires
                    // it again.
                    Point currentPoint;
                    if (TouchPointInRect(touchPosition, out currentPoint))
                    {
                        if (Time.time - touchTime <= TOUCH_INTERVAL)
                        {
                            OnDoubleClick();
                        }
                        touchTime = Time.time;
                    }
                }
            }
            else if (!Input.anyKey)
            {
                // No button and no key is held: closes any drag that never saw its release frame,
                // and clears the markers.
                if (isTouchingLine)
                {
                    OnDotFocusLost();
                    OnTouchLineEnded(touchPosition);
                }
                ClearDotCross();
            }
        }

        /// <summary>
        /// 在已经画好的线里面,找到当前触摸的线段.
        /// </summary>
        /// <param name="position">触摸的位置</param>
        /// <returns></returns>
        protected DotLineItem FindTouchedLine(Vector3 position)
        {
            // The pointer must be within a third of lineWidth of a line, and dotItemWidth/3 is
            // passed as the other tolerance. The first match in lineItemList order wins; inactive
            // lines and lines touching a locked point are skipped.
            float distance = lineWidth / 3;
            for (int i = 0; i < lineItemList.Count; i++)
            {
                DotLineItem dotLine = lineItemList[i];
                if (dotLine.isLineActive
                    && !IsLineLocked(dotLine.startPoint, dotLine.endPoint)
                    && GameUtils.IsPointOnLineInner(dotLine.startPosition, dotLine.endPosition, position, dotItemWidth / 3, distance))
                {
                    return dotLine;
                }
            }
            return null;
        }

        /// <summary>
        /// Every added line colours both endpoint dots and is registered under both endpoints in
        /// pointLineDict.
        /// </summary>
        protected override void OnDotLineAdded(Point start, Point end, DotLineItem dotLineItem)
        {
            base.OnDotLineAdded(start, end, dotLineItem);

            EnableDotItem(start, dotLineItem.isLineActive, dotLineItem.GetDotLineColor());
            EnableDotItem(end, dotLineItem.isLineActive, dotLineItem.GetDotLineColor());

            AddLineToDict(start, dotLineItem);
            AddLineToDict(end, dotLineItem);
        }

        /// <summary>
        /// Creates the point's list on first use; a line added twice at the same point is listed
        /// twice.
        /// </summary>
        private void AddLineToDict(Point point, DotLineItem dotLineItem)
        {
            List<DotLineItem> lines;
            if (!pointLineDict.TryGetValue(point, out lines))
            {
                lines = new List<DotLineItem>();
                pointLineDict.Add(point, lines);
            }
            lines.Add(dotLineItem);
        }

        /// <summary>
        /// Unlike DeleteDotLine, this leaves the key in place even when its list becomes empty.
        /// </summary>
        private void DeleteLineFromDict(Point point, DotLineItem dotLineItem)
        {
            List<DotLineItem> lines;
            if (pointLineDict.TryGetValue(point, out lines))
            {
                lines.Remove(dotLineItem);
            }
        }

        /// <summary>
        /// Fully removes a line: dictionary entries, then lineItemList, then the OnDotLineDeleted
        /// hook, then the GameObject. Both endpoints must be keys in pointLineDict, because the
        /// indexer throws for a missing key.
        /// </summary>
        protected void DeleteDotLine(DotLineItem dotLineItem)
        {
            Point[] pointArray = { dotLineItem.startPoint, dotLineItem.endPoint };
            for (int i = 0; i < pointArray.Length; i++)
            {
                List<DotLineItem> lines = pointLineDict[pointArray[i]];
                // A point whose list holds a single line loses its key entirely, so it reads as
                // having no lines.
                if (lines.Count > 1)
                {
                    lines.Remove(dotLineItem);
                }
                else
                {
                    pointLineDict.Remove(pointArray[i]);
                }
            }

            lineItemList.Remove(dotLineItem);
            // The hook runs before DestroyLineItem, so overrides can still read the item.
            OnDotLineDeleted(dotLineItem);
            DestroyLineItem(dotLineItem.gameObject);
        }

        /// <summary>
        /// Used when a line is added: applies the colour through OverrideDotColor and shows the
        /// dot.
        /// </summary>
        private void EnableDotItem(Point point, bool isActive, Color color)
        {
            DotItem dotItem = GetDotItem(point);
            dotItem.OverrideDotColor(isActive, color);
            dotItem.SetDotEnable(true);
        }

        /// <summary>
        /// Sets colour, visibility and active state as separate calls; used when rebuilding dots
        /// from the stored lines.
        /// </summary>
        protected void RefreshDotItem(Point point, bool isActive, Color color)
        {
            DotItem dotItem = GetDotItem(point);
            dotItem.SetDotColor(color);
            dotItem.SetDotEnable(true);
            dotItem.SetDotActive(isActive);
        }

        private void ResetDotItem(Point point)
        {
            DotItem dotItem = GetDotItem(point);
            dotItem.ResetDot();
        }

        /// <summary>
        /// Rebuilds every dot from pointLineDict after an undo or a side switch. A point with lines
        /// takes its look from its first active line, or from its first line if none is active. A
        /// point with an empty list, or with no key at all, is reset. With cellSize 5, the second
        /// loop checks all 25 grid points.
        /// </summary>
        private void RefreshAllDotItems()
        {
            foreach (var item in pointLineDict)
            {
                List<DotLineItem> lines = item.Value;
                if (lines.Count > 0)
                {
                    DotLineItem dotLineItem = lines[0];
                    if (!dotLineItem.isLineActive)
                    {
                        for (int i = 1; i < lines.Count; i++)
                        {
                            if (lines[i].isLineActive)
                            {
                                dotLineItem = lines[i];
                                break;
                            }
                        }
                    }
                    RefreshDotItem(item.Key, dotLineItem.isLineActive, dotLineItem.GetDotLineColor());
                }
                else
                {
                    ResetDotItem(item.Key);
                }
            }

            for (int i = 0; i < cellSize; i++)
            {
                for (int j = 0; j < cellSize; j++)
                {
                    Point point = new Point(i, j);
                    if (!pointLineDict.ContainsKey(point))
                    {
                        ResetDotItem(point);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same choice as RefreshAllDotItems: the first active line, else the first line.
        /// It returns null only when the point has no key.
        /// </summary>
        private DotLineItem FindLineByPoint(Point point)
        {
            List<DotLineItem> lines;
            if (pointLineDict.TryGetValue(point, out lines))
            {
                DotLineItem dotline = lines[0];
                if (dotline.isLineActive)
                {
                    return dotline;
                }
                for (int i = 1; i < lines.Count; i++)
                {
                    if (lines[i].isLineActive)
                    {
                        return lines[i];
                    }
                }
                return dotline;
            }
            return null;
        }

        /// <summary>
        /// Reverses a split. point is the split dot and pointPair holds the original line's ends.
        /// The halves point–start and point–end are found by their CombinePoint keys among lines of
        /// the same mode as touchLines. Both are deleted, and the line start–end is added back with
        /// a bounce from point. If either half is missing, the error is logged and nothing changes.
        /// </summary>
        public void DeleteLineByPoint(Point point, PointPair pointPair, TouchLines touchLines, bool needAnim)
        {
            Point start = CombinePoint(point, pointPair.start);
            Point end = CombinePoint(point, pointPair.end);

            DotLineItem dotLine1 = null, dotLine2 = null;
            for (int i = 0; i < lineItemList.Count; i++)
            {
                DotLineItem dotItem = lineItemList[i];
                Point combinePoint = CombinePoint(dotItem.startPoint, dotItem.endPoint);
                // Because of the else-if, one item can fill only one of the two slots.
                if (combinePoint.Equals(start)
                    && dotItem.isLineActive == touchLines.isActive)
                {
                    dotLine1 = dotItem;
                }
                else if (combinePoint.Equals(end)
                    && dotItem.isLineActive == touchLines.isActive)
                {
                    dotLine2 = dotItem;
                }
                if (dotLine1 != null && dotLine2 != null)
                {
                    break;
                }
            }
            if (dotLine1 == null || dotLine2 == null)
            {
                LogUtil.LogError("DeleteLineByPoint,neither line1 nor line2 was not found");
                return;
            }

            DeleteDotLine(dotLine1);
            DeleteDotLine(dotLine2);

            AddLineWithBounce(touchLines, pointPair.start, pointPair.end, point, touchLines.CurrentColorPair, needAnim);
        }
        /// <summary>
        /// Returns the endpoint opposite point; if point is neither end, the start point is
        /// returned.
        /// </summary>
        private Point FindOtherPoint(DotLineItem dotLineItem, Point point)
        {
            Point otherPoint;
            if (dotLineItem.startPoint.Equals(point))
            {
                otherPoint = dotLineItem.endPoint;
            }
            else
            {
                otherPoint = dotLineItem.startPoint;
            }
            return otherPoint;
        }

        private void SetDotCircleEnable(Point point, bool enable)
        {
            DotItem dotItem = GetDotItem(point);
            if (enable)
            {
                dotItem.ShowDotCircle();
            }
            else
            {
                dotItem.HideDotCircle();
            }
        }

        #region touch

        /*
       * 开始触摸Line,分为启动的是newLine还是创建新Line
       */
        private void OnTouchLineStarted(DotLineItem dotLineItem, Vector3 position)
        {
            // The mirror side starts on the inactive line whose ends are the mirrored ends of the
            // touched line, using the reflected touch position.
            currentTouchLines.OnTouchLineStarted(dotLineItem, position);
            if (touchLinesMirror != null)
            {
                Point start = GetMirrorPoint(dotLineItem.startPoint);
                Point end = GetMirrorPoint(dotLineItem.endPoint);
                DotLineItem mirrorLine = FindLineByPoints(start, end, false);
                Vector3 mirrorPosition = GetMirrorPosition(position);
                touchLinesMirror.OnTouchLineStarted(mirrorLine, mirrorPosition);
            }
        }

        /// <summary>
        /// 根据触摸的位置,移动touchLine的终点,并更新TouchLine的位置
        /// </summary>
        /// <param name="position"></param>
        private void OnTouchLineMoved(Vector3 position)
        {
            // The mirror side follows the same movement, reflected about the level's Y.
            currentTouchLines.OnTouchLineMoved(position);
            if (touchLinesMirror != null)
            {
                Vector3 mirrorPosition = GetMirrorPosition(position);
                touchLinesMirror.OnTouchLineMoved(mirrorPosition);
            }
        }

        /// <summary>
        /// 触摸线结束.
        /// </summary>
        /// <param name="position"></param>
        private void OnTouchLineEnded(Vector3 position)
        {
            // Cleared before notifying, so later frames stop treating the held button as a drag.
            isTouchingLine = false;
            currentTouchLines.OnTouchLineEnded(position);
            if (touchLinesMirror != null)
            {
                Vector3 mirrorPosition = GetMirrorPosition(position);
                touchLinesMirror.OnTouchLineEnded(mirrorPosition);
            }
            OnLineTouchEnd();
        }

        /// <summary>
        /// Called before lines are cleared or switched, so running bounce tweens stop on both
        /// sides.
        /// </summary>
        private void StopLineBounceAnim()
        {
            if (currentTouchLines != null)
            {
                currentTouchLines.StopLineBounceAnim();
            }
            if (touchLinesMirror != null)
            {
                touchLinesMirror.StopLineBounceAnim();
            }
        }

        /// <summary>
        /// The mirror side is focused before the primary side, on the reflected point.
        /// </summary>
        private void OnDotFocused(Vector3 position, Point point)
        {
            if (Equals(point, FocusedPoint))
            {
                Debug.Log("hasDotWrapperShown,return");
                return;
            }

            if (touchLinesMirror != null)
            {
                Point pairPoint = GetMirrorPoint(point);
                touchLinesMirror.OnDotFocused(pairPoint);
            }
            currentTouchLines.OnDotFocused(point);
        }

        /// <summary>
        /// Tints the dot with the touch line's own colours before showing its wrapper.
        /// </summary>
        public void ShowDotWapper(Point point, TouchLines touchLines)
        {
            DotItem dotItem = GetDotItem(point);
            dotItem.OverrideDotColor(touchLines.isActive, touchLines.GetDotLineColor());
            dotItem.ShowDotWapper();
        }

        /// <summary>
        /// Only the primary side's focus is read; the mirror's focus is kept in line by the paired
        /// calls in this class.
        /// </summary>
        private Point FocusedPoint
        {
            get { return currentTouchLines.focusedPoint; }
        }

        /// <summary>
        /// 处理要检查的DotWrapper的隐藏.
        /// 按住一个点,另一只手进行屏蔽,会出现双点.此时原来的点会失去焦点.
        /// </summary>
        private void OnDotFocusLost()
        {
            // Returns at once when no dot is focused, so the repeated calls made while dragging
            // between dots do nothing.
            if (FocusedPoint == null)
            {
                return;
            }
            currentTouchLines.OnDotFocusLost();
            if (touchLinesMirror != null)
            {
                touchLinesMirror.OnDotFocusLost();
            }
        }

        /// <summary>
        /// A dot that already ends some line gets its normal colour and state back from
        /// FindLineByPoint; a dot with no line is hidden completely.
        /// </summary>
        public void HideDotWapper(Point point)
        {
            DotItem dotItem = GetDotItem(point);

            if (dotItem.HasLine)
            {
                DotLineItem dotLine = FindLineByPoint(point);
                if (dotLine != null)
                {
                    dotItem.SetDotActive(dotLine.isLineActive);
                    dotItem.SetDotColor(dotLine.GetDotLineColor());
                }
                dotItem.HideDotWapper();
            }
            else
            {
                dotItem.HideDotAndWapper();
            }
        }

        /// <summary>
        /// 松开按键后,检查当前的所有线段是否需要清除.
        /// </summary>
        private void OnFocusedDotReleased(Vector3 position, Point point)
        {
            // Drag state and focus end first, then the split is handed to each side.
            isTouchingLine = false;
            OnDotFocusLost();

            AudioManager.PlayOneShot(eAudioId.weave_dot);

            // Comparing the line count before and after shows whether the release split a line.
            // Example: 4 lines before and a split adds one, giving 5, so OnLineAddedByTouch runs.
            int preCount = lineItemList.Count;
            currentTouchLines.OnFocusedDotReleased(point);
            if (touchLinesMirror != null)
            {
                Point pairPoint = GetMirrorPoint(point);
                touchLinesMirror.OnFocusedDotReleased(pairPoint);
            }
            if (preCount < lineItemList.Count)
            {
                OnLineAddedByTouch();
            }
        }

        /// <summary>
        /// Per-side release handling: records an undo step and splits the dragged line at point.
        /// </summary>
        public void OnFocusedDotReleased(TouchLines touchLine, Point point)
        {
            //execute the zoom effect
            ZoomInDotCircle(touchLine.currentLine);

            // Dropping on the line's own endpoint changes nothing and records no step.
            if (touchLine.IsPointOfLine(point))
            {
                LogUtil.Log("point is the start(end) point of line,return");
                return;
            }

            // The step stores copies of the line's ends as they were before the split, which
            // DeleteLineByPoint needs to rebuild the line.
            Point start = new Point(touchLine.currentLine.startPoint);
            Point end = new Point(touchLine.currentLine.endPoint);
            DotLineStep dotLineStep = new DotLineStep(point, new PointPair(start, end));
            touchLine.AddDotLineStep(dotLineStep);
            // SplitLine returns the two halves. Any other line of the same mode whose endpoint now
            // lies inside a half, or which contains a half's endpoint, is split as well.
            DotLineItem[] newDotLines = SplitLine(touchLine.currentLine, point);
            SplitLineWhenPointOnLine(newDotLines, touchLine);
        }

        public void SetDotCircleEnable(DotLineItem dotLineItem, bool enable)
        {
            SetDotCircleEnable(dotLineItem.startPoint, enable);
            SetDotCircleEnable(dotLineItem.endPoint, enable);
        }

        private void ZoomInDotCircle(DotLineItem dotLineItem)
        {
            ZoomInDotCircle(dotLineItem.startPoint);
            ZoomInDotCircle(dotLineItem.endPoint);
        }

        private void ZoomInDotCircle(Point point)
        {
            DotItem startDot = GetDotItem(point);
            startDot.ZoomInDotCircle();
        }

        private void ZoomInDotWapper(Point point)
        {
            DotItem dotItem = GetDotItem(point);
            dotItem.ZoomInDotWapper();
        }

        /// <summary>
        /// Adds the line point–other. When animated, the line is hidden while touchLine bounces
        /// from current back to the straight line, and it is shown again in the tween's callback.
        /// </summary>
        private void AddLineWithBounce(TouchLines touchLine, Point point, Point other, Point current, ColorPair colorPair, bool needAnim = true)
        {
            ZoomInDotWapper(current);

            DotLineItem dotline = AddDotLine(point, other, colorPair, touchLine.isActive);
            if (needAnim)
            {
                dotline.SetLineEnable(false);
                Vector3 startPosition = PointToPosition(point);
                Vector3 endPosition = PointToPosition(other);
                Vector3 newPosition = PointToPosition(current);
                touchLine.BounceLine(startPosition, endPosition, newPosition, () => { dotline.SetLineEnable(true); });
            }
        }

        protected Point CombinePoint(PointPair pointPair)
        {
            return CombinePoint(pointPair.start, pointPair.end);
        }

        #endregion


        #region Check and show dot corss


        /// <summary>
        /// Collects the crossing positions between the dragged line and every active line. The
        /// local list here shadows the crossList field that holds the spawned markers.
        /// </summary>
        private List<Vector3> FindLineCrossPositions()
        {
            // find if the two line will cross with each other
            List<Vector3> crossList = new List<Vector3>();
            for (int index = 0; index < lineItemList.Count; index++)
            {
                DotLineItem dotLine = lineItemList[index];
                if (dotLine.isLineActive)
                {
                    crossList.AddRange(currentTouchLines.FindLineCrossPositions(dotLine));
                }
            }
            return crossList;
        }

        /// <summary>
        /// Adds the dragged line's own overlap, if any, to its overlaps with each active line.
        /// </summary>
        private List<Vector3> FindLineOverlayPositions()
        {
            // find if the two line will completely overlay with each other
            List<Vector3> overlayList = new List<Vector3>();

            Vector2 overlayPosition;
            if (currentTouchLines.IsLineOverLay(out overlayPosition))
            {
                overlayList.Add(overlayPosition);
            }
            for (int index = 0; index < lineItemList.Count; index++)
            {
                DotLineItem dotLine = lineItemList[index];
                if (dotLine.isLineActive)
                {
                    overlayList.AddRange(currentTouchLines.FindLineOverlayPositions(dotLine));
                }
            }
            return overlayList;
        }

        /// <summary>
        /// Spawns one marker per crossing and per overlap position; the markers stay until
        /// ClearDotCross.
        /// </summary>
        private bool CheckAndShowLineCross()
        {
            List<Vector3> crossList = FindLineCrossPositions();
            for (int index = 0; index < crossList.Count; index++)
            {
                Vector3 crossPosition = crossList[index];
                ShowDotCross(crossPosition);
            }

            List<Vector3> overlayList = FindLineOverlayPositions();
            for (int index = 0; index < overlayList.Count; index++)
            {
                Vector3 overlayPosition = overlayList[index];
                ShowDotCross(overlayPosition);
            }
            return crossList.Count > 0 || overlayList.Count > 0;
        }

        /// <summary>
        /// Boolean form used on release: returns at the first hit and builds no list.
        /// </summary>
        private bool QuickCheckLineCross()
        {
            for (int i = 0; i < lineItemList.Count; i++)
            {
                DotLineItem dotLineItem = lineItemList[i];
                if (dotLineItem.isLineActive
                    && currentTouchLines.QuickCheckLineCross(dotLineItem))
                {
                    return true;
                }
            }
            return false;
        }

        private bool QuickCheckLineOverlay()
        {
            Vector2 overlayPosition;
            if (currentTouchLines.IsLineOverLay(out overlayPosition))
            {
                return true;
            }
            for (int i = 0; i < lineItemList.Count; i++)
            {
                DotLineItem dotLineItem = lineItemList[i];
                if (dotLineItem.isLineActive
                    && currentTouchLines.QuickCheckLineOverlay(dotLineItem))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Markers are taken from SimplePools, and ClearDotCross returns them with
        /// SimplePools.Despawn.
        /// </summary>
        private void ShowDotCross(Vector3 position)
        {
            GameObject crossDot = SimplePools.Spawn(dotCrossPrefab, position, Quaternion.identity);
            crossList.Add(crossDot);
        }

        private void ClearDotCross()
        {
            if (crossList.Count == 0)
            {
                return;
            }
            for (int i = 0; i < crossList.Count; i++)
            {
                SimplePools.Despawn(crossList[i]);
            }
            crossList.Clear();
        }

        #endregion

        #region Check and split line

        /// <summary>
        /// After a split, checks the other lines of the same mode against the new halves.
        /// </summary>
        private void SplitLineWhenPointOnLine(DotLineItem[] dotLineItems, TouchLines touchLine)
        {
            // Works on a copy, so removing the halves leaves lineItemList unchanged.
            List<DotLineItem> otherList = new List<DotLineItem>(lineItemList);
            for (int i = 0; i < dotLineItems.Length; i++)
            {
                otherList.Remove(dotLineItems[i]);
            }
            if (otherList.Count <= 0)
            {
                return;
            }

            // itemWidth/2 and 0.001 are the two tolerances passed to IsPointOnLineInner in every
            // check below.
            float distance = itemWidth / 2;

            // check if other-dotlines which with same mode, can be split by new-added-dotlines
            Dictionary<DotLineItem, Point> dotline2PointDic = new Dictionary<DotLineItem, Point>();
            for (int i = 0; i < otherList.Count; i++)
            {
                DotLineItem otherDotLine = otherList[i];
                if (otherDotLine.isLineActive != touchLine.currentLine.isLineActive)
                {
                    continue;
                }
                Point otherStartPoint = otherDotLine.startPoint;
                Point otherEndPoint = otherDotLine.endPoint;
                for (int j = 0; j < dotLineItems.Length; j++)
                {
                    if (dotLineItems[j] != otherDotLine)
                    {
                        Point dotLineStart = dotLineItems[j].startPoint;
                        Point dotLineEnd = dotLineItems[j].endPoint;

                        // If one of the other line's endpoints lies inside a new half, the half is
                        // to be split there; the start point is tried before the end point.
                        if (GameUtils.IsPointOnLineInner(dotLineStart, dotLineEnd, otherStartPoint, distance, 0.001f))
                        {
                            dotline2PointDic[dotLineItems[j]] = otherStartPoint;
                        }
                        else if (GameUtils.IsPointOnLineInner(dotLineStart, dotLineEnd, otherEndPoint, distance, 0.001f))
                        {
                            dotline2PointDic[dotLineItems[j]] = otherEndPoint;
                        }

                        // Likewise, the other line is to be split where a half's endpoint lies
                        // inside it.
                        if (GameUtils.IsPointOnLineInner(otherStartPoint, otherEndPoint, dotLineStart, distance, 0.001f))
                        {
                            dotline2PointDic[otherDotLine] = dotLineStart;
                        }
                        else if (GameUtils.IsPointOnLineInner(otherStartPoint, otherEndPoint, dotLineEnd, distance, 0.001f))
                        {
                            dotline2PointDic[otherDotLine] = dotLineEnd;
                        }
                    }
                }
            }

            // split other-lines by specific position
            if (dotline2PointDic.Count <= 0)
            {
                return;
            }
            // Each extra split is recorded with the line's ends from before its split.
            // AppendSubDotLineStep attaches these steps to the touch line after AddDotLineStep has
            // already added the main step.
            List<DotLineStep> combineSteps = new List<DotLineStep>();
            foreach (var item in dotline2PointDic)
            {
                DotLineItem dotLine = item.Key;
                Point point = item.Value;
                Point start = new Point(dotLine.startPoint);
                Point end = new Point(dotLine.endPoint);
                DotLineStep dotLineStep = new DotLineStep(point, new PointPair(start, end));
                combineSteps.Add(dotLineStep);
                SplitLine(dotLine, point);
            }
            touchLine.AppendSubDotLineStep(combineSteps);
        }

        /// <summary>
        /// Splits A–B at P without replacing the item. The item is unregistered at A, and a new
        /// line P–A with the same colours and mode is added. The item itself is redrawn as P–B and
        /// registered at P; it stays registered at B. Example: A (0,0), B (4,0) and P (2,0) give
        /// the item (2,0)–(4,0) and a new line (2,0)–(0,0). Returns the reshaped item first, then
        /// the new line.
        /// </summary>
        private DotLineItem[] SplitLine(DotLineItem dotLineItem, Point point)
        {
            Point start = dotLineItem.startPoint;
            Point end = dotLineItem.endPoint;
            DeleteLineFromDict(start, dotLineItem);

            DotLineItem dotItem = AddDotLine(point, start, dotLineItem.colorPair, dotLineItem.isLineActive);
            Vector3 newStart = PointToPosition(point);
            Vector3 newEnd = PointToPosition(end);

            dotLineItem.SetLineWith(lineWidth);
            dotLineItem.SetupSimpleLine(newStart, newEnd, dotLineItem.colorPair, dotLineItem.isLineActive);
            dotLineItem.SetLinePoints(point, end);

            // OnDotLineChanged receives the old ends, A and B.
            OnDotLineChanged(dotLineItem, start, end);
            AddLineToDict(point, dotLineItem);

            return new DotLineItem[] { dotLineItem, dotItem };
        }

        #endregion

        public GameMode GetGameMode()
        {
            return gameMode;
        }

        /// <summary>
        /// Leaving Mirror destroys the mirror side's lines. Entering Mirror creates an inactive
        /// TouchLines with the current colours, and entering Puzzle draws new colour pairs. Lines
        /// already drawn are not cleared here.
        /// </summary>
        public void SetGameMode(GameMode gameMode)
        {
            if (this.gameMode == gameMode)
            {
                return;
            }
            if (this.gameMode == GameMode.Mirror && touchLinesMirror != null)
            {
                touchLinesMirror.DestoryLines();
                touchLinesMirror = null;
            }
            this.gameMode = gameMode;
            if (this.gameMode == GameMode.Mirror)
            {
                touchLinesMirror = new TouchLines(this, false);
                touchLinesMirror.SetLineColorPair(currentColorPair);
            }
            else if (this.gameMode == GameMode.Puzzle)
            {
                RandomLineColor();
            }
        }

        /// <summary>
        /// 仅仅用于内部测试的API,创建一条线,
        /// 如果吧这个API投入使用,单独创建线的时候,需要考虑更多内部处理的细节.暂时不完整,随时可托管啊.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public DotLineItem AddTouchLine(string name)
        {
            // Creates a bare line object with its name suffixed and its width set; it is not added
            // to pointLineDict and its dots are not coloured.
            GameObject lineObj = AddLineItem();
            lineObj.name += name;
            DotLineItem dotItemLine = lineObj.GetComponent<DotLineItem>();
            dotItemLine.SetLineWith(lineWidth);
            return dotItemLine;
        }

        public void ClearDotLine()
        {
            // Bounce tweens stop before the lines they move are cleared. After that, the
            // dictionary, dots, locks and undo steps are all reset.
            StopLineBounceAnim();

            ClearLines();
            ClearDotCross();

            pointLineDict.Clear();
            ResetAllDotItem();
            ClearLockedPoints();
            ClearDotLineStep();
        }

        public void RandomLineColor()
        {
            // Draws two colour pairs, so Puzzle has one for each side; index 0 is applied at once.
            colorPairArray = dotLineConfigs.RandomColor(2);
            currentColorIndex = 0;
            SetCurrenColorPair(colorPairArray[currentColorIndex]);
        }

        private void SetCurrenColorPair(ColorPair colorPair)
        {
            currentColorPair = colorPair;
            if (currentTouchLines != null)
            {
                currentTouchLines.SetLineColorPair(currentColorPair);
            }
            if (touchLinesMirror != null)
            {
                touchLinesMirror.SetLineColorPair(currentColorPair);
            }
        }

        protected ColorPair GetColorPair()
        {
            return colorPairArray[currentColorIndex];
        }

        /// <summary>
        /// Active lines use mainColor and inactive ones mirrorColor.
        /// </summary>
        private Color GetDotLineColor(bool isActive, ColorPair colorPair)
        {
            if (isActive)
            {
                return colorPair.mainColor;
            }
            else
            {
                return colorPair.mirrorColor;
            }
        }

        #region DotLineStep

        public void ClearDotLineStep()
        {
            if (currentTouchLines != null)
            {
                currentTouchLines.ClearDotLineStep();
            }
            if (touchLinesMirror != null)
            {
                touchLinesMirror.ClearDotLineStep();
            }
        }

        /// <summary>
        /// Only the primary side's steps are exposed; HasUserStep is true when that stack holds
        /// any.
        /// </summary>
        protected Stack<DotLineStep> GetUserStep()
        {
            return currentTouchLines.GetUserStep();
        }

        protected bool HasUserStep()
        {
            return GetUserStep().Count > 0;
        }

        /// <summary>
        /// Both sides undo, then every dot is rebuilt from pointLineDict so the dots match the
        /// lines left after the undo.
        /// </summary>
        public void Undo()
        {
            if (!CanUndo())
            {
                return;
            }
            currentTouchLines.Undo();
            if (touchLinesMirror != null)
            {
                touchLinesMirror.Undo();
            }
            RefreshAllDotItems();
            OnUndoCompleted();
        }

        /// <summary>
        /// A double-click step becomes an empty hint. Otherwise p packs the step's point and k
        /// packs CombinePoint of the line's ends, each through GameUtils.CombinePointToInt.
        /// </summary>
        public DotLineHint StepToHint(DotLineStep step)
        {
            if (step.IsDoubleClick())
            {
                return new DotLineHint();
            }

            Point combinePoint = CombinePoint(step.pointPair);
            int point = GameUtils.CombinePointToInt(step.point.x, step.point.y);
            int intPair = GameUtils.CombinePointToInt(combinePoint.x, combinePoint.y);

            DotLineHint dotLineHint = new DotLineHint
            {
                p = point,
                k = intPair
            };
            return dotLineHint;
        }

        /// <summary>
        /// Inverse of StepToHint: unpacks both ints, then splits the combined key back into the
        /// line's ends with SplitPoint.
        /// </summary>
        public DotLineStep HintToStep(DotLineHint dotLineHint)
        {
            if (dotLineHint.IsDoubleClick())
            {
                return new DotLineStep();
            }

            Point point = GameUtils.SplitIntToPoint(dotLineHint.p);
            Point pair = GameUtils.SplitIntToPoint(dotLineHint.k);
            PointPair pointPair = SplitPoint(pair);
            return new DotLineStep(point, pointPair);
        }

        #endregion

        private bool IsPointLocked(Point point)
        {
            return lockedPoints.Contains(point);
        }

        public void ClearLockedPoints()
        {
            lockedPoints.Clear();
        }

        /// <summary>
        /// Locks every point of the cellSize by cellSize grid, for example 36 points when cellSize
        /// is 6; RemoveLockedPoint then frees points one at a time.
        /// </summary>
        public void LockAllPoints()
        {
            for (int X = 0; X < cellSize; X++)
            {
                for (int Y = 0; Y < cellSize; Y++)
                {
                    lockedPoints.Add(new Point(X, Y));
                }
            }
        }

        public void RemoveLockedPoint(Point point)
        {
            lockedPoints.Remove(point);
        }

        /// <summary>
        /// A line is locked if either endpoint is, which keeps FindTouchedLine from picking it.
        /// </summary>
        private bool IsLineLocked(Point point, Point other)
        {
            return lockedPoints.Contains(point) || lockedPoints.Contains(other);
        }

        protected Point GetMirrorPoint(Point point)
        {
            return GameUtils.GetMirrorPoint(point, cellSize);
        }

        /// <summary>
        /// Reflects across the horizontal line through the level's transform and keeps x. Example:
        /// transform y 2 and touch y 3 give distanceY −1 and mirrorY 1.
        /// </summary>
        protected Vector2 GetMirrorPosition(Vector2 position)
        {
            float distanceY = transform.position.y - position.y;
            float mirrorY = transform.position.y + distanceY;
            return new Vector2(position.x, mirrorY);
        }

        #region using for generate hints

        /// <summary>
        /// Packs each line of the given mode into one int: CombinePoint of its ends, then
        /// CombinePointToInt.
        /// </summary>
        private int[] GetPartDotLines(bool isActive)
        {
            List<DotLineItem> listMain = new List<DotLineItem>();
            for (int i = 0; i < lineItemList.Count; i++)
            {
                if (lineItemList[i].isLineActive == isActive)
                {
                    listMain.Add(lineItemList[i]);
                }
            }
            int[] vs = new int[listMain.Count];
            for (int i = 0; i < listMain.Count; i++)
            {
                Point pairPoint = CombinePoint(listMain[i].startPoint, listMain[i].endPoint);
                vs[i] = GameUtils.CombinePointToInt(pairPoint.x, pairPoint.y);
            }
            return vs;
        }

        /// <summary>
        /// Mirror and Puzzle save only the active lines; in Mirror, SetGameDotLines rebuilds the
        /// inactive lines from them. Other modes use GetGraphPoints from the base class.
        /// </summary>
        public int[] GetGameDotLines()
        {
            if (GetGameMode() == GameMode.Mirror || GetGameMode() == GameMode.Puzzle)
            {
                return GetPartDotLines(true);
            }
            else
            {
                return GetGraphPoints();
            }
        }

        /// <summary>
        /// Only Puzzle has a second set, made of its inactive lines.
        /// </summary>
        public int[] GetExtraGameDotLines()
        {
            if (GetGameMode() == GameMode.Puzzle)
            {
                return GetPartDotLines(false);
            }
            else
            {
                return new int[0];
            }
        }

        /// <summary>
        /// Loads saved lines after clearing everything. In Puzzle, the extras are added as active
        /// and SwitchLines runs before any main line exists, so only the extras take part in that
        /// switch. In this class that switch happens only because CanSwitchLine allows Puzzle. Each
        /// main line is added active, and in Mirror its mirrored copy is added inactive.
        /// </summary>
        public void SetGameDotLines(int[] linePoints, int[] extras)
        {
            ClearDotLine();
            if (gameMode == GameMode.Puzzle)
            {
                PointPair[] prePointPairs = DecompressDotLinePoints(extras);
                for (int i = 0; i < prePointPairs.Length; i++)
                {
                    AddDotLine(prePointPairs[i].start, prePointPairs[i].end, GetColorPair(), true);
                }
                SwitchLines();
            }
            PointPair[] pointPairs = DecompressDotLinePoints(linePoints);
            for (int i = 0; i < pointPairs.Length; i++)
            {
                AddDotLine(pointPairs[i].start, pointPairs[i].end, GetColorPair(), true);
                if (GetGameMode() == GameMode.Mirror)
                {
                    Point mirrorStart = GameUtils.GetMirrorPoint(pointPairs[i].start, cellSize);
                    Point mirrorEnd = GameUtils.GetMirrorPoint(pointPairs[i].end, cellSize);
                    AddDotLine(mirrorStart, mirrorEnd, GetColorPair(), false);
                }
            }
            if (gameMode == GameMode.Puzzle)
            {
                ShowSwitchLineAnim();
            }
        }

        #endregion

        protected void OnDoubleClick()
        {
            // In Puzzle, a double click switches sides and pushes an empty step, the same kind
            // that StepToHint turns into an empty hint, so the switch is part of the step history.
            // The event hook runs in every mode.
            if (gameMode == GameMode.Puzzle)
            {
                SwitchLines();
                DotLineStep dotLineStep = new DotLineStep();
                currentTouchLines.AddDotLineStep(dotLineStep);
            }
            OnDoubleClickEvent();
        }

        /// <summary>
        /// Advances the colour pair (0 to 1 and back with two pairs), flips every line, rebuilds
        /// all dots, then plays the zoom animation and the sound.
        /// </summary>
        public void SwitchLines()
        {
            if (!CanSwitchLine())
            {
                return;
            }
            StopLineBounceAnim();

            currentColorIndex++;
            currentColorIndex %= colorPairArray.Length;
            SetCurrenColorPair(colorPairArray[currentColorIndex]);

            for (int i = 0; i < lineItemList.Count; i++)
            {
                DotLineItem dotItem = lineItemList[i];
                dotItem.SwitchLine();
            }
            RefreshAllDotItems();
            ShowSwitchLineAnim();

            AudioManager.PlayOneShot(eAudioId.weave_exchange);

        }

        /// <summary>
        /// Empty by default; subclasses override these hooks to react to undo, to lines added by
        /// touch and to deleted lines.
        /// </summary>
        protected virtual void OnUndoCompleted()
        {

        }
        protected virtual void OnLineAddedByTouch()
        {
        }
        protected virtual void OnDotLineDeleted(DotLineItem dotLineItem)
        {
        }

        //old dotlines ,what does this line looks like
        protected virtual void OnDotLineChanged(DotLineItem dotLineItem, Point oldStart, Point oldEnd)
        {
        }
        /// <summary>
        /// Undo is always allowed here; a subclass can restrict it.
        /// </summary>
        protected virtual bool CanUndo()
        {
            return true;
        }
        protected virtual void OnDoubleClickEvent()
        {
        }
        /// <summary>
        /// Switching is allowed only in Puzzle unless a subclass overrides this. SwitchLines, and
        /// through it SetGameDotLines and OnDoubleClick, depend on the result.
        /// </summary>
        protected virtual bool CanSwitchLine()
        {
            if (GetGameMode() == GameMode.Puzzle)
            {
                return true;
            }
            return false;
        }

        protected Color CurrentColor
        {
            get { return currentColorPair.mainColor; }
        }

        /// <summary>
        /// Called when a drag starts and, from OnTouchLineEnded, when it ends without a split.
        /// </summary>
        protected virtual void OnLineTouchStart()
        {
        }
        protected virtual void OnLineTouchEnd()
        {
        }
        public virtual void OnLineBounceEnd()
        {
        }

        /// <summary>
        /// Plays the zoom animation on every point that has a dictionary entry and whose dot is
        /// active.
        /// </summary>
        protected void ShowSwitchLineAnim()
        {
            foreach (var item in pointLineDict)
            {
                DotItem dotItem = GetDotItem(item.Key);
                if (dotItem.isActive)
                {
                    dotItem.ZoomDotAnim();
                }
            }
        }

        /// <summary>
        /// Read from dotLineConfigs on each access.
        /// </summary>
        public AnimationCurve LineBounceCurve
        {
            get { return dotLineConfigs.lineBounceCurve; }
        }
    }
}
