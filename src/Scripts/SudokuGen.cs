/*
 * Unity front end for a 9x9 Sudoku generator. genEnd builds a full solution with SudokuGenCore and
 * draws it. genStart blanks cells of that solution with SudokuGenEmpty and draws the puzzle. save
 * appends the pair to a text file. genStart needs a solution and save needs a puzzle, otherwise
 * they return without doing anything.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class SudokuGen : MonoBehaviour
{
    public GameObject cell;
    public GameObject Grid;
    public Text emptyCellCount;

    /// <summary>
    /// end holds the complete solution and start holds the puzzle, with 0 marking a blank cell.
    /// </summary>
    private int[,] end;
    private int[,] start;

    private List<GameObject> cellCache = new List<GameObject>();
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Destroys the previously drawn cells, then instantiates 81 cells row by row under Grid,
    /// drawing 0 as empty text.
    /// </summary>
    private void valueBoard(int[,] board)
    {
        //清除内存
        foreach (GameObject go in cellCache)
        {
            Destroy(go);
        }
        cellCache.Clear();

        //绘制生成的新数独
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                GameObject go = GameObject.Instantiate(cell);
                go.transform.SetParent(Grid.transform);
                go.transform.localScale = Vector3.one;
                cellCache.Add(go);
                Text txt = go.transform.GetChild(0).GetComponent<Text>();
                txt.text = (board[i, j] == 0 ? string.Empty : board[i, j] + string.Empty);
            }
        }
    }

    //生成完整数独
    public void genEnd()
    {
        // Clearing start means save writes nothing until genStart has made a puzzle from the new
        // solution.
        start = null;
        end = new SudokuGenCore().gen();
        valueBoard(end);
    }

    //生成空白数独
    public void genStart()
    {
        if (end == null) { return; }
        int count = 0;
        // Text in emptyCellCount that does not parse as an integer aborts without changes.
        if (!int.TryParse(emptyCellCount.text, out count)) { return; }
        start = new SudokuGenEmpty(end).empty(count);
        valueBoard(start);
    }

    //保存数独
    public void save()
    {
        if (start == null) { return; }
        string r = string.Empty;
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                // Each of the 81 solution values is written row by row, joined by '|', with 10
                // added where the puzzle cell is blank: a blank whose answer is 7 is written as
                // 17, and a given 7 stays 7.
                bool isStart = false;
                if (start[i, j] == 0)
                {
                    isStart = true;
                }
                if (i == 0 && j == 0)
                {
                    r += (isStart ? end[i, j] + 10 : end[i, j]);
                }
                else
                {
                    r += "|" + (isStart ? end[i, j] + 10 : end[i, j]);
                }
            }
        }

        // Opens data.txt in the working directory for appending in ASCII, so each save adds one
        // line.
        TextWriter tr = new StreamWriter(
                Directory.GetCurrentDirectory() + "/data.txt"
            , true
            , System.Text.Encoding.ASCII);
        tr.Write(r + "\n");
        tr.Flush();
        tr.Close();
    }
}
