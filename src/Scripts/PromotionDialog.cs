/*
 * A promotion popup: show fills in the image and target URL, activates the dialog, fires OnShow
 * and posts a show event. Clicking posts a click event, opens the URL and closes; dismissing posts
 * a close event and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class PromotionDialog : MonoBehaviour
{
    public Image image;
    /// <summary>
    /// Set by show and opened by onClick.
    /// </summary>
    string gameUrl;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public Action OnShow;
    public Action OnHide;
    public void show(string url, Sprite sprite)
    {
        image.sprite = sprite;
        gameUrl = url;
        gameObject.SetActive(true);
        if (OnShow != null) OnShow();
        // Milliseconds since the Unix epoch in UTC, as a decimal string, stored before the show
        // event is posted.
        PromotionUtil.instance.timeStamp = System.Convert.ToInt64((System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds).ToString();
        PromotionPost.postPromotionLogData(PromotionPost.EVENT_TYPE_SHOW);
    }

    public void onClick()
    {
        PromotionPost.postPromotionLogData(PromotionPost.EVENT_TYPE_CLICK);
        Application.OpenURL(gameUrl);
        close();
    }

    public void onCloseClick()
    {
        PromotionPost.postPromotionLogData(PromotionPost.EVENT_TYPE_CLOSE);
        close();
    }

    public void close()
    {
        if (OnHide != null) OnHide();
        // OnHide runs first, then the whole dialog object is destroyed rather than hidden.
        Destroy(gameObject);
    }
}
