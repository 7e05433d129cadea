/*
 * Node view for the level generator: it places itself as puzzle nodes do, shows its index as text,
 * reports presses to OneStrokeLevelGenerator, and switches sprites by start flag, selection and
 * node type.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;
using DG.Tweening;

public class OnstrokeGeneratorNodeController : MonoBehaviour, IPointerDownHandler
{
    public Image statusImage;
    public Image animImage;
    

    public Sprite normal;
    public Sprite wormHole;
    public Sprite trigger;
    public Sprite start;
    public Sprite unselected;
    public Text index;
    private int nodeIndex;

    private Tweener tween;

    private bool isStartNode;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void initNode(int nodeIndex)
    {
        this.nodeIndex = nodeIndex;
        index.text = "" + nodeIndex;
        float scale = OneStrokeAreaUtils.instance.getNodeScale();
        Vector3 pos = OneStrokeAreaUtils.instance.getNodePosition(nodeIndex);
        this.transform.localPosition = pos;
        this.transform.localScale = new Vector3(scale, scale, scale);
        this.name = "node" + nodeIndex;
        statusImage.sprite = unselected;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        LogUtil.Log("down");
        OneStrokeLevelGenerator.instance.gotoIndex(nodeIndex);
    }

    public void playNodeAnim()
    {
        animImage.enabled = true;
        // Pulses between scale 1 and 1.2 every 0.7 seconds until stopNodeAnim kills it.
        tween = animImage.gameObject.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.7f).SetLoops(-1, LoopType.Yoyo);
    }
    public void stopNodeAnim()
    {
        // Does nothing before the first playNodeAnim call; after that it resets the scale and
        // hides the pulse image.
        if(tween != null)
        {
            tween.Kill();
            animImage.transform.localScale = Vector3.one;
            animImage.enabled = false;
        }
    }

    public void setAsStartNode()
    {
        statusImage.sprite = start;
        isStartNode = true;
    }
    public void setAsSelectedNode()
    {
        // A start node keeps the start sprite when selected; other nodes show their type sprite,
        // or the normal sprite for plain nodes.
        if(isStartNode)
        {
            statusImage.sprite = start;
        }
        else
        {
            if(nodeType == NODE_TYPE_WORMHOLE)
            {
                statusImage.sprite = wormHole;
            }
            else if(nodeType == NODE_TYPE_TRIGGER)
            {
                statusImage.sprite = trigger;
            }
            else
            {
                statusImage.sprite = normal;
            }
        }
    }
    public void setAsUnselectedNode()
    {
        // Clears the start flag; wormhole and trigger nodes look the same selected or not, and
        // only plain nodes switch to the unselected sprite.
        isStartNode = false;
        if(nodeType == NODE_TYPE_WORMHOLE)
        {
            statusImage.sprite = wormHole;
        }
        else if(nodeType == NODE_TYPE_TRIGGER)
        {
            statusImage.sprite = trigger;
        }
        else
        {
            statusImage.sprite = unselected;
        }
    }

    /// <summary>
    /// Holds one of the NODE_TYPE values: 0 normal, 1 wormhole, 2 trigger.
    /// </summary>
    private int nodeType = NODE_TYPE_NORMAL;

    public static int NODE_TYPE_NORMAL = 0;
    public static int NODE_TYPE_WORMHOLE = 1;
    public static int NODE_TYPE_TRIGGER = 2;

    public void setNodeType(int nodeType)
    {
        this.nodeType = nodeType;
        // Refreshes the sprite at once, which also drops any start status.
        setAsUnselectedNode();
    }
}
