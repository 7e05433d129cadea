/*
 * One palette toggle in the level cell editor: it shows a status color and label, and when checked
 * it makes that status the one BlocksLevelModify writes into clicked cells.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlocksLevelModifyColorItem : MonoBehaviour
{
    public Image image;
    public Text cellStatusText;
    public Toggle toggle;
    public int cellStatus;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void setInfo(int cellStatus , ToggleGroup group)
    {
        this.cellStatus = cellStatus;
        image.color = BlocksLevelSelectorItem.getColor(cellStatus);
        if(cellStatus == BlocksLevelGenerator.STATUS_NO_CELL)
        {
            // The no-cell status gets a text label instead of a number.
            cellStatusText.text = "边缘";
        }
        else
        {
            cellStatusText.text = string.Empty + cellStatus;
        }
        toggle.group = group;
        // Only status 1 starts checked, matching the status that BlocksLevelModify.init resets to.
        toggle.isOn = (cellStatus == 1);
    }

    public void onChecked(bool selected)
    {
        // Unchecking is ignored; a toggle group does this to the item that was checked before.
        if (selected)
        {
            LogUtil.Log("++++++++++++++++change currenModifyCellStatus" + cellStatus);
            BlocksLevelModify.instance.currenModifyCellStatus = cellStatus;
        }
    }
}
