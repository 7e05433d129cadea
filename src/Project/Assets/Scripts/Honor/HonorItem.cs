/*
 * Fills one cell of the honor-level strip that HonorView builds. setHonorItem labels the cell with
 * its level value and compares the cell's index with the player's current honor index. That
 * comparison picks the flag scale, whether the level text or the current-level panel shows, and
 * whether coloured or gray sprites are taken from the HonorView. setEndBar and setEmput instead
 * hide the normal panel to make an end cap or an empty spacer. HonorView.init calls exactly one of
 * the three on each cell.
 */
using Hawk;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HonorItem : MonoBehaviour
{
    public Image flagIcon;
    public Image honorIcon;
    public Text levelDes;
    public Text currentLevelText;
    public GameObject normalPanel;
    public GameObject barLeftPanel;
    public GameObject barRightPanel;
    public GameObject currentLevelPanel;



    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void setHonorItem(HonorView honorView, int index, int currentHonorIndex)
	{
        // index must be a valid level position; HonorView passes the cell position minus two, so
        // the padding cells never reach here.
        List<int> honorLevels = HonorManager.getHonorLevels();
        levelDes.text = "LV." + honorLevels[index];
        currentLevelText.text = "LV." + honorLevels[index];
        // The current level keeps full scale and swaps the plain level text for currentLevelPanel,
        // which carries the same "LV." label.
        if (currentHonorIndex == index)
        {
            flagIcon.transform.localScale = Vector3.one;
            levelDes.enabled = false;
            currentLevelPanel.SetActive(true);
            flagIcon.sprite = honorView.getHonorFlag(index, true);
            honorIcon.sprite = honorView.getHonorIcon(index, true);
        }
        else if (currentHonorIndex < index)
        {
            // Levels above the current one are not reached yet, so they get shrunk flags and the
            // gray sprites (got = false).
            flagIcon.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            flagIcon.sprite = honorView.getHonorFlag(index, false);
            honorIcon.sprite = honorView.getHonorIcon(index, false);
            levelDes.enabled = true;
            currentLevelPanel.SetActive(false);
        }
        else if (currentHonorIndex > index)
        {
            // Levels already passed use the coloured sprites but the same 0.8 scale as unreached
            // ones, so only the current level stands out by size.
            flagIcon.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            flagIcon.sprite = honorView.getHonorFlag(index, true);
            honorIcon.sprite = honorView.getHonorIcon(index, true);
            levelDes.enabled = true;
            currentLevelPanel.SetActive(false);
        }
        else
        {
            flagIcon.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            levelDes.enabled = true;
        }
    }


	/// <summary>
	/// Only the requested bar is activated; the other bar keeps whatever state the prefab gave it.
	/// </summary>
	public void setEndBar(bool isLeftBar)
	{
        normalPanel.SetActive(false);
        if (isLeftBar)
		{
            barLeftPanel.SetActive(true);
		}
        else
		{
            barRightPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Spacer cell: all three panels are hidden, which leaves an empty slot of cell width at each
    /// far end of the strip.
    /// </summary>
    public void setEmput()
	{
        normalPanel.SetActive(false);
        barLeftPanel.SetActive(false);
        barRightPanel.SetActive(false);
    }
}
