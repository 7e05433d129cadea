/*
 * Lays out a square grid of dot objects inside a background sprite, sized from the screen's aspect
 * ratio and the main camera, and keeps track of lines drawn between those dots. When IsAutoMeaure
 * allows it on Start, or whenever SetSquarePosition is called, CalculateSize works out the
 * background rectangle, the cell size, the dot scale and the line width, then fills
 * itemPositionArray and creates the dots in dotIemArray. A grid cell is addressed either as a
 * Point (x = column i, y = row j) or as a flat index x * cellSize + y, and a line is keyed by its
 * two endpoint indices with the smaller one first. Lines come from SimplePools, are stored in
 * lineItemList, and can be packed into int arrays and unpacked again. Subclasses join in through
 * OnDotItemAdded, OnDotLineAdded and IsAutoMeaure.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using SimplePool;
using DG.Tweening;
using Kami;

namespace DotLine
{
    /// <summary>
    /// squareRect keeps its y as the top edge rather than the bottom, so every method here
    /// subtracts heights and row offsets from y to move downward on screen.
    /// </summary>
    public class DotLineBaseGraph : MonoBehaviour
    {
        //正方形背景
        public GameObject squareBg;
        //正方形占屏幕百分比
        public float squarePercentOfScreen;
        //距背景正方形的padding
        public float squarePadding;
        //item预制体
        public GameObject itemPrefab;
        //圆点item占基准item的百分比
        public float dotPercentOfItem;
        //线段的预制体
        public GameObject lineItemPrefab;
        //线段的宽度占圆点宽度的比
        public float linePercentOfDot;

        //背景正方形的坐标信息
        private Rect squareRect;
        //圆点以外部分的一个布局缩放比
        protected float itemScale;
        //圆点的缩放比
        private float dotItemScale;
        //圆点布局的宽高（圆点布局为一个规则的正方形，但是可能被拉伸）
        protected float itemWidth, itemHeight;
        //单个圆点的宽高（一直都是正方形）
        protected float dotItemWidth, dotItemHeight;
        //圆点的数量(边长，可以理解为是个xxx*XXX的阵列，比如cell是5,就是5X5 = 25个圆点，可变 )
        protected int cellSize = 5;

        //圆点坐标数组
        protected Vector3[,] itemPositionArray;
        //圆点item
        protected DotItem[,] dotIemArray;
        //圆点之间线的集合
        protected List<DotLineItem> lineItemList = new List<DotLineItem>();
        //线段的宽度
        protected float lineWidth = 0.2f;



        /// <summary>
        /// When IsAutoMeaure returns false nothing is built here, so itemPositionArray and
        /// dotIemArray stay null until SetSquarePosition is called.
        /// </summary>
        protected virtual void Start()
        {
            //calc the bg and item size
            if (IsAutoMeaure())
            {
                CalculateSize();
            }
        }

        //计算背景正方形和圆点应该显示的位置
        private void CalculateSize()
        {
            //计算背景正方形矩形坐标
            CalculateSquareRect();

            //计算圆点
            //item sprite size
            Vector2 itemSpriteSize = itemPrefab.GetComponent<SpriteRenderer>().sprite.bounds.size;
            // Height-to-width ratio of the dot sprite; each height below is its width times this
            // ratio, so a square sprite gives a ratio of 1 and square cells.
            float itemRatio = itemSpriteSize.y / itemSpriteSize.x;

            // The padded inner width is split into cellSize columns, e.g. square width 8, padding
            // 0.5 and cellSize 5 give (8 - 1) / 5 = 1.4, rounded to 4 decimals.
            itemWidth = (squareRect.width - (squarePadding * 2)) / cellSize;
            itemWidth = (float)Math.Round(itemWidth, 4);
            itemHeight = itemWidth * itemRatio;
            itemHeight = (float)Math.Round(itemHeight, 4);

            //计算item布局的缩放比
            itemScale = itemWidth / itemSpriteSize.x;

            //计算圆点的宽高
            dotItemWidth = itemWidth * dotPercentOfItem;
            // Dot sizes are a fraction of the cell, and dotItemScale is taken against the same
            // itemPrefab sprite that AddDotItem instantiates, so the scaled dot ends up
            // dotItemWidth wide.
            dotItemHeight = dotItemWidth * itemRatio;

            //计算圆点的缩放比
            dotItemScale = dotItemWidth / itemSpriteSize.x;

            //计算线的宽度
            lineWidth = dotItemWidth * linePercentOfDot;

            //first dot position
            float startX = squareRect.x + (float)(itemWidth / 2) + squarePadding;
            // The first dot sits half a cell in from the padded top-left corner, e.g. left -4,
            // padding 0.5 and itemWidth 1.4 give startX = -4 + 0.7 + 0.5 = -2.8, while Y moves
            // down from the top edge.
            float startY = squareRect.y - (float)(itemHeight / 2) - squarePadding;

            //init and record position
            InitItemPosition(startX, startY, itemWidth, itemHeight);

            //init item dot
            InitDotItems();
        }

        /// <summary>
        /// 计算背景方块框的坐标
        /// </summary>
        private void CalculateSquareRect()
        {
            //item sprite size
            Vector2 itemSpriteSize = itemPrefab.GetComponent<SpriteRenderer>().sprite.bounds.size;
            float itemRatio = itemSpriteSize.y / itemSpriteSize.x;

            //原始设计的分辨率(9:16）
            float designRatio = 0.5625f;
            //当前设备的分辨率
            float curRatio = (float)Screen.width / (float)Screen.height;
            // squarePercentOfScreen is the share of half the visible width used when the screen is
            // 9:16 or narrower.
            float squarePct = squarePercentOfScreen;
            // On wider screens the share shrinks, e.g. a 3:4 screen (0.75) gives pct = (0.75 -
            // 0.5625) / 0.5625 = 0.333, so 0.667 P, and the 0.2 lerp back toward P makes it 0.733
            // P.
            if (designRatio < curRatio)
            {
                //compare the most close ratio item
                float pct = ((curRatio - designRatio) / designRatio);
                squarePct = (1 - pct) * squarePercentOfScreen;
                //平滑一下，使正方形大小的改变不那么突兀
                squarePct = Mathf.Lerp(squarePct, squarePercentOfScreen, 0.2f);
            }

            // Caps the share so it never grows past the configured percentage.
            if (squarePct >= squarePercentOfScreen)
            {
                squarePct = squarePercentOfScreen;
            }

            //计算出背景正方形的的宽度，左上角坐标
            Vector2 screenWorldPoint = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));

            //背景正方形的宽度
            float squareWidth = screenWorldPoint.x * squarePct * 2;
            //背景正方形高度
            float squareHeight = squareWidth * itemRatio;

            //正方形的左上角坐标
            float squareLeft = transform.position.x - squareWidth / 2;
            // The square is centred on this object's transform, so moving the transform and
            // recalculating moves the whole grid.
            float squareTop = transform.position.y + squareHeight / 2;

            //背景正方形的矩形坐标对象
            squareRect = new Rect(squareLeft, squareTop, squareWidth, squareHeight);
            //缩放背景正方形大小
            squareBg.GetComponent<SpriteRenderer>().size = new Vector2(squareWidth, squareHeight);

        }

        /// <summary>
        /// 初始化所有item的获得坐标数组
        /// </summary>
        /// <param name="left">矩形左部x</param>
        /// <param name="top">矩形顶部y</param>
        private void InitItemPosition(float left, float top, float itemWidth, float itemHeight)
        {
            //create position
            itemPositionArray = new Vector3[cellSize, cellSize];
            // i walks columns to the right and j walks rows downward, so itemPositionArray[i, j]
            // holds the centre of column i, row j, rounded to 5 decimals.
            for (int i = 0; i < cellSize; i++)
            {
                for (int j = 0; j < cellSize; j++)
                {
                    // Example with startX -2.8 and itemWidth 1.4: cell (2, 1) lands at x = -2.8 +
                    // 2.8 = 0 and one cell height below startY.
                    float x_offset = i * itemWidth;
                    float y_offest = j * itemHeight;
                    float new_x = (float)Math.Round(left + x_offset, 5);
                    float new_y = (float)Math.Round(top - y_offest, 5);
                    itemPositionArray[i, j] = new Vector3(new_x, new_y, 0);
                }
            }
        }

        /// <summary>
        /// 获得正方形的大小
        /// </summary>
        public Vector2 GetSquareSize()
        {
            // Computes the rectangle lazily, so callers can ask for the size before Start has run;
            // this also resizes squareBg.
            if (squareRect == Rect.zero)
            {
                CalculateSquareRect();
            }
            return new Vector2(squareRect.width, squareRect.height);
        }



        /// <summary>
        /// 设置正方形的位置
        /// </summary>
        /// <param name="position">正方形中心位置</param>
        public void SetSquarePosition(Vector2 position)
        {
            // Each move rebuilds positions and recreates every dot, because dot positions are
            // absolute world coordinates.
            this.transform.position = position;
            CalculateSize();
        }


        /// <summary>
        /// 画出线格
        /// </summary>
        private void OnDrawGizmos()
        {
            // The background outline is drawn every time, while the cell lattice appears only once
            // positions have been computed.
            DrawSquareRect();

            if (itemPositionArray != null)
            {
                //画布lattice坐标线
                Gizmos.color = Color.blue;

                //item线的起点
                float leftx = squareRect.x + squarePadding;
                float topy = squareRect.y - squarePadding;

                //计算出当前格线阵的最大坐标
                float maxX = leftx + itemWidth * cellSize;
                float maxY = topy - itemHeight * cellSize;
                // cellSize cells need cellSize + 1 border lines in each direction, e.g. six
                // horizontal and six vertical lines for a 5x5 grid.
                for (int i = 0; i <= cellSize; i++)
                {
                    //i个横向的线
                    Vector3 starl = new Vector3(leftx, (topy - itemHeight * i), 0);
                    Vector3 starr = new Vector3(maxX, (topy - itemHeight * i), 0);
                    Gizmos.DrawLine(starl, starr);
                    //i个纵向的线
                    Vector3 starup = new Vector3(leftx + itemWidth * i, topy, 0);
                    Vector3 stardown = new Vector3(leftx + itemWidth * i, maxY, 0);
                    Gizmos.DrawLine(starup, stardown);
                }
            }

        }

        /// <summary>
        /// 绘制背景正方形的矩形框
        /// </summary>
        private void DrawSquareRect()
        {
            float leftx, topy, rightx, bottomy;
            leftx = squareRect.x;
            topy = squareRect.y;
            rightx = leftx + squareRect.width;
            // The bottom edge is found by subtracting the height, since squareRect.y is the top.
            bottomy = topy - squareRect.height;

            Vector3 lefttop = new Vector3(leftx, topy, 0);
            Vector3 righttop = new Vector3(rightx, topy, 0);
            Vector3 rightbottom = new Vector3(rightx, bottomy, 0);
            Vector3 leftbottom = new Vector3(leftx, bottomy, 0);

            Gizmos.color = Color.green;
            Gizmos.DrawLine(lefttop, righttop);
            Gizmos.DrawLine(righttop, rightbottom);
            Gizmos.DrawLine(rightbottom, leftbottom);
            Gizmos.DrawLine(leftbottom, lefttop);
        }



        /// <summary>
        /// 初始化所有的圆点item
        /// </summary>
        private void InitDotItems()
        {
            // Old dots are destroyed before the array is replaced, so repeated CalculateSize calls
            // do not leave stale dots under this transform.
            if (dotIemArray != null)
            {
                foreach (DotItem oldDot in dotIemArray)
                {
                    if (oldDot != null)
                    {
                        Destroy(oldDot.gameObject);
                    }
                }
            }
            dotIemArray = new DotItem[cellSize, cellSize];
            for (int i = 0; i < cellSize; i++)
            {
                for (int j = 0; j < cellSize; j++)
                {
                    dotIemArray[i, j] = AddDotItem(itemPositionArray[i, j]);
                }
            }
        }

        /// <summary>
        /// 在指定位置添加一个缩放好的圆点item
        /// </summary>
        /// <param name="position">圆点坐标</param>
        private DotItem AddDotItem(Vector3 position)
        {
            // The dot is parented to this object, then given its world position and a uniform
            // scale; OnDotItemAdded runs before the dot is stored in dotIemArray.
            GameObject item = Instantiate(itemPrefab, transform);
            item.transform.position = position;
            item.transform.localScale = new Vector3(dotItemScale, dotItemScale, dotItemScale);
            DotItem dot = item.GetComponent<DotItem>();
            OnDotItemAdded(dot);
            return dot;
        }



        /// <summary>
        /// 把数据不同步的隐藏重置以下
        /// </summary>
        protected void ResetAllDotItem()
        {
            // Returns quietly if the grid has not been built yet; otherwise every cell is visited
            // and ResetDot is called on its dot.
            if (dotIemArray == null)
            {
                return;
            }
            for (int x = 0; x < cellSize; x++)
            {
                for (int y = 0; y < cellSize; y++)
                {
                    DotItem dotItem = GetDotItem(x, y);
                    dotItem.ResetDot();
                }
            }
        }



        /// <summary>
        /// No bounds check, so a Point outside 0..cellSize-1 throws IndexOutOfRangeException.
        /// </summary>
        protected DotItem GetDotItem(Point point)
        {
            return dotIemArray[point.x, point.y];
        }

        protected DotItem GetDotItem(int x, int y)
        {
            return dotIemArray[x, y];
        }

        /// <summary>
        /// 判断点击点是否在区域内，并返回点击点下的点的属性
        /// </summary>
        protected bool TouchPointInRect(Vector3 position, out Point point)
        {
            float dotLeft = squareRect.x + squarePadding;
            float dotTop = squareRect.y - squarePadding;

            // A world position maps to a cell by flooring its offset from the padded top-left over
            // the cell size, e.g. dotLeft -3.5, itemWidth 1.4 and x = -1.0 give floor(1.786) = 1,
            // so a touch anywhere inside a cell selects that cell's dot.
            int i = Mathf.FloorToInt((position.x - dotLeft) / itemWidth);
            int j = Mathf.FloorToInt((dotTop - position.y) / itemHeight);
            if (IsPointInArray(i, j))
            {
                point = new Point(i, j);
                return true;
            }
            // On a miss the out Point is null and the result is false; positions left of or above
            // the grid floor to negative indices and miss as well.
            point = null;
            return false;
        }

        protected bool TouchPointInRect(Vector3 position)
        {
            float dotLeft = squareRect.x + squarePadding;
            float dotTop = squareRect.y - squarePadding;

            int i = Mathf.FloorToInt((position.x - dotLeft) / itemWidth);
            int j = Mathf.FloorToInt((dotTop - position.y) / itemHeight);
            return IsPointInArray(i, j);
        }

        private bool IsPointInArray(int x, int y)
        {
            // Bounds rule shared by both TouchPointInRect overloads.
            return x >= 0 && x < cellSize && y >= 0 && y < cellSize;
        }

        protected Vector3 PointToPosition(Point point)
        {
            return itemPositionArray[point.x, point.y];
        }

        protected Point IndexToPoint(int index)
        {
            // Reverses PointToIndex: with cellSize 5, index 13 gives Point(2, 3), and
            // PointToIndex(Point(2, 3)) gives 2 * 5 + 3 = 13.
            int i = index / cellSize;
            int j = index % cellSize;

            return new Point(i, j);
        }


        protected int PointToIndex(Point point)
        {
            return point.x * cellSize + point.y;
        }

        protected Vector3 IndexToPosition(int index)
        {
            // Same index split as IndexToPoint, but it returns the stored world position straight
            // away.
            int i = index / cellSize;
            int j = index % cellSize;

            return itemPositionArray[i, j];
        }


        /// <summary>
        /// 判断两个点之间有没有线
        /// </summary>
        protected bool HasLine(Point point, Point other)
        {
            // Matching goes through CombinePoint, so endpoint order does not matter; the scan is
            // linear and ignores whether a line is active.
            Point test = CombinePoint(point, other);
            for (int i = 0; i < lineItemList.Count; i++)
            {
                Point add = CombinePoint(lineItemList[i].startPoint, lineItemList[i].endPoint);
                if (test.Equals(add))
                {
                    return true;
                }
            }
            return false;
        }


        //根据start end 和包含的状态查找
        protected DotLineItem FindLineByPoints(Point point, Point other, bool isActive)
        {
            // Returns the first line with the same endpoints whose isLineActive equals isActive,
            // so an inactive twin is not returned when an active one is requested.
            Point test = CombinePoint(point, other);
            for (int i = 0; i < lineItemList.Count; i++)
            {
                Point add = CombinePoint(lineItemList[i].startPoint, lineItemList[i].endPoint);
                if (test.Equals(add))
                {
                    if (lineItemList[i].isLineActive == isActive)
                    {
                        return lineItemList[i];
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// 拼接两个 index位置信息 到一个point上
        /// </summary>
        protected Point CombinePoint(Point point, Point other)
        {
            // Packs a line into one Point made of two flat indices with the smaller first, e.g.
            // (0,1) is index 1 and (1,0) is index 5, giving Point(1, 5) in either order; lookups
            // then depend on Point.Equals.
            int combine1 = PointToIndex(point);
            int combine2 = PointToIndex(other);
            int startIndex = Mathf.Min(combine1, combine2);
            int endIndex = Mathf.Max(combine1, combine2);

            return new Point(startIndex, endIndex);
        }

        /// <summary>
        /// 把一个点描述成两个分别的点
        /// </summary>
        protected PointPair SplitPoint(Point point)
        {
            // Reverses CombinePoint: Point(1, 5) splits into grid points (0,1) and (1,0).
            Point start = IndexToPoint(point.x);
            Point end = IndexToPoint(point.y);
            return new PointPair(start, end);
        }


        /// <summary>
        /// 画出两个圆点之间划分的线,被 withLine为false的情况线会被 再 withLine true的情况下设置为true
        /// </summary>
        /// <param name="colorPair">颜色配置</param>
        protected DotLineItem AddDotLine(Point startPoint, Point endPoint, ColorPair colorPair , bool isActive = true)
        {
            // Duplicates are refused only for active lines; inactive lines are always added, even
            // when a line already joins the same two dots.
            if(isActive)
            {
                //如果当前点之间有相同的线，则不重复添加
                DotLineItem dotLine = FindLineByPoints(startPoint, endPoint, isActive);
                if (dotLine != null && dotLine.isLineActive)
                {
                    LogUtil.Log("This two point already has a active line,return");
                    return null;
                }
            }
          
            Vector3 startDotPosition = PointToPosition(startPoint);
            Vector3 endDotPosition = PointToPosition(endPoint);

            //line
            GameObject lineItem = AddLineItem();
            DotLineItem lineItemInst = lineItem.GetComponent<DotLineItem>();
            //设置线宽
            lineItemInst.SetLineWith(lineWidth);
            lineItemInst.SetupSimpleLine(startDotPosition, endDotPosition, colorPair, isActive);
            lineItemInst.SetLinePoints(startPoint, endPoint);
            lineItemList.Add(lineItemInst);

            // The hook runs after the line is in lineItemList, so an override already sees it
            // there.
            OnDotLineAdded(startPoint, endPoint, lineItemInst);

            return lineItemInst;
        }

        /// <summary>
        /// 增加一个线的预制体
        /// </summary>
        protected GameObject AddLineItem()
        {
            // Spawned at the origin and then parented to this graph, so ClearLines can return it
            // to the pool later.
            GameObject obj = SimplePools.Spawn(lineItemPrefab, Vector3.zero, Quaternion.identity);
            obj.transform.SetParent(transform);
            return obj;
        }

        /// <summary>
        /// 销毁一个线的预制体
        /// </summary>
        protected void DestroyLineItem(GameObject lineObj)
        {
            // Only returns the object to the pool; the caller must also take the matching entry
            // out of lineItemList.
            SimplePools.Despawn(lineObj);
        }

        protected virtual void OnDotLineAdded(Point start, Point end, DotLineItem dotLineItem)
        {
        }

        /// <summary>
        /// 清空所有的第一级的连线
        /// </summary>
        protected void ClearLines()
        {
            // Every line goes back to the pool, active or not, before the list is emptied.
            for (int i = 0; i < lineItemList.Count; i++)
            {
                DestroyLineItem(lineItemList[i].gameObject);
            }
            lineItemList.Clear();
        }


        /// <summary>
        /// 获得点阵数据（会返回压缩过的值）
        /// </summary>
        public int[] GetGraphPoints()
        {
            // Pairs are deduplicated with List.Contains, so the check relies on PointPair
            // equality, and both active and inactive lines are included.
            List<PointPair> list = new List<PointPair>();
            for (int i = 0; i < lineItemList.Count; i++)
            {
                PointPair pair = new PointPair(lineItemList[i].startPoint,lineItemList[i].endPoint);
                if(!list.Contains(pair))
                {
                    list.Add(pair);
                }
            }
            //组合连续线段
            var linePoints = GameUtils.CombindLinePoint(list);

            // After GameUtils.CombindLinePoint merges the pairs, there may be fewer entries than
            // lines; each merged pair is ordered by CombinePoint before being packed into one int.
            int[] linestatus = new int[linePoints.Count];
            for(int i = 0; i<linePoints.Count;i++)
            {
                PointPair pair = linePoints[i];
                Point point = CombinePoint(pair.start , pair.end);
                linestatus[i] = GameUtils.CombinePointToInt(point.x, point.y);
            }
            return linestatus;
        }


        /// <summary>
        /// 压缩当前的DotLineItem数组（横竖布局的）
        /// </summary>
        protected int[] CompressDotLinePoints()
        {
            // Unlike GetGraphPoints, this makes one int per line in lineItemList order, with no
            // deduplication or merging.
            int[] linePoints = new int[lineItemList.Count];
            for (int i = 0; i < lineItemList.Count; i++)
            {
                Point pair = CombinePoint(lineItemList[i].startPoint, lineItemList[i].endPoint);
                linePoints[i] = GameUtils.CombinePointToInt(pair.x, pair.y);
            }
            return linePoints;
        }

        /// <summary>
        /// linePoints的解压缩
        /// </summary>
        protected PointPair[] DecompressDotLinePoints(int[] linePoints)
        {
            // Null or empty input gives an empty array; otherwise each int is split back into two
            // flat indices and then into two grid points, undoing CompressDotLinePoints step by
            // step in reverse.
            if (linePoints == null || linePoints.Length <= 0) { return new PointPair[0]; }

            PointPair[] pairPoints = new PointPair[linePoints.Length];
            for (int i = 0; i < linePoints.Length; i++)
            {
                Point point = GameUtils.SplitIntToPoint(linePoints[i]);
                pairPoints[i] = SplitPoint(point);
            }
            return pairPoints;
        }

        /// <summary>
        /// Hook called once for each newly created dot, before it is stored in dotIemArray.
        /// </summary>
        protected virtual void OnDotItemAdded(DotItem dotItem)
        {
        }

        /// <summary>
        /// Override to return false when the grid should not be built on Start, so that sizing
        /// waits for SetSquarePosition.
        /// </summary>
        protected virtual bool IsAutoMeaure()
        {
            return true;
        }
    }
}
