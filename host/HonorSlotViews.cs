using System.Collections.Generic;
using System.Linq;
using FancyScrollView;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>What the honor screen, the slot machine and the flying coins hold: the honor track and the games'
    /// progress cards, the three reels, the reward panels and their buttons.</summary>
    public static partial class SceneTable
    {
        static void RegisterHonorSlot()
        {
            Placeholders.Prefabs["View/HonorView"] = HonorPrefab;
            Placeholders.Prefabs["View/Dialogs/SlotView"] = SlotPrefab;
        }

        static Sprite[] Sprites(string format, IEnumerable<int> keys)
        {
            return keys.Select(key => Resources.Load<Sprite>(string.Format(format, key))).ToArray();
        }

        /// <summary>The honor track (a row of honor items in a screen-wide viewport that follows the pointer), the rank's
        /// icons and flags (one flag for three honors), the players exceeded with its rise or fall icon, the games' progress
        /// cards and the back button.</summary>
        static void HonorPrefab(GameObject root)
        {
            var view = root.GetComponent<HonorView>();
            List<int> levels = HonorManager.getHonorLevels();
            view.honorIcons = Sprites("honor-{0}", levels);
            view.honorGrayIcons = Sprites("honor-{0}-gray", levels);
            view.honorFlags = Sprites("honor-flag-{0}", Enumerable.Range(0, (levels.Count + 2) / 3));
            view.honorFlagsGray = Sprites("honor-flag-{0}-gray", Enumerable.Range(0, (levels.Count + 2) / 3));
            foreach (string name in new[] { "honorDes", "riseUpIcon" }) Placeholders.Create(name, root.transform);
            RectTransform viewPort = UIRect("viewPort", root.transform, new Vector2(0.5f, 0.5f), new Vector2(1080, 360), new Vector2(0, 560));
            viewPort.gameObject.AddComponent<Image>();
            view.viewPort = viewPort.gameObject;
            view.honorScrollerView = viewPort.gameObject.AddComponent<HonorScrollerView>();
            view.content = Node("content", viewPort);
            view.honorItemsContent = Add<HorizontalLayoutGroup>("honorItemsContent", view.content.transform).gameObject;
            view.honorItemPrefb = Prefab("HonorItem", HonorItemPrefab);
            view.gamesProgressInfoContent = Add<VerticalLayoutGroup>("gamesProgressInfoContent", root.transform).gameObject;
            view.gameProgressInfoPrefb = Prefab("GameProgressInfo", GameProgressInfoPrefab);
            Wire(root, "btnBack", view.UIPopSelf);
        }

        /// <summary>An honor: its flag, icon and level, the marker of the current honor (hidden), or one of the track's end
        /// bars (hidden).</summary>
        static void HonorItemPrefab(GameObject go)
        {
            var item = go.AddComponent<HonorItem>();
            item.normalPanel = Node("normalPanel", go.transform);
            item.flagIcon = Add<Image>("flagIcon", item.normalPanel.transform);
            item.honorIcon = Add<Image>("honorIcon", item.normalPanel.transform);
            item.levelDes = Label("levelDes", item.normalPanel.transform, "");
            item.currentLevelPanel = Node("currentLevelPanel", item.normalPanel.transform);
            item.currentLevelText = Label("currentLevelText", item.currentLevelPanel.transform, "");
            item.barLeftPanel = Node("barLeftPanel", go.transform);
            item.barRightPanel = Node("barRightPanel", go.transform);
            foreach (GameObject hidden in new[] { item.currentLevelPanel, item.barLeftPanel, item.barRightPanel }) hidden.SetActive(false);
        }

        /// <summary>A game's progress card: icon (one sprite per game icon name), name, sections done with a cup per
        /// section, levels done with their bar.</summary>
        static void GameProgressInfoPrefab(GameObject go)
        {
            var info = go.AddComponent<GameProgressInfo>();
            info.gameIcon = Add<Image>("gameIcon", go.transform);
            info.gameIcons = LocalGlobalSetting.UIGameInfo.Values.Select(game => Resources.Load<Sprite>(game.IcoName)).ToArray();
            info.gameTitle = Label("gameTitle", go.transform, "");
            info.sectionDes = Label("sectionDes", go.transform, "");
            info.sectionsCupContent = Add<HorizontalLayoutGroup>("sectionsCupContent", go.transform).gameObject;
            info.sectionCupItemPrefb = Prefab("SectionCupItem", cup =>
            {
                var item = cup.AddComponent<SectionCupItem>();
                item.cup = cup.AddComponent<Image>();
                item.cupIcon = Resources.Load<Sprite>("cup");
                item.cupGray = Resources.Load<Sprite>("cup-gray");
            });
            info.levelProgressDes = Label("levelProgressDes", go.transform, "");
            info.progressImage = Add<Image>("progressImage", go.transform);
        }

        /// <summary>The slot machine: the machine (three reels, the spin button, its guide), the reward's title, the coins
        /// panel, the prop panel, the offer of a second spin for a video, and the coin bar that opens the shop. Every field
        /// of the view gets its own named child first, so that none takes a reel's text, image or animator.</summary>
        static void SlotPrefab(GameObject root)
        {
            var view = root.GetComponent<SlotView>();
            GameObject machine = Placeholders.Create("panelNewPlayer", root.transform);
            foreach (string name in new[] { "animatorBar", "goLight", "goGuide", "particleSystem" }) Placeholders.Create(name, machine.transform);
            foreach (string name in new[] { "s1", "s2", "s3" }) SlotReel(name, machine.transform);
            Set(view, "btnSpinAnimator", Wire(machine, "btnSpin", view.OnBtnSpinClicked).gameObject.AddComponent<Animator>());

            GameObject title = Placeholders.Create("rewardTitPanel", root.transform);
            foreach (string name in new[] { "animatorTit", "txtRewardTit" }) Placeholders.Create(name, title.transform);
            GameObject gold = Placeholders.Create("panelGold", root.transform);
            foreach (string name in new[] { "goldStartPos", "goldEndPos", "textGoldBar", "goldInfoUI" }) Placeholders.Create(name, gold.transform);
            GameObject prop = Placeholders.Create("panelOneSprite", root.transform);
            foreach (string name in new[] { "oneSprite", "oneSpriteImage", "oneSpriteDes", "oneSpriteStartPos", "oneSpriteEndPos" }) Placeholders.Create(name, prop.transform);
            GameObject twice = Placeholders.Create("panelDouble", root.transform);
            foreach (string name in new[] { "txtDoubleSpin", "knifeLight" }) Placeholders.Create(name, twice.transform);
            Wire(twice, "btnWatchVideo", view.OnBtnWatchVideoClicked);
            Wire(twice, "btnNo", view.OnBtnNoClicked);
            foreach (string name in new[] { "mask", "rewardTitStartPos", "rewardTitEndPos" }) Placeholders.Create(name, root.transform);
            Wire(root, "btnCoin", view.OnBtnCoinClicked);
        }

        /// <summary>A reel: a looping scroll view of reward cells whose window shows one cell (a cell every 0.6 of the
        /// window, the chosen one in the middle), and the position controller that spins and stops it.</summary>
        static void SlotReel(string name, Transform parent)
        {
            GameObject reel = Node(name, parent);
            GameObject scroll = Node("scrollView", reel.transform);
            var controller = scroll.AddComponent<ScrollPositionController>();
            Set(controller, "loop", true);
            var scrollView = scroll.AddComponent<SlotScrollView>();
            Set(scrollView, "scrollPositionController", controller);
            Set(scrollView, "loop", true);
            Set(scrollView, "cellInterval", 0.6f);

            GameObject cellBase = Node("cell", scroll.transform);
            cellBase.AddComponent<Image>();
            var cell = cellBase.AddComponent<SlotCell>();
            Set(cell, "button", cellBase.AddComponent<Button>());
            Set(cell, "animator", cellBase.AddComponent<Animator>());
            Set(cell, "txtName", Label("txtName", cellBase.transform, ""));
            Set(cell, "imgRewardIco", Add<StatuImage>("imgRewardIco", cellBase.transform));
            Set(scrollView, "cellBase", cellBase);

            var component = reel.AddComponent<SlotComponent>();
            Set(component, "scrollView", scrollView);
            Set(component, "scrollPositionController", controller);
        }
    }
}
