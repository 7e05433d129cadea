/*
 * Drives the attention animations on the mission entry button. While TaskManager reports a new
 * reward, a coin badge shows and two endlessly looping DOTween sequences spin and pulse the light
 * background and shake the button. While the KEY_MISSION_CLICKED preference is unset, a light
 * sweep loops over the knife image. init decides both states on Start and again on every
 * TASK_NEW_REWARD event. A click logs an analytics event, sets the preference, stops the sweep and
 * pushes the mission screen.
 */
using Hawk;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MissionButton : MonoBehaviour
{
    public Image knifeLight;
	public Image lightBg;
    public Image coin;
    public GameObject missionBtn;

	DG.Tweening.Sequence lightSequence;
	DG.Tweening.Sequence btnSequence;
	DG.Tweening.Sequence newFeatureSequence;

    // Use this for initialization
    void Awake () 
	{
		// The listener added here is removed in OnDestroy using the same method, so a destroyed
		// button stops receiving reward events.
		Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.TASK_NEW_REWARD, updateUI);
		
	}

	void OnDestroy()
	{
		Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.TASK_NEW_REWARD, updateUI);
	}
    void Start()
    {
        init();
    }

    // Update is called once per frame
    void Update () 
	{

    }

	void init()
	{
		if (MonoSingleton<TaskManager>.GetInstance().hasNewReward())
		{
			showNewRewardAnim();
		}
		else
		{
            killBtnAnim();
		}


		if(!HPrefs.GetValue<bool>("KEY_MISSION_CLICKED", false))
		{
            showNewFeatureAnim();
		}
		else
		{
            killNewFeatureAnim();
        }
	}

	void showNewRewardAnim()
	{
		// Repeated reward events while the light is playing return early, so neither sequence is
		// started a second time.
		if(lightSequence != null && lightSequence.IsPlaying())
			return;
        // Time unit in seconds; 160 units is 6.4 s for the 90-degree turn.
        float progressUnit = 0.04f;
        coin.gameObject.SetActive(true);
		lightSequence = DG.Tweening.DOTween.Sequence();
		// One 6.4 s cycle: the background turns 90 degrees, at 1.2 s it snaps to scale 1 and
		// shrinks to 0.8 over 1.6 s, and at 3.2 s it grows back to 1 over 1.6 s. With -1 loops the
		// sequence never completes by itself, so killBtnAnim disables lightBg directly.
		lightSequence
			.Append(lightBg.transform.DOBlendableRotateBy(new Vector3(0, 0, 90), 160*progressUnit).SetEase(DG.Tweening.Ease.Linear))
			.Insert(30*progressUnit, lightBg.transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 40 * progressUnit).OnStart(()=> 
			{
				lightBg.transform.localScale = Vector3.one;
			}))
            .Insert(80 * progressUnit, lightBg.transform.DOScale(new Vector3(1f, 1f, 1f), 40 * progressUnit).SetEase(DG.Tweening.Ease.Linear))
            .SetLoops(-1, DG.Tweening.LoopType.Restart)
		    .OnStart(() => 
            {
                lightBg.enabled = true;
		    })
		    .OnComplete(() => 
            {
                lightBg.enabled = false;
            }
            );



        // One 1.8 s cycle: squash to 0.8, then 1.2, then 1 (0.24 s). A tilt to 15 degrees is
        // inserted at 0.32 s and ends at 0.4 s. The appends start after it: -10, 5 and 0 degrees,
        // ending at 0.8 s, followed by a 1 s pause.
        btnSequence = DG.Tweening.DOTween.Sequence();
        btnSequence
			.Append(missionBtn.transform.DOScale(new Vector3(0.8f,0.8f, 0.8f), 2 * progressUnit))
			.Append(missionBtn.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 2 * progressUnit))
			.Append(missionBtn.transform.DOScale(new Vector3(1f, 1f, 1f), 2 * progressUnit))
            .Insert(8 * progressUnit, missionBtn.transform.DORotate(new Vector3(0, 0, 15), 2 * progressUnit))
            .Append(missionBtn.transform.DORotate(new Vector3(0, 0, -10), 4 * progressUnit))
			.Append(missionBtn.transform.DORotate(new Vector3(0, 0, 5), 4 * progressUnit))
            .Append(missionBtn.transform.DORotate(new Vector3(0, 0, 0), 2 * progressUnit))
            .AppendInterval(25 * progressUnit)
			.SetLoops(-1,DG.Tweening.LoopType.Restart)
		    .OnStart(() => 
			{

            })
		    .OnComplete(() =>
            {

            });
    }


    void showNewFeatureAnim()
    {
        if (newFeatureSequence != null && newFeatureSequence.IsPlaying())
            return;
        float progressUnit = 0.04f;
        newFeatureSequence = DG.Tweening.DOTween.Sequence();
        // Each cycle places the knife light at x = -99, slides it to 87 in 0.2 s, then waits 1 s.
        newFeatureSequence
            .Append(knifeLight.transform.DOLocalMoveX(87, 5 * progressUnit).OnStart(() =>
             {
                 knifeLight.transform.localPosition = new Vector3(-99, 0,0);
             }))
            .AppendInterval(25 * progressUnit)
            .SetLoops(-1, DG.Tweening.LoopType.Restart)
            .OnStart(() =>
            {
                knifeLight.enabled = true;
            })
            .OnComplete(() =>
            {
                knifeLight.enabled = false;
            });
    }

    public void updateUI(HUIEvent huiEvent)
    {
        init();
    }

    public void onMissionClicked()
	{
		Dictionary<string, object> logParam = new Dictionary<string, object>();
		// Records where the click came from and whether a reward was waiting at that moment.
		logParam.Add("from", HawkSceneManager.IsHome()?"home" :"gameplay");
		logParam.Add("state", MonoSingleton<TaskManager>.GetInstance().hasNewReward() ? "hascollect":"nocollect");
		PbAnalytics.LogAppEvent(enFirebase.mission_click, logParam);

		// Storing the flag keeps later init calls from restarting the sweep.
		HPrefs.SetValue<bool>("KEY_MISSION_CLICKED", true);
        killNewFeatureAnim();
        Singleton<ContextManager>.Instance.Push(new MissionContext());
	}

    void killBtnAnim()
    {
		if(lightSequence != null && btnSequence != null)
        {
            lightSequence.Kill();
            btnSequence.Kill();
        }
        // Killed tweens leave the transforms mid-animation, so the badge, light and button are
        // reset to their rest state here.
        coin.gameObject.SetActive(false);
        lightBg.enabled = false;
        lightBg.transform.localScale = Vector3.one;
        missionBtn.transform.localScale = Vector3.one;
        missionBtn.transform.rotation = Quaternion.identity;
    }

    void killNewFeatureAnim()
    {
        if (newFeatureSequence != null)
        {
            newFeatureSequence.Kill();
        }
        knifeLight.enabled = false;
    }
}
