using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The share card ShareManager renders for the level-settlement share: its own camera, a canvas drawn by it
    /// and, in the middle, the square card with the game's name and the level.</summary>
    public static partial class SceneTable
    {
        static void RegisterShareViews()
        {
            Placeholders.Prefabs["View/FacebookShareView"] = FacebookSharePrefab;
        }

        static void FacebookSharePrefab(GameObject root)
        {
            var camera = Add<Camera>("Camera", root.transform);
            camera.orthographic = true;
            var canvas = Add<Canvas>("Canvas", root.transform);
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = camera;
            RectTransform card = UIRect("Image", canvas.transform, new Vector2(0.5f, 0.5f), new Vector2(1080, 1080), Vector2.zero);
            card.gameObject.AddComponent<Image>();
            Add<Text>("txtGameName", card);
            Add<Text>("txtDiff", card);
        }
    }
}
