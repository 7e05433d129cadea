/*
 * Shows that a new game is unlocked and lets the player start it. Building the context sets the
 * global LevelManager.gameType from the game name. The view then fills in the name and icon, plays
 * the unlock sound and raises a refresh event for that game. Play routes the player the same way
 * the locked-game popup does, but creates no ad. Close logs analytics and may show the next queued
 * unlock dialog.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UnLockNewGameContext : Hawk.BaseContext
{
    public string GameName;
    public UnLockNewGameContext(string gameName) :base(Hawk.UIType.UnLockNewGameView)
    {
        GameName = gameName;
        // Building the context changes the globally selected game, before the view has even
        // opened.
        LevelManager.gameType = gameName.ToEnum<GameType>();
    }

}


public class UnLockNewGameView : Hawk.AnimateView
{
    UnLockNewGameContext unLockNewGameContext;
    [SerializeField]
    Text txtGameName;
    [SerializeField]
    StatuImage StatuImage;
	
	public override void OnEnter(Hawk.BaseContext context)
	{
        unLockNewGameContext = (UnLockNewGameContext)context;
        SetActive(true);

        base.OnEnter(context);
		InitUI();
        // Listeners get the game name as a string, after the UI has been filled in.
        Hawk.Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.UI_Refresh_UnLockGame, new stUIEventParams() { str_gameType = unLockNewGameContext.GameName });

        StartCoroutine(checkVideoReady());
	}

    System.Collections.IEnumerator checkVideoReady()
    {
        yield return new WaitForSeconds(1);
    }

    public override void OnExit(Hawk.BaseContext context)
    {
        base.OnExit(context);
    }
	protected override void OnExitAnimateEnd(Hawk.BaseContext context)
	{
		SetActive(false);
	}
	public void InitUI()
	{
        GameType gameType = unLockNewGameContext.GameName.ToGameType();
        var info = Hawk.GameConfig.GetGameInfo(gameType);
        // With no game info, the name and icon stay as they are, but the unlock sound still plays.
        if (info != null)
        {
            txtGameName.text = Hawk.GameConfig.GetLocalDisplayName(gameType);
            this.StatuImage.SetSprite(LocalGlobalSetting.UIGameInfo.TryGet(gameType).IcoName);
        }

        AudioManager.PlayOneShot(eAudioId.unlock);
    }

    public void OnBtnPlayGameClicked()
    {
        PbAnalytics.LogAppEvent(enFirebase.POPUP_unlock, new Dictionary<string, object>() {
            { "click" , "play" },
        });
        nextToAction();
    }

    void nextToAction()
    {
        string gameTypeStr = LevelManager.gameType.ToString();
        // Gives a trial unlock only when the game is not owned, then routes by scene and by
        // completed level count.
        if (!GameData.GetGameUnLockData().IsUnlock(gameTypeStr))
        {
            GameData.GetTempGameUnlockData().DoUnlockGame(gameTypeStr, enUnlockGameType.trial, true);
        }
        if (HawkSceneManager.IsGame())
        {
            UIPopSelf();
        }
        else if (GameData.GetAllCompletedLevelsCount(LevelManager.gameType) > 0)
        {
            Hawk.Singleton<Hawk.ContextManager>.Instance.PopAll();
            Timer.Register(0.45f, () =>
            {
                Hawk.Singleton<Hawk.ContextManager>.Instance.Push(new SectionSelectContext());
            });
        }
        else
        {
            LevelManager.playNewbieLevel(LevelManager.gameType);
        }
    }

    public void OnBtnCloseClicked()
	{
        PbAnalytics.LogAppEvent(enFirebase.POPUP_unlock, "click", "close");
        UIPopSelf(Hawk.UIType.UnLockNewGameView);

        // Once this popup closes, another waiting unlock-game popup, if one is queued, is shown
        // through the dialog logic.
        if (UIQueueTempData.HasWaitShowUnlockGame())
        {
            MonoSingleton<DialogLogic>.Instance.DisplayDialog();
        }
	}

}
