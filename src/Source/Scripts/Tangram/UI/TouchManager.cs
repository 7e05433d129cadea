/*
 * Undoes the last grid pick in the level generator when the right mouse button is released. The
 * last point is dropped and its node deselected. If the pick before it does not close a piece, the
 * start entries and the piece data that belonged to the removed step are discarded. The new last
 * node is then reselected, or left unselected if it closes a piece, and the last drawn line is
 * destroyed. Everything works through TangramLevelGenerator2.instance, which must exist when the
 * button is released.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Button 1 is the right mouse button, and GetMouseButtonUp fires only on the frame it is
        // released.
        if(Input.GetMouseButtonUp(1)){
            LogUtil.Log("================OnPointerDown");
            undo();
        }
        
    }
    private void undo()
    {
        List<Vector3> selectPoints = TangramLevelGenerator2.instance.selectPoints;
        if (selectPoints.Count == 0)
        {
            return;
        }
        if (TangramLevelGenerator2.instance.selectPoints.Count == 0 ||
            (TangramLevelGenerator2.instance.selectPoints.Count == 1 && selectPoints.Count == 0))
        {
            return;
        }
        //移除当前选中的节点，连线，数据
        //先移除记录
        int selectPointsLastJ = (int)selectPoints[selectPoints.Count - 1].y;
        int selectPointsLastK = (int)selectPoints[selectPoints.Count - 1].x;
        TangramLevelGenerator2.instance.nodes[selectPointsLastJ][
            selectPointsLastK].setAsCurrentSelected(false);
        selectPoints.RemoveAt(selectPoints.Count - 1);

        List<int> pieceIndex = TangramLevelGenerator2.instance.pieceIndex;
        int pieceIndexCount = pieceIndex[pieceIndex.Count - 1];
        List<TangramPieceData> pieceDatas = TangramLevelGenerator2.instance.pieceDatas;

        //清掉属于该节点的所有记录
        if (selectPoints.Count > 0)
        {
            // Example: with pieceIndex [0,4] and a closed piece at points 0..3, undoing point 3
            // leaves index 2 inside piece 0, so RemoveAll drops the 4 and pieceIndex becomes [0].
            if (!isPieceEndIndex(selectPoints.Count - 1))
            {
                //清理节点的开始点
                int pieceStartIndex = getPieceStartIndex(selectPoints.Count - 1);
                int removeCount = pieceIndex.RemoveAll(delegate(int x) { return x > pieceStartIndex; });
                if (removeCount > 0)
                {
                    LogUtil.Log("清掉下一个节点的开始信息" + pieceIndex.Count);
                }
            }
        }

        if (selectPoints.Count > 0 && !isPieceEndIndex(selectPoints.Count - 1))
        {
            // Continuing the example, 1 piece data against 1 start means the piece is reopened, so
            // its data is removed.
            if (pieceDatas.Count >= pieceIndex.Count)
            {
                pieceDatas.RemoveAt(pieceDatas.Count - 1);
                LogUtil.Log("去掉图形数据" + pieceDatas.Count);
            }
        }

        if (selectPoints.Count > 0)
        {
            //选中对应的节点
            int selectPointsLastJ2 = (int)selectPoints[selectPoints.Count - 1].y;
            int selectPointsLastK2 = (int)selectPoints[selectPoints.Count - 1].x;
            // A point that closes a piece stays unselected; otherwise it becomes the current node
            // so picking continues from it.
            if (isPieceEndIndex(selectPoints.Count - 1))
            {
                TangramLevelGenerator2.instance.nodes[selectPointsLastJ2][
                    selectPointsLastK2].setAsCurrentSelected(false);
            }
            else
            {
                TangramLevelGenerator2.instance.nodes[selectPointsLastJ2][
                    selectPointsLastK2].setAsCurrentSelected(true);
            }
        }
        

        List<GameObject> lineRenders = TangramLevelGenerator2.instance.lineRenders;
        //移除线条
        GameObject lineRender =
            lineRenders[lineRenders.Count - 1];
        // Unity's null check also treats an already-destroyed object as null.
        if (lineRender != null)
        {
            Destroy(lineRender);
        }

        lineRenders.RemoveAt(lineRenders.Count - 1);
    }

    /// <summary>
    /// Scans from the newest start backward and returns the largest start not above the index, e.g.
    /// [0,4,9] with index 6 gives 4; it falls back to 0.
    /// </summary>
    private int getPieceStartIndex(int selectPointsIndex)
    {
        List<int> pieceIndex = TangramLevelGenerator2.instance.pieceIndex;
        List<Vector3> selectPoints = TangramLevelGenerator2.instance.selectPoints;
        for (int i = pieceIndex.Count - 1; i >= 0; i--)
        {
            if (selectPointsIndex >= pieceIndex[i])
            {
                return pieceIndex[i];
            }
        }

        return 0;
    }


    /// <summary>
    /// True only when the point sits at the same x and y as its piece's start point without being
    /// that start point; z is ignored.
    /// </summary>
    private bool isPieceEndIndex(int selectPointsIndex)
    {
        List<Vector3> selectPoints = TangramLevelGenerator2.instance.selectPoints;
        int startIndex = getPieceStartIndex(selectPointsIndex);
        if (startIndex != selectPointsIndex)
        {
            if (selectPoints[selectPointsIndex].x == selectPoints[startIndex].x)
            {
                if (selectPoints[selectPointsIndex].y == selectPoints[startIndex].y)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
