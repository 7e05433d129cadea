/*
 * Represents one cell on the play grid. It holds the cell's Level data, shows its filled colour
 * and its lock and clone icons, and plays feedback animations. Pointer down, up and enter events
 * go to listeners set by the owner, and down and up also update the pressed state on
 * BlendokuTouchManager.instance. Bounce and zoom are DOTween sequences that switch the Animator
 * off while they run and back on when they finish, while init and shake use Animator triggers. The
 * cell starts at zero scale in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using DG.Tweening;
using Blendoku;

public class GameItemController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler
{

    public Image image;
    public Image lockImage;
    public Image cloneImage;
    private Level colorItem;
    private int id;
    private Action<GameItemController> onClickListener;
    private Action<GameItemController> OnPointerDownListener;
    private Action<GameItemController> OnPointerUpListener;

    private Action<GameItemController> OnPointerEnterListener;
    public Sprite cloneSprite;
    public Sprite cloneWhiteSprite;
    public Image bg;
    public Sprite bgSprite;
    /// <summary>
    /// Inset of the selected-area background on each side; setCellSize sets it to a third of the
    /// cell size.
    /// </summary>
    private int SELECT_BG_SIZE = 33;
    /// <summary>
    /// Set while a shake plays, so a new shake is ignored until shakeEnd clears it.
    /// </summary>
    public bool isAnimation = false;
    private Animator animator;
    public GameObject contentObject;
    public Image animImage;

    private ItemType type;
    // Start is called before the first frame update

    private void Awake()
    {
        gameObject.transform.localScale = Vector3.zero;
        animator = GetComponent<Animator>();
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void setCellSize(int cellSize)
    {
        // Integer division: a 100-pixel cell gives an inset of 33 and a lock icon about 46 pixels
        // wide.
        SELECT_BG_SIZE = cellSize / 3;
        lockImage.GetComponent<RectTransform>().sizeDelta = new Vector2(cellSize / 2.17f, cellSize / 2.17f);
    }

    public void setId(int id)
    {
        this.id = id;
    }

    public int getId()
    {
        return id;
    }

    public void setType(ItemType type)
    {
        this.type = type;
    }

    public ItemType getType()
    {
        return this.type;
    }

    /// <summary>
    /// The lock and clone icons are only switched on here, never off.
    /// </summary>
    public void setColorItem(Level color)
    {
        this.colorItem = color;
        if (color.defaultShow)
        {
            lockImage.gameObject.SetActive(true);
        }
        if (color.cloneIndex != -1)
        {
            cloneImage.gameObject.SetActive(true);
        }
    }

    public Level getData()
    {
        return this.colorItem;
    }

    public void setOnclickListener(Action<GameItemController> click)
    {
        onClickListener = click;
    }

    public void setPointerDownListener(Action<GameItemController> down)
    {
        OnPointerDownListener = down;
    }

    public void setPointerEnterListener(Action<GameItemController> down)
    {
        OnPointerEnterListener = down;
    }

    public void setPointerUpListener(Action<GameItemController> up)
    {
        OnPointerUpListener = up;
    }

    public void OnClick()
    {
        if (onClickListener != null)
        {
            onClickListener(this);
        }
    }


    /// <summary>
    /// With level data, a fixed cell keeps its stored filledColor and ignores the given colour. An
    /// empty filled colour hides the colour image and shows the white clone icon on clone cells.
    /// Without level data, the colour is applied to the image directly, with no animation.
    /// </summary>
    public void setImageColor(String color = "", bool isAnimation = true)
    {
        if (color == null)
        {
            color = "";
        }
        if (this.colorItem != null)
        {
            if (!isFixed())
            {
                this.colorItem.filledColor = color;
            }
            if (String.IsNullOrEmpty(this.colorItem.filledColor))
            {
                this.image.gameObject.SetActive(false);
                if (this.colorItem.cloneIndex != -1)
                {
                    cloneImage.sprite = cloneWhiteSprite;
                }
            }
            else
            {
                this.image.color = Blendoku.ColorUtil.HexToColor(this.colorItem.filledColor);
                if (isAnimation)
                {
                    doBounceAnimation();
                }
                this.image.gameObject.SetActive(true);
                if (this.colorItem.cloneIndex != -1)
                {
                    cloneImage.sprite = cloneSprite;
                }
            }
        }
        else
        {
            this.image.color = Blendoku.ColorUtil.HexToColor(color);
        }

    }

    public void setSelectAreaBg()
    {
        bg.sprite = bgSprite;
        bg.color = ColorUtil.HexToColor("232323FF");
        bg.rectTransform.offsetMin = new Vector2(SELECT_BG_SIZE, SELECT_BG_SIZE);
        bg.rectTransform.offsetMax = new Vector2(-SELECT_BG_SIZE, -SELECT_BG_SIZE);
    }

    public String getFilledColor()
    {
        return colorItem.filledColor;
    }

    public String getColor()
    {
        return colorItem.color;
    }

    public Boolean isCorrect()
    {
        // Compares the target and filled colour strings exactly.
        return colorItem.color.Equals(colorItem.filledColor);
    }

    public bool isFixed()
    {
        return colorItem.defaultShow;
    }

    public void setFixed(bool isFix)
    {
        // Updates the lock icon and the data flag together so they stay in step.
        lockImage.gameObject.SetActive(isFix);
        colorItem.defaultShow = isFix;

    }

    public void doInitAnimation()
    {
        animator.SetTrigger("scale");
    }

    public void doShakeAnimation()
    {
        if (isAnimation) { return; }
        isAnimation = true;
        animator.SetTrigger("shake");
    }

    /// <summary>
    /// Pulses the content to 0.2, then 1.2, then back to 1 scale in three 0.067-second steps.
    /// Meanwhile animImage, tinted with the target colour at 0.6 alpha, doubles in size and fades
    /// to transparent over 0.3 seconds.
    /// </summary>
    public void doZoomAnimation()
    {
        animator.enabled = false;
        Sequence tween1 = DOTween.Sequence();
        float duration = 0.067f;
        Vector3 scale = Vector3.one;
        tween1.Append(contentObject.transform.DOScale(new Vector3(scale.x * 0.2f, scale.y * 0.2f, scale.z), duration));
        tween1.Append(contentObject.transform.DOScale(new Vector3(scale.x * 1.2f, scale.y * 1.2f, scale.z), duration));
        tween1.Append(contentObject.transform.DOScale(new Vector3(scale.x * 1.0f, scale.y * 1.0f, scale.z), duration));

        Sequence tween2 = DOTween.Sequence();
        animImage.gameObject.SetActive(true);

        Color color = Blendoku.ColorUtil.HexToColor(colorItem.color);
        animImage.color = new Color(color.r, color.g, color.b, 0.6f);

        tween2.Append(animImage.transform.DOScale(new Vector3(scale.x * 2f, scale.y * 2f, scale.z), 0.3f));
        tween2.Join(animImage.transform.GetComponent<Image>().DOColor(new Color(color.r, color.g, color.b, 0f), 0.3f));
        tween1.OnComplete(() =>
        {
            animator.enabled = true;
        });

    }

    private void doBounceAnimation()
    {
        // The Animator is switched off so it does not set the scale while the tween runs;
        // OnComplete turns it back on.
        animator.enabled = false;
        Sequence tween = DOTween.Sequence();
        float duration = 0.067f;
        Vector3 scale = Vector3.one;
        // Squash and stretch in four 0.067-second steps, about 0.27 seconds in all, ending at
        // normal scale.
        tween.Append(gameObject.transform.DOScale(new Vector3(scale.x * 0.8f, scale.y * 1.2f, scale.z), duration));
        tween.Append(gameObject.transform.DOScale(new Vector3(scale.x * 1.1f, scale.y * 1.1f, scale.z), duration));
        tween.Append(gameObject.transform.DOScale(new Vector3(scale.x * 0.9f, scale.y * 1.1f, scale.z), duration));
        tween.Append(gameObject.transform.DOScale(new Vector3(scale.x * 1.0f, scale.y * 1.0f, scale.z), duration));
        tween.OnComplete(() =>
        {
            animator.enabled = true;
        });
    }


    public void shakeEnd()
    {
        isAnimation = false;
    }

    /// <summary>
    /// Brightens the filled colour by 100 of 255 on each channel, capped at 255; a channel of 0.5
    /// becomes 127.5 + 100 = 227.5, about 0.89. The ring is moved onto this cell and sized 10%
    /// larger. When hiding, only its position, size and visibility change.
    /// </summary>
    public void showCycle(Image cycleImage, bool isShow)
    {
        int increase = 100;
        if (isShow)
        {
            Color color = Blendoku.ColorUtil.HexToColor(colorItem.filledColor);
            float r = color.r * 255 + increase;
            float g = color.g * 255 + increase;
            float b = color.b * 255 + increase;
            r = r > 255 ? 255 : r;
            g = g > 255 ? 255 : g;
            b = b > 255 ? 255 : b;
            cycleImage.color = new Color(r / 255, g / 255, b / 255);
        }
        cycleImage.transform.position = transform.position;
        cycleImage.GetComponent<RectTransform>().sizeDelta = GetComponent<RectTransform>().sizeDelta * 1.1f;
        cycleImage.gameObject.SetActive(isShow);
    }

    public void Destroy()
    {
        GameObject.Destroy(gameObject);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnPointerDownListener != null)
        {
            OnPointerDownListener.Invoke(this);
        }
        // The shared pressed flag is set after the listener runs, and cleared the same way on
        // pointer up.
        BlendokuTouchManager.instance.setPointDown(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (OnPointerUpListener != null)
        {
            OnPointerUpListener.Invoke(this);
        }
        BlendokuTouchManager.instance.setPointDown(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (OnPointerEnterListener != null)
        {
            OnPointerEnterListener.Invoke(this);
        }
    }
}
