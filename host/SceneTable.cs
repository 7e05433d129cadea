using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The scene table: for each scene the code loads, the root objects and components it holds (the fewest
    /// that let its code run) and the serialized values its code needs. Stands in for the project's scene files.</summary>
    public static class SceneTable
    {
        public static void Register()
        {
            Engine.Scenes["SudokuGen"] = SudokuGenScene;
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

        static Camera MainCamera()
        {
            var cam = Add<Camera>("Main Camera", null);
            cam.tag = "MainCamera";
            cam.orthographic = true;
            cam.orthographicSize = UnityEngine.Screen.height / 200f;
            cam.transform.position = new Vector3(0, 0, -10);
            return cam;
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

        // ---------- scenes ----------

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
