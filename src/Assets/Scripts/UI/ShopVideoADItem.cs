/*
 * Shop item that adds a settable title text to the base shop item.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopVideoADItem : BaseShopAnimItem
{
    public Text txtTitle;

    public void SetTitle(string title)
    {
        txtTitle.text = title;
    }
}
