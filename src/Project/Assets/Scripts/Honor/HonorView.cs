/*
 * HonorContext opens this view under UIType.HonorView. On entry, init builds a horizontal strip
 * with one HonorItem per honor level plus four padding cells, fills a list of per-game progress
 * rows, writes the "exceeded" percentage text, and jumps the strip so the current level sits
 * centred. Pressing the strip cancels any pending scroll-back. Releasing it schedules an animated
 * return to the current level after five seconds. The timer and tweener fields are shared by those
 * handlers and are cancelled in OnExit before the view destroys its own GameObject.
 */
using Hawk;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HonorContext : BaseContext {
	public HonorContext() : base(UIType.HonorView)
	{
	}
}

public class HonorView : BaseView {
    /// <summary>
    /// Padding cells around the levels: cell 0 and the last cell are empty, cell 1 is the left end
    /// bar, and cell Count+2 is the right end bar. With 10 levels that makes 14 cells, and the
    /// levels occupy cells 2 to 11.
    /// </summary>
    private int EMPUT_HONOR_COUNT = 4;
	public Sprite[] honorIcons;
	public Sprite[] honorGrayIcons;
	public Sprite[] honorFlags;
	public Sprite[] honorFlagsGray;
	public Image riseUpIcon;
	public Text honorDes;
	public GameObject gamesProgressInfoContent;
	public GameObject honorItemsContent;
	public GameObject gameProgressInfoPrefb;
	public GameObject honorItemPrefb;
	public HonorScrollerView honorScrollerView;
	public Sprite riseUp;
	public Sprite riseDown;
	public GameObject content;
	public GameObject viewPort;
	/// <summary>
	/// moveToIndex assumes every cell is this wide, with speceing between cells, so the value
	/// should agree with the prefab's layout.
	/// </summary>
	static float itemWidth = 240f;

	static float speceing = 0f;

	private Timer scrollBackTimer;
	private DG.Tweening.Tweener scrollBackweener;



	public override void OnEnter(BaseContext context)
	{
		base.OnEnter(context);
		init();
	}

	public override void OnExit(BaseContext context)
	{
		base.OnExit(context);
		cancelScrollBackAnim();
		// The view removes its own GameObject on exit, so each entry builds the strip and rows
		// afresh.
		Destroy(gameObject);
	}

	public  void init()
	{
		int honorIndex = HonorManager.getCurrentHonor();
		setHonorDes();

		List<int> honorLevels = HonorManager.getHonorLevels();
		for (int i = 0; i < honorLevels.Count + EMPUT_HONOR_COUNT; i++)
		{
			GameObject ho = Instantiate(honorItemPrefb);
			// SetParent keeps the world position by default, so scale and z are reset afterwards
			// to sit flat inside the layout.
			ho.transform.SetParent(honorItemsContent.transform);
			ho.transform.localScale = Vector3.one;

			Vector3 localPosition = ho.transform.localPosition;
			ho.transform.localPosition = new Vector3(localPosition.x, localPosition.y, 0);

			HonorItem honorItem = ho.GetComponent<HonorItem>();
			if (i == 0 || i == honorLevels.Count + EMPUT_HONOR_COUNT - 1)
			{
				honorItem.setEmput();
			}

			else if (i == 1)
			{
				honorItem.setEndBar(true);
			}
			else if (i == honorLevels.Count + 2)
			{
				honorItem.setEndBar(false);
			}
			else
			{
				// i - 2 turns a cell position into a level index by skipping the spacer and the
				// left bar.
				honorItem.setHonorItem(this, i-2, honorIndex);
			}
		}

		List<ResponseGameInfo> responseGameInfos = GameConfig.GetGames();
		for (int i = 0; i < responseGameInfos.Count; i++)
		{
			GameObject gameInfo = Instantiate(gameProgressInfoPrefb);
			gameInfo.transform.SetParent(gamesProgressInfoContent.transform);
			gameInfo.transform.localScale = Vector3.one;

			Vector3 localPosition = gameInfo.transform.localPosition;
			gameInfo.transform.localPosition = new Vector3(localPosition.x, localPosition.y, 0);



			GameProgressInfo gameProgressInfo = gameInfo.GetComponent<GameProgressInfo>();
			// Each row is given only its game type, taken from the configured game list in order.
			gameProgressInfo.gameType = responseGameInfos[i].GameType.ToGameType();
		}

        // The text is first shown from the values already held, then redrawn if the async fetch
        // succeeds; on failure the earlier text stays.
        HonorManager.getUserExceed(success =>
		{
			if(success)
			{
				setHonorDes();
			}
        });

		moveToIndex(honorIndex, false, null);
        honorScrollerView.pointerUpAction += onHonorProgressPointUp;
        honorScrollerView.pointerDownAction += onHonorProgressPointDown;

    }

