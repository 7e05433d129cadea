/*
 * Top bar showing the player's level as "LV.n" and the coin count from GameData. PlayEnter
 * refreshes both texts before restarting OnEnter; PlayExit only restarts OnExit, and Refresh can
 * be called alone to update the values.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 首页顶部的玩家信息栏: 等级与金币, 进场/出场动画
/// </summary>
public class PlayerInfoUI : MonoBehaviour
{
    [SerializeField]
    private Text txtLevel;
    [SerializeField]
    private Text txtCoin;
    [SerializeField]
    private Animator animator;

    public void PlayEnter()
    {
        Refresh();
        animator.Play("OnEnter", -1, 0);
    }

    public void PlayExit()
    {
        animator.Play("OnExit", -1, 0);
    }

    public void Refresh()
    {
        PlayerData playerData = GameData.GetPlayerData();
        txtLevel.text = string.Format("LV.{0}", playerData.Level);
        txtCoin.text = playerData.Coin.ToString();
    }
}
