using BezierSolution;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BlocksLevelModifyCellStatusItem : MonoBehaviour
{
    public Image image;
    private int index;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// index is the row-major cell index that gets passed back to the editor on click.
    /// </summary>
    public void setStatus(int index , int cellStatus)
    {
        this.index = index;
        image.color = BlocksLevelSelectorItem.getColor(cellStatus);
    }

    /// <summary>
    /// Repaints this cell with the current status, then writes the same status into the editor's
    /// copy.
    /// </summary>
    public void onClicked()
    {
        setStatus(index, BlocksLevelModify.instance.currenModifyCellStatus);
        BlocksLevelModify.instance.changeCellStatusToCurrentModify(index);
    }
}
