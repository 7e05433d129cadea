/*
 * Runs a sliding-tile board on a square grid. It sizes the board from the screen and the item
 * sprite, and keeps three parallel cellSize-by-cellSize arrays holding world centres, tile objects
 * and tile values. A press and drag becomes a one-cell move of a tile into an adjacent empty cell.
 * Update maps the pointer to a cell with TouchPointInRect, moves a press on an empty cell to a
 * neighbour with FindAroundSuckPoint, and while the button is held calls TrySwapItems, which hands
 * the move to SwapPointValue. gameState gates input: a move sets Animing, and only the tween's
 * completion callback restores Started. The arrays exist only after CaclulateSize has run.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace UnrollBall
{
    /// <summary>
    /// Cells are addressed as Point(x, y), with x the column counted rightwards and y the row
    /// counted downwards from the top-left cell.
    /// </summary>
    public abstract class UnrollBallBaseGame : MonoBehaviour
    {
        public GameObject squareBg;
        public GameObject itemPrefab;
        public GameObject itemHelprPrefab;
        //方型背景
        public float squarePercentOfScreen;
        public float squarePadding;
        public float itemMargin;
        public int cellSize;
        /// <summary>
        /// Board area in world units, where x is the left edge and y the top edge, so the board
        /// extends down to y minus height. It stays Rect.zero until the first CaclulateSize call
        /// and is not recomputed after that.
        /// </summary>
        Rect squareRect;
        //物品
        protected float itemScale;
        protected float itemWidth;
        protected float itemHeight;
        /// <summary>
        /// World centre of each cell, indexed [column, row] and filled by InitItemPosition.
        /// </summary>
        protected Vector3[,] itemPositionArray;
        protected Point startPoint;
        protected Point endPoint;
        /// <summary>
        /// itemObjectArray holds the tile object in each cell and itemValueArray its value, with 0
        /// meaning empty. HasItem reads the first array, HasValue the second, and SwapPointValue
        /// moves both together.
        /// </summary>
        protected GameObject[,] itemObjectArray;
        protected int[,] itemValueArray;

        /// <summary>
        /// Locks from level data. invisibleLockPoints holds the guide's separate locks, and
        /// IsItemLocked treats a point in either set as locked. Lookups rely on Point's Equals and
        /// GetHashCode, because callers pass new Point instances.
        /// </summary>
        protected HashSet<Point> lockPoints = new HashSet<Point>();
        HashSet<Point> invisibleLockPoints = new HashSet<Point>();
        /// <summary>
        /// Minimum drag distance in world units on either axis before TrySwapItems picks a
        /// direction.
        /// </summary>
        protected float itemMoveLimit = 0.25f;

        //触屏事件
        Point touchStartPoint;
        protected GameState gameState;
        bool isTouchingBall;
        Vector2 touchStartPotision;
        /// <summary>
        /// A press on an empty cell stays on that cell if it is within this distance of the centre
        /// on both axes. CaclulateSize recomputes it from the item width.
        /// </summary>
        float itemSuckDistance = 0.5f;

        protected virtual void Awake()
        {
            var obj = Instantiate(itemHelprPrefab);
        }

        protected virtual void Start()
        {
            gameState = GameState.Started;
        }

        protected virtual void Update()
        {
            // Presses over UI elements or an active IMGUI control are not treated as board input.
            if (EventSystem.current.IsPointerOverGameObject() || GUIUtility.hotControl != 0)
            {
                return;
            }

            // Input is ignored while a tile is animating or after the level has ended.
            if (gameState != GameState.Started)
            {
                return;
            }

            if (Input.GetMouseButtonDown(0))
            {
                // Clears any drag left from an earlier press before starting a new one.
                EndTouchEvent();
                Vector3 ptWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Point point;
                if (TouchPointInRect(ptWorld, out point))
                {
                    // If the press is far enough from the empty cell's centre, FindAroundSuckPoint
                    // moves it to the neighbour on that side. Near the centre it stays on the
                    // empty cell, and the next check ends the press.
                    if (!HasItem(point))
                    {
                        //touch the empty square, try to find the item around
                        Point suckPoint;
                        if (FindAroundSuckPoint((Vector2)ptWorld, point, out suckPoint))
                        {
                            point = suckPoint;
                        }
                    }

                    if (!HasItem(point))
                    {
                        EndTouchEvent();
                        return;
                    }

                    // A locked tile starts no drag and reports through OnItemCanNotBeMoved, which
                    // UnrollBallGame overrides to play a sound.
                    if (IsItemLocked(point))
                    {
                        OnItemCanNotBeMoved();
                        EndTouchEvent();
                        return;
                    }

                    // Records the grab; the held-button branch measures the drag from this world
                    // position.
                    isTouchingBall = true;
                    touchStartPotision = ptWorld;
                    touchStartPoint = point;
                }
            }
            else if (Input.GetMouseButton(0))
            {
                if (!isTouchingBall)
                {
                    return;
                }

                if (touchStartPoint != null)
                {
                    Vector3 ptWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    Point point;
                    if (TouchPointInRect(ptWorld, out point))
                    {
                        // Called every frame while the button is held. TrySwapItems ends the drag
                        // once it has picked a target cell, so one press moves a tile at most one
                        // cell.
                        TrySwapItems(touchStartPoint, touchStartPotision, ptWorld);
                    }
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                EndTouchEvent();
            }
        }

        void EndTouchEvent()
        {
            isTouchingBall = false;
        }

        //根据格子数和格子宽度计算整个背景多大才合适
        protected void CaclulateSize()
        {
            // The sprite bounds give the item's aspect ratio, and cells keep it, so itemHeight
            // exceeds itemWidth for a tall sprite.
            Vector2 itemSize = itemPrefab.GetComponent<SpriteRenderer>().sprite.bounds.size;

            float itemRatio = itemSize.y / itemSize.x;

            // The board size is computed only once. Later calls with a new cellSize keep the same
            // board and only resize the cells.
            if (squareRect == Rect.zero)
            {
                float stdScreenRatio = 9f / 16f;
                float ratio = (float)Screen.width / Screen.height;

                //ratio越小，方块越小
                float p = squarePercentOfScreen;
                // On screens wider than 9:16 the board shrinks. Example: a 3:4 screen has ratio
                // 0.75, giving padding (0.75 - 0.5625) / 0.5625 = 0.333 and p = 0.667 x
                // squarePercentOfScreen. The Lerp then moves p 20% back, to 0.733 x
                // squarePercentOfScreen.
                if (stdScreenRatio < ratio)
                {
                    float padding = (ratio - stdScreenRatio) / stdScreenRatio;
                    p = (1 - padding) * squarePercentOfScreen;
                    p = Mathf.Lerp(p, squarePercentOfScreen, 0.2f);
                }

                // p never ends above squarePercentOfScreen.
                if (p >= squarePercentOfScreen)
                {
                    p = squarePercentOfScreen;
                }

                // World position of the screen's top-right corner. Its x is used as half the
                // visible width, which holds when the camera is centred on x = 0.
                Vector2 ptReal = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));
                float squareWidth = ptReal.x * p * 2;
                float squareHeight = squareWidth * itemRatio;

                // The board is centred on this object's position, with y stored as the top edge.
                float x = transform.position.x - squareWidth / 2;
                float y = transform.position.y + squareHeight / 2;

                squareRect = new Rect(x, y, squareWidth, squareHeight);

                squareBg.GetComponent<SpriteRenderer>().size = new Vector2(squareWidth, squareHeight);
            }

            // The board width, minus padding on both sides and cellSize - 1 margins, is split into
            // equal cells. Example: width 6, padding 0.2, margin 0.1 and cellSize 4 give (6 - 0.4
            // - 0.3) / 4 = 1.325.
            itemWidth = (squareRect.width - squarePadding * 2 - itemMargin * (cellSize - 1)) / cellSize;
            itemHeight = itemWidth * itemRatio;
            // This scale makes one sprite exactly itemWidth wide; AddItem and the ball both use
            // it.
            itemScale = itemWidth / itemSize.x;
            // Example: itemWidth 1.6 gives a suck distance of (1.6 - 0.6) / 2 = 0.5.
            itemSuckDistance = (itemWidth - 0.6f) / 2;

            // Centre of the top-left cell; InitItemPosition steps right and down from here.
            float left = squareRect.x + itemWidth / 2 + squarePadding;
            float top = squareRect.y - itemHeight / 2 - squarePadding;

            InitItemPosition(cellSize, left, top, itemWidth, itemHeight);
        }

        void InitItemPosition(int size, float left, float top, float itemWidth, float itemHeight)
        {
            // Reallocates all three arrays and drops any tiles still referenced, which is why
            // ResetLevel clears items before resizing.
            this.itemPositionArray = new Vector3[size, size];
            this.itemObjectArray = new GameObject[size, size];
            this.itemValueArray = new int[size, size];

            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    // Each step is one cell plus one margin. Rows go down, so y is subtracted from
                    // top.
                    float x = i * (itemWidth + itemMargin);
                    float y = j * (itemHeight + itemMargin);
                    itemPositionArray[i, j] = new Vector3(left + x, top - y, 0);
                }
            }
        }

        /// <summary>
        /// Editor gizmos: the board outline in green, and the cell grid in blue once positions
        /// exist.
        /// </summary>
        void OnDrawGizmos()
        {
            DrawSquareRect();

            if (itemPositionArray != null)
            {
                Gizmos.color = Color.blue;
                float left = squareRect.x + squarePadding;
                float top = squareRect.y - squarePadding;

                float right = left + (itemWidth + itemMargin) * cellSize;
                float bottom = top - (itemHeight + itemMargin) * cellSize;

                for (int i = 0; i <= cellSize; ++i)
                {
                    //line start
                    Vector3 ptStart = new Vector3(left, top - (itemHeight + itemMargin) * i, 0);
                    Vector3 ptEnd = new Vector3(right, top - (itemHeight + itemMargin) * i, 0);
                    Gizmos.DrawLine(ptStart, ptEnd);

                    ptStart = new Vector3(left + (itemWidth + itemMargin) * i, top, 0);
                    ptEnd = new Vector3(left + (itemWidth + itemMargin) * i, bottom, 0);
                    Gizmos.DrawLine(ptStart, ptEnd);
                }
            }
        }

        void DrawSquareRect()
        {
            float x1 = squareRect.x;
            float y1 = squareRect.y;
            float x2 = x1 + squareRect.width;
            float y2 = y1 - squareRect.height;

            Vector3 pt1 = new Vector3(x1, y1, 0);
            Vector3 pt2 = new Vector3(x2, y1, 0);
            Vector3 pt3 = new Vector3(x2, y2, 0);
            Vector3 pt4 = new Vector3(x1, y2, 0);

            Gizmos.color = Color.green;
            Gizmos.DrawLine(pt1, pt2);
            Gizmos.DrawLine(pt2, pt3);
            Gizmos.DrawLine(pt3, pt4);
            Gizmos.DrawLine(pt4, pt1);
        }

        /// <summary>
        /// Removes both kinds of lock and every tile object, and zeroes all values. It walks the
        /// current cellSize, so it has to run before cellSize changes.
        /// </summary>
        public void ClearItems()
        {
            lockPoints.Clear();
            invisibleLockPoints.Clear();
            for (int i = 0; i < cellSize; i++)
            {
                for (int j = 0; j < cellSize; j++)
                {
                    Destroy(itemObjectArray[i, j]);

                    itemValueArray[i, j] = 0;
                }
            }
        }

        /// <summary>
        /// Hook for subclasses that show hint tiles; OnItemMoveStarted calls it when a move begins.
        /// </summary>
        public virtual void ClearHintItems()
        {
            //do nothing
        }

        /// <summary>
        /// Creates a tile under this board at cell scale but does not register it in the grid
        /// arrays. The Point overload below registers it and gives it value 1.
        /// </summary>
        protected GameObject AddItem(Vector3 position)
        {
            var obj = Instantiate(itemPrefab, position, Quaternion.identity);
            obj.transform.SetParent(transform);
            obj.transform.localScale = new Vector3(itemScale, itemScale, itemScale);
            return obj;
        }

        protected GameObject AddItem(Point point)
        {
            itemObjectArray[point.x, point.y] = AddItem(itemPositionArray[point.x, point.y]);
            itemValueArray[point.x, point.y] = 1;
            return itemObjectArray[point.x, point.y];
        }

        /// <summary>
        /// Indices are column-major. With cellSize 4, index 9 gives (9 / 4, 9 % 4) = (2, 1), and
        /// PointToIndex maps it back to 2 x 4 + 1 = 9.
        /// </summary>
        public Point IndexToPoint(int index)
        {
            int x = index / cellSize;
            int y = index % cellSize;
            return new Point(x, y);
        }

        public int PointToIndex(Point point)
        {
            return point.x * cellSize + point.y;
        }

        public Vector3 PointPosition(Point point)
        {
            return itemPositionArray[point.x, point.y];
        }

        public Vector3 PointPosition(int x, int y)
        {
            return itemPositionArray[x, y];
        }

        /// <summary>
        /// Maps a world position to a cell by dividing its offset from the board's top-left corner
        /// (padding included) by the cell pitch. Example: rect x -3, pitch 1.425 and position x
        /// -0.5 give floor(2.5 / 1.425) = column 1. Outside the grid it returns false with a null
        /// point.
        /// </summary>
        protected bool TouchPointInRect(Vector3 position, out Point point)
        {
            int x = Mathf.FloorToInt((position.x - squareRect.x) / (itemWidth + itemMargin));
            int y = Mathf.FloorToInt((squareRect.y - position.y) / (itemHeight + itemMargin));

            if (IsPointInArray(x, y))
            {
                point = new Point(x, y);
                return true;
            }

            point = null;
            return false;
        }

        protected bool IsPointInArray(int x, int y)
        {
            if ((x >= 0) && (x < cellSize) && (y >= 0) && (y < cellSize))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the press with the cell centre. If the press is at least itemSuckDistance away
        /// on either axis, it steps one cell towards the press along the axis with the larger
        /// offset. A positive y offset means the press is below the centre, which is the next row
        /// down, hence y++. Returns false if that neighbour is off the grid.
        /// </summary>
        bool FindAroundSuckPoint(Vector2 position, Point point, out Point aroundPoint)
        {
            Vector2 itemPosition = PointPosition(point);
            float x = itemPosition.x - position.x;
            float y = itemPosition.y - position.y;

            float absX = Mathf.Abs(x);
            float absY = Mathf.Abs(y);
            if ((absX < itemSuckDistance) && (absY < itemSuckDistance))
            {
                aroundPoint = null;
                return false;
            }

            aroundPoint = new Point(point);
            if (absX >= absY)
            {
                if (x > 0)
                {
                    aroundPoint.x--;
                }
                else
                {
                    aroundPoint.x++;
                }
            }
            else
            {
                if (y > 0)
                {
                    aroundPoint.y++;
                }
                else
                {
                    aroundPoint.y--;
                }
            }

            if (IsPointInArray(aroundPoint.x, aroundPoint.y))
            {
                return true;
            }
            aroundPoint = null;
            return false;
        }

        /// <summary>
        /// Direction comes from the larger axis of startPosition minus endPosition. A positive
        /// deltaX is a leftward drag to column x - 1, and a positive deltaY is a downward drag to
        /// row y + 1. Drags shorter than itemMoveLimit on both axes wait for a later frame.
        /// </summary>
        void TrySwapItems(Point startPoint, Vector2 startPosition, Vector2 endPosition)
        {
            Point endPoint = new Point(startPoint);
            float deltaX = startPosition.x - endPosition.x;
            float deltaY = startPosition.y - endPosition.y;

            float absX = Mathf.Abs(deltaX);
            float absY = Mathf.Abs(deltaY);

            if ((absX < itemMoveLimit) && (absY < itemMoveLimit))
            {
                return;
            }

            //判断哪个点要移动
            if (absX >= absY)
            {
                if (deltaX > 0)
                {
                    //--x
                    endPoint.x--;
                }
                else
                {
                    //++x
                    endPoint.x++;
                }
            }
            else
            {
                if (deltaY > 0)
                {
                    //++y
                    endPoint.y++;
                }
                else
                {
                    //--y
                    endPoint.y--;
                }
            }

            if (!IsPointInArray(endPoint.x, endPoint.y))
            {
                return;
            }

            // Once a target inside the grid is chosen the drag ends, even if the move is then
            // refused because the target is locked or occupied.
            EndTouchEvent();

            int dx = startPoint.x - endPoint.x;
            int dy = startPoint.y - endPoint.y;

            if ((dx != 0) && (dy != 0))
            {
                //斜着拖动已经做了补全，所以不能换位置
                return;
            }

            //检查目的地有没有球或有没有又锁
            if (IsItemLocked(endPoint) || HasValue(endPoint))
            {
                return;
            }

            // Moves the dragged tile into the empty target over 0.1 seconds.
            SwapPointValue(endPoint, startPoint, 0.1f);
        }

        /// <summary>
        /// Swaps the two cells' values and tweens the tile from other into emptyPoint. The object
        /// array is updated at once, before the tween finishes. Setting Animing makes Update ignore
        /// input until OnItemMoveEnded runs at the tween's completion.
        /// </summary>
        protected void SwapPointValue(Point emptyPoint, Point other, float duration)
        {
            gameState = GameState.Animing;

            var tmpValue = itemValueArray[emptyPoint.x, emptyPoint.y];
            itemValueArray[emptyPoint.x, emptyPoint.y] = itemValueArray[other.x, other.y];
            itemValueArray[other.x, other.y] = tmpValue;

            Vector3 position = itemPositionArray[emptyPoint.x, emptyPoint.y];
            GameObject obj = itemObjectArray[other.x, other.y];

            MoveItemToPosition(obj, position, duration);

            itemObjectArray[other.x, other.y] = null;
            itemObjectArray[emptyPoint.x, emptyPoint.y] = obj;
        }

        void MoveItemToPosition(GameObject obj, Vector3 position, float duration)
        {
            if (obj != null)
            {
                // The tween's callbacks drive the move: hints are cleared when it starts, and the
                // game state is restored when it finishes.
                obj.transform.DOMove(position, duration, false)
                    .OnStart(() => { OnItemMoveStarted(); })
                    .OnComplete(() => { OnItemMoveEnded(); });
            }
        }

        protected virtual void OnItemMoveStarted()
        {
            ClearHintItems();
        }

        /// <summary>
        /// UnrollBallGame calls this base first, so a success check run afterwards can set Ended
        /// without it being overwritten.
        /// </summary>
        protected virtual void OnItemMoveEnded()
        {
            gameState = GameState.Started;
        }

        protected virtual void OnItemCanNotBeMoved()
        {
            LogUtil.Log("Item can not be moved");
        }

        protected bool IsItemLocked(Point point)
        {
            return lockPoints.Contains(point) || invisibleLockPoints.Contains(point);
        }

        /// <summary>
        /// Adds every cell to the invisible set, blocking all grabs until cells are removed with
        /// RemoveInvisibleLockPoint or the set is cleared.
        /// </summary>
        public void LockAllPoints()
        {
            for (int i = 0; i < cellSize; i++)
            {
                for (int j = 0; j < cellSize; j++)
                {
                    invisibleLockPoints.Add(new Point(i, j));
                }
            }
        }

        public void RemoveInvisibleLockPoint(Point point)
        {
            invisibleLockPoints.Remove(point);
        }

        /// <summary>
        /// Clears only the invisible guide locks; level locks in lockPoints stay.
        /// </summary>
        public void ClearLockPoints()
        {
            invisibleLockPoints.Clear();
        }

        /// <summary>
        /// True when a tile object occupies the cell. Hint objects are not stored in
        /// itemObjectArray, so they do not count.
        /// </summary>
        public bool HasItem(Point point)
        {
            return itemObjectArray[point.x, point.y] != null;
        }

        public bool HasValue(Point point)
        {
            return itemValueArray[point.x, point.y] != 0;
        }
    }
}
