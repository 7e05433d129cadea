/*
 * Handles presses on the play area as a whole. While a press lasts and BlendokuController has a
 * drag source, each frame draws the finger line from that cell to the pointer; releasing clears
 * both the line and the drag source.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

public class BlendokuTouchManager : MonoBehaviour, IPointerDownHandler, IPointerUpHandler,IPointerEnterHandler
{
    private bool enter = false;

    private bool down = false;

    public static BlendokuTouchManager instance = null;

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
        if (down)
        {
            GameItemController controller = BlendokuController.Instance.getDownController();
            if (controller != null)
            {
                // Camera.main turns the screen pointer into world space, and the line end keeps
                // the cell's z.
                Vector2 pos2 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Vector3 startPos = controller.transform.position;
                Vector3 endPos = new Vector3(pos2.x, pos2.y, startPos.z);
                FingerLineController.instance.setLineRender(startPos, endPos, controller.getFilledColor(), controller.rectTransform().sizeDelta);
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        setPointDown(false);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        setPointDown(true);
    }

    public void setPointDown(bool pointDown)
    {
       down = pointDown;
       if(!pointDown)
       {
           FingerLineController.instance.clearLineRenderPos();
           BlendokuController.Instance.setDownController(null);
       }
    }

    /// <summary>
    /// Entering this area during a press clears the hovered cell, so a release here is not taken as
    /// a drop onto the last cell entered.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (down)
        {
            BlendokuController.Instance.setCurrentController(null);
        }
    }
}
