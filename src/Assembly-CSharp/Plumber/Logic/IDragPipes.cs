/*
 * Lets the user drag pipe pieces in a level-editor UI onto grid cells. Dragging a palette item
 * spawns a new pipe from PipeManager, marks it with CloneObject and this same component, and moves
 * it under TempRoot scaled to one cell. Dragging an already placed clone detaches it from its cell
 * and drops its vertex and path end point from PipeRecording. On release over an
 * EmptyPipeComponent the pipe is parented into that cell and recorded; otherwise it is stripped of
 * its drag components and recycled. The static selectedObject, LastDragObj and caches are shared
 * by every instance, so each OnBeginDrag must be followed by its OnEndDrag before another drag
 * starts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PathologicalGames;
using System;
using System.Collections.Generic;

namespace Plumber
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Image))]
    public class IDragPipes : MonoBehaviour, IPointerEnterHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        /// <summary>
        /// The pipe currently following the pointer; set in OnBeginDrag and cleared in OnEndDrag,
        /// and static so OnDrag and GetSelectedPipeType see it from any instance.
        /// </summary>
        private static GameObject selectedObject;
        private static SpawnPool spawnPool;
        private Color whiteColor = Color.white;

        /// <summary>
        /// Parent the pipe is moved under while it is dragged, read from LevelGenerator in Start.
        /// </summary>
        private Transform TempRoot;

        /// <summary>
        /// Every IDragPipes added to a pipe spawned from the palette; a drop outside the grid
        /// removes its entry, and Recyle recycles the remaining live ones and empties the list.
        /// </summary>
        public static List<IDragPipes> cachesDragPipes = new List<IDragPipes>();

        /// <summary>
        /// Pipe components spawned by palette drags; one is removed when its pipe is dropped
        /// outside the grid.
        /// </summary>
        public static List<PipeComponent> cachesPipeComp = new List<PipeComponent>();

        /// <summary>
        /// Colour key of the PipeRecording graph that marks occupied cells, kept apart from the
        /// colour chosen in PipeOptions.
        /// </summary>
        public EColor eWhiteColor = EColor.White;

        /// <summary>
        /// True only for pipes spawned by a palette drag, since OnBeginDrag adds CloneObject to
        /// those; such pipes detach from their cell when dragged again.
        /// </summary>
        public bool IsClone
        {
            get
            {
                return gameObject.GetComponent<CloneObject>() != null;
            }
        }

        /// <summary>
        /// True between OnBeginDrag and OnEndDrag, because LastDragObj is set at the start and
        /// cleared at the end; a drag skipped for the left control key leaves it false.
        /// </summary>
        public static bool IsDragEndPipe => LastDragObj != null;

        /// <summary>
        /// Node on the object the drag began on; with no active drag it logs an error and returns
        /// null, so callers must check.
        /// </summary>
        public static ViewPipeNode DragViewPipeNode
        {
            get
            {
                if (LastDragObj)
                {
                    return LastDragObj.GetComponent<ViewPipeNode>();
                }
                LogUtil.LogError("意外错误，没有找到拖拽的对象");
                return null;
            }
        }

        private bool IsCloneObject
        {
            get
            {
                return gameObject.GetComponent<CloneObject>() != null;
            }
        }
        /// <summary>
        /// Runs before any drag, so TempRoot is already set when OnBeginDrag reparents the pipe.
        /// </summary>
        void Start()
        {
            spawnPool = PoolManager.Pools["Pipes"];
            rootParent = MonoSingleton<LevelGenerator>.Instance.transform;
            TempRoot = MonoSingleton<LevelGenerator>.Instance.TempRoot;
        }

        /// <summary>
        /// Throws if nothing is selected or the selected pipe has no ViewPipeNode, yet the type
        /// returned is read from DragViewPipeNode, the object the drag began on, not from
        /// selectedObject.
        /// </summary>
        public EPipeType GetSelectedPipeType()
        {
            if (selectedObject == null)
            {
                throw new Exception("没有选中的对象");
            }
            var component = selectedObject.GetComponent<ViewPipeNode>();
            if (component == null)
            {
                throw new Exception("获取数据水管类型数据失败");
            }
            return DragViewPipeNode.ePipeType;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Holding left control skips the drag before any state is touched.
            if (LevelEditor.LeftControlPressed)
            {
                return;
            }
            LastDragObj = eventData.pointerDrag;
            var lt = LastDragObj.transform;
            Transform target = null;
            dragPipes = lt.GetComponent<IDragPipes>();
            // A placed clone is picked back up: its cell reverts to Normal, its vertex leaves the
            // white graph and its end point for the selected colour is removed.
            if (dragPipes && dragPipes.IsClone)
            {
                target = lt;
                var empPipe = target.GetComponentInParent<EmptyPipeComponent>();
                LogUtil.Log("脱离:" + empPipe);
                var pp = empPipe.GetComponent<PipePoint>();
                pp.ePipeType = EPipeType.Normal;
                PipeRecording.RemoveVertext(eWhiteColor, pp.Value);
                PipePoint.PipePoints.Add(pp);
                // Find yields null when no end point matches, and Remove(null) then returns false
                // and the error is logged.
                var e = PipeRecording.pathEndPoints.Find(s => s.Value == pp.Value && s.eColor == PipeOptions.SelectedEColor);
                if (!PipeRecording.pathEndPoints.Remove(e))
                {
                    LogUtil.LogError("移除失败");
                }
            }
            else
            {
                // The palette item itself stays put; a fresh pipe of the same type facing East is
                // spawned and given CloneObject and IDragPipes, so it can be dragged again later
                // and recycled by Recyle.
                int cur = -1;
                var component = MonoSingleton<PipeManager>.Instance.GetPipeComponent(new List<EDirection>() { EDirection.East }, DragViewPipeNode.ePipeType, out cur);
                target = component.transform;
                cachesPipeComp.Add(component);
                cloneObject = target.gameObject.GetOrAddComponent<CloneObject>();
                dragPipes = target.gameObject.GetOrAddComponent<IDragPipes>();
                cachesDragPipes.Add(dragPipes);
            }
            selectedObject = target.gameObject;
            pipeColor = selectedObject.GetOrAddComponent<PipeColor>();
            pipeColor.SetColor(PipeOptions.SelectedColor);
            selectedObject.GetComponent<PipeComponent>().eColor = PipeOptions.SelectedEColor;
            var srt = lt.GetComponent<RectTransform>();
            currentRectTransform = target.GetComponent<RectTransform>();
            var cellSize = MonoSingleton<LevelGenerator>.Instance.GetCellSize();

            // Forces layout so the rect size read below is current.
            Canvas.ForceUpdateCanvases();

            //这里要记住只有在设置好锚点的时候的位置是0,0点才是我们一般认为的左下角
            var pivot = new Vector2(0.5f, 0.5f);
            currentRectTransform.anchoredPosition = pivot;
            currentRectTransform.pivot = pivot;
            currentRectTransform.anchorMin = pivot;
            currentRectTransform.anchorMax = pivot;

            target.SetParent(TempRoot);

            var currentSize = currentRectTransform.rect.size;

            // Scales the pipe's own rect onto one grid cell: a 100 by 100 rect and an 80 by 80
            // cell give a scale of 0.8 on both axes.
            var deltaWidth = cellSize.x / currentSize.x;
            var deltaHeight = cellSize.y / currentSize.y;

            var cscale = new Vector3(deltaWidth, deltaHeight, 1);

            currentRectTransform.localScale = cscale;

            // Neither the moved pipe nor the source may block raycasts, otherwise pointerEnter at
            // release would hit the pipe itself instead of the cell under it.
            mCurrentCanvasGroup = target.GetComponent<CanvasGroup>();
            mCurrentCanvasGroup.blocksRaycasts = false;
            targetCanvasGroup = lt.GetComponent<CanvasGroup>();
            targetCanvasGroup.blocksRaycasts = false;
        }

        private static CanvasGroup targetCanvasGroup;
        private CanvasGroup mCurrentCanvasGroup;

        private static Transform rootParent;
        private RectTransform currentRectTransform;

        private CloneObject cloneObject;
        private IDragPipes dragPipes;
        private PipeColor pipeColor;
        public Transform selectedParent;
        public static GameObject LastDragObj;

        public void OnDrag(PointerEventData eventData)
        {
            if (eventData.pointerCurrentRaycast.gameObject)
            {
            }
            if (selectedObject)
            {
                // The screen-space pointer position is assigned directly as the world position.
                selectedObject.transform.position = eventData.position;
            }
        }

        private void OnEnable()
        {
            LevelEditor.OnLeftControlStatusChangedEvent += OnLeftControlStatusChanged;
        }

        private void OnDisable()
        {
            LevelEditor.OnLeftControlStatusChangedEvent -= OnLeftControlStatusChanged;
        }

        /// <summary>
        /// While left control is held this piece neither blocks nor receives raycasts, so it cannot
        /// be picked up; releasing the key restores both.
        /// </summary>
        public void OnLeftControlStatusChanged(bool v)
        {
            transform.GetOrAddComponent<CanvasGroup>().blocksRaycasts = !v;
            transform.GetComponent<UnityEngine.UI.Image>().raycastTarget = !v;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (selectedObject == null)
            {
                LogUtil.LogError("选择的拖拽目标失败");
                return;
            }
            var pointEnter = eventData.pointerEnter;
            // pointerEnter is the object under the pointer at release; anything other than an
            // empty cell counts as a drop outside the grid.
            if (pointEnter == null ||
                pointEnter.GetComponent<EmptyPipeComponent>() == null)
            {
                LogUtil.Log("脱离编辑区");
            }

            EmptyPipeComponent emptyPipeComponent = null;

            Transform target = null;
            if (pointEnter != null)
            {
                target = pointEnter.transform;
                emptyPipeComponent = target.GetComponent<EmptyPipeComponent>();
            }

            // 成功拖拽到水管背景区域
            if (emptyPipeComponent != null)
            {
                LogUtil.Log("拖入：" + target);
                // The pipe becomes a child of the cell's pipe root and is centred there.
                selectedObject.transform.SetParent(emptyPipeComponent.GetPipeRoot());
                // 重新把对象置0
                selectedObject.transform.localPosition = Vector3.zero;
                var pipePoint = target.GetComponent<PipePoint>();
                pipePoint.ePipeType = selectedObject.GetComponent<PipeComponent>().ePipeType;
                PipePoint.PipePoints.Add(pipePoint);
                // The white graph keeps one vertex per occupied cell, so a vertex already present
                // is not added twice.
                if (PipeRecording.ContainsVertext(eWhiteColor, pipePoint.Value) == false)
                {
                    PipeRecording.AddVertex(eWhiteColor, pipePoint.Value);
                }

                var pc = selectedObject.GetComponent<PipeComponent>();
                pc.Vertex = pc.ParentEpc.Vertex;

                // The pipe carries its own PipePoint with the cell's value, which lets a later
                // OnBeginDrag or an outside drop find its end point by value and selected colour.
                var pp = selectedObject.GetOrAddComponent<PipePoint>();
                pp.ePipeType = pc.ePipeType;
                pp.Value = pipePoint.Value;
                PipeRecording.pathEndPoints.Add(new PathNode(PipeOptions.SelectedEColor, pp.Value, GetSelectedPipeType()));
                // Both the occupancy graph and the selected colour's graph are notified after the
                // change.
                PipeRecording.CallGraphChanged(eWhiteColor);
                PipeRecording.CallGraphChanged(PipeOptions.SelectedEColor);
            }
            else
            {
                // Dropped outside: a pipe with both PipePoint and ViewPipeNode has its point reset
                // and its end point for the selected colour removed; the drag components are then
                // destroyed and the object goes back to PipeManager.
                var pp = selectedObject.GetComponent<PipePoint>();
                var viewPipeNode = selectedObject.GetComponent<ViewPipeNode>();
                if (viewPipeNode && pp)
                {
                    pp.Reset();
                    pp.ePipeType = viewPipeNode.ePipeType;
                    var e = PipeRecording.pathEndPoints.Find(s => s.Value == pp.Value && s.eColor == PipeOptions.SelectedEColor);
                    if (e != null)
                    {
                        if (!PipeRecording.pathEndPoints.Remove(e))
                        {
                            LogUtil.LogError("移除失败");
                        }
                    }
                }
                cachesPipeComp.Remove(selectedObject.GetComponent<PipeComponent>());
                // Destroy takes effect at the end of the frame, so dragPipes still refers to the
                // same object when it is removed from the cache below.
                Destroy(cloneObject);
                Destroy(dragPipes);
                Destroy(pipeColor);
                cachesDragPipes.Remove(dragPipes);
                MonoSingleton<PipeManager>.Instance.Recyle(selectedObject);
            }
            // Restores raycasting on the moved pipe and the source, turned off in OnBeginDrag.
            if (mCurrentCanvasGroup)
            {
                mCurrentCanvasGroup.blocksRaycasts = true;
            }

            if (targetCanvasGroup)
            {
                targetCanvasGroup.blocksRaycasts = true;
            }
            // Clearing the statics ends the drag, so IsDragEndPipe reads false and
            // DragViewPipeNode logs an error until the next drag.
            selectedObject = null;
            targetCanvasGroup = null;
            LastDragObj = null;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {

        }

        /// <summary>
        /// Resets the PipePoint of each cached pipe that still exists and returns it to
        /// PipeManager; destroyed entries fail the Unity null check and are skipped, and
        /// cachesPipeComp is left unchanged.
        /// </summary>
        public static void Recyle()
        {
            foreach (var item in cachesDragPipes)
            {
                if (item)
                {
                    item.transform.GetComponent<PipePoint>().Reset();
                    MonoSingleton<PipeManager>.Instance.Recyle(item.gameObject);
                }
            }
            cachesDragPipes.Clear();
        }
    }
}
