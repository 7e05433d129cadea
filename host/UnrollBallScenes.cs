/*
 * Builds the UnrollBall game, level generator and level preview scenes and registers them under
 * their scene names. All three share UnrollBallBoard, which puts a board at the world origin with
 * its block prefab and the sprite helper that maps each line type to its image. The game and
 * preview scenes take the play board with its ball from UnrollBallGameNode. The two tool scenes
 * add a screen canvas, with dropdowns in a top bar and evenly spaced buttons in a bottom bar,
 * wired to their controller's methods.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnrollBall;

namespace Host
{
    /// <summary>The UnrollBall game scene, its level generator and level preview, and what their prefabs hold.</summary>
    public static partial class SceneTable
    {
        // the line images of the blocks, itemSprites[value - 1] for each ItemType value
        static readonly string[] UnrollBallLines =
        {
            "PlaceHolder", "CircleLeftTop", "CircleLeftBottom", "CircleRightTop", "CircleRightBottom", "LineVertical",
            "LineHorizontal", "RayLeft", "RayRight", "RayTop", "RayBottom", "CircleLeftTopDouble", "CircleLeftBottomDouble",
            "CircleRightTopDouble", "CircleRightBottomDouble", "RayUpDouble", "RayDownDouble", "RayLeftDouble", "RayRightDouble",
        };

        static void RegisterUnrollBall()
        {
            Engine.Scenes["UnrollBallGame"] = UnrollBallGameScene;
            Engine.Scenes["UnrollBallLevelGenerator"] = UnrollBallLevelGeneratorScene;
            Engine.Scenes["UnrollBallLevelPreview"] = UnrollBallLevelPreviewScene;
        }

        static GameObject UnrollBallSprite(string name, Transform parent, string sprite, bool active)
        {
            GameObject go = Node(name, parent);
            // A null sprite name leaves the renderer empty instead of loading anything.
            go.AddComponent<SpriteRenderer>().sprite = sprite == null ? null : Resources.Load<Sprite>(sprite);
            // The active flag is set after the renderer is added. The lock, hint and hole images
            // therefore start hidden and the line image starts shown.
            go.SetActive(active);
            return go;
        }

        /// <summary>A block (1x1 unit): its image with the line, lock, hint and hole images over it, and its colours.</summary>
        static GameObject UnrollBallItemPrefab()
        {
            return Prefab("UnrollBallItem", go =>
            {
                // The block's own renderer keeps the default sorting order, under the ball and the
                // guide hand.
                go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("unrollball-block");
                var item = go.AddComponent<SquareItem>();
                item.lineObj = UnrollBallSprite("line", go.transform, null, true);
                item.lockObj = UnrollBallSprite("lock", go.transform, "unrollball-lock", false);
                item.hintObj = UnrollBallSprite("hint", go.transform, null, false);
                item.holeObj = UnrollBallSprite("hole", go.transform, "unrollball-hole", false);
                item.startLockSprite = Resources.Load<Sprite>("unrollball-lock-start");
                item.normalColor = Color.white;
                item.startColor = new Color(0.3f, 0.7f, 0.3f);
                item.endColor = new Color(0.9f, 0.3f, 0.2f);
                item.lockColor = new Color(0.6f, 0.6f, 0.6f);
                item.hintColor = new Color(1f, 0.85f, 0.2f);
            });
        }

        /// <summary>A board in the world, centred at the origin: its square background, the block prefab and the line and
        /// hint images the blocks take.</summary>
        static T UnrollBallBoard<T>(string name, int cellSize) where T : UnrollBallBaseGame
        {
            // The board is a root object with no parent.
            var board = Node(name, null).AddComponent<T>();
            board.squareBg = UnrollBallSprite("squareBg", board.transform, "unrollball-board", true);
            board.squarePercentOfScreen = 0.9f;
            board.squarePadding = 0.1f;
            board.itemMargin = 0.05f;
            // The play board passes 0 here, while the generator passes 4 to match the first entry
            // of its size list.
            board.cellSize = cellSize;
            board.itemPrefab = UnrollBallItemPrefab();
            board.itemHelprPrefab = Prefab("UnrollBallItemSprites", go =>
            {
                var lines = go.AddComponent<ItemSpriteHelper>();
                // The sprites keep the order of UnrollBallLines. An ItemType value of 6 reads
                // itemSprites[5], which was loaded as "unrollball-LineVertical".
                lines.itemSprites = UnrollBallLines.Select(n => Resources.Load<Sprite>("unrollball-" + n)).ToArray();
                go.AddComponent<ItemHintSprites>().itemSpriteHelper = lines;
            });
            return board;
        }

        /// <summary>The play board (its size comes with the first level) and its ball.</summary>
        static UnrollBallGame UnrollBallGameNode()
        {
            // The camera is made here, so both the game scene and the preview scene get one from
            // this call.
            MainCamera();
            var game = UnrollBallBoard<UnrollBallGame>("UnrollBallGame", 0);
            game.circlePointOffset = 0.2f;
            game.ballPrefab = Prefab("UnrollBallBall", go =>
            {
                var ball = go.AddComponent<SpriteRenderer>();
                ball.sprite = Resources.Load<Sprite>("unrollball-ball");
                // Sorting order 10 draws the ball over the blocks, and the guide hand's 20 draws
                // the hand over both.
                ball.sortingOrder = 10;
            });
            return game;
        }

        /// <summary>The UnrollBall game: the board and the controller that loads the section's level or the guide.</summary>
        static void UnrollBallGameScene()
        {
            var controller = Add<UnrollBallGameController>("UnrollBallGameController", null);
            controller.game = UnrollBallGameNode();
            controller.handPrefab = Prefab("GuideHand", go =>
            {
                go.AddComponent<SpriteRenderer>().sortingOrder = 20;
                var hand = go.AddComponent<GuideHand>();
                hand.fingerNormal = Resources.Load<Sprite>("finger-normal");
                hand.fingerClick = Resources.Load<Sprite>("finger-click");
            });
        }

        /// <summary>A tool's buttons in a row on the bar below the board.</summary>
        static void UnrollBallButtons(Transform canvas, string[] names, params System.Action[] actions)
        {
            // The bar is 1080 by 300, centred 810 below the canvas centre. The top bars of the
            // tool scenes sit 810 above it.
            GameObject bottom = UIRect("bottom", canvas, new Vector2(0.5f, 0.5f), new Vector2(1080, 300), new Vector2(0, -810)).gameObject;
            for (int i = 0; i < names.Length; i++)
                ButtonNode(names[i], bottom.transform, names[i], actions[i]).transform.localPosition = new Vector3((i - (names.Length - 1) / 2f) * 1000f / names.Length, 0, 0);
        }

        static Dropdown UnrollBallDropdown(string name, Transform parent, float x, float y)
        {
            Dropdown dropdown = DropdownNode(name, parent);
            dropdown.transform.localPosition = new Vector3(x, y, 0);
            return dropdown;
        }

        /// <summary>The UnrollBall level generator: the board (4x4 first, as the size list starts), the size, blank, path
        /// and distraction lists, the step buttons and the toast, above and below the board.</summary>
        static void UnrollBallLevelGeneratorScene()
        {
            MainCamera();
            Add<EventSystem>("EventSystem", null);
            var generator = UnrollBallBoard<LevelGenerator>("LevelGenerator", 4);
            // The starting blank count and path point count of the generator.
            generator.emptyCellCount = 2;
            generator.pathPointCount = 4;

            Transform canvas = ScreenCanvas("Canvas").transform;
            GameObject top = UIRect("top", canvas, new Vector2(0.5f, 0.5f), new Vector2(1080, 300), new Vector2(0, 810)).gameObject;
            var controller = top.AddComponent<LevelGeneratorController>();
            top.AddComponent<LevelDataHelper>();
            controller.levelGenerator = generator;
            // The four dropdowns stand 270 apart across the top bar, at the same height.
            controller.cellDropdown = UnrollBallDropdown("cellDropdown", top.transform, -405, 60);
            controller.blankDropdown = UnrollBallDropdown("blankDropdown", top.transform, -135, 60);
            controller.pathPointDropdown = UnrollBallDropdown("pathPointDropdown", top.transform, 135, 60);
            controller.distractionDropdown = UnrollBallDropdown("distractionDropdown", top.transform, 405, 60);
            // The controller and the generator share one toast label. It sits 80 below the bar's
            // centre and starts hidden.
            controller.toast = generator.toast = Label("toast", top.transform, "");
            controller.toast.transform.localPosition = new Vector3(0, -80, 0);
            controller.toast.gameObject.SetActive(false);

            UnrollBallButtons(canvas, new[] { "generate", "findPath", "fill", "shuffle", "save", "preview" },
                controller.GenerateLevel, controller.FindPath, controller.FillEmptyCell, controller.ShufflePointsOnPath, controller.SaveLevel, controller.PreviewLevel);
        }

        /// <summary>The UnrollBall level preview: the play board with the saved levels' list, the buttons and the panel that
        /// moves a level to another place.</summary>
        static void UnrollBallLevelPreviewScene()
        {
            // The play board is built first, and the camera comes with it.
            UnrollBallGame game = UnrollBallGameNode();
            Add<EventSystem>("EventSystem", null);
            Transform canvas = ScreenCanvas("Canvas").transform;
            GameObject top = UIRect("top", canvas, new Vector2(0.5f, 0.5f), new Vector2(1080, 300), new Vector2(0, 810)).gameObject;
            var preview = top.AddComponent<GamePreview>();
            top.AddComponent<LevelDataHelper>();
            preview.game = game;
            preview.textLevel = Label("textLevel", top.transform, "");
            preview.textLevel.transform.localPosition = new Vector3(-300, 60, 0);
            preview.levelDropdown = UnrollBallDropdown("levelDropdown", top.transform, 100, 60);

            preview.levelPanel = Node("levelPanel", canvas);
            preview.levelOrderDropdown = UnrollBallDropdown("levelOrderDropdown", preview.levelPanel.transform, 0, 100);
            ButtonNode("cancel", preview.levelPanel.transform, "Cancel", preview.CloseLevelPanel).transform.localPosition = new Vector3(-150, -100, 0);
            ButtonNode("ok", preview.levelPanel.transform, "OK", preview.ReorderLevel).transform.localPosition = new Vector3(150, -100, 0);
            // The panel starts hidden. Its OK and Cancel buttons call ReorderLevel and
            // CloseLevelPanel.
            preview.levelPanel.SetActive(false);

            // Eight buttons, paired in order with the eight preview methods that follow.
            UnrollBallButtons(canvas, new[] { "back", "prev", "next", "hint", "reset", "delete", "order", "check" },
                preview.Back, preview.PrevLevel, preview.NextLevel, preview.LevelHints, preview.ResetLevel, preview.DeleteCurrentLevel, preview.AdjustLevelOrder, preview.CheckLevelConnection);
        }
    }
}
