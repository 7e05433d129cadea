/*
 * Lays out a square grid of number cells inside a background image and lets the player join cells
 * in the same row or column with straight lines, at most two per pair, by dragging with the mouse
 * or a finger. CalculateSize must run first, from Start or from SetCellSize when the size changes,
 * because it fixes the world rectangle, the cell size and the position array that every hit test,
 * search and line placement reads. Update turns input into one of two actions: a drag from a
 * number that ends in AddLineSafety, or a click on an empty cell that ends in DeleteLineSafety.
 * Both actions key a line by a pair of cells ordered by ReorderPoint. Two maps are shared state:
 * pointLineDict holds the line objects of each ordered pair, and numberValueDict holds per-cell
 * line counts by direction, which HasLine, the crossing checks and CheckAllNumberLinked read.
 * Subclasses place numbers with AddItem and hook in through the virtual callbacks and
 * CanLineBeDeleted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace NumberLink
{
    /// <summary>
    /// Grid cells are indexed [x, y], with x growing rightwards and y growing downwards, while
    /// world y grows upwards; most sign flips below come from that mismatch.
    /// </summary>
    public abstract class BaseGameLevel : MonoBehaviour
    {
        /// <summary>
        /// Parent for the instantiated cell objects; AddItem reparents each new cell here.
        /// </summary>
        public GameObject numberPanel;
        /// <summary>
        /// Parent for the line objects created by AddLine.
        /// </summary>
        public GameObject linePanel;
        public Image bg;                    //棋盘背景
        /// <summary>
        /// Subtracted on each side, in world units, when sizing cells, and used unchanged in the
        /// num_pixel-based scale formula of CalculateSize.
        /// </summary>
        public float bgPadding;             //背景的内边距
        public GameObject itemPrefab;       //棋盘中的数字格子
        /// <summary>
        /// Used as both the row count and the column count, so every grid array is cellSize by
        /// cellSize; change it through SetCellSize so the arrays and sizes are rebuilt.
        /// </summary>
        public int cellSize;                //列数
        public GameObject touchLine;        //触摸时显示的线
        public Color touchLineColor;        //触摸时线条的颜色
        /// <summary>
        /// Multiplied by itemScaleWidth in CalculateSize to give the width of the drag line.
        /// </summary>
        public float touchLinePercent;      //用手指划线时线宽的比例
        /// <summary>
        /// Multiplied by itemScaleWidth in AddLine to give the width of each placed line.
        /// </summary>
        public float numberLinePercent;     //数字连线的线宽比例
        public GameObject linePrefab;       //组成数字连线的线
        public Color lineNormalColor;       //数字连线的普通颜色
        /// <summary>
        /// Uniform local scale given to every cell object so that cellSize cells fit across the
        /// background.
        /// </summary>
        private float itemScale;            //数字格子的缩放比例
        /// <summary>
        /// World centre of each cell, filled by InitPosition; any read with an index outside
        /// 0..cellSize-1 throws.
        /// </summary>
        private Vector3[,] itemPositionArray;           //数字格子的位置的数组  
        /// <summary>
        /// Set to 1 where AddItem placed a cell and 0 otherwise; HasItem reads itemObjArray instead
        /// of this array.
        /// </summary>
        protected int[,] itemValueArray;                //棋盘中的格子的数字的数组
        protected GameObject[,] itemObjArray;           //棋盘中的格子物体的数组
        /// <summary>
        /// Key is (first.x, first.y, second.x, second.y) of a pair ordered by ReorderPoint; each
        /// list holds zero to two line objects, and a list that becomes empty stays in the map
        /// until ClearLines.
        /// </summary>
        protected Dictionary<Vector4, List<GameObject>> pointLineDict = new Dictionary<Vector4, List<GameObject>>();    //坐标到线的映射
        /// <summary>
        /// An entry is created on the first add or delete at a cell and is removed only by
        /// ClearLines, so a cell can stay mapped after all its lines are gone.
        /// </summary>
        protected Dictionary<Point, NumberValue> numberValueDict = new Dictionary<Point, NumberValue>();                //坐标到数字方向的映射
        /// <summary>
        /// x and y are the top-left world corner and the size is positive, so row centres lie below
        /// y; Rect.zero marks it as not yet computed.
        /// </summary>
        protected Rect squareRect;          //正方形棋盘的矩形坐标信息
        protected float itemScaleWidth;     //格子的缩放比例矩形的宽
        protected float itemScaleHeight;    //格子的缩放比例矩形的高
        /// <summary>
        /// Rubber-band line while dragging: position 0 stays at the start cell centre and position
        /// 1 follows the finger.
        /// </summary>
        private LineRenderer lineRender;                 //触摸绘制的线    
        /// <summary>
        /// Cell where the current press began, possibly moved to a neighbour by snapping.
        /// </summary>
        private Point touchPoint;                       //触摸的位置的点
        /// <summary>
        /// Start of the press in world space: the start cell centre in AddLine mode, the raw press
        /// point in DeleteLine mode.
        /// </summary>
        private Vector3 touchStartPosition;              //绘制时手指第一次按下的位置
        private TouchMode touchMode;                    //触摸模式，添加线，删除线，或无操作
        /// <summary>
        /// Vector3.zero means no lock. The lock is set by CheckVerticalLock or CheckHorizontalLock
        /// and reset only on release, so once set, the line stays stopped for the rest of the drag.
        /// </summary>
        private Vector3 lockPosition;                    //锁定位置，用来处理绘制时，不能跨过与之垂直或水平的线
        private Direction lockDirection;                //用来和锁定位置一起处理不能跨过与之垂直或水平的线
        /// <summary>
        /// Half of the smaller cell side, set in CalculateSize; a locked line end stops this far
        /// short of the blocking cell centre.
        /// </summary>
        private float lineLockLimit;                    //锁定位置处理的限定长度
        /// <summary>
        /// Overwritten in CalculateSize; a press farther than this from an empty cell's centre on
        /// either axis may snap to a neighbour.
        /// </summary>
        private float mSuckDistance = 0.5f;             //吸附的距离
        /// <summary>
        /// Nearest reachable number in each direction from the drag start, set by
        /// FindAroundLinkPoint; null means no line may be drawn that way.
        /// </summary>
        private Point mLeftPoint;                       //拖动触摸点的相邻的其它点
        private Point mRightPoint;
        private Point mTopPoint;
        private Point mBottomPoint;
        /// <summary>
        /// Cells on which a drag may not start or pass; filled by AddLockPoint and cleared by
        /// ClearItems or ClearLockPoints.
        /// </summary>
        private HashSet<Point> lockPoints = new HashSet<Point>();   //锁定的点，不允许划线    
        private Point leftLockPoint;
        private Point rightLockPoint;
        private Point topLockPoint;

        /// <summary>
        /// Fetches the renderer before sizing because CalculateSize sets the line width through it;
        /// the drag line starts hidden with both ends at the origin.
        /// </summary>
        protected virtual void Start()
        {
            lineRender = touchLine.GetComponent<LineRenderer>();
            lineRender.startColor = touchLineColor;
            lineRender.endColor = touchLineColor;
            Vector3[] emptyPositions = new Vector3[2];
            lineRender.SetPositions(emptyPositions);
            lineRender.enabled = false;
            CalculateSize();            //计算格子的缩放比例，初始化各格子的位置
        }

        /// <summary>
        /// Input state machine: a press chooses AddLine or DeleteLine mode, holding updates the
        /// drag only in AddLine mode, and a release may delete a line and then ends the drag.
        /// </summary>
        protected virtual void Update()
        {
            //不响应UI对象上的触摸事件
            if (!Input.GetMouseButtonUp(0) && (EventSystem.current.IsPointerOverGameObject() || GUIUtility.hotControl != 0))
            {
                // Releases are never filtered here, so a drag that ends over UI still clears the
                // drag state.
                return;
            }
            if (Input.GetMouseButtonDown(0))
            {
                // The board rect and the cell centres share this world space.
                Vector3 worldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // A press outside the board changes nothing.
                if (TouchPointInRect(worldPosition, out touchPoint))
                {
                    //点位锁定则不能操作
                    if (IsPointLocked(touchPoint))
                    {
                        LogUtil.Log("Point is locked");
                        // Setting the mode to None makes the following hold and release do
                        // nothing.
                        touchMode = TouchMode.None;
                        return;
                    }
                    Point aroundPoint;
                    // Only an empty cell that no line crosses can snap. A press near its edge
                    // moves to the neighbour on that side, so a slightly missed number still
                    // starts a drag; e.g. with mSuckDistance 0.3 and the press 0.4 left of centre,
                    // the left neighbour is taken.
                    if (!HasItem(touchPoint.x, touchPoint.y) && !HasLinePassBy(touchPoint) && FindAroundSuckPoint(worldPosition, touchPoint, out aroundPoint))
                    {
                        touchPoint = aroundPoint; //按下的位置吸附到附近最近的点
                    }
                    if (HasItem(touchPoint.x, touchPoint.y))
                    {
                        // A press on a number starts a drag: the line appears as a point at its
                        // centre, and the reachable neighbours are computed once for the whole
                        // drag.
                        touchMode = TouchMode.AddLine;
                        touchStartPosition = itemPositionArray[touchPoint.x, touchPoint.y];
                        lineRender.enabled = true;
                        lineRender.SetPosition(0, touchStartPosition);
                        lineRender.SetPosition(1, touchStartPosition);
                        OnNumberTapDown();
                        FindAroundLinkPoint(touchPoint);

                    }
                    else
                    {
                        // Any other cell, including an empty snapped neighbour, prepares a
                        // click-to-delete that is judged on release.
                        touchMode = TouchMode.DeleteLine;
                        touchStartPosition = worldPosition;
                    }
                }
            }
            else if (Input.GetMouseButton(0))
            {
                // Only an active drag from a number reacts; None and DeleteLine modes ignore
                // movement.
                if (touchMode != TouchMode.AddLine) return;
                Vector3 worldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Point point;
                if (TouchPointInRect(worldPosition, out point))
                {
                    //点位锁定则不能操作
                    if (IsPointLocked(point))
                    {
                        LogUtil.Log("Point is locked");
                        // Dragging onto a locked cell cancels the drag for good, because the mode
                        // becomes None.
                        DisableTouchLine();
                        return;
                    }
                    // The larger offset from the start centre picks the axis, with ties going
                    // horizontal, and the other coordinate is pinned to the start cell so the
                    // target stays in its row or column. Example: start (2, 3), finger over cell
                    // (5, 4) with dx 3.1 and dy -0.8 gives target (5, 3).
                    float dx = worldPosition.x - touchStartPosition.x;
                    float dy = worldPosition.y - touchStartPosition.y;
                    float absx = Mathf.Abs(dx);
                    float absy = Mathf.Abs(dy);
                    if (absx >= absy)
                    {
                        point.y = touchPoint.y;
                        HandleHorizontalMove(worldPosition, point);
                    }
                    else
                    {
                        point.x = touchPoint.x;
                        HandleVerticalMove(worldPosition, point);
                    }
                }
                else
                {
                    // Leaving the board cancels the drag.
                    DisableTouchLine();
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // A delete needs the release in the cell stored at press time and at most 0.1
                // world units from the press point, so a drag never deletes.
                if (touchMode == TouchMode.DeleteLine)
                {
                    Vector3 worldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    Point point;
                    if (TouchPointInRect(worldPosition, out point) && point.Equals(touchPoint))
                    {
                        if (Vector3.Distance(worldPosition, touchStartPosition) <= 0.1f)
                        {
                            OnLineDeletedByClick();
                            // Removes one line crossing this empty cell, if there is one.
                            DeleteLineSafety(touchPoint);
                        }
                    }
                }
                DisableTouchLine();
                // Clears the lock sentinel for the next drag.
                lockPosition = Vector3.zero;
            }
        }

        //寻找吸附的点相关
        private bool FindAroundSuckPoint(Vector2 position, Point point, out Point aroundPoint)
        {
            // Returns false when the press is within mSuckDistance of the cell centre on both
            // axes. Otherwise it takes the neighbour on the side of the larger offset and keeps it
            // only if that neighbour is on the board; whether it holds a number is decided by the
            // caller.
            Vector2 target = PointPosition(point);
            float dx = target.x - position.x;
            float dy = target.y - position.y;
            float absx = Mathf.Abs(dx);
            float absy = Mathf.Abs(dy);
            if (absx < mSuckDistance && absy < mSuckDistance)
            {
                aroundPoint = null;
                return false;
            }
            aroundPoint = new Point(point);
            if (absx >= absy)
            {
                if (dx > 0) aroundPoint.x -= 1;
                else aroundPoint.x += 1;
            }
            else
            {
                // A positive world dy means the press is below the centre, and the row below has
                // the larger y index.
                if (dy > 0) aroundPoint.y += 1;
                else aroundPoint.y -= 1;
            }
            if (IsPointInArray(aroundPoint.x, aroundPoint.y)) return true;
            else
            {
                aroundPoint = null;
                return false;
            }
        }

        /// <summary>
        /// True when the nearest numbers on either side in the row are joined across this cell: the
        /// left one has a Right line and the right one a Left line. The column is tested the same
        /// way only when the left side has no such line. A step of 1 searches every cell, not only
        /// cells of the same parity.
        /// </summary>
        private bool HasLinePassBy(Point point)
        {
            Point left = FindLeftPoint(point.x, point.y, 1);
            if (left != null && HasLine(left, Direction.Right))
            {
                Point right = FindRightPoint(point.x, point.y, 1);
                if (right != null && HasLine(right, Direction.Left))
                {
                    return true;
                }
            }
            else
            {
                Point top = FindTopPoint(point.x, point.y, 1);
                if (top != null && HasLine(top, Direction.Bottom))
                {
                    Point bottom = FindBottomPoint(point.x, point.y, 1);
                    if (bottom != null && HasLine(bottom, Direction.Top))
                    {
                        return true;
                    }
                }
            }
            return false; ;
        }

        /// <summary>
        /// For a drag starting at point, caches the nearest number two, four and so on cells away
        /// in each direction, and drops any direction where a line already crosses the gap; the
        /// move handlers clamp the drag to these points and refuse directions left null.
        /// </summary>
        private void FindAroundLinkPoint(Point point)
        {
            mLeftPoint = FindLeftPoint(point.x, point.y, 2);
            if (mLeftPoint != null && CheckPointLineCrossed(mLeftPoint, point))
            {
                mLeftPoint = null;
            }
            mRightPoint = FindRightPoint(point.x, point.y, 2);
            if (mRightPoint != null && CheckPointLineCrossed(mRightPoint, point))
            {
                mRightPoint = null;
            }
            mTopPoint = FindTopPoint(point.x, point.y, 2);
            if (mTopPoint != null && CheckPointLineCrossed(mTopPoint, point))
            {
                mTopPoint = null;
            }
            mBottomPoint = FindBottomPoint(point.x, point.y, 2);
            if (mBottomPoint != null && CheckPointLineCrossed(mBottomPoint, point))
            {
                mBottomPoint = null;
            }
        }

        //垂直划线相关   
        private void HandleVerticalMove(Vector3 position, Point point)
        {
            // With the finger level with the start, or off towards a side with no reachable
            // number, the line snaps back to the start.
            if (!HasVerticalPoint(position))
            {
                HideTouchLine();
                return;
            }
            // Once locked, the lock check returns true and the rest of this method is skipped, so
            // the drag can no longer reach a number.
            if (CheckVerticalLock(position, point))
            {
                return;
            }
            // dy counts grid rows, positive downwards. Beyond one row the target is clamped to the
            // reachable number so it cannot overshoot; e.g. start row 1, finger at row 6 and
            // mBottomPoint at row 3 give row 3.
            int dy = point.y - touchPoint.y;
            if (Mathf.Abs(dy) >= 2)
            {
                if (dy > 0)
                {
                    point.y = Mathf.Min(point.y, mBottomPoint.y);
                }
                else
                {
                    point.y = Mathf.Max(point.y, mTopPoint.y);
                }
            }
            // The end sits in the target column at the finger's height, so it tracks the finger
            // smoothly instead of jumping between centres.
            Vector3 pos = itemPositionArray[point.x, point.y];
            pos.y = position.y;
            lineRender.SetPosition(1, pos);
            // Reaching a number at least two rows away ends the drag. The line is added unless a
            // line crosses the gap or another number lies between; the drag line is hidden in
            // every case.
            if (Mathf.Abs(dy) >= 2 && HasItem(point.x, point.y))
            {
                if (CheckPointLineCrossed(point, touchPoint))
                {
                    LogUtil.Log("Vertical-lineCroosed");
                }
                else if (CheckPointJump(point, touchPoint))
                {
                    LogUtil.Log("Vertical-pointJumped");
                }
                else
                {
                    AddLineSafety(touchPoint, point);
                }
                DisableTouchLine();
            }
        }

        private bool HasVerticalPoint(Vector3 position)
        {
            // Compares world heights: a finger below the start maps to mBottomPoint, above to
            // mTopPoint, and level gives false.
            float dy = position.y - touchStartPosition.y;
            if (dy < 0.0f)
            {
                return mBottomPoint != null;
            }
            else if (dy > 0.0f)
            {
                return mTopPoint != null;
            }
            return false;
        }

        /// <summary>
        /// Stops a vertical drag before it crosses a horizontal line. If the current cell is empty
        /// and the nearest same-parity number to its left has a Right line, the end is parked half
        /// a cell short of that cell, back towards the start, and the method returns true. While
        /// locked, the end follows the finger only back towards the start, never past the parked
        /// point.
        /// </summary>
        private bool CheckVerticalLock(Vector3 position, Point point)
        {
            if (lockPosition != Vector3.zero)
            {
                if (lockDirection == Direction.Top)
                {
                    if (position.y < lockPosition.y)
                    {
                        Vector3 pos = new Vector3(lockPosition.x, lockPosition.y, lockPosition.z);
                        pos.y = position.y;
                        lineRender.SetPosition(1, pos);
                    }
                }
                else if (lockDirection == Direction.Bottom)
                {
                    if (position.y > lockPosition.y)
                    {
                        Vector3 pos = new Vector3(lockPosition.x, lockPosition.y, lockPosition.z);
                        pos.y = position.y;
                        lineRender.SetPosition(1, pos);
                    }
                }
                return true;
            }
            if (!HasItem(point.x, point.y))
            {
                Point roundPoint = FindLeftPoint(point.x, point.y, 2);
                if (roundPoint != null && HasLine(roundPoint, Direction.Right))
                {
                    lockPosition = itemPositionArray[point.x, point.y];
                    // Example: moving down with a cell centre at y 2.0 and lineLockLimit 0.6 parks
                    // the end at y 2.6, back up towards the start.
                    int dy = point.y - touchPoint.y;
                    if (dy >= 1)
                    {
                        lockPosition.y += lineLockLimit;
                        lockDirection = Direction.Bottom;
                    }
                    else
                    {
                        lockPosition.y -= lineLockLimit;
                        lockDirection = Direction.Top;
                    }
                    lineRender.SetPosition(1, lockPosition);
                    return true;
                }
            }
            return false;
        }

        //水平划线相关   
        private void HandleHorizontalMove(Vector3 position, Point point)
        {
            if (!HasHorizontalPoint(position))
            {
                HideTouchLine();
                return;
            }
            // Locking is checked before clamping, so a crossing line on the way stops the drag
            // short of the target number.
            if (CheckHorizontalLock(position, point))
            {
                return;
            }
            // Same clamping as the vertical case, in columns; e.g. start column 0, finger at
            // column 6 and mRightPoint at column 4 give column 4.
            int dx = point.x - touchPoint.x;
            if (Mathf.Abs(dx) >= 2)
            {
                if (dx > 0)
                {
                    point.x = Mathf.Min(point.x, mRightPoint.x);
                }
                else
                {
                    point.x = Mathf.Max(point.x, mLeftPoint.x);
                }
            }
            Vector3 pos = itemPositionArray[point.x, point.y];
            pos.x = position.x;
            lineRender.SetPosition(1, pos);
            // Reaching a number at least two columns away ends the drag, adding the line only if
            // no line crosses the gap and no number lies between.
            if (Mathf.Abs(dx) >= 2 && HasItem(point.x, point.y))
            {
                if (CheckPointLineCrossed(point, touchPoint))
                {
                    LogUtil.Log("Horizontal-lineCroosed");
                }
                else if (CheckPointJump(point, touchPoint))
                {
                    LogUtil.Log("Horizontal-pointJumped");
                }
                else
                {
                    AddLineSafety(touchPoint, point);
                }
                DisableTouchLine();
            }
        }

        private bool HasHorizontalPoint(Vector3 position)
        {
            // A finger right of the start maps to mRightPoint, left of it to mLeftPoint, and level
            // gives false.
            float dx = position.x - touchStartPosition.x;
            if (dx > 0.0f)
            {
                return mRightPoint != null;
            }
            else if (dx < 0.0f)
            {
                return mLeftPoint != null;
            }
            return false;
        }

        /// <summary>
        /// Mirror of CheckVerticalLock for vertical lines. The blocking test is whether the nearest
        /// same-parity number above the empty cell has a Bottom line. A rightward drag parks half a
        /// cell left of that cell and afterwards follows the finger only leftwards.
        /// </summary>
        private bool CheckHorizontalLock(Vector3 position, Point point)
        {
            if (lockPosition != Vector3.zero)
            {
                if (lockDirection == Direction.Right)
                {
                    if (position.x < lockPosition.x)
                    {
                        Vector3 pos = new Vector3(lockPosition.x, lockPosition.y, lockPosition.z);
                        pos.x = position.x;
                        lineRender.SetPosition(1, pos);
                    }
                }
                else if (lockDirection == Direction.Left)
                {
                    if (position.x > lockPosition.x)
                    {
                        Vector3 pos = new Vector3(lockPosition.x, lockPosition.y, lockPosition.z);
                        pos.x = position.x;
                        lineRender.SetPosition(1, pos);
                    }
                }
                return true;
            }

            if (!HasItem(point.x, point.y))
            {
                Point roundPoint = FindTopPoint(point.x, point.y, 2);
                if (roundPoint != null && HasLine(roundPoint, Direction.Bottom))
                {
                    lockPosition = itemPositionArray[point.x, point.y];
                    int dx = point.x - touchPoint.x;
                    if (dx >= 1)
                    {
                        lockPosition.x -= lineLockLimit;
                        lockDirection = Direction.Right;
                    }
                    else
                    {
                        lockPosition.x += lineLockLimit;
                        lockDirection = Direction.Left;
                    }
                    lineRender.SetPosition(1, lockPosition);
                    return true;
                }
            }
            return false;
        }

        //计算格子的缩放比例，初始化各格子的位置
        private void CalculateSize()
        {
            // The background is sized only once, while squareRect is still Rect.zero: it is fitted
            // to the screen against a 1080 by 1920 design and its world corners are recorded.
            // Later calls reuse that rect and recompute only the cell sizes, the positions, the
            // line width and the snap distance.
            float num_pixel = 100f;
            Vector2 rect_size = itemPrefab.GetComponent<RectTransform>().sizeDelta;
            float relative = rect_size.y / rect_size.x;
            if (squareRect == Rect.zero)
            {
                RectTransform rect = bg.GetComponent<RectTransform>();
                float design_width = 1080f;
                float design_height = 1920f;
                float rate_design_width = rect.rect.width / design_width;
                float rate_design_height = design_width / design_height;
                // Example: a 1080-wide background gives rate_design_width 1. On a 1080x1920 screen
                // rate_screen_design is 1, so scale_bg is 1 and the background stays 1080 wide. On
                // a 1536x2048 screen it is 0.75, below 1, so scale_bg is (0.75 × 1 + 0.75) / 2 =
                // 0.75 and the background becomes 810 wide.
                float aspect_ratio = (float)Screen.width / (float)Screen.height;
                float rate_screen_design = rate_design_height / aspect_ratio;
                float scale_bg;
                if (rate_screen_design >= rate_design_width)
                {
                    scale_bg = rate_design_width;
                }
                else
                {
                    scale_bg = (rate_screen_design * rate_design_width + rate_screen_design) / 2f;
                }
                float bgWidth = design_width * scale_bg;
                // The height follows the cell prefab's aspect ratio, so square cells give a square
                // board.
                float bgHeight = bgWidth * relative;
                rect.sizeDelta = new Vector2(bgWidth, bgHeight);
                Vector3[] corners = new Vector3[4];
                // GetWorldCorners returns bottom-left, top-left, top-right and bottom-right, so
                // corner1 is the top-left and corner3 the bottom-right.
                rect.GetWorldCorners(corners);
                Vector3 corner1 = corners[1];
                Vector3 corner3 = corners[3];
                float width = Mathf.Abs(corner3.x - corner1.x);
                float height = Mathf.Abs(corner1.y - corner3.y);
                squareRect = new Rect(corner1.x, corner1.y, width, height);
            }
            Rect bgRect = bg.GetComponent<RectTransform>().rect;
            float bgWidthInPixel = bgRect.width / num_pixel;
            float rectWidthPixel = rect_size.x / num_pixel;
            float bgPaddingInPixel = bgPadding;
            float width_rect = (bgWidthInPixel - bgPaddingInPixel * 2f) / cellSize;
            // itemScale compares one cell's share of the padded background width with the prefab
            // width, both divided by num_pixel.
            itemScale = width_rect / rectWidthPixel;
            // Example: squareRect width 9, bgPadding 0.3 and cellSize 7 give itemScaleWidth (9 -
            // 0.6) / 7 = 1.2, lineLockLimit 0.6 for square cells, and a first centre 0.9 right of
            // the left edge.
            itemScaleWidth = (squareRect.width - bgPadding * 2f) / cellSize;
            itemScaleHeight = itemScaleWidth * relative;
            lineLockLimit = Mathf.Min(itemScaleWidth, itemScaleHeight) / 2.0f;
            float left = squareRect.x + itemScaleWidth / 2.0f + bgPadding;
            float top = squareRect.y - itemScaleHeight / 2.0f - bgPadding;
            InitPosition(left, top, itemScaleWidth, itemScaleHeight);
            SetLineWidth(itemScaleWidth * touchLinePercent);
            // With 1.2-wide cells this gives 0.3, so a press more than 0.3 from the centre on
            // either axis may snap.
            mSuckDistance = (itemScaleWidth - 0.6f) / 2.0f;
        }

        private void OnDrawGizmos()
        {
            // Editor aid: outlines squareRect in green and marks each cell centre once the
            // positions exist.
            float left = squareRect.x;
            float top = squareRect.y;
            float right = left + squareRect.width;
            float bottom = top - squareRect.height;
            Vector3 topLeft = new Vector3(left, top, 0);
            Vector3 topRight = new Vector3(right, top, 0);
            Vector3 bottomRight = new Vector3(right, bottom, 0);
            Vector3 buttomLeft = new Vector3(left, bottom, 0);
            Gizmos.color = Color.green;
            Gizmos.DrawLine(topLeft, topRight);
            Gizmos.DrawLine(topRight, bottomRight);
            Gizmos.DrawLine(bottomRight, buttomLeft);
            Gizmos.DrawLine(buttomLeft, topLeft);
            if (itemPositionArray != null)
            {
                for (int i = 0; i < cellSize; i++)
                {
                    for (int j = 0; j < cellSize; j++)
                    {
                        Gizmos.DrawIcon(itemPositionArray[i, j], "0");
                    }
                }
            }
        }

        //初始化棋盘格子的位置信息
        private void InitPosition(float left, float top, float itemWidth, float itemHeight)
        {
            // Reallocates all three grid arrays, so cell objects still held by the old
            // itemObjArray stop being tracked; SetCellSize clears them first. Cell (i, j) sits i
            // widths right of left and j heights below top.
            itemPositionArray = new Vector3[cellSize, cellSize];
            itemValueArray = new int[cellSize, cellSize];
            itemObjArray = new GameObject[cellSize, cellSize];
            for (int i = 0; i < cellSize; i++)
            {
                for (int j = 0; j < cellSize; j++)
                {
                    float x = left + i * itemWidth;
                    float y = top - j * itemHeight;
                    itemPositionArray[i, j] = new Vector3(x, y, 0);
                }
            }
        }

        private void SetLineWidth(float lineWidth)
        {
            // Sets the drag line's width; it is called only after the cell width is known.
            lineRender.widthMultiplier = lineWidth;
            lineRender.startWidth = lineWidth;
            lineRender.endWidth = lineWidth;
        }

        //添加棋盘格子物体
        private GameObject AddItem(Vector3 position)
        {
            // Creates a cell at a world position under numberPanel with the board scale, without
            // recording it in the grid arrays.
            GameObject item = Instantiate(itemPrefab, position, Quaternion.identity);
            item.transform.SetParent(numberPanel.transform);
            item.transform.localScale = new Vector3(itemScale, itemScale, itemScale);
            return item;
        }

        /// <summary>
        /// Places a number at the centre of cell [row, column], with row used as the x index, and
        /// marks the cell occupied for HasItem and the searches.
        /// </summary>
        protected GameObject AddItem(int row, int column)
        {
            Vector3 position = itemPositionArray[row, column];
            itemObjArray[row, column] = AddItem(position);
            itemValueArray[row, column] = 1;
            return itemObjArray[row, column];
        }

        protected void ClearItems()
        {
            // Destroys every cell object and zeroes the values, then removes all lines and unlocks
            // every cell; the arrays keep their size.
            for (int i = 0; i < cellSize; i++)
            {
                for (int j = 0; j < cellSize; j++)
                {
                    Destroy(itemObjArray[i, j]);
                    itemValueArray[i, j] = 0;
                }
            }
            ClearLines();//清除所有画的线
            lockPoints.Clear();
        }

        protected void ClearLines()
        {
            // Destroys each line object and empties both maps, which also resets every direction
            // count read by HasLine.
            var itemList = pointLineDict.Values;
            foreach (var lineList in itemList)
            {
                for (int i = 0; i < lineList.Count; i++)
                {
                    Destroy(lineList[i]);
                }
            }
            pointLineDict.Clear();
            numberValueDict.Clear();
        }

        public void SetCellSize(int size)
        {
            // ClearItems must run before the resize, because it walks the arrays with the current
            // cellSize; CalculateSize then allocates new arrays. For the same size this only
            // clears the board.
            ClearItems();
            if (cellSize != size)
            {
                this.cellSize = size;
                this.CalculateSize();
            }
        }

        //检测棋盘的探测点是否点击到了位置的格子，如果有返回对应的坐标点，并返回true，如果没有返回false和null
        //position：点击的位置
        //point：点击的位置对应的格子的坐标点
        protected bool TouchPointInRect(Vector3 position, out Point point)
        {
            // Floors the offset from the top-left corner in cell units; e.g. squareRect.x -4.5,
            // cell width 1.2 and x -2.0 give column floor(2.5 / 1.2) = 2. Positions above or left
            // of the rect give negative indices and fail the range test.
            int x = Mathf.FloorToInt((position.x - squareRect.x) / itemScaleWidth);
            int y = Mathf.FloorToInt((squareRect.y - position.y) / itemScaleHeight);
            if (IsPointInArray(x, y))
            {
                point = new Point(x, y);
                return true;
            }
            point = null;
            return false;
        }

        private bool IsPointInArray(int x, int y)
        {
            return x >= 0 && x < cellSize && y >= 0 && y < cellSize;
        }

        protected Point FindPoint(int x, int y, Direction direction)
        {
            // Searches with the default step of 2.
            switch (direction)
            {
                case Direction.Left:
                    return FindLeftPoint(x, y);
                case Direction.Right:
                    return FindRightPoint(x, y);
                case Direction.Top:
                    return FindTopPoint(x, y);
                case Direction.Bottom:
                    return FindBottomPoint(x, y);
            }
            return null;
        }

        //从当前点向左寻找，找到x-offset为0为止，返回第一个不为空的位置
        protected Point FindLeftPoint(int x, int y, int offset = 2)
        {
            // Checks x - offset, x - 2·offset and so on down to 0, and returns the first occupied
            // cell. With the default step of 2 only columns of the same parity are seen; e.g. from
            // x 5 it checks 3 and then 1, never 4.
            for (int i = x - offset; i >= 0; i -= offset)
            {
                if (HasItem(i, y))
                {
                    Point point = new Point(i, y);
                    return point;
                }
            }
            return null;
        }

        //从当前点向上寻找，找到y-offset为0为止，返回第一个不为空的位置
        protected Point FindTopPoint(int x, int y, int offset = 2)
        {
            // Same stepping as FindLeftPoint, moving up through the rows towards row 0.
            for (int j = y - offset; j >= 0; j -= offset)
            {
                if (HasItem(x, j))
                {
                    Point point = new Point(x, j);
                    return point;
                }
            }
            return null;
        }

        //从当前点向右寻找，找到棋盘边界为止，返回第一个不为空的位置
        protected Point FindRightPoint(int x, int y, int offset = 2)
        {
            // Same stepping as FindLeftPoint, moving right up to the last column.
            for (int i = x + offset; i < cellSize; i += offset)
            {
                if (HasItem(i, y))
                {
                    Point point = new Point(i, y);
                    return point;
                }
            }
            return null;
        }

        //从当前点向下寻找，找到棋盘边界为止，返回第一个不为空的位置
        protected Point FindBottomPoint(int x, int y, int offset = 2)
        {
            // Same stepping as FindLeftPoint, moving down to the last row.
            for (int j = y + offset; j < cellSize; j += offset)
            {
                if (HasItem(x, j))
                {
                    Point point = new Point(x, j);
                    return point;
                }
            }
            return null;
        }

        protected bool HasItem(int x, int y)
        {
            // Occupancy comes from itemObjArray; the indices must be on the board.
            return itemObjArray[x, y] != null;
        }

        private void HideTouchLine()
        {
            // Collapses the drag line onto the start centre while keeping it visible and the drag
            // active.
            Vector3 pos = itemPositionArray[touchPoint.x, touchPoint.y];
            lineRender.SetPosition(1, pos);
        }

        private void DisableTouchLine()
        {
            // Ends the drag: the line is hidden and the mode becomes None, so movement is ignored
            // until the next press.
            lineRender.enabled = false;
            touchMode = TouchMode.None;
        }

        private void AddLine(Point startPoint, Point endPoint, Color color)
        {
            // The key order matters, so callers pass points already ordered by ReorderPoint or a
            // pre-ordered Vector4.
            Vector4 startEndPoint = new Vector4(startPoint.x, startPoint.y, endPoint.x, endPoint.y);
            List<GameObject> lines;
            if (pointLineDict.TryGetValue(startEndPoint, out lines))
            {
                // A third add on a pair removes both existing lines, subject to CanLineBeDeleted,
                // so repeated drags cycle a pair through one line, two lines and no lines.
                if (lines.Count >= 2)
                {
                    LogUtil.Log("No more lines");
                    DeleteLineSafety(startPoint, endPoint); //删除所有线
                    DeleteLineSafety(startPoint, endPoint);
                    return;
                }
            }
            else
            {
                // A new pair gets a list sized for its two possible lines.
                lines = new List<GameObject>(2);
                pointLineDict.Add(startEndPoint, lines);
            }
            GameObject lineObj = Instantiate(linePrefab);
            lineObj.transform.SetParent(linePanel.transform);
            lineObj.transform.localScale = Vector3.one;
            lineObj.transform.position = Vector3.zero;
            Vector3[] positions = new Vector3[2];
            positions[0] = itemPositionArray[startPoint.x, startPoint.y];
            positions[1] = itemPositionArray[endPoint.x, endPoint.y];
            LineItem lineItem = lineObj.GetComponent<LineItem>();
            lineItem.SetLineWidth(itemScaleWidth * numberLinePercent);
            lineItem.SetPositions(positions, color);
            lines.Add(lineObj);
            int dx = startPoint.x - endPoint.x;
            // When a pair holds two lines they are pushed apart: a vertical pair sideways, a
            // horizontal pair up and down.
            if (lines.Count == 2)
            {
                if (dx == 0)
                {
                    LineItem.AdjustLinePosition(lines[0], Direction.Left); //调整第0条线的位置偏移
                    LineItem.AdjustLinePosition(lines[1], Direction.Right); //调整第1条线的位置偏移
                }
                else
                {
                    LineItem.AdjustLinePosition(lines[0], Direction.Top);
                    LineItem.AdjustLinePosition(lines[1], Direction.Bottom);
                }
            }
            // Counts are raised at both ends: the first point (upper or left) gets Bottom or
            // Right, and the second gets Top or Left.
            if (dx == 0)
            {
                OnLineAdded(startPoint, Direction.Bottom);
                OnLineAdded(endPoint, Direction.Top);
            }
            else
            {
                OnLineAdded(startPoint, Direction.Right);
                OnLineAdded(endPoint, Direction.Left);
            }

        }

        protected void AddLineSafety(Point startPoint, Point endPoint, Color color)
        {
            // Ordering first makes the same two cells map to one dictionary key, whichever way the
            // drag went.
            Point firstPoint, secondPoint;
            ReorderPoint(startPoint, endPoint, out firstPoint, out secondPoint);
            AddLine(firstPoint, secondPoint, color);
        }

        protected void AddLineSafety(Vector4 position, Color color)
        {
            // The components are used as given, with no reordering, so the caller must supply them
            // in ReorderPoint order or the line is filed under a second key.
            Point startPoint = new Point((int)position.x, (int)position.y);
            Point endPoint = new Point((int)position.z, (int)position.w);
            AddLine(startPoint, endPoint, color);
        }

        private void SetLineColor(Point startPoint, Point endPoint, Color color)
        {
            // Recolours only the first line of the pair; a missing or empty entry is ignored.
            Vector4 startEndPoint = new Vector4(startPoint.x, startPoint.y, endPoint.x, endPoint.y);
            List<GameObject> lines;
            if (pointLineDict.TryGetValue(startEndPoint, out lines))
            {
                if (lines.Count < 1) return;
                GameUtils.ChangeLineColor(lines[0], color);
            }
        }

        protected void ChangeLineColor(Point startPoint, Point endPoint, Color color)
        {
            Point firstPoint, secondPoint;
            ReorderPoint(startPoint, endPoint, out firstPoint, out secondPoint);
            SetLineColor(firstPoint, secondPoint, color);
        }

        public void AddLineSafety(Point startPoint, Point endPoint)
        {
            // The drag uses this overload, so drawn lines get lineNormalColor.
            AddLineSafety(startPoint, endPoint, lineNormalColor);
        }

        //删除连线，如果有返回true,没有返回false
        private bool DeleteLine(Point startPoint, Point endPoint)
        {
            // Removes at most one line of the pair, asking CanLineBeDeleted first. With two lines
            // it deletes the first deletable one and moves the survivor back to the cell centres,
            // undoing the side offset from AddLine. It returns false when the pair has no entry,
            // no lines or no deletable line, and an emptied list stays in the map.
            Vector4 startEndPoint = new Vector4(startPoint.x, startPoint.y, endPoint.x, endPoint.y);
            List<GameObject> lines;
            if (pointLineDict.TryGetValue(startEndPoint, out lines))
            {
                if (lines.Count <= 0) return false;
                if (lines.Count == 2)
                {
                    if (CanLineBeDeleted(lines[0]))
                    {
                        Vector3[] positions = new Vector3[2];
                        positions[0] = itemPositionArray[startPoint.x, startPoint.y];
                        positions[1] = itemPositionArray[endPoint.x, endPoint.y];
                        LineItem.SetPositions(lines[1], positions);
                        Destroy(lines[0]);
                        lines.RemoveAt(0);
                        return true;
                    }
                    else if (CanLineBeDeleted(lines[1]))
                    {
                        Vector3[] positions = new Vector3[2];
                        positions[0] = itemPositionArray[startPoint.x, startPoint.y];
                        positions[1] = itemPositionArray[endPoint.x, endPoint.y];
                        LineItem.SetPositions(lines[0], positions);
                        Destroy(lines[1]);
                        lines.RemoveAt(1);
                        return true;
                    }
                }
                else
                {
                    if (CanLineBeDeleted(lines[0]))
                    {
                        Destroy(lines[0]);
                        lines.RemoveAt(0);
                        return true;
                    }
                }
            }
            return false;
        }

        protected void DeleteLineSafety(Point startPoint, Point endPoint)
        {
            Point firstPoint, secondPoint;
            ReorderPoint(startPoint, endPoint, out firstPoint, out secondPoint);
            // Counts are lowered only when a line was actually removed; points that share neither
            // a row nor a column remove nothing.
            int dx = firstPoint.x - secondPoint.x;
            int dy = firstPoint.y - secondPoint.y;
            if (dx == 0)
            {
                if (DeleteLine(firstPoint, secondPoint))
                {
                    OnLineDeleted(firstPoint, Direction.Bottom);
                    OnLineDeleted(secondPoint, Direction.Top);
                }
            }
            else if (dy == 0)
            {
                if (DeleteLine(firstPoint, secondPoint))
                {
                    OnLineDeleted(firstPoint, Direction.Right);
                    OnLineDeleted(secondPoint, Direction.Left);
                }
            }
        }

        protected void DeleteLineSafety(Point point)
        {
            // Finds the line crossing an empty cell. The row is tried first: the nearest number to
            // the left with a Right line is paired with the nearest number to the right. Otherwise
            // the column is tried. Each pair comes out already left-right or top-bottom, matching
            // the key written by AddLine.
            Point leftPoint = FindLeftPoint(point.x, point.y, 1);
            if (leftPoint != null && HasLine(leftPoint, Direction.Right))
            {
                Point rightPoint = FindRightPoint(point.x, point.y, 1);
                if (rightPoint != null)
                {
                    bool result = DeleteLine(leftPoint, rightPoint);
                    if (result)
                    {
                        OnLineDeleted(leftPoint, Direction.Right);
                        OnLineDeleted(rightPoint, Direction.Left);
                    }
                }
            }
            else
            {
                Point topPoint = FindTopPoint(point.x, point.y, 1);
                if (topPoint != null && HasLine(topPoint, Direction.Bottom))
                {
                    Point bottomPoint = FindBottomPoint(point.x, point.y, 1);
                    if (bottomPoint != null)
                    {
                        bool result = DeleteLine(topPoint, bottomPoint);
                        if (result)
                        {
                            OnLineDeleted(topPoint, Direction.Bottom);
                            OnLineDeleted(bottomPoint, Direction.Top);
                        }
                    }
                }
            }
        }

        protected virtual void OnLineAdded(Point point, Direction direction)
        {
            // Virtual so levels can react; an override that skips the base leaves HasLine unaware
            // of the new line.
            NumberValue value;
            if (numberValueDict.ContainsKey(point))
            {
                value = numberValueDict[point];
            }
            else
            {
                value = new NumberValue();
                numberValueDict.Add(point, value);
            }
            value.IncreaseValue(direction);
        }

        protected virtual void OnLineDeleted(Point point, Direction direction)
        {
            NumberValue value;
            // A delete also creates an entry if the cell had none, so numberValueDict can grow
            // here.
            if (numberValueDict.ContainsKey(point))
            {
                value = numberValueDict[point];
            }
            else
            {
                value = new NumberValue();
                numberValueDict.Add(point, value);
            }
            value.DecreaseValue(direction);
        }

        //检查数字是否交叉,注意类似下图中不算交叉：
        //5 0 5  
        //0 0 0
        //5 0 5    
        //（事实上类似此种数字盘是无解的）
        protected bool CheckLineCrossed(int x, int y)
        {
            // True when the line from (x, y) to its nearest same-parity number on the right is
            // cut. For each same-parity column between them, the test looks for the nearest number
            // above row y with a Bottom line whose next number below has a Top line.
            Point rightPoint = FindRightPoint(x, y);
            if (rightPoint != null && HasLine(rightPoint, Direction.Left))
            {
                for (int i = x + 2; i < rightPoint.x; i += 2)
                {
                    Point topPoint = FindTopPoint(i, y);
                    if (topPoint != null && HasLine(topPoint, Direction.Bottom))
                    {
                        Point bottomPoint = FindBottomPoint(topPoint.x, topPoint.y);
                        if (bottomPoint != null && HasLine(bottomPoint, Direction.Top))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        protected void ReorderPoint(Point point, Point other, out Point first, out Point second)
        {
            // Puts the upper or left point first and returns copies; e.g. (3, 5) and (3, 1) give
            // first (3, 1) and second (3, 5). Pairs that share neither a row nor a column, and
            // equal points, keep their order.
            int dx = point.x - other.x;
            int dy = point.y - other.y;
            if (dx == 0)
            {
                if (dy > 0)
                {
                    first = new Point(other);
                    second = new Point(point);
                    return;
                }
            }
            else if (dy == 0)
            {
                if (dx > 0)
                {
                    first = new Point(other);
                    second = new Point(point);
                    return;
                }
            }
            first = new Point(point);
            second = new Point(other);
        }

        protected bool CheckPointLineCrossed(Point point, Point other)
        {
            // Dispatches by shared column or row; points that share neither are never reported as
            // crossed.
            int dx = point.x - other.x;
            int dy = point.y - other.y;
            if (dx == 0)
            {
                return CheckVerticalLineCrossed(point, other);
            }
            else if (dy == 0)
            {
                return CheckHorizontalLineCrossed(point, other);
            }
            return false;
        }

        //检查水平方向的点是否有线交叉
        private bool CheckHorizontalLineCrossed(Point point, Point other)
        {
            // Same test as CheckLineCrossed, but between two given points on one row, accepted in
            // either order.
            Point left, right;
            int dx = point.x - other.x;
            if (dx > 0)
            {
                left = other;
                right = point;
            }
            else
            {
                left = point;
                right = other;
            }
            for (int i = left.x + 2; i < right.x; i += 2)
            {
                Point topPoint = FindTopPoint(i, left.y);
                if (topPoint != null && HasLine(topPoint, Direction.Bottom))
                {
                    Point bottomPoint = FindBottomPoint(topPoint.x, topPoint.y);
                    if (bottomPoint != null && HasLine(bottomPoint, Direction.Top))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //检查垂直方向的点是否有线交叉
        private bool CheckVerticalLineCrossed(Point point, Point other)
        {
            // Transposed test: for each same-parity row between the points, a number left of the
            // column with a Right line, whose next number to the right has a Left line, counts as
            // a crossing. The locals topPoint and bottomPoint hold the left and right ends.
            Point top, bottom;
            int dy = point.y - other.y;
            if (dy > 0)
            {
                top = other;
                bottom = point;
            }
            else
            {
                top = point;
                bottom = other;
            }
            for (int i = top.y + 2; i < bottom.y; i += 2)
            {
                Point topPoint = FindLeftPoint(top.x, i);
                if (topPoint != null && HasLine(topPoint, Direction.Right))
                {
                    Point bottomPoint = FindRightPoint(topPoint.x, topPoint.y);
                    if (bottomPoint != null && HasLine(bottomPoint, Direction.Left))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //检查点是否有间隔连接，如果未连接返回true,已连接返回false
        private bool CheckPointJump(Point point, Point other)
        {
            // True when other is not the nearest same-parity number from point towards it, so the
            // line would skip over a number. Two cells apart is always direct. Example: point (1,
            // 6), other (1, 2) and a number at (1, 4): FindTopPoint from (1, 6) returns (1, 4),
            // which is not other, so the result is true.
            int dx = point.x - other.x;
            int dy = point.y - other.y;
            if (dx == 0)
            {
                if (Mathf.Abs(dy) == 2)
                {
                    return false;
                }
                if (dy > 0)
                {
                    Point topPoint = FindTopPoint(point.x, point.y);
                    return !other.Equals(topPoint);
                }
                else
                {
                    Point bottomPoint = FindBottomPoint(point.x, point.y);
                    return !other.Equals(bottomPoint);
                }
            }
            else if (dy == 0)
            {
                if (Mathf.Abs(dx) == 2)
                {
                    return false;
                }
                if (dx > 0)
                {
                    Point leftPoint = FindLeftPoint(point.x, point.y);
                    return !other.Equals(leftPoint);
                }
                else
                {
                    Point rightPoint = FindRightPoint(point.x, point.y);
                    return !other.Equals(rightPoint);
                }
            }
            return false;
        }

        protected bool HasLine(Point point, Direction direction)
        {
            // False when the cell has no entry; otherwise tells whether its count for that
            // direction is non-zero.
            if (numberValueDict.ContainsKey(point))
            {
                NumberValue value = numberValueDict[point];
                return value.GetValue(direction) != 0;
            }
            return false;
        }

        protected bool CheckAllNumberLinked()
        {
            // Solved test: the map must hold as many cells as there are numbers, and a walk along
            // drawn lines from the first number (lowest x, then lowest y) must reach as many cells
            // as the map holds. A number whose lines were all removed keeps its entry but is not
            // reached, so the test fails.
            List<Point> allPoints = new List<Point>();
            for (int i = 0; i < cellSize; i++)
            {
                for (int j = 0; j < cellSize; j++)
                {
                    if (HasItem(i, j))
                    {
                        allPoints.Add(new Point(i, j));
                    }
                }
            }
            if (allPoints.Count != numberValueDict.Count)
            {
                return false;
            }
            Point point = allPoints[0];
            HashSet<Point> linkPoints = new HashSet<Point>();
            linkPoints.Add(point);
            FindLinkPoint(point, ref linkPoints);
            if (linkPoints.Count != numberValueDict.Count)
            {
                return false;
            }
            return true;
        }

        private void FindLinkPoint(Point point, ref HashSet<Point> linkPoints)
        {
            // Depth-first walk: from each reached cell it follows every direction in which that
            // cell has a line to the nearest same-parity number that way. Each new cell is added
            // once before the walk recurses, so the recursion can go as deep as the number of
            // linked cells.
            Point leftPoint = FindLeftPoint(point.x, point.y, 2);
            if (leftPoint != null && HasLine(point, Direction.Left) && !linkPoints.Contains(leftPoint))
            {
                linkPoints.Add(leftPoint);
                FindLinkPoint(leftPoint, ref linkPoints);
            }
            Point topPoint = FindTopPoint(point.x, point.y, 2);
            if (topPoint != null && HasLine(point, Direction.Top) && !linkPoints.Contains(topPoint))
            {
                linkPoints.Add(topPoint);
                FindLinkPoint(topPoint, ref linkPoints);
            }
            Point rightPoint = FindRightPoint(point.x, point.y);
            if (rightPoint != null && HasLine(point, Direction.Right) && !linkPoints.Contains(rightPoint))
            {
                linkPoints.Add(rightPoint);
                FindLinkPoint(rightPoint, ref linkPoints);
            }
            Point bottomPoint = FindBottomPoint(point.x, point.y);
            if (bottomPoint != null && HasLine(point, Direction.Bottom) && !linkPoints.Contains(bottomPoint))
            {
                linkPoints.Add(bottomPoint);
                FindLinkPoint(bottomPoint, ref linkPoints);
            }
        }

        //执行删除操作时调用检测是否允许删除，有些关卡的线是不允许被删除的
        protected virtual bool CanLineBeDeleted(GameObject lineObj)
        {
            // The base allows every deletion; DeleteLine asks about each line object separately.
            return true;
        }

        /// <summary>
        /// Runs on a delete click before the deletion is attempted, even when nothing ends up
        /// removed.
        /// </summary>
        protected virtual void OnLineDeletedByClick()
        {

        }

        /// <summary>
        /// Runs when a drag starts on a number, after the drag line is shown and before the
        /// reachable neighbours are computed.
        /// </summary>
        protected virtual void OnNumberTapDown()
        {

        }

        public Point IndexToPoint(int index)
        {
            // Splits a row-major index with the quotient as x; e.g. cellSize 7 and index 10 give
            // (1, 3).
            int i = index / cellSize;
            int j = index % cellSize;
            return new Point(i, j);
        }

        public Vector3 PointPosition(Point point)
        {
            // World centre of a cell; the point must be on the board.
            return itemPositionArray[point.x, point.y];
        }

        public void AddLockPoint(Point point)
        {
            // Locked cells refuse drag starts and drag moves; the set relies on Point equality.
            lockPoints.Add(point);
        }

        public void RemoveLockPoint(Point point)
        {
            lockPoints.Remove(point);
        }

        protected bool IsPointLocked(Point point)
        {
            return lockPoints.Contains(point);
        }

        public void ClearLockPoints()
        {
            // Unlocks every cell without touching lines or numbers.
            lockPoints.Clear();
        }
    }
}
