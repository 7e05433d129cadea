/*
 * Runs the tutorial on a guide level, one piece at a time, for the piece at currentIndex in the
 * list passed to init. It moves a hand from the piece's spot in the candidate area to where the
 * piece belongs on the board, and shows faded highlight cells at that target. increaseIndex moves
 * on to the next piece and replaces the highlights, and isCurrentPiece tells which piece the
 * player should drag. skipGuide ends the guide for the rest of this instance's life. Positions
 * come from BlocksAreaUtils, so its instance must be ready first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BlocksGuideManager : MonoBehaviour
{

    public static BlocksGuideManager instance;
    private List<BlocksPieceController> controllers = new List<BlocksPieceController>();
    /// <summary>
    /// Position in controllers of the piece being taught; at or past the list's count, the guide is
    /// finished.
    /// </summary>
    private int currentIndex = 0;

    public Sprite fingerNormal;
    public Sprite fingerPressed;

    public GameObject GuidePiecePanel;
    public GameObject cellPrefab;
    List<BlocksCellController> cells;
    public GameObject fingerIns;
    public GuideHand guideHand;
    /// <summary>
    /// Once skipGuide sets this, isInGuideLevel returns false and the guiding methods do nothing.
    /// </summary>
    private bool isSkipNewbie = false;

    void Awake()
    {
        instance = this;
    }
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void init(List<BlocksPieceController> controllers)
    {
        this.controllers = controllers;

    }

    public void playAnim()
    {
        if (!isInGuideLevel() || currentIndex >= controllers.Count)
        {
            return;
        }

        // A hand animation that is already running is not restarted, so calls made while it plays
        // are ignored.
        if (guideHand.IsAnimRunning())
        {
            return;
        }
        var controller = controllers[currentIndex];
        var pd = controller.getPieceData();
        //最后目标位置应该是棋子位于棋盘上的第一个位置的位置，找出左下角的点
        var gameStartPos = BlocksAreaUtils.instance.getGameAreaStartPos();
        var gameCellWidth = BlocksAreaUtils.instance.getOneCellWidth();
        // Bottom-left corner of the piece's target cells: with a start of (0,0), a cell width of
        // 100, column 2 and row 3, this is (200,300).
        Vector3 endPos = new Vector3(gameStartPos.x + pd.getCorrectColumn() * gameCellWidth, gameStartPos.y + pd.getCorrectRow() * gameCellWidth, 0);
        //其次，要对齐棋子中心的位置
        float offsetX = pd.getColumnCount() / 2f * (BlocksAreaUtils.instance.getGameAreaWidth() / BlocksAreaUtils.CELL_COUNT);
        float offsetY = pd.getRowCount() / 2f * (BlocksAreaUtils.instance.getGameAreaWidth() / BlocksAreaUtils.CELL_COUNT);
        // Adds half the piece's size so the hand ends on the piece's center: a 2-column, 3-row
        // piece adds (100,150), which gives (300,450).
        var endPosTarget = endPos + new Vector3(offsetX, offsetY, 0);

        //本来要用startPos.y+controller.getSelectAreaStartPos().y，但有时候候选区的棋子不一定是在最底部
        var gameSelectStartPos = controller.getSelectAreaStartPos()+new Vector3(0,offsetY * controller.getSelectAreaScale().y,0);
        // Both points are set as local positions and read back as world positions, because the
        // hand animation takes world points. The finger is left at the target.
        fingerIns.transform.localPosition = (gameSelectStartPos);
        var pos1 = fingerIns.transform.position;
        fingerIns.transform.localPosition = (endPosTarget - new Vector3(0, 0, 0));
        var pos2 = fingerIns.transform.position;
        guideHand.StartMoveAnimCoroutine(new Vector3[] { pos1, pos2 }, 1, 1);

        // Highlights are created only on the first call; later pieces get theirs from
        // increaseIndex.
        if(cells == null)
        {
            generateShinePieceAnim();
        }

    }

    public void increaseIndex()
    {
        currentIndex++;
        // Expects cells to exist, which requires generateShinePieceAnim to have run through
        // playAnim. The previous piece's highlights are stopped and destroyed before the next
        // piece's are made.
        for (int i = cells.Count - 1; i >= 0; i--)
        {
            cells[i].stopAnim();
            Destroy(cells[i].gameObject);
        }
        cells.Clear();
        if (currentIndex >= controllers.Count)
        {
            return;
        }
        generateShinePieceAnim();

    }


    private void generateShinePieceAnim()
    {
        var controller = controllers[currentIndex];
        var pd = controller.getPieceData();
        var cellStatus = pd.getCellsStatus();
        float pieceCellWidth = BlocksAreaUtils.instance.getGameAreaWidth() / BlocksAreaUtils.CELL_COUNT;


        cells = new List<BlocksCellController>();
        // The color index wraps around the palette with modulo, and alpha then drops to 0.5 for
        // the hint.
        Color colorOri = BlocksLevelLoader.instance.pieceColors[controller.getColorIndex() % BlocksLevelLoader.instance.pieceColors.Count];
        Color color1 = new Color(colorOri.r, colorOri.g, colorOri.b, 0.5f);
        for (int i = 0; i < cellStatus.Count; i++)
        {
            var row = cellStatus[i];
            for (int j = 0; j < row.Count; j++)
            {
                var info = cellStatus[i][j];
                if (info < BlocksLevelGenerator.STATUS_TAKED_START)
                {
                    continue;
                }

                // Half a cell is added so each highlight sits at its own cell's center, while the
                // hand target uses the whole piece's center.
                Vector3 startPos = (BlocksAreaUtils.instance.getGameAreaStartPos() + new Vector2(pieceCellWidth / 2, pieceCellWidth / 2));
                Vector3 pos = startPos + new Vector3((pd.getCorrectColumn() + j) * pieceCellWidth, (pd.getCorrectRow() + i) * pieceCellWidth, 0);
                var cellItem = GameObject.Instantiate(cellPrefab);
                cellItem.transform.SetParent(GuidePiecePanel.transform);
                cellItem.transform.localPosition = pos;
                cellItem.transform.localScale = Vector3.one * BlocksAreaUtils.instance.getGameAreaCellScale();

                var blockController = cellItem.GetComponent<BlocksCellController>();
                blockController.setColor(color1);
                blockController.animFade();
                cells.Add(blockController);
            }
        }


    }


    public bool isInGuideLevel()
    {
        return LevelManager.isGuideLevel() && !isSkipNewbie;
    }

    public bool isCurrentPiece(int pieceIndex)
    {
        if (currentIndex >= controllers.Count)
        {
            return false;
        }
        var controller = controllers[currentIndex];
        var pd = controller.getPieceData();
        // Matched by the piece's own index, not by its position in controllers.
        return pd.getPieceIndex() == pieceIndex;
    }

    //关卡已完成或用户已经操作，停止动画
    public void stopAnim()
    {
        if (!isInGuideLevel())
        {
            return;
        }
        guideHand.StopGuideAnim();
    }

    public void skipGuide()
    {
        if (isInGuideLevel())
        {
            stopAnim();
            isSkipNewbie = true;
            for (int i = cells.Count - 1; i >= 0; i--)
            {
                cells[i].stopAnim();
                Destroy(cells[i].gameObject);
            }
        }
    }

}
