/*
 * Builds the DotLine game scene and its level editor in code. RegisterDotLine maps two scene names
 * to the builders. DotItemPrefab and DotLineItemPrefab make the dot and line templates. The
 * generic DotLineBoard places a world-space board and sets its sizes, adding configs and a cross
 * prefab only when the board is a DotLineBaseLevel. The game scene shares one pair of templates
 * between its two boards and adds the canvas overlays and a controller that holds both boards. The
 * editor gives its board fresh templates and lays out its tool bar with ToolNode.
 */
using DotLine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The DotLine game scene and its level editor, and what their prefabs hold.</summary>
    public static partial class SceneTable
    {
        static void RegisterDotLine()
        {
            // Only method groups are stored; each scene is built when its name is requested.
            Engine.Scenes["DotLineGame"] = DotLineGameScene;
            Engine.Scenes["DotLineGeneratorController"] = DotLineGeneratorScene;
        }

        /// <summary>A dot of the lattice: the grey dot (1x1) with the coloured dot and its shadow shown when a line ends there,
        /// the circle shown while its line is held and the wrapper shown while a line is over it.</summary>
        static GameObject DotItemPrefab()
        {
            return Prefab("DotItem", go =>
            {
                go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("dotline-item");
                // The base renderer shows the grey lattice dot; the coloured parts are children of
                // it.
                go.GetComponent<SpriteRenderer>().color = Color.gray;
                var item = go.AddComponent<DotItem>();
                item.dot = Add<SpriteRenderer>("dot", go.transform).gameObject;
                item.shadow = Add<SpriteRenderer>("shadow", go.transform).gameObject;
                item.dotCircle = Add<SpriteRenderer>("dotCircle", go.transform).gameObject;
                item.dotWapper = Add<SpriteRenderer>("dotWapper", go.transform).gameObject;
                // Each part's sprite is loaded by "dotline-" plus the part's object name, for
                // example "dotline-dotCircle", so renaming a node changes which sprite it gets.
                foreach (GameObject part in new[] { item.dot, item.shadow, item.dotCircle, item.dotWapper })
                    part.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("dotline-" + part.name);
                // The dot and shadow are hidden by deactivation, so they are shown with SetActive.
                item.dot.SetActive(false);
                item.shadow.SetActive(false);
                // The circle and wrapper stay active but start at zero scale and a clear colour,
                // so the item reveals them by setting scale and colour instead of activating them.
                foreach (GameObject part in new[] { item.dotCircle, item.dotWapper })
                {
                    part.transform.localScale = Vector3.zero;
                    part.GetComponent<SpriteRenderer>().color = Color.clear;
                }
                item.dotWapperColorAlpha = 0.3f;
                item.activeSortingOrder = 10;
            });
        }

        /// <summary>A line between two dots with its shadow.</summary>
        static GameObject DotLineItemPrefab()
        {
            return Prefab("DotLineItem", go =>
            {
                var line = go.AddComponent<DotLineItem>();
                line.lineRenderer = go.AddComponent<LineRenderer>();
                // The shadow is a second LineRenderer on a child node. Its colour is 20% black and
                // it is offset 0.03 right and 0.03 down.
                line.shadowRenderer = Add<LineRenderer>("shadow", go.transform);
                line.sortingOrder = 6;
                line.shadowColor = new Color(0, 0, 0, 0.2f);
                line.shadowOffset = new Vector2(0.03f, -0.03f);
            });
        }

        /// <summary>A 5x5 board of dots in the world, its square background sized by the code.</summary>
        static T DotLineBoard<T>(string name, Vector3 position, float percentOfScreen, GameObject dotItem, GameObject lineItem) where T : DotLineBaseGraph
        {
            // A root-level world object; unlike the canvas parts, its position is in world units.
            GameObject go = Node(name, null);
            go.transform.position = position;
            GameObject square = Node("squareBg", go.transform);
            square.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("dotline-square");
            // The type parameter lets one setup serve the game board, the top graph and the
            // editor's generator.
            var board = go.AddComponent<T>();
            board.squareBg = square;
            board.squarePercentOfScreen = percentOfScreen;
            board.squarePadding = 0.1f;
            board.itemPrefab = dotItem;
            board.dotPercentOfItem = 0.35f;
            board.lineItemPrefab = lineItem;
            board.linePercentOfDot = 0.4f;
            // The cast yields null for boards that are not a DotLineBaseLevel, so only those
            // boards get the configs and the cross prefab.
            var level = board as DotLineBaseLevel;
            if (level != null)
            {
                level.dotLineConfigs = Resources.Load<DotLineConfigs>("DotLineConfigs");
                level.dotCrossPrefab = Prefab("DotCross", cross => cross.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("dotline-cross"));
            }
            return board;
        }

        /// <summary>A UI image that the pointer goes through (drawn over the board).</summary>
        static Image Overlay(string name, Transform parent, string sprite)
        {
            // The image starts disabled and ignores raycasts, so even once shown it does not block
            // touches on the board below.
            var image = Add<Image>(name, parent);
            image.sprite = Resources.Load<Sprite>(sprite);
            image.raycastTarget = false;
            image.enabled = false;
            return image;
        }

        /// <summary>The DotLine game: the board (the game) and above it the target picture, the hint arrow and the guide
        /// text on a canvas drawn by the main camera.</summary>
        static void DotLineGameScene()
        {
            Camera camera = MainCamera();
            Transform canvas = CameraCanvas("Canvas", camera).transform;
            // One dot and one line template are shared by both boards.
            GameObject dotItem = DotItemPrefab(), lineItem = DotLineItemPrefab();

            // The game board sits at y -3 and takes 45% of the screen; the top graph sits at the
            // origin and takes 25%.
            var game = DotLineBoard<DotLineGame>("DotLineGame", new Vector3(0, -3, 0), 0.45f, dotItem, lineItem);
            var graph = DotLineBoard<DotLineTopGraph>("DotLineTopGraph", Vector3.zero, 0.25f, dotItem, lineItem);
            graph.graphColor = Color.gray;

            game.guideText = Label("guideText", canvas, "");
            game.guideText.raycastTarget = false;
            game.guideText.enabled = false;
            game.guideText.rectTransform.sizeDelta = new Vector2(900, 60);
            game.guideText.rectTransform.localPosition = new Vector3(0, -25, 0);

            GameObject arrow = Node("DotLineHintArrow", canvas);
            var hint = arrow.AddComponent<DotLineHintArrow>();
            hint.panelTransform = arrow.GetComponent<RectTransform>();
            hint.body = Overlay("body", arrow.transform, "hint-arrow-body");
            hint.body.rectTransform.sizeDelta = new Vector2(0, 30);
            hint.head = Overlay("head", arrow.transform, "hint-arrow-head");
            hint.guideCircle = Overlay("guideCircle", arrow.transform, "dotline-guide-circle");
            hint.guideDot = Overlay("guideDot", arrow.transform, "dotline-guide-dot");
            // The node is inactive while MultiText is added, which holds back that component's
            // Awake until the node is activated. By then its MultiKey has been set.
            GameObject doubleTap = Node("text", arrow.transform);
            doubleTap.SetActive(false);
            hint.text = doubleTap.AddComponent<Text>();
            hint.text.raycastTarget = false;
            Set(doubleTap.AddComponent<MultiText>(), "MultiKey", "str_Switchthelin");
            doubleTap.SetActive(true);
            // The Text component is disabled while its object stays active, so the hint arrow
            // turns the text on by enabling it.
            hint.text.enabled = false;
            game.dotLineHintArrow = hint;

            // The controller sits on its own root object and reaches the game and graph through
            // the fields set here.
            var controller = Node("DotLineGameController", null).AddComponent<DotLineGameController>();
            controller.dotLineGame = game;
            controller.dotLineGraph = graph;
            controller.gameSapce = 0.6f;
        }

        /// <summary>A UI rectangle on the editor's tool bar (canvas pixels from the screen's centre).</summary>
        static T ToolNode<T>(T component, float x, float y, float width) where T : Component
        {
            var rt = component.GetComponent<RectTransform>();
            // The height is fixed at 80 px; only the width varies, and x,y are local canvas
            // pixels.
            rt.sizeDelta = new Vector2(width, 80);
            rt.localPosition = new Vector3(x, y, 0);
            return component;
        }

        /// <summary>The DotLine level editor: the mode and option choices, the toast, the buttons over the board.</summary>
        static void DotLineGeneratorScene()
        {
            MainCamera();
            Add<EventSystem>("EventSystem", null);
            Transform canvas = ScreenCanvas("Canvas").transform;

            // The editor builds its own dot and line templates instead of sharing them.
            var generator = DotLineBoard<DotLineLevelGenerator>("DotLineLevelGenerator", new Vector3(0, -2, 0), 0.45f, DotItemPrefab(), DotLineItemPrefab());
            var controller = Node("DotLineGeneratorController", null).AddComponent<DotLineGeneratorController>();
            controller.levelGenerator = generator;
            controller.levelDataHelper = Node("DotLineLevelDataHelper", null).AddComponent<DotLineLevelDataHelper>();
            // The centres are 540 px apart and each dropdown is 500 px wide, leaving 40 px between
            // them.
            controller.dropdownDot = ToolNode(DropdownNode("dropdownDot", canvas), -270, 860, 500);
            controller.dropdownMode = ToolNode(DropdownNode("dropdownMode", canvas), 270, 860, 500);
            controller.toast = ToolNode(Label("toast", canvas, ""), 0, 560, 1000);
            // The toast ignores raycasts so it never blocks the buttons or board beneath it.
            controller.toast.raycastTarget = false;
            // The five buttons have centres 200 px apart and are 180 px wide, leaving 20 px
            // between neighbours and spanning -490 to 490.
            ToolNode(ButtonNode("clear", canvas, "清空", controller.ClearLevel), -400, 760, 180);
            ToolNode(ButtonNode("undo", canvas, "撤销", controller.Undo), -200, 760, 180);
            ToolNode(ButtonNode("saveLines", canvas, "保存线", controller.SaveDotLine), 0, 760, 180);
            ToolNode(ButtonNode("restoreLines", canvas, "恢复线", controller.RestoreDotLine), 200, 760, 180);
            ToolNode(ButtonNode("saveLevel", canvas, "保存关卡", controller.SaveLevel), 400, 760, 180);
        }
    }
}
