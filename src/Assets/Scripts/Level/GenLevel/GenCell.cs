/*
 * One clickable editor grid cell: each click advances its sprite to the next entry of types and
 * reports that same position in types to the controller as the cell's new type.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenCell : MonoBehaviour {
    public Sprite[] types;
    public FillGenController controller;
    public int index;

    private int clickCount = 0;
    private Image img;

    // Use this for initialization
    void Start () {
        img = GetComponent<Image>();
    }

    // Update is called once per frame
    void Update () {
 
    }

    public void onClick()
    {
        clickCount++;
        img.overrideSprite = types[clickCount % types.Length];
        controller.onTypeChange(this, clickCount % types.Length);
    }

    public void updateColor(Color color)
    {
        img.color = color;
    }

    public void setNormal()
    {
        img.overrideSprite = types[0];
    }
}
