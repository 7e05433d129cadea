/*
 * Defines a reward panel whose onBoxFly plays the level-up box sound, and LevelSettlementContext,
 * which carries the finished game type, section, level and whether a new level was completed to
 * the settlement view. The context also holds addedCoin and canClickVideo, which starts true.
 */
using Hawk;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine.SceneManagement;


public class LevelSettlementRewardPanel : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// 打开动画
    /// </summary>
    public void onBoxOpen()
    {

    }

    /// <summary>
    /// 准备飞行动画
    /// </summary>
    public void onBoxFly()
    {
        AudioManager.PlayOneShot(eAudioId.levelUp_box);
    }
}

public class LevelSettlementContext : BaseContext
{
    public int SectionId;
    public int LevelId;
    public bool CompletedNewLevel;
    public GameType GameType;

    //视频双倍奖励专用
    public int addedCoin;
    public bool canClickVideo = true;

    public LevelSettlementContext( GameType gameType, int sectionId, int levelId, bool completedNewLevel) : base(UIType.LevelSettleMentView)
    {
        this.GameType = gameType;
        this.SectionId = sectionId;
        this.LevelId = levelId;
        this.CompletedNewLevel = completedNewLevel;
    }
}
