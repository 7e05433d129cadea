/*
 * Builds the current tangram level from LevelManager's section and level, lays its pieces out at
 * one shared scale in a centred grid in the select area, and handles placement checks, hints,
 * resets and victory. Awake registers the hint, reset and skip-guide listeners that OnDestroy
 * removes; init runs from Start and again on each reset, destroying the previous pieces first. The
 * public checks take a PieceController and compare it with controllers, whose order matches the
 * level's piece list, as hintedIndex and collision indices assume.
 */
using System.Collections.Generic;
using Hawk;
using UnityEngine;

/**
 * 七巧板游戏场景的控制器
 * 加载关卡, 把拼图摆放到选择区域, 处理碰撞/提示/重置/引导, 判断胜利
 */
public class TangramLevelLoader : MonoBehaviour {

    // 碰撞检测结果: 与边界碰撞 / 无碰撞 (与其他拼图碰撞时为其索引, >= 0)
    public static int COLLISION_EDGE = -1;
    public static int COLLISION_NO = -2;

    public static TangramLevelLoader instance;

    public GameObject piecePrefab;

    // 拼图的父节点
    public GameObject piecePanel;

    // 拼图颜色和对应的阴影颜色, 下标一一对应
    public List<Color> pieceColors = new List<Color>();
    public List<Color> shadowColors = new List<Color>();

    // 拼图纹理, 提示后拼图使用的纹理
    public List<Texture> pieceTextures = new List<Texture>();
    public Texture hintTexture;

    // 每块拼图使用的颜色和纹理的索引
    public List<int> colorsIndex = new List<int>();
    public List<int> texturesIndex = new List<int>();

    // 被提示放好的拼图索引, 不能再移动
    public List<int> hintedIndex = new List<int>();

    // 下标即拼图索引
    private List<PieceController> controllers = new List<PieceController>();

    /// <summary>
    /// Set by checkSuccess and cleared by init, so levelComplete is called once per layout.
    /// </summary>
    private bool isSuccess;

