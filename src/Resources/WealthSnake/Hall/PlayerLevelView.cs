/*
 * Popup showing the player's level from GameData. It is activated before the enter animation and
 * is deactivated only once the exit animation ends, so it stays visible while animating out.
 */
using DG.Tweening;
using Hawk;
using UnityEngine;
using UnityEngine.UI;

public class PlayerLevelContext : BaseContext {
    public PlayerLevelContext() : base(UIType.PlayerLevelView) {
    }
}

public class PlayerLevelView : AnimateView {
    [SerializeField] private Text playerLevel;

    private void InitUi() {
        this.playerLevel.text = GameData.GetPlayerData().Level.ToString();
    }

    public override void OnEnter(BaseContext context) {
        SetActive(true);
        base.OnEnter(context);
        InitUi();
    }

    public override void OnExit(BaseContext context) {
        base.OnExit(context);
    }

    protected override void OnExitAnimateEnd(BaseContext context) {
        SetActive(false);
    }
}
