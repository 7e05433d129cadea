/*
 * Builds the Blendoku game scene, its level editor and the guide dialog's pages in code rather
 * than from saved scene files. RegisterBlendoku stores the builder methods under scene names and a
 * prefab path, so nothing is built until the engine asks for that name. Each builder creates its
 * camera and canvas, adds the controller component, and then creates the child nodes and prefabs
 * it needs. It assigns each of these to one of the controller's fields, so the controller reaches
 * every part through those references. Stretch and Hidden are small helpers that fill a parent and
 * hide a node while returning it for chaining.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.UI.Extensions.ColorPicker;

namespace Host
{
    /// <summary>The Blendoku game scene, its level editor and the guide dialog, and what their prefabs hold.</summary>
    public static partial class SceneTable
    {
        // what each level type's page of the guide dialog says (Blendoku.GameType 0..4)
        static readonly string[] BlendokuGuideTexts =
        {
            "Put each colour of the palette on its cell: every row and column runs as a smooth gradient.",
            "Cells marked alike are clones: the colour put on one shows on its partner too.",
            "No colour is shown: all of them are in the palette.",
            "All the colours are on the grid, out of order: swap them into place.",
            "Two colours of the palette belong nowhere: leave them out.",
        };

        static void RegisterBlendoku()
        {
            // Method groups are stored, not results: building happens only when the engine looks
            // up "BlendokuGame" or "BlendokuGeneratorController".
            Engine.Scenes["BlendokuGame"] = BlendokuGameScene;
            Engine.Scenes["BlendokuGeneratorController"] = BlendokuGeneratorScene;
            Placeholders.Prefabs["View/Dialogs/BlendokuGuide"] = BlendokuGuidePrefab;
        }

        /// <summary>A rectangle that fills its parent.</summary>
        static RectTransform Stretch(string name, Transform parent)
        {
            var rt = Node(name, parent).GetComponent<RectTransform>();
            // Anchors on the parent's corners plus a zero sizeDelta leave every edge offset at
            // zero, so the rect keeps the parent's size when the parent resizes.
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
            return rt;
        }

        static Image Hidden(Image image)
        {
            // This deactivates the whole GameObject, children included, not just the Image, so the
            // controller has to call SetActive(true) to show it. The image is returned so a call
            // can feed a field assignment directly.
            image.gameObject.SetActive(false);
            return image;
        }

        /// <summary>A Blendoku cell (answer grid and palette): its background, colour, lock and clone marks and the
        /// image of its finishing zoom; a tap is its click.</summary>
        static GameObject BlendokuItemPrefab()
        {
            return Prefab("BlendokuItem", go =>
            {
                // The Animator gets no controller asset here.
                go.AddComponent<Animator>();
                var item = go.AddComponent<GameItemController>();
                go.AddComponent<Button>().onClick.AddListener(item.OnClick);
                // All the visible parts sit under one full-size "content" child, which is exposed
                // as contentObject so the cell's look can be switched or moved as one piece.
                Transform content = Stretch("content", go.transform);
                item.contentObject = content.gameObject;
                // The bg child is added before the image child, so the colour image draws over the
                // background. UI siblings added later render on top.
                item.bg = Stretch("bg", content).gameObject.AddComponent<Image>();
                // The sprite is only loaded into bgSprite and not set on bg; the controller
                // decides when to apply it.
                item.bgSprite = Resources.Load<Sprite>("blendoku-select-bg");
                item.image = Stretch("image", content).gameObject.AddComponent<Image>();
                item.lockImage = Hidden(Add<Image>("lock", content));
                item.lockImage.sprite = Resources.Load<Sprite>("blendoku-lock");
                // The clone mark gets no sprite here, unlike the lock; two sprites are loaded so
                // the controller can choose between the normal and the white one.
                item.cloneImage = Hidden(Add<Image>("clone", content));
                item.cloneSprite = Resources.Load<Sprite>("blendoku-clone");
                item.cloneWhiteSprite = Resources.Load<Sprite>("blendoku-clone-white");
                // anim is the last child of content, so the finishing zoom draws above bg, image
                // and both marks.
                item.animImage = Hidden(Stretch("anim", content).gameObject.AddComponent<Image>());
            });
        }

        /// <summary>The Blendoku game on a canvas drawn by the main camera: the answer grid (1000 px square, its lower left
        /// corner at 40,700 on the screen) and the palette below it (1000x460, from 40,200), the background that reacts
        /// to a drag, the finger line, the selection ring, the guide's mask, text and hand.</summary>
        static void BlendokuGameScene()
        {
            Camera camera = MainCamera();
            Transform canvas = CameraCanvas("Canvas", camera).transform;
            var game = Node("Blendoku", canvas).AddComponent<BlendokuController>();
            // Added to the canvas before root, so it draws behind everything; raycastTarget is off
            // so taps reach the nodes under root.
            game.realBgImage = Add<Image>("bg", canvas);
            game.realBgImage.raycastTarget = false;
            RectTransform root = Stretch("root", canvas);
            game.root = root.gameObject;

            // As the first child of root, this full-size image sits beneath the areas and overlays
            // added later. A clear colour keeps it invisible while it still takes raycasts, so
            // BlendokuTouchManager receives drags that land outside the cells.
            Image touch = Stretch("touch", root).gameObject.AddComponent<Image>();
            touch.color = Color.clear;
            touch.gameObject.AddComponent<BlendokuTouchManager>();

            GameObject content = Stretch("content", root).gameObject;
            game.contentLayout = content;
            // cycle is content's first child, so the selection ring draws under the answer and
            // palette areas; it also ignores the pointer.
            game.cycleImage = Hidden(Add<Image>("cycle", content.transform));
            game.cycleImage.raycastTarget = false;
            game.answerArea = UIRect("answerArea", content.transform, Vector2.zero, new Vector2(1000, 1000), new Vector2(-500, -260)).gameObject;
            game.selectArea = UIRect("selectArea", content.transform, new Vector2(0, 0.5f), new Vector2(1000, 460), new Vector2(-500, -530)).gameObject;
            // One cell prefab serves both the answer area and the select area.
            game.itemPrefab = BlendokuItemPrefab();
            // The grid and palette start hidden until the controller activates contentLayout.
            content.SetActive(false);

            // Added after content, so the finger line draws over the cells.
            GameObject line = Node("fingerLine", root);
            var finger = line.AddComponent<FingerLineController>();
            finger.lineRender = line.AddComponent<LineRenderer>();
            finger.fingerPoint = Hidden(Add<Image>("fingerPoint", line.transform));
            finger.fingerPoint.raycastTarget = false;

            // The mask comes after content and the finger line, so its 60% black covers both; the
            // guide node is added after it, so the guide text stays above the dimming.
            game.maskImage = Hidden(Stretch("mask", root).gameObject.AddComponent<Image>());
            game.maskImage.color = new Color(0, 0, 0, 0.6f);
            game.GuideLayout = Node("guide", root);
            game.GudieText = Label("text", game.GuideLayout.transform, "");
            game.GuideLayout.SetActive(false);
            // The hand is built with a SpriteRenderer rather than a UI Image, so its instances
            // render as world sprites, not as canvas elements.
            game.GuideHandPrefab = Prefab("BlendokuGuideHand", go =>
            {
                go.AddComponent<SpriteRenderer>();
                var hand = go.AddComponent<GuideHand>();
                hand.fingerNormal = Resources.Load<Sprite>("finger-normal");
                hand.fingerClick = Resources.Load<Sprite>("finger-click");
            });
        }

        /// <summary>The guide dialog: a page for each level type, and its close button.</summary>
        static void BlendokuGuidePrefab(GameObject root)
        {
            // This expects the dialog root to already carry a BlendokuGuideView.
            var view = root.GetComponent<BlendokuGuideView>();
            // One page per entry of BlendokuGuideTexts, so page i holds the text for level type i.
            // Adding a text adds a page.
            view.typeGuides = new GameObject[BlendokuGuideTexts.Length];
            for (int i = 0; i < BlendokuGuideTexts.Length; i++)
                view.typeGuides[i] = Label("type" + i, root.transform, BlendokuGuideTexts[i]).gameObject;
            Wire(root, "btnClose", view.OnClose);
        }

        /// <summary>The Blendoku level editor: size and type dropdowns, the cell grid (900 px square), the step text, the
        /// wizard's buttons, the level browser and the colour picker.</summary>
        static void BlendokuGeneratorScene()
        {
            // The returned camera is not needed. The EventSystem is added so the screen canvas's
            // buttons, dropdowns and inputs receive input.
            MainCamera();
            Add<EventSystem>("EventSystem", null);
            Transform canvas = ScreenCanvas("Canvas").transform;

            // The colour picker panel is the canvas's first child, so the editor's controls added
            // afterwards draw over it.
            GameObject panel = Node("chooseColor", canvas);
            var choose = panel.AddComponent<ChooseColor>();
            choose.picker = Add<ColorPickerControl>("picker", panel.transform);
            // The hex field is tied to the same picker, so a typed value and the picker stay on
            // one colour.
            Input("hex", choose.picker.transform).gameObject.AddComponent<HexColorField>().ColorPicker = choose.picker;
            ButtonNode("ok", panel.transform, "OK", choose.OnOkClick);
            ButtonNode("cancel", panel.transform, "Cancel", choose.OnCancelClick);

            var tool = Node("generator", canvas).AddComponent<BlendokuGeneratorController>();
            tool.cellDropdown = DropdownNode("cellSize", canvas);
            // The type dropdown is wrapped in typeObject so it can be shown or hidden as a whole;
            // it starts hidden.
            tool.typeObject = Node("typeObject", canvas);
            tool.typeDropdown = DropdownNode("type", tool.typeObject.transform);
            tool.typeObject.SetActive(false);
            tool.stepDesc = Label("stepDesc", canvas, "");
            ButtonNode("generate", canvas, "生成", tool.onGeneratorClick);
            ButtonNode("reset", canvas, "重置", tool.onResetClick);
            // Only the Text of the next button is kept, so the controller can relabel that button
            // as the wizard moves through its steps.
            tool.nextText = ButtonNode("next", canvas, "下一步", tool.onNextClick).GetComponentInChildren<Text>();
            // The previous-level and next-level buttons share one parent so they can be hidden
            // together.
            tool.levelControl = Node("levelControl", canvas);
            ButtonNode("prevLevel", tool.levelControl.transform, "上一关", tool.OnPrevLevelClick);
            ButtonNode("nextLevel", tool.levelControl.transform, "下一关", tool.OnNextLevelClick);

            tool.cellArea = UIRect("cellArea", canvas, Vector2.zero, new Vector2(900, 900), new Vector2(-450, -500)).gameObject;
            tool.cellItemPrefab = Prefab("cell", go =>
            {
                // A top-left pivot makes a cell's position its top-left corner, which the
                // controller sets when laying out the 900 px area.
                go.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
                var item = go.AddComponent<ItemController>();
                item.image = go.AddComponent<Image>();
                // Mid grey is each cell's colour until one is set.
                item.image.color = new Color(0.5f, 0.5f, 0.5f);
                // Both marks start hidden; the clone mark is kept in the bgImage field.
                item.bgImage = Hidden(Add<Image>("clone", go.transform));
                item.lockImage = Hidden(Add<Image>("lock", go.transform));
                item.lockImage.sprite = Resources.Load<Sprite>("blendoku-lock");
                go.AddComponent<Button>().onClick.AddListener(item.onClick);
            });
        }
    }
}
