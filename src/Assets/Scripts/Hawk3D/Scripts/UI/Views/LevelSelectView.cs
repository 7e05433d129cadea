/*
 * Lists the levels of the current section as a grid of buttons and decides for each one whether it
 * can be played, using the section's progress, trial unlocks and a debug flag, then scrolls toward
 * the newest level. Clicking a playable level stores it in LevelManager, plays the exit animations
 * and starts the game. Clicking a trial-locked level pushes an unlock context instead. While
 * shown, the view listens for Data_UnLockSection and refreshes its buttons through mCaches;
 * OnEnter adds that listener and OnExit removes it.
 */
using System.Collections;
using System.Collections.Generic;
using Blendoku;
using UnityEngine;
using Hawk;
using UnityEngine.UI;

public class LevelSelectContext : BaseContext
{
    public LevelSelectContext():base(UIType.LevelSelectView)
    {
    }
}

public class LevelSelectView : AnimateView
{
    public GridLayoutGroup group;
    public GameObject levelPrefab;
    public Text title;
    /// <summary>
    /// Set in initUI and read again on click, both for the section trial check and for the section
    /// id passed to UnLockSectionContext.
    /// </summary>
    private ResponseSection CurSection;
    /// <summary>
    /// Colors of the first button before any trial tint; refreshUI restores them once a trial lock
    /// is lifted.
    /// </summary>
    private ColorBlock _origincb;
    [SerializeField]
    private ScrollRect scrollRect;

    [SerializeField]
    private GameObject goImgAch;

    /// <summary>
    /// Game-level trial flag, cached when the grid is built and cleared by OnUnLockSection.
    /// </summary>
    private bool isTempGameUnlock = false;

