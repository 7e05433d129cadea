/*
 * Builds random tangram levels by cutting a CELL_COUNT by CELL_COUNT square into pieces and
 * snapping them onto the integer grid. generate drives the loop. split cuts the largest piece in
 * two until pieceCount pieces exist. computeVertexs re-expresses each piece relative to the centre
 * of one grid cell and triangulates it. convertLevelData moves the pieces back to square
 * coordinates, aligns shared edges, floors vertices to grid points and rejects pieces that
 * self-intersect or collapse. Vertex lists are edited in place, and the concave flag set by
 * resetPieceConcave decides how splitToTwo cuts a piece next, so the order of these steps matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sebastian.Geometry;
using UnityEngine;

public class TangramLevelGenerator : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Keeps trying until 200 levels have been accepted, with no cap on attempts, so it returns
    /// only once that many succeed. all counts attempts and fail counts rejections; both are only
    /// logged. An attempt is rejected when any piece fails triangulation in computeVertexs or when
    /// convertLevelData rejects the level.
    /// </summary>
    public TangramChapterData generate(int pieceCount)
    {
        TangramChapterData tangramChapterData = new TangramChapterData();
        List<LevelData> levels = new List<LevelData>();
        tangramChapterData.setLevels(levels);
        int all = 0;
        int success = 0;
        int fail = 0;
        //生成200关
        while (levels.Count < 200)
        {
            all++;
            List<TangramPieceData> pieces = split(pieceCount);
            LevelData levelData = new LevelData();
            levelData.setPieces(pieces);

            bool isSaveLevel = true;
            // computeVertexs must run on every piece before convertLevelData, because the latter
            // uses each piece's centre index to move the relative vertices back into square
            // coordinates.
            for (int i = 0; i < pieces.Count; i++)
            {
                isSaveLevel = computeVertexs(pieces[i]);
                if (!isSaveLevel)
                {
                    break;
                }
            }
            if (!isSaveLevel)
            {
                fail++;
                LogUtil.Log("转换失败");
                continue;
            }

            bool convertSuccess = convertLevelData(levelData);

            if (convertSuccess)
            {
                LogUtil.Log("转换成功" + success);
                success++;
                levels.Add(levelData);
            }
            else
            {
                fail++;
                LogUtil.Log("转换失败");
            }
        }
        LogUtil.Log("结束，总共计算" + all + "次， 其中失败" + fail + "次");
        return tangramChapterData;
    }

    /// <summary>
    /// The starting piece is the whole square with corners (0,0) and (CELL_COUNT,CELL_COUNT). Its
    /// corners are listed counter-clockwise with y pointing up, and it is marked convex.
    /// </summary>
    TangramPieceData getOriSquareData()
    {
        List<Vector3> vertexs = new List<Vector3>();
        vertexs.Add(new Vector3(0, 0));
        vertexs.Add(new Vector3(TangramAreaUtils.CELL_COUNT, 0));
        vertexs.Add(new Vector3(TangramAreaUtils.CELL_COUNT, TangramAreaUtils.CELL_COUNT));
        vertexs.Add(new Vector3(0, TangramAreaUtils.CELL_COUNT));

        TangramPieceData data = new TangramPieceData();
        data.setVertexs(vertexs);
        data.setConcavePolygon(false);
        return data;
    }

    /// <summary>
    /// Always cuts the largest piece, because after each cut the list is sorted by descending area
    /// and index 0 is cut next. When splitToTwo hands back the original piece alone, that piece is
    /// removed and re-added unchanged. The count does not grow, so the loop just tries a new random
    /// cut. A pieceCount of 1 or less returns the square alone.
    /// </summary>
    public List<TangramPieceData> split(int pieceCount)
    {
        List<TangramPieceData> piecesDatas = new List<TangramPieceData>();
        TangramPieceData oriPiece = getOriSquareData();
        piecesDatas.Add(oriPiece);
        piecesDatas[0].setArea(ShapAreaUtils.computArea(piecesDatas[0].getVertexs()));

        while (piecesDatas.Count < pieceCount)
        {
            List<TangramPieceData> newPiecesDatas = splitToTwo(piecesDatas[0]);
            for (int i = 0; i < newPiecesDatas.Count; i++)
            {
                newPiecesDatas[i].setArea(ShapAreaUtils.computArea(newPiecesDatas[i].getVertexs()));
            }
            piecesDatas.RemoveAt(0);
            for (int i = 0; i < newPiecesDatas.Count; i++)
            {
                piecesDatas.Add(newPiecesDatas[i]);
            }
            // Negating CompareTo turns the ascending comparison into descending order by area.
            piecesDatas.Sort((x, y) => { return -x.getArea().CompareTo(y.getArea()); });

        }

        return piecesDatas;

    }
    /// <summary>
    /// Cuts one polygon into two by walking its vertex array. piece1 takes the vertices before the
    /// cut, then the cut points, then the vertices after it. piece2 takes the vertices in between
    /// and closes through the cut points in reverse order, so both pieces keep the original
    /// winding. Convex pieces pick one of three cut styles at random. Concave pieces are cut along
    /// a diagonal from their reflex vertex. The L-shaped style can give up and return a one-element
    /// list holding ori itself.
    /// </summary>
    List<TangramPieceData> splitToTwo(TangramPieceData ori)
    {
        List<TangramPieceData> pieceDatas = new List<TangramPieceData>();
        TangramPieceData piece1 = new TangramPieceData();
        TangramPieceData piece2 = new TangramPieceData();
        pieceDatas.Add(piece1);
        pieceDatas.Add(piece2);

        Vector3[] vertexs = ori.getVertexs().ToArray();
        List<Vector3> list1 = piece1.getVertexs();
        List<Vector3> list2 = piece2.getVertexs();


        LogUtil.Log("随机找点1");
        //选取两个点
        List<int> point1TO2 = selectTwoNumber(0, vertexs.Length - 1);
        // Edge indices come from [0, Length-1), so each chosen index i has a following vertex i+1
        // and the closing edge from the last vertex to the first is never cut. The two indices are
        // distinct and ascending. Each cut point lies strictly inside its edge.
        Vector3 jieDian1 = findRandomPosOnLine(vertexs[point1TO2[0]], vertexs[point1TO2[0] + 1]);
        Vector3 jieDian2 = findRandomPosOnLine(vertexs[point1TO2[1]], vertexs[point1TO2[1] + 1]);

        //根据凸凹多边形采用不同的方式进行分割
        if (!ori.isConcavePolygon())
        {
            // The int overload of Random.Range is used, so random is a whole number from 1 to 9. A
            // value of 8 or 9 gives a straight cut (2 in 9), 5 to 7 gives an L-shaped cut (3 in
            // 9), and 1 to 4 gives a cut through an inner point (4 in 9).
            float random = UnityEngine.Random.Range(1, 10);

            //直线分割
            if (random > 7)
            {
                // Example: for a square A,B,C,D with edges 0 and 2 chosen, P1 lies on AB and P2 on
                // CD. piece1 becomes A,P1,P2,D and piece2 becomes B,C,P2,P1.
                for (int i = 0; i <= point1TO2[0]; i++)
                {
                    list1.Add(vertexs[i]);
                }
                list1.Add(jieDian1);
                list1.Add(jieDian2);
                for (int i = point1TO2[1] + 1; i < vertexs.Length; i++)
                {
                    list1.Add(vertexs[i]);
                }


                for (int i = point1TO2[0] + 1; i <= point1TO2[1]; i++)
                {
                    list2.Add(vertexs[i]);
                }
                list2.Add(jieDian2);
                list2.Add(jieDian1);

                // Each new piece is checked for a reflex vertex, which decides whether its own
                // next split uses the diagonal cut.
                resetPieceConcave(piece1);
                resetPieceConcave(piece2);
            }
            else if (random > 4)
            {
                //横接纵接
                Vector3 jieDian3 = new Vector3(jieDian1.x, jieDian2.y);
                // The L corner takes x from one cut point and y from the other. If that corner is
                // outside the piece, the other combination is tried. If both are outside, the
                // split is abandoned and ori is returned alone.
                if (!checkPointInPolgon(vertexs, jieDian3))
                {
                    jieDian3 = new Vector3(jieDian2.x, jieDian1.y);
                    if (!checkPointInPolgon(vertexs, jieDian3))
                    {
                        pieceDatas.Clear();
                        pieceDatas.Add(ori);
                        return pieceDatas;
                    }
                }
                // Same walk as the straight cut, but the corner is inserted between the two cut
                // points in both pieces, in opposite order.
                for (int i = 0; i <= point1TO2[0]; i++)
                {
                    list1.Add(vertexs[i]);
                }
                list1.Add(jieDian1);
                list1.Add(jieDian3);
                list1.Add(jieDian2);
                for (int i = point1TO2[1] + 1; i < vertexs.Length; i++)
                {
                    list1.Add(vertexs[i]);
                }


                for (int i = point1TO2[0] + 1; i <= point1TO2[1]; i++)
                {
                    list2.Add(vertexs[i]);
                }
                list2.Add(jieDian2);
                list2.Add(jieDian3);
                list2.Add(jieDian1);

                resetPieceConcave(piece1);
                resetPieceConcave(piece2);
            }
            else
            {
                //两点从线上连接
                Vector3 jieDian3 = findRandomPosOnLine(jieDian1, jieDian2);

                // jieDian3 lies between two boundary points, so it is inside a convex piece; the
                // edge cut points are not used further. Two vertex indices p < q are drawn afresh,
                // and vertices p and q appear in both pieces, so the cut runs from vertex p
                // through jieDian3 to vertex q.
                LogUtil.Log("随机找点2");
                List<int> toPoints = selectTwoNumber(0, vertexs.Length - 1);
                for (int i = 0; i <= toPoints[0]; i++)
                {
                    list1.Add(vertexs[i]);
                }
                list1.Add(jieDian3);
                for (int i = toPoints[1]; i < vertexs.Length; i++)
                {
                    list1.Add(vertexs[i]);
                }


                for (int i = toPoints[0]; i <= toPoints[1]; i++)
                {
                    list2.Add(vertexs[i]);
                }
                list2.Add(jieDian3);

                resetPieceConcave(piece1);
                resetPieceConcave(piece2);
            }

        }
        else
        {
            //直线分割
            int getConcaveIndex = ori.getConcaveIndex();
            // The diagonal ends at a vertex that is neither the reflex vertex nor one of its two
            // neighbours, so it never lies along an existing edge. The two indices are put in
            // ascending order, and both end vertices appear in both pieces.
            int end = selectNumberExcept(0, vertexs.Length, ori.getConcaveIndex());
            LogUtil.Log("v: " + end);
            if (getConcaveIndex > end)
            {
                int i = getConcaveIndex;
                getConcaveIndex = end;
                end = i;
            }
            for (int i = 0; i <= getConcaveIndex; i++)
            {
                list1.Add(vertexs[i]);
            }
            for (int i = end; i < vertexs.Length; i++)
            {
                list1.Add(vertexs[i]);
            }

            LogUtil.Log("length: " + vertexs.Length + " getConcaveIndex()" + ori.getConcaveIndex());
            for (int i = getConcaveIndex; i <= end; i++)
            {
                LogUtil.Log("i: " + i);
                list2.Add(vertexs[i]);
            }

            resetPieceConcave(piece1);
            resetPieceConcave(piece2);
        }
        return pieceDatas;
    }

    /// <summary>
    /// Stores the first reflex vertex found, or clears the concave flag when there is none.
    /// splitToTwo reads both values on the next cut.
    /// </summary>
    void resetPieceConcave(TangramPieceData pieceData)
    {
        int i = findConcaveIndex(pieceData.getVertexs().ToArray());
        if (i >= 0)
        {
            pieceData.setConcavePolygon(true);
            pieceData.setConcaveIndex(i);
        }
        else
        {
            pieceData.setConcavePolygon(false);
        }
    }


    /// <summary>
    /// A vertex counts as convex only when Maths2D.SideOfLine puts the middle vertex v1 on side -1
    /// of the line from v0 to v2. Any other result marks it as not convex, so the answer depends on
    /// the winding the pieces keep.
    /// </summary>
    bool IsConvex(Vector2 v0, Vector2 v1, Vector2 v2)
    {
        int hand = Sebastian.Geometry.Maths2D.SideOfLine(v0, v2, v1);
        return hand == -1;
    }

    /// <summary>
    /// Tests each consecutive triple, including the two that wrap past the end. It returns the
    /// index of the middle vertex of the first triple that is not convex, or -1 if there is none.
    /// Example for four vertices: triples (0,1,2) and (1,2,3) report 1 or 2, (2,3,0) reports 3, and
    /// (3,0,1) reports 0.
    /// </summary>
    int findConcaveIndex(Vector3[] vertices)
    {

        for (int i = 0; i < vertices.Length - 2; i++)
        {
            if (!IsConvex(vertices[i], vertices[i + 1], vertices[i + 2]))
            {
                return i + 1;
            }
        }

        if (!IsConvex(vertices[vertices.Length - 2], vertices[vertices.Length - 1], vertices[0]))
        {
            return vertices.Length - 1;
        }

        if (!IsConvex(vertices[vertices.Length - 1], vertices[0], vertices[1]))
        {
            return 0;
        }

        return -1;

    }

    /// <summary>
    /// Tests the point against each triangle of the polygon's triangulation. The triangle indices
    /// refer to positions in vertices, so the Vector2 copy given to the triangulator must keep the
    /// same order.
    /// </summary>
    bool checkPointInPolgon(Vector3[] vertices, Vector3 point3)
    {
        Polygon p = new Polygon(V3ToV2(vertices));
        Sebastian.Geometry.Triangulator t = new Sebastian.Geometry.Triangulator(p);
        int[] newTriangles = t.Triangulate();

        bool res = false;
        for (int i = 0; i < newTriangles.Length; i += 3)
        {
            Vector3 p1 = vertices[newTriangles[i]];
            Vector3 p2 = vertices[newTriangles[i + 1]];
            Vector3 p3 = vertices[newTriangles[i + 2]];
            if (TangramCheckCollision.IsPointInTriangle(point3, p1, p2, p3))
            {
                res = true;
                break;
            }
        }
        return res;
    }

    //计算点和三角索引
    public static bool computeVertexs(TangramPieceData piece)
    {
        // Moves the vertices so they are relative to the centre of a grid cell near the middle of
        // the piece's bounding box, stores that cell as the centre index, and triangulates the
        // result; it returns false when triangulation yields null. The bounds start at the
        // square's extremes, which suits vertices in square coordinates between 0 and CELL_COUNT.
        float minX = TangramAreaUtils.CELL_COUNT;
        float maxX = 0;
        float minY = TangramAreaUtils.CELL_COUNT;
        float maxY = 0;
        List<Vector3> list = piece.getVertexs();
        for (int i = 0; i < list.Count; i++)
        {
            minX = Mathf.Min(list[i].x, minX);
            maxX = Mathf.Max(list[i].x, maxX);
            minY = Mathf.Min(list[i].y, minY);
            maxY = Mathf.Max(list[i].y, maxY);
        }
        Vector3 leftBottom = new Vector3(minX, minY);
        Vector3 rightTop = new Vector3(maxX, maxY);
        Vector3 center = Vector3.Lerp(leftBottom, rightTop, 0.5f);

        // Taking the ceiling and adding 0.5 lands on a cell centre: a box centre of (3.2, 4.0)
        // gives (4.5, 4.5). A centre coordinate equal to CELL_COUNT would give CELL_COUNT + 0.5,
        // which is outside the square, so the next two steps pull it back by one cell.
        Vector3 localCenter = new Vector3(Mathf.CeilToInt(center.x) + 0.5f, Mathf.CeilToInt(center.y) + 0.5f);

        if (localCenter.x > TangramAreaUtils.CELL_COUNT)
        {
            localCenter = new Vector3(localCenter.x - 1, localCenter.y, localCenter.z);
        }
        if (localCenter.y > TangramAreaUtils.CELL_COUNT)
        {
            localCenter = new Vector3(localCenter.x, localCenter.y - 1, localCenter.z);
        }

        //将pos设置为相对中心块左下角的相对位置
        for (int i = 0; i < list.Count; i++)
        {

            // The list returned by getVertexs is rewritten here. Afterwards the vertices are
            // offsets from the cell centre, so grid-point input becomes half-integer offsets.
            list[i] = list[i] - localCenter;
        }


        //计算中心块的序列号
        piece.setCenterIndex(Mathf.FloorToInt(localCenter.x) + Mathf.FloorToInt(localCenter.y) * TangramAreaUtils.CELL_COUNT);


        // The centre index is row-major: the cell at (4.5, 4.5) gets 4 + 4 * CELL_COUNT, and
        // convertLevelData and getCenterPos turn it back into that centre with % and /. A null
        // triangulation rejects the piece; on success the triangulation is run again to produce
        // the stored triangles.
        Polygon p = new Polygon(V3ToV2(list.ToArray()));
        Sebastian.Geometry.Triangulator t = new Sebastian.Geometry.Triangulator(p);
        int[] newTriangles = t.Triangulate();


        if (newTriangles == null)
        {
            return false;
        }

        piece.setTriangles(t.Triangulate());
        return true;
    }

    //设置外部矩形的顶点
    public static void setPieceOutRectangle(TangramPieceData piece)
    {
        // Builds the smallest rectangle with half-integer corners that contains the piece, along
        // with its triangles and its size in cells. It expects the relative half-integer vertices
        // that computeVertexs produces. The max bounds start at 0, so the rectangle always reaches
        // at least 0 on the right and at the top.
        float minX = TangramAreaUtils.CELL_COUNT;
        float maxX = 0;
        float minY = TangramAreaUtils.CELL_COUNT;
        float maxY = 0;
        List<Vector3> list = piece.getVertexs();
        for (int i = 0; i < list.Count; i++)
        {
            minX = Mathf.Min(list[i].x, minX);
            maxX = Mathf.Max(list[i].x, maxX);
            minY = Mathf.Min(list[i].y, minY);
            maxY = Mathf.Max(list[i].y, maxY);
        }
        List<Vector3> rectangleVertexs = new List<Vector3>();

        // Example: a minX of -1.5 gives Floor(-1.0) - 0.5 = -1.5, and a minX of -1.2 also gives
        // Floor(-0.7) - 0.5 = -1.5. A maxX of 1.2 gives Ceil(1.7) - 0.5 = 1.5.
        Vector3 leftBottomPos = new Vector3(Mathf.FloorToInt(minX + 0.5f) - 0.5f, Mathf.FloorToInt(minY + 0.5f) - 0.5f, 0);
        Vector3 rightBottomPos = new Vector3(Mathf.CeilToInt(maxX + 0.5f) - 0.5f, Mathf.FloorToInt(minY + 0.5f) - 0.5f, 0);
        Vector3 rightTopPos = new Vector3(Mathf.CeilToInt(maxX + 0.5f) - 0.5f, Mathf.CeilToInt(maxY + 0.5f) - 0.5f, 0);
        Vector3 leftTopPos = new Vector3(Mathf.FloorToInt(minX + 0.5f) - 0.5f, Mathf.CeilToInt(maxY + 0.5f) - 0.5f, 0);
        rectangleVertexs.Add(leftBottomPos);
        rectangleVertexs.Add(rightBottomPos);
        rectangleVertexs.Add(rightTopPos);
        rectangleVertexs.Add(leftTopPos);

        piece.setOutRectangleVertexs(rectangleVertexs);

        Polygon p = new Polygon(V3ToV2(rectangleVertexs.ToArray()));
        Sebastian.Geometry.Triangulator t = new Sebastian.Geometry.Triangulator(p);
        piece.setOutRectangleTriangles(t.Triangulate());

        // For half-integer bounds these count whole cells: a minX of -1.5 and a maxX of 1.5 give
        // Floor(2.0) - Ceil(-1.0) = 3.
        piece.setHorCells(Mathf.FloorToInt(maxX + 0.5f) - Mathf.CeilToInt(minX + 0.5f));
        piece.setVerCells(Mathf.FloorToInt(maxY + 0.5f) - Mathf.CeilToInt(minY + 0.5f));
    }

    Vector3 findRandomPosOnLine(Vector3 duanDian1, Vector3 duanDian2)
    {
        // The float overload of Random.Range is used, so the point lies 30% to 70% of the way from
        // the first end and never on an existing vertex.
        Vector3 newpos = Vector3.Lerp(duanDian1, duanDian2, UnityEngine.Random.Range(0.3f, 0.7f));
        return newpos;
    }

    /// <summary>
    /// Draws two distinct values from [start, end) and returns them in ascending order. The range
    /// must hold at least two values for the second draw to find one.
    /// </summary>
    List<int> selectTwoNumber(int start, int end)  // [start,end)
    {
        LogUtil.Log("normalStart: " + start + " end: " + end);
        List<int> ins = new List<int>();
        List<int> list = new List<int>();
        for (int i = start; i < end; i++)
        {
            list.Add(i);
        }

        int currIndex = UnityEngine.Random.Range(0, list.Count);
        int ret1 = list[currIndex];
        list.RemoveAt(currIndex);

        currIndex = UnityEngine.Random.Range(0, list.Count);
        int ret2 = list[currIndex];

        if (ret1 > ret2)
        {
            int t = ret1;
            ret1 = ret2;
            ret2 = t;
        }

        ins.Add(ret1);
        ins.Add(ret2);
        return ins;
    }
    /// <summary>
    /// Picks one value from 0 to end-1 that is neither except nor one of its cyclic neighbours.
    /// Example: with end 5 and except 0, the values 4, 0 and 1 are excluded, leaving 2 or 3. At
    /// least four values are needed for a candidate to remain.
    /// </summary>
    int selectNumberExcept(int start, int end, int except)  // [start,end)
    {
        int front = (except - 1 < 0) ? end - 1 : except - 1;
        int after = (except + 1 > end - 1) ? 0 : except + 1;
        List<int> list = new List<int>();
        for (int i = 0; i < end; i++)
        {
            if (i == front || i == except || i == after)
            {
                continue;
            }
            list.Add(i);
        }
        return list[UnityEngine.Random.Range(0, list.Count)];
    }
    /// <summary>
    /// Drops z, because the geometry library works on Vector2.
    /// </summary>
    private static Vector2[] V3ToV2(Vector3[] tmp)
    {
        Vector2[] p = new Vector2[tmp.Length];
        for (int i = 0; i < tmp.Length; i++)
        {
            p[i] = new Vector2(tmp[i].x, tmp[i].y);
        }
        return p;
    }

    //转换LevelData
    public static bool convertLevelData(LevelData levelData)
    {
        // Turns relative vertices back into square coordinates, adds shared points where one
        // piece's vertex sits on another's edge, floors every vertex to a grid point, rejects any
        // piece whose edges intersect, and strips collinear points. On success it re-runs
        // computeVertexs. On failure it restores every piece's vertices from the backup taken
        // first. Both generate and the selector's chapter conversion call it.
        bool res = true;
        List<TangramPieceData> pieces = levelData.getPieces();

        //备份
        List<List<Vector3>> pieceVertexBackup = new List<List<Vector3>>();
        // Copies are needed because the steps below change the vertex lists in place.
        for (int i = 0; i < pieces.Count; i++)
        {
            TangramPieceData piece = pieces[i];
            pieceVertexBackup.Add(new List<Vector3>(piece.getVertexs()));
        }

        //第一次
        //计算在拼图中的位置
        for (int i = 0; i < pieces.Count; i++)
        {
            TangramPieceData piece = pieces[i];
            List<Vector3> vertexs = piece.getVertexs();
            // This is the inverse of computeVertexs: a centre index of 4 + 4 * CELL_COUNT gives an
            // offset of (4.5, 4.5), which undoes the earlier subtraction.
            Vector3 indexOffsetPos = new Vector3(piece.getCenterIndex() % TangramAreaUtils.CELL_COUNT + 0.5f, piece.getCenterIndex() / TangramAreaUtils.CELL_COUNT + 0.5f, 0);
            for (int j = 0; j < vertexs.Count; j++)
            {
                Vector3 vertex = vertexs[j];
                vertexs[j] = vertex + indexOffsetPos;
            }
        }

        //判断是否有交点，在多边形交点处添加新点
        for (int i = 0; i < pieces.Count; i++)
        {
            // When a vertex of this piece lies strictly inside an edge of another piece, it is
            // inserted into that piece right after the edge's start, or appended for the closing
            // edge. This way both pieces carry the same points along a shared edge.
            TangramPieceData piece = pieces[i];
            List<Vector3> vertexs = piece.getVertexs();
            for (int j = 0; j < vertexs.Count; j++)
            {
                for (int m = 0; m < pieces.Count; m++)
                {
                    if (m == i)
                    {
                        continue;
                    }
                    List<Vector3> pieceVers = pieces[m].getVertexs();
                    for (int n = 0; n < pieceVers.Count; n++)
                    {
                        Vector3 vertex = pieceVers[n];
                        Vector3 nextVertex;
                        if (n == pieceVers.Count - 1)
                        {
                            nextVertex = pieceVers[0];
                        }
                        else
                        {
                            nextVertex = pieceVers[n + 1];
                        }

                        if (TangramCheckCollision.IsPointOnLine(vertexs[j], vertex, nextVertex) && !TangramCheckCollision.IsPointEqual(vertexs[j], vertex) && !TangramCheckCollision.IsPointEqual(vertexs[j], nextVertex))
                        {
                            if (n == pieceVers.Count - 1)
                            {
                                pieceVers.Add(vertexs[j]);
                            }
                            else
                            {
                                // After an insert, the next edge tested starts at the new point,
                                // so the remaining part of the split edge is still checked.
                                pieceVers.Insert(n + 1, vertexs[j]);
                            }
                        }
                    }
                }
            }
        }

        for (int i = 0; i < pieces.Count; i++)
        {
            TangramPieceData piece = pieces[i];
            List<Vector3> vertexs = piece.getVertexs();

            List<Vector3> vertexsBackup = new List<Vector3>(vertexs);

            LogUtil.Log("===========pieces " + i);
            //pos变为整数  看是否能排除一些情况
            for (int m = 0; m < vertexs.Count; m++)
            {
                // FloorToInt rounds down, so a cut point at 3.9 snaps to 3. Nearby vertices can
                // therefore land on the same grid point.
                Vector3 vertex = vertexs[m];
                float x_int = Mathf.FloorToInt(vertex.x);
                float y_int = Mathf.FloorToInt(vertex.y);
                Vector3 newVertex = new Vector3(x_int, y_int, 0);
                LogUtil.Log("===========vertexs " + m + "原始:" + vertex + " 最终" + newVertex);

                vertexs[m] = newVertex;
            }

            //顶点判断自交
            for (int j = 0; j < vertexs.Count; j++)
            {

                // Every ordered pair of distinct edges, including the closing edge, is tested. One
                // hit rejects the whole level; the remaining pieces are still floored, but
                // everything is restored afterwards.
                int oneStart = j;
                int oneEnd = (j + 1);
                if (j == vertexs.Count - 1)
                {
                    oneEnd = 0;
                }

                for (int m = 0; m < vertexs.Count; m++)
                {
                    int otherStart = m;
                    int otherEnd = (m + 1);
                    if (m == vertexs.Count - 1)
                    {
                        otherEnd = 0;
                    }

                    if (oneStart == otherStart && oneEnd == otherEnd)
                    {
                        continue;
                    }

                    //线段判断相交
                    if (TangramCheckCollision.IsIntersectingAlternative(vertexs[oneStart], vertexs[oneEnd], vertexs[otherStart], vertexs[otherEnd]))
                    {
                        res = false;
                        break;
                    }
                }
                if (!res)
                {
                    break;
                }
            }
            // Collinear cleanup runs only while no failure has been seen. A piece that shrinks to
            // three collinear points ends the loop early.
            if (res)
            {
                //消除不需要的坐标
                res = deleteUnNeededPos(vertexs);

                if (res == false)
                {
                    break;
                }
            }
        }


        // Restoring swaps back only the vertex lists. This method does not touch the centre index
        // or triangles on this path, so they still match the restored vertices.
        if (!res)
        {
            //还原
            for (int i = 0; i < pieces.Count; i++)
            {
                TangramPieceData piece = pieces[i];
                piece.setVertexs(pieceVertexBackup[i]);
                pieceVertexBackup.Add(new List<Vector3>(piece.getVertexs()));
            }
        }
        else
        {
            //计算三角形
            for (int i = 0; i < pieces.Count; i++)
            {
                // computeVertexs recomputes the centre cell from the floored vertices and rebuilds
                // the triangles.
                computeVertexs(pieces[i]);
            }
        }
        return res;
    }




    /// <summary>
    ///消除不需要的坐标 
    ///ABC三个顶点如果三个点共线，则删除掉中间的点
    /// </summary>
    /// <param name="vertexs"></param>
    public static bool deleteUnNeededPos(List<Vector3> vertexs)
    {
        bool isDelete = false;
        // Each triple of consecutive vertices, wrapping past the end, is tested in all three
        // arrangements, which also catches a triple that doubles back. On the first hit the middle
        // vertex is removed and the method calls itself from the start, so it ends only when no
        // collinear triple remains. Example: (0,0),(1,0),(2,0),(2,2) loses (1,0). A triangle that
        // is itself collinear returns false.
        for (int j = 0; j < vertexs.Count; j++)
        {

            int one = j;
            int otherOne = (j + 1);
            int otherTwo = (j + 2);
            if (j == vertexs.Count - 2)
            {
                otherTwo = 0;
            }

            if (j == vertexs.Count - 1)
            {
                otherOne = 0;
                otherTwo = 1;
            }

            if (TangramCheckCollision.IsPointOnLine(vertexs[one], vertexs[otherOne], vertexs[otherTwo]) || TangramCheckCollision.IsPointOnLine(vertexs[otherOne], vertexs[one], vertexs[otherTwo]) || TangramCheckCollision.IsPointOnLine(vertexs[otherTwo], vertexs[one], vertexs[otherOne]))
            {
                if (vertexs.Count == 3)
                {
                    LogUtil.Log("================error" + vertexs.Count);
                    return false;
                }
                vertexs.RemoveAt(otherOne);

                isDelete = true;
                break;
            }
        }
        if (isDelete)
        {
            return deleteUnNeededPos(vertexs);
        }

        return true;
    }





}
