/*
 * Loads, caches, instantiates and orders the view prefabs named by UIType, keeping at most one
 * live instance per UIType under the CanvasRoot transform. GetSingleUI is the entry point: it
 * reuses the live instance or instantiates the loaded prefab. When asked, it also gives the view a
 * Canvas, scaler and raycaster, moves it to the last sibling, renumbers sorting orders across all
 * root canvases and broadcasts the view's cutout config. Assets come either from PreLoadObject's
 * asynchronous load or from a synchronous Resources.Load. CanvansConfig, CutoutConfig and UIType
 * describe each view's path, canvas setup and cutout.
 */
using System.Collections;
using System.Collections.Generic;
using Blendoku;
using UnityEngine;
using UnityEngine.UI;
using static Algorithms.CoreExtension;

namespace Hawk
{
    /// <summary>
    /// UIManager. 
    /// Support synchronous loading or pre-loading UI.
    /// </summary>
    public class UIManager
    {

        /// <summary>
        /// Loaded prefab assets per UIType. They are kept after an instance is destroyed, so a
        /// later GetSingleUI does not load them again.
        /// </summary>
        private Dictionary<UIType, Object> _Assets = new Dictionary<UIType, Object>();
        /// <summary>
        /// Live instance per UIType. An entry may hold a destroyed object, which Unity's == null
        /// check treats as missing.
        /// </summary>
        public Dictionary<UIType, GameObject> _UIDict = new Dictionary<UIType, GameObject>();

        private static readonly string LAYER_FORWARD_UI = "ForwardUI";
        private static readonly int LAYER_FORWARD_UI_INDEX = LayerMask.NameToLayer( LAYER_FORWARD_UI );

        private Transform _canvas;
        private Camera _uiCamera;

        UIManager ()
        {
            // The constructor needs a CanvasRoot object and a camera tagged uiCamera in the scene,
            // and it destroys every existing child of CanvasRoot.
            _canvas = GameObject.Find ("CanvasRoot").transform;

            _uiCamera = GameObject.FindGameObjectWithTag ("uiCamera").GetComponent<Camera>();

            foreach (Transform item in _canvas)
                GameObject.Destroy (item.gameObject);
        }


        /// <summary>
        /// Pre-load UIType by UIType
        /// </summary>
        /// <param name="uiType">UIType.</param>
        public IEnumerator PreLoadObject <T> (UIType uiType) where T : Object
        {
            if (!_Assets.ContainsKey (uiType))
            {
                // Loads asynchronously only when the asset is not yet cached. The enumerator must
                // be run as a coroutine, and the cast to T happens after the load completes.
                ResourceRequest operation = Resources.LoadAsync(uiType.Path);
                yield return operation;
                _Assets[uiType] = (T)operation.asset;
            }
            yield return null;
        }

        /// <summary>
        /// Get ui view by UIType name / On less alloc fps options.
        /// </summary>
        /// <returns>The target ui.</returns>
        /// <param name="uiType">UIType.</param>
        public GameObject GetSingleUI (UIType uiType, bool refreshLayer = false)
        {
            GameObject go = null;
            // A destroyed instance is treated like a missing one, so a view destroyed elsewhere is
            // rebuilt on the next request.
            if ( !_UIDict.ContainsKey(uiType)  || _UIDict[uiType] == null)
            {
                Object instance = _Assets.TryGet(uiType);
                if (!instance)
                {
                    // Falls back to a synchronous load when nothing was preloaded; a successful
                    // load is cached in _Assets.
                    instance = Resources.Load(uiType.Path, typeof(GameObject));
                    if (instance == null)
                    {
                        Debug.LogError("Load ui asset object failure:" + uiType.Path);
                    }
                    else
                    {
                        _Assets.Add(uiType, instance);
                    }
                }


                GameObject uguiObj = GameObject.Instantiate(instance) as GameObject;
                // Passing false to SetParent keeps the prefab's local layout instead of its world
                // position. The object is named after the last path segment, e.g. PauseView.
                uguiObj.transform.SetParent(_canvas, false);
                uguiObj.name = uiType.Name;

                // Overwrites any stale entry left behind by a destroyed instance.
                _UIDict.AddOrReplace<UIType, GameObject>(uiType,uguiObj);

                go = uguiObj;
            }
            else
            {
                go = _UIDict[uiType];
                // Button audio components are added only on this reuse path, not when the instance
                // is first created.
                InitButtonAudio(go);
            }

            // ContextManager passes refreshLayer as true when a view is entered; plain lookups
            // skip the layer, canvas and cutout work.
            if(refreshLayer)
            {
                //发布事件，刷新缺口
                InitLayer(uiType, go);
                InitCanvas(uiType, go);
                // Sends this view's cutout config each time a view is entered with a refresh;
                // ContextManager's Pop sends the same event for whichever view becomes the new
                // top.
                Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.UI_UPDATE_CUTOUT, new stUIEventParams
                {
                    cutoutConfig_param1 = uiType.cutoutConfig
                });
            }

