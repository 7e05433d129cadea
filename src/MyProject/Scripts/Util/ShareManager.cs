/*
 * Builds share content, saves it as an image in persistent storage and hands it to
 * ShareUtil.ShareNative with a text and a link. ShareLevelSettleMent loads a prefab from Resources
 * once per singleton and instantiates it. It fills the prefab's texts, then starts a coroutine on
 * the singleton that renders the prefab's own camera, crops the centered image, writes a PNG and
 * destroys the instance. ShareImage instead captures the whole screen to a JPG at the end of a
 * frame. ShareResourceImage shares a bundled texture. Each of these three logs a share analytics
 * event, and every link comes from composeShareUrl, which encodes platform and share type.
 */
using Hawk;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;




public class ShareManager : BaseMonoSingleton<ShareManager>
{
    static readonly string shareLevelPrefabPath = "View/FacebookShareView";

    public enum shareFrom
    {
        Share = 1,
        AskFriend = 2,
        InviteFrends = 3
    }

    private const string SHARE_IMG_PATH = "share.png";

    private GameObject shareLevelGameObject;

    /// <summary>
    /// True once the prefab asset is cached, so InitializRes calls Resources.Load only while the
    /// reference is null.
    /// </summary>
    private bool isInitialized
    {
        get
        {
            return shareLevelGameObject != null;
        }
    }

    private void InitializRes()
    {
        if (!isInitialized)
        {
            shareLevelGameObject = Resources.Load<GameObject>(shareLevelPrefabPath);
        }
    }

    public static void ShareLevelSettleMent(bool levelUp)
    {
        // Must run before Instantiate below, which reads the cached prefab reference.
        MonoSingleton<ShareManager>.Instance.InitializRes();
        GameObject settlementGameObject = GameObject.Instantiate(MonoSingleton<ShareManager>.Instance.shareLevelGameObject) as GameObject;
        // If instantiation gives null, no capture starts, but the analytics event below is still
        // logged.
        if (settlementGameObject != null)
        {
            var transform = settlementGameObject.transform;
            // The prefab must contain children at these exact paths; a missing one makes Find
            // return null and the GetComponent call throw.
            var camera = transform.Find("Camera").GetComponent<Camera>();
            var canvasRect = transform.Find("Canvas").GetComponent<RectTransform>();
            var captureRect = transform.Find("Canvas/Image").GetComponent<RectTransform>();
            Text gameNameText = transform.Find("Canvas/Image/txtGameName").GetComponent<Text>();
            Text diffText = transform.Find("Canvas/Image/txtDiff").GetComponent<Text>();
            gameNameText.text = LevelManager.gameName;
            // Difficulty goes on the first line and a 1-based level on the second, so currentLevel
            // 0 shows "LV 1".
            diffText.text = $"{LevelManager.getCurrentSection().difficulty}\nLV {LevelManager.currentLevel + 1}";

            // The file name is fixed, so each level share overwrites the previous image.
            string path = Path.Combine(Application.persistentDataPath, "levelsettlement_share"+".png");
            // The coroutine runs on the ShareManager singleton, not on the new instance, so
            // destroying the instance at the end does not cut it short. Rect is a struct, so the
            // sizes are copied at this point.
            MonoSingleton<ShareManager>.Instance.StartCoroutine(CaptureAndShare(settlementGameObject, camera, canvasRect.rect, captureRect.rect,  path, GetShareText(enShareType.levelpass)));
        }

        Dictionary<string, object> eventDic = new Dictionary<string, object>();
        eventDic.Add("from", enShareType.levelpass.ToString());
		// The state value records whether this level pass came with a level-up.
		eventDic.Add("state", levelUp ? "lvup_levelpass" : "normal_levelpass");
		PbAnalytics.LogAppEvent(enFirebase.share, eventDic);
    }

