/*
 * Editor screen for reshaping a Tangram level. On first use it builds a square grid of node
 * controllers, and every reset clears the selection, the drawn lines and the collected piece data.
 * Grid lines are drawn by initData, which runs a short delay later from the nodes' positions.
 * selectPoints, pieceIndex, lineRenders and pieceDatas are public and shared through the static
 * instance, so other components such as the right-click undo edit them directly. save runs
 * computeVertexs on each collected piece and, only if every piece succeeds, hands a copy of the
 * list to TangramLevelSelector as the modified level.
 */
using System;
using System.Collections.Generic;
using com.ootii.Messages;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

public class TangramLevelGenerator2 : MonoBehaviour
{
    /// <summary>
    /// Indexed as nodes[i][j], with both indices running from 0 to CELL_COUNT inclusive; the grid
    /// is built once and reused across resets.
    /// </summary>
    public List<List<TangramGeneratorNodeController>> nodes = new List<List<TangramGeneratorNodeController>>();

    public GameObject nodePrefab;


    public GameObject cellLinePrefab;

    public GameObject cells;

    public GameObject cellLines;

    public List<TangramPieceData> pieceDatas = new List<TangramPieceData>();


    /// <summary>
    /// Picked grid points: x holds the second nodes index and y the first, as the undo code reads
    /// them back with nodes[(int)y][(int)x].
    /// </summary>
    public List<Vector3> selectPoints = new List<Vector3>();

    /// <summary>
    /// Segments drawn while picking points; undo destroys and removes the last entry.
    /// </summary>
    public List<GameObject> lineRenders = new List<GameObject>();

    /// <summary>
    /// selectPoints indices where each piece begins, kept ascending and searched backward by the
    /// undo code.
    /// </summary>
    public List<int> pieceIndex = new List<int>();

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so other scripts that use it between those calls
    /// reach this screen's shared lists.
    /// </summary>
    public static TangramLevelGenerator2 instance;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public Text level;
    public Text toast;

    public InputField input1;
    public InputField input2;