    void Awake() {
        instance = this;
        Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.UI_Game_Hint, hint);
        Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.UI_Game_Reset, refresh);
        Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.UI_Skip_NewbieGuide, skipNewbie);
    }

    void OnDestroy() {
        instance = null;
        Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.UI_Game_Hint, hint);
        Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.UI_Game_Reset, refresh);
        Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.UI_Skip_NewbieGuide, skipNewbie);
    }

    void Start() {
        init();
    }

    public void init() {
        // init also serves reset, so hints, the win flag and earlier pieces are cleared first;
        // refresh copies hintedIndex before calling it.
        hintedIndex.Clear();
        isSuccess = false;
        for (int i = 0; i < controllers.Count; i++) {
            Destroy(controllers[i].gameObject);
        }
        controllers.Clear();

        LevelData levelData = TangramLevelManager.getLevel(LevelManager.currentSection, LevelManager.currentLevel);
        // Without level data the old pieces are already destroyed and nothing is placed; the guide
        // is not set up.
        if (levelData == null) {
            LogUtil.LogError("Tangram level not found: " + LevelManager.currentSection + "-" + LevelManager.currentLevel);
            return;
        }
        List<TangramPieceData> pieces = levelData.getPieces();
        // 重置本关时沿用原来的颜色
        if (colorsIndex.Count != pieces.Count) {
            // checkSuccess clears colorsIndex, so after a win new styles are drawn; another init
            // with the same piece count keeps the old ones.
            initPieceStyle(pieces.Count);
        }

        // 每块拼图相对中心块的包围盒, 以及最大的边长(格子数)
        float maxCells = 1;
        List<Rect> pieceBounds = new List<Rect>();
        for (int i = 0; i < pieces.Count; i++) {
            TangramLevelGenerator.setPieceOutRectangle(pieces[i]);
            Rect bounds = getBounds(pieces[i].getVertexs());
            pieceBounds.Add(bounds);
            // maxCells starts at 1, so the scale divides by at least one cell even when every
            // piece is smaller.
            maxCells = Mathf.Max(maxCells, Mathf.Max(bounds.width, bounds.height));
        }

        // 选择区域: 一行最多 SELECT_AREA_ONE_ROW_COUNT 块
        Vector3 selectCenter = TangramAreaUtils.Instance.getGameSelectCenter();
        Vector2 selectBounds = TangramAreaUtils.Instance.getGameSelectBounds();
        float itemMargin = TangramAreaUtils.Instance.getGameSelectAreaItemMargin();
        float lineMargin = TangramAreaUtils.Instance.getGameSelectAreaLineMargin();
        // With N pieces and row limit R, columns are min(N, R) and rows ceil(N / R), each at least
        // 1: 7 pieces with R = 4 give 4 columns and 2 rows.
        int columnCount = Mathf.Max(1, Mathf.Min(pieces.Count, TangramAreaUtils.SELECT_AREA_ONE_ROW_COUNT));
        int rowCount = Mathf.Max(1, Mathf.CeilToInt(pieces.Count * 1f / TangramAreaUtils.SELECT_AREA_ONE_ROW_COUNT));
        // Margins sit at both ends and between cells: width 10, margin 0.5 and 4 columns give (10
        // - 5 × 0.5) / 4 = 1.875.
        float itemWidth = (selectBounds.x - (columnCount + 1) * itemMargin) / columnCount;
        float itemHeight = (selectBounds.y - (rowCount + 1) * lineMargin) / rowCount;
        // 所有拼图同一缩放, 保持相对大小, 且不超过游戏区域的大小
        float scale = Mathf.Min(Mathf.Min(itemWidth, itemHeight) / maxCells, TangramAreaUtils.Instance.getGameMainScale().x);
        // Example: cells 1.875 by 2, maxCells 3 and main scale 1 give min(1.875 / 3, 1) = 0.625.
        Vector3 selectScale = new Vector3(scale, scale, scale);
        float gameScale = TangramAreaUtils.Instance.getGameMainScale().x;

        for (int i = 0; i < pieces.Count; i++) {
            TangramPieceData piece = pieces[i];
            Rect bounds = pieceBounds[i];
            int row = i / columnCount;
            int column = i % columnCount;
            // 最后一行不满时居中
            int rowItems = Mathf.Min(columnCount, pieces.Count - row * columnCount);
            // 7 pieces in 4 columns leave 3 in the second row, which shifts right by half a cell
            // plus half a margin.
            float rowOffset = (columnCount - rowItems) * (itemWidth + itemMargin) / 2;
            // X counts cells from the area's left edge and Y from its top edge downward, each to
            // the cell centre.
            Vector3 itemCenter = new Vector3(
                selectCenter.x - selectBounds.x / 2 + itemMargin + column * (itemWidth + itemMargin) + itemWidth / 2 + rowOffset,
                selectCenter.y + selectBounds.y / 2 - lineMargin - row * (itemHeight + lineMargin) - itemHeight / 2,
                0);
            // 包围盒中心放在格子中心
            Vector3 selectPos = new Vector3(itemCenter.x - bounds.center.x * scale, itemCenter.y - bounds.center.y * scale, 0);

            // 选择区域的碰撞框: 整个格子, 拼图本地坐标
            float halfW = itemWidth / 2 / scale;
            float halfH = itemHeight / 2 / scale;
            // Example: a cell 1.875 wide at scale 0.625 spans 3 local units, so the box reaches
            // 1.5 either side of the bounds centre.
            List<Vector2> selectColliderPos = new List<Vector2>();
            selectColliderPos.Add(new Vector2(bounds.center.x - halfW, bounds.center.y - halfH));
            selectColliderPos.Add(new Vector2(bounds.center.x + halfW, bounds.center.y - halfH));
            selectColliderPos.Add(new Vector2(bounds.center.x + halfW, bounds.center.y + halfH));
            selectColliderPos.Add(new Vector2(bounds.center.x - halfW, bounds.center.y + halfH));

            GameObject pieceGameObject = Instantiate(piecePrefab, piecePanel.transform);
            pieceGameObject.name = "Piece" + i;
            pieceGameObject.transform.position = selectPos;
            pieceGameObject.transform.localScale = selectScale;
            PieceController controller = pieceGameObject.GetComponent<PieceController>();
            // 拿起时拼图包围盒中心对准手指
            controller.setPieceData(pieces.Count, piece, i, this, false, selectColliderPos, bounds.center.x * gameScale);
            controller.setSelectAreaPosition(selectPos, selectScale, TangramAreaUtils.Instance.getCorrectPosition(piece));
            controller.outRectangle.SetActive(false);
            controllers.Add(controller);
        }

        TangramGuideManager.instance.init(controllers);
        TangramGuideManager.instance.playAnim();
    }

    // 给每块拼图分配颜色和纹理, 尽量不重复
    private void initPieceStyle(int pieceCount) {
        colorsIndex = shuffledIndex(pieceColors.Count, pieceCount);
        texturesIndex = shuffledIndex(pieceTextures.Count, pieceCount);
    }

    /// <summary>
    /// Shuffles 0..optionCount-1, then repeats that order up to count: 3 options, count 5 and
    /// shuffle [2, 0, 1] give [2, 0, 1, 2, 0], so repeats appear only once options run out. Zero
    /// options give an empty list.
    /// </summary>
    private List<int> shuffledIndex(int optionCount, int count) {
        List<int> options = new List<int>();
        for (int i = 0; i < optionCount; i++) {
            options.Add(i);
        }
        for (int i = options.Count - 1; i > 0; i--) {
            // Unity's integer Random.Range excludes its maximum, so i + 1 lets an element keep its
            // place.
            int j = Random.Range(0, i + 1);
            int tmp = options[i];
            options[i] = options[j];
            options[j] = tmp;
        }
        List<int> ret = new List<int>();
        for (int i = 0; i < count && options.Count > 0; i++) {
            ret.Add(options[i % options.Count]);
        }
        return ret;
    }

    /// <summary>
    /// Axis-aligned box of the vertices in the piece data's own units; init compares its size with
    /// maxCells and uses its centre for placement.
    /// </summary>
    private Rect getBounds(List<Vector3> vertexs) {
        float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
        for (int i = 0; i < vertexs.Count; i++) {
            minX = Mathf.Min(minX, vertexs[i].x);
            maxX = Mathf.Max(maxX, vertexs[i].x);
            minY = Mathf.Min(minY, vertexs[i].y);
            maxY = Mathf.Max(maxY, vertexs[i].y);
        }
        return new Rect(minX, minY, maxX - minX, maxY - minY);
    }

    // 把拼图排到最前面
    public void setPieceToTop(PieceController controller) {
        for (int i = 0; i < controllers.Count; i++) {
            controllers[i].setRenderQueueToNormal();
        }
        controller.setRenderQueueToTop();
    }

    // 吸附框是否超出游戏区域
    public bool checkOutRectangleOutSideEdge(PieceController controller) {
        // Each outline vertex is scaled by the main-area unit and offset by the outline's world
        // position, then tested against a square of side getGameMainWidth from the start corner; a
        // coordinate within Mathf.Approximately of an edge counts as inside, so float error on an
        // exact fit does not read as outside.
        List<Vector3> vertexs = controller.getPieceData().getOutRectangleVertexs();
        Vector3 pos = controller.outRectangle.transform.position;
        float unit = TangramAreaUtils.Instance.getGameMainScale().x;
        Vector2 startXY = TangramAreaUtils.Instance.getGameMainStartXY();
        float endX = startXY.x + TangramAreaUtils.Instance.getGameMainWidth();
        float endY = startXY.y + TangramAreaUtils.Instance.getGameMainWidth();
        for (int i = 0; i < vertexs.Count; i++) {
            Vector3 v = vertexs[i] * unit + pos;
            if (!Mathf.Approximately(v.x, startXY.x) && v.x < startXY.x || !Mathf.Approximately(v.x, endX) && v.x > endX
                || !Mathf.Approximately(v.y, startXY.y) && v.y < startXY.y || !Mathf.Approximately(v.y, endY) && v.y > endY) {
                return true;
            }
        }
        return false;
    }

    // 碰撞结果: 其他拼图的索引 / COLLISION_EDGE / COLLISION_NO
    public int checkCollision(PieceController controller) {
        return TangramChcekCollisionUtils.checkCollision(controller, controllers);
    }

    // 所有拼图都放进游戏区域且互不重叠 (拼图面积之和即整个区域) 即胜利
    public void checkSuccess() {
        // After a win, or with no pieces (such as when the level was missing), nothing more is
        // checked.
        if (isSuccess || controllers.Count == 0) {
            return;
        }
        for (int i = 0; i < controllers.Count; i++) {
            if (controllers[i].isInSelectedArea()) {
                return;
            }
        }
        for (int i = 0; i < controllers.Count; i++) {
            if (checkCollision(controllers[i]) != COLLISION_NO) {
                return;
            }
        }
        isSuccess = true;
        colorsIndex.Clear();
        TangramGuideManager.instance.skipGuide();
        LevelManager.levelComplete();
    }

    // 提示: 第一块没放对的拼图放到正确位置, 与它重叠的拼图退回选择区域
    public void hint(HUIEvent huiEvent) {
        // Picks the first piece by index that is not yet hinted and is still in the select area or
        // off its correct position; at most one piece is hinted per call.
        for (int i = 0; i < controllers.Count; i++) {
            PieceController controller = controllers[i];
            if (hintedIndex.Contains(i)) {
                continue;
            }
            if (controller.isInSelectedArea() || !TangramAreaUtils.Instance.checkPositionCorrect(controller.transform.position, controller.getPieceData().getCenterIndex())) {
                controller.setToCorrectPos();
                hintedIndex.Add(i);
                int other;
                // Repeats while checkCollision returns a piece index (>= 0) and sends that piece
                // back to the select area; an edge or no-collision result ends the loop.
                while ((other = checkCollision(controller)) >= 0) {
                    controllers[other].setToSelectArea();
                }
                break;
            }
        }
        // Runs even when no piece was hinted, so a hint that completes the board also finishes the
        // level.
        checkSuccess();
    }

    // 重置: 重新开始本关, 保留已提示的拼图
    public void refresh(HUIEvent huiEvent) {
        // init empties hintedIndex, so the copy is put back afterwards and those pieces are moved
        // to their correct positions again.
        List<int> hints = new List<int>(hintedIndex);
        init();
        hintedIndex = hints;
        for (int i = 0; i < hintedIndex.Count; i++) {
            controllers[hintedIndex[i]].setToCorrectPos();
        }
    }

    public void skipNewbie(HUIEvent huiEvent) {
        TangramGuideManager.instance.skipGuide();
    }
}