    private static IEnumerator CaptureAndShare(GameObject gameObject, Camera camera, Rect canvasRect, Rect captureRect, string path, string shareText)
    {
        // Yielding a plain value waits one frame, so the new instance and its text changes have
        // been through a frame before the camera renders it.
        yield return 1;

        int canvasWidth = (int)canvasRect.width;
        int canvasHeight = (int)canvasRect.height;

        // The render target is the canvas size in whole pixels (the cast truncates) and has no
        // depth buffer, because depth is 0.
        RenderTexture renderTexture = new RenderTexture(canvasWidth, canvasHeight, 0);
        camera.targetTexture = renderTexture;
        // Render draws the prefab once into the texture; making it the active render texture is
        // what lets ReadPixels read from it.
        camera.Render();
        RenderTexture.active = renderTexture;

        int width = (int)captureRect.width;
        int height = (int)captureRect.height;

        Texture2D texture = new Texture2D(width, height);
        // The crop is centered in the canvas: a 1080x1920 canvas and an 800x600 image give startX
        // 140 and startY 660. The image rect must not be larger than the canvas, or the start
        // becomes negative.
        int startX = (canvasWidth - width) / 2;
        int startY = (canvasHeight - height) / 2;

        texture.ReadPixels(new Rect(startX, startY, width, height), 0, 0);

        texture.Apply();
        byte[] bytes = texture.EncodeToPNG();

        // The camera target and the active texture are cleared before the render texture is
        // destroyed, so neither still points at it.
        camera.targetTexture = null;
        RenderTexture.active = null;

        MonoBehaviour.Destroy(renderTexture);
        File.WriteAllBytes(path, bytes);
        // The link uses the levelpass type, the same type used for the text built in
        // ShareLevelSettleMent.
        ShareUtil.ShareNative(shareText, path, ShareManager.composeShareUrl(enShareType.levelpass));
        // The instance, including its camera, is destroyed only after the file is written and
        // handed to the native share.
        MonoBehaviour.Destroy(gameObject);
    }

    /// <summary>
    /// askfriend uses one localized message; levelpass, setting and any other value use a second
    /// one. Both append a newline and the link for the same share type.
    /// </summary>
    public static string GetShareText(enShareType enShareType)
    {
        switch (enShareType)
        {
            case enShareType.askfriend:
                {
                    return string.Format("{0}{1}{2}", MultiUtils.GetString("str_Only10people"), Environment.NewLine, ShareManager.composeShareUrl(enShareType));
                }
            case enShareType.levelpass:
            case enShareType.setting:
            default:
                {
                    return string.Format("{0}{1}{2}", MultiUtils.GetString("str_Ihavesolveda"), Environment.NewLine, ShareManager.composeShareUrl(enShareType));
                }
        }

    }

    /// <summary>
    /// The share type only feeds the analytics event; the coroutine builds its link with askfriend.
    /// </summary>
    public static void ShareImage(string shareText, enShareType enShareType)
    {
        PbAnalytics.LogAppEvent(enFirebase.share, new Dictionary<string, object>() { { "from", enShareType.ToString() } });
        MonoSingleton<ShareManager>.Instance.StartCoroutine(CaptureScreenshot(shareText));
    }

    public static void ShareResourceImage(string shareText, enShareType enShareType)
    {
        // This overload of LogAppEvent takes one key and one value directly instead of a
        // dictionary.
        PbAnalytics.LogAppEvent(enFirebase.share, "from", enShareType.ToString());
        ShareUtil.ShareNative(shareText, getShareFilePath(SHARE_IMG_PATH), ShareManager.composeShareUrl(enShareType));
    }

    /// <summary>
    /// Encodes the bundled "share" texture to PNG only when the target file is missing; later calls
    /// return the existing file without writing it again.
    /// </summary>
    private static string getShareFilePath(string originPath)
    {
        Texture2D screenMark = Resources.Load<Texture2D>("share");
        string filePath = Path.Combine(Application.persistentDataPath, SHARE_IMG_PATH);
        if (!File.Exists(filePath))
        {
            byte[] bytes = screenMark.EncodeToPNG();
            File.WriteAllBytes(filePath, bytes);
        }
        return filePath;
    }

    private static IEnumerator CaptureScreenshot(string shareText)
    {
        // Waiting for the end of the frame lets ReadPixels read the finished frame rather than one
        // still being drawn.
        yield return new WaitForEndOfFrame();
        //截图并存储
        var screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);

        screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenShot.Apply();
        var bytes = screenShot.EncodeToJPG();
        // The fixed name means each screenshot share overwrites the last one.
        var filename = Application.persistentDataPath + "/level_share.jpg";
        File.WriteAllBytes(filename, bytes);

        ShareUtil.ShareNative(shareText, filename, ShareManager.composeShareUrl(enShareType.askfriend));

        yield break;
    }

    /// <summary>
    /// The host depends on the test-client flag. p is 2 on the iPhone player and 1 on every other
    /// platform, the editor included, and f is the numeric value of the share type.
    /// </summary>
    public static string composeShareUrl(enShareType from)
    {
        var host = ClientVersion.IsTestClient ? "http://test.puzzle-server.example/api/puzzlebox/link" : "http://www.puzzle-server.example/api/puzzlebox/link";
        int platform = 1;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            platform = 2;
        }

        string url = host + "?p=" + platform + "&f=" + (int)from;
        return url;
    }
}
