/*
 * Runs a grid-based pipe level editor: edits to the white graph kept by PipeRecording trigger
 * OnGraphChanged, which rebuilds pipe pieces, endpoint pieces, cell signs and connector lines to
 * match the graph. All levels live in one Section that is read from and written to a single JSON
 * file under LevelData. Choosing a level loads a clone of the stored record, so the section
 * changes only when a save replaces that entry. The editor state moves from Edit to Mixed, which
 * the state handler turns straight into Save, and Save gates both scrambling and writing. Ls_Point
 * and Ls_Pipe are the serialized per-piece and per-level records built from the live pipe
 * components.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;
using System.IO;
using System.Text;
using PathologicalGames;
using DataStructures.Graphs;
using Newtonsoft.Json;
namespace Plumber
{
    public class LevelEditor : LevelGenerator
    {
       #region Variables
		/// <summary>
		/// Resolved against the process working directory, so the data folder follows wherever the
		/// editor was launched from.
		/// </summary>
		public static readonly string FILE_ROOT = Path.Combine(Environment.CurrentDirectory, "LevelData");
		/// <summary>
		/// One file holds the whole serialized Section and is both the load source and the save
		/// target.
		/// </summary>
		private static readonly string PLUMBER_TEMP_PATH = Path.Combine(FILE_ROOT, "_PLUMBER_TEMP.txt");
		public static bool MouseLeftPressed = false;
		/// <summary>
		/// Starts true and stays so until the first right-button release seen by Update.
		/// </summary>
		public static bool MouseRightPressed = true;
		public static bool LeftControlPressed = false;
		public Dropdown mDropdown;
		public Text TextVertext;
		public Dropdown mDropDownSections;
		public Dropdown mDrowDownLelevs;
		public Text ButtonMixText;
		public Text TextError;

		/// <summary>
		/// Maps the size dropdown index to a square grid size: index 0 gives 5x5 and index 5 gives
		/// 10x10. Any index outside 0..5 throws in OnDropDownSelectedChanged.
		/// </summary>
		protected Dictionary<int,int> dictionaryMatrix = new Dictionary<int,int>()
        {
            {0,5},
            {1,6},
            {2,7},
            {3,8},
            {4,9},
            {5,10},
        };
        /// <summary>
        /// Looked up by mCurrentSectionIndex in GetCurrentSelectionFileName, so an index outside
        /// 0..4 throws KeyNotFoundException there.
        /// </summary>
        private Dictionary<int,string> dicSelections = new Dictionary<int,string>()
        {
            {0,"section_0" } ,
            {1,"section_1" } ,
            {2,"section_2" } ,
            {3,"section_3" } ,
            {4,"section_4" } ,
        };


        #endregion
        #region 常规
		public static System.Action OnMouseLeftClicked;
		public static System.Action OnMouseRightClicked;
		public static event System.Action<bool> OnLeftControlStatusChangedEvent;
		public bool IsShow = false;

		/// <summary>
		/// Number of level slots: it fills the level dropdown with 0..49 and bounds both the
		/// previous/next wrap and the auto-check chain.
		/// </summary>
		private static int LevelLength = 50;


		public void SetTextErrorInfo(string error)
		{
			TextError.text = error;
		}

		public static event System.Action<EEditorState,EEditorState,object> OnEditStateChanged;
		private EEditorState mEditState;

		public EEditorState EditState
		{
			get { return mEditState; }
		}
		/// <summary>
		/// A request for the current state returns early, so listeners see only real transitions,
		/// receiving the old state, the new state and the optional param.
		/// </summary>
		protected void SetEditState(EEditorState state,object param = null)
		{
            if (state == mEditState) return;
			var temp = mEditState;
			mEditState = state;
			if (OnEditStateChanged != null)
			{
				OnEditStateChanged(temp,state,param);
			}
		}
		/// <summary>
		/// IsEditor is set before base.Awake runs. Graph edits are then routed to OnGraphChanged
		/// and this editor's own state changes to the button-label handler.
		/// </summary>
		protected override void Awake()
		{
            IsEditor = true;
			base.Awake();
			 
			PipeRecording.OnGraphChanged += OnGraphChanged;
			OnEditStateChanged += LevelEditor_OnEditStateChanged;
		}



		/// <summary>
		/// Only the new state (arg2) matters. None and Mixed are pass-through: entering None
		/// re-enters SetEditState with Edit, and entering Mixed re-enters it with Save. The nested
		/// call fires this handler again before the outer case ends, and the label comes out the
		/// same either way.
		/// </summary>
		void LevelEditor_OnEditStateChanged (EEditorState arg1, EEditorState arg2,object arg3)
		{
            LogUtil.Log(string.Format("_OnEditStateChanged:{0}--->{1}", arg1, arg2));
            switch (arg2)
			{
				case EEditorState.None:
					ButtonMixText.text = "编辑";
					SetEditState(EEditorState.Edit);
					break;
				case EEditorState.Edit:
                    ButtonMixText.text = "检查";
					break;
				case EEditorState.Mixed:
					SetEditState(EEditorState.Save);
					ButtonMixText.text = "打乱";
					break;
				case EEditorState.Save:
					ButtonMixText.text = "打乱";
					break;
				default:
					break;
			}
		}
        /// <summary>
        /// Rebuilds the grid view from the white graph on every change; eColor is only stamped onto
        /// the pieces that get created. Order: sync cell signs, sync connector lines, replace
        /// pieces at vertices with many directions, replace endpoints, sync signs again because
        /// pieces have changed, then orient endpoints and refresh the level result.
        /// </summary>
        private void OnGraphChanged(EColor eColor)
        {
            EmptyPipeComponent[] temp = transform.GetComponentsInChildren<EmptyPipeComponent>();
            List<EmptyPipeComponent> emptyPipeComponentList = new List<EmptyPipeComponent>();
            emptyPipeComponentList.AddRange(temp);

            IGraph<int> graph = PipeRecording.GetGraph(EColor.White);
            foreach (var emptyComponent in emptyPipeComponentList)
            {
                // A graph cell with neither pipes nor signs gets a white sign, and a cell outside
                // the graph loses its signs. A cell holding pipes also loses its signs, so signs
                // mark only bare graph cells.
                if (graph.HasVertex(emptyComponent.Vertex))
                {
                    if (!emptyComponent.HasPipeComponents && !emptyComponent.HasSigns)
                    {
                        emptyComponent.AddSign(EColor.White);
                    }
                }
                else
                {
                    emptyComponent.RecyleSigns(EColor.White);
                }
                if (emptyComponent.HasPipeComponents)
                {
                    emptyComponent.RecyleSigns(EColor.White);
                }
            }

            List<InnerConnector> preHandleRemoveList = new List<InnerConnector>();
            // DrawLine is called for every current edge and the returned connectors are collected.
            // Any connector the line manager still holds that is not among them is removed, so
            // lines disappear along with deleted edges.
            foreach (var u in PipeRecording.GetGraph(EColor.White).Edges)
            {
                preHandleRemoveList.Add(MonoSingleton<DrawLineManager>.Instance.DrawLine(EColor.White, u.Source, u.Destination));
            }
            List<InnerConnector> curInnerConnectors = MonoSingleton<DrawLineManager>.Instance.GetInnerConnectors();
            List<InnerConnector> needRemoveInnerConnectors = curInnerConnectors.Except(preHandleRemoveList).ToList();
            foreach (var innerConnector in needRemoveInnerConnectors)
            {
                MonoSingleton<DrawLineManager>.Instance.RemoveLine(innerConnector);
            }


            Dictionary<int, List<EDirection>> greaterTwo = PipeRecording.GetGreaterTwo(EColor.White);
            List<int> willRemoveList = new List<int>();
            // Vertices shown on the previous call but absent now have their pieces destroyed,
            // because the lambda below rewrites only vertices still present.
            foreach (var item in lastShow)
            {
                if (! greaterTwo.ContainsKey(item.Key))
                {
                    willRemoveList.Add(item.Key);
                    PipePoint pipePointClear = PipePoint.PipePoints.Find(s => s.Value == item.Key);
                    var pipeComponensInPipePoint = pipePointClear.GetPipeComponents();
                    foreach (var p in pipeComponensInPipePoint)
                    {
                        DestroyImmediate(p.gameObject);
                    }
                }
            }

            // Replaces the pieces at one vertex with a single pipe built from its directions, or
            // with two pipes when isDouble is set.
            Action<int, List<EDirection>, bool> showPipePointValueGreaterThanTwo = (vertex, directions, isDouble) =>
            {
                PipePoint pipePoint = PipePoint.PipePoints.Find(s => s.Value == vertex);

                PipeComponent[] pipeComponensInPipePoint = pipePoint.GetPipeComponents();
                List<PipeComponent> pipeComponensInPipePointList = new List<PipeComponent>(pipeComponensInPipePoint);
                foreach (var p in pipeComponensInPipePoint)
                {
                    DestroyImmediate(p.gameObject);
                }

                int length = isDouble ? 2 : 1;
                for (int i = 0; i < length; i++)
                {
                    var newDirections = new List<EDirection>();
                    // For a double vertex, the first pipe takes the first two directions and
                    // RemoveRange leaves the other two for the second pipe, so [a, b, c, d] yields
                    // pipes [a, b] and [c, d]. The list is the one held in greaterTwo, so it is
                    // also shortened inside lastShow.
                    if (isDouble && i == 0)
                    {
                        newDirections.Add(directions[0]);
                        newDirections.Add(directions[1]);
                        directions.RemoveRange(0, 2);
                    }
                    else
                    {
                        newDirections = directions;
                    }

                    BasePipe basePipe = MonoSingleton<PipeManager>.Instance.GetBasePipe(newDirections, EPipeType.Normal);
                    PipeComponent pipeCompoenet = MonoSingleton<PipeManager>.Instance.GetPipeComponent(basePipe);
                    pipeCompoenet.Vertex = pipePoint.GetComponent<EmptyPipeComponent>().Vertex;
                    pipeCompoenet.transform.SetParent(pipePoint.GetComponent<EmptyPipeComponent>().GetPipeRoot());
                    pipeCompoenet.transform.localPosition = Vector3.zero;
                    // The rotation for the target front goes on the inner child, while the root is
                    // kept unrotated.
                    pipeCompoenet.transform.GetChild(0).localEulerAngles = new Vector3(0, 0, basePipe.GetEulerZ(basePipe.TargetFront));
                    pipeCompoenet.transform.localEulerAngles = Vector3.zero;
                    pipeCompoenet.eColor = eColor;
                    // These display pieces are made non-interactable and their root image is
                    // hidden.
                    pipeCompoenet.transform.GetOrAddComponent<CanvasGroup>().interactable = false;
                    pipeCompoenet.GetComponent<Image>().enabled = false;
                    Vector2 size = MonoSingleton<LevelGenerator>.Instance.GetCellSize();

                    // Scales the piece to the current cell size relative to 188 units, so a 94x141
                    // cell gives a scale of 0.5 x 0.75.
                    float xScale = size.x / 188f;
                    float yScale = size.y / 188f;
                    pipeCompoenet.transform.localScale = new Vector3(xScale, yScale, 1f);
                }
            };
            foreach (var item in greaterTwo)
            {
                // A direction count of 4 selects the two-pipe layout; every other count becomes
                // one pipe.
                showPipePointValueGreaterThanTwo(item.Key, item.Value, item.Value.Count == 4);
            }
            // Kept so the next call can find vertices that have dropped out.
            lastShow = greaterTwo;
            ShowEndpoints(eColor, EPipeType.First);
            ShowEndpoints(eColor, EPipeType.Last);
            // Repeats the sign sync, because the piece replacement above changed which cells hold
            // pipes.
            foreach (var emptyComponent in emptyPipeComponentList)
            {
                if (graph.HasVertex(emptyComponent.Vertex))
                {
                    if (!emptyComponent.HasPipeComponents && !emptyComponent.HasSigns)
                    {
                        emptyComponent.AddSign(EColor.White);
                    }
                }
                else
                {
                    emptyComponent.RecyleSigns(EColor.White);
                }
                if (emptyComponent.HasPipeComponents)
                {
                    emptyComponent.RecyleSigns(EColor.White);
                }
            }


            // Works out each vertex's neighbour directions in the graph; these are used below to
            // point endpoint pieces along their edges.
            List<Position> posList = GraphExtension.GetPosition(graph, graph.Vertices, MaxRow, MaxCell, true, false, false);

            PipeComponent[] tempAll = transform.GetComponentsInChildren<PipeComponent>();
            List<PipeComponent> allPipeComponents = new List<PipeComponent>(tempAll);
            var sourcesOrDestination = allPipeComponents.FindAll(s => s.BasePipe.IsSourceOrDestination());
            foreach (PipeComponent sourceVertex in sourcesOrDestination)
            {
                Position pos = posList.Find(s => s.Vertex == sourceVertex.ParentEpc.Vertex);
                if (pos != null)
                {

                    List<EDirection> directions = new List<EDirection>();
                    foreach (var kv in pos.diretion2v)
                    {
                        directions.Add(kv.Key);
                    }
                    if (directions.Count > 0)
                    {
                        // GetFront picks a front that fits the neighbour directions. On -1 the
                        // piece keeps its rotation and an error is logged. Unlike the display
                        // pieces, this rotation is applied to the root transform.
                        int front = sourceVertex.BasePipe.GetFront(directions);
                        if (front != -1)
                        {
                            sourceVertex.BasePipe.TargetFront = front;
                            sourceVertex.BasePipe.CurrentFront = front;
                            sourceVertex.transform.localEulerAngles = new Vector3(0, 0, sourceVertex.BasePipe.GetEulerZ(front));
                        }
                        else
                        {
                            LogUtil.LogError("没有合适的管道匹配");
                        }
                    }
                }
            }
            // Runs only after the whole view has been rebuilt.
            GetLevelResultObj();
        }

        /// <summary>
        /// Reads the white graph's endpoints of the given type. A vertex is replaced only when its
        /// pipe point already holds a piece; others are skipped. New endpoints get colour, drag and
        /// clone components, which inner display pipes do not.
        /// </summary>
        private void ShowEndpoints(EColor eColor,EPipeType ePipeType)
        {
            Dictionary<int, List<EDirection>> sourcesInfo = PipeRecording.GetEndPointsDirections(EColor.White,ePipeType);
            foreach (var item in sourcesInfo)
            {
                PipePoint pipePoint = PipePoint.PipePoints.Find(s=>s.Value == item.Key);
                var componenets = pipePoint.GetPipeComponents();
                if (componenets.Length > 0)
                {
                    foreach (var p in componenets)
                    {
                        DestroyImmediate(p.gameObject);
                    }

                    var basePipe = MonoSingleton<PipeManager>.Instance.GetBasePipe(item.Value, ePipeType);
                    PipeComponent pipeCompoenet = MonoSingleton<PipeManager>.Instance.GetPipeComponent(basePipe);
                    pipeCompoenet.Vertex = pipePoint.GetComponent<EmptyPipeComponent>().Vertex;
                    pipeCompoenet.transform.SetParent(pipePoint.GetComponent<EmptyPipeComponent>().GetPipeRoot());
                    pipeCompoenet.transform.localPosition = Vector3.zero;
                    pipeCompoenet.transform.GetChild(0).localEulerAngles = new Vector3(0, 0, basePipe.GetEulerZ(basePipe.TargetFront));
                    pipeCompoenet.transform.localEulerAngles = Vector3.zero;
                    pipeCompoenet.eColor = eColor;
                    pipeCompoenet.transform.GetOrAddComponent<PipeColor>().SetColor(eColor);
                    pipeCompoenet.transform.GetOrAddComponent<IDragPipes>();
                    pipeCompoenet.transform.GetOrAddComponent<CloneObject>();
                    Vector2 size = MonoSingleton<LevelGenerator>.Instance.GetCellSize();

                    float xScale = size.x / 188f;
                    float yScale = size.y / 188f;
                    pipeCompoenet.transform.localScale = new Vector3(xScale, yScale, 1f);

                }
            }
        }




        #endregion
        #region 矩阵大小修改
		/// <summary>
		/// True only for a loaded level that is non-empty as defined by Ls_Pipe.IsEmpty.
		/// </summary>
		private bool HasCurrentLevel() { return mCurrentLevel != null && ! mCurrentLevel.IsEmpty(); }
		Dictionary<int, List<EDirection>> lastShow = new Dictionary<int, List<EDirection>>();
 
		/// <summary>
		/// Fetches the "Pipes" pool that ClearComponents despawns signs into, loads the section and
		/// level list, then loads the level at mCurrentLevelIndex.
		/// </summary>
		protected override void Start ()
		{
            

            spawnPool = PoolManager.Pools["Pipes"];

            int index = mDropdown.value;

            LoadCaches();
            InitSelectedData();

            TextVertext.gameObject.SetActive(false);
		}

        /// <summary>
        /// The section is loaded before the options are added, so the level selection that follows
        /// has data to search.
        /// </summary>
        void LoadCaches()
        {
            mCurrentSection = LoadCachedSection();

			List<Dropdown.OptionData> listSelections = new List<Dropdown.OptionData>();
            List<Dropdown.OptionData> listLevels = new List<Dropdown.OptionData>();

            for (int index = 0; index < LevelLength ; index++)
            {
                listLevels.Add(new Dropdown.OptionData(index.ToString()));
            }
            mDrowDownLelevs.AddOptions(listLevels);
        }

        void InitSelectedData()
        {
            OnLevelSelectedChanged(mCurrentLevelIndex);
        }

        /// <summary>
        /// Section index 2 gives "section_2.txt".
        /// </summary>
        public string GetCurrentSelectionFileName()
        {
            return dicSelections[mCurrentSectionIndex] + ".txt";
        }

        /// <summary>
        /// Creates the folder and an empty file when missing. Empty content or a null deserialized
        /// result gives a new Section through the finally block, and Id is forced to 0 whatever the
        /// file held. Only a freshly created file gets the default section written back.
        /// </summary>
        public Section LoadCachedSection()
        {
			Section section = null;
			bool bNewFile = false;
			if (!Directory.Exists(FILE_ROOT))
			{
				Directory.CreateDirectory(FILE_ROOT);
			}
			if ( ! File.Exists(PLUMBER_TEMP_PATH))
			{
				using (File.Create(PLUMBER_TEMP_PATH))
				{
					bNewFile = true;
				}
			}

			string json = File.ReadAllText(PLUMBER_TEMP_PATH);
			try
			{
				if (!string.IsNullOrEmpty(json))
				{
					section = JsonHelper.DeserializeObject<Section>(json);
				}
			}
			finally
			{
				if (section == null)
				{
					section = new Section();
				}
			}
			#region 不完全的关卡数据
			//确保section是有意义的
			section.Id = 0;
            #endregion
			if (bNewFile)
            {
				File.WriteAllText(PLUMBER_TEMP_PATH, JsonHelper.SerializeObject(section));
            }
            return section;
		}

		public void SetPipeRecordingVerticesCount(int maxRow,int maxCell)
		{
            PipeRecording.SetBaseDirectedDenseGraph(maxRow, maxCell);
		}

		/// <summary>
		/// Rebuilds an empty grid at the chosen size (index 3 gives 8x8) and resizes the recording
		/// graph. If the loaded level's row count differs, its pieces, sources and destinations are
		/// dropped before the new size is stored on it.
		/// </summary>
		public void OnDropDownSelectedChanged(int selectedIndex)
		{
            LogUtil.Log("OnDropDownSelectedChanged");

			ClearAll();
			int matrix = dictionaryMatrix[selectedIndex];
			SetMatrix(matrix,matrix);
			GenEmptyGrid(MaxRow,MaxCell);
			SetPipeRecordingVerticesCount(MaxRow,MaxCell);

            if (mCurrentLevel.MaxRow != MaxRow)
            {
                LogUtil.Log(string.Format("修改矩阵大小{0}x{0}->{1}x{1}，直接清空Level:[{2}]数据!!",
                    mCurrentLevel.MaxRow, MaxRow, mCurrentLevel.Id));
                mCurrentLevel.Clear();
            }
			mCurrentLevel.MaxRow = MaxRow;
			mCurrentLevel.MaxCell = MaxCell;

		}

		#endregion
		#region 关卡选择修改
		/// <summary>
		/// Thin wrapper for the UI hook; the section handler only logs.
		/// </summary>
		public void OnSectionSeclectedChanged(int selectedIndex)
        {
			onSectionSeclectedChanged(selectedIndex);
		}

		public void OnLevelSelectedChanged(int selectedIndex)

		{
			onLevelSelectedChanged(selectedIndex);
		}

        void onSectionSeclectedChanged(int selectedIndex)
        {
            LogUtil.Log("onSectionSeclectedChanged:" + selectedIndex);
        }

        /// <summary>
        /// Clears the grid, then looks up the level by Id. Clone means edits do not touch the
        /// section's stored entry until a save replaces it. Clone copies the lists but shares the
        /// Ls_Point objects.
        /// </summary>
        void onLevelSelectedChanged(int selectedIndex)
		{
            LogUtil.Log("onLevelSelectedChanged:" + selectedIndex);

			ClearAll();
			mCurrentLevelIndex = selectedIndex;

			mCurrentLevel = mCurrentSection.Levels.Find(s => s != null && s.Id == mCurrentLevelIndex);
			if (mCurrentLevel != null)
			{
				mCurrentLevel = (Ls_Pipe)mCurrentLevel.Clone();
			}
            LoadLevelObj temp = LoadLevel(mCurrentLevel);

            // Listeners are detached while the size dropdown is set to the level's size, so
            // OnDropDownSelectedChanged does not fire and clear the freshly loaded grid. The
            // handler is reattached only when a matching size entry exists.
            foreach (var kv in dictionaryMatrix)
            {
                if (kv.Value == mCurrentLevel.MaxCell)
                {
                    mDropdown.onValueChanged.RemoveAllListeners();

                    mDropdown.value = kv.Key;
                    mDropdown.onValueChanged.AddListener(OnDropDownSelectedChanged);
                }
            }

            // A successful load enters Save, ready to scramble or write; a failure enters Edit and
            // shows the reason.
            if (temp.eElevelStatu == ELevelStatu.Success)
            {
                SetTextErrorInfo("加载缓存关卡数据成功！" + mCurrentLevelIndex);
                SetEditState(EEditorState.Save);
            }
            else
            {
                SetTextErrorInfo("加载缓存关卡数据失败:" + temp.param.ToString());
                SetEditState(EEditorState.Edit);
            }
		}



		/// <summary>
		/// Builds a record from the live grid: one Ls_Point per piece under each cell, tagged with
		/// that cell's Vertex, so a double cell yields two points with the same Value. First and
		/// Last pieces also add their vertex to Sources and Destinations. Row count comes from the
		/// loaded level, column count from the editor's MaxCell.
		/// </summary>
		public Ls_Pipe GetSaveLs_Pipe()
		{
            Ls_Pipe ls_pipe = new Ls_Pipe(mCurrentLevel.MaxRow,MaxCell)
            {
				Id = mCurrentLevelIndex,
			};
			foreach (var item in emptyTransList)
			{
                PipeComponent[] pipeComponents = item.GetComponentsInChildren<PipeComponent>();
                Array.ForEach(pipeComponents, t =>
                {
                    Ls_Point ls_point = new Ls_Point(t.BasePipe, t.eColor, item.Vertex);
                    ls_pipe.Pipes.Add(ls_point);
                    if (t.ePipeType == EPipeType.First)
                    {
                        ls_pipe.Sources.Add(item.Vertex);
                    }
                    else if (t.ePipeType == EPipeType.Last)
                    {
                        ls_pipe.Destinations.Add(item.Vertex);
                    }
                });
			}
			return ls_pipe;
		}
		#endregion
		#region 关卡数据保存清除操作
		/// <summary>
		/// Writes only in Save state; in any other state it asks the user to keep editing.
		/// </summary>
		public void OnBtnSaveClicked()
		{
			try
			{
                if (mEditState == EEditorState.Save)
                {
                    Ls_Pipe ls_pipe = GetSaveLs_Pipe();
                    if (!Directory.Exists(FILE_ROOT))
                    {
                        Directory.CreateDirectory(FILE_ROOT);
                    }
                    // Drops non-null entries that fail IsValid while keeping null entries. The --i
                    // re-reads the slot that the removal shifted down.
                    for (int i = 0; i < mCurrentSection.Levels.Count; ++i)
                    {
                        Ls_Pipe level = mCurrentSection.Levels[i];
                        if (level == null || level.IsValid()) continue;
                        mCurrentSection.Levels.Remove(level);
                        --i;
                    }
                    // The first entry with the same Id is swapped for the new record.
                    Ls_Pipe old = mCurrentSection.Levels.Find(s => s != null && s.Id == ls_pipe.Id );
                    mCurrentSection.Levels.Remove(old);
                    mCurrentSection.Levels.Add(ls_pipe);
                    string json = JsonHelper.SerializeObject(mCurrentSection);
                    LogUtil.Log(PLUMBER_TEMP_PATH);
                    // The whole section is rewritten as UTF-8 on every save.
                    File.WriteAllBytes(PLUMBER_TEMP_PATH, Encoding.UTF8.GetBytes(json));
                    
                    LogUtil.LogError(JsonHelper.SerializeObject(ls_pipe));
                    SetTextErrorInfo("保存成功：" + ls_pipe.Id);
                }
                else
                {
                    SetTextErrorInfo("请继续编辑");
                }
			}
			catch (Exception e)
			{
                // Any failure while building or writing ends up in the error text instead of
                // propagating.
                SetTextErrorInfo(string.Format("保存数据异常:{0}",e));
			}
		}
		/// <summary>
		/// Setting None makes the handler move on to Edit. The grid is then rebuilt at the
		/// dropdown's size, which also clears the level if its size differs.
		/// </summary>
		public void OnBtnResetClicked()
        {
			SetEditState(EEditorState.None);
			ClearAll();
			OnDropDownSelectedChanged(mDropdown.value);
		}

		/// <summary>
		/// Turns every piece back to its target front, recolours, and shows any check failure, then
		/// returns to Edit.
		/// </summary>
		public void BtnRecoverToTarget()
		{
			PipeComponent[] transPipes = transform.GetComponentsInChildren<PipeComponent>();
            foreach (var item in transPipes)
            {
                item.SetFront(item.BasePipe.TargetFront);
            }
            mLevelChecker.RebuildColor();
			mLevelChecker.CheckLevelCompleted((e, msg, list) =>
			{
				if (e != ECheckResult.Success)
				{
					SetTextErrorInfo(e.ToString());
				}
			});
			SetEditState(EEditorState.Edit);
		}

		/// <summary>
		/// Order: recorded graph first, then scene pieces and signs, then lines.
		/// </summary>
		void ClearAll()
		{
			ClearRecordingData();
			ClearComponents();
			ClearLines();
		}

        public void ClearRecordingData()
        {
            PipeRecording.Clear();
        }


		/// <summary>
		/// Destroys every pipe piece, with a second lookup catching any still found after the first
		/// pass. It then empties the cache, resets each pipe point, despawns signs into the pool
		/// and clears lines.
		/// </summary>
		void ClearComponents()
		{

			PipeComponent[] temp = transform.GetComponentsInChildren<PipeComponent>();
			foreach (PipeComponent p in temp)
			{
				DestroyImmediate(p.gameObject);
			}
			temp = transform.GetComponentsInChildren<PipeComponent>();
			foreach (PipeComponent p in temp)
			{
				DestroyImmediate(p.gameObject);
			}
			
			mCachesPipe.Clear();




			var pipePoints = base.GetComponentsInChildren<PipePoint>();
			foreach (var point in pipePoints)
			{
				point.Reset();
			}
			var changedSigns = base.GetComponentsInChildren<PipeSign>();
			foreach (var sign in changedSigns)
			{
                spawnPool.Despawn(sign.transform,spawnPool.transform);
			}
            MonoSingleton<DrawLineManager>.Instance.Clear();
        }
        void ClearLines()
        {
            MonoSingleton<DrawLineManager>.Instance.Clear();
        }

		#endregion
		#region 鼠标键盘
		/// <summary>
		/// GetMouseButton raises the click events on every frame a button is held, while the
		/// Down/Up checks only toggle flags. Ctrl events fire once on press and once on release.
		/// </summary>
		void Update()
		{
			if (Input.GetKeyDown(KeyCode.LeftControl))
			{
				LogUtil.Log("LeftControl GetKeyDown");
				LeftControlPressed = true;
				if (OnLeftControlStatusChangedEvent != null)
				{
					OnLeftControlStatusChangedEvent(LeftControlPressed);
				}
			}
			if (Input.GetKeyUp(KeyCode.LeftControl))
			{
				LogUtil.Log("LeftControl GetKeyUp ");
				LeftControlPressed = false;
				if (OnLeftControlStatusChangedEvent != null)
				{
					OnLeftControlStatusChangedEvent(LeftControlPressed);
				}
			}
			if (Input.GetMouseButton(0) && OnMouseLeftClicked != null) OnMouseLeftClicked();
			if (Input.GetMouseButton(1) && OnMouseRightClicked != null) OnMouseRightClicked();
			if (Input.GetMouseButtonDown(0)) MouseLeftPressed = true;
			if (Input.GetMouseButtonUp(0)) MouseLeftPressed = false;
			if (Input.GetMouseButtonDown(1)) MouseRightPressed = true;
			if (Input.GetMouseButtonUp(1)) MouseRightPressed = false;
		}
		void OnApplicationFocus(bool focus)
		{
			// Losing focus resets all flags, so a release missed while unfocused cannot leave them
			// set.
			if (!focus)
			{
				MouseLeftPressed = false;
				MouseRightPressed = false;
				LeftControlPressed = false;
			}
		}
		#endregion
		#region 其他辅助功能
		/// <summary>
		/// Wraps from 0 to 49. The level change goes through the dropdown value rather than a
		/// direct load.
		/// </summary>
		public void OnBtnPreLevel()
		{
			int preIndex = mCurrentLevelIndex;
			if (--preIndex < 0)
			{
				preIndex = LevelLength - 1;
			}
			mDrowDownLelevs.value = preIndex;
		} 

		/// <summary>
		/// Wraps from 49 back to 0.
		/// </summary>
		public void OnBtnNextLevel()
		{
			int nextIndex = mCurrentLevelIndex;
			if (++nextIndex >= LevelLength)
			{
				nextIndex = 0;
			}
			mDrowDownLelevs.value = nextIndex;
		}
        public void OnToggleAutoValueChanged(bool value)
        {
            // Only a true value starts a check run, beginning at the loaded level's Id.
            if(value)
            {
                StartCoroutine(__AutoCheckLevel(mCurrentLevel.Id));
            }
        }

        /// <summary>
        /// Restores the targets, waits 0.2s, checks the level and reads success. The run stops at
        /// the first failure. On success it selects the next level through the dropdown, waits 0.3s
        /// for loading, and starts a fresh coroutine for it, so each level has its own coroutine.
        /// After level 49 it stops, reporting completion only if that last check passed.
        /// </summary>
        IEnumerator __AutoCheckLevel(int levelIndex)
        {
            {
                //检查
                BtnRecoverToTarget();
                yield return new WaitForSeconds(0.2f);
                bool success = false;
                mLevelChecker.CheckLevelCompleted((e, msg, list) =>
                {
                    if (e != ECheckResult.Success)
                    {
                        SetTextErrorInfo(e.ToString());
                        success = false;
                    }
                    else
                    {
                        success = true;
                    }
                });
                
               
                int next = levelIndex + 1;
                if (next >= LevelLength)
                {
                    if(success) SetTextErrorInfo("检查完成");
                    yield break;
                }
                if(success)
                {
                    mDrowDownLelevs.value = next;
                    yield return new WaitForSeconds(0.3f);//等待加载完成
                    StartCoroutine(__AutoCheckLevel(next));
                }
            }
            
       }
        /// <summary>
        /// Works in two phases. In Edit it validates and checks the level, then copies each current
        /// front into the target, so the solved layout becomes the answer, and enters Mixed (turned
        /// into Save by the handler). In any other state it scrambles the pieces and enters Save.
        /// </summary>
        public void OnBtnMix()
        {
			if (mEditState == EEditorState.Edit)
			{
				var result = GetSaveLs_Pipe();
                if (!result.IsValid())
				{
					SetTextErrorInfo("关卡数据基本校验失败！" + JsonHelper.SerializeObject(result));
					return;
				}
				mLevelChecker.CheckLevelCompleted((e, msg, list) =>
				{
					if (e != ECheckResult.Success)
					{
						SetTextErrorInfo(e.ToString());
						return;
					}
					PipeComponent[] pipes = transform.GetComponentsInChildren<PipeComponent>();
					Array.ForEach(pipes, a =>
					{
						a.BasePipe.TargetFront = a.BasePipe.CurrentFront;
					});
					SetTextErrorInfo(string.Empty);
					SetEditState(EEditorState.Mixed);
				});
			}
			else
			{
				foreach (var item in emptyTransList)
				{
					List<PipeComponent> bases = new List<PipeComponent>(item.GetComponentsInChildren<PipeComponent>());
                    //排除起点和终点
                    bases = bases.FindAll(s => !s.BasePipe.IsSourceOrDestination());
                    // One index is drawn per cell from its first non-endpoint piece, and the other
                    // pieces in that cell reuse it. Range with int bounds excludes the upper
                    // bound, so a FrontCount of 4 gives 0..3.
                    int randomIndex = -1;
                    foreach (var b in bases)
                    {
                        int index = randomIndex == -1 ? UnityEngine.Random.Range(0, b.BasePipe.FrontCount) : randomIndex;
                        randomIndex = index;
						b.RandomRotate(index);
					}
				}
				SetEditState(EEditorState.Save);
			}

		}
		#endregion
    }
	/// <summary>
	/// Serialized record of one piece, using the short JSON keys shown.
	/// </summary>
	public class Ls_Point
	{
		/// <summary>
		/// 0,1,2,3,4...为基础的5中管道类型
		/// </summary>
		[JsonPropertyAttribute("n")]
		public int PipeNumber;

		/// <summary>
		/// 目标朝向 上0 右1 下2 左3
		/// </summary>
		[JsonPropertyAttribute("tf")]
		public int TargetFront;

		/// <summary>
		/// 当前朝向
		/// </summary>
		[JsonPropertyAttribute("cf")]
		public int CurrentFront;

		/// <summary>
		/// 颜色
		/// </summary>
		[JsonPropertyAttribute("c")]
		public EColor eColor;

        /// <summary>
        /// 矩阵中对应的值
        /// </summary>
        [JsonPropertyAttribute("v")]
	    public int Value;

		public Ls_Point()
		{
		}

        /// <summary>
        /// Copies the piece number and both fronts from the live pipe; value is the cell's vertex.
        /// </summary>
        public Ls_Point(BasePipe b,EColor _eColor,int value)
        {
            PipeNumber = b.GetPipeNumber();
            TargetFront = b.TargetFront;
            CurrentFront = b.CurrentFront;
            eColor = _eColor;
            Value = value;
        }
	}
        /// <summary>
        /// Serialized level: pieces, source and destination vertices, and grid size, where -1 means
        /// unset.
        /// </summary>
        public class Ls_Pipe : ICloneable
	{
		public int Id;

		[JsonPropertyAttribute("pipes")]
		public List<Ls_Point> Pipes = new List<Ls_Point>();
		[JsonPropertyAttribute("s")]
		public List<int> Sources = new List<int>();

		[JsonPropertyAttribute("d")]
		public List<int> Destinations = new List<int>();

		[JsonPropertyAttribute("row")]
		public int MaxRow = -1;

		[JsonPropertyAttribute("cell")]
		public int MaxCell = -1;


		public Ls_Pipe()
		{
		}

        public Ls_Pipe(int maxRow, int maxCell)
		{
            this.MaxRow = maxRow;
            this.MaxCell = maxCell;
		}

		public bool IsSource(int vertex)
		{
			return Sources.Contains(vertex);
		}
		public bool IsDestination(int vertex)
		{
			return Destinations.Contains(vertex);
		}
		public bool IsSourceOrDestination(int vertex)
		{
			return IsSource(vertex) || IsDestination(vertex);
		}	
		public EPipeType GetPipeType(int vertex)
		{
			if (IsSource(vertex)) return EPipeType.First;
			if (IsDestination(vertex)) return EPipeType.Last;
			return EPipeType.Normal;
		}
		/// <summary>
		/// 管线是否为空
		/// </summary>
		/// <returns></returns>
		public bool IsEmpty()
		{
			// Empty if any list is empty or either size is -1. A level that passes IsValid is
			// never empty.
			return Pipes.Count <= 0
				|| Sources.Count <= 0
				|| Destinations.Count <= 0
				|| MaxCell == -1
				|| MaxRow == -1;
		}
		/// <summary>
		/// 基本校验
		/// </summary>
		/// <returns></returns>
		public bool IsValid()
		{
			// Requires at least 5 rows and 5 columns, the smallest size the dropdown offers, so an
			// unset size of -1 fails.
			return Pipes.Count > 0
				&& Sources.Count > 0
				&& Destinations.Count > 0
                && MaxCell > 4
                && MaxRow > 4;
		}
		/// <summary>
		/// 清除所有：线，起点，终点
		/// </summary>
		public void Clear()
		{
			// Keeps Id and grid size, so a cleared level can take a new size afterwards.
			Pipes.Clear();
			Destinations.Clear();
			Sources.Clear();
		}

		public object Clone()
		{
			// MemberwiseClone copies Id and sizes. The three lists are rebuilt as new lists, but
			// the Ls_Point elements are shared, so a change to a point's fields shows in both
			// copies.
			Ls_Pipe clone = (Ls_Pipe)MemberwiseClone();
			clone.Pipes = new List<Ls_Point>(Pipes);
			clone.Sources = new List<int>(Sources);
			clone.Destinations = new List<int>(Destinations);
			return clone;
		}
    }

}
