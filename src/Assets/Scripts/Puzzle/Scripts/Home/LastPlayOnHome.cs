/*
 * Home-screen banner offering to resume the last played game, shown at most once per component
 * instance. InitLastPlay checks the saved last-play data against the given game list and, if every
 * check passes, fills in the icon and a "game section-level" label. It then activates the banner
 * and starts an 11-second countdown that ends by playing the exit animation and deactivating the
 * object one second later. Any failed check leaves the object inactive.
 */
using System.Collections;
using System.Collections.Generic;
using Hawk;
using UnityEngine;
using UnityEngine.UI;

public class LastPlayOnHome : MonoBehaviour
{
    /// <summary>
    /// Set on the first call even when a later check fails, so every later call returns false.
    /// </summary>
    private bool lastPlayPanelShown = false;

    public Image imageGame;
    public Text textLastLevel;
    public Text textCountdown;
    private int countDown = 0;

    //动画组件
    private Animator animator;
    /// <summary>
    /// Hashed once so Animator.Play can take the ints.
    /// </summary>
    private int ID_ENTER_ANIM = Animator.StringToHash("LastPlayEnter");
    private int ID_EXIT_ANIM = Animator.StringToHash("LastPlayExit");

    public void InitLastPlay(List<ResponseGameInfo> gameInfos)
    {
        bool active = InitLastPlayView(gameInfos);
        gameObject.SetActive(active);
        if(active) {
            StartCoroutine(StartCountdown());
        }
    }

    private bool InitLastPlayView(List<ResponseGameInfo> gameInfos) {
        if(lastPlayPanelShown) {
            return false;
        }
        lastPlayPanelShown = true;

        //最后玩过的玩法
        GameType gameType = GameData.GetLastPlayGame();
        if(gameType == GameType.UNKNOW) {
            return false;
        }

        //真正最后玩过的游戏玩法
        GameType lastGameTypeReal = GameData.GetLastRealPlayGame();
        // Shown only when the last-play record matches the game that was really played last.
        if(gameType != lastGameTypeReal) {
            return false;
        }

        ResponseGameInfo gameInfo = gameInfos.Find(
            game => game.EGameType == gameType
        );
        if(gameInfo == null) {
            LogUtil.LogError(string.Format("Last played game:{0} do not exist.", gameType));
            return false;
        }

        int sectionId = GameData.GetLastPlaySection(gameType);
        // A negative id means nothing was saved; this is logged as a plain log, not an error.
        if(sectionId < 0) {
            LogUtil.Log(string.Format("Last played sectionId in game:{0} do not exist.", gameType));

            return false;
        }
        ResponseSection section = gameInfo.GetSection(sectionId);
        if(section == null) {
            LogUtil.LogError(string.Format("Last played section in game:{0} do not exist.", gameType));

            return false;
        }

        int levelId = GameData.GetLastPlayLevel(gameType);
        if(levelId < 0) {
            LogUtil.Log(string.Format("Last played level in game:{0} do not exist.", gameType));
            return false;
        }

        // The level is shown 1-based, e.g. levelId 4 in section "3" reads "Name 3-5".
        textLastLevel.text = GameConfig.GetGameInfo(gameType).GetName() +
            " " + section.Name + "-" + (levelId + 1);
        imageGame.sprite = Singleton<GlobalGameController>.Instance.GetGameIcon(gameType);

        return true;
    }

    void Close() {
        this.gameObject.SetActive(false);
    }

    IEnumerator StartCountdown() {
        // The label counts 11s down to 1s, one second each, before the exit animation plays.
        countDown = 11;
        while (countDown > 0)
        {
            textCountdown.text = countDown + "s";
            countDown--;
            yield return new WaitForSeconds(1f);
        }
        PlayExitAnim();
    }

    /// <summary>
    /// 播放动画
    /// </summary>
    /// <param name="id"></param>
    void PlayAnimation(int id)
    {
        // Playing an animation is skipped while the object is inactive in the hierarchy.
        if (!gameObject.activeInHierarchy)
        {
            //未激活的窗口不播放动画
            return;
        }
        if (animator == null)
            animator = this.GetComponent<Animator>();

        if (animator == null)
        {
            LogUtil.LogWarning("No Animator found");
            return;
        }
        //播放动画
        animator.Play(id);
    }

    /// <summary>
    /// 播放进入动画
    /// </summary>
    public void PlayEnterAnim()
    {
        PlayAnimation(ID_ENTER_ANIM);
    }

    /// <summary>
    /// 播放退出动画
    /// </summary>
    public void PlayExitAnim()
    {
        PlayAnimation(ID_EXIT_ANIM);
        // Close is invoked by its name as a string, so renaming the method breaks the hide.
        Invoke("Close", 1f);
    }

}
