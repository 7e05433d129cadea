/*
 * Handles clicks on one grid node of the level generator so the user can trace piece outlines
 * point by point. The shared state lives on TangramLevelGenerator2.instance: selectPoints holds
 * every accepted point as (column, row), pieceIndex holds the start index of each outline,
 * pieceDatas holds finished pieces, and lineRenders gets one entry per accepted point. A click is
 * ignored if it repeats the previous point, closes an outline too early, crosses earlier edges, or
 * lies inside a finished piece; otherwise it is added and a line is drawn from the previous point.
 * Clicking the outline's first point again closes the outline: its vertices are put in
 * counter-clockwise order, triangulated and stored as a new piece.
 */
using HedgehogTeam.EasyTouch;
using Sebastian.Geometry;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TangramGeneratorNodeController : MonoBehaviour
{

    public Image selectedStatus;

    public GameObject linePrefab;

    void Start()
    {
    }

    void Update()
    {

    }

    /// <summary>
    /// Grid coordinates of this node. Points are stored as (column, row), so x is the column and y
    /// is the row.
    /// </summary>
    private int row;
    private int column;

    public void init(int row, int column)
    {
        this.row = row;
        this.column = column;
    }

    public void OnNodeClicked()
    {
        List<Vector3> selectPoints = TangramLevelGenerator2.instance.selectPoints;
        List<GameObject> lineRenders = TangramLevelGenerator2.instance.lineRenders;

        List<int> pieceIndex = TangramLevelGenerator2.instance.pieceIndex;
        // Start index of the outline being traced. pieceIndex must already hold at least one
        // entry.
        int lastPieceIndex = pieceIndex[pieceIndex.Count - 1];


        //闭合选点过程中点击倒数第一个点，无效
        if (selectPoints.Count == lastPieceIndex + 1 || selectPoints.Count == lastPieceIndex + 2)
        {
            // With only one or two points in the current outline, clicking its first point again
            // would close a shape with no area, so the click is ignored.
            if (row == selectPoints[lastPieceIndex].y)
            {
                if (column == selectPoints[lastPieceIndex].x)
                {
                    return;
                }
            }
        }

        //连续点击同一个点无效
        if (selectPoints.Count > 0 && selectPoints.Count != lastPieceIndex)
        {
            // Repeating the last point is ignored, except when the current outline is still empty
            // and that point belongs to the previous piece.
            if (row == selectPoints[selectPoints.Count - 1].y)
            {
                if (column == selectPoints[selectPoints.Count - 1].x)
                {
                    return;
                }
            }
        }

        //碰撞检测
        if (checkCollision(new Vector3(column, row)))
        {
            return;
        }

        // The node is highlighted as soon as it is accepted. lineRenders gets an entry in both
        // branches so it stays index-aligned with selectPoints.
        selectPoints.Add(new Vector3(column, row));
        TangramLevelGenerator2.instance.nodes[row][column].setAsCurrentSelected(true);

        if (selectPoints.Count - pieceIndex[pieceIndex.Count - 1] > 1)
        {
            //画线
            int lastSelectedPointRow = (int)selectPoints[selectPoints.Count - 2].y;
            int lastSelectedPointColumn = (int)selectPoints[selectPoints.Count - 2].x;

            // The highlight stays on the outline's first point and on the newest point. From the
            // third point on, the previous middle point is un-highlighted.
            if (selectPoints.Count - pieceIndex[pieceIndex.Count - 1] > 2)
            {
                TangramLevelGenerator2.instance.nodes[lastSelectedPointRow][lastSelectedPointColumn].setAsCurrentSelected(false);
            }
            // The line is parented to this node and runs from the previous point's node to this
            // one.
            GameObject line = GameObject.Instantiate<GameObject>(this.linePrefab, this.transform);
            LineRenderer lineRenderer = line.GetComponent<LineRenderer>();
            lineRenderer.positionCount = 2;
            lineRenderer.SetPosition(0, TangramLevelGenerator2.instance.nodes[lastSelectedPointRow][lastSelectedPointColumn].transform.position);
            lineRenderer.SetPosition(1, TangramLevelGenerator2.instance.nodes[row][column].transform.position);
            lineRenders.Add(line);
        }
        else
        {
            lineRenders.Add(null);
        }

        //闭合
        if (selectPoints.Count - pieceIndex[pieceIndex.Count - 1] > 1)
        {
            if (selectPoints[lastPieceIndex].y == row)
            {
                if (selectPoints[lastPieceIndex].x == column)
                {
                    // This result is only logged. It is computed over every point in selectPoints,
                    // not only over this outline.
                    bool isCounterClockwise = SharpUtils.PointsAreCounterClockwise(V3ToV2(selectPoints.ToArray()));
                    LogUtil.Log("===========逆时针，" + isCounterClockwise);

                    //取消选择节点状态
                    TangramLevelGenerator2.instance.nodes[row][column].setAsCurrentSelected(false);
                    int selectedPointRow = (int)selectPoints[lastPieceIndex].y;
                    int selectedPointColumn = (int)selectPoints[lastPieceIndex].x;
                    TangramLevelGenerator2.instance.nodes[selectedPointRow][selectedPointColumn].setAsCurrentSelected(false);

                    List<Vector3> vertexs = new List<Vector3>();
                    for (int i = lastPieceIndex; i <= selectPoints.Count - 1; i++)
                    {
                        vertexs.Add(selectPoints[i]);
                    }
                    // The closing click repeats the first point, so it is removed; clicks A, B, C,
                    // A give the vertices A, B, C.
                    vertexs.RemoveAt(vertexs.Count - 1);

                    List<Vector3> vertexs2 = new List<Vector3>();
                    // The outline is reversed when it is not counter-clockwise, so every stored
                    // piece has counter-clockwise vertices before triangulation.
                    bool reverse = !SharpUtils.PointsAreCounterClockwise(V3ToV2(vertexs.ToArray()));
                    for (int i = 0; i < vertexs.Count; i++)
                    {
                        vertexs2.Add(vertexs[(reverse == false) ? (i) : (vertexs.Count - 1 - i)]);
                    }

                    TangramPieceData pieceData = new TangramPieceData();
                    Sebastian.Geometry.Polygon polygon = new Sebastian.Geometry.Polygon(V3ToV2(vertexs2.ToArray()), new Vector2[0][]);
                    Triangulator triangulator = new Triangulator(polygon);
                    pieceData.setVertexs(vertexs2);
                    pieceData.setTriangles(triangulator.Triangulate());

                    TangramLevelGenerator2.instance.pieceDatas.Add(pieceData);
                    // The next outline starts at the current end of selectPoints. This keeps the
                    // closing click inside the previous piece's range.
                    TangramLevelGenerator2.instance.pieceIndex.Add(selectPoints.Count);
                }
            }
        }
    }

    public void setAsCurrentSelected(bool currenSelected)
    {
        selectedStatus.enabled = currenSelected;
    }

    private static Vector2[] V3ToV2(Vector3[] tmp)
    {
        Vector2[] ret = new Vector2[tmp.Length];
        for (int i = 0; i < tmp.Length; i++)
        {
            ret[i] = new Vector2(tmp[i].x, tmp[i].y);
        }
        return ret;
    }


    //碰撞检测
    private bool checkCollision(Vector3 pos)
    {
        List<Vector3> selectPoints = TangramLevelGenerator2.instance.selectPoints;
        List<int> pieceIndex = TangramLevelGenerator2.instance.pieceIndex;

        // At the start of a new outline there is no edge yet, so only containment in finished
        // pieces is tested.
        if (selectPoints.Count == pieceIndex[pieceIndex.Count - 1])
        {
            //依次检查此点和每个三角形的碰撞
            return isInTrangle(pos);
        }
        Vector3 lastSelectPoint = selectPoints[selectPoints.Count - 1];
        // The proposed edge from the last point to pos is checked against every earlier edge.
        // Index i is skipped when i+1 starts an outline, because i and i+1 then belong to
        // different outlines. Touching at endpoints does not count as a crossing.
        for (int i = 0; i < selectPoints.Count - 1; i++)
        {
            if (!pieceIndex.Contains(i + 1))
            {
                if (TangramCheckCollision.IsIntersectingAlternative(selectPoints[i], selectPoints[i + 1], lastSelectPoint, pos))
                {
                    return true;
                }
            }

        }
        return isInTrangle(pos);
    }

    /// <summary>
    /// A point counts as inside only when it is strictly within some triangle of a finished piece,
    /// so points on edges and corners can still be clicked.
    /// </summary>
    private bool isInTrangle(Vector3 pos)
    {
        List<TangramPieceData> pieceDatas = TangramLevelGenerator2.instance.pieceDatas;
        for (int i = 0; i < pieceDatas.Count; i++)
        {
            TangramPieceData pieceData = pieceDatas[i];
            List<Vector3> vertexs = pieceData.getVertexs();
            int[] triangles = pieceData.getTriangles();
            for (int j = 0; j < triangles.Length - 2; j += 3)
            {
                if (TangramCheckCollision.IsPointInTriangle(pos, vertexs[triangles[j]], vertexs[triangles[j + 1]], vertexs[triangles[j + 2]]))
                {
                    return true;
                }
            }
        }
        return false;
    }

}
