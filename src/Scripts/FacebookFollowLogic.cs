/*
 * Shows the Facebook follow screen after more than 90 completed levels while a game scene runs;
 * Show sets the stored flag before pushing the screen, so NeedShow returns false from then on.
 */
using Hawk;
using UnityEngine;

public class FacebookFollowLogic : BaseMonoSingleton<FacebookFollowLogic>, IDiaplayDialog
{
    public static string KEY_FACEBOOK_FOLLOW_SHOWN = "KEY_FACEBOOK_FOLLOW_SHOWN";

    public bool NeedShow()
    {
        //已完成关卡数
        var levelCount = GameData.GelAllCompletedLevels();
        var isShown = HPrefs.GetValue<bool>(KEY_FACEBOOK_FOLLOW_SHOWN);
        if (levelCount > 90 && !isShown && HawkSceneManager.IsGame())
        {
            return true;
        }
        return false;
    }

    public bool Show()
    {
        HPrefs.SetValue<bool>(KEY_FACEBOOK_FOLLOW_SHOWN, true);
        Singleton<ContextManager>.Instance.Push(new FaceboolFollowContext());
        return true;
    }
}