            return go;
        }

        void setTransformLayer(GameObject go, int layer) {
            go.layer = layer;
            // Passing true includes inactive descendants, and the result also contains go's own
            // transform, so the whole hierarchy ends up on the layer.
            Transform[] trans = go.transform.GetComponentsInChildren<Transform>( true );
            foreach ( Transform trans1 in trans ) {
                trans1.gameObject.layer = layer;
            }
        }

        void RefreshActiveOrdering()
        {
            var canvasCount = _canvas.childCount;
            for ( int canvasIndex = 0; canvasIndex < canvasCount; canvasIndex++ ) {
                var currCanvas = _canvas.GetChild( canvasIndex );
                var currCanvasCom = currCanvas.GetComponent<Canvas>();
                // Sorting order is spaced by 100 per sibling position: the third child (index 2)
                // gets 300. Each BaseAutoLayer under that canvas receives the same base value.
                var sortingValue = ( currCanvasCom.transform.GetSiblingIndex() + 1 ) * 100;
                currCanvasCom.sortingOrder = sortingValue;

                var autoLayers = currCanvasCom.GetComponentsInChildren<BaseAutoLayer>( true);// Canvas material layer
                foreach ( var autoLayer in autoLayers ) {
                    autoLayer.RefreshLayer( sortingValue );
                }

            }
        }

        void SetCanvasSortingLayer( Canvas canvas, int layerValue ) {
            canvas.sortingOrder = layerValue;

            var autolayers = canvas.GetComponentsInChildren<BaseAutoLayer>( true );// Canvas material layer
            foreach ( var layer in autolayers ) {
                layer.RefreshLayer( layerValue );
            }
        }

        void InitCanvas( UIType uiType, GameObject obj ) {
            // Moving the view to the last sibling makes it the topmost root child. With 4
            // children, its initial order is 4 * 100 = 400, which is also what
            // RefreshActiveOrdering then gives index 3.
            obj.transform.SetAsLastSibling();
            var canvasCount = _canvas.transform.childCount;
            var canvasSortingOrder = canvasCount * 100;

            var canvasCom = obj.GetOrAddComponent<Canvas>();

            // Overlay views render in screen-space overlay mode; Normal and Dialog views render
            // through the UI camera in screen-space camera mode. worldCamera is set in both cases.
            canvasCom.renderMode = uiType.canvansConfig.cameraType == CameraType.Overlay ? RenderMode.ScreenSpaceOverlay : RenderMode.ScreenSpaceCamera;
            canvasCom.worldCamera = GetUICamera();
            canvasCom.sortingLayerName = LAYER_FORWARD_UI;
            canvasCom.sortingOrder = canvasSortingOrder;
            canvasCom.overrideSorting = true;

            var canvasScaler = obj.GetOrAddComponent<CanvasScaler>();
            canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            // Scales against a fixed 1080 by 1920 reference, using the match mode and weight from
            // the view's CanvansConfig.
            canvasScaler.referenceResolution = new Vector2( 1080, 1920 );
            canvasScaler.screenMatchMode = uiType.canvansConfig.screenMatchMode;
            canvasScaler.matchWidthOrHeight = uiType.canvansConfig.matchWidthOrHeight;


            var graphRaycaster = obj.GetOrAddComponent<GraphicRaycaster>();

            // Renumbers every root canvas by its current sibling position, so the orders follow
            // the hierarchy again after views are added or reordered.
            RefreshActiveOrdering();

        }


