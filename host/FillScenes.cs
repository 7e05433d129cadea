using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Host
{
    /// <summary>The Fill level editor (FillGen): the size panel, the grid of cells, the path's lines, the message panel
    /// and the buttons.</summary>
    public static partial class SceneTable
    {
        static void RegisterFill()
        {
            Engine.Scenes["FillGen"] = FillGenScene;
        }

        /// <summary>The editor: a square grid of 1000 px (10 px padding, 4 px between the cells) and the lines over it.</summary>
        static void FillGenScene()
        {
            MainCamera();
            Add<EventSystem>("EventSystem", null);
            Transform canvas = ScreenCanvas("Canvas").transform;

            var gen = Node("FillGenController", null).AddComponent<FillGenController>();
            gen.UIGroup = UIRect("UIGroup", canvas, new Vector2(0.5f, 0.5f), new Vector2(1000, 1000), new Vector2(0, 100)).gameObject.AddComponent<GridLayoutGroup>();
            gen.UIGroup.padding = new RectOffset(10, 10, 10, 10);
            gen.UIGroup.spacing = new Vector2(4, 4);
            gen.lineParent = UIRect("lines", canvas, new Vector2(0.5f, 0.5f), new Vector2(1000, 1000), new Vector2(0, 100)).gameObject;
            // a tap moves a cell to the next type: normal, block, cross, wormhole, start
            gen.cellPrefab = Prefab("cell", go =>
            {
                go.AddComponent<Image>();
                var cell = go.AddComponent<GenCell>();
                cell.types = new[] { "fill-normal", "fill-block", "fill-cross", "fill-hole", "fill-start" }.Select(s => Resources.Load<Sprite>(s)).ToArray();
                go.AddComponent<Button>().onClick.AddListener(cell.onClick);
            });
            gen.linePrefab = Prefab("line", go =>
            {
                go.AddComponent<UILineRenderer>();
                go.AddComponent<UILineConnector>();
            });
            gen.colors = new[] { new Color(1f, 0.5f, 0f), new Color(0f, 0.6f, 1f), new Color(0.6f, 0f, 1f), new Color(0f, 0.7f, 0f) };

            ButtonNode("solve", canvas, "求解", gen.sovle);
            ButtonNode("save", canvas, "保存", gen.save);
            ButtonNode("reset", canvas, "重置", gen.reset);

            gen.resultObj = Node("result", canvas);
            gen.txt = Label("txt", gen.resultObj.transform, "");
            ButtonNode("close", gen.resultObj.transform, "关闭", gen.close);
            gen.resultObj.SetActive(false);

            gen.setObj = Node("setPanel", canvas);
            gen.inputTxt = Input("size", gen.setObj.transform).textComponent;
            ButtonNode("ok", gen.setObj.transform, "确定", gen.onSetOk);
        }
    }
}
