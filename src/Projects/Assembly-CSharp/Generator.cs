/*
 * Drives a level editor for a square board of paired endpoints: button handlers switch between
 * random generation, manual entry and editing, and each finished board is handed to a UIContoller
 * for display. Generation runs as a coroutine. It keeps drawing random endpoint pairs and asking
 * Graph.getAnswer for a set of paths that uses every cell, waiting one frame after each failed
 * try, until a try succeeds or onStopGen sets the stop flag. The write and modify toggles work on
 * the Graph held in LevelInfo, which the UI shares. Leaving either mode only succeeds after
 * validate finds a solution for the endpoints as placed. One settings panel serves both generation
 * and entry, and isWrite tells onPanelOk which of them to start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// 自动生成测试
/// </summary>
public class Generator : MonoBehaviour
{
    public UIContoller uiController;
    public Button saveBtn;
    public Button writeBtn;
    public Button editBtn;
    public Button generateBtn;
    public Button validateBtn;
    public GameObject writePanel;
    public Text columCountTxt;
    public Text pairCountTxt;
    public GameObject genLoading;
    public int rectLength = 7;      //N*N 方格，N=7
    public int colorPairCount = 5;  //默认颜色对数量
    /// <summary>
    /// Read by the gen loop before every try; because gen yields a frame after each failed try, a
    /// stop request set in between ends the run at the next check.
    /// </summary>
    private bool stopGen = false;   //停止计算标志位
    /// <summary>
    /// Set by write() when entering write mode, so that the panel's OK builds a blank board for
    /// entry instead of generating one; cleared again by OK and by cancel.
    /// </summary>
    private bool isWrite = false;   //是否是写入模式
    /// <summary>
    /// Set only by gen on success and by beginWrite; validate and save read it.
    /// </summary>
    private Graph LevelInfo;        //关卡数据
    /// <summary>
    /// True while the gen coroutine runs; beginGen returns early while it is set, so at most one
    /// generation runs at a time.
    /// </summary>
    private bool isGen = false;


    /// <summary>
    /// 生成地图逻辑函数
    /// </summary>
    /// <returns></returns>
    IEnumerator gen()
    {
        var startTime = Time.timeSinceLevelLoad;
        // One board is reused for every try. This works because getAnswer starts with setTarget,
        // which clears every target, reachable and regionVisited flag.
        Graph graph = Graph.buildRect(rectLength);
        bool success = false;
        while (!stopGen)
        {
            List<string> colorPair = getRandomPointPair(graph, colorPairCount);
            var result = graph.getAnswer(colorPair);
            if (result != null)
            {
                success = true;
                printColor(colorPair);
                printResult(result);
                break;
            }
            else
            {
                LogUtil.LogError("failed try again!");
                // Waits one frame, so the UI and the stop button get processed between tries.
                yield return 0;
            }
        }

        LogUtil.LogError("time span:" + (Time.timeSinceLevelLoad - startTime));
        genLoading.SetActive(false);
        stopGen = false;
        isGen = false;
        if (success)
        {
            // reset clears the per-vertex search flags but keeps the targets and the answer list
            // stored by getAnswer, so the UI gets the solved pairs and save can write the paths.
            LevelInfo = graph.reset();
            uiController.loadLevel(LevelInfo);
        }
    }

    void Awake()
    {
        
    }

    void Start()
    {
        
    }

    //生成新的地图
    public void GenLevel()
    {
        // Opens the shared panel in generation mode; its OK then calls beginGen.
        isWrite = false;
        writePanel.SetActive(true);
    }


    /// <summary>
    /// 获取随机的顶点对
    /// </summary>
    /// <param name="graph"></param>
    /// <param name="pairCount"></param>
    /// <returns></returns>
    static List<string> getRandomPointPair(Graph graph, int pairCount)
    {
        // Draws from a copy and removes each pick, so all 2*pairCount names differ; for example, a
        // 7×7 board with 5 pairs draws 10 of the 49 names, and entries 0–1, 2–3 and so on form the
        // pairs.
        List<Graph.Vertex> vertexList = new List<Graph.Vertex>(graph.vertexList);
        List<string> colorPair = new List<string>();
        for (int i = 0; i < pairCount * 2; i++)
        {
            var random = Random.Range(0, vertexList.Count);
            colorPair.Add(vertexList[random].name);
            vertexList.RemoveAt(random);
        }
        return colorPair;
    }

    /// <summary>
    /// 打印顶点出棋序列
    /// </summary>
    /// <param name="result"></param>
    public static void printResult(List<Graph.Path> result)
    {
        foreach (var path in result)
        {
            string pathStr = string.Empty;
            foreach (var vertex in path.path)
            {
                // Every path prints with a trailing arrow, such as "0->1->8->".
                pathStr += vertex.name + "->";
            }
            LogUtil.LogError(pathStr);
        }
    }

    /// <summary>
    /// 打印颜色对
    /// </summary>
    /// <param name="colorPair"></param>
    public static void printColor(List<string> colorPair)
    {
        // Pairs are consecutive entries, so the list length is even; both builders of these lists
        // add two names at a time.
        for (int i = 0; i < colorPair.Count; i += 2)
        {
            LogUtil.LogError(colorPair[i] + "->" + colorPair[i + 1]);
        }
    }

    #region 按钮点击事件

    //进入编辑模式
    public void modify()
    {
        // Leaving edit mode, when modify is already true, is refused unless the moved endpoints
        // still have a solution; the early return keeps the mode and the button states unchanged.
        if (uiController.modify && !validate())
        {
            return;
        }
        uiController.modify = !uiController.modify;
        // While editing, only the edit button stays usable; its label switches between the two
        // texts.
        saveBtn.interactable = !uiController.modify;
        writeBtn.interactable = !uiController.modify;
        generateBtn.interactable = !uiController.modify;
        validateBtn.interactable = !uiController.modify;
        editBtn.transform.Find("Text").GetComponent<Text>().text = uiController.modify ? "完成" : "编辑";
    }

    //重置游戏
    public void onReset()
    {
        SceneManager.LoadScene("flow");
    }

    //停止地图生成
    public void onStopGen()
    {
        stopGen = true;
    }

    //生成或者录入面板确认
    public void onPanelOk()
    {
        // The panel values replace the board size and the pair count for both generation and
        // entry; UIContoller also reads colorPairCount to cap entered pairs and to count hints.
        rectLength = int.Parse(columCountTxt.text);
        colorPairCount = int.Parse(pairCountTxt.text);
        writePanel.SetActive(false);
        if (isWrite)
        {
            beginWrite();
        }
        else
        {
            beginGen();
        }
        isWrite = false;
    }

    //取消
    public void onPanelCancel()
    {
        // Leaves both modes, re-enables every button and restores the write label, which undoes
        // what write() set when the panel was opened from it.
        writePanel.SetActive(false);
        isWrite = false;
        uiController.write = false;
        uiController.modify = false;
        saveBtn.interactable = true;
        editBtn.interactable = true;
        generateBtn.interactable = true;
        validateBtn.interactable = true;
        writeBtn.interactable = true;
        writeBtn.transform.Find("Text").GetComponent<Text>().text = "录入";
    }

    //开始录入地图
    public void beginWrite()
    {
        // Shows a board with no endpoints; the user then places pairs by tapping until write() is
        // called again to finish.
        LevelInfo = Graph.buildRect(rectLength);
        uiController.loadLevel(LevelInfo);
    }

    //开始生成地图
    public void beginGen()
    {
        if (isGen)
        {
            return;
        }
        genLoading.SetActive(true);
        isGen = true;
        // Clears any leftover stop request so the new run is not ended on its first check.
        stopGen = false;
        StartCoroutine(gen());
    }

    //录入模式
    public void write()
    {
        // Finishing entry, when write is already true, requires validate to succeed; otherwise
        // nothing changes.
        if (uiController.write && !validate())
        {
            return;
        }
        // Entered pairs start again from the first color; UIContoller advances this index once per
        // finished pair.
        uiController.colorIndex = 0;
        uiController.write = !uiController.write;
        saveBtn.interactable = !uiController.write;
        editBtn.interactable = !uiController.write;
        generateBtn.interactable = !uiController.write;
        validateBtn.interactable = !uiController.write;
        writeBtn.transform.Find("Text").GetComponent<Text>().text = uiController.write ? "完成" : "录入";
        if (uiController.write)
        {
            // Entering write mode opens the panel with isWrite set, so OK calls beginWrite with
            // the chosen size.
            isWrite = true;
            writePanel.SetActive(true);
        }
    }

    //地图合法性验证按钮
    public bool validate()
    {
        List<string> colors = new List<string>();
        for (int i = 0; i < LevelInfo.vertexList.Count; i++)
        {
            if (LevelInfo.vertexList[i].target != null)
            {
                // Adds each pair once. The first endpoint met in vertexList order adds itself and
                // its partner, and when the loop later reaches the partner, its name is already
                // present; for example, linked endpoints "3" and "17" are added at vertex 3, and
                // vertex 17 is skipped.
                if (!colors.Contains(LevelInfo.vertexList[i].name))
                {
                    colors.Add(LevelInfo.vertexList[i].name);
                    colors.Add(LevelInfo.vertexList[i].target.name);
                }
            }
        }
        // Search flags from earlier runs are cleared before solving; getAnswer then applies the
        // pairs again by name.
        var answer = LevelInfo.reset().getAnswer(colors);
        if (answer != null)
        {
            printColor(colors);
            printResult(answer);
            LevelInfo.reset();
            // The board, with its targets and the answer just stored, is shown again; on failure
            // the method returns false and does not reload the UI.
            uiController.loadLevel(LevelInfo.reset());
            return true;
        }
        return false;
    }

    //保存当前棋盘
    public void save()
    {
        // Appends one serialized line to data.txt in the process working directory and logs that
        // path.
        LevelInfo.save(Directory.GetCurrentDirectory()+"/data.txt");
        LogUtil.LogError(Directory.GetCurrentDirectory() + "/data.txt");
    }
    #endregion
}
