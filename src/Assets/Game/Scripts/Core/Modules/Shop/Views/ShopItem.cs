/*
 * Shows one in-app product in the shop: BindProduct fills title, description, localized price and
 * title color from an item, and OnBuyClick starts a purchase for that item. An optional tag sprite
 * shows a badge whose localized text is chosen from the sprite's name. BindProduct must run before
 * HasProduct, and OnBuyClick does nothing until it has.
 */
using Hawk;
using UnityEngine;
using UnityEngine.UI;

public class ShopItem : BaseShopAnimItem
{
    public Image image;
    public Text title;
    public Text desc;
    public Text price;
    public Image imageTag;
    public Text txtTag;
    public Color titleColor, titleHighlightColor;

    private IAPConfig.IAPItem iAPItem;

    public void OnBuyClick()
    {
        if (iAPItem != null)
        {
            IAPManager.instance.PurchaseButtonClick(iAPItem.id, IAPPage.Shop, iAPFrom);
        }
    }

    public void SetImageSprite(Sprite sprite)
    {
        image.sprite = sprite;
    }

    /// <summary>
    /// Visibility is decided from the raw desc field, while the shown text comes from GetDesc.
    /// </summary>
    public void BindProduct(IAPConfig.IAPItem item)
    {
        iAPItem = item;
        title.text = item.GetTitle();

        if (string.IsNullOrEmpty(item.desc))
        {
            desc.gameObject.SetActive(false);
        }
        else
        {
            desc.gameObject.SetActive(true);
            desc.text = item.GetDesc();
        }
        price.text = IAPConfig.GetLocalizedPrice(item.id);

        if (IAPConfig.ShouldHighlight(item.id))
        {
            title.color = titleHighlightColor;
        }
        else
        {
            title.color = titleColor;
        }
    }

    /// <summary>
    /// A null sprite hides both tag image and text; any other sprite shows them, and only the two
    /// known sprite names set a text key.
    /// </summary>
    public void EnableTagImage(Sprite sprite)
    {
        if (sprite != null)
        {
            imageTag.enabled = true;
            imageTag.sprite = sprite;
            if (sprite.name == "shop_item_hot")
            {
                txtTag.transform.GetOrAddComponent<MultiText>().SetKey("str_Hot");
            }
            else if (sprite.name == "shop_item_best")
            {
                txtTag.transform.GetOrAddComponent<MultiText>().SetKey("str_Best");
            }
            txtTag.gameObject.SetActive(true);
        }
        else
        {
            imageTag.enabled = false;
            txtTag.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Compares the given id with the bound item's id.
    /// </summary>
    public bool HasProduct(string productId)
    {
        return string.Equals(productId, iAPItem.id);
    }

    /// <summary>
    /// World position of the product image.
    /// </summary>
    public Vector3 GetProductImagePosition()
    {
        return image.transform.position;
    }
}
