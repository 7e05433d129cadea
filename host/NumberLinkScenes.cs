using NumberLink;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The NumberLink game scene and its level preview, and what their prefabs hold.</summary>
    public static partial class SceneTable
    {
        static void RegisterNumberLink()
        {
            Engine.Scenes["NumberLinkGame"] = NumberLinkGameScene;
            Engine.Scenes["NumberLinkPreviewController"] = NumberLinkPreviewScene;
        }

        /// <summary>The board: a 1000 px square background in the middle of a canvas drawn by the main camera (the code
        /// sizes the numbers and lines to it), the numbers' and lines' panels, the line that follows the finger and the
        /// game's serialized values. Nothing on the board catches UI rays: the game reads the pointer itself.</summary>
        static NumberLinkGame NumberLinkBoard(Camera camera)
        {
            Transform canvas = CameraCanvas("Canvas", camera).transform;
            var bg = UIRect("bg", canvas, new Vector2(0.5f, 0.5f), new Vector2(1000, 1000), Vector2.zero).gameObject.AddComponent<Image>();
            bg.sprite = Resources.Load<Sprite>("numberlink-board");
            bg.raycastTarget = false;

            var game = Node("NumberLinkGame", null).AddComponent<NumberLinkGame>();
            game.bg = bg;
            game.bgPadding = 0.2f;
            game.cellSize = 7;
            game.linePanel = Node("LinePanel", null);
            game.numberPanel = Node("NumberPanel", canvas);
            game.itemPrefab = Prefab("NumberItem", go =>
            {
                go.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
                var image = go.AddComponent<Image>();
                image.sprite = Resources.Load<Sprite>("numberlink-number");
                image.raycastTarget = false;
                Label("Text", go.transform, "").raycastTarget = false;
            });
            game.linePrefab = Prefab("LineItem", go => go.AddComponent<LineItem>().lineRenderer = go.AddComponent<LineRenderer>());
            game.touchLine = Node("TouchLine", null);
            game.touchLine.AddComponent<LineRenderer>();
            game.touchLineColor = new Color(1f, 0.8f, 0.2f, 0.6f);
            game.touchLinePercent = 0.15f;
            game.numberLinePercent = 0.08f;
            game.lineNormalColor = new Color(0.3f, 0.3f, 0.3f);
            game.hintLineColor = new Color(0.2f, 0.7f, 0.3f);
            return game;
        }

        /// <summary>The NumberLink game: the board, the message above it and the controller that loads the section's level
        /// or the guide level (with the guide hand); the board reports its messages and success to the controller.</summary>
        static void NumberLinkGameScene()
        {
            Camera camera = MainCamera();
            NumberLinkGame game = NumberLinkBoard(camera);
            var controller = Add<NumberLinkGameController>("NumberLinkGameController", null);
            controller.numberLinkGame = game;
            controller.textMessage = Label("textMessage", game.bg.transform.parent, "");
            controller.textMessage.transform.localPosition = new Vector3(0, 600, 0);
            controller.textMessage.raycastTarget = false;
            controller.handPrefab = Prefab("GuideHand", go =>
            {
                go.AddComponent<SpriteRenderer>().color = Color.clear;
                var hand = go.AddComponent<GuideHand>();
                hand.fingerNormal = Resources.Load<Sprite>("finger-normal");
                hand.fingerClick = Resources.Load<Sprite>("finger-click");
            });
            game.onGameMessage.AddListener(controller.OnGameMessage);
            game.onGameSuccess.AddListener(controller.OnGameSuccess);
        }

        /// <summary>The NumberLink level preview: the board with the preview's level list (its file in the data folder),
        /// buttons, toast and the order setting panel.</summary>
        static void NumberLinkPreviewScene()
        {
            Camera camera = MainCamera();
            NumberLinkGame game = NumberLinkBoard(camera);
            Add<EventSystem>("EventSystem", null);
            Transform canvas = ScreenCanvas("PreviewCanvas").transform;
            GameObject top = UIRect("top", canvas, new Vector2(0.5f, 0.5f), new Vector2(1080, 300), new Vector2(0, 810)).gameObject;
            GameObject bottom = UIRect("bottom", canvas, new Vector2(0.5f, 0.5f), new Vector2(1080, 300), new Vector2(0, -810)).gameObject;

            GameObject holder = Node("NumberLinkPreviewController", null);
            holder.AddComponent<NumberLinkLevelHelper>();
            var preview = holder.AddComponent<NumberLinkPreviewController>();
            preview.linkGame = game;
            preview.textLevel = Label("textLevel", top.transform, "");
            preview.textLevel.transform.localPosition = new Vector3(-300, 80, 0);
            preview.textToast = Label("textToast", top.transform, "");
            preview.textToast.transform.localPosition = new Vector3(300, 80, 0);
            preview.quickDropdown = DropdownNode("quickDropdown", top.transform);
            preview.quickDropdown.transform.localPosition = new Vector3(0, 80, 0);
            string[] names = { "prev", "next", "delete", "reset", "hint", "order", "back" };
            System.Action[] actions = { preview.PreviewLevel, preview.NextLevel, preview.DeleteCurrentLevel, preview.ResetLevel, preview.ShowLevelHint, preview.LevelOrderSetting, preview.Back };
            for (int i = 0; i < names.Length; i++)
                ButtonNode(names[i], bottom.transform, names[i], actions[i]).transform.localPosition = new Vector3(-420 + i * 140, 0, 0);

            preview.settingPanel = UIRect("settingPanel", canvas, new Vector2(0.5f, 0.5f), new Vector2(600, 400), Vector2.zero).gameObject;
            preview.orderDropdown = DropdownNode("orderDropdown", preview.settingPanel.transform);
            preview.orderDropdown.transform.localPosition = new Vector3(0, 100, 0);
            ButtonNode("cancel", preview.settingPanel.transform, "Cancel", preview.CloseSetting).transform.localPosition = new Vector3(-150, -100, 0);
            ButtonNode("ok", preview.settingPanel.transform, "OK", preview.ChangeLevelOrder).transform.localPosition = new Vector3(150, -100, 0);
            preview.settingPanel.SetActive(false);
            game.onGameSuccess.AddListener(preview.OnGameSuccess);
        }
    }
}