        /// <summary>
        /// Destroies the target ui. / Include UIType assets option. / More fps less alloc options.
        /// </summary>
        /// <param name="uiType">UIType.</param>
        public void DestroySingleUI (UIType uiType)
        {
            // Missing keys are ignored, and stale null entries are simply removed. The cached
            // prefab in _Assets is kept.
            if (!_UIDict.ContainsKey(uiType))
                return;

            if (_UIDict[uiType] == null)
            {
                _UIDict.Remove(uiType);
                return;
            }
            
            // Unity defers Destroy to the end of the frame, but the dictionary entry is removed at
            // once, so a GetSingleUI call in the same frame builds a fresh instance.
            GameObject.Destroy(_UIDict[uiType]);

            _UIDict.Remove(uiType);
        }

        /// <summary>
        /// 重载按钮声音UIType 播放类型
        /// </summary>
        /// <param name="rootObj"></param>
        void InitButtonAudio(GameObject rootObj)
        {
            Button[] temp = rootObj.transform.GetComponentsInChildren<Button>(true);
            foreach (var item in temp)
            {
                //缓存的不能播放，按钮上标记了ignoreaudio，则忽略
                if(item.GetComponent<ButtonAudioIgnore>() == null)
                {
                    // Buttons that carry ButtonAudioIgnore get no ButtonAudio.
                    item.transform.GetOrAddComponent<ButtonAudio>();
                }
            }
        }

        void InitLayer(UIType uIType, GameObject go)
        {
            // Sets the ForwardUI sorting layer with overrideSorting, so this canvas sorts
            // independently of its parent canvas, and then moves the whole hierarchy to the
            // ForwardUI object layer.
            int activeLayer = LayerMask.NameToLayer("ForwardUI");
            Canvas canvas = go.GetOrAddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingLayerName = "ForwardUI";
            go.GetOrAddComponent<GraphicRaycaster>();

            setTransformLayer(go, activeLayer);
        }

        void InitTransformLayer(GameObject go, int layer)
        {
            go.layer = layer;
            Transform[] trans = go.transform.GetComponentsInChildren<Transform>(true);
            foreach (Transform trans1 in trans)
            {
                trans1.gameObject.layer = layer;
            }
        }

        List<Canvas> GetActiveView()
        {
            // Without includeInactive, only canvases active in the hierarchy are returned, in
            // hierarchy order.
            Canvas[] canvasLst = _canvas.GetComponentsInChildren<Canvas>();
            List<Canvas> _list = new List<Canvas>();
            _list.AddRange(canvasLst);
            return _list;
        }

        int GetLastLayerIndex()
        {
            var viewList = GetActiveView();
            
            // FindLast picks the last canvas in hierarchy order whose own object is active.
            var activeView = viewList.FindLast(s => {
                return s.gameObject.activeSelf;
            });
           

            if (activeView)
            {
                var sortingValue = activeView.transform.GetOrAddComponent<Canvas>().sortingOrder;

                // A non-positive order is reported as 100; when there is no active canvas, the
                // result is 0.
                if(sortingValue <= 0){
                    sortingValue = 100;
                }

                return sortingValue;
            }
            else
            {
                return 0;
            }

        }

        public void SetUICameraClearFlags( CameraClearFlags cameraClearFlags ) {
            // Unity's bool check skips the change when the camera is missing or destroyed.
            if( _uiCamera )
                _uiCamera.clearFlags = cameraClearFlags;
        }

        public Camera GetUICamera() {
            return _uiCamera;
        }
    }
}

