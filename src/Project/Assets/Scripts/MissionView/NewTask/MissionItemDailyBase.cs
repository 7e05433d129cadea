/*
 * Shared base for daily mission rows. It holds the UI references and the helpers that derived
 * rows, such as the game-time row, call to pick reward sprites, switch between the claim, go-now
 * and finished panels, and play star and finish animations. onClaimClicked raises
 * interceptTouchObj as a touch blocker. The blocker is lowered again by showClaimAction,
 * showGoToAction, the end of showFinishAnim, or by derived code when its reward animation ends.
 */
using Hawk;
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using static FlyPanelController;

public class MissionItemDailyBase : MonoBehaviour
{
    public GoldInfoUI goldInfoUI;

    public Text Des;
    public Image iconReward;
    public Text textReward;
    public Text progress;
    public Image slider;
    public Button claim;
    public Button goNow;
    public GameObject animSecondPos;
    public GameObject animEndpos;
    public Text goldText;
    public GameObject panelAction;
    public GameObject panelFinish;
    public GameObject panelOneSprite;
    public StatuImage oneSprite;
    public GameObject oneSpriteStartPos;
    public GameObject oneSpriteEndPos;
    public Text oneSpriteDes;
    public Image oneSpriteImage;
    public Image[] stars;
    public Text targetDes;

    public GameObject interceptTouchObj;
    public GameObject starAnimPrefab;


    public void onClaimClicked()
    {
        enableInterceptTouch();
    }

    protected Sprite getCoinSprite(int coins)
    {
        // Thresholds by amount: 50 gives coin1, 250 gives coin2, and 400 or 800 give coin4.
        if (coins < 100) return Resources.Load<Sprite>("mission/gift-mis-coin1");
        if (coins < 300) return Resources.Load<Sprite>("mission/gift-mis-coin2");
        if (coins < 500) return Resources.Load<Sprite>("mission/gift-mis-coin4");
        return Resources.Load<Sprite>("mission/gift-mis-coin4");
    }

    protected Sprite getOneSprite(string sprite)
    {
        return Resources.Load<Sprite>("mission/gift-mis-free50");
    }
    public string GetRewardBigIco(string rewardStr)
    {
        return "gift-big-free50";
    }

    public void showFinishAnim()
    {
        // About 1 s in total: the action panel shrinks away in 0.4 s, then the finish panel is
        // activated at zero scale and pops to 1.2, holds briefly, and settles via 0.8 to 1. Only
        // then does the star sound play and the touch blocker lift.
        DG.Tweening.Sequence sequence = DG.Tweening.DOTween.Sequence();
        sequence.Append(panelAction.transform.DOScale(Vector3.zero, 0.4f))
        .Append(panelFinish.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.3f).OnStart(()=> 
        {
            panelFinish.SetActive(true);
            panelFinish.transform.localScale = Vector3.zero;
        }))
            .AppendInterval(0.1f)
            .Append(panelFinish.transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.1f))
            .Append(panelFinish.transform.DOScale(Vector3.one, 0.1f)).OnComplete(()=> 
            {
                AudioManager.PlayOneShot(eAudioId.star);
                disableInterceptTouch();
            });
    }

    /// <summary>
    /// Both panel helpers also drop the touch blocker, so calling either ends a claim in progress.
    /// </summary>
    protected void showClaimAction()
    {
        panelAction.SetActive(true);
        panelFinish.SetActive(false);
        claim.gameObject.SetActive(true);
        goNow.gameObject.SetActive(false);

        disableInterceptTouch();
    }

    protected void showGoToAction()
    {
        panelAction.SetActive(true);
        panelFinish.SetActive(false);
        claim.gameObject.SetActive(false);
        goNow.gameObject.SetActive(true);

        disableInterceptTouch();
    }

    protected void doOneSpriteAnim(Sprite sprite, Action onComplete)
    {
        // The prop animation runs as its own pushed context, which receives onComplete.
        Singleton<ContextManager>.Instance.Push(new MissionPropAnimContext(sprite, onComplete));
    }

    protected void setStar(int starCount)
    {
        for (int i = 0; i < stars.Length; i++)
        {
            // For example, starCount 2 with three stars shows the first two. A count of 0 or less
            // hides all stars, and a count above the array length shows all of them.
            stars[i].enabled = (i < starCount);
        }
    }

    protected void showStarAnim(int starIndex)
    {
        // starIndex must be inside stars. The star is made visible at zero scale and grows for 0.6
        // s; on completion it plays the sound and spawns starAnimPrefab as a child of that star.
        Sequence starSequence = DG.Tweening.DOTween.Sequence();
        starSequence.Append(stars[starIndex].transform.DOScale(Vector3.one, 0.6f).SetEase(Ease.InFlash)).OnStart(() =>
        {
            stars[starIndex].enabled = true;
            stars[starIndex].transform.localScale = Vector3.zero;
        }).SetEase(Ease.InFlash)
           .OnComplete(() => 
            {
                AudioManager.PlayOneShot(eAudioId.star);
                Instantiate(starAnimPrefab, stars[starIndex].transform);
            });
    }

    public void enableInterceptTouch()
    {
        // While active, this object blocks touches for the duration of a claim animation.
        interceptTouchObj.SetActive(true);
    }

    public void disableInterceptTouch()
    {
        interceptTouchObj.SetActive(false);
    }
}
