/*
 * Converts between the game board's 9 by 9 cell grid and positions, and measures the board and the
 * candidate selection panel from their RectTransforms. Awake publishes the component through the
 * static instance, which other classes read, so it must have run before any of them asks for a
 * size. Each measurement is computed on first request and cached in a field whose starting value
 * (zero, or a far negative pair) marks it as not yet computed, so a measurement that really equals
 * that value is recomputed on every call. getCellPosition and getPositionCellIndex share one
 * convention: an index vector holds the row in x and the column in y.
 */
using UnityEngine;

public class BlocksAreaUtils : MonoBehaviour
{

    public static BlocksAreaUtils instance;
    public GameObject gameAreaPanel;
    public GameObject selectAreaPanel;

    /// <summary>
    /// Cells per board side, so row and column indexes run from 0 to 8.
    /// </summary>
    public static int CELL_COUNT = 9;

    /// <summary>
    /// Width of a cell prefab at scale 1, used to turn the board's cell width into a scale factor.
    /// </summary>
    public static float CELL_ORI_WIDTH_PIXEL = 100;

    public static int ONEROW_MAX_COUNT = 6;

    private Vector3 worldScreenInfo = Vector3.zero;

    //游戏主区域的左下角，计算一次就行，不用多算
    private Vector2 gameAreaStartPos = new Vector2(-10000f, -10000f);
    private float gameAreaWidth = 0;
    private float gameMainWidth = 0;
    private float pixelToWorldScale = 0;
    private float oneCellWidth = 0;

    private float gameAreaCellScale = 0;

    private float gameSelectAreaItemMargin = 0;
    private float gameSelectAreaLineMargin = 0;
    private Vector2 gameSelectBounds = Vector2.zero;
    private Vector2 gameSelectWorldBounds = Vector2.zero;
    //游戏候选区域本物体的左下角
    private Vector2 selectAreaStartPos = new Vector2(-1000f, -1000f);



    void Awake()
    {
        instance = this;
    }


    public Vector3 getScreenEdgeInWorld()
    {
        // Converts the screen's top-right pixel to world space with the main camera, and reuses
        // that result for as long as it is not zero.
        if (worldScreenInfo.Equals(Vector3.zero))
        {
            var screenWH = new Vector3(Screen.width, Screen.height, 0);
            worldScreenInfo = Camera.main.ScreenToWorldPoint(screenWH);
        }
        return worldScreenInfo;
    }

    public float getGameAreaWidth()
    {
        if (gameAreaWidth == 0)
        {
            var gameMainRect = gameAreaPanel.GetComponent<RectTransform>();
            // The board is square, so its side is the shorter panel edge: a 1000 by 800 panel
            // gives 800.
            gameAreaWidth = Mathf.Min(gameMainRect.rect.width, gameMainRect.rect.height);
        }
        return gameAreaWidth;
    }

    public float getGameMainWidth()
    {
        if (gameMainWidth == 0)
        {
            var gameMainRect = gameAreaPanel.GetComponent<RectTransform>();
            var rectWorldPoints = new Vector3[4];
            gameMainRect.GetWorldCorners(rectWorldPoints);
            // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that
            // order, so corner 2 minus corner 1 gives the world width and corner 1 minus corner 0
            // gives the world height.
            gameMainWidth = Mathf.Min(rectWorldPoints[2].x - rectWorldPoints[1].x, rectWorldPoints[1].y - rectWorldPoints[0].y);
        }
        return gameMainWidth;
    }


    //游戏区域左下角的坐标
    public Vector2 getGameAreaStartPos()
    {
        if (gameAreaStartPos.x == -10000f && gameAreaStartPos.y == -10000f)
        {
            var gameMainRect = gameAreaPanel.GetComponent<RectTransform>();
            //相对于父节点下的坐标
            //这里没有考虑scale
            var localStartPosX = gameAreaPanel.transform.localPosition.x + (gameMainRect.rect.width - getGameAreaWidth()) / 2;
            // Together with the x line above, this centers the square inside the panel: for a 1000
            // by 800 panel the side is 800, so x shifts by 100 and y by 0.
            var localStartPosY = gameAreaPanel.transform.localPosition.y + (gameMainRect.rect.height - getGameAreaWidth()) / 2;
            gameAreaStartPos = new Vector2(localStartPosX, localStartPosY);
        }
        return gameAreaStartPos;
    }

    //屏幕上的1像素等于多少世界坐标
    public float getPixelToWorldScale()
    {
        if (pixelToWorldScale == 0)
        {
            var gameAreaWidth = getGameAreaWidth();
            // Treats the visible world width as twice the right screen edge's x, which holds when
            // the camera is centered on x = 0.
            pixelToWorldScale = 2 * getScreenEdgeInWorld().x / Screen.width;
        }
        return pixelToWorldScale;
    }

    public float getOneCellWidth()
    {
        if (oneCellWidth == 0)
        {
            oneCellWidth = getGameAreaWidth() / CELL_COUNT;
        }
        return oneCellWidth;
    }


    public float getGameAreaCellScale()
    {
        if (gameAreaCellScale == 0)
        {
            // Cell side divided by the prefab's 100-pixel width: an 810 side gives 90 per cell and
            // a scale of 0.9.
            gameAreaCellScale = getGameAreaWidth() / CELL_COUNT / CELL_ORI_WIDTH_PIXEL;
        }
        return gameAreaCellScale;
    }


