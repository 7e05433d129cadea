using PathologicalGames;
using Plumber;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Host
{
    /// <summary>The Plumber game scene and its level editor, their pools and what the pooled prefabs hold.</summary>
    public static partial class SceneTable
    {
        // the board of cells, canvas pixels (the screen's centre at 0,0); a pipe picture is 188 px, scaled to its cell
        const float PlumberBoard = 1000f;
        const float PipeSize = 188f;

        static void RegisterPlumber()
        {
            Engine.Scenes["PlumberGame"] = PlumberGameScene;
            Engine.Scenes["LevelEditor"] = PlumberLevelEditorScene;
        }

        /// <summary>A pipe: a clear hit area holding the pipe's picture (child 0, turned by its front, coloured by the water
        /// in it), faded by its canvas group when locked. The editor's drag asks the dragged pipe for its ViewPipeNode.</summary>
        static GameObject PipePrefab(int pipeNumber)
        {
            return Prefab(PipeManager.RES_PIPE_NAME + pipeNumber, go =>
            {
                go.GetComponent<RectTransform>().sizeDelta = new Vector2(PipeSize, PipeSize);
                go.AddComponent<Image>().color = Color.clear;
                var picture = Add<Image>("pipe", go.transform);
                picture.rectTransform.sizeDelta = new Vector2(PipeSize, PipeSize);
                picture.raycastTarget = false;
                go.AddComponent<CanvasGroup>();
                go.AddComponent<ViewPipeNode>();
            });
        }

        /// <summary>The pool "Pipes": the empty cell (its background takes the taps; the pipes sit in its PipeRoot), the five
        /// pipes, the editor's path sign and the guide's hand.</summary>
        static void PlumberPipesPool()
        {
            var pool = Node(PipeManager.POOL_NAME, null).AddComponent<SpawnPool>();
            pool.prefabs.Add(Prefab(LevelGenerator.RES_PIPES_EMPTY_NAME, go =>
            {
                go.AddComponent<Image>();
                Node(EmptyPipeComponent.PIPE_ROOT_NAME, go.transform);
            }).transform);
            for (int n = 0; n < BasePipe.PipeNumberCount; n++) pool.prefabs.Add(PipePrefab(n).transform);
            pool.prefabs.Add(Prefab(EmptyPipeComponent.RES_PIPE_SIGN_NAME, go =>
            {
                go.GetComponent<RectTransform>().sizeDelta = new Vector2(40, 40);
                go.AddComponent<Image>().raycastTarget = false;
            }).transform);
            pool.prefabs.Add(Prefab("GuideHand", go =>
            {
                go.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 120);
                var image = go.AddComponent<Image>();
                image.sprite = Resources.Load<Sprite>("finger-normal");
                image.raycastTarget = false;
                var hand = go.AddComponent<GuideHand>();
                hand.fingerNormal = image.sprite;
                hand.fingerClick = Resources.Load<Sprite>("finger-click");
            }).transform);
        }

        /// <summary>The pool "UI": the editor's line between two cells of the drawn path.</summary>
        static void PlumberUIPool()
        {
            var pool = Node("UI", null).AddComponent<SpawnPool>();
            pool.prefabs.Add(Prefab("UILineRender", go =>
            {
                go.AddComponent<UILineRenderer>().raycastTarget = false;
                go.AddComponent<UILineConnector>();
            }).transform);
        }

        /// <summary>The grid: the cells laid out in rows 4 px apart (as LevelGenerator.GetCellSize counts them).</summary>
        static T PlumberGrid<T>(string name, Transform canvas) where T : LevelGenerator
        {
            var board = UIRect(name, canvas, new Vector2(0.5f, 0.5f), new Vector2(PlumberBoard, PlumberBoard), Vector2.zero);
            var grid = board.gameObject.AddComponent<GridLayoutGroup>();
            grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            grid.spacing = new Vector2(4, 4);
            return board.gameObject.AddComponent<T>();
        }

        /// <summary>The tip under the board (why the board is not done yet) and the note that a destination takes mixed water.</summary>
        static void PlumberMainUi(Transform canvas)
        {
            var ui = Node("MainUi", canvas).AddComponent<MainUi>();
            Text tip = Label("txtTip", ui.transform, "");
            tip.raycastTarget = false;
            tip.rectTransform.sizeDelta = new Vector2(900, 60);
            tip.rectTransform.localPosition = new Vector3(0, -560, 0);
            Set(ui, "txtTip", tip);
            var mixed = UIRect("goMulColorTip", ui.transform, new Vector2(0.5f, 0.5f), new Vector2(900, 60), new Vector2(0, 560));
            mixed.gameObject.AddComponent<Image>().sprite = Resources.Load<Sprite>("plumber-mixed-colour-tip");
            mixed.GetComponent<Image>().raycastTarget = false;
            Set(ui, "goMulColorTip", mixed.gameObject);
        }

        /// <summary>The Plumber game: the grid and the tips on the canvas "Canvas" drawn by the main camera (the guide's hand
        /// goes on it), and the two pools.</summary>
        static void PlumberGameScene()
        {
            Transform canvas = CameraCanvas("Canvas", MainCamera()).transform;
            PlumberPipesPool();
            PlumberUIPool();
            PlumberGrid<LevelGenerator>("LevelGenerator", canvas);
            PlumberMainUi(canvas);
        }

        /// <summary>A palette piece that is dragged onto a cell: a source (First) or a destination (Last) in the picked colour.</summary>
        static PipeColor PlumberPalettePiece(string name, Transform parent, EPipeType type, float x)
        {
            var piece = UIRect(name, parent, new Vector2(0.5f, 0.5f), new Vector2(120, 120), new Vector2(x, 0));
            piece.gameObject.AddComponent<Image>();
            Add<Image>("pipe", piece).raycastTarget = false;
            piece.gameObject.AddComponent<CanvasGroup>();
            piece.gameObject.AddComponent<ViewPipeNode>().ePipeType = type;
            piece.gameObject.AddComponent<IDragPipes>();
            return piece.gameObject.AddComponent<PipeColor>();
        }

        /// <summary>The Plumber level editor: the matrix and level lists with their texts, the grid with its path lines, the
        /// colour toggles and the palette of sources and destinations, the buttons (检查/打乱, save, reset, back to the
        /// target fronts, previous and next level) and the auto-check toggle, on a screen canvas.</summary>
        static void PlumberLevelEditorScene()
        {
            MainCamera();
            Add<EventSystem>("EventSystem", null);
            Transform canvas = ScreenCanvas("Canvas").transform;
            PlumberPipesPool();
            PlumberUIPool();
            var editor = PlumberGrid<LevelEditor>("LevelEditor", canvas);
            var lines = UIRect("DrawLineManager", canvas, new Vector2(0.5f, 0.5f), Vector2.zero, Vector2.zero);
            lines.gameObject.AddComponent<DrawLineManager>();
            editor.TempRoot = Node("TempRoot", canvas).transform;
            PlumberMainUi(canvas);

            Transform top = UIRect("top", canvas, new Vector2(0.5f, 0.5f), new Vector2(1000, 300), new Vector2(0, 760));
            editor.mDropdown = ToolNode(DropdownNode("matrix", top), -300, 80, 300);
            for (int size = 5; size <= 10; size++) editor.mDropdown.options.Add(new Dropdown.OptionData(size + "x" + size));
            editor.mDropdown.RefreshShownValue();
            editor.mDropdown.onValueChanged.AddListener(editor.OnDropDownSelectedChanged);
            editor.mDrowDownLelevs = ToolNode(DropdownNode("levels", top), 100, 80, 200);
            editor.mDrowDownLelevs.onValueChanged.AddListener(editor.OnLevelSelectedChanged);
            ToolNode(ButtonNode("prevLevel", top, "<", editor.OnBtnPreLevel), 260, 80, 100);
            ToolNode(ButtonNode("nextLevel", top, ">", editor.OnBtnNextLevel), 380, 80, 100);
            editor.TextError = ToolNode(Label("textError", top, ""), 0, -20, 1000);
            editor.TextVertext = Label("textVertex", top, "");
            var auto = ToolNode(Add<Toggle>("autoCheck", top), 0, -110, 200);
            auto.isOn = false;
            auto.onValueChanged.AddListener(editor.OnToggleAutoValueChanged);

            Transform options = UIRect("options", canvas, new Vector2(0.5f, 0.5f), new Vector2(1000, 150), new Vector2(0, -620)).transform;
            var pipeOptions = options.gameObject.AddComponent<PipeOptions>();
            pipeOptions.toggleGroup = options.gameObject.AddComponent<ToggleGroup>();
            for (int color = 1; color <= 3; color++)
            {
                var toggle = ToolNode(Add<Toggle>("color" + color, options), -450 + 130 * color, 0, 120);
                toggle.gameObject.AddComponent<Image>().color = PipeColor.GetColor((EColor)color);
                toggle.group = pipeOptions.toggleGroup;
                toggle.isOn = color == 1;
                toggle.onValueChanged.AddListener(pipeOptions.OnToggleValueChanged);
            }
            pipeOptions.listPipeColor = new System.Collections.Generic.List<PipeColor>
            {
                PlumberPalettePiece("source", options, EPipeType.First, 200),
                PlumberPalettePiece("destination", options, EPipeType.Last, 350),
            };

            Transform bottom = UIRect("bottom", canvas, new Vector2(0.5f, 0.5f), new Vector2(1000, 100), new Vector2(0, -820)).transform;
            editor.ButtonMixText = ToolNode(ButtonNode("mix", bottom, "", editor.OnBtnMix), -400, 0, 180).GetComponentInChildren<Text>();
            ToolNode(ButtonNode("save", bottom, "保存", editor.OnBtnSaveClicked), -200, 0, 180);
            ToolNode(ButtonNode("reset", bottom, "重置", editor.OnBtnResetClicked), 0, 0, 180);
            ToolNode(ButtonNode("recover", bottom, "还原", editor.BtnRecoverToTarget), 200, 0, 180);
        }
    }
}
