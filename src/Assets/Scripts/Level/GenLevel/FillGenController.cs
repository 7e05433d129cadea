/*
 * Runs an editor scene for building fill-path puzzles on a square grid and saving them. onSetOk
 * reads the grid size, creates a FillGraphBuilder and lays out one GenCell per square, so it must
 * run before any cell click or solve. Each click on a cell calls onTypeChange, which moves the
 * cell's index between the builder's unfill, cross, hole and start entries. sovle checks the
 * builder, builds a FillGraph and runs its solver, then showResult draws the path step by step
 * with UI lines; save works only after that drawing has finished and appends the graph as one JSON
 * line to a text file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.SceneManagement;

public class FillGenController : MonoBehaviour
{
    public GridLayoutGroup UIGroup;
    public GameObject cellPrefab;
    public GameObject linePrefab;
    public int graphLength;
    public Color[] colors;
    public GameObject resultObj;
    public Text txt;

    public GameObject setObj;
    public Text inputTxt;

    public GameObject lineParent;

    /// <summary>
    /// Null until onSetOk runs; every type change and every solve reads or writes it.
    /// </summary>
    private FillGraphBuilder builder;
    private FillGraph graph;
    /// <summary>
    /// Cell currently marked as start, kept so that choosing a new start can reset the old cell's
    /// sprite.
    /// </summary>
    private GenCell start;

    /// <summary>
    /// Hole cells in the same order as builder.hole, so consecutive entries form the pairs that
    /// Build links and that setHoleColor colors alike.
    /// </summary>
    private List<GenCell> holeCells = new List<GenCell>();
    private List<GenCell> allCells = new List<GenCell>();
    /// <summary>
    /// Line objects from the last shown solution, destroyed before the next one is drawn.
    /// </summary>
    private List<GameObject> lineCache = new List<GameObject>();

    /// <summary>
    /// Set only when showResult has finished drawing and cleared when a new solve starts.
    /// </summary>
    private bool canSave;


    void Start()
    {
    }

    private void initUI()
    {
        float uiHeight = UIGroup.gameObject.transform.GetComponent<RectTransform>().rect.height;
        float uiWidth = UIGroup.gameObject.transform.GetComponent<RectTransform>().rect.width;

        // Fits graphLength square cells across the width: for width 500, padding 10 on each side,
        // spacing 5 and 5 cells, (500 - 20 - 20) / 5 = 92.
        float width = (uiWidth - UIGroup.padding.left - UIGroup.padding.right -
                     ((graphLength - 1) * UIGroup.spacing.x)) / graphLength;
        UIGroup.cellSize = new Vector2(width, width);

        for (int i = 0; i < graphLength; i++)
        {
            for (int j = 0; j < graphLength; j++)
            {
                GameObject item = GameObject.Instantiate(cellPrefab);
                item.GetComponent<GenCell>().controller = this;
                // Row-major index, the same numbering FillGraphBuilder uses, so allCells[index] is
                // the cell at that grid position.
                item.GetComponent<GenCell>().index = i * graphLength + j;
                item.name = i * graphLength + j + "";
                item.transform.SetParent(UIGroup.transform);
                item.transform.localScale = Vector3.one;
                allCells.Add(item.GetComponent<GenCell>());
            }

        }

    }

    public void onTypeChange(GenCell item, int type)
    {
        // The cell is first removed from every list so it ends with at most one type; type 0
        // leaves it plain, 1 blocks it, 2 makes a cross, 3 a hole and 4 the start.
        builder.cross.Remove(item.index);
        builder.hole.Remove(item.index);
        builder.unfill.Remove(item.index);
        holeCells.Remove(item);
        item.updateColor(Color.white);

        if (start == item)
        {
            start = null;
            builder.start = -1;
        }

        switch (type)
        {
            case 0:
                break;
            case 1:
                builder.unfill.Add(item.index);
                break;
            case 2:
                builder.cross.Add(item.index);
                break;
            case 3:
                builder.hole.Add(item.index);
                holeCells.Add(item);
                break;
            case 4:
                builder.start = item.index;
                if (start != null)
                {
                    start.setNormal();
                }
                start = item;
                break;
        }

        setHoleColor();

    }

    /// <summary>
    /// Gives each consecutive hole pair one color from colors, wrapping around; with 5 holes and 2
    /// colors, holes 0 and 1 get colors[0], holes 2 and 3 get colors[1], and unpaired hole 4 gets
    /// colors[0].
    /// </summary>
    private void setHoleColor()
    {
        int num = 0;
        for (int i = 0; i < holeCells.Count; i += 2)
        {
            holeCells[i].updateColor(colors[num]);
            if (i + 1 >= holeCells.Count)
            {
                break;
            }
            holeCells[i + 1].updateColor(colors[num]);
            num++;
            if (num >= colors.Length)
            {
                num = 0;
            }
        }
    }

    /// <summary>
    /// Solves a fixed 5 by 5 sample with start 20 and nine blocked cells, then logs the path and
    /// the time taken.
    /// </summary>
    private void test()
    {
        FillGraphBuilder builder = new FillGraphBuilder();
        builder.length = 5;
        builder.start = 20;
        builder.unfill.Add(0);
        builder.unfill.Add(5);
        builder.unfill.Add(10);
        builder.unfill.Add(15);
        builder.unfill.Add(3);
        builder.unfill.Add(4);
        builder.unfill.Add(17);
        builder.unfill.Add(22);
        builder.unfill.Add(24);
        graph = FillGraphBuilder.Build(builder);

        float startTime = Time.realtimeSinceStartup;
        var result = graph.sovle();
        StringBuilder str = new StringBuilder();
        foreach (FillVertex item in result)
        {
            str.Append(item + "=>");
        }
        LogUtil.Log(str.ToString());
        LogUtil.Log("time:" + (Time.realtimeSinceStartup - startTime));
    }

    public void onSetOk()
    {
        // int.Parse throws FormatException for text that is not a whole number.
        graphLength = int.Parse(inputTxt.text);
        setObj.SetActive(false);
        builder = new FillGraphBuilder();
        builder.length = graphLength;
        builder.start = -1;
        initUI();
    }

    public void reset()
    {
        SceneManager.LoadScene("FillGen");
    }

    public void close()
    {
        resultObj.SetActive(false);
    }

    public void sovle()
    {
        canSave = false;
        resultObj.SetActive(true);
        if (builder.start == -1)
        {
            txt.text = "没有起点";
            return;
        }
        // Holes are linked in consecutive pairs, so an odd count would leave one hole without a
        // partner.
        if (builder.hole.Count % 2 != 0)
        {
            txt.text = "虫洞没配对";
            return;
        }

        graph = FillGraphBuilder.Build(builder);
        var result = graph.sovle();
        if (result.Count == 0)
        {
            txt.text = "无解";
            return;
        }
        // The message panel is closed and the old lines are removed only once a solution exists.
        resultObj.SetActive(false);

        foreach (var item in lineCache)
        {
            Destroy(item);
        }
        lineCache.Clear();

        StartCoroutine(showResult(result));

    }

    /// <summary>
    /// Animates the path one vertex every 0.1 seconds by giving the current connector the cells
    /// from holeTargetIndex up to i. On the first hole of each pair a new connector starts at the
    /// next vertex, so the jump between paired holes is not drawn: for the path a, h1, h2, b, the
    /// first line ends at h1 and the second covers h2 and b.
    /// </summary>
    private IEnumerator showResult(List<FillVertex> result)
    {
        UILineConnector lineconnector = instantiateLine();
        int holeCount = 0;
        int holeTargetIndex = 0;
        for (int i = 0; i < result.Count; i++)
        {
            var item = result[i];

            RectTransform[] path = new RectTransform[i - holeTargetIndex + 1];
            for (int j = holeTargetIndex; j <= i; j++)
            {
                int index = result[j].position.getIntX() * graphLength + result[j].position.getIntY();
                path[j - holeTargetIndex] = allCells[index].transform as RectTransform;
            }
            lineconnector.transforms = path;
            lineconnector.Update();
            if (item is FillVertexHole)
            {
                holeCount++;
                if (holeCount % 2 != 0)
                {
                    lineconnector = instantiateLine();
                    holeTargetIndex = i + 1;
                }
            }

            yield return new WaitForSeconds(0.1f);
        }
        // Stores the answer so that save serializes it together with the graph.
        graph.answer = result;
        canSave = true;

    }

    public void save()
    {
        if (!canSave)
        {
            resultObj.SetActive(true);
            txt.text = "求解后才能保存";
            return;
        }
        string answer = FillGraphBuilder.toString(graph);
        // Opens data.txt in the working directory in append mode, so each save adds one JSON line.
        TextWriter output = new StreamWriter(Directory.GetCurrentDirectory() + "/data.txt", true, Encoding.ASCII);
        output.Write(answer + "\n");
        output.Flush();
        output.Close();

        resultObj.SetActive(true);
        txt.text = "保存成功";

    }


    /// <summary>
    /// Creates a red line under lineParent and records it in lineCache so the next solve can
    /// destroy it.
    /// </summary>
    private UILineConnector instantiateLine()
    {
        GameObject linePre = GameObject.Instantiate(linePrefab, lineParent.transform);
        UILineRenderer lineRenderer = linePre.GetComponent<UILineRenderer>();
        lineRenderer.color = Color.red;
        lineCache.Add(linePre);

        return linePre.GetComponent<UILineConnector>();
    }




}
