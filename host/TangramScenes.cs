using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The Tangram game scene and its chapter tool (generator, selector and manual editor), and what their
    /// prefabs hold.</summary>
    public static partial class SceneTable
    {
        // the pieces' colours (Blocks' palette); a piece's snap shadow and the guide's target take its colour, see-through
        static readonly string[] TangramColors = { "#fc4c4c", "#f2c700", "#0ec9ff", "#8cda0d", "#ff9600", "#577fff", "#d649ff", "#e92d8f", "#00d9c7", "#8bacff" };

        static void RegisterTangram()
        {
            Engine.Scenes["TangramLevelLoader"] = TangramGameScene;
            Engine.Scenes["TangramLevelSelector"] = TangramLevelSelectorScene;
            Placeholders.Prefabs["TangramLevelSelectorItem"] = TangramLevelSelectorItemPrefab;
        }

        static MeshRenderer TangramMesh(GameObject go, out MeshFilter filter, int materials)
        {
            filter = go.AddComponent<MeshFilter>();
            var renderer = go.AddComponent<MeshRenderer>();
            renderer.materials = Enumerable.Range(0, materials).Select(i => new Material()).ToArray();
            return renderer;
        }

        /// <summary>A piece: its mesh (colour and texture materials), the colliders of the board and of the select area on
        /// the piece itself (the touch picks the piece), and the snap shadow.</summary>
        static GameObject TangramPiecePrefab()
        {
            return Prefab("TangramPiece", go =>
            {
                var piece = go.AddComponent<PieceController>();
                piece.meshRenderer = TangramMesh(go, out piece.meshFilter, 2);
                piece.colliderGameArea = go.AddComponent<PolygonCollider2D>();
                piece.colliderSelectArea = go.AddComponent<PolygonCollider2D>();
                piece.outRectangle = Node("outRectangle", go.transform);
                piece.outRectangleMeshRenderer = TangramMesh(piece.outRectangle, out piece.outRectangleMeshFilter, 1);
            });
        }

        /// <summary>The Tangram game: the board (1000 px square, its lower left corner at 40,740 on the screen, 100 px a
        /// cell) and the select area below it (1000x500 from 40,180) on a canvas drawn by the main camera; the pieces,
        /// the guide's blinking target and hand in the world, 100 px a unit.</summary>
        static void TangramGameScene()
        {
            Camera camera = MainCamera();
            Transform canvas = CameraCanvas("Canvas", camera).transform;
            var game = UIRect("GameArea", canvas, new Vector2(0.5f, 0.5f), new Vector2(1000, 1000), new Vector2(0, 280));
            var select = UIRect("SelectArea", canvas, new Vector2(0.5f, 0.5f), new Vector2(1000, 500), new Vector2(0, -530));

            GameObject root = Node("Tangram", null);
            var utils = root.AddComponent<TangramAreaUtils>();
            utils.gameAreaPanel = game.gameObject;
            utils.selectAreaPanel = select.gameObject;

            var loader = root.AddComponent<TangramLevelLoader>();
            loader.piecePrefab = TangramPiecePrefab();
            loader.piecePanel = Node("PiecePanel", root.transform);
            foreach (string hex in TangramColors)
            {
                Color color = BlocksLevelLoader.parseColorStr(hex);
                loader.pieceColors.Add(color);
                loader.shadowColors.Add(new Color(color.r, color.g, color.b, 0.4f));
            }
            for (int i = 1; i <= 3; i++) loader.pieceTextures.Add(new Texture2D(100, 100) { name = "tangram-pattern" + i });
            loader.hintTexture = new Texture2D(100, 100) { name = "tangram-hinted" };

            // the guide's target: the mesh of the piece to place, blinking where it goes
            GameObject target = Node("GuidePiecePanel", root.transform);
            var guide = target.AddComponent<TangramGuideManager>();
            guide.meshRenderer = TangramMesh(target, out guide.meshFilter, 1);
            guide.GuidePiecePanel = target;
            guide.levelLoader = loader;
            guide.fingerIns = Node("fingerIns", root.transform);
            guide.fingerIns.transform.position = new Vector3(0, 0, -2);
            guide.guideHand = GuideHandNode(root.transform);
        }

        /// <summary>The Tangram chapter tool: the generated list with its inputs and buttons, and the manual editor that
        /// draws one level on the grid's nodes.</summary>
        static void TangramLevelSelectorScene()
        {
            MainCamera();
            Add<EventSystem>("EventSystem", null);
            Transform canvas = ScreenCanvas("Canvas").transform;
            GameObject list = Node("panelSelector", canvas);
            GameObject modifyPanel = Node("panelModify", canvas);
            modifyPanel.SetActive(false);

            list.AddComponent<TangramAreaUtils>();
            var selector = list.AddComponent<TangramLevelSelector>();
            selector.levelGenerator = list.AddComponent<TangramLevelGenerator>();
            selector.selectPanel = list;
            selector.modifyPanel = modifyPanel;
            selector.pieceCount = Input("pieceCount", list.transform).textComponent;
            selector.chapterCount = Input("chapterCount", list.transform).textComponent;
            selector.oriIndexText = Input("oriIndex", list.transform).textComponent;
            selector.newIndexText = Input("newIndex", list.transform).textComponent;
            selector.selectedCount = Label("selectedCount", list.transform, "");
            selector.toast = Label("toast", list.transform, "");
            ButtonNode("generate", list.transform, "Generate", selector.generateNewData);
            ButtonNode("select50", list.transform, "Select 50", selector.selectFront50);
            ButtonNode("onlySelected", list.transform, "Only selected", selector.showOnlySelected);
            ButtonNode("clear", list.transform, "Clear", selector.clear);
            ButtonNode("load", list.transform, "Load", selector.loadData);
            ButtonNode("convert", list.transform, "Convert", selector.convertLevelData);
            ButtonNode("save", list.transform, "Save", selector.save);
            ButtonNode("exchange", list.transform, "Exchange", selector.exchange);
            ButtonNode("insert", list.transform, "Insert", selector.insert);

            selector.ScrollList = LevelList(list.transform, 320, "TangramLevelSelectorItem");

            // the manual editor: 11x11 grid nodes, 80 px apart, row 0 at the bottom as on the game's board
            var editor = modifyPanel.AddComponent<TangramLevelGenerator2>();
            modifyPanel.AddComponent<TouchManager>();
            editor.level = Label("level", modifyPanel.transform, "");
            editor.toast = Label("toast", modifyPanel.transform, "");
            var cells = UIRect("cells", modifyPanel.transform, new Vector2(0.5f, 0.5f), new Vector2(880, 880), new Vector2(0, 200));
            cells.localScale = new Vector3(1, -1, 1);
            var nodes = cells.gameObject.AddComponent<GridLayoutGroup>();
            nodes.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            nodes.constraintCount = TangramAreaUtils.CELL_COUNT + 1;
            nodes.cellSize = new Vector2(80, 80);
            editor.cells = cells.gameObject;
            editor.cellLines = Node("cellLines", modifyPanel.transform);
            editor.cellLinePrefab = Prefab("cellLine", go => go.AddComponent<LineRenderer>());
            editor.nodePrefab = Prefab("node", go =>
            {
                var node = go.AddComponent<TangramGeneratorNodeController>();
                go.AddComponent<Image>().color = Color.clear;
                go.AddComponent<Button>().onClick.AddListener(node.OnNodeClicked);
                node.selectedStatus = Add<Image>("selected", go.transform);
                node.selectedStatus.color = BlocksLevelLoader.parseColorStr(TangramColors[0]);
                node.selectedStatus.raycastTarget = false;
                node.selectedStatus.enabled = false;
                node.linePrefab = Prefab("line", line => line.AddComponent<LineRenderer>());
            });
            ButtonNode("save", modifyPanel.transform, "Save", editor.save);
            ButtonNode("clear", modifyPanel.transform, "Clear", editor.clear);
            ButtonNode("back", modifyPanel.transform, "Back", editor.back);
        }

        /// <summary>A row of the Tangram level list: its index, the select toggle, the edit button and the outlines of
        /// the level's pieces.</summary>
        static void TangramLevelSelectorItemPrefab(GameObject go)
        {
            var item = go.GetComponent<TangramLevelSelectorItem>();
            item.index = Label("index", go.transform, "");
            item.toggle = Add<Toggle>("toggle", go.transform);
            item.toggle.onValueChanged.AddListener(item.onChecked);
            Wire(go, "modify", item.modifyButtonClicked);
            item.lineRender = Prefab("outline", line => line.AddComponent<LineRenderer>());
        }
    }
}
