/*
 * Shows the lines a level generator has placed between two nodes, together with a gray guide line
 * and a direction arrow. init fixes the node pair and resets the count to zero. addLine and
 * deleteLine change the count and rebuild the drawn lines through resetLines, which borrows the
 * static helpers of OneStrokeNodeLines for point layout and naming. The gray line is hidden while
 * at least one line exists and shown again when the count returns to zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class OneStrokeGeneratorLines : MonoBehaviour
{
    public GameObject linePrefab;
    public LineRenderer grayLineRenderer;
    public Image arrow;

    private int lineCount;
    private int nodeIndex1;
    private int nodeIndex2;

    private Color greenColor = new Color(0.243137f, 0.81176f, 0.8784314f);
    
    /// <summary>
    /// Drawn lines owned by this object; resetLines destroys them and refills the list from
    /// lineCount.
    /// </summary>
    List<LineRenderer> lines = new List<LineRenderer>();
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void init(int nodeIndex1, int nodeIndex2)
    {
        this.lineCount = 0;
        this.nodeIndex1 = nodeIndex1;
        this.nodeIndex2 = nodeIndex2;
    }

    public void addLine()
    {
        this.lineCount ++;
        resetLines();
        if(lineCount > 0)
        {
            grayLineRenderer.enabled = false;
        }
    }

    public void deleteLine()
    {
        this.lineCount --;
        resetLines();
        if(lineCount == 0)
        {
            grayLineRenderer.enabled = true;
        }
    }

    public void resetLines()
    {
        // Every old line is destroyed before rebuilding, so the drawn lines always match the
        // current count, e.g. going from 2 to 3 replaces two objects with three rather than adding
        // one.
        for (int i = lines.Count - 1; i >= 0; i-- )
        {
            LineRenderer line = lines[i];
            Destroy(line.gameObject);
        }
        lines.Clear();
        // At zero no lines are drawn and the object's name and transform are left unchanged.
        if(lineCount == 0)
        {
            return;
        }

        this.transform.localPosition = Vector3.zero;
        this.transform.localScale = Vector3.one;
        List<Vector3> points = OneStrokeNodeLines.getLinePointsForTwoNodes(nodeIndex1, nodeIndex2, lineCount);
        string nodeLinesString = OneStrokeNodeLines.getNodeLinesString(nodeIndex1, nodeIndex2);
        for (int i = 0; i < points.Count / 2; i++)
        {
            LineRenderer line = createEdgeGameObject(nodeLinesString, points[2 * i], points[2 * i + 1]);
            line.material.color = new Color(0.023f, 0.278f, 0.78f);
            lines.Add(line);
        }
        this.name = nodeLinesString;
    }

    public void enableArrow()
    {
        arrow.enabled = true;
        Vector3 pos1 = OneStrokeAreaUtils.instance.getNodePosition(nodeIndex1);
        Vector3 pos2 = OneStrokeAreaUtils.instance.getNodePosition(nodeIndex2);
        arrow.gameObject.transform.localPosition = (pos1 + pos2) / 2;
        // Turns the arrow's right axis to point from the first node toward the second.
        arrow.gameObject.transform.localRotation = Quaternion.FromToRotation(Vector3.right, pos2 - pos1);

        // The gray line runs between the two node centres and is switched on here whatever the
        // current line count is.
        grayLineRenderer.enabled = true;
        grayLineRenderer.positionCount = 2;
        grayLineRenderer.SetPosition(0, pos1);
        grayLineRenderer.SetPosition(1, pos2);

        arrow.color = greenColor;
    }

    public void disableArrow()
    {
        arrow.enabled = false;
        grayLineRenderer.enabled = false;
    }

    public void changeDirection()
    {
        // Appends a half-turn in the arrow's own frame; only the arrow turns, and the stored node
        // order stays the same.
        arrow.gameObject.transform.localRotation = arrow.gameObject.transform.localRotation * Quaternion.FromToRotation(Vector3.right, Vector3.left);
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

    public int getLineCount()
    {
        return lineCount;
    }


}
