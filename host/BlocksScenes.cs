/*
 * Builds the Blocks game scene, its level tool and the rows of the tool's level list in code.
 * RegisterBlocks maps two scene names and one prefab key to builders, so each runs only when the
 * engine asks for it. The game scene puts every manager on a single "Blocks" object. It hands them
 * the board and select rectangles, the layered panels and the cell prefabs, and also passes the
 * background manager and a level generator to the loader. The level tool pairs a selector panel
 * with a modify panel; the selector holds both panels, and the modify panel starts hidden.
 * BlocksCellPrefab is called three times, with one pivot for background cells and another for
 * piece and guide cells.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The Blocks game scene and its level tool, and what their prefabs hold.</summary>
    public static partial class SceneTable
    {
        // the board: 9x9 cells of 108 px, the select area below it (canvas pixels, the canvas centre at 0,0)
        const float BlocksBoard = 972f;

        static void RegisterBlocks()
        {
            // Only the builders are stored; nothing is created until "BlocksLevelLoader",
            // "BlocksLevelSelector" or the item key is requested.
            Engine.Scenes["BlocksLevelLoader"] = BlocksGameScene;
            Engine.Scenes["BlocksLevelSelector"] = BlocksLevelSelectorScene;
            Placeholders.Prefabs["BlocksLevelSelectorItem"] = BlocksLevelSelectorItemPrefab;
        }

        /// <summary>A Blocks cell: an image with its light and hinted images, 100 px, pivoted as the code places it.</summary>
        static GameObject BlocksCellPrefab(string name, Vector2 pivot)
        {
            return Prefab(name, go =>
            {
                var rt = go.GetComponent<RectTransform>();
                // Background cells use a zero pivot (their position is the lower-left corner),
                // while piece and guide cells use 0.5,0.5, so a position names the cell's centre.
                rt.pivot = pivot;
                // Both sides come from the one constant, so changing it resizes every cell built
                // here: piece, background and guide.
                rt.sizeDelta = new Vector2(BlocksAreaUtils.CELL_ORI_WIDTH_PIXEL, BlocksAreaUtils.CELL_ORI_WIDTH_PIXEL);
                var cell = go.AddComponent<BlocksCellController>();
                cell.image = go.AddComponent<Image>();
                // Both overlays are children added after the cell's own image, so they draw over
                // it. They are hidden by disabling the Image component, not the object, so the
                // controller shows them by setting enabled.
                cell.lightImage = Add<Image>("light", go.transform);
                cell.lightImage.enabled = false;
                cell.hintedImage = Add<Image>("hinted", go.transform);
                cell.hintedImage.enabled = false;
            });
        }

        static GameObject BlocksPiecePrefab()
        {
            return Prefab("BlocksPiece", go =>
            {
                var piece = go.AddComponent<BlocksPieceController>();
                // Each piece gets its own centre-pivoted cell prefab to build its cells from.
                piece.cellPrefab = BlocksCellPrefab("BlocksPieceCell", new Vector2(0.5f, 0.5f));
                piece.shadowPiece = Node("shadowPiece", go.transform);
                // dragArea starts as a zero-size rect. Its clear Image stays invisible but takes
                // raycasts once the code gives it a size.
                var drag = UIRect("dragArea", go.transform, Vector2.zero, Vector2.zero, Vector2.zero);
                drag.gameObject.AddComponent<Image>().color = Color.clear;
                piece.dragArea = drag.gameObject;
                // Two separate colliders, one for each area. Their polygons are not set here.
                piece.colliderGameArea = Add<PolygonCollider2D>("colliderGameArea", go.transform);
                piece.colliderSelectArea = Add<PolygonCollider2D>("colliderSelectArea", go.transform);
            });
        }

        /// <summary>The Blocks game: the board and select areas, the background cells, the guide and the pieces, on a
        /// canvas drawn by the main camera.</summary>
        static void BlocksGameScene()
        {
            Camera camera = MainCamera();
            Transform canvas = CameraCanvas("Canvas", camera).transform;
            GameObject area = Node("Blocks", canvas);
            // With the canvas centre at 0,0, an x of -BlocksBoard/2 = -486 spans the 972 px board
            // from -486 to +486. y runs from -200 to 772, and the select area below spans -760 to
            // -280, leaving an 80 px gap.
            var game = UIRect("GameArea", area.transform, Vector2.zero, new Vector2(BlocksBoard, BlocksBoard), new Vector2(-BlocksBoard / 2, -200));
            var select = UIRect("SelectArea", area.transform, Vector2.zero, new Vector2(BlocksBoard, 480), new Vector2(-BlocksBoard / 2, -760));
            // The order of these three siblings sets the drawing order: background cells at the
            // bottom, then guide pieces, then the live pieces on top.
            GameObject bgCells = Node("BgCells", area.transform);
            GameObject guidePanel = Node("GuidePiecePanel", area.transform);
            GameObject pieces = Node("PiecePanel", area.transform);

            // All managers share one GameObject; each is given the panels and prefabs it works on
            // as fields.
            var utils = area.AddComponent<BlocksAreaUtils>();
            utils.gameAreaPanel = game.gameObject;
            utils.selectAreaPanel = select.gameObject;

            var background = area.AddComponent<BlocksBackgroundManager>();
            background.cellPrefab = BlocksCellPrefab("BlocksBgCell", Vector2.zero);
            background.bgCellParent = bgCells;

            var guide = area.AddComponent<BlocksGuideManager>();
            guide.GuidePiecePanel = guidePanel;
            guide.cellPrefab = BlocksCellPrefab("BlocksGuideCell", new Vector2(0.5f, 0.5f));
            guide.fingerIns = Node("fingerIns", area.transform);
            // This hand is a live node in the scene, not a prefab like the hands of the Blendoku
            // and Flow scenes.
            guide.guideHand = GuideHandNode(area.transform);

            var loader = area.AddComponent<BlocksLevelLoader>();
            // The loader receives the background manager that was built above, so both work from
            // the same instance rather than two.
            loader.piecePrefab = BlocksPiecePrefab();
            loader.backgroundManager = background;
            loader.levelGenerator = area.AddComponent<BlocksLevelGenerator>();
            loader.edgePrefab = Prefab("BlocksEdge", go => go.AddComponent<LineRenderer>());
            loader.piecePanel = pieces;
            // Both edge textures are blank 100x100 textures made in code and only named here.
            loader.edgeNormal = new Texture2D(100, 100) { name = "edgeNormal" };
            loader.edgeInside = new Texture2D(100, 100) { name = "edgeInside" };
        }

        /// <summary>The tutorial hand: a sprite with its normal and pressed images.</summary>
        static GuideHand GuideHandNode(Transform parent)
        {
            GameObject go = Node("GuideHand", parent);
            // A SpriteRenderer, not a UI Image: the hand draws as a world sprite over the canvas
            // area.
            go.AddComponent<SpriteRenderer>();
            var hand = go.AddComponent<GuideHand>();
            hand.fingerNormal = Resources.Load<Sprite>("finger-normal");
            hand.fingerClick = Resources.Load<Sprite>("finger-click");
            return hand;
        }

        /// <summary>The Blocks level tool: the generated list with its inputs and buttons, and the panel that paints one level.</summary>
        static void BlocksLevelSelectorScene()
        {
            MainCamera();
            // An EventSystem is needed for the screen canvas's inputs, toggles and buttons to
            // receive input.
            Add<EventSystem>("EventSystem", null);
            Transform canvas = ScreenCanvas("Canvas").transform;
            GameObject list = Node("panelSelector", canvas);
            GameObject modifyPanel = Node("panelModify", canvas);

            var selector = list.AddComponent<BlocksLevelSelector>();
            selector.levelGenerator = list.AddComponent<BlocksLevelGenerator>();
            selector.panelSelector = list;
            selector.panelModify = modifyPanel;
            // The fields keep each InputField's textComponent, the Text that displays the entry,
            // rather than the InputField itself.
            selector.pieceCount = Input("pieceCount", list.transform).textComponent;
            selector.shapeIndex = Input("shapeIndex", list.transform).textComponent;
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
            ButtonNode("save", list.transform, "Save", selector.save);
            ButtonNode("exchange", list.transform, "Exchange", selector.exchange);
            ButtonNode("insert", list.transform, "Insert", selector.insert);

            // The item key matches the one RegisterBlocks maps to BlocksLevelSelectorItemPrefab,
            // so each row the list creates is filled by that method.
            selector.ScrollList = LevelList(list.transform, 300, "BlocksLevelSelectorItem");

            var modify = modifyPanel.AddComponent<BlocksLevelModify>();
            modify.grid = Node("grid", modifyPanel.transform);
            modify.pieceColors = Node("pieceColors", modifyPanel.transform);
            // pieceColors carries a ToggleGroup on the parent that will hold the colour items.
            modify.pieceColors.AddComponent<ToggleGroup>();
            modify.cellPrefab = Prefab("cell", go =>
            {
                var item = go.AddComponent<BlocksLevelModifyCellStatusItem>();
                item.image = go.AddComponent<Image>();
                go.AddComponent<Button>().onClick.AddListener(item.onClicked);
            });
            modify.colorPrefab = Prefab("color", go =>
            {
                var item = go.AddComponent<BlocksLevelModifyColorItem>();
                item.image = go.AddComponent<Image>();
                item.cellStatusText = Label("Text", go.transform, "");
                item.toggle = go.AddComponent<Toggle>();
                item.toggle.onValueChanged.AddListener(item.onChecked);
            });
            ButtonNode("save", modifyPanel.transform, "Save", modify.save);
            ButtonNode("clear", modifyPanel.transform, "Clear", modify.clear);
            ButtonNode("back", modifyPanel.transform, "Back", modify.back);
            // Only the selector is visible at first; the selector holds both panels through
            // panelSelector and panelModify.
            modifyPanel.SetActive(false);
        }

        /// <summary>A row of the Blocks level list: its index, the select toggle, the edit button and the 9x9 preview.</summary>
        static void BlocksLevelSelectorItemPrefab(GameObject go)
        {
            // This expects the row's root to already carry a BlocksLevelSelectorItem.
            var item = go.GetComponent<BlocksLevelSelectorItem>();
            item.index = Label("index", go.transform, "");
            item.toggle = Add<Toggle>("toggle", go.transform);
            item.toggle.onValueChanged.AddListener(item.onChecked);
            Wire(go, "modify", item.modifyItem);
            Transform cells = Node("cells", go.transform).transform;
            item.cellImages = new System.Collections.Generic.List<Image>();
            // One image for each board cell, CELL_COUNT squared; with 9 cells a side that is 81
            // images, named c0 to c80.
            for (int i = 0; i < BlocksAreaUtils.CELL_COUNT * BlocksAreaUtils.CELL_COUNT; i++) item.cellImages.Add(Add<Image>("c" + i, cells));
        }
    }
}
