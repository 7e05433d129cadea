/*
 * Draws and tracks the edge between two nodes as one or more parallel lines. setLines builds a
 * two-way edge, and setOneDirectionLines builds a one-way edge with an arrow and an optional
 * purple color. decreaseLine and increaseLine rebuild the set with one line fewer or more, while
 * the last line is turned green rather than removed. canGoToIndex reads this state to decide
 * whether a move along the edge is allowed. The static helpers give line positions and a name for
 * a node pair to other classes too.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OneStrokeNodeLines : MonoBehaviour
{
    public GameObject linePrefab;
    public Image arrow;
    
    private bool twoWay;
    private int lineCount;

    List<LineRenderer> lines;
    int nodeIndex1;
    int nodeIndex2;
    /// <summary>
    /// Set when the last line has been used up and shown green; canGoToIndex then refuses moves,
    /// and increaseLine restores the color instead of adding a line.
    /// </summary>
    bool noPath;
    
    bool isPurple;

    private Color whiteColor = new Color(1, 1, 1);
    private Color greenColor = new Color(0.243137f, 0.81176f, 0.8784314f);
    private Color purpleColor = new Color(0.6902f, 0.29804f, 0.89804f);
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void setLines(int nodeIndex1, int nodeIndex2, int lineCount)
    {
        this.twoWay = true;
        this.lineCount = lineCount;
        this.nodeIndex1 = nodeIndex1;
        this.nodeIndex2 = nodeIndex2;
        createLines(nodeIndex1, nodeIndex2, lineCount, false);
    }

    public void setOneDirectionLines(int nodeIndex1, int nodeIndex2, int lineCount, bool isPurple)
    {
        this.twoWay = false;
        this.isPurple = isPurple;
        this.lineCount = lineCount;
        this.nodeIndex1 = nodeIndex1;
        this.nodeIndex2 = nodeIndex2;
        createLines(nodeIndex1, nodeIndex2, lineCount, isPurple);
        setArrow();
        setArrowColor(isPurple ? purpleColor: whiteColor);
    }

    public void createLines(int nodeIndex1, int nodeIndex2, int lineCount, bool isPurple)
    {
        this.transform.localPosition = Vector3.zero;
        this.transform.localScale = Vector3.one;
        List<Vector3> points = getLinePointsForTwoNodes(nodeIndex1, nodeIndex2, lineCount);
        string nodeLinesString = getNodeLinesString(nodeIndex1, nodeIndex2);
        lines = new List<LineRenderer>();
        for (int i = 0; i < points.Count / 2; i++)
        {
            LineRenderer line = createEdgeGameObject(nodeLinesString, points[2 * i], points[2 * i + 1]);
            line.material.color = isPurple ? purpleColor : whiteColor; 
            // Width comes from the freshly created prefab line, so rebuilding never compounds the
            // scaling: 1 line keeps full width, 2 get 2/3, 3 get 1/3, and 4 or more get the width
            // divided by the count.
            float lineWidth = line.startWidth;
            if(lineCount == 1)
            {
            }
            else if(lineCount == 2)
            {
                lineWidth = lineWidth * 2/3;
            }
            else if(lineCount == 3)
            {
                lineWidth = lineWidth * 1/3;
            }
            else
            {
                lineWidth = lineWidth/lineCount;
            }
            line.startWidth = lineWidth;
            line.endWidth = lineWidth;
            lines.Add(line);
        }
        this.name = nodeLinesString;
        this.noPath = false;
    }

    private LineRenderer createEdgeGameObject(string name, Vector3 pos1, Vector3 pos2)
    {
        GameObject gameObject = GameObject.Instantiate(linePrefab);
        gameObject.transform.SetParent(this.transform);
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localScale = Vector3.one;
        gameObject.name = name;
        LineRenderer lineRenderer = gameObject.GetComponent<LineRenderer>();
        lineRenderer.positionCount = 2;
        lineRenderer.SetPosition(0, pos1);
        lineRenderer.SetPosition(1, pos2);
        return lineRenderer;
    }

    public static string getNodeLinesString(int nodeIndex1, int nodeIndex2)
    {
        // Smaller index first, so both orders name the same edge, e.g. (5, 2) and (2, 5) both give
        // "2-5".
        if(nodeIndex1 < nodeIndex2)
        {
            return nodeIndex1 + "-" + nodeIndex2;
        }
        return nodeIndex2 + "-" + nodeIndex1;
    }
    public static List<Vector3> getLinePointsForTwoNodes(int nodeIndex1, int nodeIndex2, int lineCount)
    {
        Vector3 pos1 = OneStrokeAreaUtils.instance.getNodePosition(nodeIndex1);
        Vector3 pos2 = OneStrokeAreaUtils.instance.getNodePosition(nodeIndex2);
        float maxDeta = OneStrokeAreaUtils.instance.getMaxLineRenderPointDeta();
        List<Vector3> result = new List<Vector3>();
        Vector3 deta = pos2 - pos1;
        // The cross product with forward gives a unit vector perpendicular to the edge in the XY
        // plane, and parallel lines are offset along it.
        Vector3 direction = Vector3.Cross(deta, Vector3.forward).normalized;
        float center = 0;

        float center1 = 0;
        // Spacing between neighbouring lines: odd counts spread lineCount/2 steps on each side of
        // the centre out to maxDeta, e.g. 5 lines give maxDeta/2; even counts span from +maxDeta
        // to -maxDeta, e.g. 4 lines give 2*maxDeta/3; a single line keeps spacing 0.
        if(lineCount % 2 == 1)
        {
            if(lineCount > 1)
            {
                center1 = maxDeta/((lineCount)/2);
            }
        }
        else
        {
            center1 = maxDeta * 2 / (lineCount -1);
        }

        center = center1;

        // Odd counts add the centre line first, then pairs mirrored at plus and minus spacing*i,
        // e.g. 3 lines at offsets 0, +maxDeta and -maxDeta; each line adds two points, start then
        // end.
        if(lineCount % 2 == 1)
        {
            for (int i = 0; i <= lineCount/2; i++)
            {
                if(i == 0)
                {
                    result.Add(pos1);
                    result.Add(pos2);
                }
                else
                {
                    Vector3 start1 = direction * center * i + pos1;
                    Vector3 end1 = direction * center * i + pos2;
                    result.Add(start1);
                    result.Add(end1);

                    Vector3 start2 = -direction * center * i + pos1;
                    Vector3 end2 = -direction * center * i + pos2;
                    result.Add(start2);
                    result.Add(end2);
                }
            }
        }
        else
        {
            // Even counts start at +maxDeta and step down, e.g. 2 lines at +maxDeta and -maxDeta,
            // and 4 lines at maxDeta, maxDeta/3, -maxDeta/3 and -maxDeta.
            Vector3 start0 = direction * maxDeta + pos1;
            Vector3 end0 = direction * maxDeta + pos2;
            for (int i = 0; i < lineCount; i++)
            {
                Vector3 start1 = -direction * center * i + start0;
                Vector3 end1 = -direction * center * i + end0;
                result.Add(start1);
                result.Add(end1);
            }
        }

        return result;
    }

    private void setArrow()
    {
        arrow.enabled = true;
        Vector3 pos1 = OneStrokeAreaUtils.instance.getNodePosition(nodeIndex1);
        Vector3 pos2 = OneStrokeAreaUtils.instance.getNodePosition(nodeIndex2);
        arrow.gameObject.transform.localPosition = (pos1 + pos2) / 2;
        // The arrow sits at the edge midpoint with its right axis pointing toward nodeIndex2, the
        // only end a one-way edge lets a move go to.
        arrow.gameObject.transform.localRotation = Quaternion.FromToRotation(Vector3.right, pos2 - pos1);
    }

    private void setArrowColor(Color color)
    {
        arrow.color = color;
    }

    public void decreaseLine()
    {
        int count = lines.Count;
        // With more than one line, all lines are destroyed and rebuilt one fewer, so spacing and
        // width are recomputed; a last single line is kept and marked instead.
        if(count > 1)
        {
            // 删除
            for (int i = lines.Count - 1; i >= 0; i-- )
            {
                LineRenderer line = lines[i];
                Destroy(line.gameObject);
            }
            lines.Clear();
            createLines(nodeIndex1, nodeIndex2, count - 1, isPurple);
        }
        else
        {
            lines[0].material.color = greenColor;
            noPath = true;
            setArrowColor(greenColor);
        }
    }

    public void increaseLine()
    {
        int count = lines.Count;
        // Revives a used-up single line before any line is added; the arrow color is reset only
        // for one-way edges.
        if(count == 1 && noPath)
        {
            lines[0].material.color = isPurple ? purpleColor : whiteColor;
            noPath = false;
            if(!twoWay)
            {
                setArrowColor(isPurple ? purpleColor : whiteColor);
            }
        }
        else
        {
            for (int i = lines.Count - 1; i >= 0; i-- )
            {
                LineRenderer line = lines[i];
                Destroy(line.gameObject);
            }
            lines.Clear();
            createLines(nodeIndex1, nodeIndex2, count + 1, isPurple);
        }
    }

    public void changeDirection()
    {
        // Swapping the ends changes which node canGoToIndex allows on a one-way edge, and setArrow
        // re-aims the arrow; the lines themselves are not rebuilt.
        int temp = nodeIndex1;
        nodeIndex1 = nodeIndex2;
        nodeIndex2 = temp;
        setArrow();
    }

    public bool canGoToIndex(int nodeIndex)
    {
        // Two-way edges accept either node and one-way edges only their second node; a single
        // used-up line blocks every move, and an empty list gives false.
        if(lines.Count > 1 && (twoWay || nodeIndex == nodeIndex2))
        {
            return true;
        }
        if(lines.Count == 1)
        {
            if(noPath)
            {
                return false;
            }
            if(twoWay)
            {
                return true;
            }
            return nodeIndex == nodeIndex2;
        }
        return false;    
    }
}