namespace Hawk {
    public class CanvansConfig {
        /// <summary>
        /// All three presets use Expand with weight 0 and differ only in camera type, while the
        /// constructor's own default match mode is MatchWidthOrHeight.
        /// </summary>
        public static readonly CanvansConfig DIALOG_CANVANS_CONFIG = new CanvansConfig( CameraType.Dialog, CanvasScaler.ScreenMatchMode.Expand, 0 );
        public static readonly CanvansConfig NORMAL_CANVANS_CONFIG = new CanvansConfig( CameraType.Normal, CanvasScaler.ScreenMatchMode.Expand, 0 );
        public static readonly CanvansConfig OVERLAY_CANVANS_CONFIG = new CanvansConfig( CameraType.Overlay, CanvasScaler.ScreenMatchMode.Expand, 0 );

        public CameraType cameraType;
        public CanvasScaler.ScreenMatchMode screenMatchMode;
        public float matchWidthOrHeight;

        public CanvansConfig( CameraType _cameraType = CameraType.Normal, CanvasScaler.ScreenMatchMode _screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight, float _matchWidthOrHeight = 0 ) {
            this.cameraType = _cameraType;
            this.screenMatchMode = _screenMatchMode;
            this.matchWidthOrHeight = _matchWidthOrHeight;
        }
    }
}

namespace Hawk
{
    /// <summary>
    /// 缺口配置类
    /// </summary>
    public class CutoutConfig
    {
        /// <summary>
        /// These colors are declared above the presets because static initializers run in textual
        /// order, and BLACK_CUTOUTCONFIG reads grayClolor while it is initialized.
        /// </summary>
        public static Color normalColor = ColorUtil.HexToColor("F6F6F6FF");
        public static Color grayClolor = ColorUtil.HexToColor("474B4FFF");

        /// <summary>
        /// BLACK_CUTOUTCONFIG has no image, only the gray color; SHOP_CUTOUTCONFIG uses the
        /// title-shop image with normalColor.
        /// </summary>
        public static readonly CutoutConfig BLACK_CUTOUTCONFIG = new CutoutConfig(string.Empty).SetColor(grayClolor);
        public static readonly CutoutConfig SHOP_CUTOUTCONFIG = new CutoutConfig("title-shop").SetColor(normalColor);

        public Color colorForCutout;
        public string imgCutout;

        public CutoutConfig(string _imgCutout = "")
        {
            imgCutout = _imgCutout;
        }

        /// <summary>
        /// Returns this, so a config can be built and colored in one expression, as the presets do.
        /// </summary>
        public CutoutConfig SetColor(Color color)
        {
            colorForCutout = color;
            return this;
        }

        public override string ToString()
        {
            return string.Format("imgCutout:{0},colorForCutout:{1}", imgCutout, colorForCutout);
        }
    }
}

