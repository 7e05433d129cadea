/*
 * Defines the in-app purchase catalog: product id constants, item lists built once by the static
 * constructor, a currency symbol table, and helpers that classify ids. shopItemList is the normal
 * shop and shopADItemList holds the bundles that include ad removal. itemList holds both plus two
 * discount offers and is the only source for price lookup. A price comes from localizePriceDict
 * once InitLocalizedPrice has been given store products; otherwise it is the built-in price with a
 * dollar sign. Titles and descriptions are localized through MultiUtils by matching English
 * substrings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPConfig
{
    // 商品id
    // 240金币
    public const string ID_240_COIN = "240_coins_1_99";
    public const string ID_240_COIN_DISCOUNT = "240_coins_0_99_discount";
    //去广
    public const string ID_REMOVE_AD = "remove_ads_1_99";
    // 660金币
    public const string ID_660_COIN = "660_coins_4_99";
    public const string ID_660_COIN_NO_AD = "660_coins_no_ads_4_99";
    public const string ID_1440_COIN = "1440_coins_9_99";
    public const string ID_1440_COIN_NO_AD = "1440_coins_no_ads_9_99";
    public const string ID_3120_COIN = "3120_coins_19_99";
    public const string ID_3120_COIN_NO_AD = "3120_coins_no_ads_19_99";

    // 480金币
    public const string ID_480_COIN_DISCOUNT = "480_coins_1_99_discount";

    /// <summary>
    /// ID_240_COIN is added twice through the two shop lists, so FindItemById returns the first,
    /// identical copy.
    /// </summary>
    public static List<IAPItem> itemList = new List<IAPItem>();
    public static List<IAPItem> shopItemList = new List<IAPItem>();
    public static List<IAPItem> shopADItemList = new List<IAPItem>();
    /// <summary>
    /// Maps ISO currency codes to symbols. Products in any other currency get no localized price.
    /// </summary>
    public static Dictionary<string, string> currenyDict = new Dictionary<string, string>();
    //国际化后的价格
    private static Dictionary<string, string> localizePriceDict = new Dictionary<string, string>();
    
    public class IAPItem
    {
        public string id;
        public string id_ios;
        public ProductType type;
        public string title;
        public string desc;
        public float price;

        /// <summary>
        /// Equality uses only id, so the two 240-coin entries compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != typeof(IAPItem))
            {
                return false;
            }
            return string.Equals(this.id, ((IAPItem)obj).id);
        }

        public override int GetHashCode()
        {
            // id must be non-null here, or the hash call throws.
            return id.GetHashCode();
        }

        public string GetTitle(){
            if (!string.IsNullOrEmpty(title))
            {
                // "Remove AD" is checked first. A title like "240 Coins" keeps its number and
                // swaps in the localized coin word.
                if (title.Contains("Remove AD"))
                {
                    return MultiUtils.GetString("str_RemoveAds");
                }
                else if (title.Contains("Coins")){
                    return title.Replace("Coins", MultiUtils.GetString("str_coins"));
                }
            }
            return title;
        }

        public string GetDesc(){
            if (!string.IsNullOrEmpty(desc))
            {
                // The discount offer's "100% extra" matches none of these checks, because "10%
                // extra" is not a substring of it, so it is returned unchanged.
                if (desc.Contains("10% extra"))
                {
                    return MultiUtils.GetString("str_10Extra");
                }
                else if (desc.Contains("20% extra"))
                {
                    return MultiUtils.GetString("str_20Extra");
                }
                else if (desc.Contains("30% extra"))
                {
                    return MultiUtils.GetString("str_30Extra");
                }
                else if (desc.Contains("discount")){
                    var discountStr = MultiUtils.GetString("str_discount");
                    // This falls back to the raw description when no localized text exists.
                    return string.IsNullOrEmpty(discountStr) ? desc : discountStr;
                }
            }
            return desc;
        }
                
    }

    static IAPConfig()
    {
        currenyDict.Add("PHP", "₱");
        currenyDict.Add("USD", "$");
        currenyDict.Add("GBP", "£");
        currenyDict.Add("CAD", "$");
        currenyDict.Add("AUD", "$");

        IAPItem item = new IAPItem { id = ID_REMOVE_AD, type = ProductType.NonConsumable, title = "Remove AD", desc = string.Empty, price = 1.99f };

        shopItemList.Add(item);

        item = new IAPItem { id = ID_240_COIN, type = ProductType.Consumable, title = "240 Coins", desc = string.Empty, price = 1.99f };
        shopItemList.Add(item);

        item = new IAPItem { id = ID_660_COIN, type = ProductType.Consumable, title = "660 Coins", desc = "10% extra", price = 4.99f };
        shopItemList.Add(item);
        item = new IAPItem { id = ID_1440_COIN, type = ProductType.Consumable, title = "1440 Coins", desc = "20% extra", price = 9.99f };
        shopItemList.Add(item);
        item = new IAPItem { id = ID_3120_COIN, type = ProductType.Consumable, title = "3120 Coins", desc = "30% extra", price = 19.99f };
        shopItemList.Add(item);

        item = new IAPItem { id = ID_240_COIN, type = ProductType.Consumable, title = "240 Coins", desc = string.Empty, price = 1.99f };
        shopADItemList.Add(item);

        // The no-ad bundles are NonConsumable, unlike the plain coin packs.
        item = new IAPItem { id = ID_660_COIN_NO_AD, type = ProductType.NonConsumable, title = "660 Coins", desc = "10% extra", price = 4.99f };
        shopADItemList.Add(item);
        item = new IAPItem { id = ID_1440_COIN_NO_AD, type = ProductType.NonConsumable, title = "1440 Coins", desc = "20% extra", price = 9.99f };
        shopADItemList.Add(item);
        item = new IAPItem { id = ID_3120_COIN_NO_AD, type = ProductType.NonConsumable, title = "3120 Coins", desc = "30% extra", price = 19.99f };
        shopADItemList.Add(item);

        // The order is the normal shop items, then the ad-bundle items, then the two discount
        // offers added below.
        itemList.AddRange(shopItemList);
        itemList.AddRange(shopADItemList);

        item = new IAPItem { id = ID_480_COIN_DISCOUNT, type = ProductType.Consumable, title = "480 Coins", desc = "discount", price = 1.99f };
        itemList.Add(item);

        item = new IAPItem { id = ID_240_COIN_DISCOUNT, type = ProductType.Consumable, title = "240 Coins", desc = "100% extra", price= 0.99f};
        itemList.Add(item);
    }

    public static List<IAPItem> GetShopIAPItems(){
        // When this is true, the remove-ads entry is deleted from the shared static list itself,
        // so later calls no longer find it.
        bool hasAD = GameData.HasBoughtNoAd();
        if (hasAD){
            var index = -1;
            for(var i = 0; i < shopItemList.Count; i ++){
                var item = shopItemList[i];
                if (string.Equals(item.id, ID_REMOVE_AD)){
                    index = i;
                    break;
                }
            }

            if (index != -1){
                shopItemList.RemoveAt(index);
            }

            
        }
        return shopItemList;
    }

    public static bool IDWithAd(string id)
    {
        // True for the three bundles in shopADItemList and for remove-ads. The plain 240-coin id
        // in that list gives false.
        if (string.Equals(id, ID_660_COIN_NO_AD)
           || string.Equals(id, ID_1440_COIN_NO_AD)
           || string.Equals(id, ID_3120_COIN_NO_AD)
           || string.Equals(id, ID_REMOVE_AD))
        {
            return true;
        }
        return false;
    }


    public static bool IDWithoutAd(string id)
    {
        // True for the four plain coin pack ids.
        if (string.Equals(id, ID_660_COIN)
            || string.Equals(id, ID_1440_COIN)
            || string.Equals(id, ID_3120_COIN)
            || string.Equals(id, ID_240_COIN))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 是否需要高亮显示标签
    /// </summary>
    /// <returns><c>true</c>, if highlight was shoulded, <c>false</c> otherwise.</returns>
    /// <param name="id">Identifier.</param>
    public static bool ShouldHighlight(string id)
    {
        // The 240-coin packs and remove-ads are left out of the highlight.
        if (string.Equals(id, ID_660_COIN)
           || string.Equals(id, ID_1440_COIN)
           || string.Equals(id, ID_3120_COIN)
           || string.Equals(id, ID_660_COIN_NO_AD)
           || string.Equals(id, ID_1440_COIN_NO_AD)
           || string.Equals(id, ID_3120_COIN_NO_AD))
        {
            return true;
        }
        return false;
    }

    public static bool IsRemoveAd(string id)
    {
        return string.Equals(id, ID_REMOVE_AD);
    }

    public static bool HasTagHot(string id)
    {
        return string.Equals(id, ID_660_COIN);
    }

    public static bool HasTagBest(string id)
    {
        return string.Equals(id, ID_3120_COIN);
    }

    private static IAPItem FindItemById(string id){
        // Returns null when no item has this id.
        return itemList.Find((IAPItem item) => { return item.id == id;});
    }

    /// <summary>
    /// 获取国际化后的价格
    /// </summary>
    /// <returns>The localized price.</returns>
    /// <param name="id">Identifier.</param>
    public static string GetLocalizedPrice(string id){
        string localizePrice = null;
        if (localizePriceDict.TryGetValue(id, out localizePrice)){
            return localizePrice;
        }
        var item = FindItemById(id);
        // For example, 4.99f gives "$4.99". An unknown id gives "$0.0".
        return item == null ? "$0.0" : "$" + item.price.ToString();
    }

    /// <summary>
    /// 初始化全球化后的价格
    /// </summary>
    /// <param name="products"></param>
    public static void InitLocalizedPrice(Product[] products){
        
        foreach (var product in products)
        {
            string currencyStr;
            // Products in an unlisted currency are skipped. Add throws on an id that is already
            // present, so each product id can be recorded only once.
            if (currenyDict.TryGetValue(product.metadata.isoCurrencyCode, out currencyStr)){
                localizePriceDict.Add(product.definition.id , currencyStr + product.metadata.localizedPrice);
            }
        }
    }
}