    /// <summary>
    /// On first activation OnEnable runs before Start, so init runs twice; only the first call
    /// builds nodes.
    /// </summary>
    void Start()
    {
        LogUtil.Log("=====modify start");
        init();
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnEnable()
    {
        init();
    }

    private void init()
    {
        // Requires TangramLevelSelector.instance to exist, or init throws before anything is
        // reset.
        level.text = "当前修改序号: " + TangramLevelSelector.instance.modifyIndex;
        pieceIndex.Clear();
        pieceDatas.Clear();
        this.selectPoints.Clear();

        // Destroy takes effect at the end of the frame, but the list itself is emptied right away.
        foreach (GameObject lineRender in lineRenders)
        {
            Destroy(lineRender);
        }

        lineRenders.Clear();

        // Only the first call instantiates nodes, (CELL_COUNT+1)² of them, e.g. 36 for a
        // CELL_COUNT of 5; later calls just deselect the existing ones.
        if (nodes.Count <= 0)
        {
            for (int i = 0; i <= TangramAreaUtils.CELL_COUNT; i++)
            {
                for (int j = 0; j <= TangramAreaUtils.CELL_COUNT; j++)
                {
                    if (nodes.Count <= i)
                    {
                        nodes.Add(new List<TangramGeneratorNodeController>());
                    }

                    List<TangramGeneratorNodeController> rows = nodes[i];
                    GameObject item = Instantiate(nodePrefab, cells.transform);
                    TangramGeneratorNodeController nodeComponent = item.GetComponent<TangramGeneratorNodeController>();
                    nodeComponent.init(i, j);
                    rows.Add(nodeComponent);
                }
            }
        }
        else
        {
            for (int i = 0; i <= TangramAreaUtils.CELL_COUNT; i++)
            {
                for (int j = 0; j <= TangramAreaUtils.CELL_COUNT; j++)
                {
                    nodes[i][j].setAsCurrentSelected(false);
                }
            }
        }

        // initData runs 0.2 s later and reads the nodes' transform positions at that moment.
        Invoke("initData", 0.2f);
        // Added after the clears, so pieceIndex is [0] after a reset and the first piece starts at
        // selectPoints index 0.
        pieceIndex.Add(0);
    }

    /// <summary>
    /// GetWorldCorners yields bottom-left, top-left, top-right and bottom-right; averaging gives
    /// the centre, e.g. corners (0,0),(0,10),(20,10),(20,0) give (10,5) with z 0.
    /// </summary>
    public Vector3 getWorldPos(RectTransform transform)
    {
        Vector3[] fourCorners = new Vector3[4];
        transform.GetWorldCorners(fourCorners);
        return new Vector3((fourCorners[2].x + fourCorners[1].x) / 2, (fourCorners[1].y + fourCorners[0].y) / 2);
    }

    private void initData()
    {
        LogUtil.Log("=====initData start");

        // Each node draws a line to every neighbour that exists; the four bounds checks skip
        // neighbours outside the 0..CELL_COUNT range.
        for (int i = 0; i <= TangramAreaUtils.CELL_COUNT; i++)
        {
            for (int j = 0; j <= TangramAreaUtils.CELL_COUNT; j++)
            {
                if (i != 0)
                {
                    GameObject lineOb = Instantiate(cellLinePrefab, this.cellLines.transform);
                    LineRenderer line = lineOb.GetComponent<LineRenderer>();
                    line.positionCount = 2;
                    line.SetPosition(0, nodes[i][j].transform.position);
                    line.SetPosition(1, nodes[i - 1][j].transform.position);
                }

                if (i != TangramAreaUtils.CELL_COUNT)
                {
                    GameObject lineOb = Instantiate(cellLinePrefab, this.cellLines.transform);
                    LineRenderer line = lineOb.GetComponent<LineRenderer>();
                    line.positionCount = 2;
                    line.SetPosition(0, nodes[i][j].transform.position);
                    line.SetPosition(1, nodes[i + 1][j].transform.position);
                }

                if (j != 0)
                {
                    GameObject lineOb = Instantiate(cellLinePrefab, this.cellLines.transform);
                    LineRenderer line = lineOb.GetComponent<LineRenderer>();
                    line.positionCount = 2;
                    line.SetPosition(0, nodes[i][j].transform.position);
                    line.SetPosition(1, nodes[i][j - 1].transform.position);
                }

                if (j != TangramAreaUtils.CELL_COUNT)
                {
                    GameObject lineOb = Instantiate(cellLinePrefab, this.cellLines.transform);
                    LineRenderer line = lineOb.GetComponent<LineRenderer>();
                    line.positionCount = 2;
                    line.SetPosition(0, nodes[i][j].transform.position);
                    line.SetPosition(1, nodes[i][j + 1].transform.position);
                }
            }
        }
    }

    public void save()
    {
        try
        {
            // Starts true, so with no pieces an empty level still counts as saved.
            bool ok = true;
            LevelData levelData = new LevelData();
            for (int i = 0; i < pieceDatas.Count; i++)
            {
                 // Stops at the first piece whose computeVertexs returns false, and the level is
                 // then not handed over.
                 ok = TangramLevelGenerator.computeVertexs(pieceDatas[i]);
                if (!ok)
                {
                    break;
                }
            }
            if (ok)
            {
                // Passes a new list, so clearing pieceDatas on a later reset does not empty the
                // saved level; the piece objects themselves are shared.
                levelData.setPieces(new List<TangramPieceData>(pieceDatas));
                TangramLevelSelector.instance.modifyComplete(levelData);
                showToast("保存成功");
            }
            else
            {
                showToast("保存失败");
            }
        }
        catch (Exception e)
        {
            showToast("保存失败");
        }
    }

    public void back()
    {
        TangramLevelSelector.instance.modifyBack();
    }

    public void showToast(string msg)
    {
        toast.text = msg;
        // Every call schedules its own cancelToast for 3 s later.
        Invoke("cancelToast", 3);
    }

    public void cancelToast()
    {
        toast.text = string.Empty;
    }

    public void clear()
    {
        // Performs the same reset that enabling the component does.
        init();
    }
}
