/*
 * Fills in view prefabs after they are instantiated. RegisterViews maps each view's resource path
 * to a builder that receives the new root object. Most builders get the view component from that
 * root and use Wire to hang each of the view's click handlers on a named child, finding the child
 * or creating it. The home screen and the game screen both add their honor and mission buttons
 * through the same two node builders. Every builder except GameViewPrefab's reads the view from
 * the root, so that root must already carry the matching view component.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>What the screens' prefabs hold beyond their placeholders: the children whose buttons the prefab wires to
    /// its view's methods, and serialized values the code needs.</summary>
    public static partial class SceneTable
    {
        /// <summary>
        /// Each key is a view's resource path. Each value is called with the root of the new copy
        /// and adds what that screen's code expects to find under it.
        /// </summary>
        static void RegisterViews()
        {
            Placeholders.Prefabs["View/HomeView"] = HomePrefab;
            Placeholders.Prefabs["View/GameView"] = GameViewPrefab;
            Placeholders.Prefabs["View/LevelSettleMentView"] = LevelSettlementPrefab;
            // The section select screen needs only its back button, so its builder is written
            // inline.
            Placeholders.Prefabs["View/SectionSelectView"] = root => Wire(root, "btnBack", root.GetComponent<SectionSelectView>().OnBackClicked);
            Placeholders.Prefabs["View/LevelSelectView"] = LevelSelectPrefab;
            Placeholders.Prefabs["View/Dialogs/PauseView"] = PausePrefab;
            Placeholders.Prefabs["View/Dialogs/UnLockGameView"] = UnLockGamePrefab;
            Placeholders.Prefabs["View/Dialogs/UnLockSectionView"] = UnLockSectionPrefab;
            Placeholders.Prefabs["View/Dialogs/UnLockNewGameView"] = UnLockNewGamePrefab;
        }

        /// <summary>A child button wired to a method of the view, as the prefab wires it (Instantiate points the copy's
        /// button at the copy's view).</summary>
        static Button Wire(GameObject root, string path, UnityEngine.Events.UnityAction onClick)
        {
            // Transform.Find takes a slash-separated path relative to root. An existing child at
            // that path is reused, and only a missing one is created, directly under root.
            GameObject go = root.transform.Find(path)?.gameObject ?? Node(path, root.transform);
            // A UI button only gets clicks through a graphic that receives raycasts, so an Image
            // is added when the node has none.
            if (go.GetComponent<Image>() == null) go.AddComponent<Image>();
            var button = go.GetComponent<Button>() ?? go.AddComponent<Button>();
            // AddListener appends to the button's listeners, so wiring the same path twice makes
            // one click call both methods.
            button.onClick.AddListener(onClick);
            return button;
        }

        static void GameViewPrefab(GameObject root)
        {
            // the play buttons at the bottom, hidden in a guide level; the level, the coins, the honor and mission
            // buttons in the top bar: all off the board
            Transform buttons = Node("buttons", root.transform).transform;
            // The bottom row sits at y -860, mirroring the top bar at y 860 that the labels and
            // buttons below use.
            buttons.localPosition = new Vector3(0, -860, 0);
            foreach (string name in new[] { "btnPause", "btnReset", "btnUndo", "btnHint", "btnVideo" }) Placeholders.Create(name, buttons);
            // Find("btnHint") relies on the loop above having created that child under buttons, so
            // this line must come after it.
            Placeholders.Create("txtHintCoint", buttons.Find("btnHint"));
            // These four are placed directly under root with no position set.
            foreach (string name in new[] { "btnHome", "btnSkip", "btnShop", "btnHonor" }) Placeholders.Create(name, root.transform);
            Placeholders.Create("txtHalfCountDown", Node("contHalfTip", root.transform).transform);
            Placeholders.Create("txtLevel", root.transform).transform.localPosition = new Vector3(0, 860, 0);
            Placeholders.Create("txtGold", root.transform).transform.localPosition = new Vector3(150, 860, 0);
            // Across the top bar, honor is at x -300, the level at 0, gold at 150 and mission at
            // 300. Passing true marks this honor button as the game view's copy.
            HonorButtonNode(root, true).transform.localPosition = new Vector3(-300, 860, 0);
            MissionButtonNode(root).transform.localPosition = new Vector3(300, 860, 0);
        }

        /// <summary>The home screen's buttons beside the game list, and its honor and mission buttons.</summary>
        static void HomePrefab(GameObject root)
        {
            // Every handler below is bound to this component, so the root must already carry a
            // HomeView.
            var view = root.GetComponent<HomeView>();
            Wire(root, "btnSetting", view.OnBtnSettingClicked);
            Wire(root, "btnEmail", view.OnBtnEmailClicked);
            // The gift panel itself is made the click target for the time reward.
            Wire(root, "giftPanel", view.OnBtnTimeRewardClicked);
            Wire(root, "btnPlayerExp", view.OnBtnPlayerExpClicked);
            Wire(root, "btnGold", view.OnBtnGoldClicked);
            // Passing false marks this as the home screen's copy of the honor button.
            HonorButtonNode(root, false);
            MissionButtonNode(root);

            // the last game played: its icon, section and level, the countdown, continue and close (the view's own
            // texts first, so that each field finds its text)
            foreach (string name in new[] { "txtLevel", "txtCoin", "txtTimeReward" }) Placeholders.Create(name, root.transform);
            GameObject last = Node("lastPlayOnHome", root.transform);
            view.lastPlayOnHome = last.AddComponent<LastPlayOnHome>();
            view.lastPlayOnHome.imageGame = Add<Image>("imageGame", last.transform);
            view.lastPlayOnHome.textLastLevel = Label("textLastLevel", last.transform, "");
            view.lastPlayOnHome.textCountdown = Label("textCountdown", last.transform, "");
            // Wire gets last rather than root, so these two buttons are looked up and created
            // under lastPlayOnHome.
            Wire(last, "btnContinue", view.OnLastPlayContinueClick);
            Wire(last, "btnClose", view.OnLastPlayCloseClick);
        }

        /// <summary>The honor button: the rank icon of each honor level, its light and rank-change animation.</summary>
        static GameObject HonorButtonNode(GameObject root, bool inGame)
        {
            GameObject honor = Node("honorButton", root.transform);
            var button = honor.AddComponent<HonorButton>();
            button.isGameView = inGame;
            // honorBtn holds the rank image, while the light, the glow and the particle node are
            // its siblings under honor.
            button.honorBtn = Node("honorBtn", honor.transform);
            button.honor = Add<Image>("honor", button.honorBtn.transform);
            button.lightBg = Add<Image>("lightBg", honor.transform);
            button.knifeLight = Add<Image>("knifeLight", honor.transform);
            button.honorChangeParticle = Node("honorChangeParticle", honor.transform);
            button.honorChangedAnimator = honor.AddComponent<Animator>();
            // One sprite per honor level, in the order getHonorLevels returns them, each loaded
            // from Resources as "honor-" plus the level. A missing sprite leaves a null entry.
            button.honorIcons = HonorManager.getHonorLevels().Select(level => Resources.Load<Sprite>("honor-" + level)).ToArray();
            // The Button and Image go on the honorBtn child, so only that child takes the click,
            // not the lights beside it.
            Wire(honor, "honorBtn", button.onHonorClicked);
            return honor;
        }

        /// <summary>The mission button, with its light and coin that show a reward to collect.</summary>
        static GameObject MissionButtonNode(GameObject root)
        {
            GameObject mission = Node("btnMission", root.transform);
            var button = mission.AddComponent<MissionButton>();
            button.missionBtn = Node("missionBtn", mission.transform);
            button.lightBg = Add<Image>("lightBg", mission.transform);
            button.knifeLight = Add<Image>("knifeLight", mission.transform);
            button.coin = Add<Image>("coin", mission.transform);
            // As with honor, the click goes to the missionBtn child rather than to the whole
            // mission node.
            Wire(mission, "missionBtn", button.onMissionClicked);
            return mission;
        }

        static void LevelSettlementPrefab(GameObject root)
        {
            var view = root.GetComponent<LevelSettlementView>();
            Wire(root, "btnNext", view.OnBtnNextClicked);
            Wire(root, "btnHome", view.OnBtnHomeClicked);
            Wire(root, "btnShare", view.OnBtnShareClicked);
        }

        static void LevelSelectPrefab(GameObject root)
        {
            var view = root.GetComponent<LevelSelectView>();
            // With five fixed columns, 12 level entries fill rows of 5, 5 and 2.
            var group = Add<GridLayoutGroup>("group", root.transform);
            group.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            group.constraintCount = 5;
            Wire(root, "btnBack", view.OnBackClicked);
        }

        static void PausePrefab(GameObject root)
        {
            var view = root.GetComponent<PauseView>();
            Wire(root, "btnResume", view.OnBtnResumeClicked);
            Wire(root, "btnHome", view.OnBtnHome);
            Wire(root, "btnLevelSelect", view.OnBtnLevelSelectClicked);
            Wire(root, "btnSectionSelect", view.OnSectionSelect);
            Wire(root, "btnAskFriends", view.OnAskFriends);
            Wire(root, "btnClose", view.OnBtnCloseClicked);
            // The toggle passes its new on or off state to the view on each change.
            Add<Toggle>("soundToggle", root.transform).onValueChanged.AddListener(view.OnToggleSoundValueChanged);
        }

        static void UnLockGamePrefab(GameObject root)
        {
            var view = root.GetComponent<UnLockGameView>();
            // The unlock object itself serves as the unlock button.
            Wire(root, "unlockObject", view.OnBtnUnlockGameClicked);
            Wire(root, "btnVideo", view.OnBtnWatchVideoClicked);
            Wire(root, "btnEnter", view.OnBtnEnterClicked);
            Wire(root, "btnClose", view.OnBtnCloseClicked);
        }

        static void UnLockSectionPrefab(GameObject root)
        {
            var view = root.GetComponent<UnLockSectionView>();
            Wire(root, "unlockObject", view.OnBtnUnlockSectionClicked);
            Wire(root, "btnVideo", view.OnBtnWatchVideoClicked);
            Wire(root, "btnEnter", view.OnBtnEnterClicked);
            Wire(root, "btnClose", view.OnBtnCloseClicked);
        }

        static void UnLockNewGamePrefab(GameObject root)
        {
            var view = root.GetComponent<UnLockNewGameView>();
            Wire(root, "btnPlay", view.OnBtnPlayGameClicked);
            Wire(root, "btnClose", view.OnBtnCloseClicked);
        }
    }
}
