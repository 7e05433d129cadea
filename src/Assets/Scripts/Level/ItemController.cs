/*
 * Drives one grid cell of a level editor, and its click behavior depends on
 * BlendokuGeneratorController.currentStep. Step One toggles selection and paints a selected cell
 * white. Step Two reports the cell index to a clone callback. Step Three opens the shared
 * ChooseColor dialog and stores the picked color. Step Four toggles a lock marker. The owner sets
 * the index, position, callbacks and validator before any clicks, and reads the color and flags
 * back afterward.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemController : MonoBehaviour {

    private System.Action<int> selectedCallback;//选中回调
    private System.Action<int> cloneCallback;//克隆回调

    private System.Func<int, bool> isSelectedColorValidate;//是否能选择颜色

    private Color defalutColor;
    private Color selectdColor;
    private bool isSelect;
    private bool isColorCanChanged = true;//item颜色是否可以改变

    public Image image;
    public Image bgImage;
    public Image lockImage;
    private int index;
    private int x;
    private int y;
    private bool isCanSelectColor;
    private bool isManualSelection;//是否被手动选择过颜色
    private bool isColorFilled;//是否被填充颜色
    private bool isDefalutShow;
    /// <summary>
    /// -1 means the cell has no clone source; setClone overwrites this value.
    /// </summary>
    private int cloneIndex = -1;
    private bool isCloneItem;
    // Use this for initialization
    void Start () {
        Init();
    }
	
	// Update is called once per frame
	void Update () {
		
	}
    /// <summary>
    /// Init runs from Start, so defalutColor holds the image color set in the scene. selectdColor
    /// starts as Color.clear, which ChooseColor treats as no color to load.
    /// </summary>
    private void Init() {
        defalutColor = image.color;
        selectdColor = Color.clear;
    }
    public void setPosition(int index, int x, int y) {
        this.x = x;
        this.y = y;
        this.index = index;
    }

    public int getX() {
        return x;
    }
    public int getY() {
        return y;
    }
    public int getIndex() {
        return index;
    }
    public bool isSelected() {
        return isSelect;
    }
    public void setSelectedCallBack(System.Action<int> callback) {
        this.selectedCallback = callback;
    }
    public void setCloneCallBack(System.Action<int> callback) {
        this.cloneCallback = callback;
    }

    public void setSelectedColorValidate(System.Func<int,bool> selecteValidate) {
        this.isSelectedColorValidate = selecteValidate;
    }
    public void setSelectColorAvailable(bool available) {
        this.isCanSelectColor = available;
    }

    public void setColorCanChangeed(bool isChanged) {
        this.isColorCanChanged = isChanged;
    }
    /// <summary>
    /// A clone cell shows bgImage tinted with the given color, and any other cell hides bgImage.
    /// The cloneIndex is stored in both cases.
    /// </summary>
    public void setClone(bool isClone,int cloneIndex,Color color) {
        this.isCloneItem = isClone;
        this.cloneIndex = cloneIndex;
        if (isClone) {
            bgImage.gameObject.SetActive(true);
            bgImage.color = color;
        } else {
            bgImage.gameObject.SetActive(false);
        }
    }
    public bool isClone() {
        return isCloneItem;
    }
    public int getCloneIndex() {
        return cloneIndex;
    }

    public void setDefaultShow(bool isShow) {
        this.isDefalutShow = isShow;
        lockImage.gameObject.SetActive(isShow);
    }
    public bool getDefalutShow() {
        return isDefalutShow;
    }
    public bool isItemColorCanChanged() {
        return isColorCanChanged;
    }
    public bool isManualSelect() {
        return isManualSelection;
    }
    public void setManual(bool isManual) {
         isManualSelection = isManual;
    }
    public bool isColorFill() {
        return isColorFilled;
    }
    public void onClick() {
        if (BlendokuGeneratorController.currentStep == Step.One) {
            if (isSelect) {
                // Deselecting restores the color captured in Init, and selecting paints the cell
                // white.
                image.color = defalutColor;
            } else {
                image.color = new Color(1,1,1);
            }
            isSelect = !isSelect;
        }else if (BlendokuGeneratorController.currentStep == Step.Two) {
             if (cloneCallback != null) {
                cloneCallback.Invoke(index);
             }
        } else if (BlendokuGeneratorController.currentStep == Step.Three) {
            if (isSelect && isCanSelectColor) {
                // The dialog opens only if the validator accepts this index or the cell was
                // already colored by hand. A hand-colored cell can therefore be reopened even
                // after the validator starts rejecting it.
                if ((isSelectedColorValidate != null && isSelectedColorValidate.Invoke(index)) || isManualSelection) {
                    ChooseColor.instance.Show((color) =>
                    {
                        setColorCanChangeed(false);
                        isManualSelection = true;
                        setColor(color);
                        if (selectedCallback != null) {
                            selectedCallback.Invoke(index);
                        }
                    },selectdColor);
                }
                
            }
        }else if (BlendokuGeneratorController.currentStep == Step.Four) {
            // setDefaultShow stores the flag again and shows or hides lockImage to match it.
            isDefalutShow = !isDefalutShow;
            setDefaultShow(isDefalutShow);
        }
    }

    public void setColor(Color color) {
        image.color = color;
        selectdColor = color;
        isColorFilled = true;
    }

    /// <summary>
    /// This is the hex of the stored color, not of image.color. The two differ after a Step One
    /// toggle.
    /// </summary>
    public string getColorStr() {
        return Blendoku.ColorUtil.ColorToHex(selectdColor);
    }

    public Color getColor() {
        return selectdColor;
    }

}
