/*
 * Extends the game's board controller with the editor modes used by Generator. In write mode the
 * user places endpoint pairs by tapping cells, in modify mode an existing endpoint moves to a free
 * cell, and otherwise input is handed to the base game handlers. Generator sets the modify and
 * write flags. While either flag is on, enter and up events are ignored and down events change the
 * targets of the shared graph directly. loadLevel shows a new graph and, a tenth of a second
 * later, calls onHint once for each configured pair.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 地图生成器界面显示控制器
/// </summary>
public class UIContoller : FlowGameController
{
    [HideInInspector]public bool modify = false;            //编辑模式标志
    [HideInInspector]public bool write = false;             //写入模式标志
    /// <summary>
    /// Indexes TargetColors for the pair being placed; Generator resets it to 0 when write mode
    /// toggles.
    /// </summary>
    [HideInInspector]public int colorIndex = 0;             //颜色下标

    /// <summary>
    /// Holds the endpoint picked by the first tap in modify mode until a free cell is tapped.
    /// </summary>
    private VertexUI genModeSelectVertexUI = null;          //编辑模式下选择需要交换的顶点
    /// <summary>
    /// Holds the first endpoint of a pair in write mode until its partner is tapped.
    /// </summary>
    private VertexUI genModeWriteVertexUI = null;           //记录上次写入的顶点

    /// <summary>
    /// The empty override keeps the base Start from running, so a board appears only through
    /// loadLevel.
    /// </summary>
    protected override void Start() {}

    //载入地图
    public void loadLevel(Graph graph)
    {
        LevelInfo = graph;
        // After initGraph builds the board, Invoke runs showAllAnswer 0.1 seconds later.
        initGraph();
        //显示所有颜色对所有路径
        Invoke("showAllAnswer", 0.1f);
    }

    //顶点ui进入回调
    public override void onVertexEnter(VertexUI vertexUI, bool isHint = false)
    {
        if (modify || write)
        {
            return;
        }
        base.onVertexEnter(vertexUI, isHint);
    }

    //顶点ui抬起回调
    public override void onVertexUp(VertexUI vertexUI)
    {
        if (modify || write)
        {
            return;
        }
        base.onVertexUp(vertexUI);
    }
    //顶点ui按下回调
    public override void onVertexDown(VertexUI vertexUI, bool isHint = false)
    {
        if (modify)
        {
            //编辑模式
            if (genModeSelectVertexUI != null)
            {
                if (vertexUI.vertex.target == null)
                {
                    // Moves the selected endpoint: the tapped free cell takes over the partner,
                    // the partner points back at the tapped cell, and the old cell becomes free;
                    // the color and the pair marker move with it.
                    vertexUI.vertex.target = genModeSelectVertexUI.vertex.target;
                    genModeSelectVertexUI.vertex.target.target = vertexUI.vertex;
                    genModeSelectVertexUI.vertex.target = null;
                    vertexUI.setColor(genModeSelectVertexUI.color, true);
                    genModeSelectVertexUI.colorPair.gameObject.SetActive(false);
                    vertexUI.colorPair.gameObject.SetActive(true);
                    genModeSelectVertexUI = null;
                }
                else
                {
                    // Tapping another endpoint while one is selected switches the selection to it.
                    genModeSelectVertexUI = vertexUI;
                }
            }
            else
            {
                // Tapping a free cell with nothing selected does nothing.
                if (vertexUI.vertex.target != null)
                    genModeSelectVertexUI = vertexUI;
            }
        }
        else if (write)
        {
            //写入模式
            if (vertexUI.vertex.target != null)
            {
                //已经写过，无法点击
                return;
            }
            if (genModeWriteVertexUI != null)
            {
                if (genModeWriteVertexUI == vertexUI)
                {
                    return;
                }
                // The second tap links both cells as partners and paints the second one with the
                // same color.
                genModeWriteVertexUI.vertex.target = vertexUI.vertex;
                vertexUI.vertex.target = genModeWriteVertexUI.vertex;

                vertexUI.setColor(TargetColors[colorIndex],false);
                vertexUI.colorPair.gameObject.SetActive(true);
                // The next pair uses the next color.
                colorIndex ++;
                genModeWriteVertexUI = null;
            }
            else
            {
                //无上次记录，防止越界
                int coloarCount = GetComponent<Generator>().colorPairCount;
                // Caps entry at colorPairCount: with 5 pairs, indices 0–4 are usable, and the
                // first tap of a sixth pair is ignored.
                if (coloarCount <= colorIndex)
                {
                    return;
                }
                genModeWriteVertexUI = vertexUI;
                genModeWriteVertexUI.setColor(TargetColors[colorIndex], false);
                genModeWriteVertexUI.colorPair.gameObject.SetActive(true);
            }
        }
        else
        {
            //游戏模式
            base.onVertexDown(vertexUI, isHint);
        }
    }

    //显示所有颜色对路径
    void showAllAnswer()
    {
        // Calls onHint(null) once per configured pair, using the count from the Generator on the
        // same object.
        int count = GetComponent<Generator>().colorPairCount;
        for (int i = 0; i < count; i++)
        {
            onHint(null);
        }
    }
}
