/*
 * Registers two prefab builders by path and fills the missions screen and the flying-coin panel in
 * code. MissionPrefab first sets up the view's coin display, its animation anchors, the video
 * button and the touch blocker. It then builds one row per mission type under the content's
 * vertical layout and hands each row to MissionRow, which copies those shared references into the
 * row. The unlock row is kept as a prefab on the view rather than placed in the list.
 * FlyPanelPrefab builds three hidden coin panels through FlyCoins, plus a hidden coin count.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>What the missions screen's prefab holds: the coins, the video button, one row per mission with its
    /// progress and claim, go and finished panels, the row of a game unlock; and the coins that fly to the coin count.</summary>
    public static partial class SceneTable
    {
        static void RegisterMissions()
        {
            // The keys are resource paths, and each builder receives the root object of the prefab
            // it fills.
            Placeholders.Prefabs["View/MissionView"] = MissionPrefab;
            Placeholders.Prefabs["Prefabs/FlyPanel"] = FlyPanelPrefab;
        }

        static void MissionPrefab(GameObject root)
        {
            var view = root.GetComponent<MissionView>();
            Wire(root, "btnClose", view.UIPopSelf);
            view.goldInfoUI = Add<GoldInfoUI>("goldInfoUI", root.transform);
            view.goldInfoUI.goldImage = Add<Image>("goldImage", view.goldInfoUI.transform);
            // One label serves as both textGold and goldText.
            view.textGold = view.goldText = Label("textGold", view.goldInfoUI.transform, "");
            view.animEndpos = Node("animEndpos", view.goldInfoUI.transform);
            // animSecondPos sits 300 above the screen centre, and animEndpos sits under the coin
            // count. The rows and the video button are given these same objects.
            view.animSecondPos = UIRect("animSecondPos", root.transform, Vector2.one / 2, Vector2.zero, new Vector2(0, 300)).gameObject;
            view.viewPort = UIRect("viewPort", root.transform, Vector2.one / 2, new Vector2(1000, 1400), Vector2.zero).gameObject;
            view.content = Add<VerticalLayoutGroup>("content", view.viewPort.transform).gameObject;

            var video = Node("btnVideo", root.transform).AddComponent<MissionVideoButton>();
            Set(video, "goldInfoUI", view.goldInfoUI);
            video.goldText = view.goldText;
            // The video button's own object is its start position, and its end is the same node
            // under the coin count that the rows use.
            video.startPos = video.gameObject;
            video.endPos = view.animEndpos;
            video.videoButton = Wire(video.gameObject, "videoButton", video.OnWatchVideoClick);
            video.spriteOn = Resources.Load<Sprite>("icon-video");
            video.spriteOff = Resources.Load<Sprite>("icon-video-off");

            // blocks the screen while a claimed reward is shown
            view.interceptTouchObj = Add<Image>("interceptTouchObj", root.transform).gameObject;
            view.interceptTouchObj.SetActive(false);

            // Rows are added in this order, and the vertical layout stacks them in the same order.
            // The last argument of MissionRow is the star count: 0 for the four daily rows, 3 for
            // LevelComplete and LevelUp.
            Transform content = view.content.transform;
            var dailyVideo = Node("DailyVideo", content).AddComponent<MissionItemDailyVideo>();
            MissionRow(view, dailyVideo, dailyVideo.onClaimClicked, dailyVideo.onGoNowClicked, 0);
            var dailyHint = Node("DailyHint", content).AddComponent<MissionItemDailyHint>();
            MissionRow(view, dailyHint, dailyHint.onClaimClicked, dailyHint.onGoNowClicked, 0);
            var dailyLevels = Node("DailyLevelComplete", content).AddComponent<MissionItemDailyLevelComplete>();
            MissionRow(view, dailyLevels, dailyLevels.onClaimClicked, dailyLevels.onGoNowClicked, 0);
            var dailyTime = Node("DailyGameTime", content).AddComponent<MissionItemDailyGameTime>();
            MissionRow(view, dailyTime, dailyTime.onClaimClicked, dailyTime.onGoNowClicked, 0);
            var levels = Node("LevelComplete", content).AddComponent<MissionItemLevelComplete>();
            MissionRow(view, levels, levels.onClaimClicked, levels.onGoNowClicked, 3);
            var levelUp = Node("LevelUp", content).AddComponent<MissionItemLevelUp>();
            MissionRow(view, levelUp, levelUp.onClaimClicked, levelUp.onGoNowClicked, 3);

            // The builder closes over view, so every unlock row built from it points at this
            // view's coin display, anchors and touch blocker.
            view.unlockPrefab = Prefab("Unlock", go =>
            {
                var unlock = go.AddComponent<MissionItemUnlock>();
                MissionRow(view, unlock, unlock.onClaimClicked, unlock.onGoNowClicked, 0);
                unlock.gameIcon = Add<Image>("gameIcon", go.transform);
                unlock.title = Label("title", go.transform, "");
                unlock.gameIcons = LocalGlobalSetting.UIGameInfo.Values.Select(info => Resources.Load<Sprite>(info.IcoName)).ToArray();
            });
        }

        /// <summary>A mission row: its text, reward, progress, the claim and go buttons, the finished panel and, on the
        /// rows of several targets, a star for each target reached.</summary>
        static void MissionRow(MissionView view, MissionItemDailyBase row, UnityEngine.Events.UnityAction onClaim, UnityEngine.Events.UnityAction onGo, int stars)
        {
            Transform t = row.transform;
            row.Des = Label("Des", t, "");
            row.iconReward = Add<Image>("iconReward", t);
            row.oneSprite = Add<StatuImage>("oneSprite", t);
            row.oneSprite.enabled = false;
            row.textReward = Label("textReward", t, "");
            row.progress = Label("progress", t, "");
            row.slider = Add<Image>("slider", t);
            // A Filled image shows progress through its fillAmount, from 0 to 1.
            row.slider.type = Image.Type.Filled;
            row.targetDes = Label("targetDes", t, "");
            // With a star count of 0 the array is empty and no star objects are made; with 3 the
            // stars are named star0 to star2.
            row.stars = Enumerable.Range(0, stars).Select(i => Add<Image>("star" + i, t)).ToArray();
            foreach (Image star in row.stars) star.sprite = Resources.Load<Sprite>("star");
            // A starAnim prefab is built for every row, including rows with no stars.
            row.starAnimPrefab = Prefab("starAnim", go => go.AddComponent<ParticleSystem>());
            row.panelAction = Node("panelAction", t);
            row.claim = Wire(row.panelAction, "claim", onClaim);
            row.goNow = Wire(row.panelAction, "goNow", onGo);
            row.panelFinish = Node("panelFinish", t);
            // The finished panel starts hidden, while panelAction with the claim and go buttons is
            // left active.
            row.panelFinish.SetActive(false);
            // These references are read from the view, so MissionRow must run after MissionPrefab
            // has set them; called earlier, it would copy nulls.
            row.goldInfoUI = view.goldInfoUI;
            row.goldText = view.goldText;
            row.animSecondPos = view.animSecondPos;
            row.animEndpos = view.animEndpos;
            row.interceptTouchObj = view.interceptTouchObj;
        }

        /// <summary>The coins thrown up and flown to the coin count: a panel of coins for each size of reward.</summary>
        static void FlyPanelPrefab(GameObject root)
        {
            root.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
            var fly = root.AddComponent<FlyPanelController>();
            // Three sizes of reward use 5, 10 and 15 coins, which FlyCoins lays out as one, two
            // and three rows of five.
            fly.panelLevel1 = FlyCoins("panelLevel1", root.transform, 5);
            fly.panelLevel2 = FlyCoins("panelLevel2", root.transform, 10);
            fly.panelLevel3 = FlyCoins("panelLevel3", root.transform, 15);
            // the coin count shown over a screen that has none
            fly.goldTabPanel = Node("goldTabPanel", root.transform);
            var gold = Add<GoldInfoUI>("goldInfoUI", fly.goldTabPanel.transform);
            gold.goldImage = Add<Image>("goldImage", gold.transform);
            Set(fly, "goldInfoUI", gold);
            fly.goldText = Label("goldText", fly.goldTabPanel.transform, "");
            fly.goldEndPos = Node("goldEndPos", fly.goldTabPanel.transform);
            // The coin count panel starts hidden.
            fly.goldTabPanel.SetActive(false);
            fly.oneSprite = Add<Image>("oneSprite", root.transform);
            fly.oneSprite.enabled = false;
        }

        /// <summary>
        /// Creates a panel of count coin images, each 60 by 60, laid out in rows of five placed 30
        /// apart. Coin i sits at x = (i % 5) * 30 - 60 and y = (i / 5) * 30, using integer
        /// division; for i = 7 that gives (0, 30). Each row runs from x = -60 to 60 and the rows
        /// stack upward, so 15 coins reach y = 60. The coins overlap, since each is twice as wide
        /// as the spacing, and all of them start inactive.
        /// </summary>
        static GameObject FlyCoins(string name, Transform parent, int count)
        {
            GameObject panel = Node(name, parent);
            for (int i = 0; i < count; i++)
            {
                var coin = UIRect("coin", panel.transform, Vector2.one / 2, new Vector2(60, 60), new Vector2(i % 5 * 30 - 60, i / 5 * 30));
                coin.gameObject.AddComponent<Image>().sprite = Resources.Load<Sprite>("coin");
                coin.gameObject.SetActive(false);
            }
            return panel;
        }
    }
}
