/*
 * Registers three scene builders by name and assembles each Kami scene in code: the play scene,
 * the level editor and the level preview. KamiGameNode builds the play board, using KamiBoard for
 * the board's values, prefabs and mask, and KamiColorMenuNode for the palette. The play and
 * preview scenes both start from KamiGameNode, while the editor calls KamiBoard directly on its
 * generator with no gravity. The editor and the preview add a screen canvas with a top strip and a
 * bottom strip of controls. Their buttons are bound by index from parallel arrays of names and
 * actions.
 */
using Hawk;
using Kami;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The Kami game scene, its level editor and level preview, and what their prefabs hold.</summary>
    public static partial class SceneTable
    {
        /// <summary>
        /// Maps each Kami scene name to the method below that builds it.
        /// </summary>
        static void RegisterKami()
        {
            Engine.Scenes["KamiGame"] = KamiGameScene;
            Engine.Scenes["KamiLevelGenerator"] = KamiLevelGeneratorScene;
            Engine.Scenes["KamiLevelPreview"] = KamiLevelPreviewScene;
        }

        /// <summary>A triangle of the board: its sprite, shadow, lock sprites and its shape (1 unit wide, as the sprite:
        /// a full triangle points left; a half one, on the bottom row, is the upper half of a left-pointing one).</summary>
        static GameObject KamiItemPrefab(bool half)
        {
            return Prefab("KamiItem", go =>
            {
                var item = go.AddComponent<KamiItem>();
                item.spriteRenderer = go.AddComponent<SpriteRenderer>();
                item.normalSprite = item.spriteRenderer.sprite = Resources.Load<Sprite>(half ? "kami-half" : "kami-triangle");
                item.lockSprite = Resources.Load<Sprite>("kami-lock");
                item.lockShadowSprite = Resources.Load<Sprite>("kami-lock-shadow");
                item.shadow = Add<SpriteRenderer>("shadow", go.transform);
                item.shadow.sprite = Resources.Load<Sprite>("kami-shadow");
                // The full path runs from a tip at (-0.5, 0) to a vertical base at x = 0.5 that
                // spans y = -0.5 to 0.5, so it is 1 unit each way. The half path is the upper half
                // of that shape, (-0.5, 0), (0.5, 0.5) and (0.5, 0), moved down 0.25 so that its
                // 0.5 height is centred on the origin.
                go.AddComponent<PolygonCollider2D>().SetPath(0, half
                    ? new[] { new Vector2(-0.5f, -0.25f), new Vector2(0.5f, -0.25f), new Vector2(0.5f, 0.25f) }
                    : new[] { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, -0.5f) });
            });
        }

        /// <summary>The board's values and prefabs, its background and the mask whose circle spreads a colour.</summary>
        static void KamiBoard(BaseKamiGame game, Transform canvas, KamiGravity gravity)
        {
            // Resources.Load returns null if the Resources folders hold no KamiConfigs asset under
            // that name.
            game.kamiConfigs = Resources.Load<KamiConfigs>("KamiConfigs");
            // Gravity is the only board value the callers pass in: Left for the play board, None
            // for the editor.
            game.gravity = gravity;
            game.squarePercentOfScreen = 0.8f;
            game.squarePadding = 0.1f;
            game.paddingPercentOfScreen = 0.02f;
            game.maskSortingOrder = 10;
            game.lineWidth = 0.02f;
            game.lineColor = new Color(1, 1, 1, 0.3f);
            // The full and half triangle prefabs come from the same builder and differ only in
            // sprite and collider path.
            game.itemPrefab = KamiItemPrefab(false);
            game.itemHalfPrefab = KamiItemPrefab(true);
            game.linePrefab = Prefab("KamiLine", go => go.AddComponent<KamiLineItem>().lineRenderer = go.AddComponent<LineRenderer>());
            // squareBg is a child of the game's own transform, so it moves with the board; the
            // other nodes in this file that are created with a null parent do not.
            game.squareBg = Node("squareBg", game.transform);
            game.squareBg.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("kami-board");

            // the mask covers the board and lets taps through to the triangles
            var mask = UIRect("KamiMask", canvas, new Vector2(0.5f, 0.5f), Vector2.zero, Vector2.zero);
            // Anchors from 0 to 1 with a zero size delta stretch the mask over the whole canvas,
            // whatever its size.
            mask.anchorMin = Vector2.zero;
            mask.anchorMax = Vector2.one;
            game.kamiMask = mask.gameObject.AddComponent<KamiMask>();
            game.kamiMask.bg = Add<Image>("bg", mask);
            game.kamiMask.bg.color = Color.clear;
            game.kamiMask.bg.raycastTarget = false;
            game.kamiMask.circle = Add<Image>("circle", game.kamiMask.bg.transform);
            game.kamiMask.circle.raycastTarget = false;
            // The circle starts disabled, so the mask draws nothing at first.
            game.kamiMask.circle.enabled = false;
        }

        /// <summary>The Kami play board: the game with its colour menu, hint arrow and backgrounds, on a canvas drawn by
        /// the main camera.</summary>
        static KamiGame KamiGameNode()
        {
            // The preview scene builds this same node, so a change here changes both the play
            // board and the preview board.
            Camera camera = MainCamera();
            Canvas canvas = CameraCanvas("Canvas", camera);
            var game = Node("KamiGame", null).AddComponent<KamiGame>();
            // The full background and the hint arrow are created with a null parent, outside the
            // game's hierarchy.
            game.fullBGRenderer = Add<SpriteRenderer>("fullBG", null);
            game.fullBGRenderer.sprite = Resources.Load<Sprite>("kami-bg");
            KamiBoard(game, canvas.transform, KamiGravity.Left);
            game.kamiColorMenu = KamiColorMenuNode(canvas);
            game.hintArrow = Add<KamiHintArrow>("hintArrow", null);
            game.hintArrow.spriteRenderer = game.hintArrow.gameObject.AddComponent<SpriteRenderer>();
            game.hintArrow.spriteRenderer.sprite = Resources.Load<Sprite>("kami-arrow");
            game.hintArrow.spriteRenderer.enabled = false;
            // Sorting order 20 is above the maskSortingOrder of 10 that KamiBoard sets; the
            // arrow's renderer starts disabled.
            game.hintArrow.spriteRenderer.sortingOrder = 20;
            return game;
        }

        /// <summary>The palette beside the board: the title with the moves left, five colour toggles and the guide images.
        /// The toggles stand where the menu's vertical layout puts them, below the title.</summary>
        static KamiColorMenu KamiColorMenuNode(Canvas canvas)
        {
            var root = UIRect("KamiColorMenu", canvas.transform, new Vector2(0.5f, 0.5f), Vector2.zero, Vector2.zero);
            // Stretched over the whole canvas like the mask, so the child anchors below are
            // fractions of the canvas.
            root.anchorMin = Vector2.zero;
            root.anchorMax = Vector2.one;
            var menu = root.gameObject.AddComponent<KamiColorMenu>();
            // This cast holds because a Canvas's transform is a RectTransform.
            menu.canvasTransform = (RectTransform)canvas.transform;
            menu.itemMaxWidth = 160;
            menu.guideHeightOffset = -0.8f;

            menu.toggleRectTransform = UIRect("colors", root, new Vector2(0.5f, 0.5f), Vector2.zero, Vector2.zero);
            // The colour column takes the right fifth of the canvas width (x anchors 0.8 to 1) and
            // the middle 60% of its height (y anchors 0.2 to 0.8).
            menu.toggleRectTransform.anchorMin = new Vector2(0.8f, 0.2f);
            menu.toggleRectTransform.anchorMax = new Vector2(1f, 0.8f);
            menu.layoutGroup = menu.toggleRectTransform.gameObject.AddComponent<VerticalLayoutGroup>();
            menu.layoutGroup.spacing = 20;
            // One ToggleGroup on the column links all five toggles, so at most one colour is
            // checked at a time.
            var group = menu.toggleRectTransform.gameObject.AddComponent<ToggleGroup>();

            // The title is the column's first child, anchored to its top centre, so the vertical
            // layout puts it ahead of the toggles.
            menu.titleRectTransform = UIRect("title", menu.toggleRectTransform, new Vector2(0.5f, 1f), new Vector2(160, 160), Vector2.zero);
            menu.titleRectTransform.anchorMin = menu.titleRectTransform.anchorMax = new Vector2(0.5f, 1f);
            menu.titleRectTransform.anchoredPosition = Vector2.zero;
            menu.textSolveCount = Label("textSolveCount", menu.titleRectTransform, "");

            // The toggle count comes only from this array's length, which the loop uses.
            menu.toggles = new KamiColorToggle[5];
            for (int i = 0; i < menu.toggles.Length; i++)
            {
                var rt = UIRect("color", menu.toggleRectTransform, new Vector2(0.5f, 0.5f), new Vector2(160, 160), Vector2.zero);
                // The anchor height is (4.5 - i) / 6 of the column: 0.75 for the first toggle,
                // then 0.583, 0.417 and 0.25, and about 0.083 for the fifth, a sixth apart from
                // the top down.
                rt.anchorMin = rt.anchorMax = new Vector2(0.5f, (4.5f - i) / 6f);
                rt.anchoredPosition = Vector2.zero;
                var item = menu.toggles[i] = rt.gameObject.AddComponent<KamiColorToggle>();
                item.bg = Add<Image>("bg", rt);
                item.checkmark = Add<Image>("checkmark", rt);
                item.cover = Node("cover", rt);
                item.cover.SetActive(false);
                var toggle = rt.gameObject.AddComponent<Toggle>();
                toggle.group = group;
                // Each toggle reports its value changes to its own KamiColorToggle.
                toggle.onValueChanged.AddListener(item.OnItemChecked);
            }

            // KamiGuideImage creates the three guide images hidden and keeps them out of raycasts,
            // so when shown they do not take taps meant for the palette or the board.
            menu.imageCenter = KamiGuideImage("imageCenter", root, "kami-guide-color");
            menu.imageBottom = KamiGuideImage("imageBottom", root, "kami-guide-tap");
            menu.imageTop = KamiGuideImage("imageTop", root, "kami-guide-goal");
            return menu;
        }

        /// <summary>
        /// Creates an image under parent with the named sprite from Resources, set not to take
        /// raycasts and left inactive.
        /// </summary>
        static Image KamiGuideImage(string name, Transform parent, string sprite)
        {
            var image = Add<Image>(name, parent);
            image.sprite = Resources.Load<Sprite>(sprite);
            image.raycastTarget = false;
            image.gameObject.SetActive(false);
            return image;
        }

        /// <summary>The Kami game: the board, the palette and the controller that loads the section's level.</summary>
        static void KamiGameScene()
        {
            KamiGame game = KamiGameNode();
            // The controller sits on its own root object and reaches the board only through its
            // kamiGame field.
            Add<KamiGameController>("KamiGameController", null).kamiGame = game;
        }

        /// <summary>The Kami level editor: the board, the holder colour and the palette's five colours to paint with,
        /// the palette and mode lists and the buttons, on a screen canvas above and below the board.</summary>
        static void KamiLevelGeneratorScene()
        {
            Camera camera = MainCamera();
            // The editor's dropdowns, buttons and toggles take input through this EventSystem.
            Add<EventSystem>("EventSystem", null);
            var generator = Node("KamiLevelGenerator", null).AddComponent<KamiLevelGenerator>();
            // The board gets its own camera canvas; the controls go on a separate screen canvas
            // below.
            KamiBoard(generator, CameraCanvas("BoardCanvas", camera).transform, KamiGravity.None);

            Transform canvas = ScreenCanvas("Canvas").transform;
            // Two strips of 1080 by 300, centred 810 above and 810 below the canvas centre.
            GameObject top = UIRect("top", canvas, new Vector2(0.5f, 0.5f), new Vector2(1080, 300), new Vector2(0, 810)).gameObject;
            GameObject bottom = UIRect("bottom", canvas, new Vector2(0.5f, 0.5f), new Vector2(1080, 300), new Vector2(0, -810)).gameObject;
            var controller = top.AddComponent<KamiLevelGeneratorController>();
            controller.levelGenerator = generator;
            controller.levelDataHelper = Add<KamiLevelDataHelper>("levelDataHelper", null);
            controller.dropdownColors = KamiDropdown("dropdownColors", top.transform, new Vector2(-400, 80));
            controller.dropdownMode = KamiDropdown("dropdownMode", top.transform, new Vector2(-200, 80));
            controller.textSolveCount = Label("textSolveCount", top.transform, "");
            controller.textSolveCount.transform.localPosition = new Vector3(100, 80, 0);
            controller.toast = Label("toast", top.transform, "");
            controller.toast.transform.localPosition = new Vector3(350, 80, 0);
            // names and actions are parallel arrays paired by index, and the loop runs over
            // names.Length, so both arrays must keep the same length and order. Each name is
            // passed to ButtonNode as both its first and third argument.
            string[] names = { "fill", "saveColors", "restoreColors", "saveLevel", "preview" };
            System.Action[] actions = { controller.FillKamiWithCurrentColor, controller.SaveColors, controller.RestoreColors, controller.SaveLevel, controller.PreviewLevel };
            for (int i = 0; i < names.Length; i++)
                ButtonNode(names[i], top.transform, names[i], actions[i]).transform.localPosition = new Vector3(-400 + i * 200, -60, 0);

            var group = bottom.AddComponent<ToggleGroup>();
            // Six toggles are placed 180 apart, from x = -450 to 450, and share one ToggleGroup;
            // only the first starts on.
            controller.toogleHelpers = new ToggleHelper[6];
            for (int i = 0; i < controller.toogleHelpers.Length; i++)
            {
                GameObject go = Node("color", bottom.transform);
                go.transform.localPosition = new Vector3(-450 + i * 180, 0, 0);
                var helper = go.AddComponent<ToggleHelper>();
                helper.bg = go.AddComponent<Image>();
                var toggle = go.AddComponent<Toggle>();
                toggle.group = group;
                toggle.isOn = i == 0;
                // Each toggle reports to its own ToggleHelper, which is stored at the same index
                // in toogleHelpers.
                toggle.onValueChanged.AddListener(helper.OnToggleValueChanged);
                controller.toogleHelpers[i] = helper;
            }
        }

        /// <summary>
        /// Creates a dropdown under parent and sets its local position.
        /// </summary>
        static Dropdown KamiDropdown(string name, Transform parent, Vector2 position)
        {
            Dropdown dropdown = DropdownNode(name, parent);
            dropdown.transform.localPosition = position;
            return dropdown;
        }

        /// <summary>The Kami level preview: the play board with the preview's level list, its buttons and toast.</summary>
        static void KamiLevelPreviewScene()
        {
            // This is the same board that KamiGameScene builds, camera canvas included.
            KamiGame game = KamiGameNode();
            Add<EventSystem>("EventSystem", null);
            Transform canvas = ScreenCanvas("PreviewCanvas").transform;
            GameObject top = UIRect("top", canvas, new Vector2(0.5f, 0.5f), new Vector2(1080, 300), new Vector2(0, 810)).gameObject;
            GameObject bottom = UIRect("bottom", canvas, new Vector2(0.5f, 0.5f), new Vector2(1080, 300), new Vector2(0, -810)).gameObject;

            // the preview's buttons call the shared preview controller, as its prefab wires them
            var preview = top.AddComponent<BaseLevelPreviewController>();
            preview.textLevel = Label("textLevel", top.transform, "");
            preview.textLevel.transform.localPosition = new Vector3(-300, 80, 0);
            preview.textToast = Label("textToast", top.transform, "");
            preview.textToast.transform.localPosition = new Vector3(300, 80, 0);
            preview.quickDropdown = KamiDropdown("quickDropdown", top.transform, new Vector2(0, 80));
            preview.levelOrderSettingPrefab = Prefab("LevelOrderSetting", go =>
            {
                // The order setting prefab carries its own overlay canvas, so each instance draws
                // in screen space on its own.
                go.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
                var setting = go.AddComponent<LevelOrderSetting>();
                setting.orderDropdown = KamiDropdown("orderDropdown", go.transform, new Vector2(0, 100));
                Wire(go, "cancel", setting.OnCanelClick).transform.localPosition = new Vector3(-150, -100, 0);
                Wire(go, "ok", setting.OnPositiveClick).transform.localPosition = new Vector3(150, -100, 0);
            });
            // These are parallel arrays paired by index: prev to PreviewLevel, next to NextLevel,
            // and so on through back to Back. The eight buttons sit 120 apart in the bottom strip,
            // at x = -420, -300 and onward up to 420.
            string[] names = { "prev", "next", "delete", "reset", "hint", "order", "undo", "back" };
            System.Action[] actions = { preview.PreviewLevel, preview.NextLevel, preview.DeleteCurrentLevel, preview.ResetLevel, preview.ShowLevelHint, preview.LevelOrderSetting, preview.LevelUndo, preview.Back };
            for (int i = 0; i < names.Length; i++)
                ButtonNode(names[i], bottom.transform, names[i], actions[i]).transform.localPosition = new Vector3(-420 + i * 120, 0, 0);

            // The Kami controller holds the generic preview controller, a data helper of its own
            // and the board built above.
            var controller = Add<KamiLevelPreviewController>("KamiLevelPreviewController", null);
            controller.baseLevelPreview = preview;
            controller.levelDataHelper = Add<KamiLevelDataHelper>("levelDataHelper", null);
            controller.kamiGame = game;
        }
    }
}
