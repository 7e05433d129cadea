/*
 * Drives one node of the one-stroke puzzle view: it places and scales itself from
 * OneStrokeAreaUtils, picks a sprite from the node's wormhole and trigger data, and plays a
 * pulsing highlight tween. Entering a node asks OneStrokeLevelLoader whether the stroke may move
 * there. While the pointer stays over the node, Update draws the finger line from the current
 * node. Press and release are passed to OneStrokeTouchManager, and a static counter cycles the
 * link sounds across all nodes.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;

public class OneStrokeNodeController : MonoBehaviour, IPointerDownHandler ,IPointerUpHandler , IPointerEnterHandler, IPointerExitHandler
{
    public Image image;
    public Image animImage;

    private OneStrokeNode node;

    private Tweener tween;

    public Sprite normal;
    public Sprite wormHole;
    public Sprite trigger;
    public Sprite normalStart;
    public Sprite triggerStart;
    private bool isStartNode;

    /// <summary>
    /// Shared by every node, so consecutive links keep stepping through the eight sounds no matter
    /// which node was entered.
    /// </summary>
    static private List<eAudioId> audios = initStatics();
    static private int CURRENT_AUDIO_INDEX = 0;

    static public List<eAudioId> initStatics()
    {
        return new List<eAudioId>{
            eAudioId.audio_logic_link1,
            eAudioId.audio_logic_link2,
            eAudioId.audio_logic_link3,
            eAudioId.audio_logic_link4,
            eAudioId.audio_logic_link5,
            eAudioId.audio_logic_link6,
            eAudioId.audio_logic_link7,
            eAudioId.audio_logic_link8
        };
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    private bool enter;

    // Update is called once per frame
    void Update()
    {
        // enter is true between pointer enter and exit; the line runs from the current finger node
        // to the pointer, with z copied from the node so it stays in the node's plane.
        if(enter)
        {
            OneStrokeNodeController current = OneStrokeLevelLoader.instance.getCurrentFingerNodeController();
            if (current != null)
            {
                Vector2 pos_vector2 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Vector3 start = current.transform.position;
                Vector3 end = new Vector3(pos_vector2.x, pos_vector2.y, start.z);
                OneStrokeFingerLineController.instance.setLineRender(start, end);
            }
        }
    }

    public void setNode(OneStrokeNode node)
    {
        this.node = node;
        float scale = OneStrokeAreaUtils.instance.getNodeScale();
        Vector3 pos = OneStrokeAreaUtils.instance.getNodePosition(node.getNodeIndex());
        this.transform.localPosition = pos;
        this.transform.localScale = new Vector3(scale, scale, scale);
        this.name = "node" + node.getNodeIndex();
        // Each node gets its own material copy so later material changes stay on this node.
        image.material = new Material(image.material);
        if(node.getWormHoleIndex() != -1)
        {
            image.sprite = wormHole;
        }
        // Checked after the wormhole test, so a node that is both shows the trigger sprite.
        if(node.isTriggerToChangeDirection())
        {
            image.sprite = trigger;
        }
    }

    public void setAsStartNode(bool startNode)
    {
        if(startNode)
        {
            // Wormhole nodes keep their sprite whether or not they are the start.
            if(node.getWormHoleIndex() == -1)
            {
                if(node.isTriggerToChangeDirection())
                {
                    image.sprite = triggerStart;
                }
                else
                {
                    image.sprite = normalStart;
                }
            }
        }
        else
        {
            if(node.getWormHoleIndex() == -1)
            {
                if(node.isTriggerToChangeDirection())
                {
                    image.sprite = trigger;
                }
                else
                {
                    image.sprite = normal;
                }
            }
        }
    }

    public void playNodeAnim()
    {
        stopNodeAnim();
        animImage.enabled = true;
        // Scales to 2 over 0.7 seconds and back, looping forever; OnStart sets scale 1 so each run
        // begins from normal size.
        tween = animImage.gameObject.transform.DOScale(new Vector3(2f, 2f, 2f), 0.7f).SetLoops(-1, LoopType.Yoyo)
        .OnStart(()=>{
            animImage.gameObject.transform.localScale = Vector3.one;
        });
    }
    public void stopNodeAnim()
    {
        if(tween != null)
        {
            tween.Kill();
            animImage.transform.localScale = Vector3.one;
            animImage.enabled = false;
        }
    }

    public OneStrokeNode getNode()
    {
        return node;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        enter = true;
        // The line is cleared only after a successful move, so the next Update redraws it from the
        // new current node.
        if(OneStrokeLevelLoader.instance.canGoToIndex(node.getNodeIndex()))
        {
            OneStrokeLevelLoader.instance.gotoNode(node.getNodeIndex());
            playAudio();
            OneStrokeNodeController current = OneStrokeLevelLoader.instance.getCurrentFingerNodeController();
            if (current != null)
            {
                OneStrokeFingerLineController.instance.clearLineRenderPos();
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        enter = false;
    }

    public static void playAudio()
    {
        AudioManager.PlayOneShot(audios[CURRENT_AUDIO_INDEX]);
        CURRENT_AUDIO_INDEX++;
        // Wraps after the eighth sound, e.g. index 7 plays and the index then goes back to 0.
        if(CURRENT_AUDIO_INDEX >= audios.Count)
        {
            CURRENT_AUDIO_INDEX = 0;
        }
    }

    public static void resetAudioIndex()
    {
        CURRENT_AUDIO_INDEX = 0;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        OneStrokeTouchManager.instance.setPointDown(false);
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        OneStrokeTouchManager.instance.setPointDown(true);
    }
}