    public override void OnEnter(BaseContext context)
    {
        SetActive(true);
        base.OnEnter(context);
        initUI();

        Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.Data_UnLockSection, OnUnLockSection);
    }

    public override void OnExit(BaseContext context)
    {
        Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.Data_UnLockSection, OnUnLockSection);

        PlayFlyOutAudioDelay(0.1f);
        // The exit hook is called directly, so the view hides at once instead of waiting for an
        // animation.
        OnExitAnimateEnd(context);
    }

    protected override void OnExitAnimateEnd(BaseContext context)
    {
        SetActive(false);
        ClearCaches();
    }

    void initUI()
    {
        CurSection = LevelManager.getCurrentSection();
        title.text = CurSection.Name;
        int levelCount = CurSection.Count;

        // Index of the furthest level the player may open; levels 0 to progress are playable and
        // the one equal to progress is marked new.
        int progress = LevelManager.getProgress(LevelManager.currentSection);

        isTempGameUnlock = GameData.GetTempGameUnlockData().IsUnlock(LevelManager.gameType.ToString());

        Color colorNormal = ColorUtil.HexToColor("E0E0E0FF");

        int curLevelIdxInThisSection = 0;
        for (int i = 0; i < levelCount; i++)
        {
            GameObject go = Instantiate(levelPrefab) as GameObject;
            go.name = (i + 1) + string.Empty;
            go.transform.SetParent(group.transform);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;

            Transform txtNumber = go.transform.Find("Text");
            txtNumber.GetComponent<Text>().text = (i + 1) + string.Empty;

            Button btn = go.GetComponent<Button>();
            if (i == 0)
            {
                // Captured before any trial tint changes the colors.
                _origincb = btn.colors;
            }
            // E.g. progress 3 makes levels 0 to 3 clickable and 4 onward disabled.
            if (i > progress)
            {
                //不可选择
                btn.interactable = false;
            }
            else
            {
                btn.interactable = true;
            }
            if(DebugView.OpenAllLevels)
            {
                btn.interactable = true;
            }

            if (progress == i) //这就是之前的 curLevel
            {
                curLevelIdxInThisSection = i;
            }

            Image imgNew = go.transform.Find("imgNew").GetComponent<Image>();
            imgNew.gameObject.SetActive(progress == i);

            // A copy is needed because the for-loop variable is shared by every lambda; without it
            // every button would report levelCount.
            int index = i;
            btn.onClick.AddListener(delegate ()
            {
                onItemClick(index, progress);
            });

            GameObject imgAch = go.transform.Find("imgAch").gameObject;
            // The last level shows an achievement image instead of its number until the section's
            // completed count equals levelCount.
            bool bLastInSection = Hawk.GameConfig.IsLastLevelInSection(LevelManager.gameType, LevelManager.currentSection, i);
            if (bLastInSection)
            {
                bool completed = GameData.GetCompletedSectionCount(LevelManager.gameType, LevelManager.currentSection) == levelCount;

                imgAch.gameObject.SetActive(!completed);
                txtNumber.gameObject.SetActive(completed);

            }
            else
            {
                imgAch.gameObject.SetActive(false);
                txtNumber.gameObject.SetActive(true);
            }

            // 临时解锁玩法
            if (isTempGameUnlock && i >= ServerConfig.GetInstance().GetServerData().global.trialSectionLevel && i >= progress)
            {
                go.transform.Find("lock").gameObject.SetActive(true);

                btn.interactable = true;

                ColorBlock cb = btn.colors;
                cb.normalColor = colorNormal;
                cb.highlightedColor = colorNormal;
                cb.pressedColor = colorNormal;
                btn.colors = cb;
            }
            // 临时解锁小节
            else if (GameData.GetTempSectionUnlockData().IsUnlock(this.CurSection.Id + string.Empty) && i >= ServerConfig.GetInstance().GetServerData().global.trialSectionLevel && i >= progress)
            {
                go.transform.Find("lock").gameObject.SetActive(true);

                btn.interactable = true;

                ColorBlock cb = btn.colors;
                cb.normalColor = colorNormal;
                cb.highlightedColor = colorNormal;
                cb.pressedColor = colorNormal;
                btn.colors = cb;
            }
        }

        //cur位置滚动
        scrollRect.verticalNormalizedPosition = 1 - ((float)curLevelIdxInThisSection / (float)group.constraintCount) / ((float)levelCount / group.constraintCount) + 1 / ((float)levelCount / group.constraintCount);

        AudioManager.PlayOneShot(eAudioId.audio_Slide);
    }

    void refreshUI()
    {
        ResponseSection CurSection = LevelManager.getCurrentSection();
        int progress = LevelManager.getProgress(LevelManager.currentSection);
        for (int i = 0; i < CurSection.Count; i++)
        {
            // Only buttons present in mCaches are updated.
            if (i < mCaches.Count)
            {
                GameObject go = this.mCaches[i];

                // Every lock overlay is hidden; playable buttons get their original colors back.
                go.transform.Find("lock").gameObject.SetActive(false);
                Button btn = go.GetComponent<Button>();
                if (i > progress)
                {
                    btn.interactable = false;
                }
                else
                {
                    btn.interactable = true;
                    btn.colors = _origincb;
                }
            }

        }
    }


    /// <summary>
    /// 点击event
    /// </summary>
    /// <param name="level"></param>
    /// <param name="progress"></param>
    void onItemClick(int level, int progress)
    {
        // These conditions match those that drew the lock overlay in initUI, and progress is the
        // value captured when the button was built.
        if (isTempGameUnlock && level >= ServerConfig.GetInstance().GetServerData().global.trialSectionLevel && level >= progress) // 临时解锁
        {
            Singleton<ContextManager>.Instance.Push(new UnLockGameContext(true));
            return;
        }
        else if (GameData.GetTempSectionUnlockData().IsUnlock(this.CurSection.Id + string.Empty) && level >= ServerConfig.GetInstance().GetServerData().global.trialSectionLevel && level >= progress) // 临时解锁
        {
            Singleton<ContextManager>.Instance.Push(new UnLockSectionContext(CurSection.Id, true));
            return;
        }

        // Stored before the animation so the delayed callback starts this level.
        LevelManager.currentLevel = level;

        //播放关卡变动动画，然后推出页面
        PlayAnimation("OnExit");
        StartCoroutine(PlayItemAnimation(false, () => {
            LevelManager.playGame(LevelManager.gameType, LevelManager.currentSection, LevelManager.currentLevel);
            Singleton<ContextManager>.Instance.Pop(UIType.LevelSelectView);
        }));
    }

    public void OnBackClicked()
    {
        PlayAnimation("OnBack");
        // isBack is false here as well, so the wait uses the OnExit state length.
        StartCoroutine(PlayItemAnimation(false, () =>
        {
            Singleton<ContextManager>.Instance.Pop(UIType.LevelSelectView);
            Singleton<ContextManager>.Instance.Push(new SectionSelectContext());
        }));
    }

    IEnumerator PlayItemAnimation(bool isBack = false,System.Action callback = null)
    {
        string statName = isBack ? "OnBack" : "OnExit";
        for (int i = 0; i < mCaches.Count; i++)
        {
            GameObject go = mCaches[i];
            go.SetActive(true);
            // Every cached item plays OnExit whatever isBack is; only the wait length depends on
            // it.
            go.GetComponent<Animator>().Play("OnExit");
        }

        yield return new WaitForSeconds(GetAnimationStateLenght(statName));
        if (callback != null)
            callback();
    }

    void OnUnLockSection(HUIEvent hUIEvent)
    {
        // Once a section is unlocked, the game trial flag is dropped and buttons are rebuilt from
        // current progress.
        isTempGameUnlock = false;
        refreshUI();
    }

}
