/*
 * Makes one multi-cell block piece draggable with EasyTouch and snaps it onto a cell grid.
 * setPieceData builds the piece's coloured cells and a matching half-transparent shadow copy under
 * shadowPiece; touch start lifts the piece out of its select-area slot, each held-touch event
 * moves it and moves the shadow onto the nearest cell, and release snaps it there and either
 * places it through the level loader or sends it back. The static fingerIndex is shared by every
 * piece, so only one finger drags one piece at a time. In a guide level only the guided piece may
 * move.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using HedgehogTeam.EasyTouch;

public class BlocksPieceController : MonoBehaviour
{
    /// <summary>
    /// -1000 means no finger is dragging any piece; because the field is static, one piece's drag
    /// blocks every other piece until release.
    /// </summary>
    static int fingerIndex = -1000;

    public GameObject cellPrefab;

    public GameObject shadowPiece;

    public GameObject dragArea;

    public PolygonCollider2D colliderGameArea;

    public PolygonCollider2D colliderSelectArea;

    /// <summary>
    /// Position and scale from before the drag, restored when placement in the game area fails.
    /// </summary>
    private Vector3 oriPos;

    private Vector3 oriScale;

    private BlocksPieceData pieceData;

    private Vector3 selectAreaPos;//选择区域的起始点坐标

    private Vector3 selectAreaScale;//选择区域的缩放比例

    private BlocksLevelLoader levelLoader;

    /// <summary>
    /// One list per row of the piece's cell status grid, with a null entry for each empty cell so
    /// indices match that grid.
    /// </summary>
    private List<List<GameObject>> shadowCells = new List<List<GameObject>>();

    /// <summary>
    /// Grid index the shadow was last shown at, so resetShadow is called only when the index
    /// changes.
    /// </summary>
    private Vector2 lastShadowCellIndex;

    //计算坐标点的偏移
    private Vector3 startPosition;

    private List<BlocksCellController> cells = new List<BlocksCellController>();

    //宽度
    private float pieceWidth;

    //颜色的index
    private int colorIndex;

    //当前是否正在拖动
    private bool isDragging;

    void OnEnable()
    {
        EasyTouch.On_TouchDown += On_TouchDown;
        EasyTouch.On_TouchStart += On_TouchStart;
        EasyTouch.On_TouchUp += On_TouchUp;
    }

    void OnApplicationFocus(bool focus)
    {
        // Regaining focus mid-drag drops the piece where it is, with no extra offset and no sound,
        // so a drag whose touch-up was missed while unfocused still ends.
        if (focus && isDragging)
        {
            processTouchUp(Vector3.zero, false);
        }
    }

    void OnDisable()
    {
        UnsubscribeEvent();
    }

    void OnDestroy()
    {
        UnsubscribeEvent();
    }

    public BlocksPieceData getPieceData(){
        return pieceData;
    }

    public List<List<GameObject>> getShadowCells()
    {
        return shadowCells;
    }

    void UnsubscribeEvent()
    {
        EasyTouch.On_TouchDown -= On_TouchDown;
        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_TouchUp -= On_TouchUp;
    }

    //宽度
    public float getPieceWidth()
    {
        return pieceWidth;
    }

    void On_TouchStart(Gesture gesture)
    {
        // Pieces listed in the loader's hintedIndex stay where the hint put them.
        if (levelLoader.hintedIndex.Contains(pieceData.getPieceIndex()))
        {//被选中，不能再拖动
            return;
        }

        if (gesture.isOverGui)
        {//判断是否碰到了gui
            if (gesture.pickedUIElement == this.gameObject || gesture.pickedUIElement.transform.IsChildOf(this.transform))
            {//是不是被拖动的gameobject
                if (fingerIndex == -1000)
                {
                    if (BlocksGuideManager.instance.isInGuideLevel() && !BlocksGuideManager.instance.isCurrentPiece(getPieceData().getPieceIndex()))
                    {//如果是在引导关卡(那么不允许随便移动)
                        return;
                    }
                    AudioManager.PlayOneShot(eAudioId.audio_shape_Choice);
                    //处理自己的渲染层级
                    levelLoader.setPieceToTop(this);

                    //停止动画
                    BlocksGuideManager.instance.stopAnim();

                    this.oriPos = this.transform.position;
                    this.oriScale = this.transform.localScale;
                    fingerIndex = gesture.fingerIndex;
                    isDragging = true;
                    // A dragged piece is shown at full scale rather than its select-area scale.
                    this.transform.localScale = Vector3.one;

                    // The piece keeps its x and is lifted above the finger by a third of the
                    // select area's world height.
                    Vector3 resultPosition = new Vector3(this.transform.position.x, gesture.GetTouchToWorldPoint(gesture.position).y + BlocksAreaUtils.instance.getGameSelectWorldBounds().y / 3, 0);

                    //处理界限
                    float right = (BlocksAreaUtils.instance.getScreenEdgeInWorld().x * 2 - BlocksAreaUtils.instance.getGameMainWidth()) / 2;
                    // right is half the gap between the screen width in world units (twice the
                    // edge x) and the main area width; the allowed range is the screen inset by
                    // half of it per side. Edge 5 and main width 8 give right 1, so the range is
                    // -4.5 to 4.5.
                    float leftNum = -BlocksAreaUtils.instance.getScreenEdgeInWorld().x + right / 2;
                    float righNum = BlocksAreaUtils.instance.getScreenEdgeInWorld().x - right / 2;

                    // Scales pieceWidth by the world screen width over 1080. With edge 5 a
                    // 540-wide piece is 5 wide, so a centre at -3 would put its left side at -5.5
                    // and is moved to -2.
                    float innerPieceWidth = pieceWidth * 2 * BlocksAreaUtils.instance.getScreenEdgeInWorld().x / 1080;
                    if (resultPosition.x - innerPieceWidth / 2 < leftNum)
                    {
                        resultPosition = new Vector3(leftNum + innerPieceWidth / 2, resultPosition.y, resultPosition.z);
                    }

                    if (resultPosition.x + innerPieceWidth / 2 > righNum)
                    {
                        resultPosition = new Vector3(righNum - innerPieceWidth / 2, resultPosition.y, resultPosition.z);
                    }

                    this.transform.position = resultPosition;
                    // Later moves are measured from this touch point, so the piece keeps its lift
                    // instead of jumping under the finger.
                    startPosition = gesture.GetTouchToWorldPoint(gesture.position);
                    resetCellsScale();
                }
            }
        }
    }

    void On_TouchDown(Gesture gesture)
    {
        if (gesture.isOverGui)
        {
            if (gesture.pickedUIElement == this.gameObject || gesture.pickedUIElement.transform.IsChildOf(transform))
            {
                if (fingerIndex == gesture.fingerIndex)
                {
                    if (BlocksGuideManager.instance.isInGuideLevel() && !BlocksGuideManager.instance.isCurrentPiece(getPieceData().getPieceIndex()))
                    {//如果是在引导关卡(那么不允许随便移动)
                        return;
                    }
                    // Adds the finger's world movement since the last event, then stores the new
                    // touch point for the next one.
                    this.transform.position = this.transform.position + (gesture.GetTouchToWorldPoint(gesture.position) - startPosition);
                    startPosition = gesture.GetTouchToWorldPoint(gesture.position);
                    Vector2 cellIndex = BlocksAreaUtils.instance.getPositionCellIndex(this.transform.localPosition, pieceWidth);
                    Vector3 detaPos = BlocksAreaUtils.instance.getCellPosition(cellIndex) - this.transform.localPosition;
                    // The shadow is a child of the piece, so it is offset by the distance to the
                    // snapped cell; half the width is added because setPieceData lays cells out
                    // centred on the piece's origin.
                    shadowPiece.transform.localPosition = new Vector3(detaPos.x + pieceWidth / 2, detaPos.y, 0);
                    if (cellIndex.x != lastShadowCellIndex.x || cellIndex.y != lastShadowCellIndex.y)
                    {//坐标变了
                        levelLoader.resetShadow(this, BlocksAreaUtils.instance.getPositionCellIndex(this.transform.localPosition, pieceWidth));
                    }
                    lastShadowCellIndex = cellIndex;
                }
            }
        }
    }

    void On_TouchUp(Gesture gesture)
    {
        if (gesture.isOverGui)
        {
            if (gesture.pickedUIElement == this.gameObject || gesture.pickedUIElement.transform.IsChildOf(transform))
            {
                if (fingerIndex == gesture.fingerIndex)
                {
                    processTouchUp(gesture.deltaPosition, true);
                }
            }
        }
    }

    //松手事件
    void processTouchUp(Vector3 deltaPosition, bool playAudio)
    {
        // The drag ends before the guide check, so a blocked release still frees the finger for
        // other pieces.
        fingerIndex = -1000;
        isDragging = false;
        //最后处理坐标，先计算整数
        if (BlocksGuideManager.instance.isInGuideLevel() && !BlocksGuideManager.instance.isCurrentPiece(getPieceData().getPieceIndex()))
        {//如果是在引导关卡(那么不允许随便移动)
            return;
        }
        // The gesture's last delta is applied before snapping; the focus path passes zero.
        this.transform.localPosition += deltaPosition;
        Vector2 cellIndex = BlocksAreaUtils.instance.getPositionCellIndex(this.transform.localPosition, pieceWidth);
        Vector3 detaPos = BlocksAreaUtils.instance.getCellPosition(cellIndex) - this.transform.localPosition;
        shadowPiece.transform.localPosition = new Vector3(detaPos.x + pieceWidth / 2, detaPos.y, 0);
        // Moves the piece by the snap offset onto its cell, then zeroes the shadow so it sits
        // under the piece again.
        this.transform.localPosition = this.transform.localPosition + shadowPiece.transform.localPosition;
        shadowPiece.transform.localPosition = Vector3.zero;


        //放置
        if (BlocksGuideManager.instance.isInGuideLevel() && BlocksGuideManager.instance.isCurrentPiece(getPieceData().getPieceIndex()))
        {//是正在引导的
            // The guided piece is placed only when it lands exactly on its correct row and column;
            // otherwise its cell status is cleared and it returns to its slot.
            if (checkPositionCorrect())
            {
                levelLoader.placeInGameArea(this);
                BlocksGuideManager.instance.increaseIndex();
                levelLoader.checkSuccess();
                if (playAudio)
                {
                    AudioManager.PlayOneShot(eAudioId.audio_shape_complete1);
                }
            }
            else
            {
                levelLoader.clearCellStatus(pieceData.getPieceIndex());
                setToSelectArea();
            }
        }
        else
        {//判断是不是要放在游戏区域
            // A piece whose y is below the select area's start y plus its bounds' y extent counts
            // as not dropped on the board.
            if (this.transform.localPosition.y < BlocksAreaUtils.instance.getSelectAreaStartPos().y + BlocksAreaUtils.instance.getGameSelectBounds().y)
            {//不放在游戏区域
                levelLoader.clearCellStatus(pieceData.getPieceIndex());
                setToSelectArea();
            }
            else
            {//放在游戏区域
                if (!levelLoader.placeInGameArea(this))
                {//放置失败
                    // On a failed placement the piece and its shadow return to where the drag
                    // started, with the old scale.
                    this.transform.position = oriPos;
                    this.transform.localScale = oriScale;
                    this.shadowPiece.transform.position = oriPos;
                    resetCellsScale();
                }
                else
                {
                    if (playAudio)
                    {
                        AudioManager.PlayOneShot(eAudioId.audio_shape_complete1);
                    }
                    levelLoader.checkSuccess();
                }
            }
        }


        // The drag area only catches touches while the piece sits in its select-area slot.
        if (Mathf.Approximately(this.transform.localPosition.x, this.selectAreaPos.x) && Mathf.Approximately(this.transform.localPosition.y, this.selectAreaPos.y))
        {//放回选择区域
            this.dragArea.SetActive(true);
        }
        else
        {
            this.dragArea.SetActive(false);
        }

        BlocksGuideManager.instance.playAnim();
    }

    public void setRenderQueueToNormal()
    {
    }

    public void setRenderQueueToTop()
    {
        RectTransform rt = this.gameObject.GetComponent<RectTransform>();
        // Moving to the last sibling makes the UI draw this piece above the others under the same
        // parent.
        rt.SetAsLastSibling();
    }


    // Use this for initialization
    void Start()
    {

    }

    public void setPieceData(BlocksPieceData pieceData, BlocksLevelLoader levelLoader, float pieceWidth, int colorIndex)
    {
        this.pieceWidth = pieceWidth;
        this.levelLoader = levelLoader;
        this.pieceData = pieceData;
        this.colorIndex = colorIndex;


        List<List<int>> cellsStatus = pieceData.getCellsStatus();

        // One cell's width is the game area width divided by CELL_COUNT, so piece cells line up
        // with board cells.
        float cellWidth = BlocksAreaUtils.instance.getGameAreaWidth() / BlocksAreaUtils.CELL_COUNT;

        shadowCells = new List<List<GameObject>>();//用于重置位置的


        // Cells are laid out with the origin at the horizontal centre and bottom edge of the
        // piece.
        float cellStartX = -pieceWidth / 2 + cellWidth / 2;//最左边的cell坐标
        float cellStartY = cellWidth / 2;//最下面的cell坐标


        //计算缩放比例,eg:单元格是35，最终按照34个像素来计算
        int pixels = (int)(BlocksAreaUtils.instance.getGameAreaWidth() / BlocksAreaUtils.CELL_COUNT * this.transform.localScale.x);
        // The factor shrinks each cell by two on-screen pixels to leave a gap: a 36-pixel cell
        // gives 34/36 ≈ 0.944. pixels is truncated to an int first.
        float deltaPixel = (pixels - 2f) / pixels;

        // Colours are reused cyclically: with 7 colours, colour index 9 picks colour 2.
        Color cellColor = levelLoader.pieceColors[getColorIndex() % levelLoader.pieceColors.Count];
        Color cellShadowColor = new Color(cellColor.r, cellColor.g, cellColor.b, 0.5f);

        //摆放child
        for (int i = 0; i < cellsStatus.Count; i++)
        {
            List<GameObject> inner = new List<GameObject>();
            shadowCells.Add(inner);

            List<int> rows = cellsStatus[i];
            for (int j = 0; j < rows.Count; j++)
            {
                int status = cellsStatus[i][j];
                // Empty positions get a null placeholder so shadowCells keeps the same shape as
                // the status grid.
                if (status < BlocksLevelGenerator.STATUS_TAKED_START)
                {//不占用,不用生成cell
                    inner.Add(null);
                    continue;
                }

                // Row i sets y and column j sets x, so row 0 is the bottom row.
                Vector3 pos = new Vector3(cellStartX + j * cellWidth, cellStartY + i * cellWidth, 0);
                GameObject cell = GameObject.Instantiate(cellPrefab);
                cell.transform.SetParent(this.gameObject.transform);
                cell.transform.localPosition = pos;


                //暂时支持等比例缩小
                cell.transform.localScale = Vector3.one * BlocksAreaUtils.instance.getGameAreaCellScale() * deltaPixel;

                BlocksCellController controller = cell.GetComponent<BlocksCellController>();
                controller.setColor(cellColor);
                controller.enableLight();
                cells.Add(controller);

                //阴影
                GameObject cellShadow = GameObject.Instantiate(cellPrefab);
                // Each occupied cell also gets a half-alpha shadow twin at the same local position
                // under shadowPiece; only these twins go into shadowCells.
                cellShadow.transform.SetParent(shadowPiece.transform);
                cellShadow.transform.localPosition = pos;
                cellShadow.transform.localScale = Vector3.one * BlocksAreaUtils.instance.getGameAreaCellScale() * deltaPixel;
                BlocksCellController shadowController = cellShadow.GetComponent<BlocksCellController>();
                shadowController.setColor(cellShadowColor);

                inner.Add(cellShadow);
            }
        }
    }

    //重置单元格的缩放问题
    void resetCellsScale()
    {
        float deltaPixel = 1;

        // Recomputes the two-pixel gap factor for the current scale, so gaps stay two pixels wide
        // both in the select area and at full size.
        if (this.transform.localScale != Vector3.one)
        {
            int pixels = (int)(BlocksAreaUtils.instance.getGameAreaWidth() / BlocksAreaUtils.CELL_COUNT * this.transform.localScale.x);
            deltaPixel = (pixels - 2f) / pixels;
        }
        else
        {
            int pixels = (int)(BlocksAreaUtils.instance.getGameAreaWidth() / BlocksAreaUtils.CELL_COUNT);
            deltaPixel = (pixels - 2f) / pixels;
        }


        for (int i = 0; i < cells.Count; i++)
        {
            cells[i].transform.localScale = Vector3.one * BlocksAreaUtils.instance.getGameAreaCellScale() * deltaPixel;
        }
        for (int i = 0; i < shadowCells.Count; i++)
        {
            for (int j = 0; j < shadowCells[i].Count; j++)
            {
                if (shadowCells[i][j] != null)
                {
                    shadowCells[i][j].transform.localScale = Vector3.one * BlocksAreaUtils.instance.getGameAreaCellScale() * deltaPixel;
                }
            }
        }


    }


    /// <summary>
    /// Stores the piece's home slot and scale, sizes and positions its drag area, then moves the
    /// piece there; the parameterless overload relies on these stored values.
    /// </summary>
    public void setToSelectArea(Vector3 selectAreaPos, Vector3 selectAreaScale, Vector2 dragAreaRect, Vector2 dragAreaDetaPos)
    {
        this.selectAreaPos = selectAreaPos;
        this.selectAreaScale = selectAreaScale;
        this.dragArea.GetComponent<RectTransform>().sizeDelta = dragAreaRect;
        this.dragArea.transform.localPosition = dragAreaDetaPos;
        setToSelectArea();
    }

    public void setToSelectArea()
    {
        this.gameObject.transform.localPosition = this.selectAreaPos;
        this.gameObject.transform.localScale = this.selectAreaScale;
        this.dragArea.SetActive(true);
        resetCellsScale();
    }

    public Vector3 getSelectAreaStartPos()
    {
        return selectAreaPos;
    }

    public Vector3 getSelectAreaScale()
    {
        return selectAreaScale;
    }

    // Update is called once per frame
    void Update()
    {
    }

    //检查部件的位置是否被正确摆放
    public bool checkPositionCorrect()
    {
        // The index's x is compared with the correct row and its y with the correct column.
        Vector2 index = BlocksAreaUtils.instance.getPositionCellIndex(transform.localPosition, pieceWidth);
        int rowIndex = (int)index.x;
        int columnIndex = (int)index.y;

        if (rowIndex == pieceData.getCorrectRow() && columnIndex == pieceData.getCorrectColumn())
        {
            return true;
        }
        return false;
    }

    //强制设置到正确的位置
    public void setToCorrectPos()
    {
        Vector2 gameAreaStartPos = BlocksAreaUtils.instance.getGameAreaStartPos();
        float cellWidth = BlocksAreaUtils.instance.getOneCellWidth();
        // x puts the piece's centre half its width past its correct column and y puts its bottom
        // on its correct row; start (0,0), cell width 10, column 2, 3 columns and row 1 give (35,
        // 10).
        this.transform.localPosition = new Vector3(gameAreaStartPos.x + pieceData.getCorrectColumn() * cellWidth + pieceData.getColumnCount() * cellWidth / 2, gameAreaStartPos.y + pieceData.getCorrectRow() * cellWidth, 0);
        this.transform.localScale = Vector3.one;
        for (int i = 0; i < cells.Count; i++)
        {
            cells[i].showHintedImage();
        }
        resetCellsScale();
    }

    public int getColorIndex()
    {
        return colorIndex;
    }
}
