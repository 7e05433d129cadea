/*
 * Builds the mission list when the view is entered. It sets the gold text and shows the daily
 * video row only where mission-reward ads are enabled. It then instantiates one unlock row per
 * server unlock entry, wired to the view's shared animation targets, and scrolls the content
 * toward the first reward index reported by TaskManager. The view object is destroyed on exit.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using Hawk;

public class MissionContext : BaseContext
{
    public MissionContext()
        :base(UIType.MissionView)
    {

    }
}

public class MissionView : BaseView
{
    /// <summary>
    /// Row height and gap in content units; they are used only for the scroll offset.
    /// </summary>
    static float itemHeight = 360f;
    static float speceing = 40f;

    public GoldInfoUI goldInfoUI;
    public Text textGold;
    public GameObject unlockPrefab;
    public GameObject content;
    public GameObject viewPort;
    public GameObject animSecondPos;
    public GameObject animEndpos;
    public Text goldText;
    public GameObject interceptTouchObj;

    public override void OnEnter(BaseContext context)
    {
        base.OnEnter(context);
        init();
    }

    public override void OnExit(BaseContext context)
    {
        base.OnExit(context);
        Destroy(gameObject);
    }

    public void init()
    {
        textGold.text = "" + GameData.GetPlayerData().Coin;
        content.GetComponentInChildren<MissionItemDailyVideo>().gameObject.SetActive(AdsManager.IsEnabledAd(AdPosition.MissonReward));
        var dict = MonoSingleton<ServerConfig>.GetInstance().ServerData.mission.unlock.unlockGameCoin;
        foreach (var pair in dict)
        {
            // The fields are set right after Instantiate, before the row's Start reads them.
            GameObject m = GameObject.Instantiate(unlockPrefab, content.transform);
            var unlock = m.GetComponent<MissionItemUnlock>();
            unlock.animSecondPos = animSecondPos;
            unlock.animEndpos = animEndpos;
            unlock.goldText = goldText;
            unlock.gameName = pair.Key.ToGameType();
            unlock.goldInfoUI = goldInfoUI;
            unlock.interceptTouchObj = interceptTouchObj;
        }

        int firstRewardIndex = MonoSingleton<TaskManager>.Instance.getFirstRewardIndex();

        // Index 0 needs no scroll, so only positive indices move the content.
        if (firstRewardIndex > 0)
        {
            float viewPortHeight = ((RectTransform)viewPort.transform).rect.height;
            // For example, index 2 gives y = 2*360 + 2*40 = 800. With 3 unlock rows, count is 9
            // and the content height is 9*360 + 8*40 = 3560, so a 1200-high viewport caps y at
            // 2360.
            float y = firstRewardIndex * itemHeight + speceing * firstRewardIndex;
            var count = dict.Count + 6;
            float contentHeight = count * itemHeight + speceing * (count - 1);
            if (y > (contentHeight - viewPortHeight))
            {
                y = contentHeight - viewPortHeight;
            }
            var positionX = content.transform.localPosition.x;
            LogUtil.LogError("firstRewardIndex: " + firstRewardIndex + " positionX: " + positionX + " newNormalizedPosition: " + y);
            // y divided by the largest offset, 800/2360 ≈ 0.34 here, is used as the tween duration
            // in seconds, so deeper rows scroll for longer, up to 1 s.
            var newNormalizedPosition = y / (contentHeight - viewPortHeight);
            if (firstRewardIndex >= 0)
            {
                DOTween.To(() => content.transform.localPosition.y, (posY) => content.transform.localPosition = new Vector2(positionX, posY), y, newNormalizedPosition * 1f);
            }
        }
    }
}
