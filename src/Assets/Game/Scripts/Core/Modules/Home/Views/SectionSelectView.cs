/*
 * Builds the section list for the current game type, plays the staggered entry animations and
 * routes taps either to an unlock prompt, the level list or straight into the next level. OnEnter
 * runs initUI, which instantiates one item per section into caches, styles it and starts the entry
 * animation; PlayFire then runs only when the context carries a newly achieved section. The caches
 * list is shared by every step: the animation, the firework star lookup, refreshUI and the click
 * handler all rely on its order matching the section list. An unlock event from elsewhere
 * re-applies the lock and mask state through refreshUI without rebuilding the items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Hawk;
using UnityEngine;
using UnityEngine.UI;
public class SectionSelectView : AnimateView
{
    public VerticalLayoutGroup group;
    public GameObject sectionPrefab;
    public Text title;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private ParticleSystem p1;
    [SerializeField] private ParticleSystem p2;
    private SectionSelectContext mContext;
    [SerializeField] private float startPosition = 75f;
    [SerializeField] private float itemHeight = 240f;
    [SerializeField] private float spacingBottom = 68f;
    public Sprite lockImage;
    public Sprite unlockImage;
    [SerializeField] private float itemAnimationIntervalTime = 0.01f;
    private List<GameObject> caches = new List<GameObject>();
    /// <summary>
    /// Read once in initUI from the temporary game-unlock data; OnUnLockSection resets it to false
    /// before refreshing.
    /// </summary>
    bool IsTempGameUnlock;
    public override void OnEnter(BaseContext context)
    {
        // A non-empty cache means the items are already built, so a second enter leaves the view
        // and listener as they are.
        if (caches.Count > 0) return;
        mContext = context as SectionSelectContext;
        this.SetActive(true);
        initUI();
        // Paired with the removal in OnExit so unlock events stop reaching a view that has left.
        Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.Data_UnLockSection, OnUnLockSection);
        base.OnEnter(context);
    }
    public override void OnExit(BaseContext context)
    {
        Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.Data_UnLockSection, OnUnLockSection);
        ClearCaches();
        this.PlayFlyOutAudioDelay();
        this.SetActive(false);
        OnExitAnimateEnd(context);
    }
    protected override void OnExitAnimateEnd(BaseContext context)
    {
        Clear();
        this.SetActive(false);
    }
    private void initUI()
    {
        // Each section becomes one prefab instance whose name is the section Id; PlayFire later
        // finds the new-achievement item by that name.
        title.text = GameConfig.GetLocalDisplayName(LevelManager.gameType);
        List<ResponseSection> sections = LevelManager.getSectionList();
        IsTempGameUnlock = GameData.GetTempGameUnlockData().IsUnlock(LevelManager.gameType.ToString());
        for (int i = 0; i < sections.Count; i++)
        {
            var section = sections[i];
            // level is the section's position among sections of the same difficulty, used only for
            // the color key, e.g. the third "easy" section gives the key "EASY 2".
            List<ResponseSection> samelevels = sections.FindAll(s => s.difficulty == section.difficulty);
            var level = samelevels.IndexOf(section);
            GameObject item = GameObject.Instantiate(this.sectionPrefab);
            // Items start hidden; PlayItemAnimation activates them one by one.
            item.SetActive(false);
            caches.Add(item);
            item.name = section.Id.ToString();
            item.transform.SetParent(group.transform);
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;
            item.transform.Find("name").GetComponent<Text>().text = section.Name;
            int levelComplet = LevelManager.getProgress(section.Id);
            item.transform.Find("progress").GetComponent<Text>().text = levelComplet + "/" + section.Count;
            // When a section was just completed, its badge stays hidden here so PlayFire can
            // reveal it with the "AchStar" animation.
            bool showStar = false;
            if (mContext.newAchSectionId == -1)
            {
                showStar = levelComplet == section.Count;
            }
            else
            {
                showStar = levelComplet == section.Count && mContext.newAchSectionId != section.Id;
            }
            item.transform.Find("imgBadge/Image").gameObject.SetActive(showStar);
            // Under the temporary game unlock, every section except the first is masked, and a
            // section that needs unlocking also shows its lock.
            if (i != 0 && IsTempGameUnlock)
            {
                item.transform.Find("mask").gameObject.SetActive(true);
                if (section.NeedUnlock)
                {
                    item.transform.Find("lock").gameObject.SetActive(true);
                }
            }
            else
            {
                // Otherwise a locked section always shows its lock; a temporary section unlock
                // swaps in the unlock sprite, and without one the item is masked.
                if (section.NeedUnlock && MonoSingleton<GameLockData>.Instance.IsLock(LevelManager.gameType, section.Id, true))
                {
                    var lockO = item.transform.Find("lock").gameObject;
                    lockO.SetActive(true);
                    if (GameData.GetTempSectionUnlockData().IsUnlock(section.Id + string.Empty))
                    {
                        lockO.GetComponent<Image>().sprite = unlockImage;
                    }
                    else
                    {
                        item.transform.Find("mask").gameObject.SetActive(true);
                    }
                }
                else
                {
                    item.transform.Find("mask").gameObject.SetActive(false);
                }
            }
            bool isLastPlay = GameData.GetLastPlaySection(LevelManager.gameType) == section.Id;
            item.transform.Find("Image_lastPlay").gameObject.SetActive(isLastPlay);
            // The for-loop variable is shared by all the lambdas, so each click handler needs its
            // own copy of the index.
            int localIndex = i;
            item.GetComponent<Button>().onClick.AddListener(() =>
            {
                onItemClick(localIndex, section);
            });
            item.GetComponent<Image>().color = LocalGlobalSetting.sectionItemColor.TryGet(section.difficulty.ToUpper() + " " + level);
            // Items are placed top-down with negative offsets; the container height below adds the
            // same terms, e.g. 3 sections give 75 + 3 × 240 + 2 × 68 = 931.
            float height = UIExtension.GetItemPosition(sections, i, -startPosition, -itemHeight, -spacingBottom);
            item.transform.SetAnchoredPosition3D_Y(height);
        }
        float containerHeight = startPosition + itemHeight * sections.Count + (sections.Count - 1) * spacingBottom;
        group.transform.SetHeight(containerHeight);
        // Fireworks wait until the entry animation callback, so they start after the items have
        // appeared.
        StartCoroutine(PlayItemAnimation(false, () =>
        {
            StartCoroutine(PlayFire());
        }));
    }
    /// <summary>
    /// Re-applies lock, mask and sprite to already built items, matched to sections by index;
    /// unlike initUI it also hides lock and mask for unlocked sections and restores the lock sprite
    /// when no temporary unlock exists.
    /// </summary>
    private void refreshUI()
    {
        List<ResponseSection> sections = LevelManager.getSectionList();
        for (int i = 0; i < sections.Count; i++)
        {
            var section = sections[i];
            if (i < caches.Count)
            {
                var item = caches[i];
                if (IsTempGameUnlock)
                {
                    item.transform.Find("mask").gameObject.SetActive(false);
                    item.transform.Find("lock").gameObject.SetActive(false);
                }
                else
                {
                    if (section.NeedUnlock && MonoSingleton<GameLockData>.Instance.IsLock(LevelManager.gameType, section.Id, false))
                    {
                        var lockO = item.transform.Find("lock").gameObject;
                        lockO.SetActive(true);
                        if (GameData.GetTempSectionUnlockData().IsUnlock(section.Id + string.Empty))
                        {
                            lockO.GetComponent<Image>().sprite = unlockImage;
                            item.transform.Find("mask").gameObject.SetActive(false);
                        }
                        else
                        {
                            lockO.GetComponent<Image>().sprite = lockImage;
                            item.transform.Find("mask").gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        item.transform.Find("mask").gameObject.SetActive(false);
                        item.transform.Find("lock").gameObject.SetActive(false);
                    }
                }

            }
        }
    }

    /// <summary>
    /// Two particle bursts 0.3 s apart, each with a firework sound, then the badge animation on the
    /// item named after the new section's Id.
    /// </summary>
    private IEnumerator PlayFire()
    {
        if (mContext.newAchSectionId != -1)
        {
            p1.gameObject.SetActive(true);
            p1.Play();
            AudioManager.PlayOneShot(eAudioId.firework);
            yield return new WaitForSeconds(0.3f);
            p2.gameObject.SetActive(true);
            p2.Play();
            AudioManager.PlayOneShot(eAudioId.firework);
            yield return new WaitForSeconds(0.3f);
            var star = caches.Find(s => s.name == mContext.newAchSectionId.ToString());
            if (star != null)
            {
                var anim = star.transform.Find("imgBadge").GetComponent<Animator>();
                anim.Play("AchStar", -1, 0);
            }
        }
    }

    /// <summary>
    /// Handles a tap on a section; it re-reads the temporary game unlock instead of using the
    /// cached field.
    /// </summary>
    void onItemClick(int index, ResponseSection section)
    {
        int sectionId = section.Id;
        bool IsTempGameUnlock = GameData.GetTempGameUnlockData().IsUnlock(LevelManager.gameType.ToString());
        // Under the temporary game unlock, any section but the first opens the game unlock prompt
        // instead.
        if (IsTempGameUnlock && index != 0)
        {
            Singleton<ContextManager>.Instance.Push(new UnLockGameContext(true));
            return;
        }
        // A section that still needs unlocking and has no temporary unlock opens the section
        // unlock prompt and does not change the current section.
        if (LevelManager.getSectionList()[index].NeedUnlock && MonoSingleton<GameLockData>.Instance.IsLock(LevelManager.gameType, sectionId, false) && !GameData.GetTempSectionUnlockData().IsUnlock(sectionId + string.Empty))
        {
            Singleton<ContextManager>.Instance.Push(new UnLockSectionContext(sectionId, false));
            return;
        }
        // Listeners are removed before the exit animation, so further taps during it do nothing.
        caches.ForEach((g) =>
        {
            g.GetComponent<Button>().onClick.RemoveAllListeners();
        });
        LevelManager.currentSection = sectionId;
        StartCoroutine(PlayItemAnimation(true, delegate ()
        {
            Singleton<ContextManager>.Instance.Pop(UIType.SectionSelectView);
            int levelNumber = LevelManager.getProgress(LevelManager.currentSection);
            // A finished section opens the level list; otherwise the next level is played
            // directly, e.g. progress 5 of 10 starts level 5.
            if (levelNumber >= section.Count)
            {
                Singleton<ContextManager>.Instance.Push(new LevelSelectContext());
            }
            else
            {
                LevelManager.playGame(LevelManager.gameType, LevelManager.currentSection, levelNumber);
            }
        }));
    }
    /// <summary>
    /// Shows an ad, plays the view and item exit animations, and after the view's "OnExit" state
    /// length pops this view and returns to home.
    /// </summary>
    public void OnBackClicked()
    {
        AdsManager.CreateAd(AdPosition.BackToLobby);
        PlayAnimation("OnExit");
        StartCoroutine(PlayItemAnimation(true));
        Timer.Register(GetAnimationStateLenght("OnExit"), () =>
        {
            Singleton<ContextManager>.Instance.Pop(UIType.SectionSelectView);
            Singleton<ContextManager>.Instance.Push(new HomeContext());
        });
    }

    /// <summary>
    /// Item i waits i × interval after the previous one, so with 0.01 s four items start after 0,
    /// 0.01, 0.03 and 0.06 s; totalTime sums these waits and the callback fires once the view
    /// animation length minus that sum has passed.
    /// </summary>
    private IEnumerator PlayItemAnimation(bool isExit = false, Action callback = null)
    {
        string animationName = isExit ? "OnExit" : "OnEnter";
        float lastWaitTime = 0;
        float totalTime = 0;
        // On entry with a new achievement, scrolls so that section is visible: index 1 of 4 gives
        // 1 − 1/4 = 0.75, and the last section scrolls to the bottom (0).
        if (!isExit && mContext.newAchSectionId != -1)
        {
            var sections = LevelManager.getSectionList();
            var indx = sections.FindIndex(s => s.Id == mContext.newAchSectionId);
            var normalized = indx + 1 == sections.Count ? 0 : 1 - (float)indx / sections.Count;
            scrollRect.verticalNormalizedPosition = normalized;
        }
        for (int i = 0; i < caches.Count; i++)
        {
            GameObject item = caches[i];
            lastWaitTime = i * itemAnimationIntervalTime;
            totalTime += lastWaitTime;
            yield return new WaitForSeconds(lastWaitTime);
            item.SetActive(true);
            item.GetComponent<Animator>().Play(animationName, -1, 0);
        }
        if (callback != null)
        {
            yield return new WaitForSeconds(GetAnimationStateLenght(animationName) - totalTime);
            callback();
        }
    }

    /// <summary>
    /// Destroys every cached item and empties the list, which lets the next OnEnter build the items
    /// again.
    /// </summary>
    private void Clear()
    {
        foreach (var item in caches)
        {
            GameObject.Destroy(item);
        }
        caches.Clear();
    }

    private void OnUnLockSection(HUIEvent hUIEvent)
    {
        IsTempGameUnlock = false;
        refreshUI();
    }
}