namespace Hawk
{
    public class UIType
    {
        /// <summary>
        /// Each UIType is a static instance used as a dictionary key and compared with ==. The
        /// class overrides neither Equals nor GetHashCode, so matching is by reference, and a newly
        /// constructed UIType with the same path counts as a different view.
        /// </summary>
        public static readonly UIType LauncherView = new UIType("View/LauncherView", null, null);
        public static readonly UIType HomeView = new UIType("View/HomeView", null, null);
        public static readonly UIType LevelSelectView = new UIType("View/LevelSelectView", null, CutoutConfig.BLACK_CUTOUTCONFIG);
        public static readonly UIType SectionSelectView = new UIType("View/SectionSelectView", null, CutoutConfig.BLACK_CUTOUTCONFIG);
        public static readonly UIType LoadingView = new UIType("View/LoadingView", null, null);
        public static readonly UIType SettingView = new UIType("View/SettingView", null, CutoutConfig.BLACK_CUTOUTCONFIG);
        public static readonly UIType TestInfoView = new UIType("View/Dialogs/TestInfoView", null, CutoutConfig.BLACK_CUTOUTCONFIG);
        public static readonly UIType ShopView = new UIType("View/ShopView", null, CutoutConfig.SHOP_CUTOUTCONFIG);
        public static readonly UIType MissionView = new UIType("View/MissionView", null, null);
        public static readonly UIType HonorView = new UIType("View/HonorView", null, null);
        public static readonly UIType MissionPropAnimView = new UIType("View/MissionPropAnimView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType GameView = new UIType("View/GameView", CanvansConfig.NORMAL_CANVANS_CONFIG);
        public static readonly UIType LevelSettleMentView = new UIType("View/LevelSettleMentView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType PlayerLevelView = new UIType("View/Dialogs/PlayerLevelView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType UserSuggestionView = new UIType("View/Dialogs/UserSuggestionView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType FreeHintView = new UIType("View/Dialogs/FreeHintView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType CompensationCoinView = new UIType("View/Dialogs/CompensationCoinView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType CompensationNoAdsView = new UIType("View/Dialogs/CompensationNoAdsView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType OnestrokeUserGuideView = new UIType("View/Dialogs/OnestrokeUserGuideView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType FillUserGuideView = new UIType("View/Dialogs/FillUserGuideView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType FaceboolFollowView = new UIType("View/Dialogs/FaceboolFollowView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType PauseView = new UIType("View/Dialogs/PauseView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType HavingFunView = new UIType("View/Dialogs/HavingFunView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType RateusView = new UIType("View/Dialogs/RateusView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType NewPlayerRewardsView = new UIType("View/Dialogs/NewPlayerRewardsView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType UnLockGameView = new UIType("View/Dialogs/UnLockGameView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType UnLockSectionView = new UIType("View/Dialogs/UnLockSectionView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType UnLockNewGameView = new UIType("View/Dialogs/UnLockNewGameView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType DiscountView = new UIType("View/Dialogs/DiscountView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType SlotView = new UIType("View/Dialogs/SlotView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType VideoLoadingView = new UIType("View/Dialogs/VideoLoadingView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType NewFeaturesView = new UIType("View/Dialogs/NewFeaturesView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType LanguageSettingView = new UIType("View/LanguageSettingView", CanvansConfig.NORMAL_CANVANS_CONFIG);
        public static readonly UIType SceneLoadingView = new UIType("View/SceneLoadingView", CanvansConfig.OVERLAY_CANVANS_CONFIG);
        public static readonly UIType SolvingView = new UIType("View/Other/Solving", null);
        public static readonly UIType ShopMessageView = new UIType("View/Dialogs/ShopMessageView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        
        public static readonly UIType FlowUnfillTipView = new UIType("View/Dialogs/FlowUnfillTipView", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType SudokuTipView = new UIType("View/Dialogs/SudokuTip", CanvansConfig.DIALOG_CANVANS_CONFIG);
        public static readonly UIType BlendokuGuideView = new UIType("View/Dialogs/BlendokuGuide", CanvansConfig.DIALOG_CANVANS_CONFIG);
        

        public static readonly UIType ShopLoadingView = new UIType("View/Dialogs/ShopLoadingView", CanvansConfig.DIALOG_CANVANS_CONFIG, CutoutConfig.SHOP_CUTOUTCONFIG);

        public static readonly UIType VideoADPromoView = new UIType("View/Dialogs/VideoADPromoView", CanvansConfig.DIALOG_CANVANS_CONFIG); //激励视频申请界面
        public string Path { get; private set; }
        public string Name { get; private set; }
        public CanvansConfig canvansConfig { get; private set; }
        public CutoutConfig cutoutConfig { get; private set; }

        public UIType(string path, CanvansConfig _canvansConfig = null, CutoutConfig _cutoutConfig = null)
        {
            Path = path;
            // Null arguments become fresh defaults: a Normal-camera CanvansConfig and a cutout
            // with an empty image in normalColor. As a result, these properties are never null.
            canvansConfig = _canvansConfig == null ? new CanvansConfig(CameraType.Normal) : _canvansConfig;
            cutoutConfig = _cutoutConfig == null ? new CutoutConfig(string.Empty).SetColor(CutoutConfig.normalColor) : _cutoutConfig;
            // Name is the text after the last slash, e.g. View/Dialogs/PauseView gives PauseView.
            // For a path with no slash, LastIndexOf returns -1, so the whole path is used.
            Name = path.Substring(path.LastIndexOf('/') + 1);
        }

        public override string ToString()
        {
            return string.Format("path : {0} name : {1}", Path, Name);
        }
    }
}
