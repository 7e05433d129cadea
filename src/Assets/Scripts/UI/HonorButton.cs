/*
 * Shows the player's honor icon and uses an Animator to drive a new-feature hint and an
 * honor-change animation. On enable, it resets the visuals and plays the hint until the button has
 * been clicked once, which is stored under KEY_HONOR_CLICKED. The game view shows the last seen
 * honor; elsewhere the current honor is shown and recorded as last seen.
 * showHonorChangedAnimIfNeed plays the change clip when the two differ. animOnHonorChange then
 * swaps in the new icon and records it, and animOnHonorChangeFinish resets the visuals.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HonorButton : MonoBehaviour
{
    public Sprite[] honorIcons;

    public Image knifeLight;
    public Image lightBg;
    public Image honor;
    public GameObject honorBtn;
    public GameObject honorChangeParticle;
    private Sequence newFeatureSequence;
    public Animator honorChangedAnimator;
    public bool isGameView;

    void Awake()
    {
    }

    void OnDestroy()
    {
    }

    void Start()
    {
    }

    void Update()
    {
    }

    void OnEnable()
    {
        init();
    }

    void OnDisable()
    {
        resetUI(true);
    }

    /// <summary>
    /// Passing false leaves the change particle's active state as it is.
    /// </summary>
    private void resetUI(bool resetParticle)
    {
        lightBg.enabled = false;
        lightBg.transform.localScale = Vector3.one;
        honorBtn.transform.localScale = Vector3.one;
        honorBtn.transform.rotation = Quaternion.identity;
        knifeLight.enabled = false;

        if (resetParticle)
        {
            honorChangeParticle.SetActive(false);
        }
    }

    private void init()
    {
        resetUI(true);
        if (!HPrefs.GetValue<bool>("KEY_HONOR_CLICKED", false))
        {
            showNewFeatureAnim();
        }
        else
        {
            killNewFeatureAnim();
        }
        
		if (isGameView) {
			int lastHonor = HonorManager.getLastHonor ();
			// honorIcons is indexed directly by the honor value, so it needs one sprite for each
			// honor index.
			honor.sprite = honorIcons [lastHonor];
		} else {
			int honorIndex = HonorManager.getCurrentHonor ();
			honor.sprite = honorIcons [honorIndex];
			// Outside the game view, the current honor is marked as seen here, so later change
			// checks compare against it.
			HonorManager.setLastHonor (honorIndex);
		}
    }

    public void showHonorChangedAnimIfNeed()
    {
		int lastHonor = HonorManager.getLastHonor();
		int currentHonor = HonorManager.getCurrentHonor();
		honor.sprite = honorIcons[lastHonor];
        if (lastHonor != currentHonor)
        {
            honorChangeParticle.SetActive(true);
            // The change clip starts one second after the particle is shown, and errors from Play
            // are swallowed.
            Timer.Register(1F, () =>
            {
                try
                {
                    honorChangedAnimator.Play("honorChange");
                }
                catch (System.Exception)
                {
                }
            });
        } 
    }

    public void animOnHonorChange()
    {
        try
        {
            int currentHonor = HonorManager.getCurrentHonor();
            // Recording the new honor as last seen means a later showHonorChangedAnimIfNeed finds
            // no change and does not replay the clip.
            HonorManager.setLastHonor(currentHonor);

            honor.sprite = honorIcons[currentHonor];
            AudioManager.PlayOneShot(eAudioId.honor_up);
        }
        catch (System.Exception)
        {
        }
    }

    public void animOnHonorChangeFinish()
    {
        try
        {
            resetUI(false);
        }
        catch (System.Exception)
        {
        }
    }

    private void showNewFeatureAnim()
    {
        honorChangedAnimator.Play("newFeature");
    }

    public void updateUI(HUIEvent huiEvent)
    {
        init();
    }

    public void onHonorClicked()
    {
        PbAnalytics.LogAppEvent(enFirebase.honor_click, "from", isGameView ? "gamepage" : "homepage");
        // Once this is set, later enables stop the new-feature hint instead of playing it.
        HPrefs.SetValue<bool>("KEY_HONOR_CLICKED", true);
        killNewFeatureAnim();
        Hawk.Singleton<Hawk.ContextManager>.Instance.Push(new HonorContext());

    }

    private void killNewFeatureAnim()
    {
        // Switching the Animator to its "New State" state is what stops the hint.
        honorChangedAnimator.Play("New State");
    }
}
