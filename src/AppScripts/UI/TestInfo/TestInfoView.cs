/*
 * Debug panel that shows the level and server config versions, prefixed L- and D-, and a toggle
 * bound to the global log switch. OnEnter activates the object and fills the texts;
 * OnExitAnimateEnd hides it after the exit animation.
 */
using UnityEngine;
using Hawk;
using UnityEngine.UI;

public class TestInfoView : AnimateView
{

    [SerializeField] private Text levelVersion;

    [SerializeField] private Text dataVersion;

    [SerializeField] private Toggle log;
    private void InitUi()
    {
        levelVersion.text =  "L-"+ ConfigVersion.GetConfigVersion().GameConfigVersion ;
        dataVersion.text = "D-"+ ConfigVersion.GetConfigVersion().ServerConfigVersion;
        log.isOn = LogUtil.isLogOn;
    }
    public override void OnEnter(BaseContext context)
    {
        SetActive(true);
        base.OnEnter(context);
        InitUi();
    }

    public override void OnExit(BaseContext context)
    {
        base.OnExit(context);
    }

    protected override void OnExitAnimateEnd(BaseContext context)
    {
        SetActive(false);
    }

    public void onToggleChanged()
    {
        // Copies the toggle into the static switch, so logging changes app-wide right away.
        LogUtil.isLogOn = log.isOn;
    }
}