	private void setHonorDes()
	{
		honorDes.GetOrAddComponent<MultiText>().SetFormatText("str_Exceeded90of", "<color=\"#FFEA00FF\"><size=42>" + HonorManager.getPassedPlayers() + "%</size></color>");

		// Shows the up arrow when the percentage is at least the stored one, then stores the
		// current value. For example, a first call with 90 against a stored 85 shows up and stores
		// 90; the success callback with 90 again compares 90 >= 90 and stays up.
		riseUpIcon.sprite = HonorManager.getPassedPlayers() >= HonorManager.getLastPassedPlayers() ? riseUp : riseDown;

		HonorManager.setLastPassedPlayers(HonorManager.getPassedPlayers());
    }

	void moveToIndex(int honorIndex, bool hasAnim, Action onFinish)
    {
        try
        {
            // Shifts past the two leading padding cells. Example with 10 levels, viewport 720 and
            // level 3: cell 5 gives 5*240 + 120 - 360 = 960. The total width is 14*240 = 3360, so
            // the limit is 2640 and 960 stands; content x becomes -960.
            honorIndex = honorIndex + 2;
		    List<int> honorLevels = HonorManager.getHonorLevels();
		    float viewPortWidth = ((RectTransform)viewPort.transform).rect.width;
		    float newNormalizedPosition = honorIndex * itemWidth + speceing * honorIndex + itemWidth / 2 - viewPortWidth / 2;

		    int allItemsCount = honorLevels.Count + EMPUT_HONOR_COUNT;
		    float totalWidth = allItemsCount * itemWidth + speceing * (allItemsCount - 1);

		    LogUtil.Log("newNormalizedPosition" + newNormalizedPosition);
		    LogUtil.Log("totalWidth" + totalWidth);
		    LogUtil.Log("viewPortWidth" + viewPortWidth);
		    LogUtil.Log("totalWidth - viewPortWidth: " + (totalWidth - viewPortWidth));

		    // Clamping stops either end of the strip from scrolling inside the viewport, so levels
		    // near the ends are not centred.
		    if (newNormalizedPosition > totalWidth - viewPortWidth)
			    newNormalizedPosition = totalWidth - viewPortWidth;
		    if (newNormalizedPosition < 0)
			    newNormalizedPosition = 0;
		    // The value is negated because the content moves left to reveal cells further right.
		    newNormalizedPosition = -newNormalizedPosition;
		    // Y is captured once, so the tween and the direct jump change only x.
		    float positionY = content.transform.localPosition.y;

		    LogUtil.LogError("lastWatchedHonor: " + honorIndex + " positionY: " + positionY + " newNormalizedPosition: " + newNormalizedPosition);
		    if (hasAnim)
		    {
			    // The 1-second InOutQuart tween is kept in scrollBackweener so that
			    // cancelScrollBackAnim can kill it on the next touch or on exit.
			    scrollBackweener = DG.Tweening.DOTween.To(() => { return content.transform.localPosition.x; }, x => content.transform.localPosition = new Vector2(x, positionY), newNormalizedPosition, 1f).SetEase(DG.Tweening.Ease.InOutQuart).OnComplete(() =>
			    {
				    if (onFinish != null)
					    onFinish();
			    });
		    }
		    else
		    {
			    LogUtil.Log("1:" + content.transform.localPosition);
			    content.transform.localPosition = new Vector2(newNormalizedPosition, positionY);
			    LogUtil.Log("2:" + content.transform.localPosition);
				if (onFinish != null)
					onFinish();
		    }
        }
        catch (Exception)
        { }
    }

	void onHonorProgressPointUp()
	{
        cancelScrollBackAnim();
        // The current honor is read again when the timer fires, five seconds after release, and
        // the strip then scrolls back with animation.
        scrollBackTimer = Timer.Register(5f, () => { moveToIndex(HonorManager.getCurrentHonor(), true, null); });

    }

    void onHonorProgressPointDown()
    {
        cancelScrollBackAnim();
    }

    void cancelScrollBackAnim()
    {
        if (scrollBackTimer != null)
        {
            scrollBackTimer.Cancel();
        }
        if(scrollBackweener != null)
        {
            scrollBackweener.Kill();
        }
    }




	public Sprite getHonorFlag(int honorIndex, bool got)
	{
		// Three consecutive levels share one flag. Levels 0 to 2 use flag 0, and level 7 uses flag
		// 2, so the flag arrays need at least ceil(levels / 3) entries.
		return got ? honorFlags[honorIndex/3] : honorFlagsGray[honorIndex/3];
	}

    public Sprite getHonorIcon(int honorIndex, bool got)
    {
		// One icon per level, so both icon arrays need an entry for every level index.
		return got ? honorIcons[honorIndex] : honorGrayIcons[honorIndex];
    }

}
