/*
 * Plays a one-shot reward animation in its own view. MissionPropAnimContext carries the sprite to
 * show and a completion callback. MissionPropAnimView reads both in OnEnter and starts a DOTween
 * sequence. When the sequence ends, the view restores the image and text, runs the callback and
 * pops itself, and OnExit then destroys the view object.
 */
using UnityEngine;
using DG.Tweening;
using Hawk;

public class MissionPropAnimContext: BaseContext
{
    public Sprite sprite;
    /// <summary>
    /// It is invoked without a null check when the animation ends, so callers must pass a non-null
    /// action.
    /// </summary>
    public System.Action onComplete;
    public MissionPropAnimContext(Sprite sprite, System.Action onComplete) : base(UIType.MissionPropAnimView)
    {
        this.sprite = sprite;
        this.onComplete = onComplete;
    }
}

public class MissionPropAnimView : BaseView
{
    public GameObject panelOneSprite;

    public StatuImage oneSprite;
    
    public GameObject oneSpriteStartPos;
    
    public GameObject oneSpriteEndPos;

    public UnityEngine.UI.Text oneSpriteDes;

    public UnityEngine.UI.Image oneSpriteImage;

    private MissionPropAnimContext missionPropAnimContext;

    public override void OnEnter(BaseContext context)
    {
        base.OnEnter(context);
        this.missionPropAnimContext = (MissionPropAnimContext)context;
        init();
    }

    public override void OnExit(BaseContext context)
    {
        base.OnExit(context);
        Destroy(gameObject);
    }

    public void init()
    {
        doOneSpriteAnim(missionPropAnimContext.sprite, missionPropAnimContext.onComplete);
    }

    /// <summary>
    /// The timeline lasts 2.5 s in all: a 0.25 s hop of the image in place, a 2 s hold, then a 0.25
    /// s fade while the image and text move to oneSpriteEndPos. The inserts at 2.25 s run alongside
    /// that fade, and the text grows from zero scale during the first 0.25 s.
    /// </summary>
    protected void doOneSpriteAnim(Sprite sprite, System.Action onComplete)
    {
        panelOneSprite.SetActive(true);
        float performTime1 = 0.25f;
        float performTime2 = 2f;
        float performTime3 = 0.25f;
        // The original positions and colors are captured so that OnComplete can undo the moves and
        // fades.
        var imageOldPos = oneSpriteImage.transform.position;
        var desOldPos = oneSpriteDes.transform.position;
        var imageOldColor = oneSpriteImage.color;
        var desOldColor = oneSpriteDes.color;
        Sequence sequence = DOTween.Sequence();
        sequence.Append(oneSpriteImage.transform.DOJump(imageOldPos, 1f, 1, performTime1))
            .AppendInterval(performTime2)
            .Append(oneSpriteImage.DOFade(0f, performTime3))
            .Insert(performTime1 + performTime2, oneSpriteImage.transform.DOMoveY(oneSpriteEndPos.transform.position.y, performTime3))

            .Insert(0f, oneSpriteDes.transform.DOScale(Vector3.one, performTime1))
            .Insert(performTime1 + performTime2, oneSpriteDes.transform.DOMoveY(oneSpriteEndPos.transform.position.y - (imageOldPos.y - desOldPos.y), performTime3))

            .Insert(performTime1 + performTime2, oneSpriteDes.DOFade(0f, performTime3))
            .OnStart(() =>
            {
                // These are set in OnStart so the sprite, native size and zero text scale apply
                // when the sequence begins, before the scale tween grows the text.
                oneSpriteImage.enabled = true;
                oneSpriteImage.sprite = sprite;
                oneSpriteImage.SetNativeSize();
                oneSpriteDes.transform.localScale = Vector3.zero;
                AudioManager.PlayOneShot(eAudioId.get_tool_reward);
            })
            .OnComplete(() =>
            {
                oneSpriteImage.transform.position = imageOldPos;
                oneSpriteDes.transform.position = desOldPos;
                oneSpriteImage.color = imageOldColor;
                oneSpriteDes.color = desOldColor;
                oneSpriteDes.transform.localScale = Vector3.zero;
                panelOneSprite.SetActive(false);
                // The callback runs before the pop, while this view still exists.
                onComplete();
                Hawk.Singleton<Hawk.ContextManager>.Instance.Pop(UIType.MissionPropAnimView);
            });
    }
}
