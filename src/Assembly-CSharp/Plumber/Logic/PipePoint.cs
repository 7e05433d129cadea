/*
 * Grid cell component that turns pointer input into edits of the pipe graphs kept by
 * PipeRecording. In the editor, a left press starts a stroke, entering more cells while pressed
 * extends it, and release ends it; the static dragValue holds the stroke's values in order.
 * Alt-click rotates or swaps the cell's pipes, and control-click on two cells toggles an edge
 * between them through the static tempControlList. Outside the editor, a click rotates the cell's
 * pipes. Each instance registers in the static PipePoints list in Awake and leaves it in
 * OnDestroy.
 */
using PathologicalGames;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Plumber
{
    public class PipePoint : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        /// <summary>
        /// Value is the key this cell uses in the graphs; SetValue sets it together with Row and
        /// Cell.
        /// </summary>
        public int Row;
        public int Cell;
        public int Value;

        public EPipeType ePipeType;
        private EColor eColor;
        /// <summary>
        /// Lookup list that DrawLine searches by Value; IDragPipes also adds entries to it.
        /// </summary>
        public static List<PipePoint> PipePoints = new List<PipePoint>();
        private SpawnPool mSpawnPool;
        EmptyPipeComponent emptyPipeComponent;
        public static bool IsPress = false;
        [SerializeField]
        private static List<int> dragValue = new List<int>();

        /// <summary>
        /// Values picked by control-click; cleared after a pair is handled and whenever the left
        /// control state changes.
        /// </summary>
        private static List<int> tempControlList = new List<int>();

        private EColor whiteColor = EColor.White;

        private bool mCanClicked = true;

        /// <summary>
        /// Returns the cell to an empty, clickable state; IDragPipes calls it when a pipe leaves.
        /// </summary>
        public void Reset()
        {
            ePipeType = EPipeType.Normal;
            CanClicked = true;
        }

        public EColor EColor
        {
            get => eColor;
            set
            {
                eColor = value;
            }
        }
        public bool CanClicked
        {
            get
            {
                return mCanClicked;
            }
            set => mCanClicked = value;
        }

        /// <summary>
        /// Drops a half-picked control-click pair when left control is pressed or released.
        /// </summary>
        public static void OnLeftControlPressChanged(bool pressed)
        {
            tempControlList.Clear();
        }

        private void Awake()
        {
            PipePoints.Add(this);
            // The handler is static and shared by all cells, so removing it before adding keeps it
            // subscribed once no matter how many cells wake.
            LevelEditor.OnLeftControlStatusChangedEvent -= OnLeftControlPressChanged;
            LevelEditor.OnLeftControlStatusChangedEvent += OnLeftControlPressChanged;
        }
        // Start is called before the first frame update
        void Start()
        {
            emptyPipeComponent = GetComponent<EmptyPipeComponent>();
        }

        /// <summary>
        /// One editor stroke step for this cell; it needs an EmptyPipeComponent and a Normal type.
        /// Example: a press on new cell 5 adds vertex 5, stroke [5]. Entering new 6 adds vertex 6,
        /// stroke [5,6], plus the edges GraphHelper derives. Entering existing 2 adds edge 2 to 6,
        /// stroke [5,6,2]. A press on an existing vertex with an empty stroke removes that vertex
        /// instead.
        /// </summary>
        public void OnXXOO(PointerEventData eventData)
        {
            if (LevelGenerator.Instance.IsEditor == false)
            {
                return;
            }
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                if (emptyPipeComponent == null)
                {
                    return;
                }
                if (ePipeType != EPipeType.Normal)
                {
                    return;
                }
                if (mSpawnPool == null)
                {
                    mSpawnPool = PoolManager.Pools["Pipes"];
                }

                if (PipeRecording.ContainsVertext(whiteColor, Value))
                {
                    if (dragValue.Count > 0)
                    {
                        PipeRecording.AddEdge(whiteColor, Value, dragValue[dragValue.Count - 1]);
                        dragValue.Add(Value);
                    }
                    else
                    {
                        dragValue.Remove(Value);
                        PipeRecording.RemoveVertext(whiteColor, Value);
                    }
                }
                else
                {
                    PipeRecording.AddVertex(whiteColor, Value);
                    dragValue.Add(Value);
                    // GraphHelper.GetEdges gets the base graph and the whole stroke, and each
                    // key/value pair it returns is added as an edge.
                    var edges = GraphHelper.GetEdges(PipeRecording.baseDirectedDenseGraph, dragValue);
                    foreach (var item in edges)
                    {
                        PipeRecording.AddEdge(whiteColor, item.Key, item.Value);
                    }
                }
            }
            else
            {
                LogUtil.LogError("弹出菜单");
                UINodeOptions.Instance.Show(true);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // CanClicked gates all click handling; Reset turns it back on.
            if (CanClicked == false)
            {
                return;
            }
            if (LevelGenerator.Instance.IsEditor == false)
            {
                // Play mode: each child pipe that is not a source or destination steps to its next
                // front, playing a sound each time.
                var pipeComponents = transform.GetComponentsInChildren<PipeComponent>();
                System.Array.ForEach(pipeComponents, p =>
                {
                    if (p.BasePipe.IsSourceOrDestination() == false)
                    {
                        AudioManager.PlayOneShot(eAudioId.audio_plumber_move1);
                        p.DoNextFront(true);
                    }
                });
            }
            else
            {
                if (Input.GetKey(KeyCode.LeftAlt))
                {
                    // Alt-click in the editor pools the connect directions of all child pipes.
                    // With fewer than four, the click only rotates the pipes, and only in the Save
                    // or Mixed edit state, then rebuilds colours.
                    var pipeComponents = transform.GetComponentsInChildren<PipeComponent>();
                    var directions = new List<EDirection>();
                    foreach (var item in pipeComponents)
                    {
                        directions.AddRange(item.BasePipe.GetCurrentFrontConnectDirections());
                    }
                    if (directions.Count < 4)
                    {
                        var state = ((LevelEditor)LevelGenerator.Instance).EditState;
                        if (state == EEditorState.Save || state == EEditorState.Mixed)
                        {
                            foreach (var item in pipeComponents)
                            {
                                item.DoNextFront(false);
                            }
                            LevelGenerator.Instance.LLevelChecker.RebuildColor();
                        }
                        return;
                    }
                    // With four or more directions, a left click swaps the pipe pair. A crossing
                    // pair (some pipe joining West-East or South-North) becomes the corners
                    // North-West and East-South; anything else becomes the straight pair West-East
                    // and South-North.
                    if (eventData.button == PointerEventData.InputButton.Left)
                    {
                        // 假如拥有南北东西四个方向如果都有连通的话直接销毁，不在生成空点，最后重新涂色
                        bool isCross = false;
                        var checkDirections = new List<List<EDirection>>()
                        {
                            new List<EDirection>{EDirection.West, EDirection.East},
                            new List<EDirection>{EDirection.South, EDirection.North}
                        };
                        foreach (var item in pipeComponents)
                        {
                            var currentDirections = item.BasePipe.GetCurrentFrontConnectDirections();
                            foreach (var item1 in checkDirections)
                            {
                                var result = item1.Intersect(currentDirections);
                                if (result.Count() == 2)
                                {
                                    isCross = true;
                                    break;
                                }
                            }

                            if (isCross)
                            {
                                break;
                            }
                        }

                        foreach (var item in pipeComponents)
                        {
                            // Old pipes are destroyed at once, not at frame end, before the
                            // replacements go under the same pipe root.
                            Object.DestroyImmediate(item.gameObject);
                        }

                        for (int i = 0; i < 2; i++)
                        {
                            var directions1 = new List<EDirection>();
                            if (i == 0)
                            { 
                                if(isCross == false)
                                    directions1.AddRange(checkDirections[0]);
                                else
                                {
                                    directions1.Add(EDirection.North);
                                    directions1.Add(EDirection.West);
                                }
                            }
                            else
                            {
                                if (isCross == false)
                                    directions1.AddRange(checkDirections[1]);
                                else
                                {
                                    directions1.Add(EDirection.East);
                                    directions1.Add(EDirection.South);
                                }
                            }

                            // Each new pipe sits at the cell centre with its child turned to its
                            // target front. It takes this cell's eColor and is made
                            // non-interactable with its Image hidden.
                            var basePipe = MonoSingleton<PipeManager>.Instance.GetBasePipe(directions1, EPipeType.Normal);
                            var pc = MonoSingleton<PipeManager>.Instance.GetPipeComponent(basePipe);

                            
                            var emptyPipeComponent = transform.GetComponent<EmptyPipeComponent>();
                            pc.Vertex = emptyPipeComponent.Vertex;
                            pc.transform.SetParent(emptyPipeComponent.GetPipeRoot());
                            pc.transform.localPosition = Vector3.zero;
                            pc.transform.GetChild(0).localEulerAngles = new Vector3(0, 0, basePipe.GetEulerZ(basePipe.TargetFront));
                            pc.transform.localEulerAngles = Vector3.zero;
                            pc.eColor = eColor;
                            
                            pc.transform.GetOrAddComponent<CanvasGroup>().interactable = false;
                            pc.GetComponent<UnityEngine.UI.Image>().enabled = false;

                            var cellSize = LevelGenerator.Instance.GetCellSize();
                            // Scale is the cell size over 188 per axis: a 94x94 cell gives 0.5,
                            // 0.5.
                            var width = cellSize.x / 188;
                            var height = cellSize.y / 188;
                            pc.transform.localScale = new Vector3(width, height, 1);
                        }

                       

                        LevelGenerator.Instance.LLevelChecker.RebuildColor();
                    }
                    else if (eventData.button == PointerEventData.InputButton.Right)
                    {
                        // A right alt-click rotates every child pipe regardless of edit state.
                        foreach (var item in pipeComponents)
                        {
                            item.DoNextFront(false);
                        }
                        LevelGenerator.Instance.LLevelChecker.RebuildColor();
                    }
                }
                else if(Input.GetKey(KeyCode.LeftControl))
                {
                    // Control-click collects two distinct cells; picking the same cell twice logs
                    // an error and keeps waiting for a second cell.
                    if (tempControlList.Contains(Value))
                    {
                        LogUtil.LogError("选择了两个相同的点");
                        return;
                    }
                    tempControlList.Add(Value);
                    if (tempControlList.Count > 1)
                    {
                        // The first pick is the source and the second the destination. When
                        // ValidEdge accepts the pair, the white-graph edge is toggled (removed if
                        // present, otherwise added); either way the pair is then cleared.
                        var source = tempControlList[0];
                        var dest = tempControlList[1];

                        if (PipeRecording.ValidEdge(source, dest) || PipeRecording.ValidEdge(source, dest))
                        {
                            if (PipeRecording.HasEdge(whiteColor, source, dest))
                            {
                                if (PipeRecording.RemoveEdge(whiteColor, source, dest))
                                {
                                }
                            }
                            else if (PipeRecording.AddEdge(whiteColor, source, dest))
                            {
                            }
                        }
                        else
                        {
                            LogUtil.LogError("边不合法");
                        }

                        tempControlList.Clear();
                    }
                }
            } 
        }

        private void OnDestroy()
        {
            PipePoints.Remove(this);

        }

        public void SetValue(int row, int cell, int value)
        {
            Row = row;
            Cell = cell;
            Value = value;
        }

        /// <summary>
        /// 目标区域进入的时候
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (LevelGenerator.Instance.IsEditor == false)
            {
                return;
            }
            // Extends a stroke only while a left press is active, never during control selection
            // or a pipe drag.
            if (LevelEditor.LeftControlPressed ||
                IDragPipes.IsDragEndPipe)
            {
                return;
            }
            if (eventData.pointerPress != null)
            {
                if (eventData.button == PointerEventData.InputButton.Left)
                    OnXXOO(eventData);
            }
        }
        /// <summary>
        /// 按下鼠标的时候
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (LevelGenerator.Instance.IsEditor == false)
            {
                return;
            }
            if (LevelEditor.LeftControlPressed || IDragPipes.IsDragEndPipe)
            {
                return;
            }
            // Presses with left control or alt held are left to OnPointerClick.
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.LeftAlt))
            {
                return;
            }
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                OnXXOO(eventData);
                IsPress = true;
            }
        }
        /// <summary>
        /// 放开鼠标的时候
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (LevelGenerator.Instance.IsEditor == false)
            {
                return;
            }
            if (LevelEditor.LeftControlPressed || IDragPipes.IsDragEndPipe)
            {
                return;
            }
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.LeftAlt))
            {
                return;
            }
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                // Ends the stroke so the next press starts fresh.
                dragValue.Clear();
                IsPress = false;
            }
        }
        /// <summary>
        /// 当从目标区域出来的时候
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerExit(PointerEventData eventData)
        {
            if (LevelGenerator.Instance.IsEditor == false)
            {
                return;
            }
            if (LevelEditor.LeftControlPressed)
            {
                return;
            }
        }

        /// <summary>
        /// Both values must already be registered in PipePoints; their RectTransforms go to
        /// DrawLineManager with the selected colour and the given colour.
        /// </summary>
        public void DrawLine(EColor eColor, int source, int destination, Color color)
        {
            var sp = PipePoints.Find(s => s.Value == source);
            var sr = sp.GetComponent<RectTransform>();
            var ep = PipePoints.Find(s => s.Value == destination);
            var er = ep.GetComponent<RectTransform>();

            MonoSingleton<DrawLineManager>.Instance.DrawLine(PipeOptions.SelectedEColor, sr, er, source, destination, color);
        }

        public PipeComponent[] GetPipeComponents()
        {
            // Includes pipes nested at any depth under this cell.
            var pcs = transform.GetComponentsInChildren<PipeComponent>();
            return pcs;
        }
    }
}
