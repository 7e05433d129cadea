/*
 * Builds and runs one blocks puzzle level. It reads the level data for the current section and
 * level, copies the board into a grid of cell statuses, lays out one piece object per piece in a
 * selection area, and draws the board outlines with line renderers. The grid gameAreaCellsStatus
 * is the state that all the placement methods share: placeInGameArea checks it and writes it,
 * resetCellStatusForPiece rewrites one piece's cells, clearCellStatus erases a piece, and
 * checkSuccess scans it for free cells. Awake must fill the palettes before Start calls init. The
 * hint, reset and skip-guide UI events lead to hint, refresh and skipNewbie.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Hawk;
using UnityEngine.SceneManagement;

public class BlocksLevelLoader : MonoBehaviour
{

    /// <summary>
    /// Instantiated once per piece in init, and it must carry a BlocksPieceController, because the
    /// GetComponent result is used without a null check.
    /// </summary>
    public GameObject piecePrefab;

    /// <summary>
    /// One controller per piece, in the order they are laid out in the selection area. init
    /// destroys and empties this list before rebuilding it, and getPieceController searches it by
    /// piece index.
    /// </summary>
    private List<BlocksPieceController> controllers = new List<BlocksPieceController>();

    /// <summary>
    /// Grid indexed [row][column] with CELL_COUNT rows and columns. A free cell holds
    /// STATUS_NOT_TAKED, a covered cell holds the index of the piece on it, and any other level
    /// status, such as STATUS_NO_CELL, is copied unchanged from the level.
    /// </summary>
    private List<List<int>> gameAreaCellsStatus;

    public BlocksBackgroundManager backgroundManager;

    public BlocksLevelGenerator levelGenerator;
    
    public GameObject edgePrefab;

    /// <summary>
    /// Parent of every piece object, so the positions computed in init are local to this panel.
    /// </summary>
    public GameObject piecePanel;

    /// <summary>
    /// Outline objects created by the last init, destroyed and cleared before new ones are made.
    /// </summary>
    private List<GameObject> edgeGameObjects = new List<GameObject>();

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so a second loader that wakes up would replace the
    /// first.
    /// </summary>
    public static BlocksLevelLoader instance;

    /// <summary>
    /// Texture for the polygon at index 0, the outer outline; edgeInside is used for every other
    /// polygon.
    /// </summary>
    public Texture edgeNormal;
    public Texture edgeInside;

    /// <summary>
    /// Palettes keyed by piece count, from 3 to 10. Each palette holds exactly as many colours as
    /// its key, and a key can have several palettes to choose from.
    /// </summary>
    public Dictionary<int, List<List<Color>>> colors = new Dictionary<int, List<List<Color>>>();

    /// <summary>
    /// Palette for the current level. init fills it only while it is null or empty, so a reset
    /// keeps the same colours, and checkSuccess empties it so the next level picks again.
    /// </summary>
    public List<Color> pieceColors = new List<Color>();
    /// <summary>
    /// Fills colors with fixed palettes parsed from #RRGGBBAA strings through parseColorStr. Keys 3
    /// to 8 have several palettes; keys 9 and 10 have one each.
    /// </summary>
    private void initColors()
    {
        colors[3] = new List<List<Color>>();
        colors[3].Add(new List<Color>());
        colors[3][0].Add(parseColorStr("#fc4c4cff"));
        colors[3][0].Add(parseColorStr("#f2c700ff"));
        colors[3][0].Add(parseColorStr("#00d9c7ff"));

        colors[3].Add(new List<Color>());
        colors[3][1].Add(parseColorStr("#f2c700ff"));
        colors[3][1].Add(parseColorStr("#ff9600ff"));
        colors[3][1].Add(parseColorStr("#0ec9ffff"));

        colors[3].Add(new List<Color>());
        colors[3][2].Add(parseColorStr("#e92d8fff"));
        colors[3][2].Add(parseColorStr("#8cda0dff"));
        colors[3][2].Add(parseColorStr("#f2c700ff"));

        colors[3].Add(new List<Color>());
        colors[3][3].Add(parseColorStr("#f2c700ff"));
        colors[3][3].Add(parseColorStr("#577fffff"));
        colors[3][3].Add(parseColorStr("#00d9c7ff"));


        colors[4] = new List<List<Color>>();
        colors[4].Add(new List<Color>());
        colors[4][0].Add(parseColorStr("#fc4c4cff"));
        colors[4][0].Add(parseColorStr("#f2c700ff"));
        colors[4][0].Add(parseColorStr("#0ec9ffff"));
        colors[4][0].Add(parseColorStr("#8cda0dff"));

        colors[4].Add(new List<Color>());
        colors[4][1].Add(parseColorStr("#ff9600ff"));
        colors[4][1].Add(parseColorStr("#f2c700ff"));
        colors[4][1].Add(parseColorStr("#577fffff"));
        colors[4][1].Add(parseColorStr("#8cda0dff"));

        colors[4].Add(new List<Color>());
        colors[4][2].Add(parseColorStr("#00d9c7ff"));
        colors[4][2].Add(parseColorStr("#e92d8fff"));
        colors[4][2].Add(parseColorStr("#f2c700ff"));
        colors[4][2].Add(parseColorStr("#0ec9ffff"));

        colors[5] = new List<List<Color>>();
        colors[5].Add(new List<Color>());
        colors[5][0].Add(parseColorStr("#fc4c4cff"));
        colors[5][0].Add(parseColorStr("#f2c700ff"));
        colors[5][0].Add(parseColorStr("#0ec9ffff"));
        colors[5][0].Add(parseColorStr("#8cda0dff"));
        colors[5][0].Add(parseColorStr("#ff9600ff"));

        colors[5].Add(new List<Color>());
        colors[5][1].Add(parseColorStr("#ff9600ff"));
        colors[5][1].Add(parseColorStr("#8cda0dff"));
        colors[5][1].Add(parseColorStr("#0ec9ffff"));
        colors[5][1].Add(parseColorStr("#577fffff"));
        colors[5][1].Add(parseColorStr("#e92d8fff"));

        colors[5].Add(new List<Color>());
        colors[5][2].Add(parseColorStr("#577fffff"));
        colors[5][2].Add(parseColorStr("#d649ffff"));
        colors[5][2].Add(parseColorStr("#f2c700ff"));
        colors[5][2].Add(parseColorStr("#e92d8fff"));
        colors[5][2].Add(parseColorStr("#00d9c7ff"));

        colors[6] = new List<List<Color>>();
        colors[6].Add(new List<Color>());
        colors[6][0].Add(parseColorStr("#fc4c4cff"));
        colors[6][0].Add(parseColorStr("#f2c700ff"));
        colors[6][0].Add(parseColorStr("#0ec9ffff"));
        colors[6][0].Add(parseColorStr("#8cda0dff"));
        colors[6][0].Add(parseColorStr("#ff9600ff"));
        colors[6][0].Add(parseColorStr("#577fffff"));

        colors[6].Add(new List<Color>());
        colors[6][1].Add(parseColorStr("#d649ffff"));
        colors[6][1].Add(parseColorStr("#f2c700ff"));
        colors[6][1].Add(parseColorStr("#0ec9ffff"));
        colors[6][1].Add(parseColorStr("#8cda0dff"));
        colors[6][1].Add(parseColorStr("#ff9600ff"));
        colors[6][1].Add(parseColorStr("#00d9c7ff"));

        colors[6].Add(new List<Color>());
        colors[6][2].Add(parseColorStr("#fc4c4cff"));
        colors[6][2].Add(parseColorStr("#f2c700ff"));
        colors[6][2].Add(parseColorStr("#0ec9ffff"));
        colors[6][2].Add(parseColorStr("#00d9c7ff"));
        colors[6][2].Add(parseColorStr("#ff9600ff"));
        colors[6][2].Add(parseColorStr("#577fffff"));

        colors[7] = new List<List<Color>>();
        colors[7].Add(new List<Color>());
        colors[7][0].Add(parseColorStr("#fc4c4cff"));
        colors[7][0].Add(parseColorStr("#f2c700ff"));
        colors[7][0].Add(parseColorStr("#0ec9ffff"));
        colors[7][0].Add(parseColorStr("#8cda0dff"));
        colors[7][0].Add(parseColorStr("#ff9600ff"));
        colors[7][0].Add(parseColorStr("#577fffff"));
        colors[7][0].Add(parseColorStr("#d649ffff"));

        colors[7].Add(new List<Color>());
        colors[7][1].Add(parseColorStr("#d649ffff"));
        colors[7][1].Add(parseColorStr("#f2c700ff"));
        colors[7][1].Add(parseColorStr("#0ec9ffff"));
        colors[7][1].Add(parseColorStr("#8cda0dff"));
        colors[7][1].Add(parseColorStr("#ff9600ff"));
        colors[7][1].Add(parseColorStr("#00d9c7ff"));
        colors[7][1].Add(parseColorStr("#8bacffff"));

        colors[8] = new List<List<Color>>();
        colors[8].Add(new List<Color>());
        colors[8][0].Add(parseColorStr("#fc4c4cff"));
        colors[8][0].Add(parseColorStr("#f2c700ff"));
        colors[8][0].Add(parseColorStr("#0ec9ffff"));
        colors[8][0].Add(parseColorStr("#8cda0dff"));
        colors[8][0].Add(parseColorStr("#ff9600ff"));
        colors[8][0].Add(parseColorStr("#577fffff"));
        colors[8][0].Add(parseColorStr("#d649ffff"));
        colors[8][0].Add(parseColorStr("#e92d8fff"));

        colors[8].Add(new List<Color>());
        colors[8][1].Add(parseColorStr("#d649ffff"));
        colors[8][1].Add(parseColorStr("#f2c700ff"));
        colors[8][1].Add(parseColorStr("#0ec9ffff"));
        colors[8][1].Add(parseColorStr("#8cda0dff"));
        colors[8][1].Add(parseColorStr("#ff9600ff"));
        colors[8][1].Add(parseColorStr("#00d9c7ff"));
        colors[8][1].Add(parseColorStr("#8bacffff"));
        colors[8][1].Add(parseColorStr("#e92d8fff"));

        colors[9] = new List<List<Color>>();
        colors[9].Add(new List<Color>());
        colors[9][0].Add(parseColorStr("#fc4c4cff"));
        colors[9][0].Add(parseColorStr("#f2c700ff"));
        colors[9][0].Add(parseColorStr("#0ec9ffff"));
        colors[9][0].Add(parseColorStr("#8cda0dff"));
        colors[9][0].Add(parseColorStr("#ff9600ff"));
        colors[9][0].Add(parseColorStr("#577fffff"));
        colors[9][0].Add(parseColorStr("#d649ffff"));
        colors[9][0].Add(parseColorStr("#e92d8fff"));
        colors[9][0].Add(parseColorStr("#00d9c7ff"));



        // The only 10-colour palette, colors[10][0], is also the fallback that initPieceColors
        // uses when no palette matches the piece count.
        colors[10] = new List<List<Color>>();
        colors[10].Add(new List<Color>());
        colors[10][0].Add(parseColorStr("#fc4c4cff"));
        colors[10][0].Add(parseColorStr("#f2c700ff"));
        colors[10][0].Add(parseColorStr("#0ec9ffff"));
        colors[10][0].Add(parseColorStr("#8cda0dff"));
        colors[10][0].Add(parseColorStr("#ff9600ff"));
        colors[10][0].Add(parseColorStr("#577fffff"));
        colors[10][0].Add(parseColorStr("#d649ffff"));
        colors[10][0].Add(parseColorStr("#e92d8fff"));
        colors[10][0].Add(parseColorStr("#00d9c7ff"));
        colors[10][0].Add(parseColorStr("#8bacffff"));
    }

    /// <summary>
    /// Runs before Start, so the palettes exist by the time init needs them in initPieceColors.
    /// </summary>
    private void Awake()
    {

        BlocksLevelLoader.instance = this;

        // The same three handler methods are removed in OnDestroy, so the event manager holds no
        // callbacks to a destroyed loader.
        Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.UI_Game_Hint, hint);
        Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.UI_Game_Reset, refresh);
        Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.UI_Skip_NewbieGuide, skipNewbie);
        initColors();
    }

    /// <summary>
    /// Undoes Awake: clears the static instance and removes the three UI listeners.
    /// </summary>
    private void OnDestroy()
    {
        BlocksLevelLoader.instance = null;
        Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.UI_Game_Hint, hint);
        Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.UI_Game_Reset, refresh);
        Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.UI_Skip_NewbieGuide, skipNewbie);
    }

    /// <summary>
    /// Builds the first level after Awake has registered the listeners and filled the palettes.
    /// </summary>
    void Start()
    {
        init();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Indices of the pieces that hint has snapped into their correct place. init clears this list,
    /// and refresh saves and restores it around init so hinted pieces stay placed.
    /// </summary>
    public List<int> hintedIndex = new List<int>();

    /// <summary>
    /// Rebuilds the whole level. It destroys the old pieces, loads the level data, resets the grid,
    /// sizes and places the new pieces in the selection area, redraws the outlines, and restarts
    /// the guide with the new controllers.
    /// </summary>
    public void init()
    {
        this.hintedIndex.Clear();
        // count is read once before the loop, and each pass removes index 0, so the list ends
        // empty after count passes. Destroy removes the objects at the end of the frame.
        for (int i = 0, count = this.controllers.Count; i < count; i++)
        {
            BlocksPieceController controller = controllers[0];
            controllers.RemoveAt(0);
            Destroy(controller.gameObject);
        }
        float gameAreaWidth = BlocksAreaUtils.instance.getGameAreaWidth();
        Vector2 gameAreaStartPos = BlocksAreaUtils.instance.getGameAreaStartPos();
        // The level always comes from LevelManager's current section and level, so these must be
        // set before init runs.
        BlocksLevelData levelData = BlocksLevelManager.getLevel(LevelManager.currentSection, LevelManager.currentLevel);
        this.backgroundManager.setLevelData(levelData);
        // The grid is rebuilt before any piece exists, so every board cell of a piece starts free
        // again.
        this.initGameAreaCellStatus(levelData);
        //生成碎片数据
        List<BlocksPieceData> pieceDatas = BlocksLevelGenerator.generatePieceData(levelData);

        // Largest row or column count over all pieces. It fixes one scale shared by every piece,
        // so that the biggest piece fits its slot; for example, pieces of 2x3 and 4x1 give
        // maxCount 4.
        int maxCount = 0;
        for (int i = 0; i < pieceDatas.Count; i++)
        {
            maxCount = Mathf.Max(maxCount, pieceDatas[i].getColumnCount());
            maxCount = Mathf.Max(maxCount, pieceDatas[i].getRowCount());
        }
        // A palette is chosen only when none is kept, so reset and hint keep the level's colours.
        if (this.pieceColors == null || this.pieceColors.Count == 0)
        {
            this.initPieceColors(pieceDatas.Count);
        }

        //防止碎片过大 在选择区域无法放置下
        Vector2 gameSelectBounds = BlocksAreaUtils.instance.getGameSelectBounds();
        // Up to ONEROW_MAX_COUNT pieces fit in one row. Beyond that there are two rows with
        // ceil(n/2) columns; for example, 7 pieces give 2 rows of 4 columns, with indices 0-3 in
        // the top row and 4-6 in the second.
        int rowCount = 1;
        int columnCount = pieceDatas.Count;
        if (pieceDatas.Count > BlocksAreaUtils.ONEROW_MAX_COUNT)
        {
            rowCount = 2;
            columnCount = Mathf.CeilToInt(pieceDatas.Count * 1.0f / rowCount);
        }
        // Slot width is the area width minus the gaps between columns, shared by the columns. For
        // example, a width of 1000 with a margin of 20 and 4 columns gives (1000 - 3*20) / 4 =
        // 235.
        float itemWidth = (gameSelectBounds.x - (float)(columnCount - 1) * BlocksAreaUtils.instance.getGameSelectAreaItemMargin()) / columnCount;
        float itemHeith = (gameSelectBounds.y) / rowCount;
        if (rowCount == 2)
        {
            // With two rows, one line margin between the rows is taken out of the height before it
            // is split.
            itemHeith = (gameSelectBounds.y - BlocksAreaUtils.instance.getGameSelectAreaLineMargin()) / rowCount;
        }

        // Scale that makes maxCount unscaled cells fit the smaller side of a slot. If a slot were
        // 235 by 200, with maxCount 4 and a cell of 50 pixels, the scale would be 200 / 4 / 50 =
        // 1.
        float scale = Mathf.Min(itemHeith, itemWidth) / maxCount / BlocksAreaUtils.CELL_ORI_WIDTH_PIXEL;

        // x of the first slot, moved half a slot in from the left edge of the area; every later
        // slot moves right by itemWidth plus the margin.
        float startWidth = BlocksAreaUtils.instance.getSelectAreaStartPos().x + (itemWidth / 2);

        // y of the bottom of the top row, which is the top of the area minus one slot height.
        // Later rows move down from here.
        float startHeight = BlocksAreaUtils.instance.getSelectAreaStartPos().y + BlocksAreaUtils.instance.getGameSelectBounds().y - itemHeith;

        // The order depends only on the level number, so the same level always lays out its pieces
        // the same way. The loop is bounded by pieceDatas.Count, which equals randomDatas.Count
        // because randomDatas is a copy.
        List<BlocksPieceData> randomDatas = this.randomPieces(LevelManager.currentLevel, pieceDatas);
        for (int i = 0; i < pieceDatas.Count; i++)
        {
            BlocksPieceData pieceData = randomDatas[i];
            float localWidth = pieceData.getColumnCount() * BlocksAreaUtils.CELL_ORI_WIDTH_PIXEL * scale;
            float localHeight = pieceData.getRowCount() * BlocksAreaUtils.CELL_ORI_WIDTH_PIXEL * scale;
            //如果是选择区域第二行的元素 且一共有奇数个元素 且为行首第一个元素 那么行首向左缩短半格
            if (i / columnCount != 0 && pieceDatas.Count % 2 != 0 && i % columnCount == 0)
            {
                startWidth += (itemWidth + BlocksAreaUtils.instance.getGameSelectAreaItemMargin()) / 2;
            }
            //选择区域碎片的左侧距离start的偏移量为OneCellWidth+Margin的整数倍数
            float selectStartX = startWidth + (i % columnCount) * itemWidth + (i % columnCount) * BlocksAreaUtils.instance.getGameSelectAreaItemMargin();
            float selectStartY = startHeight - (i / columnCount) * (itemHeith);

            if (i / columnCount != 0)
            {
                // Rows after the first also drop by the line margin that the height calculation
                // reserved.
                selectStartY = startHeight - (i / columnCount) * (itemHeith)-BlocksAreaUtils.instance.getGameSelectAreaLineMargin();
            }
            // The piece is centred vertically in its slot by adding half of the slot height that
            // the piece leaves unused.
            Vector3 pos = new Vector3(selectStartX, selectStartY + (itemHeith - localHeight) / 2, 0);
            GameObject pieceGameObject = GameObject.Instantiate(this.piecePrefab);
            pieceGameObject.transform.SetParent(this.piecePanel.transform);
            pieceGameObject.transform.localPosition = pos;
            pieceGameObject.transform.localScale = new Vector3(scale, scale, scale);
            pieceGameObject.name = "Piece" + pieceData.getPieceIndex();
            BlocksPieceController controller = pieceGameObject.GetComponent<BlocksPieceController>();
            // The width passed is the piece's column count in game-area cell widths, and i is its
            // slot in the selection area.
            controller.setPieceData(pieceData, this, pieceData.getColumnCount() * BlocksAreaUtils.instance.getOneCellWidth(), i);
            // Offset from the piece's position to the slot's left edge and to the bottom of the
            // slot, divided by the scale so that it, like the slot size, is in unscaled piece
            // units.
            Vector2 pieceAreaOffset = (Vector2)(new Vector3(-itemWidth / 2, -(itemHeith - localHeight) / 2) / scale);
            controller.setToSelectArea(pieceGameObject.transform.localPosition, pieceGameObject.transform.localScale, new Vector2(itemWidth, itemHeith) / scale, pieceAreaOffset);
            this.controllers.Add(controller);
        }

        //清理上一个生成的边线控制点对象
        for (int m = 0; m < edgeGameObjects.Count; m++)
        {
            GameObject.Destroy(edgeGameObjects[m]);
        }
        edgeGameObjects.Clear();
        //生成边线控制点
        List<List<Vector3>> points = BlocksLevelGenerator.getSelectColliderPos1(levelData.getCellsStatus());
        Vector2 gameAreaOffset = BlocksAreaUtils.instance.getGameAreaStartPos();
        Vector3 toBase = new Vector3(gameAreaOffset.x, gameAreaOffset.y, 0);
        for (int i = 0; i < points.Count; i++)
        {
            List<Vector3> singlePolygon = points[i];
            // Polygons of three points or fewer are skipped; this also keeps the Count - 2 index
            // below valid. The lists are changed in place.
            if (singlePolygon.Count <= 3)
            {
                continue;
            }
            //获取偏移量
            for (int j = 0; j < singlePolygon.Count; j++)
            {
                singlePolygon[j] = singlePolygon[j] + toBase;
            }

            GameObject edgeGameObject = GameObject.Instantiate(this.edgePrefab, this.gameObject.transform);

            edgeGameObjects.Add(edgeGameObject);
            LineRenderer lineRenderer = edgeGameObject.GetComponent<LineRenderer>();
            //外圈的索引为0
            if (i == 0)
            {
                lineRenderer.material.mainTexture = this.edgeNormal;
            }
            else
            {
                lineRenderer.material.mainTexture = this.edgeInside;
            }
            //设置首点和尾点为外点 避免颜色错位
            Vector3 outPoint = Vector3.Lerp(singlePolygon[0], singlePolygon[singlePolygon.Count - 2], 0.5f);
            singlePolygon.Insert(0, outPoint);
            singlePolygon.RemoveAt(singlePolygon.Count - 1);
            singlePolygon.Add(outPoint);
            lineRenderer.positionCount = singlePolygon.Count;
            lineRenderer.SetPositions(singlePolygon.ToArray());
        }
        // Runs after every init, refresh included, so the guide always works with the current
        // controllers.
        BlocksGuideManager.instance.init(this.controllers);
        BlocksGuideManager.instance.playAnim();
    }

    /// <summary>
    /// 打乱碎片位置 奇数关卡头尾调换 偶数关卡交错插序
    /// </summary>
    /// <param name="level"></param>
    /// <param name="oriPieces"></param>
    /// <returns></returns>
    private List<BlocksPieceData> randomPieces(int level, List<BlocksPieceData> oriPieces)
    {
        // Works on a copy, so the caller's list keeps its order; with fewer than two pieces,
        // neither loop runs.
        List<BlocksPieceData> randomDatas = new List<BlocksPieceData>(oriPieces);

        bool isEven = level % 2 == 0;


        // Even levels swap every other pair taken from the two ends. With 6 pieces 0-5: count 0
        // swaps 0 and 5, count 1 is skipped, count 2 swaps 2 and 3, giving 5,1,3,2,4,0.
        if (isEven)
        {
            for (int count = 0; count < randomDatas.Count / 2; count++)
            {
                if (count % 2 == 0)
                {
                    int frontIndex = count;
                    int backIndex = randomDatas.Count - 1 - count;
                    BlocksPieceData tempData = randomDatas[frontIndex];
                    randomDatas[frontIndex] = randomDatas[backIndex];
                    randomDatas[backIndex] = tempData;
                }
            }
        }
        else
        {
            // Odd levels swap position count with |n-1-2*count| mod n. With 6 pieces: count 0
            // swaps 0 and 5, count 1 swaps 1 and 3, count 2 swaps 2 and 1, giving 5,2,3,1,4,0.
            for (int count = 0; count < randomDatas.Count / 2; count++)
            {
                int frontIndex = count;
                int backIndex = Mathf.Abs(randomDatas.Count - 1 - 2 * count) % randomDatas.Count;
                BlocksPieceData tempData = randomDatas[frontIndex];
                randomDatas[frontIndex] = randomDatas[backIndex];
                randomDatas[backIndex] = tempData;
            }
        }
        return randomDatas;
    }


    /// <summary>
    /// 初始化游戏区域单元格状态矩阵
    /// </summary>
    /// <param name="levelData"></param>
    private void initGameAreaCellStatus(BlocksLevelData levelData)
    {
        // The level grid must have at least CELL_COUNT rows and columns. Cells at
        // STATUS_TAKED_START or above hold a piece of the solution and start free; every other
        // status is copied unchanged.
        List<List<int>> levelStatus = levelData.getCellsStatus();
        this.gameAreaCellsStatus = new List<List<int>>();
        for (int i = 0; i < BlocksAreaUtils.CELL_COUNT; i++)
        {
            List<int> rowData = new List<int>();
            for (int j = 0; j < BlocksAreaUtils.CELL_COUNT; j++)
            {
                if ((levelStatus[i][j] >= BlocksLevelGenerator.STATUS_TAKED_START))
                {
                    rowData.Add(BlocksLevelGenerator.STATUS_NOT_TAKED);
                }
                else
                {
                    rowData.Add(levelStatus[i][j]);
                }
            }
            this.gameAreaCellsStatus.Add(rowData);
        }
    }

    /// <summary>
    /// 初始化关卡数据
    /// </summary>
    /// <returns></returns>
    private BlocksLevelData initLevelData()
    {
        // Builds a fixed 10x10 grid with every cell at STATUS_TAKED_START and the 2x2 top-left
        // corner set to STATUS_NO_CELL.
        BlocksLevelData levelData = new BlocksLevelData();
        List<List<int>> levelStatus = new List<List<int>>();
        for (int i = 0; i < 10; i++)
        {
            List<int> rowData = new List<int>();
            for (int j = 0; j < 10; j++)
            {
                rowData.Add(BlocksLevelGenerator.STATUS_TAKED_START);
            }
            levelStatus.Add(rowData);
        }
        levelStatus[0][0] = BlocksLevelGenerator.STATUS_NO_CELL;
        levelStatus[0][1] = BlocksLevelGenerator.STATUS_NO_CELL;
        levelStatus[1][0] = BlocksLevelGenerator.STATUS_NO_CELL;
        levelStatus[1][1] = BlocksLevelGenerator.STATUS_NO_CELL;
        levelData.setCellsStatus(levelStatus);
        return levelData;
    }

    /// <summary>
    /// 尝试将碎片放置在游戏区域中
    /// 更改碎片的位置并重写游戏区域的单元格状态
    /// 还需要调整单元格的区域使其吸附单元格边界
    /// </summary>
    /// <param name="controller"></param>
    /// <returns></returns>
    public bool placeInGameArea(BlocksPieceController controller)
    {
        // Turns the piece's local position into a (row, column) cell index; x is the row and y is
        // the column.
        Vector2 currentPositionData = BlocksAreaUtils.instance.getPositionCellIndex(controller.transform.localPosition, controller.getPieceWidth());
        int topRowIndex = (int)currentPositionData.x;
        int rightColumnIndex = (int)currentPositionData.y;
        BlocksPieceData pieceData = controller.getPieceData();
        // The whole bounding box must lie on the grid, empty corners included. The negative test
        // uses the float values, so a value such as -0.4 is rejected even though the int cast
        // would make it 0.
        if (currentPositionData.x < 0 || topRowIndex + pieceData.getRowCount() - 1 >= BlocksAreaUtils.CELL_COUNT || currentPositionData.y < 0 || rightColumnIndex + pieceData.getColumnCount() - 1 >= BlocksAreaUtils.CELL_COUNT)
        {
            return false;
        }
        List<List<int>> pieceCellStatus = pieceData.getCellsStatus();
        for (int i = 0; i < pieceData.getRowCount(); i++)
        {
            for (int j = 0; j < pieceData.getColumnCount(); j++)
            {
                // Only cells that belong to the piece's shape are checked. Each must land on a
                // free cell or on a cell this piece already covers, so a piece dropped near its
                // old place does not block itself, while NO_CELL cells and other pieces reject the
                // move.
                if (pieceCellStatus[i][j] == pieceData.getPieceIndex() && gameAreaCellsStatus[topRowIndex + i][rightColumnIndex + j] != BlocksLevelGenerator.STATUS_NOT_TAKED && gameAreaCellsStatus[topRowIndex + i][rightColumnIndex + j] != pieceData.getPieceIndex())
                {
                    return false;
                }
            }
        }
        // The grid is written only after every cell has passed, so a rejected drop leaves it
        // unchanged.
        this.resetCellStatusForPiece(pieceData, topRowIndex, rightColumnIndex);
        return true;
    }

    /// <summary>
    /// Moves a piece in the grid: every cell it covered is freed, then its shape is written with
    /// its top-left at rowIndex and cloumnIndex. It checks neither bounds nor overlap, so callers
    /// must pass a valid position.
    /// </summary>
    public void resetCellStatusForPiece(BlocksPieceData pieceData, int rowIndex, int cloumnIndex)
    {
        List<List<int>> pieceStatus = pieceData.getCellsStatus();
        this.logCurrentCellsStatus();
        //清除原有的区域状态
        clearCellStatus(pieceData.getPieceIndex());
        this.logCurrentCellsStatus();
        //写入关卡信息
        for (int i = 0; i < pieceData.getRowCount(); i++)
        {
            for (int j = 0; j < pieceData.getColumnCount(); j++)
            {
                if (pieceStatus[i][j] == pieceData.getPieceIndex())
                {
                    this.gameAreaCellsStatus[rowIndex + i][cloumnIndex + j] = pieceData.getPieceIndex();
                }
            }
        }
        this.logCurrentCellsStatus();
    }

    /// <summary>
    /// 根据当前碎片的位置更新阴影的状态
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="cellIndex"></param>
    public void resetShadow(BlocksPieceController controller, Vector2 cellIndex)
    {
        // Shadow objects are indexed like the piece's own cell grid.
        List<List<GameObject>> shadows = controller.getShadowCells();
        int topRowIndex = (int)cellIndex.x;
        int rightColumnIndex = (int)cellIndex.y;
        BlocksPieceData pieceData = controller.getPieceData();
        List<List<int>> pieceCellStatus = pieceData.getCellsStatus();
        for (int i = 0; i < pieceData.getRowCount(); i++)
        {
            for (int j = 0; j < pieceData.getColumnCount(); j++)
            {
                // A shadow is shown only for a shape cell that lands inside the grid on a free
                // cell or on this piece's own cell. Every other entry is hidden when it exists, so
                // a shape cell landing on a free cell must have a shadow object, but other entries
                // may be null.
                if (pieceCellStatus[i][j] == pieceData.getPieceIndex() && topRowIndex + i >= 0 && topRowIndex + i < BlocksAreaUtils.CELL_COUNT && rightColumnIndex + j >= 0 && rightColumnIndex + j < BlocksAreaUtils.CELL_COUNT)
                {
                    if (gameAreaCellsStatus[topRowIndex + i][rightColumnIndex + j] == BlocksLevelGenerator.STATUS_NOT_TAKED || gameAreaCellsStatus[topRowIndex + i][rightColumnIndex + j] == pieceData.getPieceIndex())
                    {
                        shadows[i][j].SetActive(true);
                    }
                    else
                    {
                        if (shadows[i][j] != null)
                        {
                            shadows[i][j].SetActive(false);
                        }
                    }
                }
                else
                {
                    if (shadows[i][j] != null)
                    {
                        shadows[i][j].SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 将某个碎片的状态从所有单元格中擦除
    /// </summary>
    /// <param name="pieceIndex"></param>
    public void clearCellStatus(int pieceIndex)
    {
        // Has no effect when no cell holds pieceIndex.
        for (int i = 0; i < this.gameAreaCellsStatus.Count; i++)
        {
            for (int j = 0; j < gameAreaCellsStatus[i].Count; j++)
            {
                if (this.gameAreaCellsStatus[i][j] == pieceIndex)
                {
                    this.gameAreaCellsStatus[i][j] = BlocksLevelGenerator.STATUS_NOT_TAKED;
                }
            }
        }
    }

    /// <summary>
    /// 游戏收尾函数 判断游戏是否胜利 
    /// </summary>
    public void checkSuccess()
    {
        // Stops at the first free cell. NO_CELL cells do not count as free, so only the board
        // cells have to be covered. Every row is assumed to be as long as row 0.
        this.logCurrentCellsStatus();
        for (int i = 0; i < gameAreaCellsStatus.Count; i++)
        {
            for (int j = 0; j < gameAreaCellsStatus[0].Count; j++)
            {
                if (gameAreaCellsStatus[i][j] == BlocksLevelGenerator.STATUS_NOT_TAKED)
                {
                    return;
                }
            }
        }
        // A new empty list makes the next init choose a new palette.
        this.pieceColors = new List<Color>();
        BlocksGuideManager.instance.skipGuide();
        LevelManager.levelComplete();
    }

    /// <summary>
    /// 日志打印游戏单元格信息
    /// </summary>
    private void logCurrentCellsStatus()
    {
        // Builds a text picture of the grid, last row first, with the values of each row separated
        // by spaces.
        string result = string.Empty;
        for (int i = gameAreaCellsStatus.Count - 1; i >= 0; i--)
        {
            List<int> statusData = gameAreaCellsStatus[i];
            string rowLog = string.Empty;
            for (int j = 0; j < statusData.Count; j++)
            {
                rowLog = rowLog + " " + gameAreaCellsStatus[i][j];
            }
            result = result + "\n" + rowLog;
        }
    }

    /// <summary>
    /// Handler for the skip-guide UI event; it only ends the guide.
    /// </summary>
    public void skipNewbie(HUIEvent huiEvent)
    {
        BlocksGuideManager.instance.skipGuide();
    }
    /// <summary>
    /// 最后一个无法自动吸附的解决方案
    /// </summary>
    /// <param name="huiEvent"></param>
    public void hint(HUIEvent huiEvent)
    {
        // Snaps the first piece in layout order that is not in its correct place. setToCorrectPos
        // must come before clearPieceArea, because clearPieceArea reads the piece's new position
        // to find which pieces to push out. When every piece is already correct, nothing moves,
        // but success is still checked.
        for (int i = 0; i < this.controllers.Count; i++)
        {
            if (!this.controllers[i].checkPositionCorrect())
            {
                this.controllers[i].setToCorrectPos();
                this.hintedIndex.Add(this.controllers[i].getPieceData().getPieceIndex());
                BlocksPieceData pieceData = this.controllers[i].getPieceData();
                this.clearPieceArea(this.controllers[i]);
                this.resetCellStatusForPiece(pieceData, pieceData.getCorrectRow(), pieceData.getCorrectColumn());
                break;
            }
        }
        this.checkSuccess();
    }

    /// <summary>
    /// 清除放置碎片区域上已有的碎片 让被放置碎片吸附放置区域 丢弃被清理掉的碎片
    /// </summary>
    /// <param name="controller"></param>
    public void clearPieceArea(BlocksPieceController controller)
    {
        // Has no bounds check, so the piece must already sit fully on the grid, as it does after
        // setToCorrectPos.
        Vector2 currentPositionData = BlocksAreaUtils.instance.getPositionCellIndex(controller.transform.localPosition, controller.getPieceWidth());
        int topRowIndex = (int)currentPositionData.x;
        int rightColumnIndex = (int)currentPositionData.y;
        BlocksPieceData pieceData = controller.getPieceData();
        List<List<int>> pieceCellStatus = pieceData.getCellsStatus();
        for (int i = 0; i < pieceData.getRowCount(); i++)
        {
            for (int j = 0; j < pieceData.getColumnCount(); j++)
            {
                // Any other piece found under this piece's shape is sent back to the selection
                // area and erased from the grid at once. Later cells of that same piece then no
                // longer match, so each piece is rejected only once. Every index in the grid must
                // belong to a controller, because the lookup result is not checked for null.
                if (pieceCellStatus[i][j] >= BlocksLevelGenerator.STATUS_TAKED_START && gameAreaCellsStatus[topRowIndex + i][rightColumnIndex + j] >= BlocksLevelGenerator.STATUS_TAKED_START && gameAreaCellsStatus[topRowIndex + i][rightColumnIndex + j] != pieceData.getPieceIndex())
                {
                    int pieceIndex = gameAreaCellsStatus[topRowIndex + i][rightColumnIndex + j];
                    BlocksPieceController controllerToReject = this.getPieceController(pieceIndex);
                    controllerToReject.setToSelectArea();
                    clearCellStatus(pieceIndex);
                }
            }
        }
    }

    /// <summary>
    /// Linear search by piece index; returns null when no controller matches.
    /// </summary>
    public BlocksPieceController getPieceController(int pieceIndex)
    {
        for (int i = 0; i < this.controllers.Count; i++)
        {
            if (this.controllers[i].getPieceData().getPieceIndex() == pieceIndex)
            {
                return this.controllers[i];
            }
        }
        return null;
    }
    public void refresh(HUIEvent huiEvent)
    {
        // Copied before init, because init clears hintedIndex.
        List<int> hintIndex = new List<int>(this.hintedIndex);
        this.init();
        this.hintedIndex = hintIndex;
        // The rebuilt grid is empty and every new piece sits in the selection area, so the hinted
        // pieces are snapped and written without any overlap check. The palette is kept because
        // init only replaces an empty one.
        for (int i = 0; i < this.controllers.Count; i++)
        {
            if (this.hintedIndex.Contains(this.controllers[i].getPieceData().getPieceIndex()))
            {
                this.controllers[i].setToCorrectPos();
                Vector2 currentPositionData = BlocksAreaUtils.instance.getPositionCellIndex(this.controllers[i].transform.localPosition, this.controllers[i].getPieceWidth());
                int topRowIndex = (int)currentPositionData.x;
                int rightColumnIndex = (int)currentPositionData.y;
                this.resetCellStatusForPiece(this.controllers[i].getPieceData(), topRowIndex, rightColumnIndex);
            }
        }
    }

    /// <summary>
    /// 返回首页
    /// </summary>
    public void toHome()
    {
        // Loads the scene named Home by name, so that scene must be in the build.
        SceneManager.LoadScene("Home");
    }
    /// <summary>
    /// Lowers every piece first and then raises this one, so only one piece is drawn on top at a
    /// time.
    /// </summary>
    public void setPieceToTop(BlocksPieceController controller)
    {
        for (int i = 0; i < this.controllers.Count; i++)
        {
            this.controllers[i].setRenderQueueToNormal();
        }
        controller.setRenderQueueToTop();
    }

    /// <summary>
    /// Returns whatever TryParseHtmlString wrote to the out value; the success flag is not checked.
    /// </summary>
    public static Color parseColorStr(string hexColor)
    {
        Color newCol = new Color();
        ColorUtility.TryParseHtmlString(hexColor, out newCol);
        return newCol;
    }

    private void initPieceColors(int pieceCount)
    {
        // Random.Range with int bounds excludes the upper bound, so the index is always a valid
        // palette. pieceColors then refers to the same list object that is stored in colors.
        if (colors.ContainsKey(pieceCount))
        {
            List<List<Color>> colorsOptionsList = colors[pieceCount];

            if (colorsOptionsList.Count != 0)
            {
                int index = UnityEngine.Random.Range(0, colorsOptionsList.Count);
                this.pieceColors = colorsOptionsList[index];
            }
        }
        // No palette has the piece count as its key, for example 2 or 12 pieces, so the single
        // 10-colour palette is used.
        if (this.pieceColors == null || this.pieceColors.Count == 0)
        {
            this.pieceColors = colors[10][0];
            LogUtil.Log("pieceColors");
        }
    }
}
