using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The Flow game scene and its level generator, and the unfilled-cells tip's prefab.</summary>
    public static partial class SceneTable
    {
        // the board: a square of 1000 px with 10 px of padding and 4 px between the cells (canvas pixels)
        const float FlowBoard = 1000f;

        // the pairs' colours, in the order the level's pairs take them
        static readonly Color[] FlowColors =
        {
            new Color(1f, 0f, 0f), new Color(0f, 0.55f, 0f), new Color(0f, 0f, 1f), new Color(0.93f, 0.93f, 0f),
            new Color(1f, 0.5f, 0f), new Color(0f, 1f, 1f), new Color(1f, 0f, 1f), new Color(0.5f, 0f, 0f),
            new Color(0.5f, 0f, 0.5f), new Color(0.65f, 0.65f, 0.65f),
        };

        static void RegisterFlow()
        {
            Engine.Scenes["FlowGamePlay"] = FlowGameScene;
            Engine.Scenes["flow"] = FlowGeneratorScene;
            Placeholders.Prefabs["View/Dialogs/FlowUnfillTipView"] = FlowUnfillTipPrefab;
        }

        /// <summary>An image that the finger passes through (it does not take the pointer).</summary>
        static Image FlowImage(string name, Transform parent, bool active)
        {
            var image = Add<Image>(name, parent);
            image.raycastTarget = false;
            image.gameObject.SetActive(active);
            return image;
        }

        /// <summary>A cell: the image the finger touches, the path's cover, the pair's dot, the unfilled cell's shine and
        /// the anchor the line passes through.</summary>
        static GameObject FlowCellPrefab()
        {
            return Prefab("VertexUI", go =>
            {
                go.AddComponent<Image>();
                var cell = go.AddComponent<VertexUI>();
                cell.Cover = FlowImage("Cover", go.transform, false);
                cell.colorPair = FlowImage("colorPair", go.transform, false);
                cell.unfill = FlowImage("unfill", go.transform, false);
                cell.anchor = Node("anchor", go.transform);
            });
        }

        /// <summary>The board of a Flow controller on a camera canvas: the cell grid, the cell, line and hint prefabs, the
        /// touch tip, the guide hand and the pairs' colours.</summary>
        static void FlowBoardNode(FlowGameController controller, Transform canvas)
        {
            var group = UIRect("UIGroup", canvas, new Vector2(0.5f, 0.5f), new Vector2(FlowBoard, FlowBoard), new Vector2(0, 100)).gameObject.AddComponent<GridLayoutGroup>();
            group.padding = new RectOffset(10, 10, 10, 10);
            group.spacing = new Vector2(4, 4);
            controller.UIGroup = group;
            controller.VertexUIPrefab = FlowCellPrefab();
            controller.LinePrefab = Prefab("Line", go =>
            {
                var line = go.AddComponent<LineRenderer>();
                line.startWidth = line.endWidth = 0.5f;
                go.AddComponent<LineRendererLayer>().order = 5;
            });
            controller.hintPrefab = Prefab("FlowHint", go => go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("flow-hint"));
            controller.TouchTip = FlowImage("TouchTip", canvas, false).gameObject;
            controller.TouchTip.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.4f);
            controller.Hand = Prefab("Hand", go =>
            {
                go.AddComponent<SpriteRenderer>();
                var hand = go.AddComponent<GuideHand>();
                hand.fingerNormal = Resources.Load<Sprite>("finger-normal");
                hand.fingerClick = Resources.Load<Sprite>("finger-click");
            });
            controller.TargetColors = FlowColors.ToList();
        }

        /// <summary>The Flow game: its controller and board on a canvas drawn by the main camera.</summary>
        static void FlowGameScene()
        {
            Camera camera = MainCamera();
            Transform canvas = CameraCanvas("Canvas", camera).transform;
            FlowBoardNode(Node("FlowGameController", null).AddComponent<FlowGameController>(), canvas);
        }

        /// <summary>The Flow level generator: the board (UIContoller) with the generator's buttons, the panel that takes
        /// the board's size and pair count, and the panel shown while it generates.</summary>
        static void FlowGeneratorScene()
        {
            Camera camera = MainCamera();
            Add<EventSystem>("EventSystem", null);
            Transform canvas = CameraCanvas("Canvas", camera).transform;
            GameObject tool = Node("Generator", null);
            var board = tool.AddComponent<UIContoller>();
            FlowBoardNode(board, canvas);

            var gen = tool.AddComponent<Generator>();
            gen.uiController = board;
            gen.generateBtn = ButtonNode("generate", canvas, "生成", gen.GenLevel);
            gen.writeBtn = ButtonNode("write", canvas, "录入", gen.write);
            gen.editBtn = ButtonNode("edit", canvas, "编辑", gen.modify);
            gen.validateBtn = ButtonNode("validate", canvas, "验证", () => gen.validate());
            gen.saveBtn = ButtonNode("save", canvas, "保存", gen.save);
            ButtonNode("reset", canvas, "重置", gen.onReset);

            gen.writePanel = Node("writePanel", canvas);
            gen.columCountTxt = Input("columCount", gen.writePanel.transform).textComponent;
            gen.pairCountTxt = Input("pairCount", gen.writePanel.transform).textComponent;
            ButtonNode("ok", gen.writePanel.transform, "确定", gen.onPanelOk);
            ButtonNode("cancel", gen.writePanel.transform, "取消", gen.onPanelCancel);
            gen.writePanel.SetActive(false);

            gen.genLoading = Node("genLoading", canvas);
            Label("Text", gen.genLoading.transform, "生成中...");
            ButtonNode("stop", gen.genLoading.transform, "停止", gen.onStopGen);
            gen.genLoading.SetActive(false);
        }

        /// <summary>The tip that every pair is joined but cells are left empty: its text and its button.</summary>
        static void FlowUnfillTipPrefab(GameObject root)
        {
            var view = root.GetComponent<FlowUnfillTipView>();
            Set(Label("txtTip", root.transform, "").gameObject.AddComponent<MultiText>(), "MultiKey", "str_Condition:Fi");
            Wire(root, "btnOk", view.OnClose);
        }
    }
}
