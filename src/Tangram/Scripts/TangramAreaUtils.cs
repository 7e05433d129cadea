/*
 * Measures the play-board panel and the piece-selection panel in world space once and caches the
 * results, which other scripts reach through the static Instance set in Awake. The board is
 * treated as a square whose side is the shorter edge of its panel. The square is centered on the
 * panel's position and split into CELL_COUNT by CELL_COUNT cells. Its bottom-left start point,
 * cell unit and piece scale are all derived from that side. Grid helpers convert between world
 * positions and row-major cell indexes counted from the bottom-left. Each getter treats a zero
 * value as not yet computed, so a result that really is zero is recomputed on every call.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * 这个脚本获取屏幕内不同区域的信息 
 * 为后续计算屏幕相关信息提升性能 便于重复使用
 * 
 */
public class TangramAreaUtils : MonoBehaviour {

    public GameObject gameAreaPanel;

    public GameObject selectAreaPanel;

    // 游戏主区域的padding百分比
    public static float AREA_P_GAME_MAIN_PADDING = 0.1f;

    // 游戏CELL的数量, 方形区域一个轴的count
    public static int CELL_COUNT = 10;

    // 竖屏下，选择布局一行显示的数量
    public static int SELECT_AREA_ONE_ROW_COUNT = 6;

    // 选择布局边界padding的比例
    public static float SELECTION_AREA_PADDING_PERCENT = 1/ (SELECT_AREA_ONE_ROW_COUNT*6);

    /// <summary>
    /// Assigned in Awake, so other components can read it only after this component has awoken.
    /// </summary>
    public static TangramAreaUtils Instance;

    // 屏幕边界
    private Vector3 worldScreenInfo = Vector3.zero;

    // 游戏主区域的center位置
    private Vector3 gameMainCenter = Vector3.zero;
    // 游戏主区域的宽度
    float gameMainWidth = 0;

    // 游戏主区域的左下角的起始位置
    private Vector2 gameMainStartXY = Vector2.zero;
    private Vector3 gameMainScale = Vector3.zero;

    // 选择布局区域的center位置
    private Vector3 gameSelectCenter = Vector3.zero;
    // 游戏选择区域的范围
    private Vector2 gameSelectBounds = Vector2.zero;
    // 选择区域item的margin
    float gameSelectAreaItemMargin = 0;
    //选择区域行间距
    float gameSelectAreaLineMargin = 0;


    // 主区域的3d边界弯曲
    List<Vector3> gameAreaEdgeVertexs = new List<Vector3>();
    int[] gameAreaEdgeTriangles = null;


