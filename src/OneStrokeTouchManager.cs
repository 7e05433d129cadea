/*
 * Tracks whether the pointer is pressed. Each frame while it is pressed, it draws the finger line
 * from the current node to the pointer. After release, it clears the line once the pointer leaves
 * the game area rectangle.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OneStrokeTouchManager : MonoBehaviour,IPointerDownHandler, IPointerUpHandler
{
    public static OneStrokeTouchManager instance;
    public RectTransform gameAreaTransform;

    private bool enter;
    private bool down;

    private Vector3[] gameAreaCorners;


    void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (down)
        {
            OneStrokeNodeController current = OneStrokeLevelLoader.instance.getCurrentFingerNodeController();
            if (current != null)
            {
                // Only x and y of the world point are used; z is taken from the node.
                Vector2 pos_vector2 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Vector3 start = current.transform.position;
                Vector3 end = new Vector3(pos_vector2.x, pos_vector2.y, start.z);
                OneStrokeFingerLineController.instance.setLineRender(start, end);
            }
        }
        else
        {
            Vector2 pos_vector2 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if(!isInGameArea(pos_vector2))
            {
                OneStrokeFingerLineController.instance.clearLineRenderPos();
            }
        }
    }

    void OnDestroy()
    {
        instance = null;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        setPointDown(false);
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        setPointDown(true);
    }

    /// <summary>
    /// Also called by node controllers, which receive the press themselves when it lands on a node.
    /// </summary>
    public void setPointDown(bool pointDown)
    {
        down = pointDown;
    }

    private bool isInGameArea(Vector2 nextPos)
    {
        // x1  x2
        // x0  x3
        if(gameAreaCorners == null)
        {
            gameAreaCorners = new Vector3[4];
            gameAreaTransform.GetWorldCorners(gameAreaCorners);
        }

        // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that order;
        // points on the border count as inside.
        if(nextPos.y < gameAreaCorners[0].y || nextPos.y > gameAreaCorners[1].y ||  
            nextPos.x < gameAreaCorners[1].x || nextPos.x > gameAreaCorners[2].x)
        {
            return false;
        }
        return true;
    }
}
