/*
 * Lets the player watch a rewarded mission video for coins, limited by a daily count read on
 * enable. Update shows the on or off sprite from that count each frame. A click either shows a
 * toast with the server's video limit or requests an ad. On success the count drops, the server
 * reward is credited and a coin fly animation plays.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionVideoButton : MonoBehaviour
{
    [SerializeField]
    protected GoldInfoUI goldInfoUI;


    /// <summary>
    /// Remaining videos for today, refreshed on enable and after each reward.
    /// </summary>
    private int videoADCount;
    private bool shouldAddCoinByAD = false;

    public GameObject startPos;

    public GameObject endPos;

    public Text goldText;

    public Button videoButton;

    public Sprite spriteOn;

    public Sprite spriteOff;

    /// <summary>
    /// The reward is granted only when the tag passed to OnRewardVideoClose equals this.
    /// </summary>
    private string videoFrom = VideoClickFrom.mission.ToString();

    private void OnEnable()
    {
        videoADCount = GameData.GetVideoADCountForToday();
    }

    private void Update()
    {
        if (videoADCount > 0)
        {
            videoButton.GetComponent<Image>().sprite = spriteOn;
        }
        else
        {
            videoButton.GetComponent<Image>().sprite = spriteOff;
        }
    }


    public void OnWatchVideoClick()
    {
        if (videoADCount <= 0)
        {
            Toast.showToast(string.Format(MultiUtils.GetString("str_Youcouldwatc"), MonoSingleton<ServerConfig>.Instance.ServerData.adsettings.videoTimes));
            return;
        }

        AdsManager.CreateAd(AdPosition.MissonReward, (bool succ) =>
        {
            if (succ)
            {
                OnRewardVideoClose(videoFrom);
            }
        });
    }

    private void OnRewardVideoClose(string from)
    {
        if (videoFrom.Equals(from))
        {
            videoADCount = GameData.DecreaseVideoADCount();
            int videoADReward = MonoSingleton<ServerConfig>.Instance.ServerData.adsettings.videoReward;

            GameData.GetPlayerData().AddCoin(videoADReward, enCoinChangeType.video);
            FlyPanelController.showFlyAnim(startPos.transform.position, startPos.transform.position, endPos.transform.position, videoADReward, (FlyPanelController.CoinType coinType, float animTime) =>
            {
                if (coinType == FlyPanelController.CoinType.First)
                {
                    // AddCoin has already credited the reward, so the tween starts from Coin minus
                    // it: at 500 coins after a 50 reward, it counts 450 to 500.
                    goldText.DoIntValueTween(GameData.GetPlayerData().Coin - videoADReward, GameData.GetPlayerData().Coin, animTime);
                    goldInfoUI.showCoinReachAnim(animTime);
                }
                // The daily video task updates only once the last coin lands.
                if (coinType == FlyPanelController.CoinType.Last)
                {
                    TaskDataDailyVideo.update();
                }
            });
        }
    }
}