    void Awake() {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start() {
    }

    /// <summary>
    /// Converts the screen's top-right pixel corner to world space through the main camera and
    /// caches the first non-zero result.
    /// </summary>
    public Vector3 getScreenEdgeInWorld() {
        if (worldScreenInfo.Equals(Vector3.zero)) {
            Vector3 worldInfo = new Vector3(Screen.width, Screen.height, 0);
            worldScreenInfo = Camera.main.ScreenToWorldPoint(worldInfo);
        }
        return worldScreenInfo;
    }

    // 获取主游戏区域的信息
    public Vector3 getGameMainCenter() {
        if (gameMainCenter == Vector3.zero) {
            gameMainCenter = gameAreaPanel.transform.position;
        }
        return gameMainCenter;
    }

    // 获取主游戏区域的宽度
    public float getGameMainWidth() {
        if (gameMainWidth == 0) {
            RectTransform rect = gameAreaPanel.GetComponent<RectTransform>();
            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so the first
            // difference is the panel's width and the second its height. Taking the smaller keeps
            // the board square and inside the panel.
            gameMainWidth = Mathf.Min(corners[2].x - corners[1].x, corners[1].y - corners[0].y);
        }
        return gameMainWidth;
    }

    // 获取游戏主区域的左边起始位置
    public Vector2 getGameMainStartXY() {
        if (gameMainStartXY == Vector2.zero) {
            Vector3 mainCenter = getGameMainCenter();
            float width = getGameMainWidth();
            // Bottom-left corner of the square board centered on the panel position; for a center
            // at (0, 1) and a width of 5 this gives (-2.5, -1.5).
            gameMainStartXY = new Vector2(mainCenter.x - width / 2, mainCenter.y - width / 2);
        }
        return gameMainStartXY;
    }

    // 获取游戏主区域拼图显示的时候的 uint scale大小
    public Vector3 getGameMainScale() {
        if (gameMainScale == Vector3.zero) {
            float width = getGameMainWidth();
            // One cell's side length on every axis, so a piece mesh built in cell units spans
            // whole cells; a width of 5 with 10 cells gives 0.5.
            gameMainScale = new Vector3(width / CELL_COUNT, width / CELL_COUNT, width / CELL_COUNT);
        }
        return gameMainScale;
    }

    // 根据oriPos使其和网格对齐后获取新的位置 
    public Vector3 adjustPosition(Vector3 oriPos) {
        Vector2 startXY = getGameMainStartXY();
        float unit = getGameMainWidth() / CELL_COUNT;
        // The C# remainder keeps the sign of the dividend, so adding unit and taking the remainder
        // again keeps the offset in [0, unit) for points left of or below the board too. With
        // start x -2.5 and unit 0.5, x 0.1 gives offset 0.1 and x -2.6 gives offset 0.4.
        float offsetX = ((oriPos.x - startXY.x) % unit + unit) % unit;
        float offsetY = ((oriPos.y - startXY.y) % unit + unit) % unit;
        // Shifting by half a cell minus the offset lands on the center of the cell that holds the
        // point: x 0.1 becomes 0.25 and x -2.6 becomes -2.75, while z is left unchanged.
        float deltaX = unit / 2 - offsetX;
        float deltaY = unit / 2 - offsetY;
        return new Vector3(oriPos.x + deltaX, oriPos.y + deltaY, oriPos.z);
    }

    // 获取游戏选择区域的center位置
    public Vector3 getGameSelectCenter() {
        if (gameSelectCenter == Vector3.zero) {
            gameSelectCenter = selectAreaPanel.transform.position;
        }
        return gameSelectCenter;
    }

    // 获取游戏选择区域的范围
    public Vector2 getGameSelectBounds() {
        if (gameSelectBounds == Vector2.zero) {
            Vector3 worldScreenInfo = getScreenEdgeInWorld();
            RectTransform rect = selectAreaPanel.GetComponent<RectTransform>();
            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            float height = corners[1].y - corners[0].y;
            float width = corners[2].x - corners[1].x;
            // Width and height come from the panel's world corners in the same corner order used
            // for the board; the z component is dropped when stored as a Vector2.
            gameSelectBounds = new Vector3(width, height);
        }
        return gameSelectBounds;
    }

    // 获取游戏选择区域的item间的间隔
    public float getGameSelectAreaItemMargin() {
        if (gameSelectAreaItemMargin == 0) {
            Vector2 bounds = getGameSelectBounds();
            // The item gap is one eighth of one row slot's share of the width: with 6 per row and
            // a width of 4.8, 4.8 / 48 = 0.1.
            gameSelectAreaItemMargin = bounds.x * (1f / (SELECT_AREA_ONE_ROW_COUNT * 8));
        }
        return gameSelectAreaItemMargin;
    }

    // 获取游戏选择区域的行间距
    public float getGameSelectAreaLineMargin() {
        if (gameSelectAreaLineMargin == 0) {
            Vector2 bounds = getGameSelectBounds();
            // The line gap is one sixteenth of the selection panel's height.
            gameSelectAreaLineMargin = bounds.y * (1f / 16);
        }
        return gameSelectAreaLineMargin;
    }

    // 获取背景游戏主区域3D的边框顶点
    public List<Vector3> getGameAreaEdgeVertexs() {
        // A null triangle array marks that the edge data has not been built, so the four corner
        // vertices are appended only once per instance.
        if (gameAreaEdgeTriangles == null) {
            generateGameEdge();
        }
        return gameAreaEdgeVertexs;
    }

    private void generateGameEdge() {
        Vector3 ScreenInfo = getScreenEdgeInWorld();
        Vector2 startXY = getGameMainStartXY();
        float width = getGameMainWidth();
        // Corners are added counter-clockwise from bottom-left, then bottom-right, top-right and
        // top-left, all at z 0.
        gameAreaEdgeVertexs.Add(new Vector3(startXY.x, startXY.y, 0));
        gameAreaEdgeVertexs.Add(new Vector3(startXY.x + width, startXY.y, 0));
        gameAreaEdgeVertexs.Add(new Vector3(startXY.x + width, startXY.y + width, 0));
        gameAreaEdgeVertexs.Add(new Vector3(startXY.x, startXY.y + width, 0));
        gameAreaEdgeTriangles = new int[] { 0, 1, 9, 9, 1, 8, 8, 1, 2, 7, 8, 2, 3, 7, 2, 6, 7, 3, 4, 6, 3, 3, 6, 4 };
    }

    // 获取背景游戏主区域3D的边框三角形
    public int[] getGameAreaEdgeTriangles() {
        if (gameAreaEdgeTriangles == null) {
            generateGameEdge();
        }
        return gameAreaEdgeTriangles;
    }

    /// <summary>
    /// Copies only the x and y of each point into a new array of the same length.
    /// </summary>
    private Vector2[] V3ToV2(Vector3[] tmp) {
        Vector2[] tmp2 = new Vector2[tmp.Length];
        for (int i = 0; i < tmp.Length; i++) {
            tmp2[i] = new Vector2(tmp[i].x, tmp[i].y);
        }
        return tmp2;
    }

    // 当位置移动放下后，将拼图块 对齐 check是否正确移动
    public bool checkPositionCorrect(Vector3 pos, int cellIndex) {
        Vector2 startXY = getGameMainStartXY();
        float unit = getGameMainWidth() / CELL_COUNT;
        // Points outside the board's square are rejected before any cell math, and points exactly
        // on the border count as inside.
        if (pos.x < startXY.x || pos.x > startXY.x + getGameMainWidth()
            || pos.y < startXY.y || pos.y > startXY.y + getGameMainWidth()) {
            return false;
        }
        int posX = (int)((pos.x - startXY.x) / unit);
        int posY = (int)((pos.y - startXY.y) / unit);
        // Cells are numbered row by row from the bottom-left: with unit 0.5, an offset of (1.3,
        // 0.7) gives column 2, row 1 and index 12.
        int posIndex = posY * CELL_COUNT + posX;
        return posIndex == cellIndex;
    }

    // 获取拼图纠正后的位置
    public Vector3 getCorrectPosition(TangramPieceData pieceData) {
        int index = pieceData.getCenterIndex();
        Vector2 startXY = getGameMainStartXY();
        float unit = getGameMainWidth() / CELL_COUNT;
        // Inverts the indexing of checkPositionCorrect: index 12 with 10 cells gives column 2, row
        // 1, and the returned point is that cell's center at z 0.
        int posX = (int)(index % CELL_COUNT);
        int posY = (int)(index / CELL_COUNT);
        Vector3 newPos = new Vector3(startXY.x + posX * unit + unit / 2, startXY.y + posY * unit + unit / 2, 0);
        return newPos;
    }
}
