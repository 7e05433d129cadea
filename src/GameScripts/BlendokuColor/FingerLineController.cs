/*
 * Draws drag feedback: a two-point line from the dragged cell to the pointer and a dot at the
 * pointer, both tinted with the cell's filled color.
 */
using Blendoku;
using UnityEngine;
using UnityEngine.UI;

public class FingerLineController : MonoBehaviour
{
    public Image fingerPoint;

    public static FingerLineController instance = null;

    public LineRenderer lineRender;

    private bool completed = false;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void init()
    {
        completed = false;
        clearLineRenderPos();
    }

    /// <summary>
    /// Ignored after complete() until init() resets the flag; the dot takes the dragged cell's
    /// size.
    /// </summary>
    public void setLineRender(Vector3 pos1, Vector3 pos2, string filledColor, Vector2 size)
    {
        if (completed)
        {
            return;
        }
        lineRender.positionCount = 2;
        lineRender.SetPosition(0, pos1);
        lineRender.SetPosition(1, pos2);
        Color color = ColorUtil.HexToColor(filledColor);
        lineRender.material.color = color;
        fingerPoint.GetComponent<RectTransform>().sizeDelta = size;
        fingerPoint.color = color;
        fingerPoint.gameObject.SetActive(true);
        fingerPoint.transform.position = pos2;
    }

    public void clearLineRenderPos()
    {
        // Setting zero points hides the line, and the dot is hidden along with it.
        lineRender.positionCount = 0;
        fingerPoint.gameObject.SetActive(false);
    }

    public void complete()
    {
        completed = true;
    }
}