    public Vector2 getGameSelectBounds()
    {
        if (gameSelectBounds == Vector2.zero)
        {

            var gameSelectRect = selectAreaPanel.GetComponent<RectTransform>();
            gameSelectBounds = new Vector2(gameSelectRect.rect.width, gameSelectRect.rect.height);
        }
        return gameSelectBounds;
    }


    public Vector2 getGameSelectWorldBounds()
    {
        if (gameSelectWorldBounds == Vector2.zero)
        {

            var gameSelectRect = selectAreaPanel.GetComponent<RectTransform>();
            var rectWorldPoints = new Vector3[4];
            gameSelectRect.GetWorldCorners(rectWorldPoints);
            var worldHeight = rectWorldPoints[1].y - rectWorldPoints[0].y;
            var worldWidth = rectWorldPoints[2].x - rectWorldPoints[1].x;
            // The Vector3 is narrowed to a Vector2 on assignment, which drops z.
            gameSelectWorldBounds = new Vector3(worldWidth, worldHeight);
        }
        return gameSelectWorldBounds;
    }


    public float getGameSelectWorldStartX()
    {
        // Not cached, so each call reads the panel's current world corners and returns the
        // bottom-left x.
        var gameSelectRect = selectAreaPanel.GetComponent<RectTransform>();
        var rectWorldPoints = new Vector3[4];
        gameSelectRect.GetWorldCorners(rectWorldPoints);
        return rectWorldPoints[0].x;
    }


    public Vector2 getSelectAreaStartPos()
    {
        if (selectAreaStartPos.x == -1000f && selectAreaStartPos.y == -1000f)
        {
            selectAreaStartPos = new Vector2(selectAreaPanel.transform.localPosition.x, selectAreaPanel.transform.localPosition.y);
        }
        return selectAreaStartPos;
    }


    public float getGameSelectAreaItemMargin()
    {
        if (gameSelectAreaItemMargin == 0)
        {
            var bounds = getGameSelectBounds();
            // Splits the width into 48 parts, eight for each of the six item slots in a row: a
            // width of 960 gives 20.
            gameSelectAreaItemMargin = bounds.x * (1 / (ONEROW_MAX_COUNT * 8f));
        }
        return gameSelectAreaItemMargin;
    }


    public float getGameSelectAreaLineMargin()
    {
        if (gameSelectAreaLineMargin == 0)
        {
            var bounds = getGameSelectBounds();
            // One sixteenth of the panel height, so a height of 320 gives 20.
            gameSelectAreaLineMargin = bounds.y * 1 / 16f;
        }
        return gameSelectAreaLineMargin;
    }

    //根据索引获得位置
    public Vector3 getCellPosition(Vector2 cellIndex)
    {
        var pieceCellWidth = getGameAreaWidth() / CELL_COUNT;
        Vector2 startPos = getGameAreaStartPos();
        // The column (index y) moves along x and the row (index x) moves along y. With a side of
        // 900 and a start of (0,0), index (2,3) maps to (300,200).
        return new Vector3(startPos.x + cellIndex.y * pieceCellWidth, startPos.y + cellIndex.x * pieceCellWidth, 0);
    }

    public Vector2 getPositionCellIndex(Vector3 pos, float pieceWidth)
    {
        // Shifts only x, to the left by half the given width, before rounding, so a piece is
        // located by a point half its width to its left.
        pos = new Vector3(pos.x - pieceWidth / 2, pos.y, pos.z);
        return getPositionCellIndex(pos);
    }

    public Vector2 getPositionCellIndex(Vector3 pos)
    {
        int column = 0;
        float cellWidth = getGameAreaWidth() / CELL_COUNT;
        Vector2 gameAreaStartPos = getGameAreaStartPos();
        // The cast truncates toward zero, so the adjustments below round to the nearest cell on
        // both sides of the start.
        column = (int)((pos.x - gameAreaStartPos.x) / cellWidth);
        if (pos.x - gameAreaStartPos.x > 0)
        {
            // A remainder of at least half a cell rounds up: with 100-unit cells an offset of 250
            // becomes column 3, while 240 stays at 2.
            if (pos.x - gameAreaStartPos.x - column * cellWidth >= cellWidth / 2)
            {
                //多加半个格子
                column++;
            }
        }
        else if (pos.x - gameAreaStartPos.x < 0)
        {
            // For a negative offset the truncated column is zero or negative. An offset of -60
            // gives 0 and then -1, -160 gives -1 and then -2, and -30 stays at 0.
            if (Mathf.Abs(pos.x - gameAreaStartPos.x) + column * cellWidth >= cellWidth / 2)
            {
                //多加半个格子
                column--;
            }
        }
        //行
        int row = (int)((pos.y - gameAreaStartPos.y) / cellWidth);
        if (pos.y - gameAreaStartPos.y > 0)
        {
            if (pos.y - gameAreaStartPos.y - row * cellWidth >= cellWidth / 2)
            {
                //多加半个格子
                row++;
            }
        }
        //保证小于0的情况下，也是正确的行列数
        else if (pos.y - gameAreaStartPos.y < 0)
        {
            if (Mathf.Abs(pos.y - gameAreaStartPos.y) + row * cellWidth >= cellWidth / 2)
            {
                //多加半个格子
                row--;
            }
        }
        // Packed as (row, column), the same order getCellPosition reads.
        return new Vector2(row, column);
    }

}
