/*
 * Decides whether a placed piece overlaps another piece on the board or leaves the board, working
 * on world-space triangles. checkCollision maps each piece's mesh vertices to world space by
 * multiplying by the x component of localScale and adding the position, with no rotation. It
 * compares every triangle of the moving piece against every triangle of each other piece outside
 * the selection area through checkTrangleCollision. Only when no overlap is found does it test the
 * board boundary through checkOutSideEdge, which reads the board square from
 * TangramAreaUtils.Instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class TangramChcekCollisionUtils {

    /**
     * 检查碰撞
     * 
     * 返回碰撞结果
     * 边界碰撞 : TangramLevelLoader.COLLISION_EDGE
     * 与其他 pieceController的碰撞 : 其他 pieceController 的索引
     * 无碰撞 : TangramLevelLoader.COLLISION_NO
     */
    public static int checkCollision(PieceController controller, List<PieceController> controllers) {

        // 计算开始时间
        float starttime = Time.realtimeSinceStartup;

        TangramPieceData pieceData = controller.getPieceData();

        int[] triangles = controller.getPieceData().getTriangles();
        // Triangles are stored as index triples into the vertex list, so the loop steps by three
        // and each triple is one triangle.
        for (int i = 0; i < triangles.Length; i += 3) {
            Vector3 cur_v1 = pieceData.getVertexs()[triangles[i]]
                             * controller.gameObject.transform.localScale.x
                             + controller.gameObject.transform.position;
            Vector3 cur_v2 = pieceData.getVertexs()[triangles[i + 1]]
                             * controller.gameObject.transform.localScale.x
                             + controller.gameObject.transform.position;
            Vector3 cur_v3 = pieceData.getVertexs()[triangles[i + 2]]
                             * controller.gameObject.transform.localScale.x
                             + controller.gameObject.transform.position;

            for (int j = 0; j < controllers.Count; j++) {
                // Compares the list position with the piece's own index, which relies on each
                // controller sitting at the list position equal to its getIndex value.
                if (j == controller.getIndex()) {
                    continue;
                }
                // 在选择区域就不用check了
                if (controllers[j].isInSelectedArea()) {
                    continue;
                }
                PieceController otherController = controllers[j];
                TangramPieceData otherPieceData = otherController.getPieceData();
                int[] otherTriangles = otherPieceData.getTriangles();
                // The other piece's triangles are moved into world space with that piece's own
                // scale and position.
                for (int k = 0; k < otherPieceData.getTriangles().Length; k += 3) {
                    Vector3 other_v1 = otherPieceData.getVertexs()[otherTriangles[k]]
                                       * otherController.gameObject.transform.localScale.x
                                       + otherController.gameObject.transform.position;
                    Vector3 other_v2 = otherPieceData.getVertexs()[otherTriangles[k + 1]]
                                       * otherController.gameObject.transform.localScale.x
                                       + otherController.gameObject.transform.position;
                    Vector3 other_v3 = otherPieceData.getVertexs()[otherTriangles[k + 2]]
                                       * otherController.gameObject.transform.localScale.x
                                       + otherController.gameObject.transform.position;


                    if (checkTrangleCollision(new Vector3[] { cur_v1, cur_v2, cur_v3 },
                        new Vector3[] { other_v1, other_v2, other_v3 })) {
                        // The first overlapping triangle pair ends the search and returns the
                        // other piece's list index, so a piece overlap is reported ahead of a
                        // boundary breach.
                        return j;
                    }
                }
            }
        }

        // 边界check
        if (checkOutSideEdge(controller)) {
            return TangramLevelLoader.COLLISION_EDGE;
        }

        // 计算结束时间
        float endtime = Time.realtimeSinceStartup;
        var dis = endtime - starttime;

        return TangramLevelLoader.COLLISION_NO;
    }

    // 三角形碰撞算法
    public static bool checkTrangleCollision(Vector3[] A, Vector3[] B) {
        // Anything other than two three-point arrays counts as no collision.
        if (A == null || B == null || A.Length != 3 || B.Length != 3) {
            return false;
        }
        // 1. 点在线段上
        int count = 0;
        for (int i = 0; i < A.Length; i++) {
            if (TangramCheckCollision.IsPointOnLine(A[i], B[0], B[1]) ||
                TangramCheckCollision.IsPointOnLine(A[i], B[1], B[2]) ||
                TangramCheckCollision.IsPointOnLine(A[i], B[2], B[0])) {
                count++;
            }
        }
        // All three vertices of A lying on B's edges, as when the two triangles coincide, counts
        // as overlap. Fewer than three, such as pieces that share one edge, falls through to the
        // later tests.
        if (count == 3) {
            return true;
        }
        // Repeats the same test with the roles of the two triangles swapped.
        count = 0;
        for (int i = 0; i < B.Length; i++) {
            if (TangramCheckCollision.IsPointOnLine(B[i], A[0], A[1]) ||
                TangramCheckCollision.IsPointOnLine(B[i], A[1], A[2]) ||
                TangramCheckCollision.IsPointOnLine(B[i], A[2], A[0])) {
                count++;
            }
        }
        if (count == 3) {
            return true;
        }

        // 2. 点在三角形内部
        for (int i = 0; i < A.Length; i++) {
            if (TangramCheckCollision.IsPointInTriangle(A[i], B[0], B[1], B[2])) {
                return true;
            }
        }
        for (int i = 0; i < B.Length; i++) {
            if (TangramCheckCollision.IsPointInTriangle(B[i], A[0], A[1], A[2])) {
                return true;
            }
        }
        // 3. 两个三角形内线段相交
        for (int i = 0; i < A.Length; i++) {
            Vector3 p1 = A[i];
            // Each triangle's edges are taken in order with wrap-around (0-1, 1-2, 2-0), which
            // gives nine edge pairs to test through IsIntersectingAlternative.
            Vector3 p2 = i == 2 ? A[0] : A[i + 1];
            for (int j = 0; j < B.Length; j++) {
                Vector3 p3 = B[j];
                Vector3 p4 = j == 2 ? B[0] : B[j + 1];
                if (TangramCheckCollision.IsIntersectingAlternative(p1, p2, p3, p4)) {
                    return true;
                }
            }
        }

        return false;
    }

    // 是否脱离碰撞边界
    public static bool checkOutSideEdge(PieceController controller) {
        // Uses the raw mesh vertices rather than the triangles, with the same scale-and-position
        // mapping as checkCollision.
        List<Vector3> colliderVertexs = controller.getPieceData().getVertexs();
        Vector2 startXY = TangramAreaUtils.Instance.getGameMainStartXY();
        float startX = startXY.x;
        float startY = startXY.y;
        float endX = startX + TangramAreaUtils.Instance.getGameMainWidth();
        float endY = startY + TangramAreaUtils.Instance.getGameMainWidth();
        for (int i = 0; i < colliderVertexs.Count; i++) {
            Vector3 v1 = colliderVertexs[i] * controller.gameObject.transform.localScale.x
                        + controller.gameObject.transform.position;
            // && binds tighter than ||, so each clause asks whether a coordinate is past one side
            // and not approximately on it. A vertex lying on the border within
            // Mathf.Approximately's tolerance still counts as inside.
            if (!Mathf.Approximately(v1.x, startX) && v1.x < startX || !Mathf.Approximately(v1.x, endX) && 
                  v1.x > endX || !Mathf.Approximately(v1.y, startY) && v1.y < startY || 
                  !Mathf.Approximately(v1.y, endY) && v1.y > endY) {
                return true;
            }
        }
        return false;
    }


}
