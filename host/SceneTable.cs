using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The scene table: for each scene the code loads, the root objects and components it holds (the fewest
    /// that let its code run) and the serialized values its code needs. Stands in for the project's scene files.</summary>
    public static partial class SceneTable
    {
        /// <summary>Blowfish key and IV of the section files (GameLauncher's serialized iv and key).</summary>
        public const string SectionKey = "HawkPuzzleBox2020";
        public const string SectionIv = "hawkbox8";

        public static void Register()
        {
            Engine.Scenes["GameLauncher"] = GameLauncherScene;
            Engine.Scenes["Home"] = HomeScene;
            Engine.Scenes["SudokuGen"] = SudokuGenScene;
            RegisterBlocks();
            RegisterKami();
            RegisterBlendoku();
            RegisterDotLine();
            RegisterFlow();
            RegisterFill();
            RegisterOneStroke();
            RegisterUnrollBall();
            RegisterTangram();
            RegisterPlumber();
            RegisterNumberLink();
            RegisterViews();
            RegisterShareViews();
            RegisterMissions();
            RegisterSettings();
            RegisterHonorSlot();
        }

        // ---------- helpers ----------

        static GameObject Node(string name, Transform parent)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        static T Add<T>(string name, Transform parent) where T : Component
        {
            return Node(name, parent).AddComponent<T>();
        }

        /// <summary>Sets a serialized field as the scene file would, private ones included.</summary>
        static void Set(object target, string field, object value)
        {
            System.Type t = target.GetType();
            System.Reflection.FieldInfo f = null;
            for (; f == null && t != null; t = t.BaseType)
                f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            f.SetValue(target, value);
        }

        static Camera MainCamera(string name = "Main Camera", string tag = "MainCamera", Transform parent = null)
        {
            var cam = Add<Camera>(name, parent);
            cam.tag = tag;
            cam.orthographic = true;
            cam.orthographicSize = UnityEngine.Screen.height / 200f;
            cam.transform.position = new Vector3(0, 0, -10);
            return cam;
        }

        /// <summary>A UI rectangle: its pivot, size and place in its parent.</summary>
        static RectTransform UIRect(string name, Transform parent, Vector2 pivot, Vector2 size, Vector2 position)
        {
            var rt = Node(name, parent).GetComponent<RectTransform>();
            rt.pivot = pivot;
            rt.sizeDelta = size;
            rt.localPosition = position;
            return rt;
        }

        /// <summary>A canvas drawn by the camera (screen space), as the game scenes have it.</summary>
        static Canvas CameraCanvas(string name, Camera camera)
        {
            var canvas = Add<Canvas>(name, null);
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.planeDistance = 10; // the plane z = 0, where the code puts the world points it computes
            canvas.worldCamera = camera;
            canvas.gameObject.AddComponent<GraphicRaycaster>();
            return canvas;
        }

        /// <summary>A prefab asset (not in any scene) built by the given content.</summary>
        static GameObject Prefab(string name, Action<GameObject> content)
        {
            GameObject go = Placeholders.Asset(name, false);
            content(go);
            return go;
        }

        static Canvas ScreenCanvas(string name)
        {
            var canvas = Add<Canvas>(name, null);
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            return canvas;
        }

        static Text Label(string name, Transform parent, string text)
        {
            var label = Add<Text>(name, parent);
            label.text = text;
            return label;
        }

        static Button ButtonNode(string name, Transform parent, string label, Action onClick)
        {
            var go = Node(name, parent);
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            Label("Text", go.transform, label);
            button.onClick.AddListener(() => onClick());
            return button;
        }

        static InputField Input(string name, Transform parent)
        {
            var go = Node(name, parent);
            go.AddComponent<Image>();
            var input = go.AddComponent<InputField>();
            input.textComponent = Label("Text", go.transform, "");
            return input;
        }

        static Dropdown DropdownNode(string name, Transform parent)
        {
            GameObject go = Node(name, parent);
            go.AddComponent<Image>();
            var dropdown = go.AddComponent<Dropdown>();
            dropdown.captionText = Label("Label", go.transform, "");
            return dropdown;
        }

        /// <summary>A level tool's list: a scroll view with a row a level (rows of the given height, made from the named
        /// prefab), as the Blocks and Tangram tools have it.</summary>
        static LoopVerticalScrollRect LevelList(Transform parent, float rowHeight, string rowPrefab)
        {
            var scroll = UIRect("ScrollList", parent, new Vector2(0.5f, 0.5f), new Vector2(1000, 640), new Vector2(0, -400));
            var content = UIRect("Content", scroll, new Vector2(0.5f, 1f), new Vector2(1000, 0), new Vector2(0, 320));
            var grid = content.gameObject.AddComponent<GridLayoutGroup>();
            grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            grid.constraintCount = 1;
            grid.cellSize = new Vector2(1000, rowHeight);
            var list = scroll.gameObject.AddComponent<LoopVerticalScrollRect>();
            list.content = content;
            list.prefabSource.prefabName = rowPrefab;
            return list;
        }

        // ---------- scenes ----------

        /// <summary>The launch scene: the launcher config, the persistent root "HawkMain" (GameLauncher, which keeps it
        /// across scene loads) holding the UI root, the UI camera, the launcher's progress view and the event system.</summary>
        static void GameLauncherScene()
        {
            var ctl = Node("GameLauncherConfigCtl", null).AddComponent<GameLauncherConfigCtl>();
            ctl.gameLauncherConfig = Resources.Load<GameLauncherConfig>("GameLauncherConfig");

            GameObject main = Node("HawkMain", null);
            var launcher = main.AddComponent<Hawk.GameLauncher>();
            Set(launcher, "iv", SectionIv);
            Set(launcher, "key", SectionKey);
            launcher.debugViewPrefab = Resources.Load<GameObject>("DebugView");

            MainCamera("UICamera", "uiCamera", main.transform);
            Node("CanvasRoot", main.transform);

            GameObject launcherView = Node("LauncherView", main.transform);
            launcherView.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            var view = launcherView.AddComponent<LauncherView>();
            Set(view, "sliderProgress", Add<Slider>("Slider", launcherView.transform));
            Set(view, "txtProgress", Label("Text", launcherView.transform, ""));
            Add<EventSystem>("EventSystem", main.transform);
        }

        /// <summary>The Home scene: only its camera; the screens live under the persistent CanvasRoot.</summary>
        static void HomeScene()
        {
            MainCamera();
        }

        /// <summary>The Sudoku puzzle generator tool: a grid of 81 cells, the blank count and three buttons.</summary>
        static void SudokuGenScene()
        {
            MainCamera();
            Add<EventSystem>("EventSystem", null);
            Transform canvas = ScreenCanvas("Canvas").transform;

            GameObject cell = Placeholders.Asset("cell", false);
            cell.AddComponent<Image>();
            Label("Text", cell.transform, "");

            var gen = Node("SudokuGen", null).AddComponent<SudokuGen>();
            gen.cell = cell;
            gen.Grid = Node("Grid", canvas);
            gen.emptyCellCount = Input("emptyCellCount", canvas).textComponent;
            ButtonNode("genEnd", canvas, "Full board", gen.genEnd);
            ButtonNode("genStart", canvas, "Blank cells", gen.genStart);
            ButtonNode("save", canvas, "Save", gen.save);
        }
    }
}
