/*
 * Builds and runs a coloring board. Start sizes a background from the screen and shifts it by
 * gravity. It then computes a lattice of item positions and instantiates full items, alternately
 * rotated 0 or 180 degrees, with half items on the top and bottom rows, and overlays grid lines.
 * In Update, a left click on a live item whose color differs from CurrentColor and the holder
 * color flood-fills its same-colored region and sinks it under the mask while the mask's circle
 * grows. The region is then recolored and raised in the animation callback. Accepted clicks are
 * pushed onto userSteps, and subclasses steer play through CanPlay and the virtual hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Kami
{
    /// <summary>
    /// base game instance, 
    /// </summary>
    public class BaseKamiGame : MonoBehaviour
    {
        /// <summary>
        /// base square background
        /// </summary>
        public GameObject squareBg;
        /// <summary>
        /// kami item
        /// </summary>
        public GameObject itemPrefab;
        /// <summary>
        /// half kami item, used on the top and bottom rows
        /// </summary>
        public GameObject itemHalfPrefab;
        /// <summary>
        /// (squareBg 's width / screen weight) ,越大表示 squareBg 的宽越大
        /// </summary>
        public float squarePercentOfScreen;
        /// <summary>
        /// 小方块离色块区域的边距
        /// </summary>
        public float squarePadding;
        /// <summary>
        /// Gap in world units between neighboring items; CalculateSize subtracts it once per
        /// horizontal gap and counts it twice per full row vertically.
        /// </summary>
        public float itemMargin = 0;
        public KamiMask kamiMask;
        /// <summary>
        /// Items sort at one above or one below this value and grid lines at two above, so it
        /// decides what the mask's circle covers.
        /// </summary>
        public int maskSortingOrder;
        public GameObject linePrefab;
        public Color lineColor;
        public float lineWidth;
        /// <summary>
        /// Fraction of the world x of the screen's right edge kept between the board and the chosen
        /// screen edge; only read when gravity is not None.
        /// </summary>
        public float paddingPercentOfScreen;

        /// <summary>
        /// None leaves the board where the transform places it; Left or Right moves it toward that
        /// screen edge in CalculateSize.
        /// </summary>
        public KamiGravity gravity;

        public KamiConfigs kamiConfigs;

        /// <summary>
        /// vertical item count
        /// </summary>
        protected int verticalItemCount;
        /// <summary>
        /// Columns and full-height rows; each full row holds two staggered item rows, so 14 rows
        /// give 2 * 14 + 1 = 29 item rows including the two half rows.
        /// </summary>
        protected int horizontalSize = 10;
        protected int verticalSize = 14;
        /// <summary>
        /// kami item can play in square
        /// </summary>
        protected Rect squareRect;
        /// <summary>
        /// World size of one item, rounded to ROUND decimals; itemScale maps the sprite's native
        /// width onto itemWidth.
        /// </summary>
        protected float itemWidth;
        protected float itemHeight;
        protected float itemScale;
        /// <summary>
        /// all points position, bottom left is (0, 0)
        /// </summary>
        private Vector2[,] itemPositionArray;
        /// <summary>
        /// One item per lattice point, indexed [column, row] like itemPositionArray; null until
        /// Start has run InitKamiItems.
        /// </summary>
        protected KamiItem[,] itemArray = null;
        /// <summary>
        /// Accepted clicks, latest on top; each step holds only the paint color and the clicked
        /// point, not the filled region.
        /// </summary>
        protected Stack<KamiUserStep> userSteps = new Stack<KamiUserStep>();
        /// <summary>
        /// Decimal places kept when rounding sizes and positions.
        /// </summary>
        private const int ROUND = 4;
        protected int itemLayer;
        /// <summary>
        /// Share of the right-edge world x used as half the board width after the aspect
        /// adjustment.
        /// </summary>
        private float squareScale;
        /// <summary>
        /// Set only when gravity is Left or Right; otherwise it stays 0.
        /// </summary>
        protected float screenPadding;

        protected virtual void Start()
        {
            // Read from the prefab so the raycast in FindTouchedKamiItem hits only items.
            itemLayer = itemPrefab.layer;
            CalculateSize();
            // Every point accepts clicks until a subclass sets IsAllPointAlive to false and
            // supplies alivePoints.
            IsAllPointAlive = true;
        }

        /// <summary>
        /// update per frame
        /// </summary>
        protected virtual void Update()
        {
            if (!CanPlay())
                return;

            // Clicks over a UI element, or while an IMGUI control holds the mouse, are left to
            // that UI.
            if (EventSystem.current.IsPointerOverGameObject() || GUIUtility.hotControl != 0)
                return;

            // New clicks are dropped while the circle animation runs, so only one region is
            // mid-recolor and its sorting orders are not switched twice.
            if (kamiMask.IsAnimRunning)
                return;

            //按下鼠标事件处理
            if (Input.GetMouseButtonDown(0))
            {
                KamiItem kamiItem = FindTouchedKamiItem();
                // The click counts only on a live item whose color is neither the paint color,
                // which would change nothing, nor the holder color, which SetItemColors uses to
                // lock items.
                if (kamiItem != null
                    && IsPointAlive(kamiItem.Point)//判定是否为当前点存活状态
                    && kamiItem.OriginalColor != CurrentColor
                    && kamiItem.OriginalColor != kamiConfigs.holderColor)//颜色不相同
                {
                    List<KamiItem> items = FindItemBySameColor(kamiItem);
                    // The region drops below the mask so the growing circle in the paint color
                    // draws over it before the items themselves change.
                    ChangeKamiOrder(items, GetKamiItemSortingOrder(false));
                    kamiMask.SetCircleColor(CurrentColor);
                    // The circle starts at the click point converted to world space.
                    kamiMask.SetCirclePosition(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                    kamiMask.StartZoomInCircle(kamiConfigs.circleAnimationCurve, () =>
                    {
                        // Runs after the circle finishes: recolor with the color handed to the
                        // mask, then raise the items above the mask again so later circles pass
                        // under them.
                        ChangeKamiColor(items, kamiMask.CurrentColor);
                        ChangeKamiOrder(items, GetKamiItemSortingOrder(true));
                        OnKamiItemColorAnimDone();
                    });
                    //保存操作记录
                    KamiUserStep userStep = new KamiUserStep()
                    {
                        color = CurrentColor,
                        point = kamiItem.Point,
                    };
                    // Recorded at click time, before the animation ends, so OnUserStepChanged sees
                    // the new count at once.
                    userSteps.Push(userStep);
                    OnUserStepChanged(userSteps.Count);
                }
            }
        }

        /// <summary>
        /// 计算大小,生成背景块
        /// </summary>
        /// <returns></returns>
        private void CalculateSize()
        {
            // The width comes first because item width, item height and background height all
            // derive from it.
            float squareWidth = CalculateSquareWidth();

            //离屏幕边缘的距离,全屏时为0
            float backgroundOffsetX = 0;
            // For Left or Right, the center moves so the board's edge sits screenPadding inside
            // the screen edge; with the right edge at world x 5, squareWidth 6 and padding 0.5 the
            // offset is 5 - 3 - 0.5 = 1.5, negated to -1.5 for Left.
            if (gravity == KamiGravity.None)
            {
                backgroundOffsetX = 0;
            }
            else
            {
                Vector2 screenSize = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));
                screenPadding = screenSize.x * paddingPercentOfScreen;
                backgroundOffsetX = screenSize.x - squareWidth / 2 - screenPadding;
                if (gravity == KamiGravity.Left)
                    backgroundOffsetX = -backgroundOffsetX;
            }
            // The offset is added to the current position, and squareRect below is centered on the
            // shifted result.
            transform.position = new Vector2(transform.position.x + backgroundOffsetX, transform.position.y);

            //算出itemWidth,按比例算出itemHeight
            Vector2 itemSize = itemPrefab.GetComponent<SpriteRenderer>().sprite.bounds.size;
            // The sprite's height-to-width ratio lets itemHeight keep the item's proportions.
            float itemRatio = itemSize.y / itemSize.x;

            // Example: squareWidth 6, squarePadding 0.2, itemMargin 0 and 10 columns give (6 -
            // 0.4) / 10 = 0.56.
            itemWidth = (squareWidth - squarePadding * 2 - itemMargin * (horizontalSize - 1)) / horizontalSize;
            itemWidth = (float)Math.Round(itemWidth, ROUND);
            itemHeight = itemWidth * itemRatio;
            itemHeight = (float)Math.Round(itemHeight, ROUND);
            // A uniform scale stretches the sprite to itemWidth, and its height follows through
            // itemRatio.
            itemScale = itemWidth / itemSize.x;

            // The term (verticalSize - 1) * 2 + 2 equals 2 * verticalSize, so each full row adds
            // itemHeight plus two margins; with itemHeight 0.5, margin 0, padding 0.2 and 14 rows
            // the height is 7.4.
            float bgHeight = itemHeight * verticalSize + itemMargin * ((verticalSize - 1) * 2 + 2) + squarePadding * 2;
            squareBg.GetComponent<SpriteRenderer>().size = new Vector2(squareWidth, bgHeight);

            //计算建模点区域
            float squareGameWidth = squareWidth - squarePadding * 2;
            // squareRect is the background minus its padding, centered on the transform; it bounds
            // clicks, lines and the mask.
            float squareGameHeight = bgHeight - squarePadding * 2;
            float squareGameX = transform.position.x - squareGameWidth / 2;
            float squareGameY = transform.position.y - squareGameHeight / 2;
            squareRect = new Rect(squareGameX, squareGameY, squareGameWidth, squareGameHeight);

            kamiMask.SetGameRect(squareRect);

            // Order matters: positions need squareRect and item sizes, items need positions, and
            // lines read squareRect and item sizes.
            InitItemPosition(itemWidth, itemHeight);
            InitKamiItems();
            InitLineItems();
        }

        /// <summary>
        /// 计算背景长宽
        /// </summary>
        private float CalculateSquareWidth()
        {
            // A reference width-to-height ratio of 9/16; screens at or below it keep
            // squarePercentOfScreen unchanged.
            float gameScale = 0.5625f;
            float realScale = (float)Screen.width / (float)Screen.height;

            //算出初始化的大小
            squareScale = squarePercentOfScreen;
            // Example: realScale 0.75 gives ratio 1/3 and (1 - 1/3) * p = 0.667p, which is then
            // lerped 20% back toward p to about 0.733p.
            if (gameScale < realScale)
            {
                //保证两边都有留白 , 宽高比比理想的大时,根据比例相应减少大小
                float ratio = (realScale - gameScale) / gameScale;
                squareScale = (1 - ratio) * squarePercentOfScreen;
                squareScale = Mathf.Lerp(squareScale, squarePercentOfScreen, 0.2f);
            }
            // Caps the result at the configured share.
            if (squareScale >= squarePercentOfScreen)
                squareScale = squarePercentOfScreen;

            //在初始化时,计算正方形边长
            Vector2 screenSize = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));
            // Doubled because the right edge's world x is half the visible width when the camera
            // is centered on x = 0.
            float squareWidth = screenSize.x * squareScale * 2;

            return squareWidth;
        }

        /// <summary>
        /// 初始化点对应的位置
        /// </summary>
        /// <param name="itemWidth"></param>
        /// <param name="itemHeight"></param>
        private void InitItemPosition(float itemWidth, float itemHeight)
        {
            // With 14 full rows this gives 29 item rows.
            verticalItemCount = GetVerticalItemCount();
            itemPositionArray = new Vector2[horizontalSize, verticalItemCount];
            // x starts half an item in, so columns are placed by their centers; y starts at the
            // bottom edge of squareRect.
            float drawX = squareRect.x + itemWidth / 2;
            //起始位置调整为squareArea的最下面
            float drawY = squareRect.y;
            for (int x = 0; x < horizontalSize; x++)
            {
                for (int y = 0; y < verticalItemCount; y++)
                {
                    float extraX = x * (itemWidth + itemMargin);
                    // Rows step by half an item height plus a margin because neighboring rows
                    // interlock.
                    float extraY = y * (itemHeight / 2 + itemMargin);

                    // Example with itemHeight 0.5 and margin 0: row 0 sits 0.125 above the bottom,
                    // row 1 sits 0.25 above, and row 28 sits at 7 - 0.125 = 6.875, keeping the
                    // half items inside the 7-unit-high rect.
                    if (y == 0)
                        extraY += itemHeight / 4;
                    else if (y == verticalItemCount - 1)
                        extraY -= itemHeight / 4;

                    var itemX = (float)Math.Round(drawX + extraX, ROUND);
                    var itemY = (float)Math.Round(drawY + extraY, ROUND);
                    itemPositionArray[x, y] = new Vector2(itemX, itemY);
                }
            }
        }

        private int GetVerticalItemCount()
        {
            return verticalSize * 2 + 1;
        }

        /// <summary>
        /// 在点阵中初始化色块
        /// </summary>
        private void InitKamiItems()
        {
            itemArray = new KamiItem[horizontalSize, verticalItemCount];
            for (var i = 0; i < horizontalSize; i++)
            {
                for (int j = 0; j < verticalItemCount; j++)
                {
                    // The first and last rows get half items, whose flip alternates with column
                    // parity.
                    if (j == 0)
                    {
                        Vector3 rotation;
                        if (i % 2 == 0)
                            rotation = new Vector3(0, 180, 0);
                        else
                            rotation = new Vector3(0, 0, 0);
                        itemArray[i, j] = AddHalfKamiItem(itemPositionArray[i, j], rotation);
                    }
                    else if (j == verticalItemCount - 1)
                    {
                        Vector3 rotation;
                        if (i % 2 == 0)
                            rotation = new Vector3(0, 0, 180);
                        else
                            rotation = new Vector3(180, 0, 0);
                        itemArray[i, j] = AddHalfKamiItem(itemPositionArray[i, j], rotation);
                    }
                    else
                    {
                        float zDegree;
                        // Interior items alternate like a checkerboard: (0,1) gets 0 degrees,
                        // while (1,1) and (0,2) get 180.
                        if ((i % 2 != j % 2))
                            zDegree = 0;
                        else
                            zDegree = 180;
                        itemArray[i, j] = AddKamiItem(itemPositionArray[i, j], zDegree);
                    }

                    // Point must be set here; the flood fill and userSteps read it.
                    itemArray[i, j].Point = new Point(i, j);
                    itemArray[i, j].RefreshShadow();
                }
            }
        }

        private KamiItem AddKamiItem(Vector2 position, float zDegree)
        {
            // Parented to the board so the items move with it; they start above the mask as
            // active.
            GameObject item = Instantiate(itemPrefab, position, Quaternion.identity);
            item.transform.SetParent(transform);
            item.transform.localScale = Vector3.one * itemScale;
            item.transform.eulerAngles = new Vector3(0, 0, zDegree);
            var itemComponent = item.GetComponent<KamiItem>();
            itemComponent.SortingOrder = GetKamiItemSortingOrder(true);
            itemComponent.IsHalfTriangle = false;
            return itemComponent;
        }

        private KamiItem AddHalfKamiItem(Vector2 position, Vector3 rotation)
        {
            GameObject item = Instantiate(itemHalfPrefab, position, Quaternion.identity);
            item.transform.SetParent(transform);
            item.transform.localScale = Vector3.one * itemScale;
            item.transform.eulerAngles = rotation;
            var itemComponent = item.GetComponent<KamiItem>();
            itemComponent.SortingOrder = GetKamiItemSortingOrder(true);
            itemComponent.IsHalfTriangle = true;
            return itemComponent;
        }

        /// <summary>
        /// Editor-only outline of squareRect, which is all zero until Start has run.
        /// </summary>
        private void OnDrawGizmos()
        {
            //捕获区域可以选择显示
            DrawSquareRect();
        }

        /// <summary>
        /// 在UnityEditor中可见,显示玩的区域
        /// </summary>
        private void DrawSquareRect()
        {
            float left = squareRect.x;
            float bottom = squareRect.y;
            float right = left + squareRect.width;
            float top = bottom + squareRect.height;

            Vector3 tl = new Vector3(left, top, 0);
            Vector3 tr = new Vector3(right, top, 0);
            Vector3 br = new Vector3(right, bottom, 0);
            Vector3 bl = new Vector3(left, bottom, 0);

            Gizmos.color = Color.green;
            Gizmos.DrawLine(tl, tr);
            Gizmos.DrawLine(tr, br);
            Gizmos.DrawLine(br, bl);
            Gizmos.DrawLine(bl, tl);
        }

        /// <summary>
        /// 用颜色填充整个方块
        /// </summary>
        /// <param name="color"></param>
        protected void FillItemWithColor(Color color)
        {
            // Unlike SetItemColors, this leaves each item's lock state alone.
            for (int i = 0; i < itemArray.GetLength(0); i++)
            {
                for (int j = 0; j < itemArray.GetLength(1); j++)
                {
                    itemArray[i, j].SetSpriteColor(color);
                }
            }
        }

        /// <summary>
        /// 查找是否在方块区域内
        /// </summary>
        /// <param name="position"></param>
        protected bool IsPositionInRect(Vector2 position)
        {
            return squareRect.Contains(position);
        }

        /// <summary>
        /// 根据点击位置找方块,如果找不到就设为null
        /// </summary>
        protected KamiItem FindTouchedKamiItem()
        {
            Vector3 touchPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            // The rect check comes first, so a hit on the item layer outside the playable area
            // still yields null.
            if (IsPositionInRect(touchPoint))
            {
                // A zero direction turns the ray into a point query at touchPoint, masked to
                // itemLayer.
                RaycastHit2D hit = Physics2D.Raycast(touchPoint, Vector2.zero, Mathf.Infinity, 1 << itemLayer);
                if (hit.collider != null)
                {
                    var kamiItem = hit.collider.gameObject.GetComponent<KamiItem>();
                    return kamiItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Paint color for the next click and the color of the mask's circle.
        /// </summary>
        public Color CurrentColor { get; set; }

        /// <summary>
        /// 初始化线段
        /// </summary>
        private void InitLineItems()
        {
            // A zero lineWidth skips every line.
            if (Mathf.Approximately(lineWidth, 0))
                return;
            float startX = squareRect.x;
            float startY = squareRect.y;
            float squareHeight = squareRect.height;

            //竖线,逐条画出
            for (int j = 1; j < horizontalSize; j++)
            {
                // Vertical lines sit at column boundaries 1 to 9, centered in the margin gap.
                float offsetX = (itemWidth + itemMargin) * j - itemMargin / 2;
                Vector2 startPos = new Vector2(startX + offsetX, startY + squareHeight);
                Vector2 endPos = new Vector2(startX + offsetX, startY);
                AddLineItem(startPos, endPos);
            }
            //斜线,单条画
            float maxX = (itemHeight + itemMargin * 2) * (horizontalSize / 2) - itemMargin / 2;
            float maxY = squareRect.width;
            //单向左方重复
            for (int i = 0; i < verticalSize; i++)
            {
                float drawX;
                float drawY;
                // Rising diagonals start on the left edge at each row boundary and run two columns
                // per row. Example with margin 0, 14 rows and 10 columns: at i = 10 the run is 8
                // widths and the rise 4 heights, reaching the top; at i = 0 both caps apply,
                // giving 10 widths and 5 heights.
                float offsetY = startY + (itemHeight + itemMargin * 2) * i;
                int remainLength = verticalSize - i;
                drawX = (itemWidth + itemMargin) * 2 * remainLength - itemMargin / 2;//竖行应2倍于 (方块宽高+边距)
                drawX = Mathf.Min(drawX, maxY);
                drawY = (itemHeight + itemMargin * 2) * remainLength;
                drawY = Mathf.Min(drawY, maxX);

                Vector2 startPos = new Vector2(startX, offsetY);
                Vector2 endPos = new Vector2(startX + drawX, offsetY + drawY);
                AddLineItem(startPos, endPos);
            }
            // Rising diagonals from the bottom edge at column boundaries 2, 4, 6 and 8 rise one
            // row per two remaining columns; at j = 2 with margin 0, 8 widths remain, so the line
            // rises 4 heights to the right edge.
            for (var j = 2; j < horizontalSize; j += 2)
            {
                float offsetX = startX + (itemWidth + itemMargin) * j - itemMargin / 2;
                float leftX = startX + squareRect.width;
                float drawY;
                int itemSize = (int)((leftX - offsetX) / itemWidth);
                int itemCount = itemSize / 2;
                drawY = itemCount * itemHeight;
                drawY += itemCount * itemMargin * 2;

                Vector2 startPos = new Vector2(offsetX, startY);
                Vector2 endPos = new Vector2(leftX, startY + drawY);
                AddLineItem(startPos, endPos);
            }
            //单向右侧重复
            for (int i = 1; i <= verticalSize; i++)
            {
                // Falling diagonals from the left edge at row boundaries 1 to 14 mirror the rising
                // set.
                float drawX;
                float drawY;
                float offsetY = startY + (itemHeight + itemMargin * 2) * i;
                drawX = (itemWidth + itemMargin) * 2 * i - itemMargin / 2;//竖行应2倍于 (方块宽高+边距)
                drawX = Mathf.Min(drawX, maxY);
                drawY = (itemHeight + itemMargin * 2) * i;
                drawY = Mathf.Min(drawY, maxX);

                Vector2 startPos = new Vector2(startX, offsetY);
                Vector2 endPos = new Vector2(startX + drawX, offsetY - drawY);
                AddLineItem(startPos, endPos);
            }
            // Falling diagonals from the top edge at even column boundaries mirror the bottom-edge
            // set.
            for (var j = 2; j < horizontalSize; j += 2)
            {
                float offsetX = startX + (itemWidth + itemMargin) * j - itemMargin / 2;
                float leftX = startX + squareRect.width;
                float offsetY = startY + squareHeight;
                float drawY;
                int itemSize = (int)((leftX - offsetX) / itemWidth);
                int itemCount = itemSize / 2;
                drawY = itemCount * itemHeight;
                drawY += itemCount * itemMargin * 2;

                Vector2 startPos = new Vector2(offsetX, offsetY);
                Vector2 endPos = new Vector2(leftX, offsetY - drawY);
                AddLineItem(startPos, endPos);
            }
        }

        /// <summary>
        /// 创建一个线段
        /// </summary>
        /// <param name="startPosition"></param>
        /// <param name="endPosition"></param>
        /// <returns></returns>
        private KamiLineItem AddLineItem(Vector2 startPosition, Vector2 endPosition)
        {
            var lineObj = Instantiate(linePrefab, transform);

            var lineItem = lineObj.GetComponent<KamiLineItem>();
            lineItem.SetLineWidth(lineWidth);
            lineItem.SetPositions(new Vector3[] { startPosition, endPosition });
            // Drawn above both the mask and the items, so the lines stay visible during the
            // animation.
            lineItem.SortingOrder = GetLineItemSortingOrder();
            lineItem.SetLineColor(lineColor);
            return lineItem;
        }

        /// <summary>
        /// 设定色块的order,active 为true时大于mask,为false时小于mask
        /// </summary>
        /// <param name="active"></param>
        /// <returns></returns>
        private int GetKamiItemSortingOrder(bool active)
        {
            // Active items draw over the mask, while inactive ones sit under it and are covered by
            // the circle.
            if (active)
                return maskSortingOrder + 1;
            return maskSortingOrder - 1;
        }

        /// <summary>
        /// 设定线段的order,在mask和色块上方
        /// </summary>
        /// <returns></returns>
        private int GetLineItemSortingOrder()
        {
            return maskSortingOrder + 2;
        }

        /// <summary>
        /// 点转换成索引
        /// </summary>
        /// <returns></returns>
        public int PointToIndex(Point point)
        {
            // Column-major index, matching the order of GetItemColors; with 29 rows, (2, 5) gives
            // 63.
            return point.x * verticalItemCount + point.y;
        }

        /// <summary>
        /// 索引转换成点
        /// </summary>
        /// <returns></returns>
        public Point IndexToPoint(int index)
        {
            // Reverses PointToIndex: 63 / 29 = 2 and 63 % 29 = 5.
            int pointX = (int)(index / verticalItemCount);
            int pointY = index % verticalItemCount;
            return new Point(pointX, pointY);
        }

        /// <summary>
        /// 点位置转坐标
        /// </summary>
        protected Vector3 PointToPosition(Point point)
        {
            return itemPositionArray[point.x, point.y];
        }

        /// <summary>
        /// 点转物品
        /// </summary>
        protected KamiItem PointToItem(Point point)
        {
            return itemArray[point.x, point.y];
        }

        /// <summary>
        /// 比较当前item周围的色块是否有符合规则的马赛克并加入itemList
        /// </summary>
        protected List<KamiItem> FindItemBySameColor(KamiItem kamiItem)
        {
            // The region grows from the clicked item by depth-first recursion through
            // FindAroundItems, and itemList doubles as the visited set.
            List<KamiItem> itemList = new List<KamiItem>();
            itemList.Add(kamiItem);
            //判定上下左右元素是否和点击item为同色,如果同色则全放到列表里,不同则排除这个方块
            FindAroundItems(kamiItem, itemList);
            return itemList;
        }
        /// <summary>
        /// 比较当前item周围的色块是否有符合规则的马赛克并加入itemList
        /// </summary>
        private void FindAroundItems(KamiItem kamiItem, List<KamiItem> itemList)
        {
            // Each item checks up and down in its column and exactly one horizontal neighbor:
            // right when IsPointToLeft is true, left otherwise.
            KamiItem tempItem = FindTopWithSameColor(kamiItem);
            SafeFillItemList(tempItem, itemList);

            tempItem = FindBottomWithSameColor(kamiItem);
            SafeFillItemList(tempItem, itemList);

            tempItem = FindRightWithSameColor(kamiItem);
            SafeFillItemList(tempItem, itemList);

            tempItem = FindLeftWithSameColor(kamiItem);
            SafeFillItemList(tempItem, itemList);
        }
        private void SafeFillItemList(KamiItem kamiItem, List<KamiItem> itemList)
        {
            // Null means no same-colored neighbor, and an item already listed is skipped, which
            // ends the recursion.
            if (kamiItem != null && !itemList.Contains(kamiItem))
            {
                itemList.Add(kamiItem);
                FindAroundItems(kamiItem, itemList);
            }
        }

        private KamiItem FindTopWithSameColor(KamiItem kamiItem)
        {
            Point itemPoint = kamiItem.Point;
            int y = itemPoint.y + 1;
            // Compares OriginalColor, and the bounds check keeps the top row from reading past the
            // array.
            if (y < itemArray.GetLength(1) && kamiItem.OriginalColor == itemArray[itemPoint.x, y].OriginalColor)
                return itemArray[itemPoint.x, y];
            return null;
        }

        private KamiItem FindBottomWithSameColor(KamiItem kamiItem)
        {
            Point itemPoint = kamiItem.Point;
            int y = itemPoint.y - 1;
            if (y >= 0 && kamiItem.OriginalColor == itemArray[itemPoint.x, y].OriginalColor)
                return itemArray[itemPoint.x, y];
            return null;
        }

        private KamiItem FindLeftWithSameColor(KamiItem kamiItem)
        {
            if (kamiItem.IsPointToLeft)
                return null;
            Point itemPoint = kamiItem.Point;
            int x = itemPoint.x - 1;
            if (x >= 0 && kamiItem.OriginalColor == itemArray[x, itemPoint.y].OriginalColor)
                return itemArray[x, itemPoint.y];
            return null;
        }

        private KamiItem FindRightWithSameColor(KamiItem kamiItem)
        {
            if (!kamiItem.IsPointToLeft)
                return null;
            Point itemPoint = kamiItem.Point;
            int x = itemPoint.x + 1;
            if (x < itemArray.GetLength(0) && kamiItem.OriginalColor == itemArray[x, itemPoint.y].OriginalColor)
                return itemArray[x, itemPoint.y];
            return null;
        }

        /// <summary>
        /// 改变某些色块的SortingOrder,让他们显示在mask上方或下方
        /// </summary>
        /// <param name="items"></param>
        private void ChangeKamiOrder(List<KamiItem> items, int sortingOrder)
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].SortingOrder = sortingOrder;
            }
        }

        private void ChangeKamiColor(List<KamiItem> items, Color color)
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].SetSpriteColor(color);
            }
        }

        public List<Color> GetItemColors()
        {
            // Column-major like PointToIndex, so entry i belongs to IndexToPoint(i); a 10 by 29
            // board yields 290 entries.
            int itemArrayLength0 = itemArray.GetLength(0);
            int itemArrayLength1 = itemArray.GetLength(1);

            List<Color> list = new List<Color>();
            for (int i = 0; i < itemArrayLength0; i++)
            {
                for (int j = 0; j < itemArrayLength1; j++)
                {
                    list.Add(itemArray[i, j].OriginalColor);
                }
            }
            return list;
        }

        public void SetItemColors(List<Color> colors)
        {
            int itemArrayLength0 = itemArray.GetLength(0);
            int itemArrayLength1 = itemArray.GetLength(1);
            // colors must follow the same column-major order and hold at least one entry per item;
            // a shorter list throws once index runs past its end.
            int index = 0;
            for (int i = 0; i < itemArrayLength0; i++)
            {
                for (int j = 0; j < itemArrayLength1; j++)
                {
                    Color color = colors[index++];
                    var kamiItem = itemArray[i, j];
                    kamiItem.SetSpriteColor(color);
                    // Holder-colored items are locked, and every other item is reset.
                    if (color == kamiConfigs.holderColor)
                        kamiItem.LockItem();
                    else
                        kamiItem.ResetItem();
                }
            }
        }

        public void ClearUserStep()
        {
            // Subclasses are told the count is now 0.
            userSteps.Clear();
            OnUserStepChanged(userSteps.Count);
        }

        protected virtual void OnKamiItemColorAnimDone()
        {

        }

        protected virtual void OnUserStepChanged(int stepCount)
        {

        }

        protected virtual bool CanPlay()
        {
            return true;
        }

        protected bool HasUserStep()
        {
            return userSteps.Count > 0;
        }

        //存放存活的点
        private List<Point> alivePoints = new List<Point>();

        /// <summary>
        /// When false, only points in alivePoints accept clicks.
        /// </summary>
        protected bool IsAllPointAlive { get; set; }

        /// <summary>
        /// 这个方法必须先设定IsAllPointAlive后再调用
        /// </summary>
        /// <param name="list"></param>
        protected void AddAlivePoint(List<Point> list)
        {
            // Appends and keeps duplicates; call ClearAlivePoints first to replace the set.
            alivePoints.AddRange(list);
        }

        protected void ClearAlivePoints()
        {
            alivePoints.Clear();
        }

        private bool IsPointAlive(Point point)
        {
            // alivePoints is searched only when IsAllPointAlive is false.
            return IsAllPointAlive || alivePoints.Contains(point);
        }

        /// <summary>
        /// 全部数据的重置
        /// </summary>
        protected void ResetAllData()
        {
            // alivePoints is left as is, so points added earlier count again if IsAllPointAlive is
            // later set to false.
            ClearUserStep();
            IsAllPointAlive = true;
        }
    }
}
