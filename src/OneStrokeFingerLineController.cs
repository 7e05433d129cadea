/*
 * Draws the drag line from the current node to the finger, with a marker at its tip, and is
 * reached through a static instance set in Awake and cleared in OnDestroy.
 */
using UnityEngine;

public class OneStrokeFingerLineController : MonoBehaviour
{
    public GameObject fingerPoint;
    public static OneStrokeFingerLineController instance;
    public LineRenderer lineRender;
    private bool completed;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void init()
    {
        this.completed = false;
        clearLineRenderPos();
    }

    public void setLineRender(Vector3 pos1, Vector3 pos2)
    {
        // After complete(), drag updates are ignored until init() clears the flag and the line.
        if(completed)
        {
            return;
        }
        lineRender.positionCount = 2;
        lineRender.SetPosition(0, pos1);
        lineRender.SetPosition(1, pos2);
        fingerPoint.SetActive(true);
        fingerPoint.transform.position = pos2;
    }

    public void clearLineRenderPos()
    {
        // Zero positions makes the LineRenderer draw nothing, and the marker is hidden with it.
        lineRender.positionCount = 0;
        fingerPoint.SetActive(false);
    }

    public void complete()
    {
        this.completed = true;
    }
}
