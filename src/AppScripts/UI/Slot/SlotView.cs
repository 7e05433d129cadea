/*
 * Runs a three-reel slot reward popup. OnEnter resets state, stores the reward list, fills the
 * reels and shows the guide on first opening. The spin button gets a reward index from the server
 * config and starts DelayEnd, which chains the reel stops and ends in OnSpinFinished. That grants
 * the reward and plays either a coin flight or a single-item animation, then offers a watch-video
 * double panel or fades out and pops the view. A successful video re-enters the view with
 * secondTime set, so that round skips the double offer.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Hawk;

public class SlotView : AnimateView
{
    [SerializeField] private SlotComponent s1;
    [SerializeField] private SlotComponent s2;
    [SerializeField] private SlotComponent s3;
    [SerializeField] private GameObject goLight;
    [SerializeField] private Animator animatorBar;
    private List<TimeRewardItem> rewards;
    [SerializeField] private UnityEngine.ParticleSystem particleSystem;
    [SerializeField] private Animator animatorTit;
    [SerializeField] private Text txtRewardTit;
    [SerializeField] private GameObject goGuide;
    [SerializeField] private Image mask;

    [SerializeField] private GameObject goldStartPos;
    [SerializeField] private GameObject goldEndPos;
    [SerializeField] private Text textGoldBar;

    [SerializeField] private GameObject panelNewPlayer;
    [SerializeField] private GameObject panelGold;
    [SerializeField] private GameObject panelDouble;
    [SerializeField] private GameObject panelOneSprite;
    [SerializeField] private StatuImage oneSprite;
    [SerializeField] private GameObject oneSpriteStartPos;
    [SerializeField] private GameObject oneSpriteEndPos;
    private int addCoin;
    private SlotContext slotContext;

    [SerializeField] private Transform rewardTitStartPos;
    [SerializeField] private Transform rewardTitEndPos;
    [SerializeField] private GameObject rewardTitPanel;

    [SerializeField] private Text oneSpriteDes;
    [SerializeField] private Image oneSpriteImage;
    [SerializeField] private Image knifeLight;
    [SerializeField] private Animator btnSpinAnimator;
    [SerializeField] private GoldInfoUI goldInfoUI;
    [SerializeField] private Text txtDoubleSpin;
    private int oriGold;
    private Sequence newFeatureSequence;
    private Coroutine dCoroutine;
    /// <summary>
    /// Blocks repeated spin clicks; set true when DelayEnd starts, cleared by Reset and OnEnter.
    /// </summary>
    private bool isSpainning = false;
    /// <summary>
    /// Source tag attached to the video analytics events.
    /// </summary>
    private string videoFrom = VideoClickFrom.slotmachine_pop.ToString();

    /// <summary>
    /// Deactivation waits for the exit animation to finish instead of happening in OnExit.
    /// </summary>
    protected override void OnExitAnimateEnd(BaseContext context)
    {
        SetActive(false);
    }


    public override void OnEnter(BaseContext context)
    {
        // State is reset here because a successful video calls OnEnter again on this same instance
        // and context.
        isSpainning = false;
        mask.gameObject.SetActive(true);
        slotContext = context as SlotContext;
        SetActive(true);
        videoFrom = VideoClickFrom.slotmachine_pop.ToString();
        base.OnEnter(context);
        var ctx = context as SlotContext;
        rewards = ctx.rewards;
        InitUI(ctx);
        // Only the first round records the reward time; the round after a video keeps the earlier
        // timestamp.
        if(!slotContext.secondTime)
        { 
            GameData.LastGotReward = DateTime.Now;
        }
        // The stored flag is set to 1 on the first opening, so the guide appears only that once.
        if (HPrefs.GetValue<int>("is_open_slot",0) == 0)
        {
            goGuide.SetActive(true);
            HPrefs.SetValue<int>("is_open_slot", 1);
        }else
        {
            goGuide.SetActive(false);
        }
        initGoldPanel();
        initDoublePanel();
        initOneSpritePanel();
        AudioManager.PlayOneShot(eAudioId.slotmachine_popup_01);

        Utils.GetOrAddComponent<MultiText>(txtDoubleSpin.gameObject).SetFixedText("str_Spin", string.Format("<color=#FFF000FF>{0}</color>{1}", MultiUtils.GetString("str_Spin"),"+1"));
    }
    

    public override void OnPause(BaseContext context)
    {
    }

    public override void OnResume(BaseContext context)
    {
    }

    public override void OnExit(BaseContext context)
    {
        // Stops a pending spin coroutine so no reel callback fires after the view has exited.
        Reset();
        base.OnExit(context);
    }

    private void InitUI(SlotContext context)
    {
        panelNewPlayer.SetActive(true);
        // The title panel returns to its start point so doRewardTitleAnim can slide it in again.
        rewardTitPanel.transform.position = rewardTitStartPos.position;
        s1.InitUI(context.rewards);
        s2.InitUI(context.rewards);
        s3.InitUI(context.rewards);
        goLight.SetActive(false);
    }


    public void OnBtnSpinClicked()
    {
        if (isSpainning)
        {
            return;
        }
        btnSpinAnimator.Play("onSpin");
        goGuide.SetActive(false);
        // Stops any earlier DelayEnd before a new one starts.
        Reset();
        animatorBar.Play("bar",-1,0f);
        int random = -1;
        // GetLuckReward fills random through the out argument; the same index then drives all
        // three reels.
        ServerConfig.GetInstance().ServerData.timedReward.GetLuckReward(out random);
        dCoroutine = base.StartCoroutine(DelayEnd(random, 2f, OnSpinFinished));
    }

    private void Reset()
    {
        isSpainning = false;
        if (dCoroutine != null)
        {
            base.StopCoroutine(dCoroutine);
            dCoroutine = null;
        }
    }

    /// <summary>
    /// All three reels get the same idx, so they land on the same reward. Reels start 0.1s apart,
    /// and each reel's stop callback calls BeginOver on the next, so they stop in the order s1, s2,
    /// s3. Only s3's callback passes idx on to onSpinCallBack. After each later reel starts, audio
    /// is switched off on the reel before it.
    /// </summary>
    private System.Collections.IEnumerator DelayEnd(int idx,float delay, Action<int> onSpinCallBack = null)
    {
        isSpainning = true;
        s1.AutoScroll(idx, (int index) =>
        {
            AudioManager.PlayOneShot(eAudioId.slot_machine_Ding);
            s2.BeginOver();
        }, true, true);
        yield return new WaitForSeconds(0.1f);
        s1.SetUseAudio(false);
        s2.AutoScroll(idx, (int index) =>
        {
            AudioManager.PlayOneShot(eAudioId.slot_machine_Ding);
            s3.BeginOver();
        }, false, true);
        yield return new WaitForSeconds(0.1f);
        s2.SetUseAudio(false);
        s3.AutoScroll(idx, (int index) =>
        {
            AudioManager.PlayOneShot(eAudioId.slot_machine_Ding);
            onSpinCallBack.Invoke(idx);
            s3.SetUseAudio(false);
            // goLight is switched on in OnSpinFinished, which this callback has just run, so the
            // light stays on for about 2 seconds.
            StartCoroutine(DelayCall(2));
        }, false, true);
    }

    System.Collections.IEnumerator DelayCall(float time)
    {
        yield return new WaitForSeconds(time);
        goLight.SetActive(false);
    }
       
    private void initGoldPanel()
    {
        // Snapshot of the coins at entry, used as the starting count of the coin flight.
        oriGold = GameData.GetPlayerData().Coin;
        panelGold.SetActive(false);
         }
    private void initDoublePanel()
    {
        oriGold = GameData.GetPlayerData().Coin;
        panelDouble.SetActive(false);
    }

    private void initOneSpritePanel()
    {
        panelOneSprite.SetActive(false);
    }



    public void OnSpinFinished(int idx)
    {
        // idx must be a valid index into rewards, which came from the same context the reels were
        // filled from.
        var rewardStr = rewards[idx].rewardStr;
       
        string type = string.Empty;
        int value = -1;
        // If the reward string does not split into type and value, the popup grants nothing and
        // closes.
        if (CoreExtension.SplitReward(rewardStr, out type, out value))
        {
            int oldLevel = GameData.GetPlayerData().Level;
            int oldCoin = GameData.GetPlayerData().Coin;
            this.txtRewardTit.text = CoreExtension.GetRewardDesc(rewardStr);
            doRewardTitleAnim();
            // After the 2s delay the panel shrinks; coin rewards then fly coins, and anything else
            // shows its big icon.
            doPanelNewExitAnim(panelNewPlayer, () =>
            {
                if (CoreExtension.HasCoin(rewardStr))
                {
                    addCoin = value;
                    doCoinAnim(oldCoin, value);
                }
                else
                {
                    doOneSpriteAnim(this.oneSprite.GetSprite(CoreExtension.GetRewardBigIco(rewardStr, false)));
                }
            }, 2f);
            float levelUpEffectDelay = 0.04f;
            // The numeric argument is 2 + 7 × 0.04 = 2.28, slightly past the 2s panel delay plus
            // its 0.16s shrink.
            if (GameData.DoAddRewardByStr(rewardStr, enCoinChangeType.chest, enXpChangeType.chest, true, 2f + 7 * levelUpEffectDelay, (string r, string t, int v) =>
            {
            }, false))
            {
            }
        }
        else
        {
            // The panel still shrinks after 2s, but the dialog fade and pop start at once.
            doPanelNewExitAnim(panelNewPlayer, () =>
            {
            }, 2f);
            doDialogExitAnim();
        }
        goLight.SetActive(true);
        if (particleSystem)
        {
            particleSystem.Play();
        }
    }

    /// <summary>
    /// Waits delay, scales the panel to zero over 4 × 0.04 = 0.16s, then hides it and calls
    /// onFinish; with delay 2, onFinish runs at 2.16s.
    /// </summary>
    private void doPanelNewExitAnim(GameObject panel, System.Action onFinish,float delay = 0)
    {
        float levelUpEffectDelay = 0.04f;
        var sequenceTemp = DOTween.Sequence();
        sequenceTemp.AppendInterval(delay);
        sequenceTemp.Append(panel.transform.DOScale(new Vector3(0, 0, 0), 4 * levelUpEffectDelay));
        sequenceTemp.OnComplete(() => {
            panel.SetActive(false );
            onFinish();
        });

    }
    private void doDialogExitAnim()
    {
        // Fades the mask to opaque over 0.1s, then pops this view.
        mask.DOFade(1, 0.1f).OnComplete(() => {
            LogUtil.Log("===========end");
            UIPopSelf(UIType.SlotView);
        });
    }

 
    private void doRewardTitleAnim()
    {
        var sequenceTemp = DOTween.Sequence();
        // Slides the title up to the end position over 0.3s; InitUI moves it back.
        sequenceTemp.Append(rewardTitPanel.transform.DOMoveY(rewardTitEndPos.position.y, 0.3f));
    }

    private void doCoinAnim(int oldCoin,int addCoin)
    {
        panelGold.SetActive(true);

        // The count starts from oriGold, captured at entry. The first coin triggers the gold-info
        // reach animation; the last coin decides between the double offer and closing.
        FlyPanelController.showFlyAnimWithGold(goldStartPos.transform.position, oriGold, addCoin, (FlyPanelController.CoinType coinType, float animTime) =>
        {
            if (coinType == FlyPanelController.CoinType.First)
            {
                goldInfoUI.showCoinReachAnim(animTime);
            }
            if (coinType == FlyPanelController.CoinType.Last)
            {
                // When the double-reward ad is unavailable, a video-failed analytics event is
                // logged.
                bool isEnable = AdsManager.IsEnabledAd(AdPosition.SlotRewardDouble);
                if (!isEnable)
                {
                    Dictionary<string, object> data = new Dictionary<string, object>();
                    data.Add("From", videoFrom.ToString());
                    data.Add("reason", Application.internetReachability == NetworkReachability.NotReachable ? "0" : "1");
                    PbAnalytics.LogAppEvent(enFirebase.ads_video_failed, null, null);

                }
                // The double offer appears only when the ad is available and this is not the
                // second round; otherwise the popup closes.
                if (isEnable && !slotContext.secondTime)
                {
                    this.doDoublePanelAnim();
                } else
                {
                    doDialogExitAnim();
                }
            }
        });
  
    }

    /// <summary>
    /// Timeline: the icon jumps for 0.25s while the description scales up, both hold for 2s, then
    /// at 2.25s both rise to the end y and fade over 0.25s; the description keeps its original
    /// vertical gap below the icon.
    /// </summary>
    private void doOneSpriteAnim(Sprite sprite)
    {
        panelOneSprite.SetActive(true);
        float jumpTime = 0.25f;
        float delayTime = 2f;
        float moveTime = 0.25f;
        Vector3 imageOldPos = oneSpriteImage.transform.position;
        Vector3 desOldPos = oneSpriteDes.transform.position;
        Color imageOldColor = oneSpriteImage.color;
        Color desOldColor = oneSpriteDes.color;
        var sequence = DOTween.Sequence()
        .Append(oneSpriteImage.transform.DOJump(imageOldPos, 1f, 1, jumpTime))
        .AppendInterval(delayTime)
        .Append(oneSpriteImage.DOFade(0, moveTime))
        .Insert(jumpTime + delayTime, oneSpriteImage.transform.DOMoveY(oneSpriteEndPos.transform.position.y, moveTime))
        .Insert(0, oneSpriteDes.transform.DOScale(Vector3.one, jumpTime))
        .Insert(jumpTime + delayTime, oneSpriteDes.transform.DOMoveY(oneSpriteEndPos.transform.position.y - (imageOldPos.y - desOldPos.y), moveTime))
        .Insert(jumpTime + delayTime, oneSpriteDes.DOFade(0, moveTime))
        .OnStart(() => {
            oneSpriteImage.enabled = true;
            oneSpriteImage.sprite = sprite;
            oneSpriteImage.SetNativeSize();
            oneSpriteDes.transform.localScale = Vector3.zero;
            AudioManager.PlayOneShot(eAudioId.get_tool_reward);
        })
        .OnComplete(() => {
            // Restores the positions, colours and scale captured at the start, so the next run
            // begins from the same layout.
            oneSpriteImage.transform.position = imageOldPos;
            oneSpriteDes.transform.position = desOldPos;
            oneSpriteImage.color = imageOldColor;
            oneSpriteDes.color = desOldColor;
            oneSpriteDes.transform.localScale = Vector3.zero;
            panelOneSprite.SetActive(false);

            bool isEnable = AdsManager.IsEnabledAd(AdPosition.SlotRewardDouble);
            if (!isEnable)
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data.Add("From", videoFrom.ToString());
                data.Add("reason", Application.internetReachability == NetworkReachability.NotReachable ? "0" : "1");
                PbAnalytics.LogAppEvent(enFirebase.ads_video_failed, null, null);

            }
            if (isEnable && !slotContext.secondTime)
            {
                this.doDoublePanelAnim();
            } else
            {
                doDialogExitAnim();
            }
        });
    }

    private void doDoublePanelAnim()
    {
        PbAnalytics.LogAppEvent(enFirebase.slotmachinePopup);
        // A shine loop left from an earlier display is killed and the light moved back to its
        // start.
        if (newFeatureSequence != null)
        {
            newFeatureSequence.Kill();
            knifeLight.transform.localPosition = new Vector3(-330, 0, 0);
        }
        panelDouble.SetActive(true);

        var sequenceTemp = DOTween.Sequence();
        // The panel pops in from zero to 1.2 over 0.1s and settles at 1 over another 0.1s before
        // the shine loop starts.
        panelDouble.transform.localScale = Vector3.zero;

        sequenceTemp.Append(panelDouble.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.1f));
        sequenceTemp.Append(panelDouble.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f).OnComplete(() => {
            
            float dur = 0.12f;
            newFeatureSequence = DOTween.Sequence();
            // The light sweeps from x -330 to 330 over 0.6s, pauses 1.2s, and repeats; -1 loops
            // means it repeats with no end.
            newFeatureSequence.Append(knifeLight.transform.DOLocalMoveX(330, 5 * dur).OnStart(() => {
                knifeLight.transform.localPosition = new Vector3(-330, 0, 0);
            }));
            newFeatureSequence.AppendInterval(dur * 10);
            newFeatureSequence.SetLoops(-1);
            newFeatureSequence.OnStart(() => {
                knifeLight.enabled = true;
            });
            newFeatureSequence.OnComplete(() => {
                knifeLight.enabled = false;
            });
        }));
        sequenceTemp.OnComplete(() => {
            AudioManager.PlayOneShot(eAudioId.video_popup);
        });
    }

    public void OnBtnCoinClicked()
    {
        Singleton<ContextManager>.Instance.Push(new ShopContext(IAPFrom.other));
    }

    public void OnBtnWatchVideoClicked()
    {
        // Hides the panel and mask at once; when the ad finishes, secondTime is set, and success
        // re-enters for another spin while failure pops the view.
        slotContext.watchBtnClicked = true;
        Dictionary<string, object> view = new Dictionary<string, object>();
        view.Add("From", videoFrom);
        view.Add("State", "ready");
        PbAnalytics.LogAppEvent(enFirebase.video_click, view);
        AdsManager.CreateAd(AdPosition.SlotRewardDouble, (bool succ) =>
        {
            slotContext.secondTime = true;
            mask.gameObject.SetActive(true);
            if (!succ)
            {
                UIPopSelf(UIType.SlotView);
            }
            else
            {
                TaskDataDailyVideo.update();
                OnEnter(slotContext);
            }
        });
        panelDouble.SetActive(false);
        mask.gameObject.SetActive(false);
        LogUtil.Log("slotview: OnBtnWatchVideoClicked ");
    }

    public void OnBtnNoClicked()
    {
        // The double panel shrinks over 0.16s while the mask fade and pop run at the same time.
        this.doPanelNewExitAnim(this.panelDouble, () =>
        {
           
        });
        doDialogExitAnim();
    }
}
