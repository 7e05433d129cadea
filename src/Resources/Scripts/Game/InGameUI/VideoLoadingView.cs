/*
 * Loading overlay shown while a video is prepared. It spins its image until closed, and its
 * context carries the callback that runs on close.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class VideoLoadingContext : Hawk.BaseContext
{
    public Action onVideClosed;
    public VideoLoadingContext(Action onVideClosed) : base(Hawk.UIType.VideoLoadingView)
	{
        this.onVideClosed += onVideClosed;
    }
}

public class VideoLoadingView : Hawk.BaseView
{
	[SerializeField]
    public Image loadingImage;
	VideoLoadingContext mContext;
	public static int LOADING_TIMEOUT = 10;
	public VideoLoadingView()
	{
	}

	public override void OnEnter(Hawk.BaseContext context)
	{
		mContext = (VideoLoadingContext)context;
		base.OnEnter(context);
		initUI();
	}

	public override void OnExit(Hawk.BaseContext context)
	{
		base.OnExit(context);
        UnityEngine.Object.Destroy(gameObject);
	}

	private void initUI()
	{
        // One full turn every 2 s at constant speed, looping forever (-1) by restarting.
        loadingImage.transform.DORotate(new Vector3(0f, 0f, 360f), 2.0f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
	}

    public void OnClose()
    {
        // With no callback the click does nothing and the view stays open. Otherwise the view is
        // popped before the callback runs.
        if (mContext.onVideClosed != null)
        {
            Hawk.Singleton<Hawk.ContextManager>.Instance.Pop(Hawk.UIType.VideoLoadingView);
            mContext.onVideClosed();
        }
    }
}
