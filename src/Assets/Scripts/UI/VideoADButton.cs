/*
 * Runs a rewarded-video button that shows how many ad views are left today, picks sprites based on
 * where the button sits, and grants a reward after an ad is watched. Each time the object is
 * enabled it reads the daily count from GameData. While that count is positive, a coroutine
 * refreshes the button's look once a second. A click with no views left shows a toast; otherwise
 * it requests an ad. A successful ad lowers the stored count and then gives the reward: a
 * free-hint context on the game page, or coins on other pages.
 */
using Blendoku;
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Marked serializable so Unity can show the event in the inspector; it carries no arguments.
/// </summary>
[System.Serializable]
public class OnVideoCountChangeEvent : UnityEvent
{

}

public class VideoADButton : MonoBehaviour
{
    public Sprite spriteOn;
    public Sprite spriteOff;
    public Sprite spriteNoReady;
    public Image imgVideoCount;
    public Text txtVideoCount;
    public Button videoButton;
    public VideoClickFrom videoFrom;
    /// <summary>
    /// Local copy of today's remaining views; SetVideoCount keeps it in step with the label.
    /// </summary>
    private int videoADCount = 0;
    public Text txtFreeHint;


    private StatuImage statuImage;

    public static float DEFAULT_DELAY_TIME = 0.5f;

    void Start()
    {
        videoButton.onClick.AddListener(OnWatchVideoClick);
    }

    void OnEnable()
    {

        // Read again on every enable, so the count is current after the button has been hidden and
        // shown again.
        int count = GameData.GetVideoADCountForToday();
        SetVideoCount(count);
        if (count > 0)
        {
            StartCoroutine(CheckVideoADStatus());
        }
    }

    private void SetVideoCount(int count)
    {
        videoADCount = count;

        // Zero or below hides the badge and switches to the off look; a positive count only
        // updates the text and leaves the sprites to the coroutine.
        if (count <= 0)
        {
            HideVideoText();
            SetButtonEnable(false);
        }
        else
        {
            txtVideoCount.text = count.ToString();
        }
    }
    private void HideVideoText()
    {
        txtVideoCount.enabled = false;
        imgVideoCount.enabled = false;
    }

    private void SetButtonEnable(bool enable)
    {
        Image img = videoButton.gameObject.GetComponent<Image>();
        if (img == null)
            return;

        // The sprite depends on videoADCount, not on the enable argument, so the count must be set
        // before this is called.
        if (videoFrom == VideoClickFrom.gamepage)
        {
            if (videoADCount > 0)
            {
                img.sprite = spriteOn;
                SetTxtFreeHint(true);
            }
            else
            {
                img.sprite = spriteOff;
                SetTxtFreeHint(false);
            }
        }
        else if (videoFrom == VideoClickFrom.shop)
        {
            img.sprite = spriteOn;
            // Looked up once from a child named "video" and then cached.
            if (statuImage == null)
                statuImage = transform.Find("video").GetComponent<StatuImage>();
            if (statuImage)
            {
                if (videoADCount > 0)
                {
                    statuImage.SetSprite("icon-shopvideo");
                }
                else
                {
                    img.sprite = spriteOff;
                }
            }
        }
        // The badge stays visible only while views remain.
        imgVideoCount.gameObject.SetActive(videoADCount > 0 && true);
    }

    IEnumerator CheckVideoADStatus()
    {
        // Repeats once a second and exits after hiding the badge when the count reaches zero.
        while (true)
        {

            if (videoADCount > 0)
            {
                SetButtonEnable(true);
                yield return new WaitForSeconds(1f);
            }
            else
            {
                HideVideoText();
                SetButtonEnable(false);
                yield break;
            }
        }
    }
    public void OnWatchVideoClick()
    {
        // The toast text is filled with the server's configured videoTimes value.
        if (videoADCount <= 0)
        {
            Toast.showToast(string.Format(MultiUtils.GetString("str_Youcouldwatc"), MonoSingleton<ServerConfig>.Instance.ServerData.adsettings.videoTimes));
        }
        else
        {

            if (videoFrom == VideoClickFrom.shop)
            {
                ShopView.hasUserAction = true;
            }
            // The reward runs only when the callback reports success; a failed ad leaves the count
            // unchanged.
            AdsManager.CreateAd(AdPosition.DailyReward, (bool succ) =>//DailyReward
            {
                if (succ)
                {
                    OnRewardVideoClose(videoFrom.ToString());
                }
            });
        }
    }

    private void OnRewardVideoClose(string from)
    {
        // The ad callback passes this button's own source, so that call takes this branch; the
        // else branch only lowers the local count.
        if (string.Equals(from, videoFrom.ToString()))
        {
            TaskDataDailyVideo.update();
            AddCoinByVideoAD(from);
        }
        // 广告星星按钮减少次数 menu菜单不会发生次数改变
        else if (string.Equals(from, VideoClickFrom.gamepage.ToString()) ||
            string.Equals(from, VideoClickFrom.shop.ToString())||
            string.Equals(from, VideoClickFrom.promotion_shopclose.ToString()))
        {
            videoADCount--;
            SetVideoCount(videoADCount);
        }
    }

    private void AddCoinByVideoAD(string from)
    {
        // 来自加次赛和来自商店的视频，奖励金币，减少广告次数
        if(string.Equals(from, videoFrom.ToString()))
        {
            // DecreaseVideoADCount returns the new stored count, which refreshes the label and, at
            // zero, switches the button to its off look.
            int count = GameData.DecreaseVideoADCount();
            SetVideoCount(count);
            float delayTime = DEFAULT_DELAY_TIME;
            if (videoFrom == VideoClickFrom.shop)
            {
                // The shop uses a delay from IAPManager in place of the 0.5 second default.
                delayTime = IAPManager.GetCoinDelayTime(IAPPage.Shop);
            }
            int coinNum = MonoSingleton<ServerConfig>.Instance.ServerData.adsettings.videoReward;

            if (videoFrom == VideoClickFrom.gamepage)
            {
                Hawk.Singleton<Hawk.ContextManager>.Instance.Push(new FreeHintContext());
            }
            else
            {
                GameData.GetPlayerData().AddCoin(coinNum, enCoinChangeType.video, true, delayTime);
            }

            if(videoFrom == VideoClickFrom.shop)
            {
                Hawk.Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.UI_Close_Shop);
            }
        }

    }

    private void SetTxtFreeHint(bool enable)
    {
        if (txtFreeHint != null)
        {
            // Picks one outline colour when active and another when inactive, both converted by
            // ColorUtil.HexToColor.
            txtFreeHint.GetComponent<NicerOutline>().effectColor = ColorUtil.HexToColor(enable ? "59afacff" : "848484ff");
        }
    }


}
