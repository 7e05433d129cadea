/*
 * Shop entry for a single product with a visible countdown. setIapId must run before Start, which
 * reads that id for the localized price and fills the coin label. StartCountDown begins a
 * coroutine that counts down one second at a time and writes each value to the countdown text.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ShopPoroItem : BaseShopAnimItem
{
    public Text countdown;
    public Text price;
    TimeSpan timeSpan;
    string iapId;
    [SerializeField] Text coinsText;
    /// <summary>
    /// Negative one second; adding it steps the countdown down.
    /// </summary>
    TimeSpan oneSecond = TimeSpan.FromSeconds(-1);


    protected override void Start()
    {
        base.Start();
        price.text = IAPConfig.GetLocalizedPrice(iapId);
        coinsText.transform.GetOrAddComponent<MultiText>().SetFixedText("str_coins", string.Format("{0} {1}", 240, MultiUtils.GetString("str_coins")));
    }

    public void OnBuyClick()
    {
        IAPManager.instance.PurchaseButtonClick(iapId, IAPPage.Shop, iAPFrom);
    }

    public void setIapId(string iapId)
    {
        this.iapId = iapId;
    }

    public void StartCountDown(TimeSpan timeSpan)
    {
        this.timeSpan = timeSpan;
        StartCoroutine(CountDownCorutine());
    }

    /// <summary>
    /// The value is decreased before it is shown, so starting at 3 s displays 00:00:02 at once,
    /// then 00:00:01, then 00:00:00, and the loop ends after the next wait.
    /// </summary>
    IEnumerator CountDownCorutine()
    {
        while (timeSpan > TimeSpan.Zero)
        {
            timeSpan = timeSpan.Add(oneSecond);
            countdown.text = FormatTime(timeSpan);
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Days are folded into the hour field, e.g. 1 day 2 h 3 min 4 s gives "26:03:04".
    /// </summary>
    private string FormatTime(TimeSpan timeSpan)
    {
        var sb = new StringBuilder();
        sb.AppendFormat("{0:D2}", timeSpan.Days * 24 + timeSpan.Hours);
        sb.Append(":");
        sb.AppendFormat("{0:D2}", timeSpan.Minutes);
        sb.Append(":");
        sb.AppendFormat("{0:D2}", timeSpan.Seconds);
        return sb.ToString();
    }
}
