using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The OneStroke game scene, its level designer and the feature guide dialog, and what their prefabs hold.</summary>
    public static partial class SceneTable
    {
        // the board: a square of 1000 px holding the 9x9 nodes (canvas pixels, the canvas centre at 0,0)
        const float OneStrokeBoard = 1000f;

        // the guide dialog's pages, in the order the view pages to them
        static readonly string[] OneStrokeGuideTexts =
        {
            "Some nodes are joined by several lines: each line is drawn once.",
            "An arrow line goes one way only: draw it along its arrow.",
            "Passing a switch node turns the arrows of its lines round.",
            "Entering a wormhole takes you out of its partner.",
        };

        static void RegisterOneStroke()
        {
            Engine.Scenes["OneStrokeLevelLoader"] = OneStrokeGameScene;
            Engine.Scenes["OneStrokeLevelGenerator"] = OneStrokeGeneratorScene;
            Placeholders.Prefabs["View/Dialogs/OnestrokeUserGuideView"] = OneStrokeGuidePrefab;
        }

        /// <summary>An image that the finger passes through (it does not take the pointer), hidden until the code shows it.</summary>
        static Image OneStrokeHiddenImage(string name, Transform parent, string sprite)
        {
            var image = UIRect(name, parent, new Vector2(0.5f, 0.5f), new Vector2(100, 100), Vector2.zero).gameObject.AddComponent<Image>();
            image.sprite = Resources.Load<Sprite>(sprite);
            image.raycastTarget = false;
            image.enabled = false;
            return image;
        }

        /// <summary>The node area (1000 px square) on a canvas: the panels the code fills with lines and nodes, and the
        /// utility that places the 9x9 nodes in it.</summary>
        static RectTransform OneStrokeArea(GameObject area, out GameObject nodeLinesPanel, out GameObject nodesPanel)
        {
            RectTransform game = UIRect("GameArea", area.transform, new Vector2(0.5f, 0.5f), new Vector2(OneStrokeBoard, OneStrokeBoard), new Vector2(0, 40));
            nodeLinesPanel = Node("NodeLinesPanel", area.transform);
            nodesPanel = Node("NodesPanel", area.transform);
            area.AddComponent<OneStrokeAreaUtils>().gameAreaPanel = game.gameObject;
            return game;
        }

        /// <summary>A line between two nodes, as wide as the board's lines are drawn.</summary>
        static GameObject OneStrokeLinePrefab(string name)
        {
            return Prefab(name, go =>
            {
                var line = go.AddComponent<LineRenderer>();
                line.startWidth = line.endWidth = 0.12f;
            });
        }

        /// <summary>A game node (100 px, scaled by the code): its image that the finger enters and its pulse.</summary>
        static GameObject OneStrokeNodePrefab()
        {
            return Prefab("OneStrokeNode", go =>
            {
                go.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
                var node = go.AddComponent<OneStrokeNodeController>();
                node.image = go.AddComponent<Image>();
                node.normal = node.image.sprite = Resources.Load<Sprite>("onestroke-node");
                node.wormHole = Resources.Load<Sprite>("onestroke-wormhole");
                node.trigger = Resources.Load<Sprite>("onestroke-trigger");
                node.normalStart = Resources.Load<Sprite>("onestroke-start");
                node.triggerStart = Resources.Load<Sprite>("onestroke-trigger-start");
                node.animImage = OneStrokeHiddenImage("anim", go.transform, "onestroke-pulse");
            });
        }

        /// <summary>The OneStroke game on a canvas drawn by the main camera: the node area, where a press starts the
        /// finger line, the lines and nodes, the finger line with its point, the guide's hand.</summary>
        static void OneStrokeGameScene()
        {
            Camera camera = MainCamera();
            Transform canvas = CameraCanvas("Canvas", camera).transform;
            GameObject area = Node("OneStroke", canvas);
            GameObject linesPanel, nodesPanel;
            RectTransform game = OneStrokeArea(area, out linesPanel, out nodesPanel);
            game.gameObject.AddComponent<Image>().color = Color.clear;
            game.gameObject.AddComponent<OneStrokeTouchManager>().gameAreaTransform = game;

            var loader = area.AddComponent<OneStrokeLevelLoader>();
            loader.nodesPanel = nodesPanel;
            loader.nodeLinesPanel = linesPanel;
            loader.nodePrefab = OneStrokeNodePrefab();
            loader.nodeLinesPrefab = Prefab("OneStrokeNodeLines", go =>
            {
                var lines = go.AddComponent<OneStrokeNodeLines>();
                lines.linePrefab = OneStrokeLinePrefab("OneStrokeLine");
                lines.arrow = OneStrokeHiddenImage("arrow", go.transform, "onestroke-arrow");
            });

            GameObject fingerLine = Node("FingerLine", area.transform);
            var finger = fingerLine.AddComponent<OneStrokeFingerLineController>();
            finger.lineRender = fingerLine.AddComponent<LineRenderer>();
            var point = Add<Image>("fingerPoint", fingerLine.transform);
            point.sprite = Resources.Load<Sprite>("onestroke-finger-point");
            point.raycastTarget = false;
            finger.fingerPoint = point.gameObject;
            finger.fingerPoint.SetActive(false);

            var guide = area.AddComponent<OneStrokeGuideManager>();
            guide.fingerIns = Node("fingerIns", area.transform);
            guide.guideHand = GuideHandNode(area.transform);
        }

        /// <summary>The guide dialog: a page for each kind of line or node in a scroll view that pages, its page
        /// indicators, each page's animation and the close button.</summary>
        static void OneStrokeGuidePrefab(GameObject root)
        {
            var view = root.GetComponent<OnestrokeUserGuideView>();
            Stretch("bg", root.transform).gameObject.AddComponent<Image>().color = new Color(0, 0, 0, 0.6f);
            var scroll = Add<ScrollRect>("pageView", root.transform);
            scroll.content = Node("content", scroll.transform).GetComponent<RectTransform>();
            view.pageView = scroll.gameObject.AddComponent<PageView>();
            Set(view.pageView, "scrollRect", scroll);
            int count = OneStrokeGuideTexts.Length;
            view.guideAnims = new Animator[count];
            view.pageIndexIndicators = new Image[count];
            Transform indicators = Node("indicators", root.transform).transform;
            for (int i = 0; i < count; i++)
            {
                GameObject page = Label("page" + i, scroll.content, OneStrokeGuideTexts[i]).gameObject;
                view.guideAnims[i] = page.AddComponent<Animator>();
                view.pageIndexIndicators[i] = Add<Image>("indicator" + i, indicators);
            }
            Wire(root, "btnClose", view.onCloseClicked);
        }

        /// <summary>A designer node: its index, its kind's image and its pulse; a press is a tap on it.</summary>
        static GameObject OneStrokeGeneratorNodePrefab()
        {
            return Prefab("OneStrokeGeneratorNode", go =>
            {
                go.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
                var node = go.AddComponent<OnstrokeGeneratorNodeController>();
                node.statusImage = go.AddComponent<Image>();
                node.unselected = Resources.Load<Sprite>("onestroke-unselected");
                node.normal = Resources.Load<Sprite>("onestroke-node");
                node.wormHole = Resources.Load<Sprite>("onestroke-wormhole");
                node.trigger = Resources.Load<Sprite>("onestroke-trigger");
                node.start = Resources.Load<Sprite>("onestroke-start");
                node.animImage = OneStrokeHiddenImage("anim", go.transform, "onestroke-pulse");
                node.index = Label("index", go.transform, "");
                node.index.raycastTarget = false;
            });
        }

        /// <summary>The OneStroke level designer: the 9x9 nodes, the chapter and level (or node) inputs, the buttons that
        /// load, set wormholes, switches and one-way lines, undo, clear and save, the level title and the toast.</summary>
        static void OneStrokeGeneratorScene()
        {
            MainCamera();
            Add<EventSystem>("EventSystem", null);
            Transform canvas = ScreenCanvas("Canvas").transform;
            GameObject area = Node("OneStroke", canvas);
            GameObject linesPanel, nodesPanel;
            OneStrokeArea(area, out linesPanel, out nodesPanel);

            var tool = area.AddComponent<OneStrokeLevelGenerator>();
            tool.nodesPanel = nodesPanel;
            tool.nodeLinesPanel = linesPanel;
            tool.nodePrefab = OneStrokeGeneratorNodePrefab();
            tool.nodeLinesPrefab = Prefab("OneStrokeGeneratorLines", go =>
            {
                var lines = go.AddComponent<OneStrokeGeneratorLines>();
                lines.linePrefab = OneStrokeLinePrefab("OneStrokeGeneratorLine");
                lines.grayLineRenderer = go.AddComponent<LineRenderer>();
                lines.grayLineRenderer.enabled = false;
                lines.arrow = OneStrokeHiddenImage("arrow", go.transform, "onestroke-arrow");
            });

            Transform bar = Node("tools", canvas).transform;
            tool.level = Label("level", bar, "");
            tool.toast = Label("toast", bar, "");
            tool.input1 = Input("input1", bar);
            tool.input2 = Input("input2", bar);
            ButtonNode("load", bar, "加载", tool.load);
            tool.wormHoleButton = ButtonNode("wormHole", bar, "传送门", tool.setWormHole).gameObject;
            tool.triggerButton = ButtonNode("trigger", bar, "触发器", tool.setTrigger).gameObject;
            tool.directionButton = ButtonNode("direction", bar, "单行道", tool.setDirection).gameObject;
            tool.undoButton = ButtonNode("undo", bar, "撤销", tool.unDo).gameObject;
            ButtonNode("clear", bar, "清除", tool.clear);
            ButtonNode("save", bar, "保存", tool.save);
        }
    }
}
